/*
 * Implements an owner-drawn, themed check box whose state is held in two linked fields, a bool and
 * a CheckState, which their property setters keep in step. Keyboard, mouse and mnemonic input set
 * short-lived pressed and hover flags. OnClick and OnDoubleClick advance the state through
 * UpdateCheck only while one of the pressed flags is set. Painting passes every visual input to
 * the static PaintCheckBox, which builds a CheckBoxUIState through GetUIState and lets the theme
 * lay out and draw the box before the text and focus rectangle are drawn. Alignment, flat style
 * and three-state options live in the inherited property bag, and their getters fall back to a
 * default when no entry is defined.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Xceed.UI;
using Xceed.Utils.Drawing;

namespace Xceed.Editors
{
	[ToolboxItem( true )]
	[Designer( "Xceed.Editors.Design.BaseDesigner,Xceed.Editors.Design" )]
	[ToolboxBitmap(typeof(WinCheckBox))]
	public class WinCheckBox : ThemedControl, ICloneable
	{
		/// <summary>
		/// True while the pointer is inside the client area; enter and move set it, leave clears
		/// it. Painting reads it as part of the hover input.
		/// </summary>
		private bool m_mouseOver;
		/// <summary>
		/// Set by a handled space key-down and cleared on key-up; it is also reset on Enter and
		/// Leave, so a space press begun on another control cannot toggle this one.
		/// </summary>
		private bool m_spaceBarPressed;
		/// <summary>
		/// Set by a left-button press and cleared on mouse up, enter or leave; OnClick only toggles
		/// while it is set, so it must still be set when the click is raised.
		/// </summary>
		private bool m_checkedBoxPressed;

		#region Constructors

		/// <summary>
		/// The callerType argument is ignored; this overload sets the control up exactly as the
		/// parameterless one does.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public WinCheckBox(Type callerType)
		{
			this.Initialize();
		}

		public WinCheckBox()
		{
			this.Initialize();
		}

		public WinCheckBox(string text): this()
		{
			this.Text = text;
		}

		/// <summary>
		/// Text is set before CheckState, so CheckState's setter raises its change events on a
		/// control that already has its label; Unchecked raises nothing because it equals the field
		/// default.
		/// </summary>
		public WinCheckBox(string text, CheckState checkState): this()
		{
			this.Text = text;
			this.CheckState = checkState;
		}

		/// <summary>
		/// The check fields are copied into the backing fields directly, so the clone raises no
		/// CheckStateChanged or CheckedChanged while it is built.
		/// </summary>
		protected WinCheckBox(WinCheckBox template): base(template)
		{
			m_checked = template.m_checked;
			m_checkState = template.m_checkState;
			m_useMnemonics = template.m_useMnemonics;

			this.Initialize();
		}

		#endregion

		
		/// <summary>
		/// Double buffering smooths the frequent hover and press repaints, ResizeRedraw repaints
		/// everything on resize because layout depends on the client rectangle, and
		/// SupportsTransparentBackColor allows a transparent BackColor.
		/// </summary>
		private void Initialize()
		{
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true); 
		}

		#region UseMnemonic

		private bool m_useMnemonics = true;
		[Category( "Behavior" )]
		[DefaultValue( true )]
		[Description( "Indicates if the checkbox interprets an ampersand character (&) in its Text property to be an access key prefix character." )]
		public bool UseMnemonic
		{
			get
			{
				return m_useMnemonics;
			}
			set
			{
				m_useMnemonics = value;
				// The hotkey underline is drawn during painting, so a repaint is needed for the
				// change to show.
				this.Invalidate();
			}
		} 

		#endregion

		#region CheckStateChanged Event

		private static readonly object CheckStateChangedEventKey = new object();
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the CheckState property is changed." )]
		public event EventHandler CheckStateChanged
		{
			add
			{
				this.Events.AddHandler( CheckStateChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( CheckStateChangedEventKey, value );
			}
		}

		#endregion 

		#region CheckState

		private CheckState m_checkState = CheckState.Unchecked;
		[Category( "Appearance" )]
		[Description( "The state of the checkbox" )]
		public CheckState CheckState
		{
			get
			{
				return m_checkState;
			}
			set
			{
				// Setting the current value again raises nothing. Indeterminate counts as checked:
				// Unchecked to Indeterminate sets m_checked true and raises only
				// CheckStateChanged, while Indeterminate to Checked leaves m_checked true but
				// still raises CheckedChanged.
				if( value != m_checkState )
				{
					m_checkState = value;

					if( value == CheckState.Indeterminate || value == CheckState.Checked )
					{
						m_checked = true;
					}
					else
					{
						m_checked = false;
					}

					// CheckStateChanged handlers always run before CheckedChanged handlers, and
					// both run before the repaint is queued.
					this.OnCheckStateChanged( EventArgs.Empty );

					if( value != CheckState.Indeterminate )
					{
						this.OnCheckedChanged( EventArgs.Empty );
					}

					this.Invalidate();
				}
			}
		}

		protected virtual void OnCheckStateChanged( EventArgs e )
		{
			this.RaiseEvent( CheckStateChangedEventKey, e );
		} 

		#endregion 

		#region CheckAlign

		private static readonly object CheckAlignKey = new object();
		[Category( "Appearance" )]
		[DefaultValue( ContentAlignment.MiddleLeft )]
		[Description( "The horizontal and vertical alignment of the checkbox in the WinCheckBox control." )]
		public ContentAlignment CheckAlign
		{
			get
			{
				// With no stored entry, the default MiddleLeft is returned, which matches the
				// DefaultValue attribute.
				if( this.IsPropertyDefined( CheckAlignKey ) )
					return (ContentAlignment)this.Properties[ CheckAlignKey ];

				return ContentAlignment.MiddleLeft;
			}
			set
			{
				// When the stored value already equals the new one, the setter returns without
				// storing anything or repainting.
				if( value.Equals( this.GetPropertyValue( CheckAlignKey ) ) )
					return;
				
				// Setting the default while an entry exists removes the entry, and the getter then
				// returns MiddleLeft from its fallback.
				if( value == ContentAlignment.MiddleLeft && this.IsPropertyDefined( CheckAlignKey ) )
				{
					this.RemovePropertyValue( CheckAlignKey );
				}
				else
				{
					this.Properties[ CheckAlignKey ] = value;
				}

				this.Invalidate();
			}
		} 

		#endregion

		#region TextAlign

		private static readonly object TextAlignKey = new object();
		[Category( "Appearance" )]
		[DefaultValue( ContentAlignment.MiddleLeft )]
		[Description( "The horizontal and vertical alignment of the checkbox in the WinCheckBox control." )]
		public ContentAlignment TextAlign
		{
			get
			{
				if( this.IsPropertyDefined( TextAlignKey ) )
					return (ContentAlignment)this.Properties[ TextAlignKey ];

				return ContentAlignment.MiddleLeft;
			}
			set
			{
				if( value.Equals( this.GetPropertyValue( TextAlignKey ) ) )
					return;

				if( value == ContentAlignment.MiddleLeft && this.IsPropertyDefined( TextAlignKey ) )
				{
					this.RemovePropertyValue( TextAlignKey );
				}
				else
				{
					this.Properties[ TextAlignKey ] = value;
				}

				this.Invalidate();
			}
		} 
		#endregion

		#region CheckedChanged Event

		private static readonly object CheckedChangedEventKey = new object();
		[Category( "Property Changed" )]
		[Description( "Raised when the value of the Checked property is changed." )]
		public event EventHandler CheckedChanged
		{
			add
			{
				this.Events.AddHandler( CheckedChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( CheckedChangedEventKey, value );
			}
		}

		#endregion 

		#region Checked

		private bool m_checked;
		[Category( "Appearance" )]
		[Description( "Indicates if the checkbox is in the checked state." )]
		public bool Checked
		{
			get
			{
				return m_checked;
			}
			set
			{
				// m_checked is written first, and then CheckState's setter recomputes it and
				// raises the events. For example, false to true sets CheckState to Checked and
				// raises CheckStateChanged and then CheckedChanged. From Indeterminate, where
				// m_checked is already true, Checked = true does nothing and the state stays
				// Indeterminate.
				if( value != m_checked )
				{
					m_checked = value;

					if( value )
					{
						this.CheckState = CheckState.Checked;
					}
					else
					{
						this.CheckState = CheckState.Unchecked;
					}

					this.Invalidate();
				}
			}
		}

		protected virtual void OnCheckedChanged( EventArgs e )
		{
			this.RaiseEvent( CheckedChangedEventKey, e );
		} 

		#endregion 

		#region FlatStyle

		private static readonly object FlatStyleKey = new object();
		[Category( "Appearance" )]
		[DefaultValue( FlatStyle.Standard )]
		[Description( "The flat style appearance of the checkbox." )]
		public FlatStyle FlatStyle
		{
			get
			{
				if( this.IsPropertyDefined( FlatStyleKey ) )
					return (FlatStyle)this.Properties[ FlatStyleKey ];

				return FlatStyle.Standard;
			}
			set
			{
				// System is rejected before anything is stored, because drawing always goes
				// through the theme.
				if( value == FlatStyle.System )
				{
					throw new NotSupportedException( "FlatStyle.System is not supported by " + GetType().ToString() );
				}

				if( value.Equals( this.Properties[ FlatStyleKey ] ) )
					return;
				
				if( value == FlatStyle.Standard && this.IsPropertyDefined( FlatStyleKey ) )
				{
					this.RemovePropertyValue( FlatStyleKey );
				}
				else
				{
					this.Properties[ FlatStyleKey ] = value;
				}

				this.Invalidate();
			}
		} 

		#endregion 

		#region ThreeState

		private static readonly object ThreeStateKey = new object();
		[Category( "Behavior" )]
		[DefaultValue( false )]
		[Description( "Indicates if the checkbox will allow three check states rather than two." )]
		public bool ThreeState
		{
			get
			{
				// Reads as false unless an entry exists and holds true.
				return ( this.IsPropertyDefined( ThreeStateKey ) && (bool)this.Properties[ ThreeStateKey ] );
			}
			set
			{
				if( value.Equals( this.Properties[ ThreeStateKey ] ) )
					return;
				
				if( value == false && this.IsPropertyDefined( CheckAlignKey ) )
				{
					this.RemovePropertyValue( ThreeStateKey );
				}
				else
				{
					this.Properties[ ThreeStateKey ] = value;
				}
			}
		}

		#endregion 

		#region Clone

		/// <summary>
		/// Builds the copy through the protected template constructor.
		/// </summary>
		public virtual object Clone()
		{
			return new WinCheckBox( this );
		} 
		#endregion

		protected override Size DefaultSize
		{
			get
			{
				// This is the size a new instance gets when no size is set.
				return new Size( 104, 24 );
			}
		}

		protected override void OnEnter( EventArgs e )
		{
			m_spaceBarPressed = false;
			base.OnEnter( e );
		}

		protected override void OnLeave( EventArgs e )
		{
			m_spaceBarPressed = false;
			base.OnLeave( e );
		}

		protected override bool IsInputKey( Keys keyData )
		{
			// Space is reported as an input key so that OnKeyDown and OnKeyUp receive it instead
			// of the framework treating it as a dialog key.
			if( keyData == Keys.Space )
				return true;

			return base.IsInputKey( keyData );
		}

		internal bool CanProcessMnemonic()
		{
			if( ! this.Enabled || ! this.Visible )
				return false;

			return true;
		}

		protected override bool ProcessMnemonic( char inputChar )
		{
			// When the typed character matches the access key marked by an ampersand in Text, the
			// state toggles through UpdateCheck directly, without going through OnClick, so no
			// Click event is raised.
			if( UseMnemonic && this.CanProcessMnemonic()
				&& IsMnemonic( inputChar, this.Text ) )
			{
				this.UpdateCheck();
				return true;
			}
			else
				return base.ProcessMnemonic( inputChar );
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			// The base runs first, so KeyDown subscribers can set Handled and suppress the
			// space-bar press.
			base.OnKeyDown( e );

			if( e.Handled )
				return;

			if( e.KeyCode == Keys.Space )
			{
				e.Handled = true;
				m_spaceBarPressed = true;

				this.Invalidate();
			}
		}

		protected override void OnKeyUp( KeyEventArgs e )
		{
			base.OnKeyUp( e );

			if( e.Handled )
				return;

			if( e.KeyCode == Keys.Space )
			{
				// OnClick runs while the space flag is still set, so the toggle happens when the
				// key is released; the flag is cleared afterwards.
				e.Handled = true;
				this.OnClick( EventArgs.Empty );
				m_spaceBarPressed = false;
			}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			// Only a press that includes the left button arms the click; a right-button click
			// leaves the flag false, so OnClick neither toggles nor raises Click.
			m_checkedBoxPressed = ( ( e.Button & MouseButtons.Left ) == MouseButtons.Left );

			if( m_checkedBoxPressed )
			{
				// Clicking gives the control focus when it can take it, so the focus rectangle
				// follows the click.
				if( this.CanSelect )
					this.Select();
			}

			this.Invalidate();
			base.OnMouseDown( e );
		}

		protected override void OnMouseEnter( EventArgs e )
		{
			m_mouseOver = true;
			m_checkedBoxPressed = false;

			this.Invalidate();
			base.OnMouseEnter( e );
		}

		protected override void OnMouseLeave( EventArgs e )
		{
			m_mouseOver = false;
			m_checkedBoxPressed = false;

			this.Invalidate();
			base.OnMouseLeave( e );
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			// Each move is tested against the client rectangle, so the hover look turns off when a
			// move reports a point outside it, as happens while a held button keeps the mouse
			// captured.
			bool contains = this.ClientRectangle.Contains( e.X, e.Y );

			if( contains != m_mouseOver )
			{
				m_mouseOver = contains;
				this.Invalidate();
			}

			base.OnMouseMove( e );
		}

		/// <summary>
		/// With three states the cycle is Checked to Indeterminate to Unchecked to Checked. With
		/// two states, an Indeterminate value set in code goes to Unchecked on the next toggle.
		/// </summary>
		private void UpdateCheck()
		{
			if( this.ThreeState )
			{
				switch( this.CheckState )
				{
					case CheckState.Checked:
					{
						this.CheckState = CheckState.Indeterminate;
						break;
					}
					case CheckState.Indeterminate:
					{
						this.CheckState = CheckState.Unchecked;
						break;
					}
					case CheckState.Unchecked:
					{
						this.CheckState = CheckState.Checked;
						break;
					}
				}
			}
			else
			{
				switch( this.CheckState )
				{
					case CheckState.Checked:
					case CheckState.Indeterminate:
					{
						this.CheckState = CheckState.Unchecked;
						break;
					}
					case CheckState.Unchecked:
					{
						this.CheckState = CheckState.Checked;
						break;
					}
				}
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			m_checkedBoxPressed = false;
			this.Invalidate();

			base.OnMouseUp( e );
		}

		protected override void OnClick( EventArgs e )
		{
			// Click handlers run only when the click actually toggled the state; a click with
			// neither flag set is dropped entirely.
			if( m_spaceBarPressed || m_checkedBoxPressed)
			{
				this.UpdateCheck();
				base.OnClick( e );
			}
		}

		protected override void OnDoubleClick( EventArgs e )
		{
			if( m_spaceBarPressed || m_checkedBoxPressed )
			{
				this.UpdateCheck();
				base.OnDoubleClick( e );
			}
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			Rectangle clientRectangle = this.ClientRectangle;
			// The hover input is space-pressed OR pointer-over, and the button-down input is
			// space-pressed OR mouse-pressed, so holding space draws the pressed look even when
			// the pointer is elsewhere.
			WinCheckBox.PaintCheckBox( e.Graphics, this.Theme,
				this.BackColor, this.ForeColor,
				this.Font,
				clientRectangle,
				m_useMnemonics, this.Focused,
				this.Text, this.TextAlign,
				this.Enabled,
				this.CheckState, this.CheckAlign, this.FlatStyle,
				( this.RightToLeft == RightToLeft.Yes ),
				( System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime ),
				( ( m_spaceBarPressed | m_mouseOver ) ), ( m_spaceBarPressed | m_checkedBoxPressed ) );

			base.OnPaint( e );
		}

		internal static void PaintCheckBox( System.Drawing.Graphics graphics, Theme theme,
			Color backColor, Color foreColor,
			Font font,
			Rectangle clientRectangle,
			bool useMnemonics, bool focused,
			string text, ContentAlignment textAlign,
			bool enabled,
			CheckState checkState, ContentAlignment checkAlign, FlatStyle flatStyle,
			bool rightToLeft, bool designMode,
			bool mouseOver, bool mouseButtonDown )
		{
			Rectangle checkBoxRectangle = Rectangle.Empty;
			Rectangle textRectangle = Rectangle.Empty;

			CheckBoxUIState theState = WinCheckBox.GetUIState( enabled, checkState, flatStyle, designMode, mouseOver, mouseButtonDown );

			// The theme fills both rectangles through ref parameters, based on the alignment, the
			// right-to-left setting and the UI state.
			theme.CalculateCheckBoxRectangles( clientRectangle, theState,
				checkAlign, rightToLeft,
				ref checkBoxRectangle, ref textRectangle );

			// Always use 96 dpi to get a standard idea of the checkbox size.
			theme.PaintCheckBox( graphics, checkBoxRectangle, theState, foreColor, backColor, 1d );

			if( text.Length > 0 )
			{
				if( useMnemonics )
				{
					// This variable refers to the same shared static instance, so setting
					// HotkeyPrefix here changes it for every later paint until it is set again.
					// With Show, "&Save" is drawn as "Save" with the S underlined.
					StringFormat stringFormat = WinCheckBox.GenericDefaultStringFormat;
					stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

					DrawTool.DrawString( graphics, textRectangle, text, font, foreColor, backColor, !theState.IsDisabled, textAlign, stringFormat );
				}
				else
				{
					WinCheckBox.GenericDefaultStringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
					DrawTool.DrawString( graphics, textRectangle, text, font, foreColor, backColor, !theState.IsDisabled, textAlign, WinCheckBox.GenericDefaultStringFormat );
				}
			}

			if( focused )
			{
				// The focus rectangle is the measured size of the text within the text rectangle,
				// not the whole control.
				Rectangle focusRectangle = DrawTool.MeasureString( graphics, textRectangle,
					text, font, textAlign );

				ControlPaint.DrawFocusRectangle( graphics, focusRectangle, foreColor, backColor );
			}
		}

		/// <summary>
		/// A single StringFormat instance is shared by every paint call, and each call sets its
		/// HotkeyPrefix before drawing.
		/// </summary>
		private static readonly StringFormat GenericDefaultStringFormat = (StringFormat)StringFormat.GenericDefault.Clone();
		/// <summary>
		/// A disabled control is never hot or down. For an enabled one, design mode or no hover
		/// gives the plain state, a pressed button gives Down, and otherwise Hot. For example,
		/// enabled, Indeterminate, hovered, not pressed and Flat gives Mixed | Hot | Flat; enabled,
		/// Unchecked and not hovered gives 0.
		/// </summary>
		private static CheckBoxUIState GetUIState( bool enabled, CheckState checkState,
			FlatStyle flatStyle, 
			bool designMode, bool mouseOver, bool mouseButtonDown )
		{
			int stateFlags = 0;

			if( enabled == false )
			{
				switch( checkState )
				{
					case CheckState.Checked:
					{
						stateFlags |= CheckBoxUIState.Checked | CheckBoxUIState.Disabled;
						break;
					}
					case CheckState.Indeterminate:
					{
						stateFlags |= CheckBoxUIState.Mixed | CheckBoxUIState.Disabled;
						break;
					}
					case CheckState.Unchecked:
					default:
					{
						stateFlags |= CheckBoxUIState.Disabled;
						break;
					}
				}
			}
			else
			{
				if( mouseOver == false || designMode )
				{
					switch( checkState )
					{
						case CheckState.Unchecked:
						{
							break;
						}
						case CheckState.Checked:
						{
							stateFlags |= CheckBoxUIState.Checked;
							break;
						}
						case CheckState.Indeterminate:
						{
							stateFlags |= CheckBoxUIState.Mixed;
							break;
						}
					}
				}
				else if( mouseButtonDown )
				{
					switch( checkState )
					{
						case CheckState.Checked:
						{
							stateFlags |= CheckBoxUIState.Checked | CheckBoxUIState.Down;
							break;
						}
						case CheckState.Indeterminate:
						{
							stateFlags |= CheckBoxUIState.Mixed | CheckBoxUIState.Down;
							break;
						}
						case CheckState.Unchecked:
						default:
						{
							stateFlags |= CheckBoxUIState.Down;
							break;
						}
					}
				}
				else
				{
					switch( checkState )
					{
						case CheckState.Checked:
						{
							stateFlags |= CheckBoxUIState.Checked | CheckBoxUIState.Hot;
							break;
						}
						case CheckState.Indeterminate:
						{
							stateFlags |= CheckBoxUIState.Mixed | CheckBoxUIState.Hot;
							break;
						}
						case CheckState.Unchecked:
						default:
						{
							stateFlags |= CheckBoxUIState.Hot;
							break;
						}
					}
				}
			}

			// The flat-style flag is added in every branch, including the disabled one; Standard
			// adds nothing.
			switch( flatStyle )
			{
				case FlatStyle.Flat:
				{
					stateFlags |= CheckBoxUIState.Flat;
					break;
				}
				case FlatStyle.Popup:
				{
					stateFlags |= CheckBoxUIState.Popup;
					break;
				}
				case FlatStyle.Standard:
				{
					break;
				}
			}

			return new CheckBoxUIState( stateFlags );
		}

		protected override void OnGotFocus( EventArgs e )
		{
			// A repaint is needed so the focus rectangle appears or disappears.
			this.Invalidate();
			base.OnGotFocus( e );
		}

		protected override void OnLostFocus( EventArgs e )
		{
			this.Invalidate();
			base.OnLostFocus( e );
		}

		protected override void OnTextChanged( EventArgs e )
		{
			// The text is drawn by this control, so a new Text needs a repaint.
			this.Invalidate();
			base.OnTextChanged( e );
		}
	}
}
