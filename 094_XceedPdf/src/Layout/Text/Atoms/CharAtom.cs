/*
 * An inline atom for one character, with its style and optional hyperlink.
 */
namespace Xceed.Pdf.Layout.Text.Atoms
{
  public class CharAtom : Atom
  {
    private char _ch;
    private Style _style;

    /// <summary>
    /// With no arguments it is a space with no style or hyperlink, so Style can be null.
    /// </summary>
    internal CharAtom() : this( ' ', null, null )
    {
    }

    internal CharAtom( char ch, Style style ) : this( ch, style, null )
    {
    }

    internal CharAtom( char ch, Style style, Hyperlink hyperlink )
    {
      _type = AtomType.Char;
      _ch = ch;
      _style = style;
      _hyperlink = hyperlink;
    }



    #region Public Properties

    public char Char
    {
      get
      {
        return _ch;
      }

      set
      {
        _ch = value;
      }
    }

    public Style Style
    {
      get
      {
        return _style;
      }

      set
      {
        _style = value;
      }
    }

    #endregion
  }
}
