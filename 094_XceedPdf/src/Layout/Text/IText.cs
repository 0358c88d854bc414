/*
 * Declares the contract for a text element: alignment, interval and indents, the atom collection
 * built from its content, and overloads that append characters, strings, images or rich text,
 * optionally with a style, hyperlink, size, alignment or compressor.
 */
using Xceed.Drawing;
using Xceed.Pdf.Layout.Text.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Text
{
	internal interface IText
	{
		TextAlignment Alignment{ get; set; }
		float Interval{ get; set; }
		Indents Indents{ get; }
		AtomCollection Atoms { get; }
		/// <summary>
		/// Each group of overloads grows by optional arguments, from the bare content up to the
		/// form that takes every setting.
		/// </summary>
		void AddContent( char ch );
		void AddContent( char ch, Style style );
		void AddContent( char ch, Hyperlink hyperlink );
		void AddContent( char ch, Style style, Hyperlink hyperlink );
		void AddContent( char[] text );
		void AddContent( char[] text, Style style );
		void AddContent( char[] text, Hyperlink hyperlink );
		void AddContent( char[] text, Style style, Hyperlink hyperlink );
		void AddContent( string text );
		void AddContent( string text, Style style );
		void AddContent( string text, Hyperlink hyperlink );
		void AddContent( string text, Style style, Hyperlink hyperlink );
		void AddContent( Xceed.Drawing.Image image );
		void AddContent( Xceed.Drawing.Image image, float width, float height );
		void AddContent( Xceed.Drawing.Image image, ImageAlignment alignment );
		void AddContent( Xceed.Drawing.Image image, float width, float height, ImageAlignment alignment );
		void AddContent( Xceed.Drawing.Image image, float width, float height, ImageAlignment alignment, Hyperlink hyperlink );
		void AddContent( Xceed.Drawing.Image image, float width, float height, ImageAlignment alignment, ImageCompressor compressor, Hyperlink hyperlink );
		/// <summary>
		/// Takes the same char array or string input as AddContent, but has no style or hyperlink
		/// overloads.
		/// </summary>
		void AddRichContent( char[] text );
		void AddRichContent( string text );
		void AddEOP();
	}	
}
