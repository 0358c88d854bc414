using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Attributes;
using Xceed.SmartUI.Forms;

// The menu bar's items 020 names and no folder holds, modelled on MenuItem.
namespace Xceed.SmartUI.Controls.MenuBar
{
  /// <summary>
  /// An item of the menu bar itself: its items drop down below it. Not a MenuItem: a MenuItem's hover starts the
  /// timer that closes its collection's open drop-down, which on the bar would close the menu just opened.
  /// </summary>
  [DropDownAttribute( typeof( TopMenuForm ) )]
  public class MainMenuItem : SmartItem
  {
    private int m_minStripWidth;

    public MainMenuItem()
    {
      this.Initialize();
    }

    public MainMenuItem( string text )
      : base( text )
    {
      this.Initialize();
    }

    public MainMenuItem( int imageIndex )
      : base( imageIndex )
    {
      this.Initialize();
    }

    public MainMenuItem( string text, int imageIndex )
      : base( text, imageIndex )
    {
      this.Initialize();
    }

    private void Initialize()
    {
      // The cast truncates the font height: 15.6 gives 15.
      m_minStripWidth = (int)this.Font.GetHeight();
    }

    /// <summary>Whether the items shown only in extend mode show in this menu.</summary>
    public bool InExtendMode { get; set; }

    /// <summary>Width of the image strip of the menu (follows the largest font of its items).</summary>
    public int MinStripWidth
    {
      get { return m_minStripWidth; }
      set { m_minStripWidth = value; }
    }

    protected override SmartLayout CreateDefaultLayout()
    {
      return new PopupMenuLayout();
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      this.Invalidate();
      base.OnMouseLeave( e );
    }

    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new MenuItemAccessibleObject( this );
    }

    /// <summary>Opens the next bar menu (wrapping), its first item selected.</summary>
    public void SelectNextItem()
    {
      // Takes the next visible, enabled item, or wraps to the first. With no other such item,
      // MoveTo does nothing.
      this.MoveTo( this.ContainingCollection.GetNextItem( this, SmartItemState.Visible | SmartItemState.Enabled )
        ?? this.ContainingCollection.GetFirstItem( SmartItemState.Visible | SmartItemState.Enabled ) );
    }

    /// <summary>
    /// Only another MainMenuItem can take the selection; anything else, or this item, is ignored.
    /// </summary>
    private void MoveTo( SmartItem item )
    {
      MainMenuItem next = item as MainMenuItem;
      if( next == null || next == this )
        return;
      // The open menu is closed before the next one is selected, so two bar menus are never open
      // at once.
      this.ContainingCollection.DroppedDownItem = null;
      next.Selected = true;
      if( next.Items.Count > 0 )
      {
        // A bar item without sub-items stays selected with nothing dropped down.
        this.ContainingCollection.DroppedDownItem = next;
        next.Items.SelectFirstItem();
      }
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      // While a bar menu is open, pointing at another bar item opens its menu instead.
      SmartItem dropped = this.ContainingCollection == null ? null : this.ContainingCollection.DroppedDownItem;
      // dropped was read before selecting and calling the base handler, so it reflects the menu
      // open when the pointer arrived.
      if( this.CanBeSelected )
        this.Selected = true;
      this.Invalidate();
      base.OnMouseEnter( e );
      // With no menu open, hovering only highlights the item.
      if( dropped != null && dropped != this && this.Items.Count > 0 )
        this.ContainingCollection.DroppedDownItem = this;
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      switch( e.KeyCode )
      {
        case Keys.Down:
        case Keys.Enter:
          // An item without sub-items is clicked instead of opened.
          if( this.Items.Count > 0 )
          {
            this.ContainingCollection.DroppedDownItem = this;
            this.Items.SelectFirstItem();
          }
          else
          {
            this.DoClick( ClickSource.Keyboard );
          }
          e.Handled = true;
          return;
        case Keys.Right:
          this.SelectNextItem();
          e.Handled = true;
          return;
        case Keys.Left:
          // Takes the previous item, or wraps to the last.
          this.MoveTo( this.ContainingCollection.GetPreviousItem( this, SmartItemState.Visible | SmartItemState.Enabled )
            ?? this.ContainingCollection.GetLastItem( SmartItemState.Visible | SmartItemState.Enabled ) );
          e.Handled = true;
          return;
      }
      base.OnKeyDown( e );
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      SmartPaint paint = e.SmartPaint;
      // While the menu is open, the pressed look takes precedence over hover and selection.
      if( this.IsDropDownOpen )
      {
        paint.DrawThemePart( Xceed.SmartUI.UIStyle.ThemePart.MenuToolBackgroundPressedAndPopped, e.Bounds );
        paint.DrawRectangle( paint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.MenuBorder ), e.Bounds );
      }
      else if( ( this.HasMouseOver || this.IsSelected ) && this.IsEnabled )
      {
        paint.DrawThemePart( Xceed.SmartUI.UIStyle.ThemePart.MenuSelectUp, e.Bounds );
        paint.DrawRectangle( paint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.BorderSelected ), e.Bounds );
      }
      // The 4-pixel left margin and the 2-pixel gap after the image match the sizes CalculateSize
      // adds.
      int x = 4;
      if( this.HasImage )
      {
        paint.DrawImage( new Rectangle( x, ( e.Bounds.Height - this.ImageSize.Height ) / 2, this.ImageSize.Width, this.ImageSize.Height ) );
        x += this.ImageSize.Width + 2;
      }
      paint.DrawString( this.Text, new Rectangle( x, 0, e.Bounds.Width - x, e.Bounds.Height ), ContentAlignment.MiddleLeft );
    }

    /// <summary>Image and text side by side with 4 pixels each side; no image strip on the bar.</summary>
    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      Size text = Size.Ceiling( SmartPaint.MeasureString( graphics, this.Text, font, format ) );
      // With text 40×13 and a 16×16 image: width 40 + 8 + 18 = 66, height max(13, 16) + 6 = 22.
      int width = text.Width + 8 + ( this.HasImage ? this.ImageSize.Width + 2 : 0 );
      return new Size( width, Math.Max( text.Height, this.ImageSize.Height ) + 6 );
    }
  }

  /// <summary>A menu entry that opens a sub-menu to its right.</summary>
  [DropDownAttribute( typeof( TopMenuForm ) )]
  public class PopupMenuItem : MenuItem
  {
    public PopupMenuItem()
    {
      // Clicking an entry that opens a sub-menu must not close the menus it belongs to.
      this.CloseMenusOnClick = false;
    }

    public PopupMenuItem( string text )
      : base( text )
    {
      this.CloseMenusOnClick = false;
    }

    public PopupMenuItem( int imageIndex )
      : base( imageIndex )
    {
      this.CloseMenusOnClick = false;
    }

    public PopupMenuItem( string text, int imageIndex )
      : base( text, imageIndex )
    {
      this.CloseMenusOnClick = false;
    }

    public bool InExtendMode { get; set; }

    public int MinStripWidth { get; set; }

    protected override SmartLayout CreateDefaultLayout()
    {
      return new PopupMenuLayout();
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      base.OnMouseEnter( e );
      // Hovering opens the sub-menu only when the entry is enabled and has items.
      if( this.ContainingCollection != null && this.Items.Count > 0 && this.IsEnabled )
        this.ContainingCollection.DroppedDownItem = this;
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      // Right and Enter open the sub-menu; other keys, Left among them, go to the base handler.
      if( e.KeyCode == Keys.Right || e.KeyCode == Keys.Enter )
      {
        if( this.Items.Count > 0 )
        {
          this.ContainingCollection.DroppedDownItem = this;
          this.Items.SelectFirstItem();
        }
        e.Handled = true;
        return;
      }
      base.OnKeyDown( e );
    }

    /// <summary>A click opens the sub-menu and leaves it open (the pointer over the entry has often opened it already).</summary>
    protected override void OnClick( SmartItemClickEventArgs e )
    {
      if( !this.IsDropDownOpen )
        base.OnClick( e );
    }

    /// <summary>A menu entry with an arrow at its right.</summary>
    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      base.PaintForeground( e );
      // The arrow is 4 pixels wide and 8 tall, 10 pixels from the right edge, centred vertically.
      int x = e.Bounds.Right - 10, y = e.Bounds.Height / 2;
      using( SolidBrush brush = new SolidBrush( e.SmartPaint.ForeColor ) )
        e.Graphics.FillPolygon( brush, new Point[] { new Point( x, y - 4 ), new Point( x + 4, y ), new Point( x, y + 4 ) } );
    }
  }

  /// <summary>A line between menu entries.</summary>
  public class SeparatorMenuItem : MenuItem
  {
    public SeparatorMenuItem()
    {
    }

    public override bool CanBeSelected
    {
      get { return false; }
    }

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      // The height of 5 leaves room for the two lines at y 2 and 3.
      return new Size( this.GetMinStripWidth() + 8, 5 );
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      this.PaintBackground( e );
      // The lines start 2 pixels past the image strip and end 2 pixels before the right edge. Dark
      // above light gives an etched line.
      int left = this.GetMinStripWidth() + 2;
      e.SmartPaint.DrawLine( SystemColors.ControlDark, new Point( left, 2 ), new Point( e.Bounds.Right - 2, 2 ) );
      e.SmartPaint.DrawLine( SystemColors.ControlLightLight, new Point( left, 3 ), new Point( e.Bounds.Right - 2, 3 ) );
    }
  }

  /// <summary>The drop-down of a bar menu or sub-menu.</summary>
  public class TopMenuForm : DropDownForm
  {
    public TopMenuForm( Form owner, SmartItem parentItem )
      : base( owner, parentItem )
    {
      this.ShadowedParentItem = true;
      this.AccessibleRole = AccessibleRole.MenuPopup;
    }

    /// <summary>Whether the bar item keeps its pressed look joined to the menu.</summary>
    public bool ShadowedParentItem { get; set; }
  }

  /// <summary>The minimize, restore and close buttons of a maximized MDI child, at the right end of the bar.</summary>
  public abstract class MDIControlButtonItem : SmartItem
  {
    protected MDIControlButtonItem( bool enabled )
    {
      // Only the minimize and restore buttons can start disabled; close always starts enabled.
      this.Enabled = enabled;
    }

    protected abstract CaptionButton Button { get; }

    /// <summary>The maximized child the buttons act on.</summary>
    protected Form ActiveMdiChild
    {
      // Returns null when no control, form or active child exists, and OnClick then does nothing.
      get
      {
        SmartControl control = this.RootSmartControl;
        Form form = ( control == null ) ? null : control.FindForm();
        return ( form == null ) ? null : form.ActiveMdiChild;
      }
    }

    public override bool CanBeSelected
    {
      get { return false; }
    }

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      return new Size( 17, 15 );
    }

    /// <summary>
    /// Each mouse change repaints, so the pushed and hover looks follow the pointer.
    /// </summary>
    protected override void OnMouseEnter( EventArgs e ) { this.Invalidate(); base.OnMouseEnter( e ); }
    protected override void OnMouseLeave( EventArgs e ) { this.Invalidate(); base.OnMouseLeave( e ); }
    protected override void OnMouseDown( MouseEventArgs e ) { this.Invalidate(); base.OnMouseDown( e ); }
    protected override void OnMouseUp( MouseEventArgs e ) { this.Invalidate(); base.OnMouseUp( e ); }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      ButtonState state = ButtonState.Flat;
      // Disabled takes precedence over pushed. Pushed needs the button down with the pointer still
      // over it.
      if( !this.IsEnabled )
        state |= ButtonState.Inactive;
      else if( this.HasMouseDown && this.HasMouseOver )
        state |= ButtonState.Pushed;
      SmartMenuBar menuBar = this.RootSmartControl as SmartMenuBar;
      // The buttons also look inactive while the MDI container isn't the active form.
      if( menuBar != null && !menuBar.ParentMDIContainerActivated )
        state |= ButtonState.Inactive;
      // The button is drawn 1 pixel inside the item's bounds.
      ControlPaint.DrawCaptionButton( e.Graphics, new Rectangle( 1, 1, e.Bounds.Width - 2, e.Bounds.Height - 2 ), this.Button, state );
    }

    protected override void OnClick( SmartItemClickEventArgs e )
    {
      // Click handlers run before the child changes window state or closes.
      base.OnClick( e );
      Form child = this.ActiveMdiChild;
      if( child != null )
        this.Act( child );
    }

    protected abstract void Act( Form child );

    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new MenuItemAccessibleObject( this );
    }
  }

  public class MDIMinimizeButtonItem : MDIControlButtonItem
  {
    public MDIMinimizeButtonItem( bool enabled ) : base( enabled ) { }
    protected override CaptionButton Button { get { return CaptionButton.Minimize; } }
    protected override void Act( Form child ) { child.WindowState = FormWindowState.Minimized; }
  }

  public class MDIRestoreButtonItem : MDIControlButtonItem
  {
    public MDIRestoreButtonItem( bool enabled ) : base( enabled ) { }
    protected override CaptionButton Button { get { return CaptionButton.Restore; } }
    protected override void Act( Form child ) { child.WindowState = FormWindowState.Normal; }
  }

  public class MDICloseButtonItem : MDIControlButtonItem
  {
    public MDICloseButtonItem() : base( true ) { }
    protected override CaptionButton Button { get { return CaptionButton.Close; } }
    protected override void Act( Form child ) { child.Close(); }
  }

  /// <summary>The bar's items from the left in rows; the MDI buttons at the right end of the first row.</summary>
  public class MenuBarLayout : SmartLayout
  {
    protected override bool AutoHeight
    {
      get { return true; }
    }

    protected override void Layout()
    {
      // At least 1, so rows always advance even when every item has zero height.
      int rowHeight = Math.Max( this.MaxIdealSize.Height, 1 );
      int buttonsWidth = 0;
      foreach( SmartItem item in this.VisibleSmartItems )
        if( item is MDIControlButtonItem )
          buttonsWidth += item.IdealSize.Width;
      // Items wrap before the space the MDI buttons take at the right.
      int width = this.ContainerSize.Width - buttonsWidth;
      Point position = Point.Empty;
      foreach( SmartItem item in this.VisibleSmartItems )
      {
        if( item is MDIControlButtonItem )
          continue;
        Size size = item.IdealSize;
        // The position.X > 0 test keeps an item wider than the row on its own row instead of
        // opening an empty one before it.
        if( position.X > 0 && position.X + size.Width > width )
        {
          position.X = 0;
          position.Y += rowHeight;
        }
        this.SetSmartItemBounds( item, new Rectangle( position.X, position.Y, size.Width, rowHeight ) );
        position.X += size.Width;
      }
      int x = this.ContainerSize.Width - buttonsWidth;
      foreach( SmartItem item in this.VisibleSmartItems )
      {
        if( !( item is MDIControlButtonItem ) )
          continue;
        Size size = item.IdealSize;
        // The buttons are centred in the first row: a 22-pixel row and a 15-pixel button give y =
        // 3.
        this.SetSmartItemBounds( item, new Rectangle( x, ( rowHeight - size.Height ) / 2, size.Width, size.Height ) );
        x += size.Width;
      }
      // The height ends at the last row's bottom: two rows of 22 give 44.
      this.SetSizeForDrawingSmartItems( new Size( this.ContainerSize.Width, position.Y + rowHeight ) );
    }
  }

  /// <summary>Listens to the MDI client of the form the bar handles the MDI buttons of.</summary>
  internal class MdiClientSubClass : NativeWindow
  {
  }

  internal class SmartMenuBarAccessibleObject : SmartControlAccessibleObject
  {
    public SmartMenuBarAccessibleObject( SmartMenuBar owner )
      : base( owner )
    {
    }

    public override AccessibleRole Role
    {
      get { return AccessibleRole.MenuBar; }
    }
  }

  internal class MenuItemAccessibleObject : SmartItemAccessibleObject
  {
    public MenuItemAccessibleObject( SmartItem owner )
      : base( owner )
    {
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.MenuItem;
    }

    protected override string GetValueCore()
    {
      IShortcut shortcut = this.Owner as IShortcut;
      // The value is the shortcut text, or null when the item has no shortcut.
      return ( shortcut == null || shortcut.Shortcut == Shortcut.None ) ? null : MenuItem.ShortcutToString( shortcut.Shortcut );
    }
  }
}
