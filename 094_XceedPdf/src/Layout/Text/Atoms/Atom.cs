/*
 * Base for inline text items, carrying a kind tag and an optional hyperlink.
 */
namespace Xceed.Pdf.Layout.Text.Atoms
{
  public class Atom
  {
    /// <summary>
    /// Each subclass constructor overwrites this with its own kind.
    /// </summary>
    protected internal AtomType _type;
    protected Hyperlink _hyperlink;

    internal Atom()
    {
      _type = AtomType.Default;
      _hyperlink = null;
    }



    #region Internal Properties

    internal AtomType Type
    {
      get
      {
        return _type;
      }
      set
      {
        _type = value;
      }
    }

    internal Hyperlink Hyperlink
    {
      get
      {
        return _hyperlink;
      }

      set
      {
        _hyperlink = value;
      }
    }

    #endregion
  }
}
