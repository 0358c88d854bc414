/*
 * A unit carrying a hyperlink, an alignment that starts at Bottom, and an X and Y position. It
 * never sets _type, so its unit type stays at Default.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class UnitData : Unit
  {
    private ImageAlignment _alignment;

    internal UnitData()
    {
      _alignment = ImageAlignment.Bottom;
    }

    internal Hyperlink Hyperlink
    {
      get;
      set;
    }

    internal ImageAlignment Alignment
    {
      get
      {
        return _alignment;
      }

      set
      {
        _alignment = value;
      }
    }

    internal float X
    {
      get;
      set;
    }

    internal float Y
    {
      get;
      set;
    }
  }
}
