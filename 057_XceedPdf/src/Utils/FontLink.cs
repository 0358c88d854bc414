/*
 * Ties a source font, given either as a System.Drawing.Font or as a LocalFont, to its Font
 * counterpart so the pair can be found again. Each Equals overload matches on one side of the
 * link: the drawing font by name and style, the local font by name and style, or the Font by its
 * InternalName.
 */
using System;

namespace Xceed.Pdf.Utils
{

  // ############################################################################
  // ############################################################################

  internal class FontLink
  {
    private System.Drawing.Font _internalFont = null;
    private Xceed.Pdf.Utils.LocalFont _localFont = null;
    private Xceed.Pdf.Utils.Font _font = null;

    internal FontLink( ) : this( ( System.Drawing.Font )null, ( Xceed.Pdf.Utils.LocalFont )null, ( Xceed.Pdf.Utils.Font )null )
    {
    }

    internal FontLink( System.Drawing.Font internalFont, Xceed.Pdf.Utils.Font font ) : this( internalFont, ( Xceed.Pdf.Utils.LocalFont )null, font )
    {
    }

    internal FontLink( Xceed.Pdf.Utils.LocalFont localFont, Xceed.Pdf.Utils.Font font ) : this( ( System.Drawing.Font )null, localFont, font )
    {
    }

    /// <summary>
    /// Every other constructor chains here, passing null for whichever side it lacks.
    /// </summary>
    internal FontLink( System.Drawing.Font internalFont, Xceed.Pdf.Utils.LocalFont localFont, Xceed.Pdf.Utils.Font font ) : base( )
    {
      _internalFont = internalFont;
      _localFont = localFont;
      _font = font;
    }

    internal System.Drawing.Font InternalFont
    {
      get
      {
        return _internalFont;
      }
      set
      {
        _internalFont = value;
      }
    }

    internal Xceed.Pdf.Utils.LocalFont LocalFont
    {
      get
      {
        return _localFont;
      }
      set
      {
        _localFont = value;
      }
    }

    internal Xceed.Pdf.Utils.Font Font
    {
      get
      {
        return _font;
      }
      set
      {
        _font = value;
      }
    }

    /// <summary>
    /// Matches only when this link holds a drawing font. Names are compared ordinally and
    /// case-sensitively and size is ignored, so 10 pt and 12 pt bold of one family match. The
    /// argument must not be null, since its Name is read.
    /// </summary>
    internal bool Equals( System.Drawing.Font internalFont )
    {
      if( ( _internalFont != null ) && ( _internalFont.Name != null ) && ( _internalFont.Name.Equals( internalFont.Name ) ) && ( _internalFont.Style == internalFont.Style ) )
      {
        return true;
      }

      return false;
    }

    internal bool Equals( Xceed.Pdf.Utils.LocalFont localFont )
    {
      if( ( _localFont != null ) && ( _localFont.Name != null ) && ( _localFont.Name.Equals( localFont.Name ) ) && ( _localFont.Style == localFont.Style ) )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// String == compares by value, so a link whose Font exists matches any string equal to that
    /// Font's InternalName.
    /// </summary>
    internal bool Equals( string internalName )
    {
      if( ( _font != null ) && ( _font.InternalName == internalName ) )
      {
        return true;
      }

      return false;
    }
  }

  // ############################################################################
  // ############################################################################

}
