/*
 * Sets up a SmartControl to act as an Office-style task pane. Each of the three constructors calls
 * Initialize, which sets vertical scrolling to appear only when needed and turns off tab focus.
 * The overrides supply the pane's defaults: a theme background color, the Office2003 style, a 120
 * by 104 size and no focus on mouse down. They also provide its layout object and accessibility
 * object, and make Group the preferred item type for insertion. Only the Office2003 and
 * VisualStudio2005 styles are accepted.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using Xceed.SmartUI;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.OfficeTaskPane
{
	[
	ToolboxItem( true ),
	Description( "Represents a SmartControl designed to be used as an Office taskpane." )
	]
	public class SmartOfficeTaskPane : SmartControl
	{
		/// <summary>
		/// This constructor is hidden from editor browsing. Its link and inheritance demands limit
		/// callers and subclasses to code signed with the one strong-name key given.
		/// </summary>
		[
		SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )
		]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[
		StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ),
		StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
		]
		public SmartOfficeTaskPane( Type callerType )
			: base( callerType )
		{
			this.Initialize();
		}

		[SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )]
		public SmartOfficeTaskPane()
		{
			this.Initialize();
		}

		[SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )]
		public SmartOfficeTaskPane( IContainer components )
			: base( components )
		{
			this.Initialize();
		}

		/// <summary>
		/// Shared by every constructor so that all three start with the same scrolling and focus
		/// settings.
		/// </summary>
		private void Initialize()
		{
			this.Items.VerticalScrollBarVisibility = ScrollBarVisibility.WhenNeeded;
			// Setting false here matches the DefaultValue(false) declared on the redeclared
			// TabStop, so a designer sees an untouched pane as holding its default.
			this.TabStop = false;
		}

		#region TabStop Property

		/// <summary>
		/// Redeclared with new only to attach designer attributes and a false default; both
		/// accessors pass straight through to the base property.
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

		#endregion TabStop Property

		#region Logical Child Accessibility

		protected override AccessibleObject CreateAccessibilityInstance()
		{
			return new SmartOfficeTaskPaneAccessibleObject( this );
		}

		#endregion

		#region Layout Methods

		protected override SmartLayout CreateDefaultLayout()
		{
			return new OfficeTaskPaneLayout();
		}

		#endregion

		#region Insertion And Removal Methods

		protected override Type[] PreferredSmartItemTypes
		{
			get
			{
				// Group is the single type offered as preferred for items inserted directly into
				// the pane.
				return new Type[] { typeof( Group ) };
			}
		}

		protected override Type[] ExcludedSmartItemTypes
		{
			get
			{
				return null;
			}
		}

		#endregion Insertion And Removal Methods

		#region Paint Methods

		protected override Color DefaultBackColor
		{
			get
			{
				// Read from the theme on every get, so the default background follows the current
				// theme of this control.
				return SmartPaint.GetColorFromTheme( ThemeColor.TaskPaneBackground, this );
			}
		}

		#endregion Paint Methods

		#region GainFocusOnMouseDown Property

		protected override bool DefaultGainFocusOnMouseDown
		{
			get
			{
				return false;
			}
		}

		#endregion GainFocusOnMouseDown Property

		#region UIStyle Property

		protected override UIStyle.UIStyle DefaultUIStyle
		{
			get { return Xceed.SmartUI.UIStyle.UIStyle.Office2003; }
		}

		protected override bool IsUIStyleSupported( UIStyle.UIStyle style )
		{
			// Any style other than these two is reported as unsupported.
			return ( style == Xceed.SmartUI.UIStyle.UIStyle.Office2003 || style == Xceed.SmartUI.UIStyle.UIStyle.VisualStudio2005 );
		}

		#endregion UIStyle Property

		#region Size Property

		protected override Size DefaultSize
		{
			get { return new Size( 120, 104 ); }
		}

		#endregion Size Property
	}
}
