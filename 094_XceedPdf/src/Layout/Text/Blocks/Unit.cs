/*
 * Base for the units a line is built from. It adds a kind tag to a block, plus extra width and
 * height that start at zero. Type has no setter, so subclasses set _type in their constructors.
 */
using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class Unit : Block
  {
    protected UnitType _type;
    protected float _extraWidth;
    protected float _extraHeight;

    internal Unit()
    {
      _type = UnitType.Default;
      _extraWidth = 0;
      _extraHeight = 0;
    }



    #region Internal Properties

    internal UnitType Type
    {
      get
      {
        return _type;
      }
    }

    internal float ExtraWidth
    {
      get
      {
        return _extraWidth;
      }

      set
      {
        _extraWidth = value;
      }
    }

    internal float ExtraHeight
    {
      get
      {
        return _extraHeight;
      }

      set
      {
        _extraHeight = value;
      }
    }

    #endregion
  }
}
