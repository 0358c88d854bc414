/*
 * Builds a collapsible group item for an Outlook-style shortcut bar that holds Shortcut children
 * and behaves like an accordion with its sibling groups. Clicking the group or making it visible
 * sets Expanded. Expanding collapses every other Group in the same containing collection, then
 * stores its own state and refreshes that collection's layout. TextPosition and Expanded live in
 * the base item's property store under static keys, default to Right and false, and raise their
 * changed events only when the value differs. Painting picks a theme part, a 3D border or a flat
 * border from the active UI style and the mouse state.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Xceed.SmartUI;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.OutlookShortcutBar
{
	[Description( "Represents a SmartItem designed to be used as a group for the SmartOutlookShortcutBar SmartControl." )]
	public class Group : SmartItem, IExpandable
	{
		#region Constructors

		/// <summary>
		/// Every constructor overload runs Initialize after the base constructor, so the child
		/// collection gets the same margins and scroll settings whichever overload is used.
		/// </summary>
		public Group()
			: base()
		{
			this.Initialize();
		}

		public Group( string text )
			: base( text )
		{
			this.Initialize();
		}

		public Group( int imageIndex )
			: base( imageIndex )
		{
			this.Initialize();
		}

		public Group( string text, int imageIndex )
			: base( text, imageIndex )
		{
			this.Initialize();
		}

		#endregion Constructors

		#region Protected Members

		protected override bool DefaultFitWidthToLayout
		{
			get
			{
				return true;
			}
		}

		public override bool CanBeSelected
		{
			get
			{
				// The group can be selected only while in design mode.
				return this.SmartDesignMode;
			}
		} //CanBeSelected

		#endregion Protected Properties

		#region TextPosition Property

		/// <summary>
		/// The object's identity, not its value, is the key into the property store, so each
		/// property needs its own instance.
		/// </summary>
		private static readonly object TextPositionPropertyKey = new object();

		[Category("Property Changed")]
		[Description("Raised when the value of the TextPosition property is changed.")]
		[Browsable(true)]
		public event EventHandler TextPositionChanged;

		[DefaultValue( TextPosition.Right )]
		[Localizable( false )]
		[Description( "The position of the text in regards to the image." )]
		[Category("Appearance")]
		[Browsable(true)]
		[MergableProperty(false)]
		public TextPosition TextPosition
		{
			get
			{
				return( TextPosition )( this
					.GetPropertyValue(
						Group.TextPositionPropertyKey,
						TextPosition.Right ) );
			}
			set
			{
				// Comparing first means an unchanged value raises no event and triggers no
				// refresh.
				if( this.TextPosition != value )
				{
					this.SetPropertyValue( Group.TextPositionPropertyKey, value );
					this.OnTextPositionChanged( EventArgs.Empty );

					// A group with no containing collection just stores the value and raises the
					// event.
					if( this.ContainingCollection != null )
					{
						this.ContainingCollection.Refresh( true );
					}
				}
			}
		}

		protected virtual void OnTextPositionChanged( EventArgs e )
		{
			if( TextPositionChanged != null )
				TextPositionChanged( this, e );
		}

		#endregion TextPosition Property

		#region Expanded Property

		private static readonly object ExpandedPropertyKey = new object();

		[Category("Property Changed")]
		[Description("Raised when the value of the Expanded property is changed.")]
		[Browsable(true)]
		public event EventHandler ExpandedChanged;

		protected virtual void OnExpandedChanged( EventArgs e )
		{
			if( ExpandedChanged != null )
				ExpandedChanged( this, e );
		}

		[DefaultValue(false)]
		[Localizable(false)]
		[Description("Indicates if the group is expanded.")]
		[Category("Appearance")]
		[MergableProperty(true)]
		[Browsable(true)]
		public bool Expanded
		{
			get
			{
				return ( bool )( this.GetPropertyValue( Group.ExpandedPropertyKey, false ) );
			}
			set
			{
				if( this.Expanded != value )
				{
					if( this.ContainingCollection != null )
					{
						// Accordion rule: with A expanded and B collapsed, setting B.Expanded =
						// true first sets A to false, which raises A's ExpandedChanged. B's own
						// pass through the loop does nothing because B is still false. B then
						// stores true, the layout refreshes, and B raises its event last.
						if( value == true )
						{
							foreach( SmartItem group in this.ContainingCollection )
							{
								if( group is Group )
								{
									( ( Group )group ).Expanded = false;
								}
							}

							this.SetPropertyValue( Group.ExpandedPropertyKey, value );
							this.ContainingCollection.Layout.Refresh();
						}
						else
						{
							// Collapsing stores the value without refreshing the layout.
							this.SetPropertyValue( Group.ExpandedPropertyKey, value );
						}
					}
					else
					{
						this.SetPropertyValue( Group.ExpandedPropertyKey, value );
					}

					this.OnExpandedChanged( EventArgs.Empty );
				}
			}
		}

		#endregion Expanded Property

		#region AccessiblePropertiesDescriptorCollection Property

		protected override string DefaultAccessibleDefaultActionDescription
		{
			get
			{
				// Matches OnClick, which expands the group.
				return "Expand";
			}
		}

		#endregion AccessiblePropertiesDescriptorCollection Property

		#region Public Methods

		[EditorBrowsable( EditorBrowsableState.Never )]
		protected override SmartItemAccessibleObject CreateAccessibilityInstance()
		{
			return new GroupAccessibleObject( this );
		}

		protected override SmartLayout CreateDefaultLayout()
		{
			return new GroupLayout();
		}

		protected override void MakeVisible()
		{
			// The group is expanded before the base implementation runs.
			this.Expanded = true;

			base.MakeVisible();
		}

		#endregion Public Methods

		#region Private Methods

		private void Initialize()
		{
			// Children get 5-pixel margins on all sides, never show a vertical scroll bar, and use
			// a flat scroll bar style.
			this.Items.InnerMargins = new Xceed.SmartUI.UIStyle.Margins( 5, 5, 5, 5 );
			this.Items.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
			this.Items.ScrollBarStyle = ScrollBarStyle.Flat;
		}

		#endregion Private Methods

		#region Protected Overrides

		#region SmartItem Methods

		protected override Type[] PreferredSmartItemTypes
		{
			get
			{
				Type[] types = new Type[1];
				// Shortcut is the only preferred child type.
				types[0] = typeof( Shortcut );

				return types;
			}
		}

		protected override Type[] ExcludedSmartItemTypes
		{
			get
			{
				return null;
			}
		}

		protected override void OnMouseEnter( EventArgs e )
		{
			// Each mouse transition repaints so PaintForeground can reflect HasMouseOver and
			// HasMouseDown.
			this.Invalidate();

			base.OnMouseEnter( e );
		}

		protected override void OnMouseLeave( EventArgs e )
		{
			this.Invalidate();

			base.OnMouseLeave( e );
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			this.Invalidate();

			base.OnMouseDown( e );
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			this.Invalidate();

			base.OnMouseUp( e );
		}

		protected override void OnClick( SmartItemClickEventArgs e )
		{
			// The group expands before the base click handling runs.
			this.Expanded = true;

			base.OnClick( e );
		}

		#endregion SmartItem Methods

		#region Painting Methods

		protected override void PaintForeground( SmartItemPaintEventArgs e )
		{
			// The fill is inset one pixel on each side: bounds of 100x24 give a 98x22 rectangle at
			// (1,1).
			e.SmartPaint.FillRectangle( SystemColors.Control, new Rectangle( 1, 1, e.Bounds.Width - 2, e.Bounds.Height - 2 ) );
			e.SmartPaint.StringFormat.Trimming = StringTrimming.EllipsisCharacter;
			Rectangle rectArea = e.Bounds;

			switch( e.SmartPaint.UIStyle )
			{
				case Xceed.SmartUI.UIStyle.UIStyle.Office2003:
				case Xceed.SmartUI.UIStyle.UIStyle.WindowsXP:
					ThemePart part = ThemePart.Category;

					// A pressed button takes priority over hover when choosing the theme part.
					if( this.HasMouseDown )
					{
						part = ThemePart.CategoryMouseDown;
					}
					else if( this.HasMouseOver )
					{
						part = ThemePart.CategoryMouseOver;
					}

					e.SmartPaint.DrawThemePart( part, rectArea );
					break;
				case Xceed.SmartUI.UIStyle.UIStyle.Windows9x:
					// Windows9x trims one pixel from the height. An expanded group that is not
					// hovered loses another pixel and gets a dark line along its new bottom edge:
					// height 23 becomes 22, then 21.
					rectArea.Height -= 1;

					if( this.HasMouseOver )
					{
						if( this.HasMouseDown )
						{
							e.SmartPaint.DrawSunkenBorder( rectArea );
						}
						else
						{
							e.SmartPaint.Draw3DBorder( rectArea );
						}
					}
					else
					{
						if( this.Expanded )
						{
							rectArea.Height -= 1;

							e.SmartPaint.DrawLine(
								SystemColors.ControlDarkDark,
								new Point( rectArea.Left, rectArea.Bottom ),
								new Point( rectArea.Right, rectArea.Bottom ) );
						}

						e.SmartPaint.DrawBorder(
							SystemColors.ControlLightLight,
							SystemColors.ControlDark,
							rectArea );
					}

					break;
				default:

					// The default style calls the border overloads without a rectangle when
					// hovered, unlike the Windows9x branch, which passes the trimmed area.
					if( this.HasMouseOver )
					{
						if( this.HasMouseDown )
						{
							e.SmartPaint.DrawSunkenBorder();
						}
						else
						{
							e.SmartPaint.Draw3DBorder();
						}
					}
					else
					{
						e.SmartPaint.DrawBorder(
							SystemColors.ControlLightLight,
							SystemColors.ControlDark,
							rectArea );
					}

					break;
			}

			// The image sits 3 pixels from the left at its own width and the area's full height.
			// The text is centered across the whole area and trimmed with an ellipsis.
			e.SmartPaint.DrawImage( new Rectangle( 3, 0, this.ImageSize.Width, rectArea.Height ) );
			e.SmartPaint.DrawString( this.Text, rectArea, ContentAlignment.MiddleCenter );
		}

		protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
		{
			// Windows9x gets one extra pixel of minimum height; PaintForeground trims one or two
			// pixels from the height in that style.
			int heightMinimumForImageAndText = 22;
			SmartControl smartControl = this.RootSmartControl;

			if( smartControl != null &&
				smartControl.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Windows9x )
			{
				heightMinimumForImageAndText = 23;
			}

			Size size = Size.Ceiling(
				graphics.MeasureString( this.Text, font, 0, format ) );

			if( size.Height < heightMinimumForImageAndText )
			{
				size.Height = heightMinimumForImageAndText;
			}

			// Width is the text width plus 20, capped at the container: text 80 wide in a 90-wide
			// container gives min(90, 100) = 90.
			size.Width = Math.Min( this.ContainerSize.Width, size.Width + 20 );

			return size;
		}

		protected override void PaintItemsBackground( SmartPaintEventArgs e )
		{
			SmartControl parent = this.ParentSmartControl;

			// Without a parent control nothing is painted, not even the base background.
			if( parent == null )
				return;

			switch( e.SmartPaint.UIStyle )
			{
				case Xceed.SmartUI.UIStyle.UIStyle.Office2003:
				case Xceed.SmartUI.UIStyle.UIStyle.WindowsXP:
					PropertyDescriptor backColorDescriptor =
						TypeDescriptor.GetProperties( parent )[ "BackColor" ];

					// The theme pane is drawn only when the parent's BackColor is not explicitly
					// set, as ShouldSerializeValue reports, and the parent has no background
					// image.
					if( backColorDescriptor != null &&
						( ! backColorDescriptor.ShouldSerializeValue( parent ) ) &&
						( parent.BackgroundImage == null ) )
					{
						e.SmartPaint.DrawThemePart( ThemePart.Pane, e.Bounds );
					}
					break;
				case Xceed.SmartUI.UIStyle.UIStyle.Windows9x:
				case Xceed.SmartUI.UIStyle.UIStyle.WindowsClassic:
					// Classic styles fill with the collection's back color only when that color is
					// not empty.
					if( this.ContainingCollection.BackColor.IsEmpty == false )
					{
						e.SmartPaint.FillRectangle( this.ContainingCollection.BackColor, e.Bounds );
					}

					break;
			}

			base.PaintItemsBackground( e );
		}

		#endregion Painting Methods

		#endregion Protected Overrides
	} //Group
} //Xceed.SmartUI.Controls.OutlookShortcutBar
