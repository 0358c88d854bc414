/*
 * A pop-up keypad control that sits over the calculator editor's form and turns each button click
 * into a character passed to the owning GridCalculatorBox through SendKey, so clicks reach the
 * editor by the same SendKey entry point as its keyboard shortcuts. Show places the panel next to
 * the editor inside the parent form's client area, adds it to the form's controls and brings it to
 * the front. The editor pushes display text back through SetExpression and can animate a key by
 * caption through FlashButton. The buttons cannot be selected, and their default theme follows the
 * panel's Theme.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Xceed.Grid;
using Xceed.UI;

namespace Xceed.Grid.Editors
{
  internal class CalculatorPanel : System.Windows.Forms.UserControl
  {
    private CalculatorPanel.NotSelectableButton MemoryClearButton;
    private CalculatorPanel.NotSelectableButton Button2;
    private CalculatorPanel.NotSelectableButton Button3;
    private CalculatorPanel.NotSelectableButton Button4;
    private CalculatorPanel.NotSelectableButton ClearButton;
    private CalculatorPanel.NotSelectableButton BackButton;
    private CalculatorPanel.NotSelectableButton OpenParButton;
    private CalculatorPanel.NotSelectableButton CloseParButton;
    private CalculatorPanel.NotSelectableButton DivideButton;
    private CalculatorPanel.NotSelectableButton MultiplyButton;
    private CalculatorPanel.NotSelectableButton SevenButton;
    private CalculatorPanel.NotSelectableButton EightButton;
    private CalculatorPanel.NotSelectableButton NineButton;
    private CalculatorPanel.NotSelectableButton FourButton;
    private CalculatorPanel.NotSelectableButton FiveButton;
    private CalculatorPanel.NotSelectableButton SixButton;
    private CalculatorPanel.NotSelectableButton SubstractButton;
    private CalculatorPanel.NotSelectableButton TwoButton;
    private CalculatorPanel.NotSelectableButton ThreeButton;
    private CalculatorPanel.NotSelectableButton AddButton;
    private CalculatorPanel.NotSelectableButton ZeroButton;
    private CalculatorPanel.NotSelectableButton ChangeSignButton;
    private CalculatorPanel.NotSelectableButton DecimalButton;
    private CalculatorPanel.NotSelectableButton EqualsButton;
    private System.Windows.Forms.ToolTip ButtonToolTips;
    private CalculatorPanel.NotSelectableButton ExpressionButton;
    private CalculatorPanel.NotSelectableButton OneButton;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Owning editor that receives every key; its location, height and form drive Show, and Theme
    /// and Show use it without a null check.
    /// </summary>
    private GridCalculatorBox m_calculator;
    private Xceed.UI.Theme m_theme;

    /// <summary>
    /// Resolved in order: the panel's own theme, then the editor's theme, then the system theme.
    /// Setting null clears the override so the getter falls back again.
    /// </summary>
    internal Xceed.UI.Theme Theme
    {
      get
      {
        if( m_theme != null )
          return m_theme;

        if( m_calculator.Theme != null )
          return m_calculator.Theme;

        return this.DefaultTheme;
      }
      set
      {
        if( value == null )
        {
          m_theme = null;
          return;
        }

        if( value.Equals( m_theme ) )
          return;

        m_theme = value;
      }
    }

    protected internal Xceed.UI.Theme DefaultTheme
    {
      get
      {
        return ThemeCache.System;
      }
    }

    public CalculatorPanel( GridCalculatorBox calculator )
    {
      this.InitializeComponent();

      // Fixed size, not selectable and not causing validation, so clicking the panel does not
      // itself take focus or raise validation.
      this.SetStyle( ControlStyles.SupportsTransparentBackColor | ControlStyles.FixedWidth | ControlStyles.FixedHeight, true );
      this.SetStyle( ControlStyles.Selectable, false );

      this.CausesValidation = false;

      m_calculator = calculator;
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.MemoryClearButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.Button2 = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.Button3 = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.Button4 = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.ClearButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.BackButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.OpenParButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.CloseParButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.DivideButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.MultiplyButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.SevenButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.EightButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.NineButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.FourButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.FiveButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.SixButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.SubstractButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.TwoButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.ThreeButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.AddButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.ZeroButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.ChangeSignButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.DecimalButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.EqualsButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.ButtonToolTips = new System.Windows.Forms.ToolTip( this.components );
      this.ExpressionButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.OneButton = new Xceed.Grid.Editors.CalculatorPanel.NotSelectableButton( this );
      this.SuspendLayout();
      // 
      // MemoryClearButton
      // 
      this.MemoryClearButton.BackColor = System.Drawing.Color.Transparent;
      this.MemoryClearButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.MemoryClearButton.ForeColor = System.Drawing.Color.Red;
      this.MemoryClearButton.Location = new System.Drawing.Point( 0, 18 );
      this.MemoryClearButton.Name = "MemoryClearButton";
      this.MemoryClearButton.Size = new System.Drawing.Size( 27, 18 );
      this.MemoryClearButton.TabIndex = 26;
      this.MemoryClearButton.Text = "MC";
      this.ButtonToolTips.SetToolTip( this.MemoryClearButton, "Memory Clear ( R key )" );
      this.MemoryClearButton.Click += new System.EventHandler( this.MemoryClearButton_Click );
      this.MemoryClearButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.MemoryClearButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // Button2
      // 
      this.Button2.BackColor = System.Drawing.Color.Transparent;
      this.Button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.Button2.ForeColor = System.Drawing.Color.Red;
      this.Button2.Location = new System.Drawing.Point( 0, 36 );
      this.Button2.Name = "Button2";
      this.Button2.Size = new System.Drawing.Size( 27, 18 );
      this.Button2.TabIndex = 27;
      this.Button2.Text = "M=";
      this.ButtonToolTips.SetToolTip( this.Button2, "Memory Set ( S key )" );
      this.Button2.Click += new System.EventHandler( this.Button2_Click );
      this.Button2.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.Button2.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // Button3
      // 
      this.Button3.BackColor = System.Drawing.Color.Transparent;
      this.Button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.Button3.ForeColor = System.Drawing.Color.Red;
      this.Button3.Location = new System.Drawing.Point( 0, 54 );
      this.Button3.Name = "Button3";
      this.Button3.Size = new System.Drawing.Size( 27, 18 );
      this.Button3.TabIndex = 28;
      this.Button3.Text = "M+";
      this.ButtonToolTips.SetToolTip( this.Button3, "Memory Add ( A key )" );
      this.Button3.Click += new System.EventHandler( this.Button3_Click );
      this.Button3.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.Button3.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // Button4
      // 
      this.Button4.BackColor = System.Drawing.Color.Transparent;
      this.Button4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.Button4.ForeColor = System.Drawing.Color.Red;
      this.Button4.Location = new System.Drawing.Point( 0, 72 );
      this.Button4.Name = "Button4";
      this.Button4.Size = new System.Drawing.Size( 27, 18 );
      this.Button4.TabIndex = 29;
      this.Button4.Text = "M?";
      this.ButtonToolTips.SetToolTip( this.Button4, "Memory Recall ( G key )" );
      this.Button4.Click += new System.EventHandler( this.Button4_Click );
      this.Button4.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.Button4.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // ClearButton
      // 
      this.ClearButton.BackColor = System.Drawing.Color.Transparent;
      this.ClearButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.ClearButton.ForeColor = System.Drawing.Color.Red;
      this.ClearButton.Name = "ClearButton";
      this.ClearButton.Size = new System.Drawing.Size( 27, 18 );
      this.ClearButton.TabIndex = 30;
      this.ClearButton.Text = "C";
      this.ButtonToolTips.SetToolTip( this.ClearButton, "Clear" );
      this.ClearButton.Click += new System.EventHandler( this.ClearButton_Click );
      this.ClearButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.ClearButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // BackButton
      // 
      this.BackButton.BackColor = System.Drawing.Color.Transparent;
      this.BackButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.BackButton.ForeColor = System.Drawing.Color.Navy;
      this.BackButton.Location = new System.Drawing.Point( 28, 0 );
      this.BackButton.Name = "BackButton";
      this.BackButton.Size = new System.Drawing.Size( 27, 18 );
      this.BackButton.TabIndex = 31;
      this.BackButton.Text = "<-";
      this.ButtonToolTips.SetToolTip( this.BackButton, "Back" );
      this.BackButton.Click += new System.EventHandler( this.BackButton_Click );
      this.BackButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.BackButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // OpenParButton
      // 
      this.OpenParButton.BackColor = System.Drawing.Color.Transparent;
      this.OpenParButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.OpenParButton.Font = new System.Drawing.Font( "Tahoma", 6.5F );
      this.OpenParButton.ForeColor = System.Drawing.Color.MidnightBlue;
      this.OpenParButton.Location = new System.Drawing.Point( 54, 0 );
      this.OpenParButton.Name = "OpenParButton";
      this.OpenParButton.Size = new System.Drawing.Size( 27, 18 );
      this.OpenParButton.TabIndex = 32;
      this.OpenParButton.Text = "(";
      this.ButtonToolTips.SetToolTip( this.OpenParButton, "Open Parenthesis" );
      this.OpenParButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.OpenParButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.OpenParButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // CloseParButton
      // 
      this.CloseParButton.BackColor = System.Drawing.Color.Transparent;
      this.CloseParButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.CloseParButton.Font = new System.Drawing.Font( "Tahoma", 6.5F );
      this.CloseParButton.ForeColor = System.Drawing.Color.MidnightBlue;
      this.CloseParButton.Location = new System.Drawing.Point( 80, 0 );
      this.CloseParButton.Name = "CloseParButton";
      this.CloseParButton.Size = new System.Drawing.Size( 27, 18 );
      this.CloseParButton.TabIndex = 33;
      this.CloseParButton.Text = ")";
      this.ButtonToolTips.SetToolTip( this.CloseParButton, "Close Parenthesis" );
      this.CloseParButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.CloseParButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.CloseParButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // DivideButton
      // 
      this.DivideButton.BackColor = System.Drawing.Color.Transparent;
      this.DivideButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.DivideButton.Font = new System.Drawing.Font( "Lucida Console", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)) );
      this.DivideButton.ForeColor = System.Drawing.Color.MidnightBlue;
      this.DivideButton.Location = new System.Drawing.Point( 106, 0 );
      this.DivideButton.Name = "DivideButton";
      this.DivideButton.Size = new System.Drawing.Size( 27, 18 );
      this.DivideButton.TabIndex = 34;
      this.DivideButton.Text = "÷";
      this.ButtonToolTips.SetToolTip( this.DivideButton, "Divide" );
      this.DivideButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.DivideButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.DivideButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // MultiplyButton
      // 
      this.MultiplyButton.BackColor = System.Drawing.Color.Transparent;
      this.MultiplyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.MultiplyButton.Font = new System.Drawing.Font( "Lucida Console", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)) );
      this.MultiplyButton.ForeColor = System.Drawing.Color.MidnightBlue;
      this.MultiplyButton.Location = new System.Drawing.Point( 106, 18 );
      this.MultiplyButton.Name = "MultiplyButton";
      this.MultiplyButton.Size = new System.Drawing.Size( 27, 18 );
      this.MultiplyButton.TabIndex = 35;
      this.MultiplyButton.Text = "x";
      this.ButtonToolTips.SetToolTip( this.MultiplyButton, "Multiply" );
      this.MultiplyButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.MultiplyButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.MultiplyButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // SevenButton
      // 
      this.SevenButton.BackColor = System.Drawing.Color.Transparent;
      this.SevenButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.SevenButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.SevenButton.Location = new System.Drawing.Point( 28, 18 );
      this.SevenButton.Name = "SevenButton";
      this.SevenButton.Size = new System.Drawing.Size( 27, 18 );
      this.SevenButton.TabIndex = 36;
      this.SevenButton.Text = "7";
      this.SevenButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.SevenButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.SevenButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // EightButton
      // 
      this.EightButton.BackColor = System.Drawing.Color.Transparent;
      this.EightButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.EightButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.EightButton.Location = new System.Drawing.Point( 54, 18 );
      this.EightButton.Name = "EightButton";
      this.EightButton.Size = new System.Drawing.Size( 27, 18 );
      this.EightButton.TabIndex = 37;
      this.EightButton.Text = "8";
      this.EightButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.EightButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.EightButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // NineButton
      // 
      this.NineButton.BackColor = System.Drawing.Color.Transparent;
      this.NineButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.NineButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.NineButton.Location = new System.Drawing.Point( 80, 18 );
      this.NineButton.Name = "NineButton";
      this.NineButton.Size = new System.Drawing.Size( 27, 18 );
      this.NineButton.TabIndex = 38;
      this.NineButton.Text = "9";
      this.NineButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.NineButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.NineButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // FourButton
      // 
      this.FourButton.BackColor = System.Drawing.Color.Transparent;
      this.FourButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.FourButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.FourButton.Location = new System.Drawing.Point( 28, 36 );
      this.FourButton.Name = "FourButton";
      this.FourButton.Size = new System.Drawing.Size( 27, 18 );
      this.FourButton.TabIndex = 39;
      this.FourButton.Text = "4";
      this.FourButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.FourButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.FourButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // FiveButton
      // 
      this.FiveButton.BackColor = System.Drawing.Color.Transparent;
      this.FiveButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.FiveButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.FiveButton.Location = new System.Drawing.Point( 54, 36 );
      this.FiveButton.Name = "FiveButton";
      this.FiveButton.Size = new System.Drawing.Size( 27, 18 );
      this.FiveButton.TabIndex = 40;
      this.FiveButton.Text = "5";
      this.FiveButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.FiveButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.FiveButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // SixButton
      // 
      this.SixButton.BackColor = System.Drawing.Color.Transparent;
      this.SixButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.SixButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.SixButton.Location = new System.Drawing.Point( 80, 36 );
      this.SixButton.Name = "SixButton";
      this.SixButton.Size = new System.Drawing.Size( 27, 18 );
      this.SixButton.TabIndex = 41;
      this.SixButton.Text = "6";
      this.SixButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.SixButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.SixButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // SubstractButton
      // 
      this.SubstractButton.BackColor = System.Drawing.Color.Transparent;
      this.SubstractButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.SubstractButton.Font = new System.Drawing.Font( "Lucida Console", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)) );
      this.SubstractButton.ForeColor = System.Drawing.Color.MidnightBlue;
      this.SubstractButton.Location = new System.Drawing.Point( 106, 36 );
      this.SubstractButton.Name = "SubstractButton";
      this.SubstractButton.Size = new System.Drawing.Size( 27, 18 );
      this.SubstractButton.TabIndex = 42;
      this.SubstractButton.Text = "-";
      this.ButtonToolTips.SetToolTip( this.SubstractButton, "Substract" );
      this.SubstractButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.SubstractButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.SubstractButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // TwoButton
      // 
      this.TwoButton.BackColor = System.Drawing.Color.Transparent;
      this.TwoButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.TwoButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.TwoButton.Location = new System.Drawing.Point( 54, 54 );
      this.TwoButton.Name = "TwoButton";
      this.TwoButton.Size = new System.Drawing.Size( 27, 18 );
      this.TwoButton.TabIndex = 44;
      this.TwoButton.Text = "2";
      this.TwoButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.TwoButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.TwoButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // ThreeButton
      // 
      this.ThreeButton.BackColor = System.Drawing.Color.Transparent;
      this.ThreeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.ThreeButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.ThreeButton.Location = new System.Drawing.Point( 80, 54 );
      this.ThreeButton.Name = "ThreeButton";
      this.ThreeButton.Size = new System.Drawing.Size( 27, 18 );
      this.ThreeButton.TabIndex = 45;
      this.ThreeButton.Text = "3";
      this.ThreeButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.ThreeButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.ThreeButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // AddButton
      // 
      this.AddButton.BackColor = System.Drawing.Color.Transparent;
      this.AddButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.AddButton.Font = new System.Drawing.Font( "Lucida Console", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)) );
      this.AddButton.ForeColor = System.Drawing.Color.MidnightBlue;
      this.AddButton.Location = new System.Drawing.Point( 106, 54 );
      this.AddButton.Name = "AddButton";
      this.AddButton.Size = new System.Drawing.Size( 27, 18 );
      this.AddButton.TabIndex = 46;
      this.AddButton.Text = "+";
      this.ButtonToolTips.SetToolTip( this.AddButton, "Add" );
      this.AddButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.AddButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.AddButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // ZeroButton
      // 
      this.ZeroButton.BackColor = System.Drawing.Color.Transparent;
      this.ZeroButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.ZeroButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.ZeroButton.Location = new System.Drawing.Point( 28, 72 );
      this.ZeroButton.Name = "ZeroButton";
      this.ZeroButton.Size = new System.Drawing.Size( 27, 18 );
      this.ZeroButton.TabIndex = 47;
      this.ZeroButton.Text = "0";
      this.ZeroButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.ZeroButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.ZeroButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // ChangeSignButton
      // 
      this.ChangeSignButton.BackColor = System.Drawing.Color.Transparent;
      this.ChangeSignButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.ChangeSignButton.Font = new System.Drawing.Font( "Lucida Console", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)) );
      this.ChangeSignButton.ForeColor = System.Drawing.Color.MidnightBlue;
      this.ChangeSignButton.Location = new System.Drawing.Point( 54, 72 );
      this.ChangeSignButton.Name = "ChangeSignButton";
      this.ChangeSignButton.Size = new System.Drawing.Size( 27, 18 );
      this.ChangeSignButton.TabIndex = 48;
      this.ChangeSignButton.Text = "±";
      this.ButtonToolTips.SetToolTip( this.ChangeSignButton, "Change Sign" );
      this.ChangeSignButton.Click += new System.EventHandler( this.ChangeSignButton_Click );
      this.ChangeSignButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.ChangeSignButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // DecimalButton
      // 
      this.DecimalButton.BackColor = System.Drawing.Color.Transparent;
      this.DecimalButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.DecimalButton.Font = new System.Drawing.Font( "Lucida Console", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)) );
      this.DecimalButton.ForeColor = System.Drawing.Color.MidnightBlue;
      this.DecimalButton.Location = new System.Drawing.Point( 80, 72 );
      this.DecimalButton.Name = "DecimalButton";
      this.DecimalButton.Size = new System.Drawing.Size( 27, 18 );
      this.DecimalButton.TabIndex = 49;
      this.DecimalButton.Text = ".";
      this.ButtonToolTips.SetToolTip( this.DecimalButton, "Decimal Separator" );
      this.DecimalButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.DecimalButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.DecimalButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // EqualsButton
      // 
      this.EqualsButton.BackColor = System.Drawing.Color.Transparent;
      this.EqualsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.EqualsButton.Font = new System.Drawing.Font( "Lucida Console", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)) );
      this.EqualsButton.ForeColor = System.Drawing.Color.MidnightBlue;
      this.EqualsButton.Location = new System.Drawing.Point( 106, 72 );
      this.EqualsButton.Name = "EqualsButton";
      this.EqualsButton.Size = new System.Drawing.Size( 27, 18 );
      this.EqualsButton.TabIndex = 50;
      this.EqualsButton.Text = "=";
      this.ButtonToolTips.SetToolTip( this.EqualsButton, "Equals" );
      this.EqualsButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.EqualsButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.EqualsButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // ExpressionButton
      // 
      this.ExpressionButton.BackColor = System.Drawing.SystemColors.Info;
      this.ExpressionButton.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.ExpressionButton.Enabled = false;
      this.ExpressionButton.ForeColor = System.Drawing.SystemColors.InfoText;
      this.ExpressionButton.Location = new System.Drawing.Point( 0, 92 );
      this.ExpressionButton.Name = "ExpressionButton";
      this.ExpressionButton.Size = new System.Drawing.Size( 133, 28 );
      this.ExpressionButton.TabIndex = 51;
      // 
      // OneButton
      // 
      this.OneButton.BackColor = System.Drawing.Color.Transparent;
      this.OneButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.OneButton.Font = new System.Drawing.Font( "Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)) );
      this.OneButton.ForeColor = System.Drawing.Color.RoyalBlue;
      this.OneButton.Location = new System.Drawing.Point( 28, 54 );
      this.OneButton.Name = "OneButton";
      this.OneButton.Size = new System.Drawing.Size( 27, 18 );
      this.OneButton.TabIndex = 43;
      this.OneButton.Text = "1";
      this.OneButton.Click += new System.EventHandler( this.AnyButton_Click );
      this.OneButton.MouseEnter += new System.EventHandler( this.AnyButton_MouseEnter );
      this.OneButton.MouseLeave += new System.EventHandler( this.AnyButton_MouseLeave );
      // 
      // CalculatorPanel
      // 
      this.Controls.AddRange( new System.Windows.Forms.Control[] {
            this.DivideButton,
            this.CloseParButton,
            this.EqualsButton,
            this.AddButton,
            this.SubstractButton,
            this.Button4,
            this.Button3,
            this.Button2,
            this.MultiplyButton,
            this.ClearButton,
            this.OpenParButton,
            this.ExpressionButton,
            this.DecimalButton,
            this.ChangeSignButton,
            this.ZeroButton,
            this.ThreeButton,
            this.TwoButton,
            this.OneButton,
            this.SixButton,
            this.FiveButton,
            this.FourButton,
            this.NineButton,
            this.EightButton,
            this.SevenButton,
            this.BackButton,
            this.MemoryClearButton} );
      this.Font = new System.Drawing.Font( "Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)) );
      this.Name = "CalculatorPanel";
      this.Size = new System.Drawing.Size( 133, 120 );
      this.ResumeLayout( false );

    }

    public void Show()
    {
      // Requires the editor to be on a form and to have a Parent. Its position is mapped from the
      // parent's coordinates to screen, then to form client coordinates, because the panel is
      // added to the form itself.
      Form parentForm = m_calculator.FindForm();
      Point location = parentForm.PointToClient( m_calculator.Parent.PointToScreen( m_calculator.Location ) );

      // X positioning.
      if( ( location.X + this.Width ) > parentForm.ClientSize.Width )
      {
        // Right-aligns to the form edge; e.g. form width 300, editor X 250, panel width 133: 383 >
        // 300, so X becomes 167.
        location.X = parentForm.ClientSize.Width - this.Width;
      }

      // Y positioning.
      if( ( location.Y + ( (Control)m_calculator ).Height + this.Height ) > parentForm.ClientSize.Height )
      {
        // Compares the space above the editor with the space below it. E.g. form height 400,
        // editor Y 350 and height 20, panel 120: 490 > 400, and 350 > 30, so Y becomes 230. If the
        // space below is larger, the panel goes below even when it overflows.
        if( location.Y > parentForm.ClientSize.Height - ( (Control)m_calculator ).Height - location.Y )
        {
          // Calculator displayed on top.
          location.Y -= this.Height;
        }
        else
        {
          location.Y += ( (Control)m_calculator ).Height;
        }
      }
      else
      {
        location.Y += ( (Control)m_calculator ).Height;
      }

      this.Location = location;

      parentForm.Controls.Add( this );
      this.BringToFront();
      base.Show();
    }

    public void Hide()
    {
      base.Hide();
    }

    /// <summary>
    /// The disabled, bottom-docked ExpressionButton serves as the display line.
    /// </summary>
    public void SetExpression( string expression )
    {
      ExpressionButton.Text = expression;
    }

    /// <summary>
    /// Finds the first Button child, in Controls order, whose Text matches the caption exactly; if
    /// none matches, nothing happens.
    /// </summary>
    public void FlashButton( string caption )
    {
      foreach( Control c in this.Controls )
      {
        if( c is System.Windows.Forms.Button && c.Text == caption )
        {
          FlashButton( c );
          break;
        }
      }
    }

    protected void FlashButton( Control Button )
    {
      ( (Xceed.Grid.Controls.ThemedButton)Button ).SimulatePush();
    }

    private void ClearButton_Click( object sender, System.EventArgs e )
    {
      m_calculator.SendKey( (char)27 );   // ESC key
    }

    private void BackButton_Click( object sender, System.EventArgs e )
    {
      m_calculator.SendKey( (char)8 ); // BACKSPACE key
    }

    private void AnyButton_Click( object sender, System.EventArgs e )
    {
      // Sends the first character of the caption, so digits, operators, parentheses and "." reach
      // the editor as those same characters.
      m_calculator.SendKey( ( (System.Windows.Forms.Button)sender ).Text[ 0 ] );
    }

    private void ChangeSignButton_Click( object sender, System.EventArgs e )
    {
      m_calculator.SendKey( '±' );
    }

    private void AnyButton_MouseEnter( object sender, System.EventArgs e )
    {
      Control control = (System.Windows.Forms.Button)sender;

      // Update repaints at once instead of waiting for the next paint. After the first leave, the
      // back color is Control, not the Transparent set at creation.
      control.BackColor = SystemColors.ControlDark;
      control.Update();
    }

    private void AnyButton_MouseLeave( object sender, System.EventArgs e )
    {
      Control control = (System.Windows.Forms.Button)sender;

      control.BackColor = System.Drawing.SystemColors.Control;
      control.Update();
    }

    /// <summary>
    /// The four memory buttons send the lowercase letters named in their tooltips: r, s, a and g.
    /// </summary>
    private void MemoryClearButton_Click( object sender, System.EventArgs e )
    {
      m_calculator.SendKey( 'r' );
    }

    private void Button2_Click( object sender, System.EventArgs e )
    {
      m_calculator.SendKey( 's' );
    }

    private void Button3_Click( object sender, System.EventArgs e )
    {
      m_calculator.SendKey( 'a' );
    }

    private void Button4_Click( object sender, System.EventArgs e )
    {
      m_calculator.SendKey( 'g' );
    }

    internal class NotSelectableButton : Grid.Controls.ThemedButton
    {
      /// <summary>
      /// Null when built with the parameterless constructor; DefaultTheme then uses the system
      /// theme.
      /// </summary>
      private CalculatorPanel m_calculatorPanel = null;

      public NotSelectableButton( CalculatorPanel panel )
      {
        this.SetStyle( ControlStyles.Selectable, false );
        m_calculatorPanel = panel;
      }

      public NotSelectableButton()
      {
        this.SetStyle( ControlStyles.Selectable, false );
      }

      protected internal override Xceed.UI.Theme DefaultTheme
      {
        get
        {
          if( m_calculatorPanel != null )
            return m_calculatorPanel.Theme;
          else
            return ThemeCache.System;
        }
      }
    }
  }
}
