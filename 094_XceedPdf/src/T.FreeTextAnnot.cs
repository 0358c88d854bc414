/*
 * Writes a free-text PDF annotation dictionary. The stored colours, rectangle, border width and
 * font size become entries, while title, text and modification date are added only when present.
 * The defaults are a white background, black 10-point text, a 1-unit border and an empty
 * rectangle.
 */
using System;
using System.Globalization;
using Xceed.Drawing;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Atoms;

namespace Xceed.Pdf
{
	internal class FreeTextAnnot : Annot
	{
		private Xceed.Drawing.Color _backColor;
		private Xceed.Drawing.Color _textColor;
		private float _textSize;
		private RectangleF _rect;
		private float _borderWidth;
		private string _title;
		private string _text;
		private Xceed.Pdf.Atoms.Date _date;

		internal FreeTextAnnot()
		{
			_backColor = Xceed.Drawing.Color.White;
			_textColor = Xceed.Drawing.Color.Black;
			_textSize = 10.0f;
			_rect = new RectangleF( 0.0f, 0.0f, 0.0f, 0.0f );
			_borderWidth = 1.0f;
			_title = null;
			_text = null;
			_date = null;
		}

		internal Xceed.Drawing.Color BackColor
		{
			get{ return _backColor; }
			set{ _backColor = value; }
		}

		internal Xceed.Drawing.Color TextColor
		{
			get{ return _textColor; }
			set{ _textColor = value; }
		}
		internal float TextSize
		{
			get{ return _textSize; }
			set{ _textSize = value; }
		}

		internal RectangleF Rect
		{
			get{ return _rect; }
			set{ _rect = value; }
		}

		internal float BorderWidth
		{
			get{ return _borderWidth; }
			set{ _borderWidth = value; }
		}

		internal string Title
		{
			get{ return _title; }
			set{ _title = value; }
		}

		internal string Text
		{
			get{ return _text; }
			set{ _text = value; }
		}

		internal Xceed.Pdf.Atoms.Date Date
		{
			get{ return _date; }
			set{ _date = value; }
		}

		protected override void WriteBody( IOutputStream stream )
		{
			Atoms.Dictionary dict = new Atoms.Dictionary();
			dict.WrapBound = 1;

			// build the dictionary
			Atoms.Dictionary.EntryCollection content = dict.Content;
			content.Add(new Name("Type"), new Name("Annot"));
			content.Add(new Name("Subtype"), new Name("FreeText"));
			content.Add(new Name("F"), new Integer(28));	// 4(print) + 8(NoZoom) + 16(NoRotate)

			// background color
			Atoms.Array color = new Atoms.Array();
			// Colour channels are scaled from 0 to 255 down to 0 to 1, so white gives 1 1 1.
			float r = (float)_backColor.R/255.0f;
			float g = (float)_backColor.G/255.0f;
			float b = (float)_backColor.B/255.0f;
			color.Content.Add(new Real(r));
			color.Content.Add(new Real(g));
			color.Content.Add(new Real(b));
			content.Add(new Name("C"), color);

			// rectangle 
			content.Add(new Name("Rect"), new Atoms.Rectangle(_rect));

			// border style
			Atoms.Array border = new Atoms.Array();
			border.Content.Add(new Real(0.0f));	// x radius
			border.Content.Add(new Real(0.0f));	// y radius
			border.Content.Add(new Real(_borderWidth));	// width
			content.Add( new Name("Border"), border );

			// text attributes
			r = (float)_textColor.R/255.0f;
			g = (float)_textColor.G/255.0f;
			b = (float)_textColor.B/255.0f;

			// The default appearance string sets the fill colour and the Helv font at the text
			// size. Invariant culture keeps a dot as the decimal separator in every locale, so
			// black 10-point text gives "[0 0 0] rg /Helv 10 Tf".
			string da;
			da = "[" + r.ToString(CultureInfo.InvariantCulture) + " " + g.ToString(CultureInfo.InvariantCulture) + " " + b.ToString(CultureInfo.InvariantCulture) + "] rg "
				 + "/Helv " + _textSize.ToString(CultureInfo.InvariantCulture) + " Tf";
			content.Add(new Name("DA"), new Atoms.String(da));
			
			// title
			if( _title != null && _title.Length > 0 )
			{
				// A null or empty title leaves the T entry out.
				content.Add(new Name("T"), new Atoms.String(_title));	
			}

			// contents
			if( _text != null && _text.Length > 0 )
			{
				// Null or empty text leaves Contents out.
				content.Add(new Name("Contents"), new Atoms.String(_text));
			}

			// date //D:YYYYMMDDHHmmSSOHH'mm'
			if( _date != null )
			{
				// The date object is added as given; no formatting happens here.
				content.Add( new Name("M"), _date );
			}

			// write it
			dict.Write( stream );
		}
	}
}
