/*
 * Defines a toolbar control built on SmartControl. Every constructor runs Initialize, which sets
 * the item margins, turns off tab stopping and docks the control to the top. The redeclared
 * TabStop and Dock properties carry DefaultValue attributes that match those settings. Layout
 * comes from ToolBarLayout. Background color, margins and background painting vary with the UI
 * style, and the control supplies lists of preferred and excluded item types plus a toolbar
 * accessible object.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;
using System.Drawing;
using System.ComponentModel.Design;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.ToolBar
{
  [ToolboxItem( true )]
  [Description( "Represents a SmartControl designed to be used as a toolbar." )]
  public class SmartToolBar : SmartControl
  {
    #region Static Fields

      const int LeftMargin2003 = 3;
      const int TopMargin2003 = 1;

    #endregion Static Fields

    #region Constructors

      /// <summary>
      /// The permission attributes require the immediate caller (LinkDemand) and deriving code
      /// (InheritanceDemand) to carry the strong-name identity for the listed public key.
      /// </summary>
      [StrongNameIdentityPermission(SecurityAction.InheritanceDemand, PublicKey = 
        "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2"),
       StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = 
        "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2"),
        EditorBrowsable( EditorBrowsableState.Never)]
        public SmartToolBar( Type callerType )
          : base( callerType )
      {
        this.Initialize();
      }

      public SmartToolBar()
        : base()
      {
        this.Initialize();
      }

      public SmartToolBar( IContainer components )
        : base( components )
      {
        this.Initialize();
      }

      /// <summary>
      /// Each value set here must match its declared default. The 2-pixel margins equal the
      /// non-Office2007Custom branch of OnUIStyleChanged, and TabStop and Dock equal the
      /// DefaultValue attributes below. If one side changes without the other, the designer will
      /// serialize or reset these properties wrongly.
      /// </summary>
      private void Initialize()
      {
        this.Items.InnerMargins = new Margins( 2, 2, 2, 2 );
        this.TabStop = false;
        this.Dock = DockStyle.Top;
      }

    #endregion Constructors

    #region Default Properties

      /// <summary>
      /// Redeclared only to attach DefaultValue(false), matching Initialize, so the designer treats
      /// false as the default and does not write it out.
      /// </summary>
      [Description( "Indicates if the user can give the focus to this control using the TAB key." ),
      Category( "Behavior" ),
      DefaultValue( false )]
      public new bool TabStop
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

      /// <summary>
      /// DefaultValue(DockStyle.Top) matches Initialize, so a toolbar left docked at the top does
      /// not generate a Dock assignment.
      /// </summary>
      [DefaultValue( DockStyle.Top )]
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

    #endregion Default Properties

    #region CreateDefaultLayout Override

      protected override SmartLayout CreateDefaultLayout()
      {
        return new ToolBarLayout();
      }

    #endregion CreateDefaultLayout Override

    #region DefaultSize Override

      protected override Size DefaultSize
      {
        get
        {
          return new Size( 168, 26 );
        }
      }

    #endregion DefaultSize Override

    #region DefaultBackColor Override

      /// <summary>
      /// The Default style uses the system control color. Every other style asks the theme for its
      /// toolbar back color, computed for this control.
      /// </summary>
      protected override Color DefaultBackColor
      {
        get
        {
          switch( this.UIStyle )
          {
            case Xceed.SmartUI.UIStyle.UIStyle.Default:
            {
              return SystemColors.Control;
            }
            default: // Office2003 and THEMED colors
            {
              return SmartPaint.GetColorFromTheme( ThemeColor.ToolBarBackColor,
                this );
            }
          }
        }
      }

    #endregion DefaultBackColor Override

    #region IsUIStyleSupported Override

      /// <summary>
      /// Only these five styles are accepted; any other style value is reported as unsupported.
      /// </summary>
      protected override bool IsUIStyleSupported( UIStyle.UIStyle style )
      {
        return ( ( style == Xceed.SmartUI.UIStyle.UIStyle.Default ) ||
          ( style == Xceed.SmartUI.UIStyle.UIStyle.XP ) ||
          ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2007Custom )||
          ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2003 ) ||
          ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2007 ) ) ;
      }

    #endregion IsUIStyleSupported Override

    #region OnUIStyleChanged Override

      /// <summary>
      /// Runs the base handling first, then resets the margins for the new style. Office2007Custom
      /// gets wider margins (5, 2, 3, 2), and every other style returns to the 2-pixel margins that
      /// Initialize sets.
      /// </summary>
      protected override void OnUIStyleChanged( EventArgs e )
      {
        base.OnUIStyleChanged( e );

        if( this.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Office2007Custom )
        {
          this.Items.InnerMargins = new Margins( 5, 2, 3, 2 );
        }
        else
        {
          this.Items.InnerMargins = new Margins( 2, 2, 2, 2 );
        }
      }
      
    #endregion OnUIStyleChanged Override

    #region PaintItemsBackground Override

      /// <summary>
      /// The fills drawn here come first, and the base painting always runs after them.
      /// </summary>
      protected override void PaintItemsBackground( SmartPaintEventArgs e )
      {
        // The Office2003 and Office2007 theme fill appears only when BackColor is not being
        // serialized and there is no BackgroundImage. A custom color or image therefore skips the
        // fill and is left to the base painting.
        if(
          (
            ( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Office2003 ) ||
            ( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Office2007 )
          ) &&
          ( this.ShouldSerializeBackColor() == false ) &&
          ( this.BackgroundImage == null ) )
        {
          e.SmartPaint.DrawThemePart( ThemePart.ToolBarFilling, e.Bounds );
        }

        // Office2007Custom always draws both parts, whatever the BackColor or image. The
        // client-area part is inset by 3 on the left and 1 at the top, so bounds of (0, 0, 168,
        // 26) become (3, 1, 165, 25).
        if( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Office2007Custom )
        {
          e.SmartPaint.DrawThemePart( ThemePart.ToolBarFilling, e.Bounds );
          e.SmartPaint.DrawThemePart( ThemePart.ZoneClientArea2007, 
            new Rectangle( e.Bounds.X + 3
                         , e.Bounds.Y + 1 //Accounts for border below.
                         , e.Bounds.Width - 3
                         , e.Bounds.Height - 1) ); //subtract border at bottom.
        }

        base.PaintItemsBackground( e );
      }

    #endregion PaintItemsBackground Override

    #region PreferredSmartItemTypes Property

      protected override Type[] PreferredSmartItemTypes
      {
        get
        {
          return new Type[]
          {
            typeof( Tool ),
            typeof( CheckTool ),
            typeof( LabelTool ),
            typeof( MenuTool ),
            typeof( MixedTool ),
            typeof( SeparatorTool ),
            typeof( TextBoxTool ),
            typeof( Xceed.SmartUI.Controls.ToolBar.ComboBoxTool )
          };
        }
      }

    #endregion PreferredSmartItemTypes Property

    #region ExcludedSmartItemTypes Property

      protected override Type[] ExcludedSmartItemTypes
      {
        get
        {
          return new Type[]
          {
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

    #endregion ExcludedSmartItemTypes Property

    #region IsInputKey Override

      /// <summary>
      /// Treats the four arrow keys as input keys, so the control receives them instead of the form
      /// using them for focus navigation. All other keys follow the base rule.
      /// </summary>
      protected override bool IsInputKey( Keys keyData )
      {
        switch( keyData )
        {
          case Keys.Left:
          case Keys.Up:
          case Keys.Right:
          case Keys.Down:
          {
            return true;
          }

          default:
          {
            return base.IsInputKey( keyData );
          }
        }
      }

    #endregion IsInputKey Override

    #region CreateAccessibilityInstance Override

      /// <summary>
      /// Sealed so derived toolbars keep this accessible object and its child navigation.
      /// </summary>
      protected sealed override System.Windows.Forms.AccessibleObject CreateAccessibilityInstance()
      {
        return new SmartToolBarAccessibleObject( this );
      }

    #endregion CreateAccessibilityInstance Override
  }
}
