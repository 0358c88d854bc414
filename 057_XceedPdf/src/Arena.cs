/*
 * Keeps the drawing context for a page or template: its size, the current graphics state with a
 * stack of saved states, an output stream, and lists of the fonts, images, extended graphics
 * states, patterns and templates it uses. Each resource method asks _document for the shared
 * object, then adds it to this arena's own list only if that exact object is not already there, so
 * the list names each resource the arena uses once. Font and image requests also OR flags into
 * _procset. SaveState and RestoreState must be called in matching pairs, last saved first
 * restored.
 */
#region Using directives
using System;

using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.Collections;

using Drawing = System.Drawing;
using Graphics = Xceed.Pdf.Graphics;
#endregion

namespace Xceed.Pdf
{
	/// <summary>
	/// This class implements a PDF arena.  
	/// This is a context on which the graphic primitvies during drawing operations will be applied.  
	/// Arenas are either attached to a Page or to a Template.  Using an Arena, a developer will be able 
	/// to draw, with given size, primitives into a Page or a Template.  
	/// </summary>
	public class Arena : Object
	{
		#region Protected fields

		protected float _width;
		protected float _height;
		/// <summary>
		/// Bit flags, starting at 0 and only ever added to with |=, so once a kind of content is
		/// recorded it stays recorded.
		/// </summary>
		protected StreamProcset _procset;
		protected FontCollection _fonts;
		protected ImageCollection _images;
		protected ExtGStateCollection _egStates;
		protected PatternCollection _patterns;
		protected TemplateCollection _templates;

		/// <summary>
		/// Holds earlier states pushed by SaveState; the current state lives in _state and is not
		/// on this stack.
		/// </summary>
		protected Stack _states;

		protected GraphicsState _state;

		protected Stream _stream;
		protected Graphics _graphics;
		#endregion

		#region Constructors

		internal Arena()
		{
			_width = 0;
			_height = 0;
			_procset = 0;
			_fonts = new FontCollection();
			_images = new ImageCollection();
			_egStates = new ExtGStateCollection();
			_patterns = new PatternCollection();
			_templates = new TemplateCollection();

			_states = new Stack();

			_state = new GraphicsState();

			_stream = new Stream();
			_graphics = null;
		}
		#endregion

		#region Internal/Public methods

		/// <summary>
		/// Get the context's width.
		/// </summary>
		internal float Width
		{
			get { return _width; }
		}

		/// <summary>
		/// Get the context's height.
		/// </summary>
		public float Height
		{
			get { return _height; }
		}

		/// <summary>
		/// Get the context's procset.
		/// </summary>
		internal StreamProcset Procset
		{
			get { return _procset; }
		}

		/// <summary>
		/// Get the context's state.
		/// </summary>
		internal GraphicsState State
		{
			get { return _state; }
		}

		/// <summary>
		/// Get the context's output stream.
		/// </summary>
		internal Stream Stream
		{
			get { return _stream; }
		}

		/// <summary>
		/// Get the Graphics object for this Arena.
		/// </summary>
		public Graphics Graphics
		{
			get { return _graphics; }
		}

		/// <summary>
		/// Pushes the current state and makes the given one current. Example: with A current,
		/// SaveState(B) leaves stack [A] and B current, and RestoreState brings back A.
		/// </summary>
		internal void SaveState( GraphicsState state )
		{
			_states.Push( _state );
			_state = state;
		}

		internal GraphicsState RestoreState()
		{
			// With an empty stack the current state is kept and returned, so an unmatched
			// RestoreState changes nothing.
			if ( _states.Size > 0 )
			{
				_state = (GraphicsState)_states.Pop();
			}
			return _state;
		}

		internal Font Font( Drawing.Font internalFont, bool embed )
		{
			Font font = _document.Font( internalFont, embed );

			if ( font != null )
			{
				int nIndex = 0;
				int nCount = _fonts.Size;
				bool isExists = false;

				// Linear search using ==, stopping at the first match; cost grows with the number
				// of fonts already listed.
				while ( ( isExists == false ) && ( nIndex < nCount ) )
				{
					if ( font == _fonts[ nIndex ] )
					{
						isExists = true;
					}
					else
					{
						nIndex++;
					}
				}

				if ( isExists == false )
				{
					// The Text flag is set only when the font is added to this arena's list.
					_procset |= StreamProcset.Text;
					_fonts.Add( font );
				}
			}
			return font;
		}

		/// <summary>
		/// Same lookup and registration as the overload above, for a LocalFont.
		/// </summary>
		internal Font Font( LocalFont localFont, bool embed )
		{
			Font font = _document.Font( localFont, embed );

			if ( font != null )
			{
				int nIndex = 0;
				int nCount = _fonts.Size;
				bool isExists = false;

				while ( ( isExists == false ) && ( nIndex < nCount ) )
				{
					if ( font == _fonts[ nIndex ] )
					{
						isExists = true;
					}
					else
					{
						nIndex++;
					}
				}

				if ( isExists == false )
				{
					_procset |= StreamProcset.Text;
					_fonts.Add( font );
				}
			}
			return font;
		}

		internal Image Image( Drawing.Image internalImage, ImageCompressor compressor, bool cached )
		{
			// The flag is chosen from the compressor type before the document call, so it is set
			// even when no image comes back. Flate black-and-white and grey compressors mark
			// ImageB; any other compressor marks ImageC.
			if ( ( compressor is FlateBWImageCompressor ) || ( compressor is FlateGreyImageCompressor ) )
			{
				_procset |= StreamProcset.ImageB;
			}
			else
			{
				_procset |= StreamProcset.ImageC;
			}

			Image image = _document.Image( internalImage, compressor, cached );

			if ( image != null )
			{
				int nIndex = 0;
				int nCount = _images.Size;
				bool isExists = false;

				while ( ( isExists == false ) && ( nIndex < nCount ) )
				{
					if ( image == _images[ nIndex ] )
					{
						isExists = true;
					}
					else
					{
						nIndex++;
					}
				}

				if ( isExists == false )
				{
					_images.Add( image );

					// The mask is added right after its image, and only when that image is new
					// here; the mask itself is not searched for first.
					Image mask = image.Mask;
					if ( mask != null )
					{
						_images.Add( mask );
					}
				}
			}
			return image;
		}

		internal ExtGState ExtGState( GraphicsState state )
		{
			// Only a non-null result from _document is listed; a null is passed back to the caller
			// unchanged.
			ExtGState extGState = _document.ExtGState( state );

			if ( extGState != null )
			{
				int nIndex = 0;
				int nCount = _egStates.Size;
				bool isExists = false;

				while ( ( isExists == false ) && ( nIndex < nCount ) )
				{
					if ( extGState == _egStates[ nIndex ] )
					{
						isExists = true;
					}
					else
					{
						nIndex++;
					}
				}

				if ( isExists == false )
				{
					_egStates.Add( extGState );
				}
			}
			return extGState;
		}

		internal Pattern Pattern( Drawing.Brush brush )
		{
			Pattern pattern = _document.Pattern( brush );

			if ( pattern != null )
			{
				int nIndex = 0;
				int nCount = _patterns.Size;
				bool isExists = false;

				while ( ( isExists == false ) && ( nIndex < nCount ) )
				{
					if ( pattern == _patterns[ nIndex ] )
					{
						isExists = true;
					}
					else
					{
						nIndex++;
					}
				}

				if ( isExists == false )
				{
					_patterns.Add( pattern );
				}
			}
			return pattern;
		}

		internal void RegisterTemplate( Template template )
		{
			// A null template is ignored rather than added.
			if ( template == null )
				return;

			int nIndex = 0;
			int nCount = _templates.Size;
			bool isExists = false;

			while ( ( isExists == false ) && ( nIndex < nCount ) )
			{
				if ( template == _templates[ nIndex ] )
				{
					isExists = true;
				}
				else
				{
					nIndex++;
				}
			}

			if ( isExists == false )
			{
				_templates.Add( template );
			}
		}
		#endregion
	}
}
