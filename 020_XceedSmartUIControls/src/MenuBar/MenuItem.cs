/*
 * Implements a menu entry for the SmartMenuBar: it holds a Shortcut and its display text, plus
 * flags for showing the shortcut and for showing the item only in extend mode. It sizes and paints
 * an image strip, the text and a right-aligned shortcut, and it handles arrow, Enter and mouse
 * input. The ShortcutText follows the Shortcut until it is set to a different value. One static
 * timer and one static "last entered" reference are shared by every instance. Entering a non-popup
 * item starts the timer, and if it ticks before a PopupMenuItem is entered, the open drop-down of
 * that item's collection is closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Xceed.SmartUI.UIStyle;
using Xceed.Utils.Drawing;

namespace Xceed.SmartUI.Controls.MenuBar
{
	[Description( "Represents a SmartItem designed to be used as a basic menu item for the SmartMenuBar SmartControl." )]
	public class MenuItem : SmartItem, IShortcut
	{
		/// <summary>
		/// Horizontal pixels added between the image strip and the text in the Xp and OfficeXP
		/// styles; PaintForeground shifts the text bounds right by this amount and narrows them by
		/// the same amount.
		/// </summary>
		internal const int Margins = 6;

		//Constructor
		public MenuItem()
		{
		}

		public MenuItem( string text )
			: base( text )
		{
		}

		public MenuItem( int imageIndex )
			: base( imageIndex )
		{
		}

		public MenuItem( string text, int imageIndex )
			: base( text, imageIndex )
		{
		}

		/// <summary>
		/// Runs once per type, so every MenuItem shares this one timer. It stays stopped until
		/// OnMouseEnter starts it, and Timer_Tick stops it again, so each start gives a single 500
		/// ms tick.
		/// </summary>
		static MenuItem()
		{
			// We need to create it once since we have to know when the cursor leaves the "iterpopup zone"
			// If this zone is to small, the timer is useless (current value is 500ms). So, it has to be static.
			m_timer = new System.Windows.Forms.Timer();
			m_timer.Interval = 500;
			m_timer.Stop();
			m_timer.Tick += new EventHandler( Timer_Tick );
		}

		#region Public properties
		protected override bool DefaultFitWidthToLayout
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Backing delegate for OnlyInExtendModeChanged. The add and remove accessors are marked
		/// Synchronized, so they lock on the instance while combining delegates.
		/// </summary>
		private EventHandler OnlyInExtendModeChangedHandler;
		[Category( "Property Changed" )]
		[Browsable( true )]
		[Description( "Raised when the value of the OnlyInExtendMode property is changed." )]
		public event System.EventHandler OnlyInExtendModeChanged
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			add
			{
				OnlyInExtendModeChangedHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			remove
			{
				OnlyInExtendModeChangedHandler -= value;
			}
		}

		/// <summary>
		/// Raises OnlyInExtendModeChanged. It invokes the handler field only when the field is
		/// non-null, so an item with no subscribers raises nothing.
		/// </summary>
		protected virtual void OnOnlyInExtendModeChanged( EventArgs e )
		{
			if( OnlyInExtendModeChangedHandler != null )
			{
				OnlyInExtendModeChangedHandler( this, e );
			}
		}

		[Description( "Indicates if the menu item is displayed only in extend mode." )]
		[Localizable( false )]
		[Category( "Appearance" )]
		[DefaultValue( false )]
		[Browsable( true )]
		[MergableProperty( true )]
		public bool OnlyInExtendMode
		{
			get
			{
				// Value comes from the item's keyed property store; when nothing was ever stored
				// it reads as false, which matches the DefaultValue attribute.
				return ( bool )this.GetPropertyValue( OnlyInExtendModePropertyKey, false );
			}

			set
			{
				// Acts only on a real change. It repaints but does not recalculate the size,
				// because the flag affects visibility and background, not the measured size.
				if( value != this.OnlyInExtendMode )
				{
					this.SetPropertyValue( OnlyInExtendModePropertyKey, value );
					this.Invalidate();
					this.OnOnlyInExtendModeChanged( EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Backing delegate for ShortcutChanged, raised last in the Shortcut setter after text,
		/// size and the collection flag are updated.
		/// </summary>
		private EventHandler ShortcutChangedHandler;
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the Shortcut property is changed." )]
		[Browsable( true )]
		public event System.EventHandler ShortcutChanged
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			add
			{
				ShortcutChangedHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			remove
			{
				ShortcutChangedHandler -= value;
			}
		}

		[Localizable( true )]
		[Description( "Gets or sets the shortcut associated with the SmartItem." )]
		[RefreshProperties( RefreshProperties.Repaint )]
		[DefaultValue( typeof( Shortcut ), "None" )]
		[Category( "Appearance" )]
		[MergableProperty( false )]
		[Browsable( true )]
		public Shortcut Shortcut
		{
			get
			{
				return m_shortcut;
			}

			set
			{
				if( m_shortcut != value )
				{
					// The text follows the key only while it is empty or still equals the string
					// form of the old key. Example: with CtrlS the text is "Ctrl+S", and setting
					// CtrlO makes it "Ctrl+O". If the text had been set to "Save", it is kept
					// unchanged.
					if( ( ( m_shortcutText.Length == 0 ) ||
						( ShortcutToString( m_shortcut ) == m_shortcutText ) ) )
					{
						m_shortcutText = ShortcutToString( value );
					}
					m_shortcut = value;
					// CalculateSize counts the shortcut text only when ShowShortcut is true, so
					// the size is remeasured only in that case.
					if( m_showShortcut )
					{
						this.CalculateIdealSize();
						this.Invalidate();
					}
					// Clearing a shortcut may remove the collection's last one, so the flag is
					// always recomputed then. Setting a shortcut needs a recompute only when the
					// collection is not yet flagged as having shortcuts.
					if( this.ContainingCollection != null )
					{
						if( m_shortcut == Shortcut.None )
						{
							this.ContainingCollection.UpdateHasShortcuts();
						}
						else if( !ContainingCollection.HasShortcuts )
						{
							ContainingCollection.UpdateHasShortcuts();
						}
					}

					this.OnShortcutChanged( EventArgs.Empty );
				}
			}
		}

		protected virtual void OnShortcutChanged( EventArgs e )
		{
			if( ShortcutChangedHandler != null )
			{
				ShortcutChangedHandler( this, e );
			}
		}

		/// <summary>
		/// Starts empty, which equals ShortcutToString(Shortcut.None), so a new item counts as
		/// "text follows key".
		/// </summary>
		private string m_shortcutText = string.Empty;
		private EventHandler ShortcutTextChangedHandler;
		private bool m_showShortcut = true;
		private Shortcut m_shortcut = Shortcut.None;

		[Category( "Property Changed" )]
		[Browsable( true )]
		[Description( "Raised when the value of the ShortcutText property is changed." )]
		public event System.EventHandler ShortcutTextChanged
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			add
			{
				ShortcutTextChangedHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			remove
			{
				ShortcutTextChangedHandler -= value;
			}
		}

		/// <summary>
		/// Follows the WinForms ShouldSerialize/Reset naming pattern: the text is persisted only
		/// when it differs from the text derived from Shortcut, and resetting restores that derived
		/// text.
		/// </summary>
		private bool ShouldSerializeShortcutText()
		{
			return ( this.m_shortcutText != MenuItem.ShortcutToString( this.Shortcut ) );
		}

		public void ResetShortcutText()
		{
			this.ShortcutText = MenuItem.ShortcutToString( this.Shortcut );
		}

		[Description( "Gets or sets the Shortcut's text which is displayed to the right of the menu item's text." )]
		[MergableProperty( false )]
		[Category( "Appearance" )]
		[Localizable( true )]
		[Browsable( true )]
		public string ShortcutText
		{
			get
			{
				return this.m_shortcutText;
			}
			set
			{
				// Null is rejected, but an empty string is accepted; PaintForeground and
				// CalculateSize then treat the item as having no shortcut text.
				if( value == null )
				{
					throw new ArgumentNullException( "ShortcutText" );
				}
				if( this.m_shortcutText != value )
				{
					this.m_shortcutText = value;
					if( this.m_showShortcut )
					{
						this.CalculateIdealSize();
						this.Invalidate();
					}
					this.OnShortcutTextChanged( EventArgs.Empty );
				}

			}
		}

		protected virtual void OnShortcutTextChanged( EventArgs e )
		{

			if( this.ShortcutTextChangedHandler != null )
			{
				this.ShortcutTextChangedHandler( this, e );
			}
		}

		private EventHandler ShowShortcutChangedHandler;

		[Browsable( true )]
		[Description( "Raised when the value of the ShowShortcut property is changed." )]
		[Category( "Property Changed" )]
		public event System.EventHandler ShowShortcutChanged
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			add
			{
				ShowShortcutChangedHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			remove
			{
				ShowShortcutChangedHandler -= value;
			}
		}

		[DefaultValue( true )]
		[Description( "Gets or sets a boolean value indicating if the SmartItem's Shortcut will be displayed." )]
		[Category( "Appearance" )]
		public bool ShowShortcut
		{
			get
			{
				return this.m_showShortcut;
			}
			set
			{
				if( this.m_showShortcut != value )
				{
					this.m_showShortcut = value;
					// Unlike the text setters, this always remeasures, because toggling the flag
					// adds or removes the shortcut width (text plus a 16 px gap) in CalculateSize.
					this.CalculateIdealSize();
					this.Invalidate();
					this.OnShowShortcutChanged( System.EventArgs.Empty );
				}
			}
		}

		protected virtual void OnShowShortcutChanged( EventArgs e )
		{
			if( this.ShowShortcutChangedHandler != null )
			{
				this.ShowShortcutChangedHandler( this, e );
			}
		}

		/// <summary>
		/// Hidden from the property grid, code editor and serialization. Reading always yields
		/// false, and any assignment throws InvalidOperationException.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool UseMnemonic
		{
			get
			{
				return false;
			}
			set
			{
				throw new InvalidOperationException( "MenuItems do not support the use of mnemonics." );
			}
		}

		#endregion

		#region Accessibility mambo

		[EditorBrowsable( EditorBrowsableState.Never )]
		protected override SmartItemAccessibleObject CreateAccessibilityInstance()
		{
			// Supplies a MenuItemAccessibleObject, whose default action description reads
			// "Execute".
			return new MenuItemAccessibleObject( this );
		}

		protected override string DefaultAccessibleDefaultActionDescription
		{
			get
			{
				return "Execute";
			}
		}

		#endregion

		#region Overrides

		public override bool CanBeSelected
		{
			get
			{
				// In design mode, items that IsVisible hides (such as extend-only items outside
				// extend mode) can still be selected, so they can be edited.
				return ( this.IsVisible || ( this.SmartDesignMode ) );
			}
		}

		protected override Color DefaultForeColor
		{
			get
			{
				// In the Xp and OfficeXP styles the default text color comes from the theme's
				// MenuText entry; without a parent control or in other styles the base default
				// applies.
				SmartControl tb = this.ParentSmartControl;
				if( tb != null )
				{
					if( tb.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Xp || tb.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.OfficeXP )
					{
						return SmartPaint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.MenuText, this.ParentSmartControl );
					}
				}
				return base.DefaultForeColor;
			}
		}

		protected bool CloseMenusOnClick
		{
			get
			{
				// Defaults to true. OnClick reads it to decide whether clicking collapses the open
				// menus.
				return ( bool )this.GetPropertyValue( CloseMenusOnClickPropertyKey, true );
			}
			set
			{
				if( this.CloseMenusOnClick != value )
				{
					this.SetPropertyValue( CloseMenusOnClickPropertyKey, value );
				}
			}
		}

		protected override void OnAddedToCollection( EventArgs e )
		{
			// Adding an item to a collection, or changing its font, can enlarge the parent's
			// strip, so the strip width is updated before the base handler runs.
			this.UpdateMinStripWidth();
			base.OnAddedToCollection( e );
		}

		protected override void OnFontChanged( EventArgs e )
		{
			this.UpdateMinStripWidth();
			base.OnFontChanged( e );
		}

		private void UpdateMinStripWidth()
		{
			// Raises the parent's MinStripWidth to at least this item's font height and never
			// lowers it. Example: MinStripWidth 13 and a font height of 15.3 give max(13, 15.3) =
			// 15.3, truncated to 15. Items whose parent is neither a MainMenuItem nor a
			// PopupMenuItem change nothing.
			MainMenuItem mti = this.ParentItem as MainMenuItem;
			if( mti != null )
			{
				mti.MinStripWidth = ( int )Math.Max( ( float )mti.MinStripWidth, this.Font.GetHeight() );
				return;
			}
			PopupMenuItem pmi = this.ParentItem as PopupMenuItem;
			if( pmi != null )
			{
				pmi.MinStripWidth = ( int )Math.Max( ( float )pmi.MinStripWidth, this.Font.GetHeight() );
			}
		}

		#endregion

		#region Behaviours

		protected override void OnKeyDown( System.Windows.Forms.KeyEventArgs e )
		{
			// The base gets the key first, and only keys it leaves unhandled are processed here.
			// Up and Down wrap around the collection. Left closes the parent popup and selects it.
			// Right moves to the next top-level menu. Enter clicks the item with the keyboard as
			// the click source.
			base.OnKeyDown( e );
			if( !e.Handled )
			{
				switch( e.KeyCode )
				{
					case System.Windows.Forms.Keys.Up:
						// When there is no previous item, selection wraps to the last item; Down
						// below wraps to the first item the same way.
						if( !this.ContainingCollection.SelectPreviousItem() )
						{
							this.ContainingCollection.SelectLastItem();
						}
						e.Handled = true;
						break;
					case System.Windows.Forms.Keys.Down:
						if( !this.ContainingCollection.SelectNextItem() )
						{
							this.ContainingCollection.SelectFirstItem();
						}
						e.Handled = true;
						break;
					case System.Windows.Forms.Keys.Left:
						SmartItem smartParentItem = this.ParentItem;
						if( smartParentItem is PopupMenuItem )
						{
							smartParentItem.CloseDropDown();
							smartParentItem.Selected = true;
							e.Handled = true;
						}
						break;
					case System.Windows.Forms.Keys.Right:
						SmartItem smartParent = null;
						if( this.ParentItem is PopupMenuItem )
						{
							smartParent = this.ParentItem;
							// Climbs until it finds a MainMenuItem or runs out of parents. When no
							// MainMenuItem ancestor exists, or the parent is not a popup, Right
							// stays unhandled.
							while( !( smartParent is MainMenuItem ) && ( smartParent != null ) )
							{
								smartParent = smartParent.ParentItem;
							}
						}
						if( smartParent != null )
						{
							( ( MainMenuItem )smartParent ).SelectNextItem();
							e.Handled = true;
						}
						break;
					case System.Windows.Forms.Keys.Enter:
                        DoClick(Xceed.SmartUI.ClickSource.Keyboard);
						e.Handled = true;
						break;
				}
			}
		}

		protected override void OnMouseEnter( EventArgs e )
		{
			if( this.CanBeSelected )
			{
				this.Selected = true;
			}

			// Entering a popup cancels the pending close and clears the last-entered item, so the
			// drop-down it belongs to stays open. Outside design mode, entering any other item
			// starts the countdown and records itself for Timer_Tick.
			if( this is PopupMenuItem )
			{
				// I'm a popupitem, so I get the cursor and have to stop my timer
				// so the drop down won't be collapsed
				m_timer.Stop();
				MenuItem.m_lastMenuEnter = null;
			}
			else if( !this.SmartDesignMode )
			{
				// Cursor has just left the MenuItem, we start the timer to determine
				// if the cursor is captured by the popup item.
				m_timer.Start();
				MenuItem.m_lastMenuEnter = this;
			}
			base.OnMouseEnter( e );
		}

		protected override void OnMouseLeave( EventArgs e )
		{
			// The item stays selected while its collection has a dropped-down item, so the chain
			// leading to an open submenu keeps its selection when the pointer moves into the
			// submenu.
			if( ( this.ContainingCollection != null )
				&& ( this.ContainingCollection.DroppedDownItem == null )
				&& ( this.CanBeSelected ) )
			{
				this.Selected = false;
			}

			base.OnMouseLeave( e );
		}

		protected override void OnMouseDown( System.Windows.Forms.MouseEventArgs e )
		{
			// Invalidated on press and release so that the pressed state is repainted before the
			// base processes the event.
			this.Invalidate();
			base.OnMouseDown( e );
		}

		protected override void OnMouseUp( System.Windows.Forms.MouseEventArgs e )
		{
			this.Invalidate();
			base.OnMouseUp( e );
		}

		protected override void OnClick( SmartItemClickEventArgs e )
		{
			// Menus are collapsed before the base raises Click; in design mode they stay open so
			// the designer can keep working in them.
			if( this.CloseMenusOnClick && !this.SmartDesignMode )
			{
				this.CloseDropDown( true );
			}
			base.OnClick( e );
		}

		protected override void OnSelectedChanged( EventArgs e )
		{
			// Walks up through the MenuItem ancestors and repaints each one, except the direct
			// parent of the control's selected item. Highlighted then mirrors the selection, which
			// in turn updates the highlight of sibling and ancestor items.
			SmartControl sm = this.RootSmartControl;
			if( ( sm != null ) && ( sm.SelectedItem != null ) )
			{
				SmartItem parentItem = this.ParentItem;
				while( ( parentItem is MenuItem ) )
				{
					if( sm.SelectedItem.ParentItem != parentItem )
					{
						parentItem.Invalidate();
					}

					parentItem = parentItem.ParentItem;
				}
			}
			this.Highlighted = this.IsSelected;
			base.OnSelectedChanged( e );
		}

		#endregion

		#region OnPaint
		protected override void PaintForeground( SmartItemPaintEventArgs e )
		{
			bool paintSelected = false;
			bool officeXPSelected = false;
			bool paintFaded = false;

			Size imageSize = this.ImageSize;
			// Strip width is the larger of the image plus a margin on each side and the minimum
			// strip width. Example: a 16 px image with margin 4 gives 24; a minimum strip of 13 +
			// 12 = 25 wins, so the text starts 25 px in.
			int imageStripWidth = Math.Max( imageSize.Width + 2 * this.ImageMargin, this.GetMinStripWidth() );
			if( !this.SmartDesignMode )
			{

                // With nothing dropped down, the selection decides the highlight. While a
                // drop-down is open, the Highlighted flag decides it, which keeps the whole path
                // of open parents drawn as selected.
                if( ( base.ContainingCollection.DroppedDownItem == null ) )
				{
					paintSelected = this.Selected;
				}
				else if( this.Highlighted )
				{
					paintSelected = true;
				}
			}

			Rectangle textBounds = new Rectangle( e.Bounds.Left + imageStripWidth, e.Bounds.Top, e.Bounds.Width - imageStripWidth, e.Bounds.Height );
			if( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Xp ||
				e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.OfficeXP )
			{
				textBounds.Offset( Margins, 0 );
				textBounds.Width -= Margins;
			}

			// The background and image strip are painted first so that the selection rectangle and
			// the text draw over them.
			this.PaintBackground( e );

			if( paintSelected )
			{
				if( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Xp ||
					e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.OfficeXP )
				{
					officeXPSelected = true;

					// Xp-style selection draws a border starting one pixel inside the left and
					// right edges, then fills one pixel further in. Disabled items get the
					// GrayTextSelect fill and keep their text color.
					e.SmartPaint.DrawRectangle(
						e.SmartPaint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.MenuBorder ),
						new Rectangle( 1, 0, e.Bounds.Width - 2, e.Bounds.Height ) );

					if( this.Enabled )
					{
						e.SmartPaint.FillRectangle(
							e.SmartPaint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.MenuBack ),
							new Rectangle( 2, 1, e.Bounds.Width - 4, e.Bounds.Height - 2 ) );
						e.SmartPaint.ForeColor = e.SmartPaint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.MenuSelect );

					}
					else
					{
						e.SmartPaint.FillRectangle(
							e.SmartPaint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.GrayTextSelect ),
							new Rectangle( 2, 1, e.Bounds.Width - 4, e.Bounds.Height - 2 ) );
					}

				}
				else
				{
					e.SmartPaint.FillRectangle(
						SystemColors.Highlight,
						new Rectangle( 0, 0, e.Bounds.Width, e.Bounds.Height ) );

					if( this.Enabled )
					{
						e.SmartPaint.ForeColor = SystemColors.HighlightText;
					}
				}
			}
			else
			{
				// Enabled items that are not selected draw their image at 70 % opacity; disabled
				// or selected items use full opacity.
				if( this.Enabled )
				{
					paintFaded = true;
				}
			}

			if( this.HasImage )
			{
				Rectangle imageBounds = new Rectangle( this.ImageMargin, ( e.Bounds.Height - this.ImageSize.Height ) / 2, this.ImageSize.Width, this.ImageSize.Height );
				if( paintFaded == true )
				{
					// Multiplying and then dividing by the same factor returns the painter's
					// opacity to its prior value for the later drawing.
					e.SmartPaint.Opacity *= 0.7;
					e.SmartPaint.DrawImage( imageBounds );
					e.SmartPaint.Opacity /= 0.7;
				}
				else
				{
					// Selected in the Xp styles: a shadow mask of the image is drawn at +1,+1, and
					// the image itself at -1,-1, which leaves a two-pixel offset for a raised
					// look. The mask is only built when the image index is inside the ImageList.
					if( officeXPSelected == true )
					{
						int index = e.SmartPaint.ImageIndex;
						if( ( this.ImageList != null ) && ( index >= 0 ) )
						{
							if( index < ( this.ImageList.Images.Count ) )
							{
								using( Bitmap bmpMask = e.SmartPaint.CreateBitmapMask(
									   e.SmartPaint.GetColorFromTheme( Xceed.SmartUI.UIStyle.ThemeColor.MenuImageShadow ), index ) )
								{
									e.SmartPaint.DrawBitmap( bmpMask, imageBounds.Left + 1, imageBounds.Top + 1 );
								}
							}
						}

						imageBounds.Offset( -1, -1 );
					}

					e.SmartPaint.DrawImage( imageBounds );
				}
			}

			// Disabled, unselected Standard text is embossed: a very light copy is drawn one pixel
			// down and right, then the normal text on top. The base color falls back to the parent
			// control's BackColor when the collection has none.
			if( ( this.Enabled == false ) && ( paintSelected == false ) && ( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Standard ) )
			{
				Rectangle TextBoundsShadow = new Rectangle( ( textBounds.X + 1 ), ( textBounds.Y + 1 ), textBounds.Width, textBounds.Height );
				Color backupColorshadow = e.SmartPaint.ForeColor;
				Color backColorShadow = this.ContainingCollection.BackColor;

				if( backColorShadow.IsEmpty )
				{
					backColorShadow = this.ParentSmartControl.BackColor;
				}

				e.SmartPaint.ForeColor = ControlPaint.LightLight( backColorShadow );

				e.SmartPaint.DrawString( this.Text, TextBoundsShadow,
					ContentAlignment.MiddleLeft );

				e.SmartPaint.ForeColor = backupColorshadow;
			}
			e.SmartPaint.DrawString( this.Text, textBounds,
				ContentAlignment.MiddleLeft );

			// The shortcut is right-aligned inside the text bounds and pulled 18 px in from their
			// right edge; CalculateSize adds 20 px of trailing room, which keeps it clear of the
			// border.
			if( this.ShowShortcut && this.ShortcutText.Length > 0 )
			{
				Rectangle shortcutTarget = textBounds;
				shortcutTarget.Width -= 18;
				e.SmartPaint.DrawString( this.ShortcutText, shortcutTarget,
					ContentAlignment.MiddleRight );
			}

			// In the designer, extend-only items are always visible, so a 7 % black overlay marks
			// them apart from regular items.
			if( ( this.SmartDesignMode ) && ( this.OnlyInExtendMode ) )
			{
				e.SmartPaint.Opacity *= 0.07;
				e.SmartPaint.FillRectangle( Color.Black, e.Bounds );
				e.SmartPaint.Opacity /= 0.07;
			}
		}

		/// <summary>
		/// In Xp and OfficeXP styles, only the image strip is painted, using a different theme part
		/// for extend-only items. In Standard and Custom styles, extend-only items outside design
		/// mode get a tinted full background instead; other items draw no background here.
		/// </summary>
		protected void PaintBackground( SmartItemPaintEventArgs e )
		{
			if( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.OfficeXP
				|| e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Xp )
			{
				// We paint the background according to if it's in extend mode or not.
				// We don't consider the SmartDesignMode as a valid grounds for painting in Xp/OfficeXP mode
				int imageStripWidth = Math.Max( this.ImageSize.Width + 2 * this.ImageMargin, this.GetMinStripWidth() );

				if( this.OnlyInExtendMode == true )
				{
					e.SmartPaint.DrawThemePart( ThemePart.MenuSelectDown, new Rectangle( 0, 0, imageStripWidth, e.Bounds.Height ) );
				}
				else
				{
					e.SmartPaint.DrawThemePart( ThemePart.MenuSelectUp, new Rectangle( 0, 0, imageStripWidth, e.Bounds.Height ) );
				}
			}
			else
			{
				// Standard style or other other custom style.
				// We need to paint it if we are is extend mode (OnlyInExtendMode==true), but not in smartdesignmode.
				// If we don't do it, the strip image will be shown even if we are the initial set of buttons.

				// The smartdesignmode condition is less likely to yield
				// a proper result, so we check that last to avoid executing it more than necessary

				if( ( this.OnlyInExtendMode == true ) && ( !this.SmartDesignMode ) )
				{
					switch( e.SmartPaint.UIStyle )
					{
						case Xceed.SmartUI.UIStyle.UIStyle.Standard:
							{
								Color backColor = this.ContainingCollection.BackColor;
								if( backColor.IsEmpty )
								{
									SmartControl tb = this.ParentSmartControl;
									if( tb != null )
									{
										backColor = tb.BackColor;
									}
								}

								if( !backColor.IsEmpty )
								{
									Color backColorAlpha = ControlPaint.Light( backColor );

									e.SmartPaint.FillRectangle( backColorAlpha, new Rectangle( 0, 0, e.Bounds.Width, e.Bounds.Height ) );
									// Draws a dark top line only where this item follows a
									// non-extend item, and a light bottom line only where a
									// non-extend item follows. A run of extend-only items
									// therefore forms one framed block, and the index checks skip
									// the missing neighbor at either end.
									if( this.Index > 0 )
									{
										MenuItem pmi = ( this.ContainingCollection[ this.Index - 1 ] as MenuItem );
										if( ( pmi == null ) || ( pmi.OnlyInExtendMode == false ) )
										{
											e.SmartPaint.DrawLine(
												XceedColor.Dark( backColor, 0.31F ),
												new Point( 0, 0 ),
												new Point( e.Bounds.Width, 0 ) );
										}
									}

									if( this.Index < ( this.ContainingCollection.Count - 1 ) )
									{
										MenuItem pmi = ( this.ContainingCollection[ this.Index + 1 ] as MenuItem );
										if( ( pmi == null ) || ( pmi.OnlyInExtendMode == false ) )
										{
											e.SmartPaint.DrawLine( 
												ControlPaint.LightLight( backColor ),
												new Point( 0, e.Bounds.Height - 1 ),
												new Point( e.Bounds.Width, e.Bounds.Height - 1 ) );
										}
									}
								}
							}
							break;

						case Xceed.SmartUI.UIStyle.UIStyle.XPCustom:
						case Xceed.SmartUI.UIStyle.UIStyle.Custom:
							{
								Color backColor = this.ContainingCollection.BackColor;
								if( backColor.IsEmpty )
								{
									SmartControl tb = this.ParentSmartControl;
									if( tb != null )
									{
										backColor = tb.BackColor;
									}
								}

								if( !backColor.IsEmpty )
								{
									// Custom styles blend the background with the item's text
									// color, using 0.95 as the weight of that blend.
									e.SmartPaint.FillRectangle( XceedColor.Merge( backColor, 0.95F, this.ForeColor ), new Rectangle( 0, 0, e.Bounds.Width, e.Bounds.Height ) );
								}

								break;
							}
					}
				}

				// We don't need to check to make sure we aren't in navigation mode or whatever
				// since the SmartItem determines when it should paint itself.  If the element is suppose to be
				// hidden, it won't be painted, so we don't need to worry about that case
			}
		}

		#endregion

		#region Calculate stuff
		// Properties
		[Browsable( false )]
		public override bool IsVisible
		{
			get
			{
				// The designer sees the base visibility. At run time, an extend-only item is
				// hidden unless its MainMenuItem or PopupMenuItem parent is in extend mode; with
				// any other parent it counts as not in extend mode and stays hidden.
				if( this.SmartDesignMode )
				{
					return base.IsVisible;
				}

				bool valToReturn = base.IsVisible;
				bool inExtendMode = false;

				SmartItem pmi = this.ParentItem;
				if( pmi is MainMenuItem )
				{ // Check whether ParentItem is a MainMenuItem or a PopupMenuItem
					inExtendMode = ( ( MainMenuItem )pmi ).InExtendMode;
				}
				else if( pmi is PopupMenuItem )
				{
					inExtendMode = ( ( PopupMenuItem ) pmi ).InExtendMode;
				}
				if ( valToReturn && !inExtendMode && this.OnlyInExtendMode )
				{
					return valToReturn = false;
				}

				return valToReturn;
			}
		}

		// Methods
		protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
		{
			// Width is a 16 px gap (only when the shortcut is shown), the strip width, the
			// measured text and shortcut joined together (rounded up), and 20 px. Example: strip
			// 25 and a measured "OpenCtrl+O" of 60.2 give 16 + 25 + 61 + 20 = 122. Height is the
			// larger of image + 6 and rounded font height + 6.
			string textWithShortcut = this.Text;
			Size sizeWithoutText = new Size( 0, 0 );
			if( this.ShowShortcut && this.ShortcutText.Length > 0 )
			{
				textWithShortcut += this.ShortcutText;
				sizeWithoutText.Width = 16; // to space between image and shortcut
			}
			sizeWithoutText.Width += Math.Max( this.ImageSize.Width + 2 * this.ImageMargin, this.GetMinStripWidth() ) + ( ( int )Math.Ceiling( ( double )( graphics.MeasureString( textWithShortcut, font, 0, format ) ).Width ) ) + 20;
			sizeWithoutText.Height = Math.Max( ( this.ImageSize.Height + 6 ), ( ( int )Math.Ceiling( ( double )( font.GetHeight( graphics ) ) ) ) + 6 );
			return sizeWithoutText;

		}
		#endregion

		#region Helper methods

		protected int ImageMargin
		{
			get
			{
				SmartControl c = this.ParentSmartControl;
				// Gives 3 for a parent control in a style other than Xp or OfficeXP; the Xp
				// styles, or an item with no parent control, get 4.
				return ( ( c != null ) && ( c.UIStyle != Xceed.SmartUI.UIStyle.UIStyle.Xp && c.UIStyle != Xceed.SmartUI.UIStyle.UIStyle.OfficeXP ) ) ? 3 : 4;
			}
		}

		/// <summary>
		/// Inside a MainMenuItem or PopupMenuItem, the parent's accumulated MinStripWidth is used.
		/// Otherwise it takes the largest font height among this item and the MenuItems in the
		/// control's top-level Items. A parent control in a non-Xp style adds 3; everything else
		/// adds 12. Example: 13.8 truncates to 13, so 16 or 25.
		/// </summary>
		protected int GetMinStripWidth()
		{
			float minWidth = 0;
			SmartControl sc = this.ParentSmartControl;
			MainMenuItem mti = ( this.ParentItem as MainMenuItem );
			PopupMenuItem pmi = ( this.ParentItem as PopupMenuItem );
			if( ( mti != null ) || ( pmi != null ) )
			{
				if( mti != null )
				{
					minWidth = mti.MinStripWidth;
				}
				else
				{
					minWidth = pmi.MinStripWidth;
				}
			}
			else
			{
				minWidth = this.Font.GetHeight();

				// Now check all the items to find the biggest font... it might be there
				if( sc != null )
				{
					foreach( SmartItem sItem in sc.Items )
					{
						if( sItem is MenuItem )
						{
							minWidth = Math.Max( minWidth, ( ( MenuItem )sItem ).Font.GetHeight() );
						}
					}
				}
			}

			return ( ( sc != null ) && ( sc.UIStyle != Xceed.SmartUI.UIStyle.UIStyle.Xp && sc.UIStyle != Xceed.SmartUI.UIStyle.UIStyle.OfficeXP ) ) ? ( int )minWidth + 3 : ( int )minWidth + 12;
		}


		// Method dedicated to the PopupMenuItem uniquely... Too bad that.
		// I don't really like it this way because it uses a boolean which wasn't required in the
		// first place.
		internal bool Highlighted
		{

			get
			{
				return ( bool )this.GetPropertyValue( HighlightedPropertyKey, false );
			}

			set
			{
				// Setting true clears every highlighted sibling and highlights each MenuItem
				// ancestor. Each of those nested sets repeats the same rules, so each level keeps
				// at most one highlighted item. Setting false on a PopupMenuItem recursively
				// clears its children, which collapses the highlight below it.
				if( value != this.Highlighted )
				{
					this.SetPropertyValue( HighlightedPropertyKey, value );
					// True, we are highlighted and should be.
					if( value == true )
					{
						MenuItem mi = null;
						// This is probably not an optimal method.
						// Maybe we could create a just a new collection class identical to the base one
						// but including the ContainingCollection property as a MenuItem collection.
						for( int i = 0; i < this.ContainingCollection.Count; i++ )
						{
							mi = ( this.ContainingCollection[ i ] as MenuItem );
							if( ( mi != this ) && ( mi != null ) )
							{
								mi.Highlighted = false;
								mi.Invalidate();
							}
						}
						mi = ( this.ParentItem as MenuItem );
						while( mi != null )
						{
							if( mi.Highlighted == false )
							{
								mi.Highlighted = true;
								mi.Invalidate();
							}
							mi = ( mi.ParentItem as MenuItem );
						}
					}
					else
					{
						// We are not highlighted, we only unhighlight child items.
						if( ( this is PopupMenuItem ) == true )
						{
							MenuItem mi = null;
							for( int i = 0; i < this.Items.Count; i++ )
							{
								mi = ( this.Items[ i ] as MenuItem );
								if( mi != null )
								{
									mi.Highlighted = false;
									mi.Invalidate();
								}
							}
						}
					}
				}
			}
		}

		internal void DoClick( Xceed.SmartUI.ClickSource action )
		{
			// Gives other types in the assembly access to the base click path with an explicit
			// click source, as the Enter key does in OnKeyDown.
			base.DoClick( action );
		}

		/// <summary>
		/// Builds display text from the enum name by peeling prefixes in the order Ctrl, Shift,
		/// Alt. Example: CtrlShiftS gives "Ctrl+Shift+S", AltF4 gives "Alt+F4", F5 stays "F5", and
		/// None gives an empty string, which is what marks "no shortcut text".
		/// </summary>
		internal static String ShortcutToString( System.Windows.Forms.Shortcut shortcut )
		{
			string shortcutString = shortcut.ToString();
			string text = string.Empty;

			if( shortcutString == "None" )
			{
				return string.Empty;
			}

			if( shortcutString.StartsWith( "Ctrl" ) )
			{
				text = "Ctrl+";
				shortcutString = shortcutString.Substring( 4 );
			}

			if( shortcutString.StartsWith( "Shift" ) )
			{
				text += "Shift+";
				shortcutString = shortcutString.Substring( 5 );
			}
			if( shortcutString.StartsWith( "Alt" ) )
			{
				text += "Alt+";
				shortcutString = shortcutString.Substring( 3 );
			}

			text += shortcutString;

			return text;
		}
		#endregion

		// Two objects are needed for the "delayed popup" thing we have to do.
		// The timer needs to be static since we will get our hands on it only when the cursor leave the menuitem.
		// Without it, the timer would have been created when getting the cusor.
		// We cannot of course use a simple boolean constantly reset... remember when there is a mouse enter, there is no mouse leave!
		// And when the mouse cursor leaves the menuitem, the timer is only useful when the last MenuItem containing the cursor is this one
		// (if the cursor doesn't enter a Drop down Item) Without the lastMenuEnter object we cannot handle this case.
		private static System.Windows.Forms.Timer m_timer = null;
		private static MenuItem m_lastMenuEnter = null;

		#region Win32API-like for the timer
		/// <summary>
		/// Stops first, so each start gives one tick. If a non-popup item was the last one entered
		/// and no popup was entered since, its collection's drop-down is closed; a popup entry sets
		/// the reference to null, and then nothing happens.
		/// </summary>
		private static void Timer_Tick( object sender, EventArgs e )
		{
			m_timer.Stop();
			if( m_lastMenuEnter != null )
			{
				if( m_lastMenuEnter.ContainingCollection != null )
				{
					m_lastMenuEnter.ContainingCollection.DroppedDownItem = null;
				}
			}
		}
		#endregion // API-like methods

		#region PropertyKey values for this class

		/// <summary>
		/// Each key is a distinct object whose identity selects the slot in the property store;
		/// being static, all instances use the same keys.
		/// </summary>
		private static readonly object CloseMenusOnClickPropertyKey = new object();
		private static readonly object OnlyInExtendModePropertyKey = new object();
		private static readonly object HighlightedPropertyKey = new object();

		#endregion
	}
}
