using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabStrip;

namespace Xceed.DockingWindows.TabbedMdi
{
  /// <summary>
  /// Colours and fonts of the manager's tab strips. A value never set follows the manager's
  /// Style (VS2003 or VS2005); every change is applied to all the groups' strips.
  /// </summary>
  public sealed class TabbedMdiTabStripAppearance
  {
    internal TabbedMdiTabStripAppearance( TabbedMdiManager manager )
    {
      if( manager == null )
        throw new ArgumentNullException( "manager" );

      m_manager = manager;
    }

    [Category( "Appearance" )]
    [Description( "The background color of the tab strips." )]
    public Color BackColor
    {
      // Unset values get their default at read time from the current Style, so changing Style
      // changes every colour that was never set.
      get { return ( Color )this.GetValue( "BackColor", this.IsVS2003 ? AppearanceHelper.TabStripBackground2003 : SystemColors.Control ); }
      set { this.SetValue( "BackColor", value ); }
    }

    [Category( "Appearance" )]
    [Description( "The background color of the tabs that are not selected." )]
    public Color TabBackColor
    {
      get { return ( Color )this.GetValue( "TabBackColor", this.IsVS2003 ? AppearanceHelper.TabStripBackground2003 : SystemColors.Control ); }
      set { this.SetValue( "TabBackColor", value ); }
    }

    [Category( "Appearance" )]
    [Description( "The text color of the tabs that are not selected." )]
    public Color TabForeColor
    {
      get { return ( Color )this.GetValue( "TabForeColor", this.IsVS2003 ? SystemColors.ControlDarkDark : SystemColors.ControlText ); }
      set { this.SetValue( "TabForeColor", value ); }
    }

    [Category( "Appearance" )]
    [Description( "The border color of the tabs." )]
    public Color TabBorderColor
    {
      get { return ( Color )this.GetValue( "TabBorderColor", SystemColors.ControlDark ); }
      set { this.SetValue( "TabBorderColor", value ); }
    }

    [Category( "Appearance" )]
    [Description( "The background color of the selected tab." )]
    public Color SelectedTabBackColor
    {
      get { return ( Color )this.GetValue( "SelectedTabBackColor", this.IsVS2003 ? SystemColors.Control : SystemColors.Window ); }
      set { this.SetValue( "SelectedTabBackColor", value ); }
    }

    [Category( "Appearance" )]
    [Description( "The text color of the selected tab." )]
    public Color SelectedTabForeColor
    {
      get { return ( Color )this.GetValue( "SelectedTabForeColor", SystemColors.ControlText ); }
      set { this.SetValue( "SelectedTabForeColor", value ); }
    }

    [Category( "Appearance" )]
    [Description( "The font of the tabs." )]
    public Font TabFont
    {
      get { return ( Font )this.GetValue( "TabFont", Control.DefaultFont ); }
      set { this.SetValue( "TabFont", value ); }
    }

    [Category( "Appearance" )]
    [Description( "The font of the selected tab in the selected tab group." )]
    public Font SelectedTabFont
    {
      get
      {
        // The bold default is created once and shared by every instance. It is never disposed.
        if( s_boldFont == null )
          s_boldFont = new Font( Control.DefaultFont, FontStyle.Bold );

        return ( Font )this.GetValue( "SelectedTabFont", s_boldFont );
      }
      set { this.SetValue( "SelectedTabFont", value ); }
    }

    /// <summary>
    /// Resetting removes the stored value, so the getter returns the Style default again.
    /// </summary>
    public void ResetBackColor() { this.ResetValue( "BackColor" ); }
    public void ResetTabBackColor() { this.ResetValue( "TabBackColor" ); }
    public void ResetTabForeColor() { this.ResetValue( "TabForeColor" ); }
    public void ResetTabBorderColor() { this.ResetValue( "TabBorderColor" ); }
    public void ResetSelectedTabBackColor() { this.ResetValue( "SelectedTabBackColor" ); }
    public void ResetSelectedTabForeColor() { this.ResetValue( "SelectedTabForeColor" ); }
    public void ResetTabFont() { this.ResetValue( "TabFont" ); }
    public void ResetSelectedTabFont() { this.ResetValue( "SelectedTabFont" ); }

    /// <summary>
    /// Private, and found by name through reflection. Only values that were explicitly set are
    /// serialized.
    /// </summary>
    private bool ShouldSerializeBackColor() { return m_values.ContainsKey( "BackColor" ); }
    private bool ShouldSerializeTabBackColor() { return m_values.ContainsKey( "TabBackColor" ); }
    private bool ShouldSerializeTabForeColor() { return m_values.ContainsKey( "TabForeColor" ); }
    private bool ShouldSerializeTabBorderColor() { return m_values.ContainsKey( "TabBorderColor" ); }
    private bool ShouldSerializeSelectedTabBackColor() { return m_values.ContainsKey( "SelectedTabBackColor" ); }
    private bool ShouldSerializeSelectedTabForeColor() { return m_values.ContainsKey( "SelectedTabForeColor" ); }
    private bool ShouldSerializeTabFont() { return m_values.ContainsKey( "TabFont" ); }
    private bool ShouldSerializeSelectedTabFont() { return m_values.ContainsKey( "SelectedTabFont" ); }

    /// <summary>
    /// Copies the appearance to one strip.
    /// </summary>
    internal void ApplyTo( TabbedMdiTabStrip tabStrip )
    {
      // The strip's Font comes from TabFont.
      tabStrip.BackColor = this.BackColor;
      tabStrip.TabBackColor = this.TabBackColor;
      tabStrip.TabForeColor = this.TabForeColor;
      tabStrip.TabBorderColor = this.TabBorderColor;
      tabStrip.SelectedTabBackColor = this.SelectedTabBackColor;
      tabStrip.SelectedTabForeColor = this.SelectedTabForeColor;
      tabStrip.Font = this.TabFont;
      tabStrip.SelectedTabFont = this.SelectedTabFont;
    }

    private bool IsVS2003
    {
      get
      {
        return ( m_manager.Style == RenderStyle.VS2003 );
      }
    }

    private object GetValue( string name, object defaultValue )
    {
      // A Hashtable returns null for a missing key, which falls back to the default.
      object value = m_values[ name ];
      return ( value != null ) ? value : defaultValue;
    }

    private void SetValue( string name, object value )
    {
      // An equal value raises no notification. Setting null removes the entry and reverts to the
      // default.
      if( object.Equals( m_values[ name ], value ) )
        return;

      if( value == null )
        m_values.Remove( name );
      else
        m_values[ name ] = value;

      // Every effective change notifies the manager.
      m_manager.OnTabStripAppearancePropertyChanged();
    }

    private void ResetValue( string name )
    {
      // Resetting an unset value raises no notification.
      if( !m_values.ContainsKey( name ) )
        return;

      m_values.Remove( name );
      m_manager.OnTabStripAppearancePropertyChanged();
    }

    private static Font s_boldFont;
    private TabbedMdiManager m_manager;
    private Hashtable m_values = new Hashtable();
  }
}
