/*
 * Base unit for separators, tagged with the Separator unit type and a subtype, plus an optional
 * style and hyperlink.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class Separator : Unit
  {
    protected SeparatorType _subtype;
    protected Style _style;
    protected Hyperlink _hyperlink;

    internal Separator()
    {
      _type = UnitType.Separator;
      _subtype = SeparatorType.Default;
      _style = null;
      _hyperlink = null;
    }



    #region Internal Properties

    /// <summary>
    /// Has no setter, so subclass constructors write _subtype directly, after this constructor has
    /// set it to Default.
    /// </summary>
    internal SeparatorType Subtype
    {
      get
      {
        return _subtype;
      }
    }

    internal Style Style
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
