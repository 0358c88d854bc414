using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Xceed.UI.WindowsXP;

namespace Xceed.UI
{
  /// <summary>
  /// What the three themed bases (ThemedControl, ThemedScrollableControl, ThemedContainerControl)
  /// share: the property bag, the UI style and the theme it gives, and the event raising. Each
  /// base owns one and forwards to it.
  /// </summary>
  internal sealed class ThemedControlHelper
  {
    internal ThemedControlHelper( Control owner, EventHandlerList events )
    {
      m_owner = owner;
      m_events = events;
    }

    internal ThemedControlHelper( Control owner, EventHandlerList events, ThemedControlHelper template )
      : this( owner, events )
    {
      if( template != null )
        m_properties = ( Hashtable )template.m_properties.Clone();
    }

    #region property bag

    internal Hashtable Properties
    {
      get
      {
        return m_properties;
      }
    }

    internal object GetPropertyValue( object key )
    {
      return m_properties[ key ];
    }

    internal void SetPropertyValue( object key, object value )
    {
      m_properties[ key ] = value;
    }

    internal bool IsPropertyDefined( object key )
    {
      return m_properties.ContainsKey( key );
    }

    internal void RemovePropertyValue( object key )
    {
      m_properties.Remove( key );
    }

    #endregion

    #region events

    internal void AddHandler( object key, Delegate value )
    {
      m_events.AddHandler( key, value );
    }

    internal void RemoveHandler( object key, Delegate value )
    {
      m_events.RemoveHandler( key, value );
    }

    /// <summary>
    /// Calls the handlers stored under the key with the owner as sender.
    /// </summary>
    internal void RaiseEvent( object key, EventArgs e )
    {
      Delegate handler = m_events[ key ];

      if( handler != null )
        handler.DynamicInvoke( new object[] { m_owner, e } );
    }

    #endregion

    #region UI style and theme

    /// <summary>
    /// The style set on the control, else its themed parent's, else System.
    /// </summary>
    internal UIStyle UIStyle
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.UIStyleKey ) )
          return ( UIStyle )this.GetPropertyValue( StaticPropertyKeys.UIStyleKey );

        IThemed parent = m_owner.Parent as IThemed;

        if( parent != null )
          return parent.UIStyle;

        return UIStyle.System;
      }
    }

    /// <summary>
    /// Returns true when the value changed.
    /// </summary>
    internal bool SetUIStyle( UIStyle value )
    {
      if( !Enum.IsDefined( typeof( UIStyle ), value ) )
        throw new InvalidEnumArgumentException( "value", ( int )value, typeof( UIStyle ) );

      if( ( this.IsPropertyDefined( StaticPropertyKeys.UIStyleKey ) ) && ( this.UIStyle == value ) )
        return false;

      if( ( value == UIStyle.ResourceAssembly ) && ( !this.IsPropertyDefined( StaticPropertyKeys.ResourceAssemblyKey ) ) )
        throw new InvalidOperationException( "The ResourceAssembly UI style needs a ResourceAssembly; set that property instead." );

      this.SetPropertyValue( StaticPropertyKeys.UIStyleKey, value );
      this.RemovePropertyValue( StaticPropertyKeys.ThemeKey );
      return true;
    }

    internal bool ResetUIStyle()
    {
      if( !this.IsPropertyDefined( StaticPropertyKeys.UIStyleKey ) )
        return false;

      this.RemovePropertyValue( StaticPropertyKeys.UIStyleKey );
      this.RemovePropertyValue( StaticPropertyKeys.ThemeKey );
      return true;
    }

    internal bool ShouldSerializeUIStyle()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.UIStyleKey );
    }

    internal Assembly ResourceAssembly
    {
      get
      {
        return this.GetPropertyValue( StaticPropertyKeys.ResourceAssemblyKey ) as Assembly;
      }
    }

    /// <summary>
    /// Loads the theme from the assembly (it must hold a UIStyle resource set) and switches the
    /// style to ResourceAssembly; null goes back to the ambient style.
    /// </summary>
    internal void SetResourceAssembly( Assembly value )
    {
      if( value == null )
      {
        this.RemovePropertyValue( StaticPropertyKeys.ResourceAssemblyKey );
        this.ResetUIStyle();
        return;
      }

      Theme theme = new WindowsXPTheme( value.GetName().Name, value );

      this.SetPropertyValue( StaticPropertyKeys.ResourceAssemblyKey, value );
      this.SetPropertyValue( StaticPropertyKeys.UIStyleKey, UIStyle.ResourceAssembly );
      this.SetPropertyValue( StaticPropertyKeys.ThemeKey, theme );
    }

    /// <summary>
    /// The theme of the style set on the control; without one, the themed parent's theme, else the
    /// shared System theme.
    /// </summary>
    internal Theme Theme
    {
      get
      {
        if( !this.IsPropertyDefined( StaticPropertyKeys.UIStyleKey ) )
          return this.AmbientTheme;

        Theme theme = this.GetPropertyValue( StaticPropertyKeys.ThemeKey ) as Theme;

        if( theme == null )
        {
          theme = ThemedControlHelper.GetTheme( this.UIStyle );
          this.SetPropertyValue( StaticPropertyKeys.ThemeKey, theme );
        }

        return theme;
      }
    }

    internal Theme AmbientTheme
    {
      get
      {
        IThemed parent = m_owner.Parent as IThemed;

        if( parent != null )
          return parent.Theme;

        return ThemeCache.System;
      }
    }

    internal static Theme GetTheme( UIStyle uiStyle )
    {
      switch( uiStyle )
      {
        case UIStyle.WindowsClassic:
          return ThemeCache.WindowsClassic;

        case UIStyle.WindowsXP:
          return ThemeCache.WindowsXP;

        default:
          return ThemeCache.System;
      }
    }

    #endregion

    #region copying

    /// <summary>
    /// Clones a control: through ICloneable, else through a constructor taking a template of the
    /// control's own type, else through the parameterless constructor and a copy of the
    /// properties the designer would save.
    /// </summary>
    internal static Control CloneControl( Control control )
    {
      if( control == null )
        return null;

      ICloneable cloneable = control as ICloneable;

      if( cloneable != null )
        return ( Control )cloneable.Clone();

      Type type = control.GetType();
      ConstructorInfo templateConstructor = type.GetConstructor( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { type }, null );

      if( templateConstructor != null )
        return ( Control )templateConstructor.Invoke( new object[] { control } );

      Control clone = ( Control )Activator.CreateInstance( type, true );
      ThemedControlHelper.CopyControlProperties( control, clone, type, null, null );
      return clone;
    }

    /// <summary>
    /// Adds to target a copy of each child of source, in the same order: the copy constructors of
    /// the derived controls find their parts (text area, buttons, panels) at the template's
    /// indexes. Layout waits until the derived copy has its parts.
    /// </summary>
    internal static void CopyChildControls( Control source, Control target )
    {
      target.SuspendLayout();

      foreach( Control child in source.Controls )
        target.Controls.Add( ThemedControlHelper.CloneControl( child ) );

      target.ResumeLayout( false );
    }

    /// <summary>
    /// Copies from source to target the writable properties of the given type that the source
    /// would serialize (set away from their default), except the excluded ones. The forced ones
    /// are copied whatever their value.
    /// </summary>
    internal static void CopyControlProperties( Control source, Control target, Type type, string[] excludedProperties, string[] forcedProperties )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      if( target == null )
        throw new ArgumentNullException( "target" );

      if( type == null )
        type = typeof( Control );

      ArrayList excluded = new ArrayList( ( excludedProperties == null ) ? new string[ 0 ] : excludedProperties );
      ArrayList forced = new ArrayList( ( forcedProperties == null ) ? new string[ 0 ] : forcedProperties );

      foreach( PropertyDescriptor property in TypeDescriptor.GetProperties( type ) )
      {
        if( ( property.IsReadOnly ) || ( excluded.Contains( property.Name ) ) )
          continue;

        if( !property.ComponentType.IsInstanceOfType( source ) || !property.ComponentType.IsInstanceOfType( target ) )
          continue;

        if( !forced.Contains( property.Name ) )
        {
          if( property.SerializationVisibility == DesignerSerializationVisibility.Hidden )
            continue;

          if( !property.ShouldSerializeValue( source ) )
            continue;
        }

        property.SetValue( target, property.GetValue( source ) );
      }
    }

    #endregion

    private Control m_owner;
    private EventHandlerList m_events;
    private Hashtable m_properties = new Hashtable();
  }
}

namespace Xceed.UI
{
  /// <summary>
  /// Told by a themed parent that its UI style changed, so a child without a style of its own
  /// follows.
  /// </summary>
  internal interface IAmbientUIStyleListener
  {
    void OnAmbientUIStyleChanged();
  }
}
