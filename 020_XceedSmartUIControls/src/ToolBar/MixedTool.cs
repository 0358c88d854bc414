/*
 * A MenuTool shown as a split button: IsMixed returns true, so MenuTool's painters draw a separate
 * dropdown zone, and HitTest tells whether a point lies on the button part or in that zone. Every
 * mouse transition invalidates the item so both halves repaint. A click outside design mode first
 * closes its open dropdown, and the tool is 2 px wider than MenuTool.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.ToolBar
{
  [Description( "Represents a SmartItem designed to be used as a mixed tool for the SmartToolBar SmartControl." )]
  public class MixedTool : MenuTool
  {
    public MixedTool()
    {
    }

    public MixedTool( string text )
      : base( text )
    {
    }

    public MixedTool( int imageIndex )
      : base( imageIndex )
    {
    }

    public MixedTool( string text, int imageIndex )
      : base( text, imageIndex )
    {
    }

    [ EditorBrowsable( EditorBrowsableState.Never ) ]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      // Reports the DropList role instead of MenuTool's ButtonMenu.
      return new MixedToolAccessibleObject( this );
    }

    protected override bool IsMixed
    {
      get
      {
        return true;
      }
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      this.Invalidate();
      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      this.Invalidate();
      base.OnMouseLeave( e );
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      this.Invalidate();
      base.OnMouseDown( e );
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      this.Invalidate();
      base.OnMouseUp( e );
    }

    /// <summary>
    /// When the dropdown is open outside design mode, it is closed before the base click handling
    /// runs.
    /// </summary>
    protected override void OnClick( SmartItemClickEventArgs e )
    {
      if( this.IsDropDownOpen == true && this.SmartDesignMode == false )
        this.ContainingCollection.DroppedDownItem = null;

      base.OnClick( e );
    }

    /// <summary>
    /// Points with X up to Width - 12 are Section1 (the button part), and the rest are Section2
    /// (the zone): with Width = 80, X = 68 is Section1 and X = 69 is Section2.
    /// </summary>
    public override SmartItemSection HitTest( Point point )
    {

      if( point.X <= this.Bounds.Width - this.DropDownZoneWidth )
        return SmartItemSection.Section1;
      else
        return SmartItemSection.Section2;
    }

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      Size returnedSize = base.CalculateSize( graphics, font, format );
      returnedSize.Width += 2;
      return returnedSize;
    }
  }

  internal class MixedToolAccessibleObject : SmartItemAccessibleObject
  {
    public MixedToolAccessibleObject( MixedTool owner )
      : base( owner )
    {
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.DropList;
    }
  }
}
