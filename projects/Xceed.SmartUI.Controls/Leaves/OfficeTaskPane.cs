using System;
using System.Drawing;
using System.Windows.Forms;

// The Office task pane's group 020 names and no folder holds, modelled on OutlookShortcutBar.Group.
namespace Xceed.SmartUI.Controls.OfficeTaskPane
{
  /// <summary>A section of the task pane: a bold title over its tasks.</summary>
  public class Group : SmartItem
  {
    public Group() { this.Initialize(); }
    public Group( string text ) : base( text ) { this.Initialize(); }
    public Group( int imageIndex ) : base( imageIndex ) { this.Initialize(); }
    public Group( string text, int imageIndex ) : base( text, imageIndex ) { this.Initialize(); }

    private void Initialize()
    {
      // The group's tasks sit inside these margins, clear of the bold title and of the rule drawn
      // under it.
      this.Items.InnerMargins = new Xceed.SmartUI.UIStyle.Margins( 8, 4, 2, 6 );
    }

    protected override bool DefaultFitWidthToLayout
    {
      get { return true; }
    }

    public override bool CanBeSelected
    {
      // At run time a group title never takes the selection; only the designer can select it.
      get { return this.SmartDesignMode; }
    }

    protected override Type[] PreferredSmartItemTypes
    {
      get { return new Type[] { typeof( Task ) }; }
    }

    protected override SmartLayout CreateDefaultLayout()
    {
      return new OfficeTaskPaneLayout();
    }

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      // Measured in bold because PaintForeground draws the title in bold, so the size fits what is
      // painted.
      using( Font bold = new Font( font, FontStyle.Bold ) )
      {
        Size text = Size.Ceiling( SmartPaint.MeasureString( graphics, this.Text, bold, format ) );
        int imageWidth = this.HasImage ? this.ImageSize.Width + 4 : 0;
        // The 8 is 4 pixels each side, matching PaintForeground's start at x = 4 and the rule
        // ending 4 short. A 16-pixel image and 80x13 text give 16+4+80+8 = 108 by max(13,16)+6 =
        // 22.
        return new Size( imageWidth + text.Width + 8, Math.Max( text.Height, this.ImageSize.Height ) + 6 );
      }
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      int x = 4;
      if( this.HasImage )
      {
        e.SmartPaint.DrawImage( new Rectangle( x, ( e.Bounds.Height - this.ImageSize.Height ) / 2, this.ImageSize.Width, this.ImageSize.Height ) );
        x += this.ImageSize.Width + 4;
      }
      Font font = e.SmartPaint.Font;
      using( Font bold = new Font( font, FontStyle.Bold ) )
      {
        e.SmartPaint.Font = bold;
        // The text stops one row short of the bottom, so it never covers the rule drawn on that
        // last row.
        e.SmartPaint.DrawString( this.Text, new Rectangle( x, 0, e.Bounds.Width - x, e.Bounds.Height - 1 ), ContentAlignment.MiddleLeft );
        // The caller's font is put back before the bold one is disposed at the end of the using
        // block.
        e.SmartPaint.Font = font;
      }
      e.SmartPaint.DrawLine( e.SmartPaint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.Border ),
        new Point( 4, e.Bounds.Height - 1 ), new Point( e.Bounds.Width - 4, e.Bounds.Height - 1 ) );
    }

    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new GroupAccessibleObject( this );
    }

    private class GroupAccessibleObject : SmartItemAccessibleObject
    {
      public GroupAccessibleObject( Group owner ) : base( owner ) { }
      protected override AccessibleRole GetRoleCore() { return AccessibleRole.Grouping; }
    }
  }

  /// <summary>Items one under the other across the pane, each with its items under it, 4 pixels apart.</summary>
  public class OfficeTaskPaneLayout : SmartLayout
  {
    protected override void Layout()
    {
      int y = 0;
      foreach( SmartItem item in this.VisibleSmartItems )
      {
        Size size = item.IdealSize;
        // A Group stretches to the container's width because its DefaultFitWidthToLayout is true.
        if( item.FitWidthToLayout )
          size.Width = this.ContainerSize.Width;
        this.SetSmartItemBounds( item, new Rectangle( 0, y, size.Width, size.Height ) );
        y += size.Height;
        // The item's own items are laid out right under it, and y moves past the height that call
        // returns.
        y += this.LayoutVerticalSubItems( item, y, 0, 0 );
        // Only groups get the 4-pixel gap; tasks follow each other with no gap.
        if( item is Group )
          y += 4;
      }
    }
  }
}
