/*
 * Abstract text-box control that hosts one TextBoxArea child, which does the actual editing, and
 * frames it with its own border. The constructors create or reuse that child, and a custom control
 * collection keeps it from being removed. ForeColor, Text, input-key checks and keyboard messages
 * are forwarded to the child. BorderStyle and the theme name together choose the window border
 * bits in CreateParams, the default border and padding sizes, and whether WndProc paints a themed
 * one-pixel border in the non-client area. TextPadding is kept in the property store and reaches
 * the child as its Padding through UpdateDockedComponentsPosition whenever the padding or the
 * styles change.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Xceed.Editors;
using Xceed.Utils.Win32;
using Xceed.UI;

using Message = System.Windows.Forms.Message;
using Cursor = System.Windows.Forms.Cursor;

namespace Xceed.Editors
{
  [ToolboxItem( false )]
  [DesignerCategory( "Control" )]
  [Description( "Represents an extensible and themable textbox control for Windows Forms." )]
  public abstract class WinTextBoxBase : WinButtonContainerControl, IKeyboardHandling
  {
    #region Native Methods

    [DllImport( "Gdi32.dll", EntryPoint = "CreateRectRgn" )]
    private static extern IntPtr CreateRectRgn( int nLeftRect, int nTopRect, int nRightRect, int nBottomRect );

    [DllImport( "Gdi32.dll", EntryPoint = "CombineRgn" )]
    private static extern int CombineRgn( IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, int fnCombineMode );

    #endregion Native Methods

    /// <summary>
    /// The caller type is ignored. This overload runs the same setup as the parameterless
    /// constructor.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected WinTextBoxBase( System.Type callerType )
    {
      this.DefaultInitialize();
    }

    protected WinTextBoxBase()
    {
      this.DefaultInitialize();
    }

    /// <summary>
    /// The child text area is built first because creating it reads TextPadding, which depends on
    /// BorderStyle and Theme. Layout is suspended throughout and resumed with false, so no layout
    /// pass is forced at the end. The back colour is written through base.BackColor so the override
    /// does not mark it as explicitly set, which leaves ShouldSerializeBackColor false.
    /// </summary>
    private void DefaultInitialize()
    {
      this.SuspendLayout();
      this.InitializeTextBoxArea();

      this.Initialize();

      base.BackColor = this.DefaultBackColor;
      this.Size = new Size( 216, 20 );
      this.TabStop = false;

      this.ResumeLayout( false );
    }

    /// <summary>
    /// Copy constructor. The text area is found by position: its index in the template's Controls
    /// is used to fetch this control's child at the same index. A new area is created only when the
    /// template has none. If the child at that index is not a TextBoxArea, the cast leaves the
    /// field null.
    /// </summary>
    protected WinTextBoxBase( WinTextBoxBase template )
      : base( ( WinButtonContainerControl )template )
    {
      this.Initialize();

      int index = template.Controls.IndexOf( template.m_textBoxArea );

      if( index >= 0 )
      {
        this.m_textBoxArea = base.Controls[ index ] as TextBoxArea;
      }
      else
      {
        this.InitializeTextBoxArea();
      }
    }

    private void Initialize()
    {
      this.SetStyle( ControlStyles.ResizeRedraw, true );
      this.SetStyle( ControlStyles.ContainerControl, true );
    }


    /// <summary>
    /// Factory hook that lets derived editors supply their own text area. It is called from
    /// InitializeTextBoxArea.
    /// </summary>
    protected virtual TextBoxArea CreateTextBoxArea()
    {
      return new TextBoxArea();
    }

    /// <summary>
    /// Padding is pushed into the new area before it is added, so it gets the right inner spacing
    /// from the start. The add goes through WinTextBoxControlCollection, which accepts it because
    /// its parent is not yet this control.
    /// </summary>
    internal virtual void InitializeTextBoxArea()
    {
      this.m_textBoxArea = this.CreateTextBoxArea();
      this.UpdateDockedComponentsPosition();
      this.Controls.Add( this.m_textBoxArea );
    }

    [Category( "Data" )]
    [Description( "The TextBoxArea responsible for the text area of the WinTextBoxBase control." )]
    [ReadOnly( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    public TextBoxArea TextBoxArea
    {
      get
      {
        return this.m_textBoxArea;
      }
    }

    #region AutoScroll Property

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public override bool AutoScroll
    {
      get
      {
        return base.AutoScroll;
      }
      set
      {
        base.AutoScroll = value;
      }
    }

    #endregion

    #region AutoScrollPosition Property

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Point AutoScrollPosition
    {
      get
      {
        return base.AutoScrollPosition;
      }
      set
      {
        base.AutoScrollPosition = value;
      }
    }

    #endregion

    #region SetAutoScrollMargin Method

    [EditorBrowsable( EditorBrowsableState.Never )]
    public void SetAutoScrollMargin( int x, int y )
    {
      base.SetAutoScrollMargin( x, y );
    }

    #endregion

    #region AutoScrollMargin Property

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Size AutoScrollMargin
    {
      get
      {
        return base.AutoScrollMargin;
      }
      set
      {
        base.AutoScrollMargin = value;
      }
    }

    #endregion

    #region AutoScrollMinSize Property

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Size AutoScrollMinSize
    {
      get
      {
        return base.AutoScrollMinSize;
      }
      set
      {
        base.AutoScrollMinSize = value;
      }
    }

    #endregion

    #region DefaultBackColor Property

    /// <summary>
    /// Used both during construction and when BackColor is reset to Color.Empty.
    /// </summary>
    protected virtual Color DefaultBackColor
    {
      get
      {
        return SystemColors.Window;
      }
    }

    #endregion BackColor Property

    #region BackColor Property

    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }
      // Color.Empty means reset: the explicit flag is cleared and the default colour is restored.
      // Any other value marks the colour as explicit. An equal value that is already explicit
      // returns early. An equal value that was not yet explicit causes no change in the base
      // setter, so OnBackColorChanged is raised here by hand. Every path past that check ends with
      // a redraw that includes the frame.
      set
      {
        if( value == Color.Empty )
        {
          // Reset the sh*t.

          this.m_backColorIsSet = false;
          base.BackColor = this.DefaultBackColor;
        }
        else
        {
          bool backColorChanged = !value.Equals( base.BackColor );

          if( !backColorChanged && this.m_backColorIsSet )
          {
            return;
          }

          this.m_backColorIsSet = true;

          base.BackColor = value;

          if( !backColorChanged )
          {
            this.OnBackColorChanged( EventArgs.Empty );
          }
        }

        this.InvalidateWindow();
      }
    }

    public override void ResetBackColor()
    {
      this.BackColor = Color.Empty;
    }

    /// <summary>
    /// The designer writes BackColor only after an explicit, non-empty assignment.
    /// </summary>
    internal bool ShouldSerializeBackColor()
    {
      return this.m_backColorIsSet;
    }

    #endregion BackColor Property

    #region BackgroundImage Property

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override Image BackgroundImage
    {
      get
      {
        return base.BackgroundImage;
      }
      // Any assignment throws, null included. The getter still reports the base value.
      set
      {
        throw new NotSupportedException( "Cannot set the background image on a " + GetType() + "." );
      }
    }

    #endregion BackgroundImage Property

    #region BackgroundImageChanged Event

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event EventHandler BackgroundImageChanged
    {
      add
      {
        base.BackgroundImageChanged += value;
      }
      remove
      {
        base.BackgroundImageChanged -= value;
      }
    }

    #endregion BackgroundImageChanged Event

    #region BackgroundImageChanged Event

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnBackgroundImageChanged( EventArgs e )
    {
      base.OnBackgroundImageChanged( e );
    }

    #endregion BackgroundImageChanged Event

    #region BorderStyle Property

    /// <summary>
    /// Compares against DefaultBorderStyle, so an override of that default changes what counts as
    /// worth serializing.
    /// </summary>
    private bool ShouldSerializeBorderStyle()
    {
      return ( this.BorderStyle != this.DefaultBorderStyle );
    }

    protected virtual EnhancedBorderStyle DefaultBorderStyle
    {
      get
      {
        return EnhancedBorderStyle.UIStyle;
      }
    }

    public void ResetBorderStyle()
    {
      this.BorderStyle = this.DefaultBorderStyle;
    }

    [Category( "Appearance" )]
    [Description( "The border style of the textbox." )]
    public EnhancedBorderStyle BorderStyle
    {
      get
      {
        // When nothing is stored under the key, the value falls back to DefaultBorderStyle.
        // Derived classes can therefore change the default without storing anything.
        if( this.IsPropertyDefined( BorderStyleKey ) )
        {
          return ( EnhancedBorderStyle )this.GetPropertyValue( BorderStyleKey );
        }

        return this.DefaultBorderStyle;
      }
      set
      {
        // Unlike TextPadding, assigning the default still stores it. UpdateStyles re-reads
        // CreateParams so the Win32 border bits follow the new style. It also raises StyleChanged,
        // which re-applies the padding.
        if( this.IsPropertyDefined( BorderStyleKey ) && ( EnhancedBorderStyle )this.GetPropertyValue( BorderStyleKey ) == value )
        {
          return;
        }

        this.Properties[ BorderStyleKey ] = value;

        this.UpdateStyles();

        this.OnBorderStyleChanged( EventArgs.Empty );
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the BorderStyle property is changed." )]
    public event EventHandler BorderStyleChanged
    {
      add
      {
        this.Events.AddHandler( BorderStyleChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( BorderStyleChangedEventKey, value );
      }
    }

    /// <summary>
    /// Lets other code in the assembly raise BorderStyleChanged through the virtual
    /// OnBorderStyleChanged, so overrides still run.
    /// </summary>
    internal void InvokeExternalOnBorderStyleChanged( EventArgs e )
    {
      this.OnBorderStyleChanged( e );
    }

    protected virtual void OnBorderStyleChanged( EventArgs e )
    {
      this.RaiseEvent( BorderStyleChangedEventKey, e );
    }

    #endregion BorderStyle Property

    #region ContextMenu Property

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override ContextMenu ContextMenu
    {
      get
      {
        return base.ContextMenu;
      }
      set
      {
        base.ContextMenu = value;
      }
    }

    #endregion ContextMenu Property

    #region ForeColor Property

    public override Color ForeColor
    {
      get
      {
        // The text area holds the real foreground colour. Before it exists, reads return
        // Color.Empty and writes are dropped.
        if( this.m_textBoxArea == null )
        {
          return Color.Empty;
        }

        return this.m_textBoxArea.ForeColor;
      }
      set
      {
        if( this.m_textBoxArea == null )
          return;

        // The comparison is made against the text area's colour. A change is copied to the base as
        // well, raises ForeColorChanged once, and then repaints this control and its children.
        if( this.m_textBoxArea.ForeColor != value )
        {
          this.m_textBoxArea.ForeColor = value;
          base.ForeColor = value;
          this.OnForeColorChanged( EventArgs.Empty );
          this.Invalidate( true );
        }
      }
    }

    #endregion ForeColor Property

    #region PreferredHeight Property

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public int PreferredHeight
    {
      get
      {
        return this.m_textBoxArea.PreferredHeight;
      }
    }

    #endregion PreferredHeight Property

    #region Size Property

    protected override Size DefaultSize
    {
      get
      {
        return new Size( 216, 20 );
      }
    }

    #endregion Size Property

    #region ResetText Method

    [EditorBrowsable( EditorBrowsableState.Never )]
    public new void ResetText()
    {
      base.ResetText();
    }

    #endregion ResetText Method

    #region Text Property

    [RefreshProperties( RefreshProperties.Repaint )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override string Text
    {
      get
      {
        // The text lives only in the text area. Without one, reads return an empty string and
        // writes are ignored.
        if( this.m_textBoxArea == null )
        {
          return string.Empty;
        }

        return this.m_textBoxArea.Text;
      }
      set
      {
        if( this.m_textBoxArea == null )
          return;

        this.m_textBoxArea.Text = value;
      }
    }

    #endregion Text Property

    #region TextChanged Event

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event EventHandler TextChanged
    {
      add
      {
        base.TextChanged += value;
      }
      remove
      {
        base.TextChanged -= value;
      }
    }

    #endregion TextChanged Event

    #region OnTextChanged Method

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnTextChanged( EventArgs e )
    {
      base.OnTextChanged( e );
    }

    /// <summary>
    /// Calls the inherited handler directly, so any override of OnTextChanged in a derived class is
    /// bypassed while TextChanged still fires.
    /// </summary>
    internal void InternalOnTextChanged( EventArgs e )
    {
      base.OnTextChanged( e );
    }

    #endregion OnTextChanged Method

    #region TabStop Property

    [DefaultValue( false )]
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

    protected bool DefaultTabStop
    {
      get
      {
        return false;
      }
    }

    #endregion TabStop Property

    #region TextPadding Property

    [Category( "Appearance" )]
    [Description( "The Text's padding." )]
    public Margins TextPadding
    {
      get
      {
        // An unset padding falls back to a default derived from the current BorderStyle and Theme,
        // so it follows later changes to either.
        if( this.IsPropertyDefined( TextPaddingPropertyKey ) )
        {
          return ( Margins )this.GetPropertyValue( TextPaddingPropertyKey );
        }

        return this.DefaultTextPadding;
      }
      set
      {
        // Assigning the current default removes the stored value rather than storing it, so the
        // padding goes back to following BorderStyle and Theme. For example, under FixedSingle the
        // default is Margins(1); setting that value clears the key, and ShouldSerializeTextPadding
        // returns false. Any other changed value is stored, pushed to the text area and announced.
        if( value == this.DefaultTextPadding )
        {
          this.ResetTextPadding();
          return;
        }

        if( this.IsPropertyDefined( TextPaddingPropertyKey ) && ( Margins )this.GetPropertyValue( TextPaddingPropertyKey ) == value )
        {
          return;
        }

        this.Properties[ TextPaddingPropertyKey ] = value;
        this.UpdateDockedComponentsPosition();
        this.OnTextPaddingChanged( EventArgs.Empty );
      }
    }

    protected virtual Margins DefaultTextPadding
    {
      get
      {
        return GetDefaultTextPadding( this.BorderStyle, this.Theme );
      }
    }

    public void ResetTextPadding()
    {
      // When no padding is stored, nothing happens and no event is raised.
      if( this.IsPropertyDefined( TextPaddingPropertyKey ) )
      {
        this.RemovePropertyValue( TextPaddingPropertyKey );
        this.UpdateDockedComponentsPosition();
        this.OnTextPaddingChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeTextPadding()
    {
      return this.IsPropertyDefined( TextPaddingPropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the TextPadding property is changed." )]
    public event EventHandler TextPaddingChanged
    {
      add
      {
        base.Events.AddHandler( TextPaddingChangedEventKey, value );
      }
      remove
      {
        base.Events.RemoveHandler( TextPaddingChangedEventKey, value );
      }
    }

    protected virtual void OnTextPaddingChanged( EventArgs e )
    {
      this.RaiseEvent( TextPaddingChangedEventKey, EventArgs.Empty );
    }

    #endregion BackColor Property

    #region InvalidateWindow Method

    private void InvalidateWindow()
    {
      // There is nothing to redraw until a window handle exists. The Frame option makes the
      // non-client border repaint along with the client area.
      if( this.IsHandleCreated )
      {
        User32.RECT rect = new User32.RECT();
        ResizableFloatingWindow.RedrawWindow( this.Handle, ref rect, IntPtr.Zero, ( int )( RedrawOptions.Invalidate | RedrawOptions.Frame ) );
      }
    }

    #endregion InvalidateWindow Method

    #region GetDefaultBorders Method

    [EditorBrowsable( EditorBrowsableState.Never )]
    public static Margins GetDefaultBorders( EnhancedBorderStyle borderStyle, Xceed.UI.Theme theme )
    {
      // Border thickness in pixels for each style. UIStyle depends on the theme: a theme whose
      // name contains "Classic" gets 2, like Fixed3D, and any other theme gets 1, like
      // FixedSingle. A style not listed yields Margins.Empty. The theme is read only for UIStyle.
      switch( borderStyle )
      {
        case EnhancedBorderStyle.Fixed3D:
          return new Margins( 2 );

        case EnhancedBorderStyle.FixedSingle:
          return new Margins( 1 );

        case EnhancedBorderStyle.None:
          return new Margins( 0 );

        case EnhancedBorderStyle.UIStyle:
          if( theme.Name.IndexOf( "Classic" ) < 0 )
          {
            return new Margins( 1 );
          }
          else
          {
            return new Margins( 2 );
          }
      }

      return Margins.Empty;
    }

    #endregion GetDefaultBorders Method

    #region GetDefaultTextPadding Method

    [EditorBrowsable( EditorBrowsableState.Never )]
    public static Margins GetDefaultTextPadding( EnhancedBorderStyle borderStyle, Xceed.UI.Theme theme )
    {
      // The inner gap matching GetDefaultBorders. Under UIStyle, a non-Classic theme pads 2 inside
      // a 1-pixel border and a Classic theme pads 1 inside a 2-pixel border, so both total 3
      // pixels per side. Fixed3D and FixedSingle each pad 1.
      switch( borderStyle )
      {
        case EnhancedBorderStyle.Fixed3D:
          return new Margins( 1 );

        case EnhancedBorderStyle.FixedSingle:
          return new Margins( 1 );

        case EnhancedBorderStyle.None:
          return new Margins( 0 );

        case EnhancedBorderStyle.UIStyle:
          if( theme.Name.IndexOf( "Classic" ) < 0 )
          {
            return new Margins( 2 );
          }
          else
          {
            return new Margins( 1 );
          }
      }

      return Margins.Empty;
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public Margins GetBorders()
    {
      return GetDefaultBorders( this.BorderStyle, this.Theme );
    }

    #endregion GetBorders

    #region CreateControlsInstance Method

    /// <summary>
    /// Replaces the standard collection so the text area cannot be removed or added twice.
    /// </summary>
    protected override ControlCollection CreateControlsInstance()
    {
      return new WinTextBoxControlCollection( this );
    }

    /// <summary>
    /// Padding is refreshed before listeners run, because a style change can follow a new
    /// BorderStyle whose default padding differs.
    /// </summary>
    protected override void OnStyleChanged( EventArgs e )
    {
      this.UpdateDockedComponentsPosition();
      base.OnStyleChanged( e );
    }

    protected override CreateParams CreateParams
    {
      get
      {
        // Both border bits are cleared before one is set, so switching styles never leaves both in
        // place. Fixed3D and Classic UIStyle get the sunken client edge. FixedSingle and
        // non-Classic UIStyle get a plain WS_BORDER, which in the UIStyle case PaintBordersCore
        // then paints over. Any other style leaves the base bits as they are.
        CreateParams createParams = base.CreateParams;

        if( ( this.BorderStyle == EnhancedBorderStyle.Fixed3D )
          || ( ( this.BorderStyle == EnhancedBorderStyle.UIStyle ) && ( this.Theme.Name.IndexOf( "Classic" ) >= 0 ) ) )
        {
          createParams.ExStyle &= ~( int )WindowStylesEx.WS_EX_CLIENTEDGE;
          createParams.Style &= ~( int )WindowStyles.WS_BORDER;
          createParams.ExStyle |= ( int )WindowStylesEx.WS_EX_CLIENTEDGE;
        }
        else if( ( this.BorderStyle == EnhancedBorderStyle.FixedSingle )
          || ( ( this.BorderStyle == EnhancedBorderStyle.UIStyle ) && ( this.Theme.Name.IndexOf( "Classic" ) < 0 ) ) )
        {
          createParams.ExStyle &= ~( int )WindowStylesEx.WS_EX_CLIENTEDGE;
          createParams.Style &= ~( int )WindowStyles.WS_BORDER;
          createParams.Style |= ( int )WindowStyles.WS_BORDER;
        }

        return createParams;
      }
    }

    #endregion CreateControlsInstance Method

    #region WndProc Method

    protected override void WndProc( ref Message mesg )
    {
      switch( mesg.Msg )
      {
        // Custom border painting messages
        case 0x0085: //WM_NCPAINT
          {
            // Default non-client painting runs first, then the themed border is drawn on top
            // through the whole-window DC. That DC is released in the finally block even if
            // painting throws. wParam carries the update region. The result is set to zero only
            // when PaintBordersCore reports that it painted.
            base.WndProc( ref mesg );

            HandleRef hWnd = new HandleRef( this, mesg.HWnd );
            HandleRef hdc = new HandleRef( this, User32.GetWindowDC( hWnd.Handle ) );
            HandleRef hRgn = new HandleRef( this, mesg.WParam );

            try
            {
              if( this.PaintBordersCore( hWnd.Handle, hdc.Handle, hRgn.Handle ) )
              {
                mesg.Result = IntPtr.Zero;
              }
            }
            finally
            {
              if( hdc.Handle != IntPtr.Zero )
              {
                User32.ReleaseDC( hWnd.Handle, hdc.Handle );
              }
            }
          }
          return;

        case 0x7: //WM_SETFOCUS
          {
            // Focus given to the outer control is passed on to the text area, and the base handler
            // is not called for this message.
            this.m_textBoxArea.Select();
            mesg.Result = IntPtr.Zero;
          }
          return;

        case 0x0317: //WM_PRINT
          base.WndProc( ref mesg );
          // With PRF_NONCLIENT set in lParam, the border is also drawn into the print target. For
          // WM_PRINT, wParam carries the device context, which is why it is passed in the hdc
          // argument.
          if( ( ( int )mesg.LParam & 0x2 /*PRF_NONCLIENT*/ ) != 0 )
          {
            HandleRef hWnd = new HandleRef( this, mesg.HWnd );
            HandleRef hRgn = new HandleRef( this, mesg.WParam );

            this.PaintBordersCore( hWnd.Handle, hRgn.Handle, IntPtr.Zero );
          }
          return;

        case 0x0A0: //WM_NCMOUSEMOVE
          // Keeps this control's cursor while the pointer is over the border.
          Cursor.Current = this.Cursor;
          break;

        case 0x0A1: //WM_NCLBUTTONDOWN
        case 0x0A2: //WM_NCLBUTTONUP
        case 0x0A3: //WM_NCLBUTTONDBLCLK
        case 0x0A4: //WM_NCRBUTTONDOWN
        case 0x0A5: //WM_NCRBUTTONUP
        case 0x0A6: //WM_NCRBUTTONDBLCLK
        case 0x0A7: //WM_NCMBUTTONDOWN
        case 0x0A8: //WM_NCMBUTTONUP
        case 0x0A9: //WM_NCMBUTTONDBLCLK
          Cursor.Current = this.Cursor;
          // Turn the non-client mouse button message into its client-area equivalent, with client
          // coordinates and key-state flags in place of screen coordinates and the hit-test code.
          {
            long packedPoint = mesg.LParam.ToInt64();
            // The low and high words are cast to short so negative screen coordinates, such as
            // those on a monitor to the left of the primary one, keep their sign. For example, a
            // press at screen point (300, 200) on a control whose client origin sits at screen
            // point (250, 180) becomes client point (50, 20), packed as (20 << 16) | 50.
            Point clientPoint = this.PointToClient( new Point( ( short )( packedPoint & 0xFFFF ), ( short )( ( packedPoint >> 16 ) & 0xFFFF ) ) );
            mesg.LParam = ( IntPtr )( ( clientPoint.Y << 16 ) | ( clientPoint.X & 0xFFFF ) );
            mesg.WParam = GetMouseKeyFlags();
          }
          // Each non-client button message sits 0x160 below its client equivalent: 0xA1 + 0x160 =
          // 0x201 (WM_LBUTTONDOWN), and 0xA9 + 0x160 = 0x209 (WM_MBUTTONDBLCLK). The rewritten
          // message then goes to the base handler, so presses on the border behave like presses in
          // the client area.
          mesg.Msg += 0x160;
          break;

        case 0x0100: //WM_KEYDOWN
        case 0x0101: //WM_KEYUP
        case 0x0102: //WM_CHAR
        case 0x0103: //WM_DEADCHAR
        case 0x0104: //WM_SYSKEYDOWN
        case 0x0105: //WM_SYSKEYUP
        case 0x0106: //WM_SYSCHAR
        case 0x0107: //WM_SYSDEADCHAR
        case 0x0109: //WM_UNICHAR
          // Keyboard messages are sent to the text area, and its return value becomes this
          // message's result; they never reach the base handler. If the outer control holds focus,
          // focus first moves to the text area.
          if( Focused )
          {
            m_textBoxArea.Focus();
          }

          mesg.Result = ( IntPtr )Messages.SendMessage( m_textBoxArea.Handle, ( uint )mesg.Msg, mesg.WParam, mesg.LParam );
          return;

        default:
          break;
      }

      base.WndProc( ref mesg );
    }

    /// <summary>
    /// Rebuilds the MK_* key-state mask that client mouse messages carry in wParam, from the button
    /// and modifier state at the time of the call. For example, holding the left button with Shift
    /// gives 0x0001 | 0x0004 = 0x0005.
    /// </summary>
    private static IntPtr GetMouseKeyFlags()
    {
      int flags = 0;
      MouseButtons buttons = Control.MouseButtons;
      Keys modifiers = Control.ModifierKeys;

      if( ( buttons & MouseButtons.Left ) != 0 ) flags |= 0x0001; //MK_LBUTTON
      if( ( buttons & MouseButtons.Right ) != 0 ) flags |= 0x0002; //MK_RBUTTON
      if( ( modifiers & Keys.Shift ) != 0 ) flags |= 0x0004; //MK_SHIFT
      if( ( modifiers & Keys.Control ) != 0 ) flags |= 0x0008; //MK_CONTROL
      if( ( buttons & MouseButtons.Middle ) != 0 ) flags |= 0x0010; //MK_MBUTTON
      if( ( buttons & MouseButtons.XButton1 ) != 0 ) flags |= 0x0020; //MK_XBUTTON1
      if( ( buttons & MouseButtons.XButton2 ) != 0 ) flags |= 0x0040; //MK_XBUTTON2

      return ( IntPtr )flags;
    }

    #endregion WndProc Method

    #region PaintBorders Method

    /// <summary>
    /// Paints only for UIStyle under a non-Classic theme. Every other style returns, leaving the
    /// border to the CreateParams bits. The rectangle is the full window size at origin 0,0,
    /// matching a window DC. A disabled control is drawn with the Disabled flag and with
    /// SystemColors.Control in place of BackColor.
    /// </summary>
    protected virtual void PaintBorders( PaintEventArgs e )
    {
      User32.RECT rect = new User32.RECT();
      if( !User32.GetWindowRect( this.Handle, out rect ) )
      {
        return;
      }

      Rectangle controlRect = new Rectangle( 0, 0, rect.right - rect.left, rect.bottom - rect.top );
      int uiState = 0;

      switch( this.BorderStyle )
      {
        case EnhancedBorderStyle.Fixed3D:
          return;

        case EnhancedBorderStyle.UIStyle:
          {
            if( this.Theme.Name.IndexOf( "Classic" ) >= 0 )
            {
              return;
            }
            else
            {
              uiState |= TextBoxUIState.ThreeDimensional;
              break;
            }
          }

        case EnhancedBorderStyle.FixedSingle:
        case EnhancedBorderStyle.None:
          return;

        default:
          return;
      }

      if( this.Enabled )
      {
        this.Theme.PaintTextBoxBorders( e.Graphics, controlRect, new TextBoxUIState( uiState ), ForeColor, BackColor, 1 );
        return;
      }

      uiState |= TextBoxUIState.Disabled;
      this.Theme.PaintTextBoxBorders( e.Graphics, controlRect, new TextBoxUIState( uiState ), ForeColor, SystemColors.Control, 1 );
    }

    #endregion Paint Event

    #region OnGotFocus Method

    protected override void OnGotFocus( EventArgs e )
    {
      if( this.m_textBoxArea.SelectOnFocus )
        this.m_textBoxArea.SelectAll();

      base.OnGotFocus( e );
    }

    #endregion OnGotFocus Method

    #region IsInputChar Method

    /// <summary>
    /// Character and key classification is delegated to the text area through IKeyboardHandling.
    /// The base rules apply only before the area exists, and IsInputKey below follows the same
    /// pattern.
    /// </summary>
    protected override bool IsInputChar( char charCode )
    {
      if( this.m_textBoxArea == null )
      {
        return base.IsInputChar( charCode );
      }

      return ( ( IKeyboardHandling )this.m_textBoxArea ).IsInputChar( charCode );
    }

    #endregion IsInputChar Method

    #region IsInputKey Method

    protected override bool IsInputKey( Keys keyData )
    {
      if( this.m_textBoxArea == null )
      {
        return base.IsInputKey( keyData );
      }

      return ( ( IKeyboardHandling )this.m_textBoxArea ).IsInputKey( keyData );
    }

    #endregion IsInputKey Method

    #region CanDockingBeManagedForControl Method

    /// <summary>
    /// The text area is kept out of docking management. Its inner spacing comes from the Padding
    /// set by UpdateDockedComponentsPosition.
    /// </summary>
    internal override bool CanDockingBeManagedForControl( Control control )
    {
      return base.CanDockingBeManagedForControl( control )
        && !( control is TextBoxArea );
    }

    #endregion CanDockingBeManagedForControl Method

    #region PaintBorders Method

    /// <summary>
    /// Returns true only when it actually drew, which needs UIStyle with a non-Classic theme, a
    /// non-zero DC and a readable window rectangle. WM_NCPAINT uses the return value to decide its
    /// result. The clip excludes the rectangle shrunk by one pixel on each side, so only the outer
    /// one-pixel ring can be painted. For a 216 by 20 window, the excluded area is (1, 1, 214, 18).
    /// </summary>
    private bool PaintBordersCore( IntPtr hWnd, IntPtr hdc, IntPtr hRgn )
    {
      if( hdc == IntPtr.Zero )
        return false;

      if( this.BorderStyle == EnhancedBorderStyle.UIStyle && this.Theme.Name.IndexOf( "Classic" ) < 0 )
      {
        using( Graphics graphics = Graphics.FromHdc( hdc ) )
        {
          User32.RECT rect = new User32.RECT();
          if( !User32.GetWindowRect( hWnd, out rect ) )
            return false;

          Rectangle borderRect = new Rectangle( 0, 0, rect.right - rect.left, rect.bottom - rect.top );

          graphics.SetClip( Rectangle.Inflate( borderRect, -1, -1 ), CombineMode.Exclude );
          this.PaintBorders( new PaintEventArgs( graphics, borderRect ) );

          return true;
        }
      }

      return false;
    }

    #endregion PaintBorders Method

    #region UpdateDockedComponentsPosition Method

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected void UpdateDockedComponentsPosition()
    {
      // Before the text area exists, the computed padding is simply discarded.
      Margins padding = this.CalculatePadding();

      if( this.m_textBoxArea != null )
        this.m_textBoxArea.Padding = padding;
    }

    /// <summary>
    /// Hook for derived classes to change the spacing given to the text area. The base
    /// implementation returns TextPadding unchanged.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected virtual Margins CalculatePadding()
    {
      return this.TextPadding;
    }

    #endregion UpdateDockedComponentsPosition Method

    #region Attributes

    /// <summary>
    /// Identity keys for the inherited property store and event list. Only reference identity
    /// matters.
    /// </summary>
    private static readonly object BorderStyleChangedEventKey = new object();
    private static readonly object BorderStyleKey = new object();
    private static readonly object TextPaddingPropertyKey = new object();
    private static readonly object TextPaddingChangedEventKey = new object();

    #endregion

    #region WinTextBoxControlCollection Class

    /// <summary>
    /// Pins the text area as a permanent child of its owner. Adding it again while it is already a
    /// child is silently ignored, and removing it throws. Any other control, or a text area with a
    /// different parent, passes through to the base collection.
    /// </summary>
    internal class WinTextBoxControlCollection : Control.ControlCollection
    {
      private Control m_owner;

      public WinTextBoxControlCollection( Control owner )
        : base( owner )
      {
        this.m_owner = owner;
      }

      public override void Add( Control value )
      {
        if( ( value is TextBoxArea ) && ( value.Parent == this.m_owner ) )
        {
          return;
        }

        base.Add( value );
      }

      public override void Remove( Control value )
      {
        if( ( value is TextBoxArea ) && ( value.Parent == this.m_owner ) )
        {
          throw new InvalidOperationException( "An attempt was made to remove a TextBoxArea." );
        }

        base.Remove( value );
      }
    }

    #endregion WinTextBoxControlCollection Class

    /// <summary>
    /// True only after a non-empty BackColor assignment. It drives ShouldSerializeBackColor and the
    /// early return in the BackColor setter.
    /// </summary>
    private bool m_backColorIsSet = false;
    /// <summary>
    /// The single hosted editor. It stays null until InitializeTextBoxArea or the copy constructor
    /// assigns it, which is why several members check it first.
    /// </summary>
    private TextBoxArea m_textBoxArea;
  }
}
