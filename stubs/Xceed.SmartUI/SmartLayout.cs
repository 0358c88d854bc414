// Stand-in (plain) for the SmartUI item framework that no folder holds: the base of 020's layouts, which place the
// items of one collection; sub-items shown in place (an expanded node) are laid out below their item.
// Not the product's framework.
using System;
using System.Drawing;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI
{
  public abstract class SmartLayout
  {
    private SmartItemCollection m_items;
    private Size m_sizeForDrawing;
    private bool m_sizeForDrawingSet;

    internal void SetSmartItems( SmartItemCollection items )
    {
      m_items = items;
    }

    protected SmartItemCollection SmartItems { get { return m_items; } }

    protected SmartItemList VisibleSmartItems { get { return m_items.VisibleItems; } }

    protected SmartControl SmartControl
    {
      get
      {
        if( m_items.SmartControl != null )
          return m_items.SmartControl;
        return ( m_items.ParentItem == null ) ? null : m_items.ParentItem.ParentSmartControl;
      }
    }

    protected Size ContainerSize { get { return m_items.ContainerSize; } }

    protected Size MaxIdealSize
    {
      get
      {
        Size max = Size.Empty;
        foreach( SmartItem item in this.VisibleSmartItems )
        {
          Size size = item.IdealSize;
          max = new Size( Math.Max( max.Width, size.Width ), Math.Max( max.Height, size.Height ) );
        }
        return max;
      }
    }

    protected virtual bool AutoHeight { get { return false; } }
    protected virtual bool AutoWidth { get { return false; } }

    internal bool AutoHeightInternal { get { return this.AutoHeight; } }
    internal bool AutoWidthInternal { get { return this.AutoWidth; } }

    protected abstract void Layout();

    /// <summary>Lays the items out again and works out the room they take.</summary>
    public void Refresh()
    {
      m_sizeForDrawingSet = false;
      foreach( SmartItem item in m_items )
      {
        item.m_localBounds = Rectangle.Empty;
        if( item.Items.Count > 0 )
          item.Items.Shown = false;
      }
      this.Layout();
      SmartControl control = this.SmartControl;
      if( control != null )
        control.Invalidate();
      if( m_sizeForDrawingSet )
      {
        m_items.m_requiredSize = m_sizeForDrawing;
        return;
      }
      Size required = Size.Empty;
      foreach( SmartItem item in this.VisibleSmartItems )
      {
        required = Extend( required, item.m_localBounds );
        if( item.Items.Shown )
        {
          Margins margins = item.Items.Margins;
          Point origin = new Point( item.Items.RelativeOrigin.X - margins.Left, item.Items.RelativeOrigin.Y - margins.Top );
          required = Extend( required, new Rectangle( origin, item.Items.GetRequiredSize() ) );
        }
      }
      m_items.m_requiredSize = required;
    }

    private static Size Extend( Size size, Rectangle bounds )
    {
      return new Size( Math.Max( size.Width, bounds.Right ), Math.Max( size.Height, bounds.Bottom ) );
    }

    protected void SetSmartItemBounds( SmartItem item, Rectangle bounds )
    {
      item.m_localBounds = bounds;
    }

    protected void SetSizeForDrawingSmartItems( Size size )
    {
      m_sizeForDrawing = size;
      m_sizeForDrawingSet = true;
    }

    /// <summary>Places an item's already laid-out sub-items in the given part of this layout.</summary>
    protected void SetSmartItemsBounds( SmartItem item, Rectangle bounds )
    {
      SmartItemCollection items = item.Items;
      Margins margins = items.Margins;
      items.RelativeOrigin = new Point( bounds.X + margins.Left, bounds.Y + margins.Top );
      items.m_areaSize = bounds.Size;
      items.Shown = bounds.Height > 0;
    }

    /// <summary>
    /// Lays out under an item the sub-items it shows in place (not those of a drop-down or of a collapsed item),
    /// from left, in the width less reduce; returns the height they take.
    /// </summary>
    protected int LayoutVerticalSubItems( SmartItem item, int top, int left, int reduce )
    {
      SmartItemCollection items = item.Items;
      IExpandable expandable = item as IExpandable;
      if( items.Count == 0 || item.DropDownAttribute != null || ( expandable != null && !expandable.Expanded ) )
      {
        items.Shown = false;
        if( item.DropDownAttribute == null )
          foreach( SmartItem hidden in items )
            hidden.m_localBounds = Rectangle.Empty;
        return 0;
      }
      SmartLayout layout = items.Layout;
      if( layout == null )
        return 0;
      Margins margins = items.Margins;
      // The sub-layout may change its own inner margins (a tree's indent) while it runs, so it runs first.
      items.m_containerSize = new Size( Math.Max( 0, this.ContainerSize.Width - left - reduce ), this.ContainerSize.Height );
      layout.Refresh();
      margins = items.Margins;
      items.m_containerSize = new Size( Math.Max( 0, this.ContainerSize.Width - left - reduce - margins.Left - margins.Right ), this.ContainerSize.Height );
      layout.Refresh();
      items.RelativeOrigin = new Point( left + margins.Left, top + margins.Top );
      items.m_areaSize = new Size( Math.Max( 0, this.ContainerSize.Width - left - reduce ), items.GetRequiredSize().Height );
      items.Shown = true;
      return items.GetRequiredSize().Height;
    }
  }

  /// <summary>Items one under the other, as wide as the room (the layout of items that name none).</summary>
  internal class VerticalLayout : SmartLayout
  {
    protected override void Layout()
    {
      int y = 0;
      foreach( SmartItem item in this.VisibleSmartItems )
      {
        Size size = item.IdealSize;
        if( item.FitWidthToLayout )
          size.Width = Math.Max( size.Width, this.ContainerSize.Width );
        this.SetSmartItemBounds( item, new Rectangle( new Point( 0, y ), size ) );
        y += size.Height;
        y += this.LayoutVerticalSubItems( item, y, 0, 0 );
      }
    }
  }
}
