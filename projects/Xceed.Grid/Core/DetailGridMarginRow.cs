using System;
using System.ComponentModel;
using System.Drawing;

namespace Xceed.Grid
{
  /// <summary>
  /// The room left above (TopMargin) or below (BottomMargin) a detail grid shown under its master
  /// row: a row without cells, borders or current state, 0 pixels high until its Height is set.
  /// </summary>
  internal sealed class DetailGridMarginRow : Row
  {
    public DetailGridMarginRow( RowLocation location )
    {
      m_location = location;
    }

    private DetailGridMarginRow( DetailGridMarginRow template )
      : base( template )
    {
      m_location = template.m_location;
    }

    protected internal override Row CreateInstance()
    {
      return new DetailGridMarginRow( this );
    }

    internal RowLocation MarginLocation
    {
      get { return m_location; }
    }

    protected override int DefaultHeight
    {
      get { return 0; }
    }

    protected internal override int GetFittedDisplayHeight( AutoHeightMode mode, Graphics graphics, bool printing )
    {
      return 0;
    }

    protected override bool DefaultCanBeCurrent
    {
      get { return false; }
    }

    public override Borders Borders
    {
      get { return Borders.Empty; }
    }

    private RowLocation m_location;
  }
}
