using System;

using System.ComponentModel;
using System.Drawing;

using Xceed.Utils.Collections;

namespace Xceed.DockingWindows
{
  /// <summary>
  /// Specifies the appearance settings for auto-hide frames.
  /// </summary>

  public sealed class AutoHideFrameAppearance
  {
    /// <summary>
    /// Entries are keyed by object identity, so each property and each event needs its own distinct
    /// key instance.
    /// </summary>
    private static readonly object TopBottomHeightPropertyKey = new object();
    private static readonly object TopBottomHeightChangedEventKey = new object();

    private static readonly object LeftRightWidthPropertyKey = new object();
    private static readonly object LeftRightWidthChangedEventKey = new object();

    private static readonly object BackColorPropertyKey = new object();
    private static readonly object BackColorChangedEventKey = new object();

    private static readonly object TabBackColorPropertyKey = new object();
    private static readonly object TabBackColorChangedEventKey = new object();

    private static readonly object TabForeColorPropertyKey = new object();
    private static readonly object TabForeColorChangedEventKey = new object();

    private static readonly object TabBorderColorPropertyKey = new object();
    private static readonly object TabBorderColorChangedEventKey = new object();

    private static readonly object TabFontPropertyKey = new object();
    private static readonly object TabFontChangedEventKey = new object();
    /// <summary>
    /// This single font is shared by every instance and is returned by TabFont while TabFont is
    /// unset. Disposing it would affect them all.
    /// </summary>
    private static readonly Font _DefaultTabFont = new Font( "Tahoma", 8.0f );

    private static readonly object SelectedTabBackColorPropertyKey = new object();
    private static readonly object SelectedTabBackColorChangedEventKey = new object();

    private static readonly object SelectedTabForeColorPropertyKey = new object();
    private static readonly object SelectedTabForeColorChangedEventKey = new object();

    private static readonly object SelectedTabFontPropertyKey = new object();
    private static readonly object SelectedTabFontChangedEventKey = new object();

    private static readonly object AnimationDurationPropertyKey = new object();
    private static readonly object AnimationDurationChangedEventKey = new object();

    private static readonly object ShowHideDelayPropertyKey = new object();
    private static readonly object ShowHideDelayChangedEventKey = new object();


    // Private Fields
    private LightHashtable m_properties = null;
    /// <summary>
    /// Both tables are created on first use. A null table means no property has been set, or no
    /// handler has ever been added.
    /// </summary>
    private LightHashtable m_events = null;
    private DockLayoutManager m_dockManager;


    // Constructors
    internal AutoHideFrameAppearance( DockLayoutManager dockManager )
    {
      // Every visual or layout change calls back into this manager, so it cannot be null.
      if( dockManager == null )
        throw new ArgumentNullException( "dockManager" );

      m_dockManager = dockManager;
    }


    // Public Properties

    /// <summary>
    /// Gets or sets the height, in pixels, of the top and bottom sections of the auto-hide frame.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The height, in pixels, of the top and bottom sections of the auto-hide frame." )]
    public int TopBottomHeight
    {
      get
      {
        // Only explicitly set values are stored. An unset property recomputes its default on every
        // read, so defaults based on system colors or the docking style follow later changes.
        object topBottomHeight = this.GetPropertyValue( TopBottomHeightPropertyKey );

        if( topBottomHeight != null )
          return ( int )topBottomHeight;
        else
          return this.DefaultTopBottomHeight;
      }
      set
      {
        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( TopBottomHeightPropertyKey ) ) )
          return;

        // The check above compares against the stored value, not the effective one. Assigning a
        // value equal to the default still stores it, makes ShouldSerialize return true, and
        // raises the event.
        this.SetPropertyValue( TopBottomHeightPropertyKey, value );
        // The value is stored before notifying, so handlers and the dock manager read the new
        // value.
        this.OnTopBottomHeightChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// 22 pixels, the same as DefaultLeftRightWidth.
    /// </summary>
    private int DefaultTopBottomHeight
    {
      get
      {
        return 22;
      }
    }

    /// <summary>
    /// Does nothing, and raises no event, when the property was never set.
    /// </summary>
    public void ResetTopBottomHeight()
    {
      if( this.IsPropertyDefined( TopBottomHeightPropertyKey ) )
      {
        this.RemovePropertyValue( TopBottomHeightPropertyKey );
        this.OnTopBottomHeightChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Found by name through the Windows Forms designer's ShouldSerialize/Reset pattern. It must
    /// stay paired with the property name even though it is private.
    /// </summary>
    private bool ShouldSerializeTopBottomHeight()
    {
      return this.IsPropertyDefined( TopBottomHeightPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="TopBottomHeight"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the TopBottomHeight property is changed" )]
    [Browsable( false )]
    public event EventHandler TopBottomHeightChanged
    {
      add
      {
        this.AddEventHandler( TopBottomHeightChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( TopBottomHeightChangedEventKey, value );
      }
    }

    /// <summary>
    /// Height and width changes go to the layout callback, while color and font changes go to the
    /// visual callback. Subscribers run before the dock manager.
    /// </summary>
    private void OnTopBottomHeightChanged( EventArgs e )
    {
      this.RaiseEvent( TopBottomHeightChangedEventKey, e );
      // Not reached if a subscriber throws, because RaiseEvent lets the exception propagate.
      m_dockManager.OnAutoHideFrameLayoutPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the width, in pixels, of the left and right sections of the auto-hide frame.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The width, in pixels, of the left and right sections of the auto-hide frame." )]
    public int LeftRightWidth
    {
      get
      {
        object leftRightWidth = this.GetPropertyValue( LeftRightWidthPropertyKey );

        if( leftRightWidth != null )
          return ( int )leftRightWidth;
        else
          return this.DefaultLeftRightWidth;
      }
      set
      {
        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( LeftRightWidthPropertyKey ) ) )
          return;

        this.SetPropertyValue( LeftRightWidthPropertyKey, value );
        this.OnLeftRightWidthChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// 22 pixels, the same as DefaultTopBottomHeight.
    /// </summary>
    private int DefaultLeftRightWidth
    {
      get
      {
        return 22;
      }
    }

    public void ResetLeftRightWidth()
    {
      if( this.IsPropertyDefined( LeftRightWidthPropertyKey ) )
      {
        this.RemovePropertyValue( LeftRightWidthPropertyKey );
        this.OnLeftRightWidthChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeLeftRightWidth()
    {
      return this.IsPropertyDefined( LeftRightWidthPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="LeftRightWidth"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the LeftRightWidth property is changed" )]
    [Browsable( false )]
    public event EventHandler LeftRightWidthChanged
    {
      add
      {
        this.AddEventHandler( LeftRightWidthChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( LeftRightWidthChangedEventKey, value );
      }
    }

    /// <summary>
    /// Like the height, the width is a layout property, so it triggers the layout callback rather
    /// than the visual one.
    /// </summary>
    private void OnLeftRightWidthChanged( EventArgs e )
    {
      this.RaiseEvent( LeftRightWidthChangedEventKey, e );
      m_dockManager.OnAutoHideFrameLayoutPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the background color of the auto-hide frame.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The background color of the auto-hide frame." )]
    public Color BackColor
    {
      get
      {
        object backColor = this.GetPropertyValue( BackColorPropertyKey );

        if( backColor != null )
          return ( Color )backColor;
        else
          return this.DefaultBackColor;
      }
      set
      {
        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( BackColorPropertyKey ) ) )
          return;

        this.SetPropertyValue( BackColorPropertyKey, value );
        this.OnBackColorChanged( EventArgs.Empty );
      }
    }

    private Color DefaultBackColor
    {
      get
      {
        // Read on every access, so changing the manager's Style changes an unset back color
        // without raising BackColorChanged.
        if( m_dockManager.Style == DockingStyle.VS2003 )
          return AppearanceHelper.TabStripBackground2003;

        return AppearanceHelper.AutoHideFrameBackground2005;
      }
    }

    public void ResetBackColor()
    {
      if( this.IsPropertyDefined( BackColorPropertyKey ) )
      {
        this.RemovePropertyValue( BackColorPropertyKey );
        this.OnBackColorChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeBackColor()
    {
      return this.IsPropertyDefined( BackColorPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="BackColor"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the BackColor property is changed" )]
    [Browsable( false )]
    public event EventHandler BackColorChanged
    {
      add
      {
        this.AddEventHandler( BackColorChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( BackColorChangedEventKey, value );
      }
    }

    /// <summary>
    /// Changing this also changes the effective TabBackColor and SelectedTabBackColor while those
    /// are unset, but only BackColorChanged is raised.
    /// </summary>
    private void OnBackColorChanged( EventArgs e )
    {
      this.RaiseEvent( BackColorChangedEventKey, e );
      m_dockManager.OnAutoHideFrameVisualPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the background color of the tabs contained in the auto-hide frame.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The background color of the tabs contained in the auto-hide frame." )]
    public Color TabBackColor
    {
      get
      {
        object tabBackColor = this.GetPropertyValue( TabBackColorPropertyKey );

        if( tabBackColor != null )
          return ( Color )tabBackColor;
        else
          return this.DefaultTabBackColor;
      }
      set
      {
        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( TabBackColorPropertyKey ) ) )
          return;

        this.SetPropertyValue( TabBackColorPropertyKey, value );
        this.OnTabBackColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Outside VS2003 this follows BackColor, including an explicitly set BackColor. The full chain
    /// is SelectedTabBackColor, then TabBackColor, then BackColor.
    /// </summary>
    private Color DefaultTabBackColor
    {
      get
      {
        // VS2003 uses the plain control color rather than the lightened TabStripBackground2003
        // used for the frame.
        if( m_dockManager.Style == DockingStyle.VS2003 )
          return SystemColors.Control;

        return this.BackColor;
      }
    }

    public void ResetTabBackColor()
    {
      if( this.IsPropertyDefined( TabBackColorPropertyKey ) )
      {
        this.RemovePropertyValue( TabBackColorPropertyKey );
        this.OnTabBackColorChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeTabBackColor()
    {
      return this.IsPropertyDefined( TabBackColorPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="TabBackColor"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the TabBackColor property is changed" )]
    [Browsable( false )]
    public event EventHandler TabBackColorChanged
    {
      add
      {
        this.AddEventHandler( TabBackColorChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( TabBackColorChangedEventKey, value );
      }
    }

    private void OnTabBackColorChanged( EventArgs e )
    {
      this.RaiseEvent( TabBackColorChangedEventKey, e );
      m_dockManager.OnAutoHideFrameVisualPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the foreground color of the tabs contained in the auto-hide frame.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The foreground color of the tabs contained in the auto-hide frame." )]
    public Color TabForeColor
    {
      get
      {
        object tabForeColor = this.GetPropertyValue( TabForeColorPropertyKey );

        if( tabForeColor != null )
          return ( Color )tabForeColor;
        else
          return this.DefaultTabForeColor;
      }
      set
      {
        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( TabForeColorPropertyKey ) ) )
          return;

        this.SetPropertyValue( TabForeColorPropertyKey, value );
        this.OnTabForeColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Read from SystemColors on each access, so it tracks a change in the system color scheme.
    /// </summary>
    private Color DefaultTabForeColor
    {
      get
      {
        return SystemColors.ControlDarkDark;
      }
    }

    public void ResetTabForeColor()
    {
      if( this.IsPropertyDefined( TabForeColorPropertyKey ) )
      {
        this.RemovePropertyValue( TabForeColorPropertyKey );
        this.OnTabForeColorChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeTabForeColor()
    {
      return this.IsPropertyDefined( TabForeColorPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="TabForeColor"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the TabForeColor property is changed" )]
    [Browsable( false )]
    public event EventHandler TabForeColorChanged
    {
      add
      {
        this.AddEventHandler( TabForeColorChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( TabForeColorChangedEventKey, value );
      }
    }

    /// <summary>
    /// Also changes the effective SelectedTabForeColor while that is unset, but only
    /// TabForeColorChanged is raised.
    /// </summary>
    private void OnTabForeColorChanged( EventArgs e )
    {
      this.RaiseEvent( TabForeColorChangedEventKey, e );
      m_dockManager.OnAutoHideFrameVisualPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the border color of the tabs contained in the auto-hide frame.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The border color of the tabs contained in the auto-hide frame." )]
    public Color TabBorderColor
    {
      get
      {
        object tabBorderColor = this.GetPropertyValue( TabBorderColorPropertyKey );

        if( tabBorderColor != null )
          return ( Color )tabBorderColor;
        else
          return this.DefaultTabBorderColor;
      }
      set
      {
        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( TabBorderColorPropertyKey ) ) )
          return;

        this.SetPropertyValue( TabBorderColorPropertyKey, value );
        this.OnTabBorderColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Read from SystemColors on each access, like the other color defaults.
    /// </summary>
    private Color DefaultTabBorderColor
    {
      get
      {
        return SystemColors.ControlDark;
      }
    }

    public void ResetTabBorderColor()
    {
      if( this.IsPropertyDefined( TabBorderColorPropertyKey ) )
      {
        this.RemovePropertyValue( TabBorderColorPropertyKey );
        this.OnTabBorderColorChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeTabBorderColor()
    {
      return this.IsPropertyDefined( TabBorderColorPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="TabBorderColor"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the TabBorderColor property is changed" )]
    [Browsable( false )]
    public event EventHandler TabBorderColorChanged
    {
      add
      {
        this.AddEventHandler( TabBorderColorChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( TabBorderColorChangedEventKey, value );
      }
    }

    private void OnTabBorderColorChanged( EventArgs e )
    {
      this.RaiseEvent( TabBorderColorChangedEventKey, e );
      m_dockManager.OnAutoHideFrameVisualPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the <see cref="Font"/> of the tabs contained in the auto-hide frame.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The font of the tabs contained in the auto-hide frame." )]
    public Font TabFont
    {
      get
      {
        object tabFont = this.GetPropertyValue( TabFontPropertyKey );

        if( tabFont != null )
          return ( Font )tabFont;
        else
          return this.DefaultTabFont;
      }
      set
      {
        // Assigning null means "use the default". It clears any stored font and never stores null.
        if( value == null )
        {
          this.ResetTabFont();
          return;
        }

        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( TabFontPropertyKey ) ) )
          return;

        // The font is stored by reference, so the caller's instance must stay undisposed while it
        // is in use here.
        this.SetPropertyValue( TabFontPropertyKey, value );
        this.OnTabFontChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// The shared static font, not a copy.
    /// </summary>
    private Font DefaultTabFont
    {
      get
      {
        return AutoHideFrameAppearance._DefaultTabFont;
      }
    }

    public void ResetTabFont()
    {
      if( this.IsPropertyDefined( TabFontPropertyKey ) )
      {
        this.RemovePropertyValue( TabFontPropertyKey );
        this.OnTabFontChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeTabFont()
    {
      return this.IsPropertyDefined( TabFontPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="TabFont"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the TabFont property is changed" )]
    [Browsable( false )]
    public event EventHandler TabFontChanged
    {
      add
      {
        this.AddEventHandler( TabFontChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( TabFontChangedEventKey, value );
      }
    }

    /// <summary>
    /// Also changes the effective SelectedTabFont while that is unset, but only TabFontChanged is
    /// raised.
    /// </summary>
    private void OnTabFontChanged( EventArgs e )
    {
      this.RaiseEvent( TabFontChangedEventKey, e );
      m_dockManager.OnAutoHideFrameVisualPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the selected tab's background color.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The selected tab's background color." )]
    public Color SelectedTabBackColor
    {
      get
      {
        object selectedTabBackColor = this.GetPropertyValue( SelectedTabBackColorPropertyKey );

        if( selectedTabBackColor != null )
          return ( Color )selectedTabBackColor;
        else
          return this.DefaultSelectedTabBackColor;
      }
      set
      {
        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( SelectedTabBackColorPropertyKey ) ) )
          return;

        this.SetPropertyValue( SelectedTabBackColorPropertyKey, value );
        this.OnSelectedTabBackColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Falls back through TabBackColor, so the selected tab matches the other tabs until it is set.
    /// </summary>
    private Color DefaultSelectedTabBackColor
    {
      get
      {
        return this.TabBackColor;
      }
    }

    public void ResetSelectedTabBackColor()
    {
      if( this.IsPropertyDefined( SelectedTabBackColorPropertyKey ) )
      {
        this.RemovePropertyValue( SelectedTabBackColorPropertyKey );
        this.OnSelectedTabBackColorChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeSelectedTabBackColor()
    {
      return this.IsPropertyDefined( SelectedTabBackColorPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="SelectedTabBackColor"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SelectedTabBackColor property is changed" )]
    [Browsable( false )]
    public event EventHandler SelectedTabBackColorChanged
    {
      add
      {
        this.AddEventHandler( SelectedTabBackColorChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( SelectedTabBackColorChangedEventKey, value );
      }
    }

    private void OnSelectedTabBackColorChanged( EventArgs e )
    {
      this.RaiseEvent( SelectedTabBackColorChangedEventKey, e );
      m_dockManager.OnAutoHideFrameVisualPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the selected tab's foreground color.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The selected tab's foreground color." )]
    public Color SelectedTabForeColor
    {
      get
      {
        object selectedTabForeColor = this.GetPropertyValue( SelectedTabForeColorPropertyKey );

        if( selectedTabForeColor != null )
          return ( Color )selectedTabForeColor;
        else
          return this.DefaultSelectedTabForeColor;
      }
      set
      {
        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( SelectedTabForeColorPropertyKey ) ) )
          return;

        this.SetPropertyValue( SelectedTabForeColorPropertyKey, value );
        this.OnSelectedTabForeColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Falls back to TabForeColor, so the selected tab matches the other tabs until it is set.
    /// </summary>
    private Color DefaultSelectedTabForeColor
    {
      get
      {
        return this.TabForeColor;
      }
    }

    public void ResetSelectedTabForeColor()
    {
      if( this.IsPropertyDefined( SelectedTabForeColorPropertyKey ) )
      {
        this.RemovePropertyValue( SelectedTabForeColorPropertyKey );
        this.OnSelectedTabForeColorChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeSelectedTabForeColor()
    {
      return this.IsPropertyDefined( SelectedTabForeColorPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="SelectedTabForeColor"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SelectedTabForeColor property is changed" )]
    [Browsable( false )]
    public event EventHandler SelectedTabForeColorChanged
    {
      add
      {
        this.AddEventHandler( SelectedTabForeColorChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( SelectedTabForeColorChangedEventKey, value );
      }
    }

    private void OnSelectedTabForeColorChanged( EventArgs e )
    {
      this.RaiseEvent( SelectedTabForeColorChangedEventKey, e );
      m_dockManager.OnAutoHideFrameVisualPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the <see cref="Font"/> of the selected tab.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The font of the selected tab." )]
    public Font SelectedTabFont
    {
      get
      {
        object selectedTabFont = this.GetPropertyValue( SelectedTabFontPropertyKey );

        if( selectedTabFont != null )
          return ( Font )selectedTabFont;
        else
          return this.DefaultSelectedTabFont;
      }
      set
      {
        // As with TabFont, null resets the property instead of being stored.
        if( value == null )
        {
          this.ResetSelectedTabFont();
          return;
        }

        // As this property does not require any validation, we can compare its current value with the new one
        // and cancel this operation if both values are the same.
        if( value.Equals( this.GetPropertyValue( SelectedTabFontPropertyKey ) ) )
          return;

        this.SetPropertyValue( SelectedTabFontPropertyKey, value );
        this.OnSelectedTabFontChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Falls back to TabFont, and from there to the shared default font.
    /// </summary>
    private Font DefaultSelectedTabFont
    {
      get
      {
        return this.TabFont;
      }
    }

    public void ResetSelectedTabFont()
    {
      if( this.IsPropertyDefined( SelectedTabFontPropertyKey ) )
      {
        this.RemovePropertyValue( SelectedTabFontPropertyKey );
        this.OnSelectedTabFontChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeSelectedTabFont()
    {
      return this.IsPropertyDefined( SelectedTabFontPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="SelectedTabFont"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SelectedTabFont property is changed" )]
    public event EventHandler SelectedTabFontChanged
    {
      add
      {
        this.AddEventHandler( SelectedTabFontChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( SelectedTabFontChangedEventKey, value );
      }
    }

    private void OnSelectedTabFontChanged( EventArgs e )
    {
      this.RaiseEvent( SelectedTabFontChangedEventKey, e );
      m_dockManager.OnAutoHideFrameVisualPropertyChanged();
    }

    /// <summary>
    /// Gets or sets the amount of time, in milliseconds, it takes to show or hide auto hide ToolWindows.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "Indicates the time it takes, in milliseconds, to show or hide auto hide ToolWindows" )]
    public int AnimationDuration
    {
      get
      {
        object animationDuration = this.GetPropertyValue( AnimationDurationPropertyKey );

        if( animationDuration != null )
          return ( int )animationDuration;
        else
          return this.DefaultAnimationDuration;
      }
      set
      {
        // The equality check runs before the range check, so reassigning the stored value never
        // throws. Zero passes the range check.
        if( value.Equals( this.GetPropertyValue( AnimationDurationPropertyKey ) ) )
          return;

        if( value < 0 )
          throw new ArgumentOutOfRangeException( "AnimationDuration", value, "AnimationDuration must be greater than zero." );

        // Only negative values are rejected. There is no upper bound.
        this.SetPropertyValue( AnimationDurationPropertyKey, value );
        this.OnAnimationDurationChanged( EventArgs.Empty );
      }
    }

    private int DefaultAnimationDuration
    {
      get
      {
        // 150 milliseconds.
        return 150;
      }
    }

    public void ResetAnimationDuration()
    {
      if( this.IsPropertyDefined( AnimationDurationPropertyKey ) )
      {
        this.RemovePropertyValue( AnimationDurationPropertyKey );
        this.OnAnimationDurationChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeAnimationDuration()
    {
      return this.IsPropertyDefined( AnimationDurationPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="AnimationDuration"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the AnimationDuration property is changed" )]
    [Browsable( false )]
    public event EventHandler AnimationDurationChanged
    {
      add
      {
        this.AddEventHandler( AnimationDurationChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( AnimationDurationChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises only its own event. The dock manager is not called back for timing properties.
    /// </summary>
    private void OnAnimationDurationChanged( EventArgs e )
    {
      this.RaiseEvent( AnimationDurationChangedEventKey, e );
    }

    /// <summary>
    /// Gets or sets the amount of time, in milliseconds, the mouse must hover over an auto hide ToolWindow's
    /// tab before the animation to show/hide a ToolWindow begins.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "Indicates in milliseconds, the length of time the mouse must hover over an auto hide ToolWindow's tab before the animation to show/hide a ToolWindow begins." )]
    public int ShowHideDelay
    {
      get
      {
        object showHideDelay = this.GetPropertyValue( ShowHideDelayPropertyKey );

        if( showHideDelay != null )
          return ( int )showHideDelay;
        else
          return this.DefaultShowHideDelay;
      }
      set
      {
        // As with AnimationDuration, equality is tested first, zero is accepted, and only negative
        // values throw.
        if( value.Equals( this.GetPropertyValue( ShowHideDelayPropertyKey ) ) )
          return;

        if( value < 0 )
          throw new ArgumentOutOfRangeException( "ShowHideDelay", value, "ShowHideDelay must be greater than zero." );

        this.SetPropertyValue( ShowHideDelayPropertyKey, value );
        this.OnShowHideDelayChanged( EventArgs.Empty );
      }
    }

    private int DefaultShowHideDelay
    {
      get
      {
        // 500 milliseconds.
        return 500;
      }
    }

    public void ResetShowHideDelay()
    {
      if( this.IsPropertyDefined( ShowHideDelayPropertyKey ) )
      {
        this.RemovePropertyValue( ShowHideDelayPropertyKey );
        this.OnShowHideDelayChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeShowHideDelay()
    {
      return this.IsPropertyDefined( ShowHideDelayPropertyKey );
    }

    /// <summary>
    /// Occurs when the value of the <see cref="ShowHideDelay"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the ShowHideDelay property is changed" )]
    [Browsable( false )]
    public event EventHandler ShowHideDelayChanged
    {
      add
      {
        this.AddEventHandler( ShowHideDelayChangedEventKey, value );
      }
      remove
      {
        this.RemoveEventHandler( ShowHideDelayChangedEventKey, value );
      }
    }

    /// <summary>
    /// Like AnimationDuration, this raises only its own event.
    /// </summary>
    private void OnShowHideDelayChanged( EventArgs e )
    {
      this.RaiseEvent( ShowHideDelayChangedEventKey, e );
    }



    // Private Methods
    private object GetPropertyValue( object key )
    {
      // Callers treat null as "not set" and then return the default.
      if( m_properties == null )
        return null;

      return m_properties[ key ];
    }

    private void SetPropertyValue( object key, object value )
    {
      if( m_properties == null )
        m_properties = new LightHashtable();

      m_properties[ key ] = value;
    }

    /// <summary>
    /// Drops the table once it is empty, so the object returns to the same state as when nothing
    /// was ever set.
    /// </summary>
    private void RemovePropertyValue( object key )
    {
      if( m_properties == null )
        return;

      m_properties.Remove( key );

      if( m_properties.Count == 0 )
        m_properties = null;
    }

    private bool IsPropertyDefined( object key )
    {
      if( m_properties == null )
        return false;

      // Tests whether the key is present rather than its value, which keeps it separate from
      // GetPropertyValue's null.
      return ( m_properties.IndexOf( key ) != -1 );
    }

    private void AddEventHandler( object eventKey, Delegate handler )
    {
      if( m_events == null )
        m_events = new LightHashtable();

      // Delegate.Combine with a null first argument returns the handler itself, so the first
      // subscription needs no special case.
      m_events[ eventKey ] = Delegate.Combine( ( Delegate )m_events[ eventKey ], handler );
    }

    private void RemoveEventHandler( object eventKey, Delegate handler )
    {
      if( m_events == null )
        return;

      // Removing the last handler leaves the key mapped to null. RaiseEvent tolerates that.
      m_events[ eventKey ] = Delegate.Remove( ( Delegate )m_events[ eventKey ], handler );
    }

    private void RaiseEvent( object eventKey, EventArgs e )
    {
      if( m_events == null )
        return;

      Delegate handler = ( Delegate )m_events[ eventKey ];

      // DynamicInvoke is late-bound, and a handler exception arrives wrapped in
      // TargetInvocationException. It stops the remaining handlers and the dock manager callback.
      if( handler != null )
        handler.DynamicInvoke( new object[] { this, e } );
    }
  }
}
