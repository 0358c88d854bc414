// Stand-in (plain) for the SmartUI item framework that no folder holds: the base of every item of 020's controls.
// It keeps the item tree, a property bag, the ideal size, the state flags and
// the drop-down of an item; SmartControl lays out, paints and routes mouse and keys to it. Not the product's framework.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Attributes;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.Forms;
using Xceed.SmartUI.VirtualControls;

namespace Xceed.SmartUI
{
  [ToolboxItem( false ), DesignTimeVisible( false )]
  public class SmartItem : Component
  {
    private static readonly object TextChangedEvent = new object();
    private readonly Hashtable m_properties = new Hashtable();
    private SmartItemCollection m_items;
    private SmartItemCollection m_containingCollection;
    private string m_text;
    private Image m_image;
    private ImageList m_imageList;
    private int m_imageIndex = -1, m_disabledImageIndex = -1, m_downImageIndex = -1, m_overImageIndex = -1;
    private Font m_font, m_overFont;
    private Color m_foreColor = Color.Empty, m_overForeColor = Color.Empty;
    private bool m_enabled = true, m_visible = true, m_useMnemonic = true;
    private bool m_hasMouseOver, m_hasMouseDown;
    private Size m_idealSize;
    internal bool m_idealSizeValid;
    private object m_fitWidth, m_fitHeight;
    private SmartItemAccessibleObject m_accessibleObject;
    private VirtualControl m_virtualControl;
    private DropDownForm m_dropDownForm;
    internal Rectangle m_localBounds;
    internal SmartItemSection m_lastHitSection = SmartItemSection.Item;

    public SmartItem()
    {
      m_text = this.DefaultText;
    }

    public SmartItem( string text )
    {
      m_text = text ?? string.Empty;
    }

    public SmartItem( int imageIndex )
      : this()
    {
      m_imageIndex = imageIndex;
    }

    public SmartItem( string text, int imageIndex )
      : this( text )
    {
      m_imageIndex = imageIndex;
    }

    #region Events

    public event EventHandler Click;
    public event EventHandler TextChanged { add { this.Events.AddHandler( TextChangedEvent, value ); } remove { this.Events.RemoveHandler( TextChangedEvent, value ); } }
    public event EventHandler ImageChanged, ImageIndexChanged, DisabledImageIndexChanged, DownImageIndexChanged,
      OverImageIndexChanged, FontChanged, OverFontChanged, ForeColorChanged, OverForeColorChanged, UseMnemonicChanged;

    #endregion

    #region Tree

    public SmartItemCollection Items
    {
      get
      {
        if( m_items == null )
          m_items = new SmartItemCollection( this, null );
        return m_items;
      }
    }

    public SmartItemCollection ContainingCollection
    {
      get { return m_containingCollection; }
    }

    internal void SetContainingCollection( SmartItemCollection collection )
    {
      m_containingCollection = collection;
      this.OnParentChanged( EventArgs.Empty );
    }

    public SmartItem ParentItem
    {
      get { return ( m_containingCollection == null ) ? null : m_containingCollection.ParentItem; }
    }

    /// <summary>The control that shows this item: a drop-down's control while it is open, else the control above.</summary>
    public SmartControl ParentSmartControl
    {
      get
      {
        if( m_containingCollection == null )
          return null;
        if( m_containingCollection.SmartControl != null )
          return m_containingCollection.SmartControl;
        SmartItem parent = this.ParentItem;
        return ( parent == null ) ? null : parent.ParentSmartControl;
      }
    }

    /// <summary>The control at the top of the item tree (never a drop-down's).</summary>
    public SmartControl RootSmartControl
    {
      get
      {
        SmartItem item = this;
        while( item.ParentItem != null )
          item = item.ParentItem;
        if( item.ContainingCollection == null )
          return null;
        SmartControl control = item.ContainingCollection.SmartControl;
        while( control != null && control.ParentItem != null && control.ParentItem != item )
          control = control.ParentItem.RootSmartControl;
        return control;
      }
    }

    public bool SmartDesignMode
    {
      get
      {
        SmartControl control = this.RootSmartControl;
        return ( control != null ) && control.SmartDesignModeInternal;
      }
    }

    public int Index
    {
      get { return ( m_containingCollection == null ) ? -1 : m_containingCollection.IndexOf( this ); }
    }

    protected object GetPropertyValue( object key, object defaultValue )
    {
      return m_properties.ContainsKey( key ) ? m_properties[ key ] : defaultValue;
    }

    protected void SetPropertyValue( object key, object value )
    {
      m_properties[ key ] = value;
    }

    protected virtual void OnAddedToCollection( EventArgs e )
    {
    }

    protected virtual void OnRemovedFromCollection( EventArgs e )
    {
    }

    protected virtual void OnParentChanged( EventArgs e )
    {
      this.CalculateIdealSize();
    }

    protected virtual SmartLayout CreateDefaultLayout()
    {
      return new VerticalLayout();
    }

    protected virtual Type[] PreferredSmartItemTypes { get { return null; } }
    protected virtual Type[] ExcludedSmartItemTypes { get { return null; } }

    #endregion

    #region Geometry

    /// <summary>Bounds in the client coordinates of the control that shows the item.</summary>
    public Rectangle Bounds
    {
      get
      {
        Point origin = ( m_containingCollection == null ) ? Point.Empty : m_containingCollection.Origin;
        return new Rectangle( origin.X + m_localBounds.X, origin.Y + m_localBounds.Y, m_localBounds.Width, m_localBounds.Height );
      }
    }

    /// <summary>The part of Bounds that shows the item (all of it, unless the item keeps room of its own).</summary>
    public virtual Rectangle DisplayRectangle
    {
      get { return this.Bounds; }
    }

    public Size ContainerSize
    {
      get { return ( m_containingCollection == null ) ? Size.Empty : m_containingCollection.ContainerSize; }
    }

    public Size IdealSize
    {
      get
      {
        if( !m_idealSizeValid )
        {
          m_idealSizeValid = true;
          m_idealSize = this.MeasureIdealSize();
        }
        return m_idealSize;
      }
    }

    private Size MeasureIdealSize()
    {
      using( Bitmap bitmap = new Bitmap( 1, 1 ) )
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      using( StringFormat format = SmartPaint.CreateStringFormat( this.UseMnemonic ) )
      {
        return this.CalculateSize( graphics, this.Font, format );
      }
    }

    protected void CalculateIdealSize()
    {
      m_idealSizeValid = false;
      this.InvalidateLayout();
    }

    internal void InvalidateLayout()
    {
      SmartControl control = this.ParentSmartControl;
      if( control != null )
        control.InvalidateLayout();
    }

    protected virtual Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      Size textSize = Size.Ceiling( SmartPaint.MeasureString( graphics, this.Text, font, format ) );
      Size imageSize = this.ImageSize;
      return new Size( textSize.Width + imageSize.Width + 8, Math.Max( textSize.Height, imageSize.Height ) + 6 );
    }

    public Size ImageSize
    {
      get
      {
        if( m_image != null )
          return m_image.Size;
        ImageList list = this.ImageList;
        if( list != null && m_imageIndex >= 0 )
          return list.ImageSize;
        return Size.Empty;
      }
    }

    public SmartItemList VisibleItems
    {
      get { return this.Items.VisibleItems; }
    }

    protected virtual bool DefaultFitWidthToLayout { get { return false; } }
    protected virtual bool DefaultFitHeightToLayout { get { return false; } }

    public bool FitWidthToLayout
    {
      get { return ( m_fitWidth == null ) ? this.DefaultFitWidthToLayout : (bool)m_fitWidth; }
      set { m_fitWidth = value; this.InvalidateLayout(); }
    }

    public bool FitHeightToLayout
    {
      get { return ( m_fitHeight == null ) ? this.DefaultFitHeightToLayout : (bool)m_fitHeight; }
      set { m_fitHeight = value; this.InvalidateLayout(); }
    }

    public virtual SmartItemSection HitTest( Point point )
    {
      return SmartItemSection.Item;
    }

    #endregion

    #region Look

    protected virtual string DefaultText { get { return string.Empty; } }
    protected virtual Color DefaultForeColor
    {
      get
      {
        SmartControl control = this.ParentSmartControl;
        return ( control == null ) ? SystemColors.ControlText : control.ForeColor;
      }
    }

    protected virtual Cursor DefaultCursor { get { return Cursors.Default; } }

    [Localizable( true )]
    public string Text
    {
      get { return m_text; }
      set
      {
        if( value == null )
          value = string.Empty;
        if( m_text != value )
        {
          m_text = value;
          this.CalculateIdealSize();
          this.Invalidate();
          this.OnTextChanged( EventArgs.Empty );
        }
      }
    }

    public void ResetText()
    {
      this.Text = this.DefaultText;
    }

    public Font Font
    {
      get
      {
        if( m_font != null )
          return m_font;
        SmartItem parent = this.ParentItem;
        if( parent != null )
          return parent.Font;
        SmartControl control = this.ParentSmartControl;
        return ( control == null ) ? Control.DefaultFont : control.Font;
      }
      set
      {
        if( m_font != value )
        {
          m_font = value;
          this.CalculateIdealSize();
          this.Invalidate();
          this.OnFontChanged( EventArgs.Empty );
        }
      }
    }

    public void ResetFont() { this.Font = null; }

    public Font OverFont
    {
      get { return m_overFont ?? this.Font; }
      set { m_overFont = value; this.Invalidate(); this.OnOverFontChanged( EventArgs.Empty ); }
    }

    public void ResetOverFont() { this.OverFont = null; }

    public Color ForeColor
    {
      get { return m_foreColor.IsEmpty ? this.DefaultForeColor : m_foreColor; }
      set
      {
        if( m_foreColor != value )
        {
          m_foreColor = value;
          this.Invalidate();
          this.OnForeColorChanged( EventArgs.Empty );
        }
      }
    }

    public virtual void ResetForeColor() { this.ForeColor = Color.Empty; }

    protected bool ShouldSerializeForeColor() { return !m_foreColor.IsEmpty; }

    public Color OverForeColor
    {
      get { return m_overForeColor.IsEmpty ? this.ForeColor : m_overForeColor; }
      set { m_overForeColor = value; this.Invalidate(); this.OnOverForeColorChanged( EventArgs.Empty ); }
    }

    public Image Image
    {
      get { return m_image; }
      set
      {
        if( m_image != value )
        {
          m_image = value;
          this.CalculateIdealSize();
          this.Invalidate();
          this.OnImageChanged( EventArgs.Empty );
        }
      }
    }

    public ImageList ImageList
    {
      get
      {
        if( m_imageList != null )
          return m_imageList;
        SmartItem parent = this.ParentItem;
        if( parent != null )
          return parent.ImageList;
        SmartControl control = this.RootSmartControl ?? this.ParentSmartControl;
        return ( control == null ) ? null : control.ImageList;
      }
      set { m_imageList = value; this.CalculateIdealSize(); this.Invalidate(); }
    }

    public int ImageIndex
    {
      get { return m_imageIndex; }
      set
      {
        if( m_imageIndex != value )
        {
          m_imageIndex = value;
          this.CalculateIdealSize();
          this.Invalidate();
          this.OnImageIndexChanged( EventArgs.Empty );
        }
      }
    }

    public int DisabledImageIndex
    {
      get { return m_disabledImageIndex; }
      set { m_disabledImageIndex = value; this.Invalidate(); this.OnDisabledImageIndexChanged( EventArgs.Empty ); }
    }

    public int DownImageIndex
    {
      get { return m_downImageIndex; }
      set { m_downImageIndex = value; this.Invalidate(); this.OnDownImageIndexChanged( EventArgs.Empty ); }
    }

    public int OverImageIndex
    {
      get { return m_overImageIndex; }
      set { m_overImageIndex = value; this.Invalidate(); this.OnOverImageIndexChanged( EventArgs.Empty ); }
    }

    public bool HasImage
    {
      get { return ( m_image != null ) || ( m_imageIndex >= 0 && this.ImageList != null && m_imageIndex < this.ImageList.Images.Count ); }
    }

    public bool UseMnemonic
    {
      get { return m_useMnemonic; }
      set
      {
        if( m_useMnemonic != value )
        {
          m_useMnemonic = value;
          this.CalculateIdealSize();
          this.Invalidate();
          this.OnUseMnemonicChanged( EventArgs.Empty );
        }
      }
    }

    protected virtual void OnTextChanged( EventArgs e ) { EventHandler h = (EventHandler)this.Events[ TextChangedEvent ]; if( h != null ) h( this, e ); }
    protected virtual void OnFontChanged( EventArgs e ) { if( FontChanged != null ) FontChanged( this, e ); }
    protected virtual void OnOverFontChanged( EventArgs e ) { if( OverFontChanged != null ) OverFontChanged( this, e ); }
    protected virtual void OnForeColorChanged( EventArgs e ) { if( ForeColorChanged != null ) ForeColorChanged( this, e ); }
    protected virtual void OnOverForeColorChanged( EventArgs e ) { if( OverForeColorChanged != null ) OverForeColorChanged( this, e ); }
    protected virtual void OnImageChanged( EventArgs e ) { if( ImageChanged != null ) ImageChanged( this, e ); }
    protected virtual void OnImageIndexChanged( EventArgs e ) { if( ImageIndexChanged != null ) ImageIndexChanged( this, e ); }
    protected virtual void OnDisabledImageIndexChanged( EventArgs e ) { if( DisabledImageIndexChanged != null ) DisabledImageIndexChanged( this, e ); }
    protected virtual void OnDownImageIndexChanged( EventArgs e ) { if( DownImageIndexChanged != null ) DownImageIndexChanged( this, e ); }
    protected virtual void OnOverImageIndexChanged( EventArgs e ) { if( OverImageIndexChanged != null ) OverImageIndexChanged( this, e ); }
    protected virtual void OnUseMnemonicChanged( EventArgs e ) { if( UseMnemonicChanged != null ) UseMnemonicChanged( this, e ); }

    /// <summary>Paints the item; e.Bounds is the item at (0, 0), the graphics moved to the item.</summary>
    protected virtual void PaintForeground( SmartItemPaintEventArgs e )
    {
      if( this.HasImage )
        e.SmartPaint.DrawImage( new Rectangle( 2, ( e.Bounds.Height - this.ImageSize.Height ) / 2, this.ImageSize.Width, this.ImageSize.Height ) );
      Rectangle text = new Rectangle( this.ImageSize.Width + 4, 0, Math.Max( 0, e.Bounds.Width - this.ImageSize.Width - 4 ), e.Bounds.Height );
      e.SmartPaint.DrawString( this.Text, text, ContentAlignment.MiddleLeft );
    }

    /// <summary>Paints behind the item's sub-items while they show in place; e.Bounds is their area.</summary>
    protected virtual void PaintItemsBackground( SmartPaintEventArgs e )
    {
      if( !this.Items.BackColor.IsEmpty )
        e.SmartPaint.FillRectangle( this.Items.BackColor, e.Bounds );
      if( this.Items.Borders != null )
        this.Items.Borders.Paint( e.SmartPaint, e.Bounds );
    }

    internal void PaintItemsBackgroundInternal( SmartPaintEventArgs e ) { this.PaintItemsBackground( e ); }

    public void Invalidate()
    {
      SmartControl control = this.ParentSmartControl;
      if( control != null && control.IsHandleCreated )
        control.Invalidate( this.Bounds );
    }

    #endregion

    #region State

    public bool Enabled
    {
      get { return m_enabled; }
      set
      {
        if( m_enabled != value )
        {
          m_enabled = value;
          this.Invalidate();
        }
      }
    }

    public bool IsEnabled
    {
      get
      {
        if( !m_enabled )
          return false;
        SmartItem parent = this.ParentItem;
        if( parent != null )
          return parent.IsEnabled;
        SmartControl control = this.ParentSmartControl;
        return ( control == null ) || control.Enabled;
      }
    }

    public bool Visible
    {
      get { return m_visible; }
      set
      {
        if( m_visible != value )
        {
          m_visible = value;
          this.InvalidateLayout();
        }
      }
    }

    public virtual bool IsVisible
    {
      get { return m_visible; }
    }

    public virtual bool CanBeSelected
    {
      get { return this.IsVisible && this.IsEnabled; }
    }

    public bool Selected
    {
      get { return this.IsSelected; }
      set
      {
        SmartControl control = this.ParentSmartControl;
        if( control == null )
          return;
        if( value )
          control.SelectedItem = this;
        else if( control.SelectedItem == this )
          control.SelectedItem = null;
      }
    }

    public bool IsSelected
    {
      get
      {
        SmartControl control = this.ParentSmartControl;
        return ( control != null ) && ( control.SelectedItem == this );
      }
    }

    public bool Focused
    {
      get
      {
        SmartControl control = this.ParentSmartControl;
        return this.IsSelected && control.Focused;
      }
    }

    public void Select()
    {
      this.Selected = true;
    }

    protected virtual void OnSelectedChanged( EventArgs e )
    {
      this.Invalidate();
    }

    protected virtual bool AllowTabStop( SmartItem selectedSmartItem, bool forward )
    {
      return this.CanBeSelected;
    }

    protected virtual void MakeVisible()
    {
    }

    public bool HasMouseOver
    {
      get { return m_hasMouseOver; }
    }

    public bool HasMouseDown
    {
      get { return m_hasMouseDown; }
    }

    #endregion

    #region Mouse, keys, click

    internal void RaiseMouseEnter() { m_hasMouseOver = true; this.OnMouseEnter( EventArgs.Empty ); }
    internal void RaiseMouseLeave() { m_hasMouseOver = false; this.OnMouseLeave( EventArgs.Empty ); }
    internal void RaiseMouseDown( MouseEventArgs e ) { m_hasMouseDown = true; this.OnMouseDown( e ); }
    internal void RaiseMouseUp( MouseEventArgs e ) { m_hasMouseDown = false; this.OnMouseUp( e ); }
    internal void RaiseMouseMove( MouseEventArgs e ) { this.OnMouseMove( e ); }
    internal void RaiseKeyDown( KeyEventArgs e ) { this.OnKeyDown( e ); }

    protected virtual void OnMouseEnter( EventArgs e ) { }
    protected virtual void OnMouseLeave( EventArgs e ) { }
    protected virtual void OnMouseMove( MouseEventArgs e ) { }
    protected virtual void OnMouseUp( MouseEventArgs e ) { }

    protected virtual void OnMouseDown( MouseEventArgs e )
    {
      if( this.CanBeSelected )
        this.Selected = true;
    }

    protected virtual void OnKeyDown( KeyEventArgs e )
    {
      if( !e.Handled && ( e.KeyData == Keys.Enter || e.KeyData == Keys.Space ) )
      {
        this.DoClick( ClickSource.Keyboard );
        e.Handled = true;
      }
    }

    /// <summary>Clicks the item as its user would (keyboard, shortcut or mouse).</summary>
    public void DoClick( ClickSource source )
    {
      if( !this.IsEnabled )
        return;
      this.OnClick( new SmartItemClickEventArgs( source ) );
    }

    protected virtual void OnClick( SmartItemClickEventArgs e )
    {
      // An item with a drop-down opens it (a split tool only from its arrow); the others raise Click.
      if( this.HasDropDown && ( e.ClickSource != ClickSource.Mouse || m_lastHitSection != SmartItemSection.Section1 ) )
      {
        if( this.IsDropDownOpen )
          this.CloseDropDown();
        else
          this.OpenDropDown();
        return;
      }
      if( Click != null )
        Click( this, e );
    }

    public bool IsMnemonic( Keys key )
    {
      return this.UseMnemonic && Control.IsMnemonic( (char)( key & Keys.KeyCode ), this.Text );
    }

    /// <summary>What the item's mnemonic does: open its drop-down, else click it.</summary>
    protected virtual void ProcessMnemonic()
    {
      if( this.HasDropDown )
      {
        this.OpenDropDown();
        this.Items.SelectFirstItem();
      }
      else
      {
        this.DoClick( ClickSource.Keyboard );
      }
    }

    #endregion

    #region Drop-down

    internal DropDownAttribute DropDownAttribute
    {
      get { return (DropDownAttribute)Attribute.GetCustomAttribute( this.GetType(), typeof( DropDownAttribute ), true ); }
    }

    public bool HasDropDown
    {
      get { return ( this.DropDownAttribute != null ) && ( this.Items.Count > 0 || this.SmartDesignMode ); }
    }

    public bool IsDropDownOpen
    {
      get { return ( m_dropDownForm != null ) && m_dropDownForm.Visible; }
    }

    internal DropDownForm DropDownForm
    {
      get { return m_dropDownForm; }
    }

    public void OpenDropDown()
    {
      if( this.IsDropDownOpen || !this.HasDropDown || !this.IsEnabled )
        return;
      if( m_containingCollection != null && m_containingCollection.DroppedDownItem != this )
      {
        m_containingCollection.DroppedDownItem = this;
        return;
      }
      SmartControl control = this.ParentSmartControl;
      Form owner = ( control == null ) ? null : control.FindForm();
      m_dropDownForm = (DropDownForm)Activator.CreateInstance( this.DropDownAttribute.FormType,
        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
        null, new object[] { owner, this }, null );
      if( control != null )
        control.RaiseDropDownBegun();
      m_dropDownForm.DropDown();
      this.Invalidate();
    }

    public void CloseDropDown()
    {
      this.CloseDropDown( false );
    }

    /// <summary>Closes this item's drop-down; with closeAll, those of every item above it too.</summary>
    public void CloseDropDown( bool closeAll )
    {
      foreach( SmartItem child in this.Items )
        if( child.IsDropDownOpen )
          child.CloseDropDown( false );
      if( m_dropDownForm != null )
      {
        DropDownForm form = m_dropDownForm;
        m_dropDownForm = null;
        form.CloseUp();
        if( m_containingCollection != null && m_containingCollection.DroppedDownItem == this )
          m_containingCollection.ClearDroppedDownItem();
        this.Invalidate();
      }
      if( closeAll && this.ParentItem != null )
        this.ParentItem.CloseDropDown( true );
    }

    #endregion

    #region Virtual control, accessibility

    protected VirtualControl VirtualControl
    {
      get
      {
        if( m_virtualControl == null )
          m_virtualControl = this.CreateVirtualControl();
        return m_virtualControl;
      }
    }

    protected virtual VirtualControl CreateVirtualControl()
    {
      return null;
    }

    /// <summary>Places the item's real child control (a text box) over the given part of the item.</summary>
    protected void SetVirtualControlBounds( Rectangle bounds )
    {
      VirtualControl virtualControl = this.VirtualControl;
      SmartControl control = this.ParentSmartControl;
      if( virtualControl == null || control == null )
        return;
      Rectangle itemBounds = this.Bounds;
      bounds.Offset( itemBounds.Location );
      virtualControl.Attach( control, bounds );
    }

    protected virtual string DefaultAccessibleDefaultActionDescription { get { return string.Empty; } }

    internal string AccessibleDefaultActionDescriptionInternal { get { return this.DefaultAccessibleDefaultActionDescription; } }

    public SmartItemAccessibleObject AccessibilityObject
    {
      get
      {
        if( m_accessibleObject == null )
          m_accessibleObject = this.CreateAccessibilityInstance();
        return m_accessibleObject;
      }
    }

    protected virtual SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new SmartItemAccessibleObject( this );
    }

    #endregion

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        this.CloseDropDown();
        if( m_containingCollection != null )
          m_containingCollection.Remove( this );
        if( m_virtualControl != null )
          m_virtualControl.Dispose();
      }
      base.Dispose( disposing );
    }

    // Calls of the framework into the protected members above.
    internal void AddedToCollectionInternal() { this.OnAddedToCollection( EventArgs.Empty ); }
    internal void RemovedFromCollectionInternal() { this.OnRemovedFromCollection( EventArgs.Empty ); }
    internal SmartLayout CreateDefaultLayoutInternal() { return this.CreateDefaultLayout(); }
    internal void PaintForegroundInternal( SmartItemPaintEventArgs e ) { this.PaintForeground( e ); }
    internal void SelectedChangedInternal() { this.OnSelectedChanged( EventArgs.Empty ); }
    internal void MakeVisibleInternal() { this.MakeVisible(); }
    internal void ProcessMnemonicInternal() { this.ProcessMnemonic(); }
    internal Cursor CursorInternal { get { return this.DefaultCursor; } }

    public override string ToString()
    {
      return this.GetType().Name + ": " + m_text;
    }
  }
}
