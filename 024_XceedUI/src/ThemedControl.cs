using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Xceed.UI
{
  /// <summary>
  /// Base of the themed controls: a control painted by the Theme of its UI style, or by the theme of its parent (ambient).
  /// </summary>
  [ToolboxItem( false )]
  public class ThemedControl : Control, IThemed, IKeyboardHandling, IAmbientUIStyleListener
  {
    #region CONSTRUCTORS

    public ThemedControl()
    {
      m_helper = new ThemedControlHelper( this, this.Events );

      this.SetStyle( ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true );

      this.SetStyle( ControlStyles.Selectable, this.DefaultCanSelect );
    }

    /// <summary>
    /// Makes a copy of the template: its property bag (UI style included) and the properties the
    /// designer would save.
    /// </summary>
    protected ThemedControl( ThemedControl template )
      : this()
    {
      if( template == null )
        throw new ArgumentNullException( "template" );

      m_helper = new ThemedControlHelper( this, this.Events, template.m_helper );
      ThemedControlHelper.CopyControlProperties( template, this, typeof( Control ), new string[] { "Parent", "Name", "Site" }, null );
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

    #region IThemed

    /// <summary>
    /// The style set on this control; when none is, the style of a themed parent, else System.
    /// </summary>
    [Category( "Appearance" )]
    public UIStyle UIStyle
    {
      get
      {
        return m_helper.UIStyle;
      }
      set
      {
        if( m_helper.SetUIStyle( value ) )
          this.OnUIStyleChanged( EventArgs.Empty );
      }
    }

    public void ResetUIStyle()
    {
      if( m_helper.ResetUIStyle() )
        this.OnUIStyleChanged( EventArgs.Empty );
    }

    private bool ShouldSerializeUIStyle()
    {
      return m_helper.ShouldSerializeUIStyle();
    }

    public event EventHandler UIStyleChanged
    {
      add
      {
        m_helper.AddHandler( StaticPropertyKeys.UIStyleChangedEventKey, value );
      }
      remove
      {
        m_helper.RemoveHandler( StaticPropertyKeys.UIStyleChangedEventKey, value );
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
        return m_helper.Theme;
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
        return m_helper.ResourceAssembly;
      }
      set
      {
        m_helper.SetResourceAssembly( value );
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
        return m_helper.AmbientTheme;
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
      if( !m_helper.ShouldSerializeUIStyle() )
        this.OnUIStyleChanged( EventArgs.Empty );
    }

    protected override void OnParentChanged( EventArgs e )
    {
      base.OnParentChanged( e );

      if( !m_helper.ShouldSerializeUIStyle() )
        this.OnUIStyleChanged( EventArgs.Empty );
    }

    #endregion IThemed

    #region property bag and events

    protected Hashtable Properties
    {
      get
      {
        return m_helper.Properties;
      }
    }

    protected object GetPropertyValue( object key )
    {
      return m_helper.GetPropertyValue( key );
    }

    protected void SetPropertyValue( object key, object value )
    {
      m_helper.SetPropertyValue( key, value );
    }

    protected bool IsPropertyDefined( object key )
    {
      return m_helper.IsPropertyDefined( key );
    }

    protected void RemovePropertyValue( object key )
    {
      m_helper.RemovePropertyValue( key );
    }

    /// <summary>
    /// Calls the handlers added to Events under the key, with this control as sender.
    /// </summary>
    protected void RaiseEvent( object key, EventArgs e )
    {
      m_helper.RaiseEvent( key, e );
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

    #region static methods

    public static Control CloneControl( Control control )
    {
      return ThemedControlHelper.CloneControl( control );
    }

    public static void CopyControlProperties( Control source, Control target, Type type, string[] excludedProperties, string[] forcedProperties )
    {
      ThemedControlHelper.CopyControlProperties( source, target, type, excludedProperties, forcedProperties );
    }

    #endregion

    private ThemedControlHelper m_helper;
  }
}
