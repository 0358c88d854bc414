/*
 * Sets up a SmartControl as a status bar docked at the bottom. Each of the three constructors runs
 * Initialize, which sets the item inner margins, turns TabStop off and docks the bar to the
 * bottom. The TabStop and Dock overrides declare those same values as designer defaults, so the
 * designer does not write them out. Layout is handed to StatusBarLayout and accessibility to
 * SmartStatusBarAccessibleObject. Painting adds a theme background only for Office2003 and
 * Office2007, and only when no custom back color or background image is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Security.Permissions;
using Xceed.SmartUI.UIStyle;
using Xceed.SmartUI.Controls.MenuBar;
using Xceed.SmartUI.Controls.OutlookShortcutBar;
using Xceed.SmartUI.Controls.ExplorerTaskPane;
using Xceed.SmartUI.Controls.OfficeTaskPane;
using Xceed.SmartUI.Controls.TreeView;
using Xceed.SmartUI.Controls.OptionList;


namespace Xceed.SmartUI.Controls.StatusBar
{
  [ToolboxItem( true ), Description( "Represents a SmartControl designed to be used as a statusbar." )]
  public class SmartStatusBar : SmartControl
  {
    #region Constructors

    /// <summary>
    /// Hidden from IntelliSense, and both linking and inheriting code must meet strong-name
    /// identity demands. Like the other constructors, it ends by calling Initialize.
    /// </summary>
    [
    EditorBrowsable( EditorBrowsableState.Never ),
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ),
    StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    public SmartStatusBar( Type callerType )
      : base( callerType )
    {
      this.Initialize();
    }

    public SmartStatusBar()
    {
      this.Initialize();
    }

    public SmartStatusBar( System.ComponentModel.IContainer components )
      : base( components )
    {
      this.Initialize();
    }
    #endregion

    #region Private Methods...

    /// <summary>
    /// All constructors call this, so each instance starts with the same margins, no tab stop and
    /// bottom docking. Keep these values in step with the DefaultValue attributes on TabStop and
    /// Dock.
    /// </summary>
    private void Initialize()
    {
      this.Items.InnerMargins = new Xceed.SmartUI.UIStyle.Margins( 1, 1, 2, 0 );
      this.TabStop = false;
      this.Dock = DockStyle.Bottom;
    }

    #endregion

    #region Properties...

    #region TabStop

    /// <summary>
    /// Redeclared with new only to attach DefaultValue(false). Control.TabStop defaults to true, so
    /// without this attribute the designer would write out the false set by Initialize.
    /// </summary>
    [
    Category( "Behavior" ),
    DefaultValue( false ),
    Description( "Indicates if the user can give the focus to this control using the TAB key." )
    ]
    public new bool TabStop
    {
      get { return base.TabStop; }
      set { base.TabStop = value; }
    }
    #endregion TabStop

    #region Dock [EXTENDED ABSTRACT]

    /// <summary>
    /// DefaultValue(Bottom) matches Initialize, so the designer treats bottom docking as unchanged.
    /// </summary>
    [DefaultValue( DockStyle.Bottom )]
    public override System.Windows.Forms.DockStyle Dock
    {
      get { return base.Dock; }
      set { base.Dock = value; }
    }
    #endregion Dock

    #endregion

    #region Methods...

    protected override AccessibleObject CreateAccessibilityInstance()
    {
      return new SmartStatusBarAccessibleObject( this );
    }

    protected override SmartLayout CreateDefaultLayout()
    {
      return new StatusBarLayout();
    }

    protected override Color DefaultBackColor
    {
      get
      {
        return SystemColors.Control;
      }
    }

    protected override bool DefaultGainFocusOnMouseDown
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Returns true for these five styles only; any other UIStyle value, including ones added
    /// later, yields false.
    /// </summary>
    protected override bool IsUIStyleSupported( UIStyle.UIStyle style )
    {
      return ( style == Xceed.SmartUI.UIStyle.UIStyle.Default )
          || ( style == Xceed.SmartUI.UIStyle.UIStyle.OfficeXP )
          || ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2003 )
          || ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2007 )
          || ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2007Silver );
    }

    protected override Size DefaultSize
    {
      get
      {
        return new Size( 136, 23 );
      }
    }

    protected override void PaintItemsBackground( SmartPaintEventArgs e )
    {
      // The theme part is drawn only when all three checks pass. The style must be Office2003 or
      // Office2007, but not Office2007Silver. ShouldSerializeBackColor must be false, meaning no
      // custom color. BackgroundImage must be null. For example, Office2003 with a user-set
      // BackColor skips the theme.
      bool colorSchemeIsSet = ( ( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Office2003 ) || ( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Office2007 ) );
      if( colorSchemeIsSet == true )
      {
        colorSchemeIsSet = !this.ShouldSerializeBackColor();
        if( colorSchemeIsSet == true )
        {
          colorSchemeIsSet = ( this.BackgroundImage == null );
        }
      }

      if( colorSchemeIsSet == true )
      {
        e.SmartPaint.DrawThemePart( ThemePart.ToolbarDropDownButtonBackground, e.Bounds );
      }

      // The base paint runs in every case, after the theme background if one was drawn.
      base.PaintItemsBackground( e );
    }

    protected override Type[] PreferredSmartItemTypes
    {
      get
      {
        return new Type[] { 
          typeof( Panel ), 
          typeof( SpringPanel ),
          typeof( DateTimePanel ),
          typeof( NumStatePanel ),
          typeof( InsStatePanel ),
          typeof( CapsStatePanel ),
          typeof( ScrollStatePanel ),
          typeof( ProgressPanel )
        };
      }
    }

    /// <summary>
    /// Names item types from other smart controls as excluded here: option-list and tree nodes,
    /// task-pane and shortcut-bar groups, and the menu separator.
    /// </summary>
    protected override Type[] ExcludedSmartItemTypes
    {
      get
      {
        return new Type[] { 
                typeof( Xceed.SmartUI.Controls.OptionList.Node ), 
                typeof( Xceed.SmartUI.Controls.OptionList.CheckBoxNode ), 
                typeof( Xceed.SmartUI.Controls.OptionList.RadioButtonNode ),
                typeof( Xceed.SmartUI.Controls.TreeView.Node ), 
                typeof( Xceed.SmartUI.Controls.ExplorerTaskPane.Group ), 
                typeof( Xceed.SmartUI.Controls.OfficeTaskPane.Group ),
                typeof( Xceed.SmartUI.Controls.OutlookShortcutBar.Group ),
                typeof( Xceed.SmartUI.Controls.MenuBar.SeparatorMenuItem )
            };
      }
    }
    #endregion Methods

  }
  // SmartStatusBar
}
