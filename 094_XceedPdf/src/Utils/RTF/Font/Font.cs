using Xceed.Pdf.Utils.RTF.Utils;
using Xceed.Pdf.Utils.Text;

namespace Xceed.Pdf.Utils.RTF.Font
{
  /// <summary>
  /// The Font class contains information on a RTF font.  The information
  /// can be layered onto the RTF as a whole (if it appears in the font table,
  /// or onto text.
  /// </summary>
  internal class Font
  {
    int _index;
    FontFamily _family;
    StringBuffer _name;
    int _charset;


    /// <summary>
    /// Initializes member variables.
    /// </summary>
    internal Font()
    {
      // Index 0 and the default charset stay in place until the font table entry supplies its own
      // values.
      _index = 0;
      _family = FontFamily.Default;
      _name = new StringBuffer( 35 );
      _charset = 0;
    }

    /// <summary>
    /// Index of the font.  This is used when specifying a F RTF token 
    /// to change the current font.  For example, F25  would set the
    /// current font to look up the index 25 below to retrieve the
    /// font that should be used.
    /// </summary>
    internal int Index
    {
      get
      {
        return _index;
      }

      set
      {
        _index = value;
      }
    }

    /// <summary>
    /// Font family of this font.  This will usually be set to default
    /// and then whatever font the user might want to use but that font
    /// not be available on the system will look around to find the font
    /// family that all fonts are related in that family to whatever font
    /// is available on the user's system.  For example, a roman font will be set
    /// to serif so whatever serif font the user does have on their system
    /// will be used as opposed to not being able to find specified RTF font.
    /// </summary>
    internal FontFamily Family
    {
      get
      {
        return _family;
      }

      set
      {
        _family = value;
      }
    }

    /// <summary>
    /// Name of the font which should be a valid font name on the user's
    /// system.
    /// </summary>
    internal string Name
    {
      get
      {
        return _name.ToString();
      }
      set
      {
        _name.Clear();
        _name.Add(value);
      }
    }

    /// <summary>
    /// The font's character set.  See the Defs class and Ansi specifications
    /// for font charset values.
    /// </summary>
    internal int Charset
    {
      get
      {
        return _charset;
      }

      set
      {
        _charset = value;
      }
    }

    /// <summary>
    /// Adds a Name character that is used when a Font is created.
    /// The semicolon that ends a font table entry is skipped.
    /// </summary>
    /// <param name="ch">The Name character to add.</param>
    internal void ProcessNameChar( char ch )
    {
      // Every semicolon is dropped, not only the one that ends the entry, so a semicolon can never
      // become part of a font name.
      if ( ch == ';' )
        return;
      // Name characters are appended as they arrive; the Name setter is what replaces the whole
      // name.
      _name.Add( ch );
    }
  }
}
