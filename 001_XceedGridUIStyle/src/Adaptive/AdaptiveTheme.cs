/*
 * Wraps a concrete theme chosen at run time and presents that theme's elements as its own. A
 * derived class sets ActiveTheme, and each Init overload, picked by the type of its states
 * argument, copies the matching element set (groups, buttons, scroll bar parts, headers and so on)
 * from that theme into this one. The constructor subscribes to system preference changes and runs
 * a first adjustment at once, so a theme is chosen before the object is used. Later changes run
 * the same adjustment and then raise the theme-changed notification.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Xceed.UI.Adaptive
{
  public abstract class AdaptiveTheme : Theme
  {
    #region Members
    /// <summary>
    /// Null until a derived AdjustToUserPreferences assigns it; every Init overload dereferences
    /// it, so they need an adjustment to have chosen a theme first.
    /// </summary>
    private Theme m_activeTheme = null;
    #endregion

    #region Constructors

    /// <summary>
    /// The virtual AdjustToUserPreferences call below dispatches to the derived override, which
    /// runs before the derived constructor body does.
    /// </summary>
    protected AdaptiveTheme()
    {
      // The static SystemEvents event holds a reference to this instance for as long as the
      // handler stays attached, and it delivers preference changes of every category.
      SystemEvents.UserPreferenceChanged +=
        new UserPreferenceChangedEventHandler( this.SystemEvents_UserPreferenceChanged );

      //Must be called here
      AdjustToUserPreferences( null );
    }
    #endregion

    public Theme ActiveTheme
    {
      get
      {
        return m_activeTheme;
      }
      // Only derived themes choose the wrapped theme, normally inside their
      // AdjustToUserPreferences override.
      protected set
      {
        m_activeTheme = value;
      }
    }

    /// <summary>
    /// True where the parts are drawn by the system's visual styles (Windows Vista and later with
    /// visual styles on); false elsewhere, Mono included.
    /// </summary>
    public bool IsVisualRendered
    {
      get
      {
        // Short-circuit evaluation means VisualStyleRenderer.IsSupported is only queried on NT
        // platforms at major version 6 or above; for example, Win32NT version 5.1 gives false
        // whatever the renderer support.
        return ( Environment.OSVersion.Platform == PlatformID.Win32NT )
          && ( Environment.OSVersion.Version.Major >= 6 )
          && ( System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsSupported );
      }
    }

    /// <summary>
    /// Gives the same value as IsVisualRendered, which is recomputed from the OS on every call.
    /// </summary>
    public override bool GetIsThemeVisualRenderOnVista()
    {
      return this.IsVisualRendered;
    }


    #region Methods
    /// <summary>
    /// Each overload replaces this theme's element set with the active theme's; the states argument
    /// only selects the overload. They must run again after ActiveTheme changes, or this theme
    /// keeps painting with the previous theme's elements.
    /// </summary>
    internal override void Init( Theme.GroupStates states )
    {
      this.Group = m_activeTheme.Group;
    }


    internal override void Init( Theme.ButtonStates states )
    {
      this.Button = m_activeTheme.Button;
    }


    internal override void Init( Theme.CheckBoxStates states )
    {
      this.CheckBox = m_activeTheme.CheckBox;
    }


    internal override void Init( Theme.CheckBoxFlatStates states )
    {
      this.CheckBoxFlat = m_activeTheme.CheckBoxFlat;
    }


    internal override void Init( Theme.CheckBoxPopupStates states )
    {
      this.CheckBoxPopup = m_activeTheme.CheckBoxPopup;
    }


    internal override void Init( Theme.ColumnHeaderBackgroundStates states )
    {
      this.ColumnHeaderBackground = m_activeTheme.ColumnHeaderBackground;
    }


    internal override void Init( Theme.ColumnHeaderBordersStates states )
    {
      this.ColumnHeaderBorder = m_activeTheme.ColumnHeaderBorder;
    }


    internal override void Init( Theme.ColumnHeaderSortingGlyphStates states )
    {
      this.ColumnHeaderSortingGlyph = m_activeTheme.ColumnHeaderSortingGlyph;
    }


    internal override void Init( Theme.ComboBoxBordersStates states )
    {
      this.ComboBoxBorder = m_activeTheme.ComboBoxBorder;
    }


    internal override void Init( Theme.ComboBoxButtonStates states )
    {
      this.ComboBoxButton = m_activeTheme.ComboBoxButton;
    }


    internal override void Init( Theme.ExplorerTaskPaneBackgroundStates states )
    {
      this.ExplorerTaskPaneBackground = m_activeTheme.ExplorerTaskPaneBackground;
    }


    internal override void Init( Theme.GroupBoxStates states )
    {
      this.GroupBox = m_activeTheme.GroupBox;
    }


    internal override void Init( Theme.NormalGroupStates states )
    {
      this.NormalGroup = m_activeTheme.NormalGroup;
    }


    internal override void Init( Theme.RadioButtonStates states )
    {
      this.RadioButton = m_activeTheme.RadioButton;
    }


    internal override void Init( Theme.RowHeaderBordersStates states )
    {
      this.RowHeaderBorder = m_activeTheme.RowHeaderBorder;
    }


		internal override void Init( Theme.RowHeaderSelectionGlyphStates states )
		{
			this.RowHeaderSelectionGlyph = m_activeTheme.RowHeaderSelectionGlyph;
		}


		internal override void Init( Theme.RowHeaderBackgroundStates states )
		{
			this.RowHeaderBackground = m_activeTheme.RowHeaderBackground;
		}


		internal override void Init( Theme.ScrollBarSizeBoxStates states )
    {
      this.ScrollBarSizeBox = m_activeTheme.ScrollBarSizeBox;
    }


    internal override void Init( Theme.ScrollDownButtonStates states )
    {
      this.ScrollDownButton = m_activeTheme.ScrollDownButton;
    }

    internal override void Init( Theme.ScrollGripperStates states )
    {
      this.ScrollGripper = m_activeTheme.ScrollGripper;
    }


    internal override void Init( Theme.ScrollGripperVerticalStates states )
    {
      this.ScrollGripperVertical = m_activeTheme.ScrollGripperVertical;
    }

    internal override void Init( Theme.ScrollLeftButtonStates states )
    {
      this.ScrollLeftButton = m_activeTheme.ScrollLeftButton;
    }


    internal override void Init( Theme.ScrollRightButtonStates states )
    {
      this.ScrollRightButton = m_activeTheme.ScrollRightButton;
    }


    internal override void Init( Theme.ScrollShaftStates states )
    {
      this.ScrollShaft = m_activeTheme.ScrollShaft;
    }


    internal override void Init( Theme.ScrollShaftVerticalStates states )
    {
      this.ScrollShaftVertical = m_activeTheme.ScrollShaftVertical;
    }


    internal override void Init( Theme.ScrollThumbStates states )
    {
      this.ScrollThumb = m_activeTheme.ScrollThumb;
    }


    internal override void Init( Theme.ScrollThumbVerticalStates states )
    {
      this.ScrollThumbVertical = m_activeTheme.ScrollThumbVertical;
    }


    internal override void Init( Theme.ScrollUpButtonStates states )
    {
      this.ScrollUpButton = m_activeTheme.ScrollUpButton;
    }


    internal override void Init( Theme.SpecialGroupStates states )
    {
      this.SpecialGroup = m_activeTheme.SpecialGroup;
    }


    internal override void Init( Theme.TextBoxBorderStates states )
    {
      this.TextBoxBorder = m_activeTheme.TextBoxBorder;
    }


    internal override void Init( Theme.TreeStates states )
    {
      this.Tree = m_activeTheme.Tree;
    }
    #endregion

    /// <summary>
    /// Adjusts first and then raises the theme-changed event, so listeners that repaint read the
    /// new elements; the event is raised for every preference category, including ones the
    /// adjustment ignores.
    /// </summary>
    private void SystemEvents_UserPreferenceChanged( object sender, UserPreferenceChangedEventArgs e )
    {
      this.AdjustToUserPreferences( e );
      base.OnThemeChanged( EventArgs.Empty );
    }

    #region Methods

    /// <summary>
    /// A null argument means the initial setup and always readjusts; otherwise only a VisualStyle
    /// change does, so font or color changes keep the current elements. AdjustToSystemColors
    /// (overridden by the derived themes) chooses ActiveTheme and resets.
    /// </summary>
    internal virtual void AdjustToUserPreferences( UserPreferenceChangedEventArgs e )
    {
      if( e == null || e.Category == UserPreferenceCategory.VisualStyle )
      {
        // The overrides shown call this base method last, so this runs after ActiveTheme has
        // already been reassigned.
        this.AdjustToSystemColors();
      }
    }
    #endregion
  }
}
