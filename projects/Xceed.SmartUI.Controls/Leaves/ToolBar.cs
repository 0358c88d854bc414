using System;
using System.Drawing;
using System.Windows.Forms;

// The tool bar's items 020 names and no folder holds, modelled on Tool.
namespace Xceed.SmartUI.Controls.ToolBar
{
  /// <summary>Text (and image) on a tool bar that does nothing when clicked.</summary>
  public class LabelTool : SmartItem
  {
    public LabelTool() { }
    public LabelTool( string text ) : base( text ) { }
    public LabelTool( int imageIndex ) : base( imageIndex ) { }
    public LabelTool( string text, int imageIndex ) : base( text, imageIndex ) { }

    public override bool CanBeSelected
    {
      // At run time a label never takes the selection; only the designer can select it.
      get { return this.SmartDesignMode; }
    }

    protected override bool DefaultFitHeightToLayout
    {
      // A label takes the bar's height instead of its own, so its text centres with the other
      // tools.
      get { return true; }
    }

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      Size text = Size.Ceiling( SmartPaint.MeasureString( graphics, this.Text, font, format ) );
      int imageWidth = this.HasImage ? this.ImageSize.Width + Tool.ImageMargin : 0;
      // Tool.LeftMargin pads both sides equally, and Tool.ImageMargin is the gap after the image.
      // These are the same constants PaintForeground uses, so size and drawing stay in step.
      return new Size( Tool.LeftMargin + imageWidth + text.Width + Tool.LeftMargin, Math.Max( text.Height, this.ImageSize.Height ) + 6 );
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      int x = Tool.LeftMargin;
      if( this.HasImage )
      {
        e.SmartPaint.DrawImage( new Rectangle( x, ( e.Bounds.Height - this.ImageSize.Height ) / 2, this.ImageSize.Width, this.ImageSize.Height ) );
        x += this.ImageSize.Width + Tool.ImageMargin;
      }
      // The text gets whatever width is left right of the image, centred vertically.
      e.SmartPaint.DrawString( this.Text, new Rectangle( x, 0, e.Bounds.Width - x, e.Bounds.Height ), ContentAlignment.MiddleLeft );
    }

    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new LabelToolAccessibleObject( this );
    }

    private class LabelToolAccessibleObject : SmartItemAccessibleObject
    {
      public LabelToolAccessibleObject( LabelTool owner ) : base( owner ) { }
      protected override AccessibleRole GetRoleCore() { return AccessibleRole.StaticText; }
    }
  }

  /// <summary>An entry of a ComboBoxTool's list: clicking it makes it the tool's selected item and closes the list.</summary>
  public class ComboBoxItem : SmartItem
  {
    public ComboBoxItem() { }
    public ComboBoxItem( string text ) : base( text ) { }
    public ComboBoxItem( int imageIndex ) : base( imageIndex ) { }
    public ComboBoxItem( string text, int imageIndex ) : base( text, imageIndex ) { }

    protected override bool DefaultFitWidthToLayout
    {
      get { return true; }
    }

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      Size text = Size.Ceiling( SmartPaint.MeasureString( graphics, this.Text, font, format ) );
      int imageWidth = this.HasImage ? this.ImageSize.Width + 2 : 0;
      // With a 16-pixel image and 60x13 text the size is 16+2+60+6 = 84 by max(13,16)+2 = 18.
      return new Size( imageWidth + text.Width + 6, Math.Max( text.Height, this.ImageSize.Height ) + 2 );
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      // Hovering selects the entry, so the keyboard selection follows the pointer through the
      // list.
      if( this.CanBeSelected )
        this.Selected = true;
      base.OnMouseEnter( e );
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      // A hovered entry is highlighted even when unselected. The highlight text colour then stays
      // set for the rest of this paint.
      if( this.IsSelected || this.HasMouseOver )
      {
        e.SmartPaint.FillRectangle( SystemColors.Highlight, e.Bounds );
        e.SmartPaint.ForeColor = SystemColors.HighlightText;
      }
      int x = 2;
      if( this.HasImage )
      {
        e.SmartPaint.DrawImage( new Rectangle( x, ( e.Bounds.Height - this.ImageSize.Height ) / 2, this.ImageSize.Width, this.ImageSize.Height ) );
        x += this.ImageSize.Width + 2;
      }
      e.SmartPaint.DrawString( this.Text, new Rectangle( x, 0, e.Bounds.Width - x, e.Bounds.Height ), ContentAlignment.MiddleLeft );
    }

    protected override void OnClick( SmartItemClickEventArgs e )
    {
      // Only an entry whose parent is a ComboBoxTool changes a selection; elsewhere a click only
      // does the base handling.
      ComboBoxTool comboBox = this.ParentItem as ComboBoxTool;
      if( comboBox != null )
      {
        // The entry becomes the selected item before the list closes.
        comboBox.SelectedItem = this;
        comboBox.CloseDropDown();
      }
      base.OnClick( e );
    }

    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new ComboBoxItemAccessibleObject( this );
    }
  }
}

namespace Xceed.SmartUI.Controls.ExplorerTaskPane
{
  /// <summary>The Explorer task pane's group; 020 names it only to keep it off the other controls.</summary>
  public class Group : SmartItem
  {
  }
}
