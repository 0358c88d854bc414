// Stand-in (plain) for the SmartUI item framework that no folder holds: the control that holds items, lays them out,
// paints them through SmartPaint, routes the mouse and keys to them, runs the selection and fires item shortcuts.
// No scrolling. Not the product's framework.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.UIStyle;
using Xceed.Utils.Win32;

namespace Xceed.SmartUI.Controls
{
  [ToolboxItem( false )]
  public class SmartControl : Control
  {
    private static readonly ArrayList s_shortcutControls = new ArrayList();
    private static ShortcutFilter s_filter;
    private readonly Hashtable m_properties = new Hashtable();
    private SmartItemCollection m_items;
    private SmartItem m_parentItem;
    private SmartItem m_selectedItem, m_mouseItem, m_mouseDownItem;
    private Xceed.SmartUI.UIStyle.UIStyle m_uiStyle;
    private bool m_uiStyleSet;
    private ImageList m_imageList;
    private bool m_layoutValid;
    private int m_suspendCount;
    private bool m_inLayout;
    private Color m_backColor = Color.Empty, m_foreColor = Color.Empty;
    private Font m_font;

    public SmartControl()
    {
      this.SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
        | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true );
      m_items = new SmartItemCollection( null, this );
      this.Size = this.DefaultSize;
    }

    public SmartControl( Type callerType )
      : this()
    {
    }

    public SmartControl( IContainer container )
      : this()
    {
      if( container != null )
        container.Add( this );
    }

    /// <summary>A drop-down's control: shows the items of parentItem.</summary>
    internal SmartControl( SmartItem parentItem )
      : this()
    {
      m_parentItem = parentItem;
      m_items = parentItem.Items;
      m_items.SmartControl = this;
      SmartControl root = parentItem.RootSmartControl ?? parentItem.ParentSmartControl;
      if( root != null )
      {
        m_uiStyle = root.UIStyle;
        m_uiStyleSet = true;
        this.Font = root.Font;
        m_imageList = root.ImageList;
      }
    }

    internal void ReleaseItems()
    {
      if( m_parentItem != null && m_items.SmartControl == this )
        m_items.SmartControl = null;
    }

    #region Items

    public SmartItemCollection Items { get { return m_items; } }

    /// <summary>All the items of the control, those it adds itself included.</summary>
    public SmartItemCollection InternalItems { get { return m_items; } }

    public SmartItem ParentItem { get { return m_parentItem; } }

    public SmartItemList VisibleItems { get { return m_items.VisibleItems; } }

    public ImageList ImageList
    {
      get { return m_imageList; }
      set { m_imageList = value; this.InvalidateSizes(); }
    }

    protected virtual SmartLayout CreateDefaultLayout() { return new VerticalLayout(); }
    internal SmartLayout CreateDefaultLayoutInternal() { return this.CreateDefaultLayout(); }
    protected virtual Type[] PreferredSmartItemTypes { get { return null; } }
    protected virtual Type[] ExcludedSmartItemTypes { get { return null; } }

    protected object GetPropertyValue( object key, object defaultValue )
    {
      return m_properties.ContainsKey( key ) ? m_properties[ key ] : defaultValue;
    }

    protected void SetPropertyValue( object key, object value )
    {
      m_properties[ key ] = value;
    }

    /// <summary>Every item (or every shown item) of the given type, depth first.</summary>
    protected ArrayList GetItemsFromType( Type type, bool onlyVisible )
    {
      ArrayList list = new ArrayList();
      CollectItems( m_items, type, onlyVisible, list );
      return list;
    }

    private static void CollectItems( SmartItemCollection items, Type type, bool onlyVisible, ArrayList list )
    {
      foreach( SmartItem item in items )
      {
        if( onlyVisible && !item.IsVisible )
          continue;
        if( type.IsInstanceOfType( item ) )
          list.Add( item );
        if( item.Items.Count > 0 && ( !onlyVisible || item.Items.Shown ) )
          CollectItems( item.Items, type, onlyVisible, list );
      }
    }

    /// <summary>The items in the order they are shown (the ones shown in place under their item included).</summary>
    internal ArrayList ShownItems
    {
      get
      {
        this.EnsureLayout();
        return this.GetItemsFromType( typeof( SmartItem ), true );
      }
    }

    internal bool SmartDesignModeInternal { get { return this.DesignMode; } }

    internal void ForgetItem( SmartItem item )
    {
      if( m_selectedItem == item )
        m_selectedItem = null;
      if( m_mouseItem == item )
        m_mouseItem = null;
      if( m_mouseDownItem == item )
        m_mouseDownItem = null;
    }

    #endregion

    #region Selection

    public SmartItem SelectedItem
    {
      get { return m_selectedItem; }
      set
      {
        if( m_selectedItem == value )
          return;
        SmartItem old = m_selectedItem;
        m_selectedItem = value;
        if( old != null )
          old.SelectedChangedInternal();
        if( value != null )
        {
          value.MakeVisibleInternal();
          value.SelectedChangedInternal();
        }
      }
    }

    protected SmartItem GetNextItem( SmartItem item )
    {
      ArrayList shown = this.ShownItems;
      int index = shown.IndexOf( item );
      return ( index + 1 < shown.Count ) ? (SmartItem)shown[ index + 1 ] : null;
    }

    protected SmartItem GetPreviousItem( SmartItem item )
    {
      ArrayList shown = this.ShownItems;
      int index = shown.IndexOf( item );
      if( index < 0 )
        index = shown.Count;
      return ( index > 0 ) ? (SmartItem)shown[ index - 1 ] : null;
    }

    public bool SelectNextItem()
    {
      for( SmartItem item = this.GetNextItem( m_selectedItem ); item != null; item = this.GetNextItem( item ) )
      {
        if( item.CanBeSelected )
        {
          this.SelectedItem = item;
          return true;
        }
      }
      return false;
    }

    public bool SelectPreviousItem()
    {
      for( SmartItem item = this.GetPreviousItem( m_selectedItem ); item != null; item = this.GetPreviousItem( item ) )
      {
        if( item.CanBeSelected )
        {
          this.SelectedItem = item;
          return true;
        }
      }
      return false;
    }

    #endregion

    #region Look

    [Category( "Appearance" )]
    public Xceed.SmartUI.UIStyle.UIStyle UIStyle
    {
      get { return m_uiStyleSet ? m_uiStyle : this.DefaultUIStyle; }
      set
      {
        if( !this.IsUIStyleSupported( value ) )
          throw new ArgumentException( "The " + value + " UIStyle is not supported by " + this.GetType().Name + "." );
        m_uiStyle = value;
        m_uiStyleSet = true;
        this.InvalidateSizes();
        this.OnUIStyleChanged( EventArgs.Empty );
      }
    }

    protected virtual Xceed.SmartUI.UIStyle.UIStyle DefaultUIStyle { get { return Xceed.SmartUI.UIStyle.UIStyle.Default; } }

    protected virtual bool IsUIStyleSupported( Xceed.SmartUI.UIStyle.UIStyle style ) { return true; }

    protected virtual void OnUIStyleChanged( EventArgs e )
    {
    }

    protected new virtual Color DefaultBackColor { get { return SystemColors.Control; } }
    protected new virtual Color DefaultForeColor { get { return SystemColors.ControlText; } }
    protected new virtual Font DefaultFont { get { return Control.DefaultFont; } }
    protected virtual bool DefaultGainFocusOnMouseDown { get { return true; } }

    public override Color BackColor
    {
      get { return m_backColor.IsEmpty ? this.DefaultBackColor : m_backColor; }
      set { m_backColor = value; base.BackColor = this.BackColor; this.Invalidate(); }
    }

    public override Color ForeColor
    {
      get { return m_foreColor.IsEmpty ? this.DefaultForeColor : m_foreColor; }
      set { m_foreColor = value; this.Invalidate(); this.OnForeColorChanged( EventArgs.Empty ); }
    }

    public override Font Font
    {
      get { return m_font ?? this.DefaultFont; }
      set
      {
        m_font = value;
        base.Font = value;
        this.InvalidateSizes();
      }
    }

    protected bool ShouldSerializeBackColor() { return !m_backColor.IsEmpty; }

    public override void ResetBackColor() { this.BackColor = Color.Empty; }

    public override void ResetForeColor() { this.ForeColor = Color.Empty; }

    #endregion

    #region Layout

    public void SuspendUpdate() { m_suspendCount++; }

    public void ResumeUpdate()
    {
      if( m_suspendCount > 0 )
        m_suspendCount--;
      if( m_suspendCount == 0 )
        this.InvalidateLayout();
    }

    internal void InvalidateLayout()
    {
      m_layoutValid = false;
      if( m_suspendCount == 0 && !m_inLayout )
      {
        this.Invalidate();
        if( this.IsHandleCreated && this.Layout_AutoSize )
          this.EnsureLayout();
      }
    }

    private bool Layout_AutoSize
    {
      get
      {
        SmartLayout layout = m_items.Layout;
        return layout != null && ( layout.AutoHeightInternal || layout.AutoWidthInternal );
      }
    }

    /// <summary>Lays the items out if anything changed; AutoHeight/AutoWidth layouts size the control to them.</summary>
    internal void EnsureLayout()
    {
      if( m_layoutValid || m_inLayout )
        return;
      SmartLayout layout = m_items.Layout;
      if( layout == null )
        return;
      m_inLayout = true;
      try
      {
        Margins margins = m_items.Margins;
        Size client = this.ClientSize;
        m_items.RelativeOrigin = new Point( margins.Left, margins.Top );
        m_items.m_containerSize = new Size( Math.Max( 0, client.Width - margins.Left - margins.Right ),
          Math.Max( 0, client.Height - margins.Top - margins.Bottom ) );
        layout.Refresh();
        Size required = m_items.GetRequiredSize();
        Size size = this.Size;
        if( layout.AutoHeightInternal && required.Height > 0 )
          size.Height = required.Height + size.Height - client.Height;
        if( layout.AutoWidthInternal && required.Width > 0 )
          size.Width = required.Width + size.Width - client.Width;
        if( size != this.Size && this.Dock != DockStyle.Fill )
        {
          this.Size = size;
          client = this.ClientSize;
          m_items.m_containerSize = new Size( Math.Max( 0, client.Width - margins.Left - margins.Right ),
            Math.Max( 0, client.Height - margins.Top - margins.Bottom ) );
          layout.Refresh();
        }
        m_layoutValid = true;
      }
      finally
      {
        m_inLayout = false;
      }
    }

    protected override void OnSizeChanged( EventArgs e )
    {
      base.OnSizeChanged( e );
      if( !m_inLayout )
        this.InvalidateLayout();
    }

    protected override void OnFontChanged( EventArgs e )
    {
      base.OnFontChanged( e );
      this.InvalidateSizes();
    }

    /// <summary>The items measure themselves again (the look, font or images they inherit changed).</summary>
    private void InvalidateSizes()
    {
      if( m_items == null )
        return;
      InvalidateSizes( m_items );
      this.InvalidateLayout();
    }

    private static void InvalidateSizes( SmartItemCollection items )
    {
      foreach( SmartItem item in items )
      {
        item.m_idealSizeValid = false;
        InvalidateSizes( item.Items );
      }
    }

    #endregion

    #region Painting

    protected override void OnPaint( PaintEventArgs e )
    {
      this.EnsureLayout();
      using( SmartPaint paint = new SmartPaint( e.Graphics, this, null ) )
      {
        this.PaintItemsBackground( new SmartPaintEventArgs( e.Graphics, this.ClientRectangle, paint ) );
      }
      this.PaintCollection( e.Graphics, m_items );
      base.OnPaint( e );
    }

    protected virtual void PaintItemsBackground( SmartPaintEventArgs e )
    {
      // the control's BackColor is already painted (OnPaintBackground)
      e.SmartPaint.FillRectangle( m_items.BackColor, e.Bounds );
      if( m_items.Borders != null )
        m_items.Borders.Paint( e.SmartPaint, e.Bounds );
    }

    private void PaintCollection( Graphics graphics, SmartItemCollection items )
    {
      foreach( SmartItem item in items )
      {
        if( !item.IsVisible )
          continue;
        Rectangle bounds = item.Bounds;
        if( bounds.Width > 0 && bounds.Height > 0 )
        {
          System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
          try
          {
            graphics.TranslateTransform( bounds.X, bounds.Y );
            graphics.SetClip( new Rectangle( 0, 0, bounds.Width, bounds.Height ) );
            using( SmartPaint paint = new SmartPaint( graphics, this, item ) )
            {
              item.PaintForegroundInternal( new SmartItemPaintEventArgs( graphics, new Rectangle( Point.Empty, bounds.Size ), paint ) );
            }
          }
          finally
          {
            graphics.Restore( state );
          }
        }
        if( item.Items.Count > 0 && item.Items.Shown && item.Items.SmartControl == null )
        {
          Rectangle area = item.Items.Area;
          using( SmartPaint paint = new SmartPaint( graphics, this, item ) )
            item.PaintItemsBackgroundInternal( new SmartPaintEventArgs( graphics, area, paint ) );
          this.PaintCollection( graphics, item.Items );
        }
      }
    }

    #endregion

    #region Mouse

    /// <summary>The shown item under a client point (the deepest one), with the part of it hit.</summary>
    internal SmartItem ItemFromPoint( Point point, out SmartItemSection section )
    {
      ArrayList shown = this.ShownItems;
      for( int i = shown.Count - 1; i >= 0; i-- )
      {
        SmartItem item = (SmartItem)shown[ i ];
        Rectangle bounds = item.Bounds;
        if( bounds.Contains( point ) )
        {
          section = item.HitTest( new Point( point.X - bounds.X, point.Y - bounds.Y ) );
          if( section == SmartItemSection.None || section == SmartItemSection.Client )
            continue;
          return item;
        }
      }
      section = SmartItemSection.None;
      return null;
    }

    private MouseEventArgs ToItem( SmartItem item, MouseEventArgs e )
    {
      Rectangle bounds = item.Bounds;
      return new MouseEventArgs( e.Button, e.Clicks, e.X - bounds.X, e.Y - bounds.Y, e.Delta );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );
      SmartItemSection section;
      SmartItem item = this.ItemFromPoint( e.Location, out section );
      if( item != m_mouseItem )
      {
        SmartItem old = m_mouseItem;
        m_mouseItem = item;
        if( old != null )
          old.RaiseMouseLeave();
        if( item != null )
          item.RaiseMouseEnter();
        this.Cursor = ( item == null ) ? Cursors.Default : item.CursorInternal;
      }
      if( item != null )
        item.RaiseMouseMove( this.ToItem( item, e ) );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );
      if( m_mouseItem != null )
      {
        SmartItem old = m_mouseItem;
        m_mouseItem = null;
        old.RaiseMouseLeave();
      }
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      if( this.DefaultGainFocusOnMouseDown && this.CanFocus && !this.Focused )
        this.Focus();
      base.OnMouseDown( e );
      SmartItemSection section;
      SmartItem item = this.ItemFromPoint( e.Location, out section );
      m_mouseDownItem = item;
      if( item == null )
        return;
      if( item != m_mouseItem )
      {
        if( m_mouseItem != null )
          m_mouseItem.RaiseMouseLeave();
        m_mouseItem = item;
        item.RaiseMouseEnter();
      }
      item.m_lastHitSection = section;
      item.RaiseMouseDown( this.ToItem( item, e ) );
      // A drop-down opens on the press, as menus do.
      if( e.Button == MouseButtons.Left && item.HasDropDown && section != SmartItemSection.Section1 )
      {
        m_mouseDownItem = null;
        item.DoClick( ClickSource.Mouse );
      }
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );
      SmartItem down = m_mouseDownItem;
      m_mouseDownItem = null;
      SmartItemSection section;
      SmartItem item = this.ItemFromPoint( e.Location, out section );
      if( down != null )
        down.RaiseMouseUp( this.ToItem( down, e ) );
      else if( item != null && item.HasMouseDown )
        item.RaiseMouseUp( this.ToItem( item, e ) );
      if( down != null && down == item && e.Button == MouseButtons.Left )
      {
        down.m_lastHitSection = section;
        down.DoClick( ClickSource.Mouse );
      }
    }

    #endregion

    #region Keys

    protected override bool IsInputKey( Keys keyData )
    {
      switch( keyData & Keys.KeyCode )
      {
        case Keys.Up:
        case Keys.Down:
        case Keys.Left:
        case Keys.Right:
          return true;
      }
      return base.IsInputKey( keyData );
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );
      if( e.Handled )
        return;
      if( m_selectedItem != null )
      {
        m_selectedItem.RaiseKeyDown( e );
        if( e.Handled )
          return;
      }
      switch( e.KeyData )
      {
        case Keys.Up:
        case Keys.Left:
          e.Handled = this.SelectPreviousItem();
          break;
        case Keys.Down:
        case Keys.Right:
          e.Handled = this.SelectNextItem();
          break;
      }
    }

    protected virtual void OnDropDownBegun( EventArgs e )
    {
    }

    internal void RaiseDropDownBegun()
    {
      this.OnDropDownBegun( EventArgs.Empty );
    }

    /// <summary>Fires the enabled item (any depth) whose shortcut is the key; Alt+letter runs a top item's mnemonic.</summary>
    internal bool ProcessShortcut( Keys keyData )
    {
      if( !this.Visible || !this.Enabled )
        return false;
      SmartItem item = FindShortcut( m_items, keyData );
      if( item != null )
      {
        item.DoClick( ClickSource.Shortcut );
        return true;
      }
      if( ( keyData & Keys.Modifiers ) == Keys.Alt )
      {
        foreach( SmartItem top in m_items )
        {
          if( top.CanBeSelected && top.IsMnemonic( keyData & Keys.KeyCode ) )
          {
            top.ProcessMnemonicInternal();
            return true;
          }
        }
      }
      return false;
    }

    private static SmartItem FindShortcut( SmartItemCollection items, Keys keyData )
    {
      foreach( SmartItem item in items )
      {
        IShortcut shortcut = item as IShortcut;
        if( shortcut != null && shortcut.Shortcut != Shortcut.None && (Keys)shortcut.Shortcut == keyData && item.IsEnabled )
          return item;
        SmartItem found = FindShortcut( item.Items, keyData );
        if( found != null )
          return found;
      }
      return null;
    }

    protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
    {
      if( this.ProcessShortcut( keyData ) )
        return true;
      return base.ProcessCmdKey( ref msg, keyData );
    }

    protected override void OnHandleCreated( EventArgs e )
    {
      base.OnHandleCreated( e );
      if( m_parentItem == null )
      {
        lock( s_shortcutControls )
        {
          s_shortcutControls.Add( new WeakReference( this ) );
          if( s_filter == null )
          {
            s_filter = new ShortcutFilter();
            Application.AddMessageFilter( s_filter );
          }
        }
      }
    }

    /// <summary>
    /// Gives the key presses of a form to the open drop-downs (they never take the focus), then to the item shortcuts
    /// of its SmartControls, wherever the focus is; a press of the mouse outside the open drop-downs closes them.
    /// </summary>
    private class ShortcutFilter : IMessageFilter
    {
      public bool PreFilterMessage( ref Message m )
      {
        if( m.Msg != Messages.WM_LBUTTONDOWN && m.Msg != Messages.WM_RBUTTONDOWN && m.Msg != Messages.WM_MBUTTONDOWN && m.Msg != 0x100 && m.Msg != 0x104 )
          return false;
        Control target = Target( m.HWnd );
        if( m.Msg == Messages.WM_LBUTTONDOWN || m.Msg == Messages.WM_RBUTTONDOWN || m.Msg == Messages.WM_MBUTTONDOWN )
        {
          Xceed.SmartUI.Forms.DropDownForm.CloseOthers( target );
          return false;
        }
        if( m.Msg != 0x100 && m.Msg != 0x104 )
          return false;
        Keys keyData = (Keys)( (int)m.WParam.ToInt64() & 0xFFFF ) | Control.ModifierKeys;
        if( Xceed.SmartUI.Forms.DropDownForm.ProcessKey( keyData ) )
          return true;
        Form form = ( target == null ) ? null : target.FindForm();
        if( form == null )
          return false;
        object[] controls;
        lock( s_shortcutControls )
          controls = s_shortcutControls.ToArray();
        foreach( WeakReference reference in controls )
        {
          SmartControl control = reference.Target as SmartControl;
          if( control == null || control.IsDisposed )
          {
            lock( s_shortcutControls )
              s_shortcutControls.Remove( reference );
            continue;
          }
          if( control.FindForm() == form && control.ProcessShortcut( keyData ) )
            return true;
        }
        return false;
      }
    }

    /// <summary>The control of a window (Mono throws for a window subclassed by a NativeWindow that is no control).</summary>
    private static Control Target( IntPtr handle )
    {
      try
      {
        return Control.FromChildHandle( handle );
      }
      catch( InvalidCastException )
      {
        return null;
      }
    }

    internal void RaiseKeyDownInternal( KeyEventArgs e )
    {
      this.OnKeyDown( e );
    }

    #endregion

    protected override AccessibleObject CreateAccessibilityInstance()
    {
      return new SmartControlAccessibleObject( this );
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing )
        this.ReleaseItems();
      base.Dispose( disposing );
    }
  }
}
