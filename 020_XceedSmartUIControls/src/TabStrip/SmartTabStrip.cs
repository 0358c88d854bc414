/*
 * Turns a SmartControl into a tab strip of Tab items drawn in the Explorer style. Every
 * constructor ends in Initialize, which sets the items' inner margins. The overrides supply the
 * layout, accepted item types, style, colors, size and key handling that the base control asks
 * for. BorderColor lives in the base property store under a private static key, and changing it
 * raises BorderColorChanged and repaints. PaintItemsBackground draws the border along the top of
 * the items area, leaving a gap under the selected item, before the base painting runs.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xceed.SmartUI;
using Xceed.SmartUI.UIStyle;
using System.ComponentModel;
using System.Security.Permissions;

namespace Xceed.SmartUI.Controls.TabStrip
{
  /// <summary>
  /// Represents a SmartControl designed to be used as a tab strip.
  /// </summary>
  [ToolboxItem( true )]
  [Description( "Represents a SmartControl designed to be used as a tab strip." )]
  public class SmartTabStrip : Xceed.SmartUI.Controls.SmartControl
  {
    #region Constructors

    /// <summary>
    /// Passes the caller type to the base constructor; the attributes below demand a specific
    /// strong-name identity from direct callers and from derived classes.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public SmartTabStrip( Type callerType )
      : base( callerType )
    {
      this.Initialize();
    }

    public SmartTabStrip()
    {
      this.Initialize();
    }

    public SmartTabStrip( IContainer components )
      : base( components )
    {
      this.Initialize();
    }

    private void Initialize()
    {
      // PaintItemsBackground reads the inner left and right margins to extend the border line past
      // the items area on each side.
      this.Items.InnerMargins = new Margins( 4, 4, 0, 1 );
    }
    #endregion Constructors

    #region BorderColor Property

    /// <summary>
    /// Raised when the value of the BorderColor property is changed.
    /// </summary>
    [Description( "Raised when the value of the BorderColor property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler BorderColorChanged
    {
      // Synchronized accessors lock on the instance, so concurrent subscriptions cannot overwrite
      // each other's delegate combination.
      [MethodImpl( MethodImplOptions.Synchronized )]
      add
      {
        m_borderColorChanged += value;
      }
      [MethodImpl( MethodImplOptions.Synchronized )]
      remove
      {
        m_borderColorChanged -= value;
      }
    }

    /// <summary>
    /// The color of the tab strip's border.
    /// </summary>
    [Description( "The color of the tab strip's border." )]
    [Category( "Appearance" )]
    [DefaultValue( typeof( Color ), "Black" )]
    [Localizable( false )]
    [MergableProperty( true )]
    [Browsable( true )]
    public Color BorderColor
    {
      get
      {
        // Until a value is set, the store returns Black, which matches DefaultValue so the
        // designer treats it as unchanged.
        return (Color)this.GetPropertyValue( BorderColorPropertyKey, Color.Black );
      }
      set
      {
        // An equal color skips storage, the event and the repaint, so reassigning the current
        // color does nothing.
        if( this.BorderColor != value )
        {
          this.SetPropertyValue( BorderColorPropertyKey, value );
          this.OnBorderColorChanged( EventArgs.Empty );
          this.Invalidate();
        }
      }
    }

    /// <summary>
    /// Raises the BorderColorChanged event.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected virtual void OnBorderColorChanged( EventArgs e )
    {
      // With no subscribers the delegate is null and nothing is raised.
      if( m_borderColorChanged != null )
        m_borderColorChanged( this, e );
    }

    #endregion BorderColor Property

    protected override AccessibleObject CreateAccessibilityInstance()
    {
      return new SmartTabStripAccessibleObject( this );
    }

    protected override SmartLayout CreateDefaultLayout()
    {
      return new TabStripLayout();
    }

    protected override Type[] PreferredSmartItemTypes
    {
      get
      {
        return new Type[]
					{
					  typeof( Tab )
					};
      }
    }

    /// <summary>
    /// Items of these types, which belong to other SmartUI controls, are excluded from this
    /// control.
    /// </summary>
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

    protected override UIStyle.UIStyle DefaultUIStyle
    {
      get
      {
        return Xceed.SmartUI.UIStyle.UIStyle.ExplorerStyle;
      }
    }

    protected override Color DefaultBackColor
    {
      get
      {
        // The background follows the current theme rather than a fixed color.
        return SmartPaint.GetColorFromTheme( ThemeColor.Background, this );
      }
    }

    /// <summary>
    /// Clicking the strip does not move keyboard focus to it.
    /// </summary>
    protected override bool DefaultGainFocusOnMouseDown
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Only the Explorer style is accepted, the same style DefaultUIStyle returns.
    /// </summary>
    protected override bool IsUIStyleSupported( UIStyle.UIStyle style )
    {
      return ( style == Xceed.SmartUI.UIStyle.UIStyle.ExplorerStyle );
    }

    protected override bool IsInputKey( System.Windows.Forms.Keys keyData )
    {
      // Left and Right are reported as input keys so the control receives them instead of the form
      // using them for dialog navigation; all other keys keep the base behavior.
      switch( keyData )
      {
        case Keys.Left:
        case Keys.Right:
          return true;
        default:
          return base.IsInputKey( keyData );
      }
    }

    protected override Size DefaultSize
    {
      get
      {
        return new Size( 144, 21 );
      }
    }

    protected override void PaintItemsBackground( SmartPaintEventArgs e )
    {
      // Example with zero outer margins and a 144 by 21 client: the items area is (0, 0, 144, 21),
      // ptLeft is (-4, 0) and ptRight is (147, 0), given inner left and right margins of 4.
      Rectangle rItemsArea = new Rectangle( this.Items.Margins.Left,
          this.Items.Margins.Top,
          base.ClientRectangle.Width - this.Items.Margins.Left - this.Items.Margins.Right,
          base.ClientRectangle.Height - this.Items.Margins.Top - this.Items.Margins.Bottom );
      Point ptLeft = new Point( rItemsArea.Left - this.Items.InnerMargins.Left,
          rItemsArea.Top );
      Point ptRight = new Point( rItemsArea.Right + this.Items.InnerMargins.Right - 1, // -1 to account for the borders
          rItemsArea.Top );

      // With no selection a single unbroken line is drawn across the top.
      if( this.SelectedItem == null )
      {
        e.SmartPaint.DrawLine( this.BorderColor, ptLeft, ptRight );
      }
      else
      {
        // Example: a selected item whose bounds run from 10 to 60 gives one line from -4 to 9 and
        // another from 60 to 147, leaving a gap above the selected tab.
        e.SmartPaint.DrawLine( this.BorderColor, ptLeft, new Point( rItemsArea.Left + this.SelectedItem.Bounds.Left - 1,// -1 to account for the borders
            rItemsArea.Top ) );
        e.SmartPaint.DrawLine( this.BorderColor, new Point( rItemsArea.Left + this.SelectedItem.Bounds.Right, rItemsArea.Top ),
            ptRight );
      }

      // Base painting runs after the lines.
      base.PaintItemsBackground( e );
    }

    #region Private Members

    /// <summary>
    /// Backing delegate for BorderColorChanged, changed only through the synchronized accessors.
    /// </summary>
    private EventHandler m_borderColorChanged;

    /// <summary>
    /// Only the object's identity matters: it keys each instance's BorderColor in the property
    /// store.
    /// </summary>
    private static readonly object BorderColorPropertyKey = new object(); //BorderColorChanged

    #endregion Private Members
  }
}
