/*
 * A themed Windows Forms check box that holds a two- or three-state check value and toggles it
 * from left mouse clicks, the space bar and access keys. Input handlers only record short-lived
 * flags (hover, mouse pressed, space held) and invalidate. OnClick and OnDoubleClick advance the
 * state through UpdateCheck only when one of the press flags is set. The CheckState setter keeps
 * m_checked in step and raises both change events. Painting passes all state to the static
 * PaintCheckBox, which turns it into a CheckBoxUIState and lets the theme lay out and draw the
 * box, text and focus rectangle.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Xceed.Utils.Drawing;
using Xceed.UI;

namespace Xceed.Editors
{
  [ToolboxBitmap( typeof( WinCheckBox ) ),
  ToolboxItem( true ),
  Designer( "Xceed.Editors.Design.BaseDesigner,Xceed.Editors.Design" )]
  public class WinCheckBox : ThemedControl, ICloneable
  {
    #region Constants
    /// <summary>
    /// Static identity objects used as keys into the inherited Events list and Properties bag; only
    /// reference identity matters, so each key must stay a distinct instance.
    /// </summary>
    private static readonly object CheckStateChangedEventKey = new object();
    private static readonly object CheckAlignKey = new object();
    private static readonly object TextAlignKey = new object();

    private static readonly object CheckedChangedEventKey = new object();
    private static readonly object FlatStyleKey = new object();

    private static readonly object ThreeStateKey = new object();

    /// <summary>
    /// Private copy of the generic default format, made once and shared by every paint; code that
    /// needs a changed format clones it again so this copy is never altered.
    /// </summary>
    static readonly StringFormat GenericDefaultStringFormat = ( StringFormat ) StringFormat.GenericDefault.Clone();
    #endregion


    #region Private Fields
    /// <summary>
    /// When true, VerifyLicense returns without checking; it is set by the Type constructor, at
    /// design time, or copied from a template.
    /// </summary>
    private bool m_fullyUnlock;

    private bool m_mouseOver;
    /// <summary>
    /// Set while the space bar is held on the focused control; it lets OnClick proceed and makes
    /// painting show the hot, pressed look.
    /// </summary>
    private bool m_spaceBarPressed;
    /// <summary>
    /// Set while the left button is pressed on the control; OnClick and OnDoubleClick ignore the
    /// call unless this or the space flag is set.
    /// </summary>
    private bool m_checkedBoxPressed;

    /// <summary>
    /// True for both the Checked and Indeterminate states; the CheckState setter recomputes it on
    /// every change.
    /// </summary>
    private bool m_checked = false;
    private CheckState m_checkState = CheckState.Unchecked;
    private bool m_useMnemonics = true;
    #endregion

    #region Constructors

    /// <summary>
    /// Sets the unlock flag so no license check runs; the strong-name demands limit direct callers
    /// and subclasses to assemblies signed with the matching key. callerType is not read.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never ),
    StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ),
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public WinCheckBox( Type callerType )
    {
      m_fullyUnlock = true;

      this.Initialize();
    }

    /// <summary>
    /// At design time the control is unlocked outright; at run time the unlock flag is still false
    /// here, so VerifyLicense reaches the licenser.
    /// </summary>
    public WinCheckBox()
    {
      if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
      {
        m_fullyUnlock = true;
      }
      else
      {
        this.VerifyLicense();
      }

      this.Initialize();
    }

    public WinCheckBox( string text )
      : this()
    {
      this.Text = text;
    }

    public WinCheckBox( string text, CheckState checkState )
      : this()
    {
      this.Text = text;

      this.CheckState = checkState;
    }

    /// <summary>
    /// Used by Clone; copies the check fields, mnemonic setting and unlock flag directly without
    /// raising events, while the hover and press flags start cleared.
    /// </summary>
    protected WinCheckBox( WinCheckBox template )
      : base( template )
    {
      m_fullyUnlock = template.m_fullyUnlock;

      m_checked = template.m_checked;
      m_checkState = template.m_checkState;
      m_useMnemonics = template.m_useMnemonics;

      this.Initialize();
    }

    /// <summary>
    /// Double buffering avoids flicker, and ResizeRedraw repaints the whole control on resize so
    /// the aligned box and text are redrawn in place.
    /// </summary>
    private void Initialize()
    {
      this.SetStyle( ControlStyles.DoubleBuffer, true );
      this.SetStyle( ControlStyles.ResizeRedraw, true );
      this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );
    }
    #endregion

    #region UseMnemonic Property

    [Category( "Behavior" ),
    Description( "Indicates if the checkbox interprets an ampersand character (&) in its Text property to be an access key prefix character." ),
    DefaultValue( true )]
    public bool UseMnemonic
    {
      get
      {
        return m_useMnemonics;
      }
      set
      {
        m_useMnemonics = value;

        // PaintCheckBox reads this flag to decide whether ampersands are drawn as access-key
        // underlines, so a repaint is needed.
        this.Invalidate();
      }
    }
    #endregion

    #region CheckState Property

    [Category( "Property Changed" ),
    Description( "Raised when the value of the CheckState property is changed." )]
    public event EventHandler CheckStateChanged
    {
      add
      {
        // Handlers live in the inherited Events list under the static key, so the event takes no
        // storage until subscribed.
        base.Events.AddHandler( CheckStateChangedEventKey, value );
      }
      remove
      {
        base.Events.RemoveHandler( CheckStateChangedEventKey, value );
      }
    }

    [Category( "Appearance" ),
    Description( "The state of the checkbox" )]
    public CheckState CheckState
    {
      get
      {
        return m_checkState;
      }
      set
      {
        // Assigning the current state returns at once and raises no events.
        if( value != m_checkState )
        {
          m_checkState = value;

          if( ( value == CheckState.Checked )
            || ( value == CheckState.Indeterminate ) )
          {
            m_checked = true;
          }
          else
          {
            m_checked = false;
          }

          // Both fields are already updated here, so handlers reading Checked or CheckState see
          // the new values.
          this.OnCheckStateChanged( EventArgs.Empty );

          // CheckedChanged is skipped when entering Indeterminate. Example: Checked to
          // Indeterminate raises only CheckStateChanged; Indeterminate to Unchecked raises both;
          // Unchecked to Indeterminate raises only CheckStateChanged although Checked goes from
          // false to true.
          if( value != CheckState.Indeterminate )
          {
            this.OnCheckedChanged( EventArgs.Empty );
          }

          this.Invalidate();
        }
      }
    }

    protected virtual void OnCheckStateChanged( System.EventArgs e )
    {
      this.RaiseEvent( CheckStateChangedEventKey, e );
    }
    #endregion

    #region CheckAlign Property

    /// <summary>
    /// Gets or sets horizontal and vertical alignment of the checkbox in the control.
    /// </summary>
    /// <value>
    /// One of the ContentAlignment values. The default is MiddleLeft. The value specifies the horizontal and vertical alignment of the 
    /// checkbox in the window control.
    /// </value>
    [Category( "Appearance" ),
    DefaultValue( ContentAlignment.MiddleLeft ),
    Description( "The horizontal and vertical alignment of the checkbox in the WinCheckBox control." )]
    public ContentAlignment CheckAlign
    {
      get
      {
        // Only non-default alignments are kept in the property bag; an absent entry reads as
        // MiddleLeft.
        if( this.IsPropertyDefined( CheckAlignKey ) )
        {
          return ( ContentAlignment ) this.Properties[ CheckAlignKey ];
        }

        return ContentAlignment.MiddleLeft;
      }

      set
      {
        if( value.Equals( this.GetPropertyValue( CheckAlignKey ) ) )
        {
          return;
        }

        // Setting MiddleLeft over a stored value removes the entry, so the getter falls back to
        // its default.
        if( ( value == ContentAlignment.MiddleLeft )
          && ( this.IsPropertyDefined( CheckAlignKey ) ) )
        {
          this.RemovePropertyValue( CheckAlignKey );
        }
        else
        {
          this.Properties[ CheckAlignKey ] = value;
        }

        // The theme computes box and text positions at paint time, so a repaint applies the
        // change.
        this.Invalidate();
      }
    }
    #endregion

    #region TextAlign Property

    /// <summary>
    /// Gets or sets horizontal and vertical alignment of the text in the control.
    /// </summary>
    /// <value>
    /// One of the ContentAlignment values. The default is MiddleLeft. 
    /// The value specifies the horizontal and vertical alignment of the text in the window control.
    /// </value>
    [Category( "Appearance" ),
    DefaultValue( ContentAlignment.MiddleLeft ),
    Description( "The horizontal and vertical alignment of the checkbox in the WinCheckBox control." )]
    public ContentAlignment TextAlign
    {
      get
      {
        if( this.IsPropertyDefined( TextAlignKey ) )
        {
          return ( ContentAlignment ) this.Properties[ TextAlignKey ];
        }

        return ContentAlignment.MiddleLeft;
      }

      set
      {
        if( value.Equals( this.GetPropertyValue( TextAlignKey ) ) )
        {
          return;
        }

        // Same storage rule as CheckAlign: MiddleLeft is represented by an absent entry.
        if( ( value == ContentAlignment.MiddleLeft )
          && ( this.IsPropertyDefined( TextAlignKey ) ) )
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

    #region Checked Property

    [Category( "Property Changed" ),
    Description( "Raised when the value of the Checked property is changed." )]
    public event EventHandler CheckedChanged
    {
      add
      {
        base.Events.AddHandler( CheckedChangedEventKey, value );
      }
      remove
      {
        base.Events.RemoveHandler( CheckedChangedEventKey, value );
      }
    }

    [Category( "Appearance" ),
    Description( "Indicates if the checkbox is in the checked state." )]
    public bool Checked
    {
      get
      {
        return m_checked;
      }
      set
      {
        if( value != m_checked )
        {
          // The field is written first, then the CheckState assignment sets the matching state and
          // raises the events. Example: Checked = false from Checked sets CheckState to Unchecked,
          // raising CheckStateChanged then CheckedChanged.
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

    #region FlatStyle Property

    /// <summary>
    /// Gets or sets flat style appearance of the checkbox.
    /// </summary>
    /// <value>
    /// One of the FlatStyle values. The default is Standard. The value specifies the 
    /// appearance of the checkbox.
    /// </value>
    [Category( "Appearance" ),
    DefaultValue( FlatStyle.Standard ),
    Description( "The flat style appearance of the checkbox." )]
    public FlatStyle FlatStyle
    {
      get
      {
        if( this.IsPropertyDefined( FlatStyleKey ) )
        {
          return ( FlatStyle ) this.Properties[ FlatStyleKey ];
        }

        return FlatStyle.Standard;
      }
      set
      {
        // FlatStyle.System throws before anything is stored, so GetUIState only ever sees
        // Standard, Flat or Popup through this property.
        if( value == FlatStyle.System )
        {
          throw new System.NotSupportedException( "FlatStyle.System is not supported by " + this.GetType().ToString() );
        }

        if( value.Equals( this.Properties[ FlatStyleKey ] ) )
        {
          return;
        }

        // Standard is the default, so assigning it over a stored value removes the entry.
        if( ( value == FlatStyle.Standard )
          && ( this.IsPropertyDefined( FlatStyleKey ) ) )
        {
          this.RemovePropertyValue( FlatStyleKey );
        }
        else
        {
          this.Properties[ FlatStyleKey ] = value;
        }

        // GetUIState adds the Flat or Popup bit from this value, so the box must be redrawn.
        this.Invalidate();
      }
    }
    #endregion

    #region ThreeState Property

    [Category( "Behavior" ),
    Description( "Indicates if the checkbox will allow three check states rather than two." ),
    DefaultValue( false )]
    public bool ThreeState
    {
      get
      {
        // An absent entry reads as false, so a new control is two-state.
        return ( ( this.IsPropertyDefined( ThreeStateKey ) )
          && ( ( bool ) this.Properties[ ThreeStateKey ] ) );
      }
      set
      {
        if( value.Equals( this.Properties[ ThreeStateKey ] ) )
        {
          return;
        }

        if( ( value == false )
          && ( this.IsPropertyDefined( CheckAlignKey ) ) )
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

    #region ICloneable Members

    public virtual object Clone()
    {
      return new WinCheckBox( this );
    }
    #endregion

    #region ThemedControl Members
    protected override Size DefaultSize
    {
      get
      {
        // 104 by 24 pixels when no size has been set.
        return new Size( 104, 24 );
      }
    }
    #endregion

    #region Control Members

    protected override void OnEnter( EventArgs e )
    {
      // Clearing the space flag on focus entry and exit stops a key released elsewhere from
      // leaving the control drawn pressed or letting a later OnClick toggle.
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
      // Reporting Space as an input key makes it reach OnKeyDown and OnKeyUp.
      if( keyData == Keys.Space )
      {
        return true;
      }

      return base.IsInputKey( keyData );
    }

    protected override bool ProcessMnemonic( char inputChar )
    {
      // A matching access key toggles through UpdateCheck directly, bypassing OnClick's press
      // check, so no Click event is raised.
      if( this.UseMnemonic && this.CanProcessMnemonic() && Control.IsMnemonic( inputChar, this.Text ) )
      {
        this.UpdateCheck();

        return true;
      }

      return base.ProcessMnemonic( inputChar );
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );

      // If a KeyDown handler already handled the key, the space press is not recorded.
      if( e.Handled )
      {
        return;
      }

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
      {
        return;
      }

      if( e.KeyCode == Keys.Space )
      {
        e.Handled = true;

        // OnClick runs while the space flag is still set, so its guard lets the toggle through;
        // clearing the flag first would make the key do nothing.
        this.OnClick( EventArgs.Empty );
        m_spaceBarPressed = false;
      }
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      // Only the left button counts as a press; right or middle clicks leave the flag false, so
      // OnClick will not toggle.
      m_checkedBoxPressed = ( ( e.Button & MouseButtons.Left ) == MouseButtons.Left );
      // A left press moves focus to the control when it can be selected, so the focus rectangle
      // follows the click.
      if( m_checkedBoxPressed && this.CanSelect )
      {
        this.Select();
      }

      this.Invalidate();

      base.OnMouseDown( e );
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      m_mouseOver = true;
      // Entering or leaving resets the press flag so a press begun elsewhere does not count here.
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
      // Hover is recomputed from the pointer position, which keeps the hot look correct when the
      // pointer moves outside while the control still receives mouse messages, such as with the
      // button held.
      bool mouseOver = this.ClientRectangle.Contains( e.X, e.Y );
      if( mouseOver != m_mouseOver )
      {
        m_mouseOver = mouseOver;

        this.Invalidate();
      }

      base.OnMouseMove( e );
    }

    private void UpdateCheck()
    {
      // Three-state cycle: Unchecked to Checked to Indeterminate to Unchecked.
      if( this.ThreeState )
      {
        switch( this.CheckState )
        {
          case CheckState.Checked:
            this.CheckState = CheckState.Indeterminate;
            break;

          case CheckState.Indeterminate:
            this.CheckState = CheckState.Unchecked;
            break;

          case CheckState.Unchecked:
            this.CheckState = CheckState.Checked;
            break;

          default:
            break;
        }
      }
      else
      {
        // Two-state mode only alternates; an Indeterminate value set in code becomes Unchecked on
        // the next toggle.
        switch( this.CheckState )
        {
          case CheckState.Unchecked:
            this.CheckState = CheckState.Checked;
            break;

          case CheckState.Indeterminate:
          case CheckState.Checked:
            this.CheckState = CheckState.Unchecked;
            break;

          default:
            break;
        }
      }
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      // Releasing the button clears the press flag and repaints to drop the pressed look.
      m_checkedBoxPressed = false;

      this.Invalidate();

      base.OnMouseUp( e );
    }

    protected override void OnClick( EventArgs e )
    {
      // A click with neither a mouse press nor a held space bar, such as a direct OnClick call,
      // does nothing and raises no Click event.
      if( !m_spaceBarPressed && !m_checkedBoxPressed )
      {
        return;
      }

      // The state changes before base.OnClick, so Click handlers see the new value.
      this.UpdateCheck();

      base.OnClick( e );
    }

    protected override void OnDoubleClick( EventArgs e )
    {
      // A double click passes the same guard and toggles once more, so a fast pair of clicks
      // changes the state twice, like two single clicks.
      if( !m_spaceBarPressed && !m_checkedBoxPressed )
      {
        return;
      }

      this.UpdateCheck();

      base.OnDoubleClick( e );
    }
    #endregion

    #region ThemedControl Members

    protected override void OnPaint( PaintEventArgs e )
    {
      Rectangle clientRect = this.ClientRectangle;

      // A held space bar counts as both hover and press, so keyboard presses show the same look as
      // the mouse; in the designer GetUIState ignores hover.
      PaintCheckBox( e.Graphics, this.Theme, this.BackColor, this.ForeColor, this.Font, clientRect,
        m_useMnemonics, this.Focused, this.Text, this.TextAlign, this.Enabled, this.CheckState, this.CheckAlign, this.FlatStyle,
        ( this.RightToLeft == RightToLeft.Yes ), LicenseManager.UsageMode == LicenseUsageMode.Designtime, ( this.m_spaceBarPressed | this.m_mouseOver ), ( m_spaceBarPressed | m_checkedBoxPressed ) );

      base.OnPaint( e );
    }

    #region OnGot/LostFocus

    protected override void OnGotFocus( EventArgs e )
    {
      // PaintCheckBox draws the focus rectangle only when focused, so focus changes need a
      // repaint.
      this.Invalidate();

      base.OnGotFocus( e );
    }

    protected override void OnLostFocus( EventArgs e )
    {
      this.Invalidate();

      base.OnLostFocus( e );
    }
    #endregion

    #region OnTextChanged

    protected override void OnTextChanged( EventArgs e )
    {
      // Text drives both the drawn string and the measured focus rectangle.
      this.Invalidate();

      base.OnTextChanged( e );
    }


    #endregion

    /// <summary>
    /// Takes every input as a parameter and reads no instance state. GetUIState turns the flags
    /// into a theme state, the theme splits the client area into box and text rectangles and draws
    /// the box, then the text and focus rectangle go into the text rectangle.
    /// </summary>
    internal static void PaintCheckBox( Graphics graphics, Theme theme, Color backColor, Color foreColor, Font font, Rectangle clientRectangle,
      bool useMnemonics, bool focused, string text, ContentAlignment textAlign, bool enabled, CheckState checkState, ContentAlignment checkAlign, FlatStyle flatStyle,
      bool rightToLeft, bool designMode, bool mouseOver, bool mouseButtonDown )
    {
      // Both rectangles are filled by the theme through ref parameters.
      Rectangle checkBoxRectangle = Rectangle.Empty;
      Rectangle textRectangle = Rectangle.Empty;

      CheckBoxUIState state = WinCheckBox.GetUIState( enabled, checkState, flatStyle, designMode, mouseOver, mouseButtonDown );

      theme.CalculateCheckBoxRectangles( clientRectangle, state, checkAlign, rightToLeft, ref checkBoxRectangle, ref textRectangle );

      theme.PaintCheckBox( graphics, checkBoxRectangle, state, foreColor, backColor, 1d );

      // Empty text skips drawing the string, but the focus rectangle below is still measured from
      // it.
      if( text.Length > 0 )
      {
        if( useMnemonics )
        {
          // A fresh clone is changed so the shared static format keeps its settings.
          StringFormat format = ( StringFormat ) GenericDefaultStringFormat.Clone();
          format.HotkeyPrefix = HotkeyPrefix.Show;

          // The enabled argument to DrawTool is the inverse of the disabled bit in the computed
          // state.
          DrawTool.DrawString( graphics, textRectangle, text, font, foreColor, backColor, !state.IsDisabled, textAlign, format );
        }
        else
        {
          DrawTool.DrawString( graphics, textRectangle, text, font, foreColor, backColor, !state.IsDisabled, textAlign, GenericDefaultStringFormat );
        }
      }

      if( focused )
      {
        // The focus rectangle wraps the measured, aligned text rather than the whole control.
        Rectangle focusRectangle = DrawTool.MeasureString( graphics, textRectangle, text, font, textAlign );

        ControlPaint.DrawFocusRectangle( graphics, focusRectangle, foreColor, backColor );
      }
    }

    internal bool CanProcessMnemonic()
    {
      // Access keys are ignored while the control is disabled or hidden.
      if( !this.Enabled || !this.Visible )
        return false;

      return true;
    }

    /// <summary>
    /// Disabled takes precedence over hover and press; in design mode or without hover only the
    /// Checked or Mixed bit is set; with hover, Down or Hot is added. Example: enabled, Checked,
    /// hovered, button down, Flat gives Checked | Down | Flat; disabled Indeterminate Standard
    /// gives Mixed | Disabled.
    /// </summary>
    private static CheckBoxUIState GetUIState( bool enabled, CheckState checkState, FlatStyle flatStyle, bool designMode, bool mouseOver, bool mouseButtonDown )
    {
      int flags = 0;

      if( enabled )
      {
        if( designMode || !mouseOver )
        {
          switch( checkState )
          {
            case CheckState.Unchecked:
              break;

            case CheckState.Checked:
              flags |= CheckBoxUIState.Checked;
              break;

            case CheckState.Indeterminate:
              flags |= CheckBoxUIState.Mixed;
              break;
          }
        }
        else
        {
          // Mouse Over
          if( mouseButtonDown )
          {
            switch( checkState )
            {
              case CheckState.Unchecked:
              default:
                flags |= CheckBoxUIState.Down;
                break;

              case CheckState.Checked:
                flags |= ( CheckBoxUIState.Checked | CheckBoxUIState.Down );
                break;

              case CheckState.Indeterminate:
                flags |= ( CheckBoxUIState.Mixed | CheckBoxUIState.Down );
                break;
            }
          }
          else
          {
            switch( checkState )
            {
              case CheckState.Unchecked:
              default:
                flags |= CheckBoxUIState.Hot;
                break;

              case CheckState.Checked:
                flags |= ( CheckBoxUIState.Checked | CheckBoxUIState.Hot );
                break;

              case CheckState.Indeterminate:
                flags |= ( CheckBoxUIState.Mixed | CheckBoxUIState.Hot );
                break;
            }
          }
        }
      }
      else
      {
        switch( checkState )
        {
          case CheckState.Unchecked:
          default:
            flags |= CheckBoxUIState.Disabled;
            break;

          case CheckState.Checked:
            flags |= ( CheckBoxUIState.Checked | CheckBoxUIState.Disabled );
            break;

          case CheckState.Indeterminate:
            flags |= ( CheckBoxUIState.Mixed | CheckBoxUIState.Disabled );
            break;
        }
      }

      // Standard adds no style bit.
      switch( flatStyle )
      {
        case FlatStyle.Flat:
          flags |= CheckBoxUIState.Flat;
          break;

        case FlatStyle.Popup:
          flags |= CheckBoxUIState.Popup;
          break;

        default:
          break;
      }

      return new CheckBoxUIState( flags );
    }
    #endregion

    #region Licensing Support
    internal void VerifyLicense()
    {
      // Unlocked instances return without calling the licenser.
      if( m_fullyUnlock )
        return;

      Licenser.VerifyLicense();
    }
    #endregion
  }
}
