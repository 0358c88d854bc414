/*
 * Sets up the Outlook-style shortcut bar control. Every constructor runs Initialize, which gives
 * the item collection soft sunken borders, turns the tab stop off and docks the control to the
 * left. The control lays out its items with OutlookShortcutBarLayout, suggests Group as the item
 * type and does not take focus on mouse down. It accepts only the Office2003, VisualStyle,
 * Office2007Blue and Office2007Silver styles, and its default back color depends on the active
 * style.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.UIStyle;
using System.ComponentModel;
using System.Security.Permissions;

namespace Xceed.SmartUI.Controls.OutlookShortcutBar
{
  [ToolboxItem( true )]
  [Description( "Represents a SmartControl designed to be used as an Outlook shortcut bar." )]
  public class SmartOutlookShortcutBar : SmartControl
  {

    #region Constructors
    /// <summary>
    /// The link and inheritance demands require callers and derived classes to carry the strong
    /// name with the listed public key.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public SmartOutlookShortcutBar( System.Type callerType )
      : base( callerType )
    {
      this.Initialize();
    }

    public SmartOutlookShortcutBar()
      : base()
    {
      this.Initialize();
    }

    public SmartOutlookShortcutBar( System.ComponentModel.IContainer components )
      : base( components )
    {
      this.Initialize();
    }

    /// <summary>
    /// The values set here match the DefaultValue attributes on TabStop and Dock, so the designer
    /// treats them as unchanged and does not serialize them.
    /// </summary>
    private void Initialize()
    {
      this.Items.Borders = new SoftSunkenBorders();
      this.TabStop = false;
      this.Dock = DockStyle.Left;
    }
    #endregion

    #region Public Properties
    [Category( "Behavior" )]
    [DefaultValue( false )]
    [Description( "Indicates if the user can give the focus to this control using the TAB key." )]
    public bool TabStop
    {
      get
      {
        return base.TabStop;
      }
      set
      {
        base.TabStop = value;
      }
    }
    #endregion

    #region Protected Methods
    protected override System.Windows.Forms.AccessibleObject CreateAccessibilityInstance()
    {
      return new SmartOutlookShortcutBarAccessibleObject( this );
    }

    protected override SmartLayout CreateDefaultLayout()
    {
      return new OutlookShortcutBarLayout();
    }

    protected override System.Type[] PreferredSmartItemTypes
    {
      get
      {
        return new System.Type[] { typeof( Group ) };
      }
    }

    protected override System.Type[] ExcludedSmartItemTypes
    {
      get
      {
        return null;
      }
    }

    [DefaultValue( DockStyle.Left )]
    public override DockStyle Dock
    {
      get
      {
        return base.Dock;
      }
      set
      {
        base.Dock = value;
      }
    }

    /// <summary>
    /// Office2003 uses the system ControlDark color. Every other style reads the submenu back color
    /// from the theme for this control.
    /// </summary>
    protected override Color DefaultBackColor
    {
      get
      {
        if( this.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Office2003 )
          return SystemColors.ControlDark;

        return SmartPaint.GetColorFromTheme( ThemeColor.ShortcutBarSubMenuBackColor, this );
      }
    }

    protected override bool DefaultGainFocusOnMouseDown
    {
      get
      {
        return false;
      }
    }

    protected override bool IsUIStyleSupported( Xceed.SmartUI.UIStyle.UIStyle style )
    {
      return ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2003 ) ||
             ( style == Xceed.SmartUI.UIStyle.UIStyle.VisualStyle ) ||
             ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2007Blue ) ||
             ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2007Silver );
    }

    protected override Size DefaultSize
    {
      get
      {
        return new Size( 96, 136 );
      }
    }

    #endregion
  }
}
