/*
 * Links a source font, either a System.Drawing.Font or a LocalFont, to its Xceed.Pdf.Utils.Font,
 * so a lookup can find the PDF font already built for it. Each Equals overload compares a
 * different side of the link. None of them looks at font size.
 */
using System;
using System.Drawing;

namespace Xceed.Pdf.Utils
{
  public class FontLink
  {
    private System.Drawing.Font _internalFont;
    private LocalFont _localFont;
    private Xceed.Pdf.Utils.Font _font;

    public FontLink() : this( null, null, null )
    {}

    public FontLink( System.Drawing.Font internalFont, Xceed.Pdf.Utils.Font font ) : this( internalFont, null, font )
    {}

    public FontLink( LocalFont localFont, Xceed.Pdf.Utils.Font font ) : this( null, localFont, font )
    {}

    public FontLink( System.Drawing.Font internalFont, LocalFont localFont, Xceed.Pdf.Utils.Font font ) 
    {
      _internalFont = internalFont;
      _localFont = localFont;
      _font = font;
    }

    public System.Drawing.Font InternalFont
    {
      get
      {
        return( _internalFont );
      }
      set
      {
        _internalFont = value;
      }
    }

		public LocalFont LocalFont
    {
      get
      {
        return( _localFont );
      }
      set
      {
        _localFont = value;
      }
    }
		public Xceed.Pdf.Utils.Font Font
    {
      get
      {
        return( _font );
      }
      set
      {
        _font = value;
      }
    }

		public bool Equals( System.Drawing.Font internalFont )
    {
		  // Matches when the stored font's name is equal under case-sensitive comparison and its
		  // style flags are identical. The argument must not be null once a named font is stored.
		  if( ( _internalFont != null ) && ( _internalFont.Name != null ) && ( _internalFont.Name.Equals( internalFont.Name ) ) && ( _internalFont.Style == internalFont.Style ) )
			  return true;

      return false;
    }

    public bool Equals( LocalFont localFont )
    {
		  if( ( _localFont != null ) && ( _localFont.Name != null ) && ( _localFont.Name.Equals( localFont.Name ) ) && ( _localFont.Style == localFont.Style ) )
			  return true;

      return false;
    }

    public bool Equals( String internalName )
    {
		  // String == compares text, so two separately built names with the same characters match.
		  if( ( _font != null ) && ( _font.InternalName == internalName ) )
			  return true;

      return false;
    }
  }
}
