/*
 * Turns keystrokes into a calculator expression shown in a themed, combo-style box with a
 * drop-down calculator panel. Typed digits collect as invariant-culture text until an operator,
 * parenthesis or evaluation key completes them into a Number pushed onto an ExpressionBuilder.
 * While no number is being typed, the box shows the builder's LastNumber. SendKey, reached from
 * OnKeyPress, changes that shared state for each key, then repaints and updates the open panel. A
 * nested adapter plugs the control into the grid's ICellEditor contract. It loads cell values as a
 * double and evaluates the expression when the value is read back, giving back null or DBNull when
 * the user never touched the editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils;
using Xceed.UI;
using Xceed.Grid.Editors.Expressions;
using System.Globalization;

namespace Xceed.Grid.Editors
{
  [DefaultEvent( "MaxLengthChanged" )]
  [DefaultProperty( "MaxLength" )]
  [ToolboxItem( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class GridCalculatorBox : ThemedControl, ICellEditor
  {
    /// <summary>
    /// Holds the pending expression; its LastNumber is what Text, Value and Expression fall back to
    /// when no digits are being typed.
    /// </summary>
    private ExpressionBuilder m_builder = new ExpressionBuilder();
    /// <summary>
    /// Digits typed so far, in invariant-culture form; only meaningful while m_numberInProgress is
    /// true, and emptied whenever CompleteNumber pushes it or Value is set.
    /// </summary>
    private string m_number = string.Empty;
    /// <summary>
    /// Backing field for MaxLength; the setter keeps it within 1 to 20.
    /// </summary>
    private int m_maxLength = 12;

    /// <summary>
    /// Keys that IsInputKey claims for the control instead of leaving them to the form; Escape is
    /// also listed, but IsInputKey decides it before this lookup.
    /// </summary>
    private static readonly Keys [] InputKeys = new Keys[]
		{
      Keys.D0, Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9,
      Keys.NumPad0, Keys.NumPad1, Keys.NumPad2, Keys.NumPad3, Keys.NumPad4, 
      Keys.NumPad5, Keys.NumPad6, Keys.NumPad7, Keys.NumPad8, Keys.NumPad9, 
			Keys.Escape, Keys.Enter,
		};

    /// <summary>
    /// Characters that IsInputChar reports as input; SendKey also handles further characters, such
    /// as the memory keys, '±' and '÷'.
    /// </summary>
    private static readonly string InputChars = "0123456789+*-/=.()XxR";

    private const int ButtonWidthConst = 6;

    /// <summary>
    /// Drop-down button area, written by the theme during OnPaint and read by OnPaint's hover test
    /// and by OnMouseDown; it stays empty until the first paint.
    /// </summary>
    private System.Drawing.Rectangle m_buttonRect;

    /// <summary>
    /// True between the first digit, '.' or memory recall and the next CompleteNumber or Escape;
    /// Text, Value and Expression switch on it.
    /// </summary>
    private bool m_numberInProgress;
    /// <summary>
    /// Set by nearly every key, cleared by Escape and by ActivateControl; GetControlValue uses it
    /// to tell an untouched zero from one the user produced.
    /// </summary>
    private bool m_editorTouched;
    /// <summary>
    /// Memory register written by S, A and R and read back by G.
    /// </summary>
    private double m_inMemoryNumber;

    /// <summary>
    /// Created on the first ShowPanel and reused afterwards; null until then, so every use is
    /// guarded.
    /// </summary>
    private CalculatorPanel m_panel;
    private CalculatorBoxCellEditor m_cellEditor;

    public GridCalculatorBox()
      : base()
    {
      // The control paints everything itself, double-buffered, and ResizeRedraw repaints it after
      // a size change.
      this.SetStyle( ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
        ControlStyles.StandardClick | ControlStyles.Selectable |
        ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint |
        ControlStyles.CacheText | ControlStyles.DoubleBuffer, true );

      m_cellEditor = new CalculatorBoxCellEditor( this );
    }

    protected override Size DefaultSize
    {
      get
      {
        // Only the width default is free; the height always follows FixedHeight.
        return new Size( 121, this.FixedHeight );
      }
    }

    /// <summary>
    /// Escape is claimed only when there is something to clear, either a number being typed or a
    /// builder that can reset. Otherwise false leaves Escape to the form's dialog-key handling.
    /// </summary>
    protected override bool IsInputKey( Keys keyData )
    {
      if( keyData == Keys.Escape )
      {
        if( m_numberInProgress || m_builder.CanReset )
        {
          return true;
        }
        return false;
      }

      return ( Array.IndexOf<Keys>( InputKeys, keyData ) != -1 );
    }

    protected override bool IsInputChar( char charCode )
    {
      return ( InputChars.IndexOf( charCode ) != -1 );
    }

    /// <summary>
    /// Whatever height a caller or layout asks for is replaced, so the box is always FixedHeight
    /// tall.
    /// </summary>
    protected override void SetBoundsCore( int x, int y, int width, int height, BoundsSpecified boundsSpecified )
    {
      base.SetBoundsCore( x, y, width, this.FixedHeight, boundsSpecified );
    }

    protected override void OnFontChanged( EventArgs e )
    {
      base.OnFontChanged( e );
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      // Draws the themed combo frame and button, then the number right-aligned in the text area,
      // plus the count of open parentheses in the top-left corner.
      Rectangle frameRect = Rectangle.Empty, clientRect;

      Size borderSize = SystemInformation.BorderSize;
      borderSize.Width += 1;
      borderSize.Height += 1;

      clientRect = this.ClientRectangle;

      int state = ButtonUIState.Normal;

      // Paint has no mouse arguments, so the cursor position is read and converted to client
      // coordinates to choose the button's state.
      Point mousePos = this.PointToClient( Cursor.Position );

      if( !this.Enabled )
      {
        state = ButtonUIState.Disabled;
      }
      else if( m_buttonRect.Contains( mousePos ) )
      {
        // Down needs focus and a held left button; Hot needs the pointer over the button with no
        // button held; otherwise Normal stays.
        if( this.Focused && ( ( Control.MouseButtons & MouseButtons.Left ) != 0 ) )
        {
          state = ButtonUIState.Down;
        }
        else if( Control.MouseButtons == MouseButtons.None )
        {
          state = ButtonUIState.Hot;
        }
      }

      bool IsDropped = false;
      this.Theme.CalculateComboBoxRectangles( clientRect, IsDropped, out frameRect, out m_buttonRect );
      this.Theme.PaintComboBox( e.Graphics, clientRect, new ButtonUIState( state ), 1.0, frameRect, m_buttonRect );

      // Text area ends two pixels past the button's left edge and is then shrunk by 3 on each
      // side. Example: button at X 100 gives width 102, and after Inflate the width is 96, shifted
      // 3 right.
      frameRect.Width = m_buttonRect.X + 2;
      frameRect.Inflate( -3, -3 );

      // When focused, the text area uses the selection highlight colors, like a selected combo box
      // entry.
      using( Brush brush = new SolidBrush( this.Focused ? SystemColors.Highlight : this.BackColor ) )
      {
        e.Graphics.FillRectangle( brush, frameRect );
      }

      using( StringFormat strFormat = new StringFormat( StringFormatFlags.NoWrap ) )
      {
        strFormat.Alignment = StringAlignment.Far;
        strFormat.LineAlignment = StringAlignment.Center;

        using( Brush brush = new SolidBrush( this.Focused ? SystemColors.HighlightText : this.ForeColor ) )
        {
          e.Graphics.DrawString( this.Text, this.Font, brush, frameRect, strFormat );

          // Open parentheses are shown as "(n)" in a small font, so the user can see how many
          // remain unclosed.
          if( m_builder.ParenthesisCount > 0 )
          {
            e.Graphics.DrawString( "(" + m_builder.ParenthesisCount.ToString( CultureInfo.InvariantCulture ) + ")",
              new Font( "Tahoma", 6 ), brush, clientRect.Left + 2, clientRect.Top + 2 );
          }
        }
      }

      base.OnPaint( e );
    }

    protected override void OnGotFocus( EventArgs e )
    {
      base.OnGotFocus( e );
      // Focus and hover changes alter the colors and button state, so each of these handlers
      // repaints.
      this.Invalidate();
    }

    protected override void OnLostFocus( EventArgs e )
    {
      base.OnLostFocus( e );
      this.Invalidate();
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      base.OnMouseEnter( e );
      this.Invalidate();
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );
      this.Invalidate();
    }

    protected override void OnLeave( EventArgs e )
    {
      base.OnLeave( e );

      // Leaving the box hides an open panel, unless the form's active control is the panel itself,
      // so moving focus into the panel keeps it open.
      if( ( m_panel != null ) && ( m_panel.Visible ) )
      {
        if( ( ( ContainerControl )this.FindForm() ).ActiveControl != m_panel )
        {
          this.HidePanel();
        }
      }

      this.Invalidate();
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      // Any click while the panel is showing closes it. Only a captured click inside the button
      // opens it and takes focus.
      if( ( m_panel != null ) && ( m_panel.Visible ) )
      {
        this.HidePanel();
      }
      else
      {
        if( ( this.Capture ) && ( m_buttonRect.Contains( new Point( e.X, e.Y ) ) ) )
        {
          this.ShowPanel();
          this.Focus();
        }
      }

      this.Invalidate();

      base.OnMouseDown( e );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );
      this.Invalidate();
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );
      this.Invalidate();
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      // Only Alt alone counts here; Alt combined with Ctrl or Shift falls through to the base
      // handler.
      if( e.Alt && !e.Control && !e.Shift )
      {
        // Change dropped state on Alt+Up/Down arrow key. 
        if( ( e.KeyCode == Keys.Down ) || ( e.KeyCode == Keys.Up ) )
        {
          this.TogglePanel();
        }
      }

      base.OnKeyDown( e );
    }

    protected override void OnKeyPress( KeyPressEventArgs e )
    {
      base.OnKeyPress( e );
      // Every typed character goes to SendKey; characters it has no case for only cause a repaint.
      this.SendKey( e.KeyChar );
    }

    /// <summary>
    /// Gives the nested cell editor the control's own key and character filters, so activation and
    /// input use the same sets.
    /// </summary>
    internal bool InternalIsInputKey( Keys keyData )
    {
      return this.IsInputKey( keyData );
    }

    internal bool InternalIsInputChar( char charCode )
    {
      return this.IsInputChar( charCode );
    }

    #region ICellEditor Implementation Members

    internal ICellEditor CellEditor
    {
      get
      {
        return m_cellEditor;
      }
    }

    void ICellEditor.SetControlValue( object value, IFormatProvider customFormatProvider )
    {
      m_cellEditor.SetControlValue( value, customFormatProvider );
    }

    object ICellEditor.GetControlValue()
    {
      return m_cellEditor.GetControlValue();
    }

    void ICellEditor.ActivateControl( Cell cell )
    {
      // Each edit session starts untouched, so GetControlValue can give back the original null or
      // DBNull if the user changes nothing.
      m_editorTouched = false;
      m_cellEditor.ActivateControl( cell );
    }

    bool ICellEditor.IsActivationKey( Keys keyData )
    {
      return m_cellEditor.IsActivationKey( keyData );
    }

    bool ICellEditor.IsActivationChar( char charCode )
    {
      return m_cellEditor.IsActivationChar( charCode );
    }

    bool ICellEditor.IsInputKey( Keys keyData )
    {
      return m_cellEditor.IsInputKey( keyData );
    }

    bool ICellEditor.IsInputChar( char charCode )
    {
      return m_cellEditor.IsInputChar( charCode );
    }

    Control ICellEditor.Control
    {
      get
      {
        return m_cellEditor.Control;
      }
    }

    bool ICellEditor.InPlace
    {
      get
      {
        return m_cellEditor.InPlace;
      }
    }

    bool ICellEditor.HandleActivationClick
    {
      get
      {
        return m_cellEditor.HandleActivationClick;
      }
    }

    int ICellEditor.GetFittedWidth()
    {
      return m_cellEditor.GetFittedWidth();
    }

    int ICellEditor.GetFittedHeight( AutoHeightMode mode )
    {
      return m_cellEditor.GetFittedHeight( mode );
    }

    #endregion

    #region ICellEditor Implementation Class

    /// <summary>
    /// Adapter that carries the grid's editor contract for the outer control, translating between
    /// cell values and the calculator's double.
    /// </summary>
    private class CalculatorBoxCellEditor : ICellEditor
    {
      private GridCalculatorBox m_gridCalculatorBox;
      /// <summary>
      /// Null and DBNull are both shown as 0, so these flags remember which one the cell held for
      /// GetControlValue to restore.
      /// </summary>
      private bool m_valueWasNull;
      private bool m_valueWasDBNull;

      public CalculatorBoxCellEditor( GridCalculatorBox gridCalculatorBox )
      {
        m_gridCalculatorBox = gridCalculatorBox;
      }

      #region ICellEditor Implementation Members

      public void SetControlValue( object value, IFormatProvider customFormatProvider )
      {
        m_valueWasNull = false;
        m_valueWasDBNull = false;

        if( value == null )
        {
          m_valueWasNull = true;
          m_gridCalculatorBox.Value = 0;
          return;
        }

        if( value == DBNull.Value )
        {
          m_valueWasDBNull = true;
          m_gridCalculatorBox.Value = 0;

          return;
        }

        // Any other value is converted to double with the cell's format provider; Value then
        // clears any expression and typed digits.
        m_gridCalculatorBox.Value = ( double )XceedConvert.ChangeType( value, SystemTypes.DoubleType, customFormatProvider );
      }

      public object GetControlValue()
      {
        // Pushes pending digits first so they take part in the evaluation. Example: a DBNull cell
        // opened and left with no keys gives 0 while untouched, so DBNull is returned; typing "0"
        // then Enter sets touched and returns 0.0.
        m_gridCalculatorBox.CompleteNumber();
        double result = m_gridCalculatorBox.m_builder.Evaluate();

        if( ( result == 0 ) && ( ( m_valueWasDBNull == true ) || ( m_valueWasNull == true ) ) )
        {
          if( m_gridCalculatorBox.m_editorTouched == false )
          {
            if( m_valueWasNull == true )
              return null;
            else
              return DBNull.Value;
          }
        }

        return result;
      }

      public void ActivateControl( Cell cell )
      {
      }

      public bool IsActivationKey( Keys keyData )
      {
        // Activation uses the same keys and characters as input, so typing a digit on a cell both
        // starts editing and, through OnKeyPress, enters the digit.
        return m_gridCalculatorBox.InternalIsInputKey( keyData );
      }

      public bool IsActivationChar( char charCode )
      {
        return m_gridCalculatorBox.InternalIsInputChar( charCode );
      }

      public bool IsInputKey( Keys keyData )
      {
        return m_gridCalculatorBox.InternalIsInputKey( keyData );
      }

      public bool IsInputChar( char charCode )
      {
        return m_gridCalculatorBox.InternalIsInputChar( charCode );
      }

      public Control Control
      {
        get
        {
          return m_gridCalculatorBox;
        }
      }

      public bool InPlace
      {
        get
        {
          return true;
        }
      }

      public bool HandleActivationClick
      {
        get
        {
          return true;
        }
      }

      public int GetFittedWidth()
      {
        return -1;
      }

      public int GetFittedHeight( AutoHeightMode mode )
      {
        // Matches the control's fixed height, so row auto-height cannot squeeze the box.
        return m_gridCalculatorBox.FixedHeight;
      }

      #endregion
    }

    #endregion

    #region MaxLength Public Property

    [Category( "Behavior" ),
     Description( "Gets of sets the maximum number of characters that can be entered in the GridCalculatorBox editor." ),
     DefaultValue( 12 )
    ]
    public int MaxLength
    {
      get
      {
        return m_maxLength;
      }
      set
      {
        // The range is checked before the equality test, so an out-of-range value always throws;
        // MaxLengthChanged fires only on a real change.
        if( ( value < 1 ) || ( value > 20 ) )
          throw new ArgumentOutOfRangeException( "MaxLength", value, "MaxLength must be greater than or equal to 1 and less than or equal to 20." );

        if( m_maxLength == value )
          return;

        m_maxLength = value;
        this.OnMaxLengthChanged( EventArgs.Empty );
      }
    }

    #region MaxLengthChanged Event Handling

    [Category( "Property Changed" ),
     Description( "Raised when the value of the MaxLength property is changed." )
    ]
    public event EventHandler MaxLengthChanged;

    protected virtual void OnMaxLengthChanged( EventArgs e )
    {
      if( this.MaxLengthChanged != null )
        this.MaxLengthChanged( this, e );
    }

    #endregion

    #endregion

    #region Dynamic Public Properties

    public override string Text
    {
      get
      {
        // While typing, Text is the raw digit string, so "12." keeps its trailing point; the
        // setter parses invariant text and goes through Value, resetting the expression.
        if( m_numberInProgress )
          return m_number;
        else
          return m_builder.LastNumber.ToString( CultureInfo.InvariantCulture );
      }
      set
      {
        this.Value = Double.Parse( value, CultureInfo.InvariantCulture );
      }
    }

    [Category( "Appearance" ),
     Description( "The value calculated by the GridCalculatorBox editor." ),
     DefaultValue( 0 )
    ]
    public double Value
    {
      get
      {
        // Parses the typed text; Backspace keeps it from becoming empty or a lone "-", so the
        // parse has a number to read.
        if( m_numberInProgress )
          return Double.Parse( m_number, CultureInfo.InvariantCulture );
        else
          return m_builder.LastNumber;
      }
      set
      {
        // Setting a value discards typed digits and the pending expression, leaving the value as
        // the builder's LastNumber.
        m_number = string.Empty;
        m_numberInProgress = false;

        m_builder.Reset();
        m_builder.LastNumber = value;
      }
    }

    [Browsable( false )]
    public string Expression
    {
      get
      {
        string expression = m_builder.Expression;

        // Typed digits are appended to the builder's expression text; with neither present,
        // LastNumber is shown so the panel is never blank.
        if( m_numberInProgress )
          return expression + m_number;
        else
          if( expression.Length > 0 )
            return expression;
          else
            return m_builder.LastNumber.ToString( CultureInfo.InvariantCulture );
      }
    }

    #endregion

    private int FixedHeight
    {
      get
      {
        // Example: font height 13 and border height 1 give 13 + 4 + 4 = 21 pixels.
        return this.FontHeight
          + ( SystemInformation.BorderSize.Height * 4 ) + 4;
      }
    }

    public void SendKey( char key )
    {
      // Operators, parentheses and evaluation first call CompleteNumber so the typed operand
      // enters the builder before the operator; digit, point, sign and recall keys only edit
      // m_number.
      switch( key )
      {
        case '=':
        case '\r':
          {
            this.CompleteNumber();
            this.FlashButton( "=" );

            m_builder.Evaluate();
            m_editorTouched = true;
            break;
          }
        case '+':
          {
            this.CompleteNumber();
            this.FlashButton( "+" );

            m_builder.PushOperator( new Addition() );
            m_editorTouched = true;
            break;
          }
        case '-':
          {
            this.CompleteNumber();
            this.FlashButton( "-" );

            m_builder.PushOperator( new Subtraction() );
            m_editorTouched = true;
            break;
          }
        case 'X':
        case 'x':
        case '*':
          {
            this.CompleteNumber();
            this.FlashButton( "X" );

            m_builder.PushOperator( new Multiplication() );
            m_editorTouched = true;
            break;
          }
        case '÷':
        case '/':
          {
            this.CompleteNumber();
            this.FlashButton( "÷" );

            m_builder.PushOperator( new Division() );
            m_editorTouched = true;
            break;
          }
        case '(':
          {
            // An opening parenthesis is ignored while a number is being typed, so it can only
            // start an operand.
            if( !m_numberInProgress )
            {
              this.CompleteNumber();
              this.FlashButton( "(" );

              m_builder.PushDecoration( new BeginParenthesis() );
              m_editorTouched = true;
            }
            break;
          }
        case ')':
          {
            this.CompleteNumber();
            this.FlashButton( ")" );

            m_builder.PushDecoration( new EndParenthesis() );
            m_editorTouched = true;
            break;
          }
        case '.':
          {
            this.FlashButton( "." );

            // Only one point per number; with no number in progress, '.' starts "0.", so the text
            // parses.
            if( m_number.IndexOf( '.' ) == -1 )
            {
              if( !m_numberInProgress )
                m_number = "0";

              // The invariant separator is added here, since CompleteNumber and Value parse
              // with the invariant culture.
              m_number += '.';
              m_numberInProgress = true;
            }
            m_editorTouched = true;
            break;
          }
        case '0':
        case '1':
        case '2':
        case '3':
        case '4':
        case '5':
        case '6':
        case '7':
        case '8':
        case '9':
          {
            this.FlashButton( key.ToString() );

            // A lone "0", from an empty Backspace or a point-less start, is replaced rather than
            // extended: "0" then '5' gives "5", not "05".
            if( m_number == "0" )
              m_number = string.Empty;
            m_number += key.ToString();
            m_numberInProgress = true;
            m_editorTouched = true;
            break;
          }
        case ( char )Keys.Escape: // Esc
          {
            this.FlashButton( "C" );
            // The first Escape clears only the typed number; a second one resets the whole
            // expression. Either way the editor counts as untouched again.
            if( m_numberInProgress )
            {
              m_number = string.Empty;
              m_numberInProgress = false;
            }
            else
            {
              m_builder.Reset();
            }
            m_editorTouched = false;
            break;
          }
        case ( char )Keys.Back: // Backspace
          {
            this.FlashButton( "<-" );
            if( m_numberInProgress )
            {
              // Example: "-5" becomes "-", which is padded to "-0"; an emptied string becomes "0",
              // so the number stays parseable.
              m_number = m_number.Substring( 0, m_number.Length - 1 );
              if( ( m_number.Length == 0 ) || ( m_number == "-" ) )
                m_number += '0';
            }
            m_editorTouched = true;
            break;
          }
        case '±':
          {
            this.FlashButton( "+/-" );

            // Toggles a leading minus on the typed text; with no number in progress only the
            // button flashes.
            if( m_numberInProgress )
            {
              if( m_number[ 0 ] == '-' )
              {
                m_number = m_number.Substring( 1, m_number.Length - 1 );
              }
              else
              {
                m_number = '-' + m_number;
              }
            }
            m_editorTouched = true;
            break;
          }
        case 'S':
        case 's':
          {
            // Stores the evaluated result in memory; A below adds it instead, and R clears memory
            // without touching the expression.
            this.CompleteNumber();
            this.FlashButton( "M=" );
            m_builder.Evaluate();
            m_inMemoryNumber = m_builder.LastNumber;
            m_editorTouched = true;
            break;
          }
        case 'R':
        case 'r':
          {
            this.FlashButton( "MC" );
            m_inMemoryNumber = 0;
            m_editorTouched = true;
            break;
          }
        case 'G':
        case 'g':
          {
            this.FlashButton( "M?" );
            // Recalled memory replaces any typed digits and becomes the number in progress, so it
            // can be edited or used as the next operand.
            m_numberInProgress = true;
            m_number = m_inMemoryNumber.ToString( CultureInfo.InvariantCulture );
            m_editorTouched = true;
            break;
          }
        case 'A':
        case 'a':
          {
            this.CompleteNumber();
            this.FlashButton( "M+" );
            m_builder.Evaluate();
            m_inMemoryNumber += m_builder.LastNumber;
            m_editorTouched = true;
            break;
          }
      }
      // Runs after every key, handled or not, so the box and any created panel always show the
      // current expression.
      this.Invalidate();

      if( m_panel != null )
        m_panel.SetExpression( this.Expression );
    }

    public void ShowPanel()
    {
      // The panel is created on first use, and its expression is refreshed before each show.
      if( m_panel == null )
        m_panel = new CalculatorPanel( this );

      m_panel.SetExpression( this.Expression );
      m_panel.Show();
    }

    public void HidePanel()
    {
      // Needs ShowPanel to have run at least once, since m_panel is created there; the shown
      // callers check for that first.
      m_panel.Hide();
    }

    public void TogglePanel()
    {
      if( ( m_panel == null ) || ( !m_panel.Visible ) )
        this.ShowPanel();
      else
        this.HidePanel();
    }

    private void CompleteNumber()
    {
      // Does nothing when no digits are pending, so operators typed in a row push no empty
      // operand.
      if( m_numberInProgress )
      {
        Number operand = new Number( Double.Parse( m_number, CultureInfo.InvariantCulture ) );
        m_number = string.Empty;
        m_numberInProgress = false;

        m_builder.PushValue( operand );
      }
    }

    private void FlashButton( string caption )
    {
      // Flashing is only visual feedback on the open panel; keys work the same with the panel
      // closed.
      if( ( m_panel != null ) && ( m_panel.Visible ) )
      {
        m_panel.FlashButton( caption );
      }
    }
  } //class GridCalculatorBox

} //namespace Xceed.Grid.Editors
