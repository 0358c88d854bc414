using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Xceed.UI
{
  /// <summary>
  /// Scrollable version of ThemedControl.
  /// </summary>
  [ToolboxItem( false )]
  public class ThemedScrollableControl : ScrollableControl, IThemed, IKeyboardHandling, IAmbientUIStyleListener
  {
    #region CONSTRUCTORS

    public ThemedScrollableControl()
    {
      if( m_helper == null )
        m_helper = new ThemedControlHelper( this, this.Events );

      this.SetStyle( ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true );

      this.SetStyle( ControlStyles.Selectable, this.DefaultCanSelect );
    }

    /// <summary>
    /// Makes a copy of the template: its property bag (UI style included) and the properties the
    /// designer would save.
    /// </summary>
    protected ThemedScrollableControl( ThemedScrollableControl template )
      : this()
    {
      if( template == null )
        throw new ArgumentNullException( "template" );

      m_helper = new ThemedControlHelper( this, this.Events, template.m_helper );
      ThemedControlHelper.CopyControlProperties( template, this, typeof( ScrollableControl ), new string[] { "Parent", "Name", "Site" }, null );
      ThemedControlHelper.CopyChildControls( template, this );
    }

    #endregion CONSTRUCTORS

    /// <summary>
    /// Whether the control takes the focus; applied when it is created.
    /// </summary>
    protected virtual bool DefaultCanSelect
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether the control can take the focus; settable (the Selectable style).
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new bool CanSelect
    {
      get
      {
        return base.CanSelect;
      }
      set
      {
        this.SetStyle( ControlStyles.Selectable, value );
      }
    }

    #region IThemed

    /// <summary>
    /// The style set on this control; when none is, the style of a themed parent, else System.
    /// </summary>
    [Category( "Appearance" )]
    public UIStyle UIStyle
    {
      get
      {
        return this.Helper.UIStyle;
      }
      set
      {
        if( this.Helper.SetUIStyle( value ) )
          this.OnUIStyleChanged( EventArgs.Empty );
      }
    }

    public void ResetUIStyle()
    {
      if( this.Helper.ResetUIStyle() )
        this.OnUIStyleChanged( EventArgs.Empty );
    }

    private bool ShouldSerializeUIStyle()
    {
      return this.Helper.ShouldSerializeUIStyle();
    }

    public event EventHandler UIStyleChanged
    {
      add
      {
        this.Helper.AddHandler( StaticPropertyKeys.UIStyleChangedEventKey, value );
      }
      remove
      {
        this.Helper.RemoveHandler( StaticPropertyKeys.UIStyleChangedEventKey, value );
      }
    }

    /// <summary>
    /// The theme that paints the control: the one of its own UI style, else the ambient one.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public Theme Theme
    {
      get
      {
        return this.Helper.Theme;
      }
    }

    /// <summary>
    /// An assembly holding a UIStyle skin resource set; setting it switches the UI style to
    /// ResourceAssembly.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public Assembly ResourceAssembly
    {
      get
      {
        return this.Helper.ResourceAssembly;
      }
      set
      {
        this.Helper.SetResourceAssembly( value );
        this.OnUIStyleChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// The theme of the parent, or the System theme when the parent is not themed.
    /// </summary>
    protected internal Theme AmbientTheme
    {
      get
      {
        return this.Helper.AmbientTheme;
      }
    }

    /// <summary>
    /// Rebuilds the paintables of the control's theme from the current system colors.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public virtual void AdjustToSystemColors()
    {
      this.Theme.AdjustToSystemColors();
      this.Invalidate( true );
    }

    /// <summary>
    /// Raises UIStyleChanged, repaints, and tells the children that have no style of their own.
    /// </summary>
    protected virtual void OnUIStyleChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.UIStyleChangedEventKey, e );
      this.Invalidate( true );

      foreach( Control child in this.Controls )
      {
        IAmbientUIStyleListener listener = child as IAmbientUIStyleListener;

        if( listener != null )
          listener.OnAmbientUIStyleChanged();
      }
    }

    void IAmbientUIStyleListener.OnAmbientUIStyleChanged()
    {
      if( !this.Helper.ShouldSerializeUIStyle() )
        this.OnUIStyleChanged( EventArgs.Empty );
    }

    protected override void OnParentChanged( EventArgs e )
    {
      base.OnParentChanged( e );

      if( !this.Helper.ShouldSerializeUIStyle() )
        this.OnUIStyleChanged( EventArgs.Empty );
    }

    #endregion IThemed

    #region property bag and events

    protected Hashtable Properties
    {
      get
      {
        return this.Helper.Properties;
      }
    }

    protected object GetPropertyValue( object key )
    {
      return this.Helper.GetPropertyValue( key );
    }

    protected void SetPropertyValue( object key, object value )
    {
      this.Helper.SetPropertyValue( key, value );
    }

    protected bool IsPropertyDefined( object key )
    {
      return this.Helper.IsPropertyDefined( key );
    }

    protected void RemovePropertyValue( object key )
    {
      this.Helper.RemovePropertyValue( key );
    }

    /// <summary>
    /// Calls the handlers added to Events under the key, with this control as sender.
    /// </summary>
    protected void RaiseEvent( object key, EventArgs e )
    {
      this.Helper.RaiseEvent( key, e );
    }

    #endregion

    #region IKeyboardHandling

    bool IKeyboardHandling.IsInputKey( Keys keyData )
    {
      return this.IsInputKey( keyData );
    }

    bool IKeyboardHandling.IsInputChar( char charCode )
    {
      return this.IsInputChar( charCode );
    }

    #endregion


    /// <summary>
    /// Control's constructor already reads CreateParams (and so the property bag of a subclass)
    /// before this class's constructor runs, so the helper is made on first use.
    /// </summary>
    private ThemedControlHelper Helper
    {
      get
      {
        if( m_helper == null )
          m_helper = new ThemedControlHelper( this, this.Events );

        return m_helper;
      }
    }

    private ThemedControlHelper m_helper;
  }
}
