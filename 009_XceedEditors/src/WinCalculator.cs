#pragma warning disable 0419, 1584, 1591

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Xceed.UI;

namespace Xceed.Editors
{
	/// <summary>
	/// Represents a Windows calculator control.
	/// </summary>
	[
	Designer( "Xceed.Editors.Design.WinCalculatorDesigner,Xceed.Editors.Design" )
	]
	[
	ToolboxItem( true ),
	ToolboxBitmap( typeof( WinCalculator ) )
	]
	public class WinCalculator : ThemedControl, ICloneable, ISupportIntegralResizing
	{
		// CONSTANTS

    internal static readonly System.Type WinCalculatorType = typeof( WinCalculator );
		internal static readonly int ColCount = 5;
		internal static readonly int RowCount = 5;
		internal static readonly int UIBorderSize = 2;
		internal static readonly int Fixed3DBorderSize = 2;
		internal static readonly int FixedSingleBorderSize = 1;
		internal static readonly int FormulaBoxMarginSize = 1;

		// PROPERTY DECLARATIONS

		static readonly object BorderStylePropertyKey = new object();

		static readonly object ButtonHeightPropertyKey = new object();
		static readonly object ButtonHeightChangedEventKey = new object();

		static readonly object ButtonWidthPropertyKey = new object();
		static readonly object ButtonWidthChangedEventKey = new object();

		static readonly object DivisionByZeroTextPropertyKey = new object();

		static readonly object FormatProviderPropertyKey = new object();

		static readonly object OverflowErrorTextPropertyKey = new object();

		static readonly object ButtonClickedEventKey = new object();

		static readonly object ErrorEventKey = new object();

		static readonly object FunctionExecutedEventKey = new object();

		static readonly object CurrentNumberChangedEventKey = new object();

		static readonly object FormulaBoxUpdatedEventKey = new object();

    static readonly object IntegralHeightPropertyKey = new object();
    static readonly object IntegralWidthPropertyKey = new object();

    /// <summary>
    /// Any state other than NoError blocks every function except Clear in ExecuteFunction.
    /// </summary>
    internal enum CalculatorStates : int
		{
			NoError,
			Overflow,
			DivisionByZero
		}

		private CalculatorButtonStyleList m_buttonStyles;
		private FormulaBoxAppearance m_formulaBox;
		private WinTextBox m_formulaTextBox;
		private WinCalculatorPanel m_winCalculatorPanel;
		private int m_borderThickness;

		private StringBuilder m_inputCharsCompilation;
		private ExpressionBuilder m_builder;
		private string m_number;
		private BigDouble m_inMemoryNumber;

		private CalculatorStates m_calcState;

		private bool m_numberInProgress;
		private bool m_parenthesisJustClosed;
		private bool m_clearOnNextDigit;
		private bool m_equalPending;

		[EditorBrowsable( EditorBrowsableState.Never )]
		public WinCalculator( Type callerType )
		{
			this.Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WinCalculator"/> class.
		/// </summary>
		public WinCalculator()
		{
			this.Initialize();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WinCalculator"/> for design-time purpose.
		/// </summary>
		/// <param name="template">Another instance of <see cref="WinCalculator"/> to use as a template.</param>
		protected WinCalculator( WinCalculator template )
			: base( template )
		{
			m_borderThickness = template.m_borderThickness;
			m_clearOnNextDigit = template.m_clearOnNextDigit;
			m_equalPending = template.m_equalPending;
			m_inMemoryNumber = template.m_inMemoryNumber;
			m_number = template.m_number;
			m_numberInProgress = template.m_numberInProgress;
			m_calcState = template.m_calcState;
			m_parenthesisJustClosed = template.m_parenthesisJustClosed;

			// Children are found by position, so the base copy must hold them in the template's
			// order for the same index to find the clone's panel and formula box.
			int index = template.Controls.IndexOf( template.m_winCalculatorPanel );
			if( index >= 0 )
				m_winCalculatorPanel = base.Controls[index] as WinCalculatorPanel;

			index = template.Controls.IndexOf( template.m_formulaTextBox );
			if( index >= 0 )
				m_formulaTextBox = base.Controls[index] as WinTextBox;

			m_formulaBox = new FormulaBoxAppearance( template.m_formulaBox, this );

			m_buttonStyles = new CalculatorButtonStyleList();
			for( int styleCount = template.m_buttonStyles.Count, styleIndex = 0; styleIndex < styleCount; styleIndex++ )
			{
				CalculatorFunctions function = (CalculatorFunctions)styleIndex; 
				CalculatorButtonStyle buttonStyle = template.m_buttonStyles[function];

				// Each copied style is paired with the clone's button at the same panel index as
				// the template's button.
				index = template.m_winCalculatorPanel.Controls.IndexOf( buttonStyle.ParentWinCalculatorButton );
				m_buttonStyles.AddButtonStyle( new CalculatorButtonStyle( template.m_buttonStyles[function], (m_winCalculatorPanel.Controls[index] as WinCalculatorButton) ) );
			}

			if( template.m_inputCharsCompilation != null )
				m_inputCharsCompilation = new StringBuilder( template.m_inputCharsCompilation.ToString() );

			m_builder = new ExpressionBuilder( template.m_builder );
		}

		private void Initialize()
		{
			m_inputCharsCompilation = new StringBuilder();
			m_builder = new ExpressionBuilder();

			m_number = string.Empty;
			m_inMemoryNumber = BigDouble.Zero;

			this.SuspendLayout();

			SetStyle( ControlStyles.ResizeRedraw | ControlStyles.FixedWidth | ControlStyles.FixedHeight | ControlStyles.SupportsTransparentBackColor, true );

			base.CausesValidation = false;

			m_buttonStyles = new CalculatorButtonStyleList();

			
			m_formulaTextBox = new WinTextBox( typeof( WinCalculator ), EnhancedBorderStyle.UIStyle );
			m_formulaTextBox.AutoScroll = true;
			m_formulaTextBox.Height = 17;

			TextBoxArea textArea = m_formulaTextBox.TextBoxArea;
			textArea.CanSelect = false; // Hide all the selection issues
			textArea.ReadOnly = true;
			textArea.HideCaret = true;
			textArea.GotFocus += new EventHandler( this.formulaTextBoxArea_GotFocus );

			m_winCalculatorPanel = new WinCalculatorPanel( typeof( WinCalculator ) );
			m_winCalculatorPanel.SuspendLayout();
			base.Controls.Add( m_winCalculatorPanel );
			m_winCalculatorPanel.AddButtonsToPanel();
			m_winCalculatorPanel.ResumeLayout( false );

			this.InitTrappedCharsCompilation();

			m_formulaBox = new FormulaBoxAppearance( this );

			// Thickness is cached here and recomputed only by the BorderStyle setter. Layout and
			// snapping read the cached value.
			m_borderThickness = this.GetBorderThickness();

			// The text box is not yet in Controls, but SetBoundsCore already snaps this size: with
			// the UIStyle border of 2, a width of 135 becomes 134.
			base.Size = new System.Drawing.Size( RecalculateWidth( 135 ), RecalculateHeight( 110 ) );

			base.Controls.Add( m_formulaTextBox );

			this.ResumeLayout( false );
		}

		#region Public Properties

		/// <summary>
		/// Gets or sets the border style.
		/// Can be one of the following values: 
		/// UIStyle, Fixed3D, FixedSingle. The default
		/// value is UIStyle.
		/// UIStyle: The border is painted to respect
		/// the Xceed theme being applied.
		/// Fixed3D: A 3d border with gradient colors.
		/// FixedSingle: A simple single line black border.
		/// </summary>
		public EnhancedBorderStyle BorderStyle
		{
			get
			{
				object borderStyle = this.GetPropertyValue( BorderStylePropertyKey );

				if( borderStyle == null )
					return this.DefaultBorderStyle;

				return (EnhancedBorderStyle)borderStyle;
			}
			set
			{
				if( value == this.DefaultBorderStyle )
				{
					this.ResetBorderStyle();
				}
				else
				{
					// The stored value is null until the first set, so Equals is false then and
					// the style is stored. Setting the same non-default style again returns before
					// any resize.
					if( value.Equals( this.GetPropertyValue( BorderStylePropertyKey ) ) )
						return;

					base.Properties[ BorderStylePropertyKey ] = value;
				}

				// The border sits on both sides, so the control grows or shrinks by twice the
				// change in thickness. Going from UIStyle (2) to FixedSingle (1) gives diff = -2
				// on both width and height. This also runs after a reset to the default, so
				// returning to the default resizes too.
				int oldThickness = m_borderThickness;
				m_borderThickness = this.GetBorderThickness();
				int diff = ( m_borderThickness - oldThickness ) * 2 ;
				int width = base.Bounds.Width + diff;
				int height = base.Bounds.Height + diff;

				this.Invalidate( base.ClientRectangle, false );
				base.SetBounds( base.Bounds.X, base.Bounds.Y, width, height );
			}
		}

		/// <summary>
		/// Restores the default BorderStyle setting.
		/// </summary>
		public void ResetBorderStyle()
		{
			if( this.IsPropertyDefined( BorderStylePropertyKey ) )
				this.RemovePropertyValue( BorderStylePropertyKey );
		}

		/// <summary>
		/// Gets the default value for the BorderStyle property.  
		/// </summary>
		protected virtual EnhancedBorderStyle DefaultBorderStyle
		{
			get
			{
				return EnhancedBorderStyle.UIStyle;
			}
		}

		internal bool ShouldSerializeBorderStyle()
		{
			return this.IsPropertyDefined( BorderStylePropertyKey );
		}

		/// <summary>
		/// The height, in pixels, of the WinCalculator's buttons.
		/// </summary>
		[
		Description( "The height, in pixels, of the WinCalculator's buttons." ),
		Category( "Appearance" )
		]
		public int ButtonHeight
		{
			get
			{
				object height = this.GetPropertyValue( ButtonHeightPropertyKey );

				if( height != null )
					return (int)height;

				return this.DefaultButtonHeight;
			}
			set
			{
				if( value.Equals( this.GetPropertyValue( ButtonHeightPropertyKey ) ) )
					return;

				// The setter has no default check, so storing a value equal to the fitted default
				// still marks the property as set and serialized. ButtonHeightChanged is raised
				// even when the layout call is skipped.
				base.Properties[ ButtonHeightPropertyKey ] = value;
				// Will only force the layout if the layout is not already running
				if( ! m_winCalculatorPanel.PerformingLayout )
					m_winCalculatorPanel.PerformLayout();
				this.OnButtonHeightChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Gets the default value for the ButtonHeight property.
		/// </summary>
		protected virtual int DefaultButtonHeight
		{
			get
			{
				// The default follows the panel's current fitted size, so it can change after each
				// layout.
				return m_winCalculatorPanel.GetFittedButtonHeight();
			}
		}

		/// <summary>
		/// Restores the default ButtonHeight setting.
		/// </summary>
		public void ResetButtonHeight()
		{
			if( this.IsPropertyDefined( ButtonHeightPropertyKey ) )
			{
				base.RemovePropertyValue( ButtonHeightPropertyKey );
				m_winCalculatorPanel.PerformLayout();
				this.OnButtonHeightChanged( EventArgs.Empty );
			}
		}

		internal bool ShouldSerializeButtonHeight()
		{
			return this.IsPropertyDefined( ButtonHeightPropertyKey );
		}

		/// <summary>
		/// Raised when the value of the ButtonHeight property is changed
		/// </summary>
		[
		Description( "Raised when the value of the ButtonHeight property is changed" ),
		Category( "Property Changed" )
		]
		public event EventHandler ButtonHeightChanged
		{
			add
			{
				base.Events.AddHandler( ButtonHeightChangedEventKey, value );
			}
			remove
			{
				base.Events.RemoveHandler( ButtonHeightChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the <see cref="E:ButtonHeightChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnButtonHeightChanged( EventArgs e )
		{
			base.RaiseEvent( ButtonHeightChangedEventKey, e );
		}

		/// <summary>
		/// The width, in pixels, of the WinCalculator's buttons.
		/// </summary>
		[
		Description( "The width, in pixels, of the WinCalculator's buttons." ),
		Category( "Appearance" )
		]
		public int ButtonWidth
		{
			get
			{
				object width = this.GetPropertyValue( ButtonWidthPropertyKey );

				if( width != null )
					return (int)width;

				return this.DefaultButtonWidth;
			}
			set
			{
				if( value.Equals( this.GetPropertyValue( ButtonWidthPropertyKey ) ) )
					return;

				base.Properties[ ButtonWidthPropertyKey ] = value;
				// Will only force the layout if the layout is not already running
				if( ! m_winCalculatorPanel.PerformingLayout )
					m_winCalculatorPanel.PerformLayout();
				this.OnButtonWidthChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Gets the default value for the ButtonWidth property.
		/// </summary>
		protected virtual int DefaultButtonWidth
		{
			get
			{
				return m_winCalculatorPanel.GetFittedButtonWidth();
			}
		}

		/// <summary>
		/// Restores the default ButtonWidth setting.
		/// </summary>
		public void ResetButtonWidth()
		{
			if( this.IsPropertyDefined( ButtonWidthPropertyKey ) )
			{
				base.RemovePropertyValue( ButtonWidthPropertyKey );
				m_winCalculatorPanel.PerformLayout();
				this.OnButtonWidthChanged( EventArgs.Empty );
			}
		}

		internal bool ShouldSerializeButtonWidth()
		{
			return this.IsPropertyDefined( ButtonWidthPropertyKey );
		}

		/// <summary>
		/// Raised when the value of the ButtonWidth property is changed
		/// </summary>
		[
		Description( "Raised when the value of the ButtonWidth property is changed" ),
		Category( "Property Changed" )
		]
		public event EventHandler ButtonWidthChanged
		{
			add
			{
				base.Events.AddHandler( ButtonWidthChangedEventKey, value );
			}
			remove
			{
				base.Events.RemoveHandler( ButtonWidthChangedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the <see cref="E:ButtonWidthChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnButtonWidthChanged( EventArgs e )
		{
			base.RaiseEvent( ButtonWidthChangedEventKey, e );
		}

		/// <summary>
		/// The styles of the buttons in the WinCalculator control.
		/// </summary>
		[
		Description( "The styles of the buttons in the WinCalculator control." ),
		Category( "Appearance" ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		Editor( typeof( ArrayEditor ), typeof( ArrayEditor ) )
		]
		public CalculatorButtonStyleList ButtonStyles
		{
			get
			{
				return m_buttonStyles;
			}
		}

		/// <summary>
		/// The text that is displayed in the WinCalculator's formula box when a division by zero occurs.
		/// </summary>
		[
		Description( "The text that is displayed in the WinCalculator's formula box when a division by zero occurs." ),
		Category( "Appearance" )
		]
		public string DivisionByZeroText
		{
			get
			{
				object divisionByZeroText = this.GetPropertyValue( DivisionByZeroTextPropertyKey );

				if( divisionByZeroText != null )
					return (string)divisionByZeroText;

				return this.DefaultDivisionByZeroText;
			}
			set
			{
				// Setting the default text removes the override rather than storing it, so
				// ShouldSerialize stays false.
				if( value == this.DefaultDivisionByZeroText )
				{
					this.ResetDivisionByZeroText();
				}
				else
				{
					if( value.Equals( this.GetPropertyValue( DivisionByZeroTextPropertyKey ) ) )
						return;

					base.Properties[ DivisionByZeroTextPropertyKey ] = value;
				}
			}
		}

		/// <summary>
		/// Gets the default value for the DivisionByZeroText property.
		/// </summary>
		protected virtual string DefaultDivisionByZeroText
		{
			get
			{
				return "( Division by zero )";
			}
		}

		/// <summary>
		/// Restores the default DivisionByZeroText setting.
		/// </summary>
		public void ResetDivisionByZeroText()
		{
			if( this.IsPropertyDefined( DivisionByZeroTextPropertyKey ) )
				this.RemovePropertyValue( DivisionByZeroTextPropertyKey );
		}

		internal bool ShouldSerializeDivisionByZeroText()
		{
			return this.IsPropertyDefined( DivisionByZeroTextPropertyKey );
		}

		/// <summary>
		/// The format information used for string conversion.
		/// </summary>
		[
		Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public IFormatProvider FormatProvider
		{
			get
			{
				object formatProvider = this.GetPropertyValue( FormatProviderPropertyKey );

				if( formatProvider != null )
					return (IFormatProvider)formatProvider;

				return this.DefaultFormatProvider;
			}
			set
			{
				if( value == this.DefaultFormatProvider )
				{
					this.ResetFormatProvider();
				}
				else
				{
					if( value.Equals( this.GetPropertyValue( FormatProviderPropertyKey ) ) )
						return;

					base.Properties[ FormatProviderPropertyKey ] = value;
				}
			}
		}

		/// <summary>
		/// Gets the default value for the FormatProvider property.
		/// </summary>
		protected virtual IFormatProvider DefaultFormatProvider
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Restores the default FormatProvider setting.
		/// </summary>
		public void ResetFormatProvider()
		{
			if( this.IsPropertyDefined( FormatProviderPropertyKey ) )
				this.RemovePropertyValue( FormatProviderPropertyKey );
		}

		internal NumberFormatInfo NumberFormatInfo
		{
			get
			{
				// With no provider set, GetInstance(null) returns the current culture's format, so
				// parsing and display follow the thread culture.
				return NumberFormatInfo.GetInstance( this.FormatProvider );
			}
		}

		/// <summary>
		/// The WinCalculator's forumla box.
		/// </summary>
		[
		Description( "The WinCalculator's forumla box." ),
		Category( "Appearance" ),
		TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content )
		]
		public FormulaBoxAppearance FormulaBox
		{
			get
			{
				return m_formulaBox;
			}
		}

		/// <summary>
		/// The text that is displayed when the result of a mathematical equation overflows.
		/// </summary>
		[
		Description( "The text that is displayed when the result of a mathematical equation overflows." ),
		Category( "Appearance" )
		]
		public string OverflowErrorText
		{
			get
			{
				object overflowErrorText = this.GetPropertyValue( OverflowErrorTextPropertyKey );

				if( overflowErrorText != null )
					return (string)overflowErrorText;

				return this.DefaultOverflowErrorText;
			}
			set
			{
				if( value == this.DefaultOverflowErrorText )
				{
					this.ResetOverflowErrorText();
				}
				else
				{
					if( value.Equals( this.GetPropertyValue( OverflowErrorTextPropertyKey ) ) )
						return;

					base.Properties[ OverflowErrorTextPropertyKey ] = value;
				}
			}
		}

		/// <summary>
		/// Gets the default value for the OverflowErrorText property.
		/// </summary>
		protected virtual string DefaultOverflowErrorText
		{
			get
			{
				return "( Overflow )";
			}
		}

		/// <summary>
		/// Restores the default OverflowErrorText setting.
		/// </summary>
		public void ResetOverflowErrorText()
		{
			if( this.IsPropertyDefined( OverflowErrorTextPropertyKey ) )
				this.RemovePropertyValue( OverflowErrorTextPropertyKey );
		}

		internal bool ShouldSerializeOverflowErrorText()
		{
			return this.IsPropertyDefined( OverflowErrorTextPropertyKey );
		}

		/// <summary>
		/// Gets the Text.
		/// </summary>
		[
		Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public override string Text
		{
			get
			{
				if( m_formulaTextBox == null )
					return string.Empty;

				return m_formulaTextBox.Text;
			}

			// Does nothing
			set
			{
			}
		}

		#endregion

		# region Public Events

		/// <summary>
		/// Raised when a button is clicked.
		/// </summary>
		[
		Description( "Raised when a button is clicked." ),
		Category( "Action" )
		]
		public event CalculatorFunctionEventHandler ButtonClicked
		{
			add
			{
				base.Events.AddHandler( ButtonClickedEventKey, value );
			}
			remove
			{
				base.Events.RemoveHandler( ButtonClickedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the <see cref="E:ButtonClicked"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnButtonClicked( CalculatorFunctionEventArgs e )
		{
			base.RaiseEvent( ButtonClickedEventKey, e );
		}

		internal void RaiseButtonClickedEvent( CalculatorFunctionEventArgs e )
		{
			this.OnButtonClicked( e );
		}

		/// <summary>
		/// Raised when a mathematical error occurs.
		/// </summary>
		[
		Description( "Raised when a mathematical error occurs." ),
		Category( "Data" )
		]
		public event CalculatorErrorEventHandler Error
		{
			add
			{
				base.Events.AddHandler( ErrorEventKey, value );
			}
			remove
			{
				base.Events.RemoveHandler( ErrorEventKey, value );
			}
		}

		/// <summary>
		/// Raises the <see cref="E:Error"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnError( CalculatorErrorEventArgs e )
		{
			base.RaiseEvent( ErrorEventKey, e );
		}

		private void ManageOverflow()
		{
			// The state is set before the number is cleared, so CurrentNumberChanged handlers
			// already see Overflow. The following UpdateFormulaBox then shows OverflowErrorText.
			m_calcState = CalculatorStates.Overflow;

			this.CurrentNumber = string.Empty;
			m_numberInProgress = false;

			m_builder.Reset();

			this.OnError( new CalculatorErrorEventArgs( CalculatorErrors.Overflow ) );
		}

		private void ManageDivisionByZero()
		{
			m_calcState = CalculatorStates.DivisionByZero;

			this.CurrentNumber = string.Empty;
			m_numberInProgress = false;

			m_builder.Reset();

			this.OnError( new CalculatorErrorEventArgs( CalculatorErrors.DivisionByZero ) );
		}

		/// <summary>
		/// Raised when a mathematical function is executed either through user interaction or through code set at runtime.
		/// </summary>
		[
		Description( "Raised when a mathematical function is executed either through user interaction or through code set at runtime." ),
		Category( "Action" )
		]
		public event CalculatorFunctionEventHandler FunctionExecuted
		{
			add
			{
				base.Events.AddHandler( FunctionExecutedEventKey, value );
			}
			remove
			{
				base.Events.RemoveHandler( FunctionExecutedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the <see cref="E:FunctionExecuted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnFunctionExecuted( CalculatorFunctionEventArgs e )
		{
			base.RaiseEvent( FunctionExecutedEventKey, e );
		}

		#region Non-public Events

		internal event EventHandler CurrentNumberChanged
		{
			add
			{
				base.Events.AddHandler( CurrentNumberChangedEventKey, value );
			}
			remove
			{
				base.Events.RemoveHandler( CurrentNumberChangedEventKey, value );
			}
		}

		internal event EventHandler FormulaBoxUpdated
		{
			add
			{
				base.Events.AddHandler( FormulaBoxUpdatedEventKey, value );
			}
			remove
			{
				base.Events.RemoveHandler( FormulaBoxUpdatedEventKey, value );
			}
		}

		/// <summary>
		/// Raises the <see cref="E:FormulaBoxUpdated"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnFormulaBoxUpdated( EventArgs e )
		{
			base.RaiseEvent( FormulaBoxUpdatedEventKey, e );
		}

		#endregion

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a duplicate copy of this object.
		/// </summary>
		/// <returns>An object that represents a duplicate copy of the <see cref="T:Xceed.Editors.WinCalculator"/> instance.</returns>
		public virtual object Clone()
		{
			return new WinCalculator( this );
		}

		#region Virtual Overrides

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.KeyDown"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.KeyEventArgs"/> that contains the event data.</param>
		protected override void OnKeyDown( KeyEventArgs e )
		{
			base.OnKeyDown( e );

			if( e.Handled )
				return;

			switch( e.KeyCode )
			{
				// Standard Windows bindings
				case Keys.Insert:
					// Shift+Insert pastes and Ctrl+Insert copies, alongside Ctrl+V and Ctrl+C
					// below.
					if( e.Shift )
					{
						e.Handled = true;
						this.Paste();
					}
					else if( e.Control )
					{
						e.Handled = true;
						this.Copy();
					}

					break;

				case Keys.V:
					if( e.Control )
					{
						e.Handled = true;
						this.Paste();
					}
					break;

				case Keys.C:
					if( e.Control )
					{
						e.Handled = true;
						this.Copy();
					}
					break;
			}
		}

		private void Copy()
		{
			// Passing true keeps the text on the clipboard after the application exits. The text
			// copied is whatever the formula box shows, including an error message.
			Clipboard.SetDataObject( this.Text, true );
		}

		private void Paste()
		{
			string text = string.Empty;
			try
			{
				// Clipboard access can fail while another process holds it, and any failure
				// abandons the paste. GetData returns null when no string is present, and then
				// nothing is pasted.
				IDataObject data = Clipboard.GetDataObject();
				text = (string)data.GetData( "System.String" );
			}
			catch
			{
				return;
			}

			if( text != null )
				this.Paste( text );
		}

		internal void Paste( string clipboardContent )
		{
			for( int i = 0; i < clipboardContent.Length; i++ )
			{
				CalculatorFunctions function = this.GetFunctionByKey( clipboardContent[i] );

				// An unmapped character ends the paste, and the characters before it stay applied.
				// With no key mapped to 'a', "12a3" enters only 12.
				if( function == (CalculatorFunctions)( -1 ) )
					return;

				try
				{
					// We might throw an exception if we try to divide by zero.
					// In this case, stop pasting the clipboard content.
					this.ExecuteFunction( function, false, false );
				}
				catch
				{
					// Any exception, including the InvalidOperationException for a disabled
					// function or for a key pressed while in error, stops the paste at that
					// character without undoing the earlier ones.
					break;
				}
			}
		}
		
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>The value.</returns>
		public object GetValue( Type type )
		{
			return this.GetValue( type, this.NumberFormatInfo );
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="provider">An instance of <see cref="IFormatProvider"/> that is used to format the value.</param>
		/// <returns>The value.</returns>
		public object GetValue( Type type, IFormatProvider provider )
		{
			// Reading the value first evaluates any pending expression through
			// ExecuteFunctionCore. This changes the calculator state and the formula box, but
			// bypasses the Enabled and error-state checks and raises no FunctionExecuted.
			// Convert.ChangeType then converts the resulting expression string using the given
			// provider.
			this.ExecuteFunctionCore( CalculatorFunctions.Equal );
			return Convert.ChangeType( this.Expression, type, provider );
		}

		/// <summary>
		/// Gets the significant.
		/// </summary>
		/// <param name="significant">The significant.</param>
		/// <param name="exponent">The exponent.</param>
		public void GetValue( out decimal significant, out int exponent )
		{
			this.ExecuteFunctionCore( CalculatorFunctions.Equal );

			BigDouble bigDouble = BigDouble.Parse( this.Expression, this.NumberFormatInfo );

			significant = bigDouble.Significant;
			exponent = bigDouble.Exponent;
		}

		/// <summary>
		/// Gets the significant.
		/// </summary>
		/// <param name="significant">The significant.</param>
		/// <param name="exponent">The exponent.</param>
		/// <param name="provider">An instance of <see cref="IFormatProvider"/> that is used to format the value.</param>
		public void GetValue( out decimal significant, out int exponent, IFormatProvider provider )
		{
			this.ExecuteFunctionCore( CalculatorFunctions.Equal );

			BigDouble bigDouble = BigDouble.Parse( this.Expression, provider );

			significant = bigDouble.Significant;
			exponent = bigDouble.Exponent;
		}

		internal string GetValueRepresentation( IFormatProvider formatProvider )
		{
			// Parses with the control's own number format and formats with the caller's,
			// converting between cultures. Unlike GetValue it does not evaluate first, so it
			// parses whatever Expression currently holds.
			NumberFormatInfo nfi = NumberFormatInfo.GetInstance( formatProvider );

			return BigDouble.Parse( this.Expression, this.NumberFormatInfo ).ToString( nfi );
		}

		/// <summary>
		/// Sets the default value.
		/// </summary>
		/// <param name="d">The double value.</param>
		public void SetValue( double d )
		{
			// SetValue discards the pending expression. InsertValue on its own keeps the
			// expression and replaces only the number being typed.
			m_builder.Reset();

			this.InsertValue( d );
		}

		/// <summary>
		/// Sets the default value.
		/// </summary>
		/// <param name="d">The decimal value.</param>
		public void SetValue( decimal d )
		{
			m_builder.Reset();

			this.InsertValue( d );
		}

		/// <summary>
		/// Sets the the default value.
		/// </summary>
		/// <param name="significant">The decimal significant portion of the value.</param>
		/// <param name="exponent">The exponent of the value.</param>
		public void SetValue( decimal significant, int exponent )
		{
			m_builder.Reset();

			this.InsertValue( significant, exponent );
		}

		/// <summary>
		/// Sets the default value.
		/// </summary>
		/// <param name="l">The long integer value.</param>
		public void SetValue( long l )
		{
			m_builder.Reset();

			this.InsertValue( l );
		}

		internal void SetValue( BigDouble bigDouble )
		{
			m_builder.Reset();

			this.InsertValue( bigDouble );
		}

		/// <summary>
		/// Inserts the value.
		/// </summary>
		/// <param name="d">The double value.</param>
		public void InsertValue( double d )
		{
			// Formatted with the control's number format so that CompleteNumber can parse it back
			// with the same format.
			string s = d.ToString( this.NumberFormatInfo );

			this.InsertValueCore( s );

			this.UpdateFormulaBox();
		}

		/// <summary>
		/// Inserts the value.
		/// </summary>
		/// <param name="d">The decimal value.</param>
		public void InsertValue( decimal d )
		{
			string s = d.ToString( this.NumberFormatInfo );

			this.InsertValueCore( s );

			this.UpdateFormulaBox();
		}

		/// <summary>
		/// Inserts the value.
		/// </summary>
		/// <param name="significant">The decimal significant of the value.</param>
		/// <param name="exponent">The exponent.</param>
		public void InsertValue( decimal significant, int exponent )
		{
			BigDouble bigDouble = new BigDouble( significant, exponent );

			string s = bigDouble.ToString( this.NumberFormatInfo );

			this.InsertValueCore( s );

			this.UpdateFormulaBox();
		}

		/// <summary>
		/// Inserts the value.
		/// </summary>
		/// <param name="l">The long integer value.</param>
		public void InsertValue( long l )
		{
			string s = l.ToString( this.NumberFormatInfo );

			this.InsertValueCore( s );

			this.UpdateFormulaBox();
		}

		internal void InsertValue( BigDouble bigDouble )
		{
			string s = bigDouble.ToString( this.NumberFormatInfo );

			this.InsertValueCore( s );

			this.UpdateFormulaBox();
		}

		/// <summary>
		/// Executes a function on the calculator.
		/// </summary>
		/// <param name="function">The function to execute.</param>
		public void ExecuteFunction( CalculatorFunctions function )
		{
			this.ExecuteFunction( function, true, false );
		}

		/// <summary>
		/// Executes a function on the calculator.
		/// </summary>
		/// <param name="function">The function to execute.</param>
		/// <param name="flashButton">A value indicating whether the button the corresponds to the function to execute must be flashed.</param>
		public void ExecuteFunction( CalculatorFunctions function, bool flashButton )
		{
			this.ExecuteFunction( function, flashButton, false );
		}

		/// <summary>
		/// Executes a function on the calculator.
		/// </summary>
		/// <param name="function">The function to execute.</param>
		/// <param name="flashButton">A value indicating whether the button the corresponds to the function to execute must be flashed.</param>
		/// <param name="forceFunction">A value indicateg whether the function must be executed even if it is disabled.</param>
		public void ExecuteFunction( CalculatorFunctions function, bool flashButton, bool forceFunction )
		{
			// After an overflow or a division by zero, only Clear is accepted. It leaves the error
			// state here and then runs the normal Clear, which resets the whole expression because
			// the error handler has already ended the number in progress.
			if( m_calcState != CalculatorStates.NoError )
			{
				if( function != CalculatorFunctions.Clear )
					throw new InvalidOperationException( "Cannot execute a function other than CalculatorFunctions.Clear when the calculator is in error." );

				m_calcState = CalculatorStates.NoError;
			}

			// forceFunction bypasses only the Enabled check, not the error-state check above.
			// FlashButton still skips a disabled button, so a forced function runs without a
			// flash.
			if( ! m_buttonStyles[ function ].Enabled && ! forceFunction )
				throw new InvalidOperationException( "An attempt was made to execute a function that is not enabled." );

			if( flashButton )
				this.FlashButton( function );

			this.ExecuteFunctionCore( function );

			this.OnFunctionExecuted( new CalculatorFunctionEventArgs( function ) );
		}

		/// <summary>
		/// Returns the width closest to the parameters specified
		/// that can be used to resize the WinCalculator without obstructing or cutting buttons.
		/// </summary>
		public int GetFittedWidth()
		{
      if( this.IsPropertyDefined( WinCalculator.ButtonWidthPropertyKey ) == false )
      {
		    return this.Width;
      }

			// A fitted width exists only when ButtonWidth was set explicitly; otherwise the
			// current width is returned. A button width of 24 with a border of 2 gives 24 * 5 + 4
			// = 124, which snapping keeps. If the formula box plus its borders is wider, that
			// width wins even though it is not snapped.
			int width = ( int ) this.GetPropertyValue( WinCalculator.ButtonWidthPropertyKey ) * WinCalculator.ColCount;
			width += ( this.m_borderThickness * 2 );
			int fittedWidth = this.RecalculateWidth( width );

			if( this.m_formulaBox.Visible )
			{
				int formulaBoxWidth = ( this.m_formulaTextBox.Width + ( this.m_borderThickness * 2 ) );

				if( formulaBoxWidth > fittedWidth )
					return formulaBoxWidth;
			}

			return fittedWidth;
		}

		/// <summary>
		/// Returns the height closest to the parameters specified
		/// that can be used to resize the WinCalculator without obstructing or cutting buttons.
		/// </summary>
		public int GetFittedHeight()
		{
      if( this.IsPropertyDefined( WinCalculator.ButtonHeightPropertyKey ) == false )
      {
        return this.Height;
      }

			// A button height of 20 with a border of 2 gives 100 + 4. The formula box height and
			// margin are added when the box is visible, and the total is then snapped.
			int height = ( int ) this.GetPropertyValue( WinCalculator.ButtonHeightPropertyKey ) * WinCalculator.RowCount;

			height += ( this.m_borderThickness * 2 );

			if( this.m_formulaBox.Visible )
			{
				height += this.m_formulaBox.Height;
				height += WinCalculator.FormulaBoxMarginSize;
			}

			return this.RecalculateHeight( height );
		}

		#endregion

		#endregion

		#region Protected Virtual Overrides

		/// <summary>
		/// Gets a value indicating whether a character maps to an input key for
		/// this control.
		/// </summary>
		/// <param name="charCode">The character to test.</param>
		/// <returns>
		/// <b>true</b> if the character should be sent directly to the control
		/// and not preprocessed; otherwise, <b>false</b>.
		/// </returns>
		protected override bool IsInputChar( char charCode )
		{
			// The compilation is stored upper-cased, so matching is case-insensitive. Returning
			// true sends the key to OnKeyPress instead of letting it be preprocessed as a dialog
			// key.
			if( m_inputCharsCompilation.ToString().IndexOf( char.ToUpper( charCode ) ) > -1 )
				return true;

			return false;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.KeyPress"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.KeyPressEventArgs"/> that contains the event data.</param>
		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			base.OnKeyPress( e );

			if( e.Handled )
				return;

			CalculatorFunctions function = this.GetFunctionByKey( e.KeyChar );

			// GetFunctionByKey returns -1 for characters that no button claims.
			if( function != (CalculatorFunctions)( -1 ) )
			{
				// Every exception is swallowed, so a disabled key, or any key other than Clear
				// while in error, has no visible effect.
				try
				{
					// We might throw an exception if we try to divide by zero.
					this.ExecuteFunction( function, true, false );
				}
				catch
				{
				}
			}
		}

		#region Disposing

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:Xceed.Editors.WinCalculator"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// We need to dispose those controls manually, because during the
				// designer cycle of Dispose in VS .NET, only the Designer performs
				// automatic disposale.

				if( m_winCalculatorPanel != null )
				{
					// Children still in Controls are disposed by the base class along with the
					// collection. Setting the fields to null also makes Text return empty and
					// stops SetBoundsCore from snapping.
					if( m_winCalculatorPanel.Parent == null )
						m_winCalculatorPanel.Dispose();

					m_winCalculatorPanel = null;
				}

				if( m_formulaTextBox != null )
				{
					if( m_formulaTextBox.Parent == null )
						m_formulaTextBox.Dispose();

					m_formulaTextBox = null;
				}
			}

			base.Dispose( disposing );
		}

		#endregion

		/// <summary>
		/// Paints the background and the border of the control.
		/// </summary>
		/// <param name="pevent">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaintBackground( System.Windows.Forms.PaintEventArgs pevent )
		{
			base.OnPaintBackground( pevent );

			switch(this.BorderStyle)
			{
				case EnhancedBorderStyle.Fixed3D:
				{
					ControlPaint.DrawBorder( 
						pevent.Graphics, 
						base.ClientRectangle, 
						SystemColors.WindowFrame, Fixed3DBorderSize, ButtonBorderStyle.Outset,
						SystemColors.WindowFrame, Fixed3DBorderSize, ButtonBorderStyle.Outset,
						SystemColors.Control, Fixed3DBorderSize, ButtonBorderStyle.Inset,
						SystemColors.Control, Fixed3DBorderSize, ButtonBorderStyle.Inset
						); 

					break;
				}

				case EnhancedBorderStyle.FixedSingle:
				{
					ControlPaint.DrawBorder( 
						pevent.Graphics, 
						base.ClientRectangle, 
						Color.Black, ButtonBorderStyle.Solid ); 

					break;
				}

				case EnhancedBorderStyle.UIStyle:
				{
					System.Drawing.Drawing2D.GraphicsContainer savedGraphics = pevent.Graphics.BeginContainer();

					try
					{
						// Excluding the inner rectangle from the clip lets the theme paint only
						// the border ring, leaving the interior to the background and the child
						// controls.
						pevent.Graphics.SetClip( Rectangle.Inflate( base.ClientRectangle, -m_borderThickness, -m_borderThickness ), System.Drawing.Drawing2D.CombineMode.Exclude );

						this.Theme.PaintTextBoxBorders( pevent.Graphics, base.ClientRectangle, new TextBoxUIState( TextBoxUIState.ThreeDimensional ), 1.0 );
					}
					finally
					{
						pevent.Graphics.EndContainer( savedGraphics );
					}
					
					break;
				}
			}
		}

		/// <summary>
		/// Sets the control to the specified bounds.
		/// </summary>
		/// <param name="x">The new <b>Left</b> property value of the control.</param>
		/// <param name="y">The new <b>Top</b> property value of the control.</param>
		/// <param name="width">The new <b>Width</b> property value of the control.</param>
		/// <param name="height">The new <b>Height</b> property value of the control.</param>
		/// <param name="specified">A bitwise combination of the <see cref="T:System.Windows.Forms.BoundsSpecified"/> values.</param>
		protected override void SetBoundsCore( int x, int y, int width, int height, BoundsSpecified specified )
		{
			// Snapping runs only while the formula text box exists; Dispose sets it to null.
			// GetPreferredHeight reads m_formulaBox, which Initialize creates before the first
			// Size assignment. Snapping a size that is already snapped returns it unchanged, so
			// repeated SetBounds calls do not drift.
			if( m_formulaTextBox != null )
			{
				width = this.RecalculateWidth( width );
				height = this.RecalculateHeight( height );
			}

			base.SetBoundsCore( x, y, width, height, specified );
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Layout"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.LayoutEventArgs"/> that contains the event data.</param>
		protected override void OnLayout( LayoutEventArgs e )
		{
			// A copy being built (template constructor) has no parts to place yet.
			if( m_formulaBox == null )
				return;

			int height = base.Bounds.Height;
			int width = base.Bounds.Width;

			int formulaBoxWidth = 0;
			int formulaBoxHeight = 0;
			int formulaBoxMarginSize = FormulaBoxMarginSize;

			if( m_formulaBox.Visible )
			{
				formulaBoxWidth = m_formulaBox.Width;
				formulaBoxHeight = m_formulaBox.Height;
			}
			else
			{
				formulaBoxMarginSize = 0;
			}

			// The panel takes the full width inside both borders and all the height left after the
			// formula box and its margin. The margin is dropped when the formula box is hidden.
			int panelWidth = width - m_borderThickness * 2;
			int panelHeight = height - formulaBoxHeight - formulaBoxMarginSize - m_borderThickness * 2;

			int formulaBoxX = 0;
			int formulaBoxY = 0;
			int panelX = 0;
			int panelY = 0;

			if( m_formulaBox.Position == FormulaBoxPositions.Bottom )
			{
				panelY = m_borderThickness;
				formulaBoxY = panelY + panelHeight + formulaBoxMarginSize;
			}
			else
			{
				formulaBoxY = m_borderThickness;
				panelY = formulaBoxY + formulaBoxHeight + formulaBoxMarginSize;
			}

			switch( m_formulaBox.HorizontalAlignment )
			{
				case HorizontalAlignment.Left:
				{
					formulaBoxX = m_borderThickness;

					break;
				}
				case HorizontalAlignment.Center:
				{
					// Centering uses the full width, which is correct because the borders are
					// equal on both sides.
					formulaBoxX = ( width - formulaBoxWidth ) / 2;

					break;
				}
				default:
				{
					// Right alignment is the default branch, so any other value also aligns right.
					// With a width of 134, a border of 2 and a formula box 100 wide, x = 32.
					formulaBoxX = width - m_borderThickness - formulaBoxWidth;

					break;
				}
			}

			panelX = m_borderThickness;

			m_winCalculatorPanel.SetBounds( panelX, panelY, panelWidth, panelHeight );
			m_formulaTextBox.SetBounds( formulaBoxX, formulaBoxY, formulaBoxWidth, formulaBoxHeight );
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.VisibleChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnVisibleChanged( EventArgs e )
		{
			// Layout runs before the event is raised, so handlers see the children already placed.
			if( base.Visible )
				this.PerformLayout();

			base.OnVisibleChanged( e );
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.FontChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnFontChanged( EventArgs e )
		{
			base.OnFontChanged( e );

			this.PerformLayout();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.CreateControl"/> event.
		/// </summary>
		protected override void OnCreateControl()
		{
			// Children are placed before the base class finishes creating the control.
			this.PerformLayout();
			base.OnCreateControl();
		}

		#endregion

		#region Private Members

		internal WinTextBox FormulaTextBox
		{
			get
			{
				return m_formulaTextBox;
			}
		}

		internal string CurrentNumber
		{
			get
			{
				return m_number;
			}
			set
			{
				if( value == m_number )
					return;

				this.InternalSetCurrentNumber( value );

				base.RaiseEvent( CurrentNumberChangedEventKey, EventArgs.Empty );
			}
		}

		internal void InternalSetCurrentNumber( string value )
		{
			m_number = value;
		}

		internal bool EqualPending
		{
			get
			{
				return m_equalPending;
			}
			set
			{
				m_equalPending = value;
			}
		}

		internal ExpressionBuilder ExpressionBuilder
		{
			get
			{
				return m_builder;
			}
			set
			{
				m_builder = value;
			}
		}

		internal bool NumberInProgress
		{
			get
			{
				return m_numberInProgress;
			}
			set
			{
				m_numberInProgress = value;
			}
		}

		internal CalculatorStates CalculatorState
		{
			get
			{
				return m_calcState;
			}
			set
			{
				m_calcState = value;
			}
		}

		internal int BorderThickness
		{
			get
			{
				return m_borderThickness;
			}
		}

		internal void InitTrappedCharsCompilation()
		{
			for( int i = 0; i < m_buttonStyles.Count; i++ )
			{
				CalculatorButtonStyle buttonStyle = m_buttonStyles[ (CalculatorFunctions)i ];
				// Each button's characters go in as one upper-cased block, which
				// UpdateInputCharsCompilation relies on when it removes them.
				m_inputCharsCompilation.Insert( 0, new string( buttonStyle.InputChars ).ToUpper() );
			}
		}

		internal bool UpdateInputCharsCompilation( char[] charArrayToRemove, char[] charArrayToAdd )
		{
			string chars = new string( charArrayToRemove ).ToUpper();
			string newChars = new string( charArrayToAdd ).ToUpper();
			
			// The old characters are removed as one block, which matches how they were inserted.
			// If any new character is already claimed by another button, the old block is put back
			// and false is returned, so each character maps to at most one button.
			m_inputCharsCompilation.Replace( chars, string.Empty );

			if( m_inputCharsCompilation.ToString().IndexOfAny( newChars.ToCharArray() ) > -1 )
			{
				m_inputCharsCompilation.Insert( 0, chars );
				return false;
			}

			m_inputCharsCompilation.Insert( 0, newChars );

			return true;
		}

		internal void UpdateFormulaBox()
		{
			switch( m_calcState )
			{
				case CalculatorStates.NoError:
					// In an error state the box shows the configurable message instead of the
					// expression.
					m_formulaTextBox.Text = this.Expression;

					break;

				case CalculatorStates.Overflow:
					m_formulaTextBox.Text = this.OverflowErrorText;

					break;

				case CalculatorStates.DivisionByZero:
					m_formulaTextBox.Text = this.DivisionByZeroText;

					break;
			}

			TextBoxArea textArea = m_formulaTextBox.TextBoxArea;
			// Moving the caret to the end and scrolling there keeps the latest input visible in a
			// long expression.
			textArea.SelectionStart = textArea.Text.Length;
			textArea.ScrollToCaret();

			this.OnFormulaBoxUpdated( EventArgs.Empty );
		}

		#endregion

		#region Helper Properties

		private string DecimalSeparator
		{
			get
			{
				// If reading the format fails, the separator falls back to ".", so decimal entry
				// still works.
				try
				{
					return this.NumberFormatInfo.NumberDecimalSeparator;
				}
				catch
				{
					return ".";
				}
			}
		}

		private string NegativeSign
		{
			get
			{
				try
				{
					return this.NumberFormatInfo.NegativeSign;
				}
				catch
				{
					return "-";
				}
			}
		}

		private string Expression
		{
			get
			{
				string s = m_builder.GetExpression( this.NumberFormatInfo );
				
				// While a number is being typed it is shown after the built expression, even
				// though it has not been pushed yet.
				if( m_numberInProgress )
				{
					return s + this.CurrentNumber;
				}
				
				if( s.Length > 0 )
				{
					return s;
				}

				// Expression is empty, the result is in the last number
				// ex: we pressed 2 + 5 = + =	// the last evaluation is the last number 7
				return m_builder.LastNumber.ToString( this.NumberFormatInfo );
			}
		}

		#endregion

		#region Core Logic Helpers

		private void ExecuteFunctionCore( CalculatorFunctions function )
		{
			switch( function )
			{
				case CalculatorFunctions.Zero:

					this.AppendDigit( "0" );

					break;

				case CalculatorFunctions.One:

					this.AppendDigit( "1" );

					break;

				case CalculatorFunctions.Two:

					this.AppendDigit( "2" );

					break;

				case CalculatorFunctions.Three:

					this.AppendDigit( "3" );

					break;

				case CalculatorFunctions.Four:

					this.AppendDigit( "4" );

					break;

				case CalculatorFunctions.Five:

					this.AppendDigit( "5" );

					break;

				case CalculatorFunctions.Six:

					this.AppendDigit( "6" );

					break;

				case CalculatorFunctions.Seven:

					this.AppendDigit( "7" );

					break;

				case CalculatorFunctions.Eight:

					this.AppendDigit( "8" );

					break;

				case CalculatorFunctions.Nine:

					this.AppendDigit( "9" );

					break;

				case CalculatorFunctions.ChangeSign:

					if( m_numberInProgress )
					{
						// Toggles the sign prefix on the number being typed: "12" becomes "-12"
						// and back. With no number in progress the key does nothing.
						if( this.CurrentNumber.StartsWith( this.NegativeSign ) )
							this.CurrentNumber = this.CurrentNumber.Remove( 0, this.NegativeSign.Length );
						else
							this.CurrentNumber = this.NegativeSign + this.CurrentNumber;

						m_equalPending = true;
					}

					break;

				case CalculatorFunctions.Decimal:

					// A second separator is ignored. Starting a number with the separator gives
					// "0" followed by the separator, e.g. "0.".
					if( this.CurrentNumber.IndexOf( this.DecimalSeparator ) == -1 )
					{
						if( !m_numberInProgress )
							this.CurrentNumber = "0";

						this.CurrentNumber += this.DecimalSeparator;

						m_numberInProgress = true;
						m_equalPending = true;
					}

					break;

				// The first press clears only the number being typed. A second press, with no
				// number in progress, clears the whole expression and the pending-equal flag.
				case CalculatorFunctions.Clear:

					// Clears the current number
					if( m_numberInProgress )
					{
						this.CurrentNumber = string.Empty;
						m_numberInProgress = false;

					}
					else
					{
						m_builder.Reset();

						m_equalPending = false;
					}

					break;

				case CalculatorFunctions.BackSpace:

					if( m_numberInProgress )
					{
						// Removes one character. A number left empty, or holding only the sign,
						// gets a zero so it still parses: "7" becomes "0" and "-5" becomes "-0".
						this.CurrentNumber = this.CurrentNumber.Substring( 0, this.CurrentNumber.Length - 1 );

						if( this.CurrentNumber.Length == 0 || this.CurrentNumber == this.NegativeSign )
							this.CurrentNumber += "0";

						m_equalPending = true;
					}

					break;

				case CalculatorFunctions.MemoryClear:

					m_inMemoryNumber = BigDouble.Zero;

					break;

				case CalculatorFunctions.MemoryEqual:

					// Memory store and memory add evaluate first, so they use the result, which is
					// LastNumber after evaluation.
					this.ExecuteFunctionCore( CalculatorFunctions.Equal );
					m_inMemoryNumber = m_builder.LastNumber;

					break;

				case CalculatorFunctions.MemoryAdd:

					this.ExecuteFunctionCore( CalculatorFunctions.Equal );
					m_inMemoryNumber += m_builder.LastNumber;

					break;

				case CalculatorFunctions.MemoryRecall:

					// Recall enters the stored value as if it were inserted, so the next digit
					// replaces it.
					this.InsertValueCore( m_inMemoryNumber.ToString( this.NumberFormatInfo ) );

					break;

				case CalculatorFunctions.OpenParenthesis:

					// A number typed directly before an opening parenthesis also implies
					// multiplication, so "3(" becomes 3*(.
					if( m_numberInProgress )
					{
						// Implicit multiplication

						this.CompleteNumber();
						this.ExecuteFunctionCore( CalculatorFunctions.Multiply );
					}
					else
					{
						this.CompleteNumber();
					}

					m_builder.PushDecoration( new BeginParenthesis() );
					m_equalPending = true;

					break;

				case CalculatorFunctions.CloseParenthesis:

					m_parenthesisJustClosed = true;

					this.CompleteNumber();
					m_builder.PushDecoration( new EndParenthesis() );
					m_equalPending = true;

					break;

				case CalculatorFunctions.Divide:

					this.CompleteNumber();
					m_builder.PushOperator( new Division() );
					m_equalPending = true;

					break;

				case CalculatorFunctions.Multiply:

					this.CompleteNumber();
					m_builder.PushOperator( new Multiplication() );
					m_equalPending = true;

					break;

				case CalculatorFunctions.Subtract:

					this.CompleteNumber();
					m_builder.PushOperator( new Subtraction() );
					m_equalPending = true;

					break;

				case CalculatorFunctions.Add:

					this.CompleteNumber();
					m_builder.PushOperator( new Addition() );
					m_equalPending = true;

					break;

				case CalculatorFunctions.Equal:

					this.CompleteNumber();
					this.EvaluateFormula();
					m_equalPending = false;

					break;
			}

			// m_parenthesisJustClosed lasts only until the next function, so implicit
			// multiplication applies only to the key right after ')'.
			if( function != CalculatorFunctions.CloseParenthesis )
				m_parenthesisJustClosed = false;

			this.UpdateFormulaBox();
		}

		private void AppendDigit( string numberRepresentation )
		{
			// A digit right after a closing parenthesis implies multiplication, so "(2+3)4" is
			// entered as (2+3)*4. The Multiply call also clears m_parenthesisJustClosed.
			if( m_parenthesisJustClosed )
				this.ExecuteFunctionCore( CalculatorFunctions.Multiply );

			// A lone "0" is replaced instead of extended, so "0" followed by 7 gives "7", not
			// "07". An inserted value is replaced the same way.
			if( this.CurrentNumber == "0" || m_clearOnNextDigit )
				this.CurrentNumber = string.Empty;

			this.CurrentNumber += numberRepresentation;

			m_numberInProgress = true;
			m_clearOnNextDigit = false;

			m_equalPending = true;
		}

		private void CompleteNumber()
		{
			if( m_numberInProgress )
			{
        try
        {
				  // Parsing can throw. The catches switch to an error state, and the number is
				  // pushed and cleared only when the parse succeeds.
				  Number number = new Number(
            BigDouble.Parse( this.CurrentNumber, this.NumberFormatInfo ) );

				  m_builder.PushValue( number );
				  this.CurrentNumber = string.Empty;
				  m_numberInProgress = false;
				  m_clearOnNextDigit = false;
        }
        catch( System.OverflowException )
        {
          this.ManageOverflow();
        }
        catch( System.DivideByZeroException )
        {
          this.ManageDivisionByZero();
        }
			}
		}

		private void InsertValueCore( string s )
		{
			this.CurrentNumber = s;

			m_numberInProgress = true;
			// An inserted or recalled value counts as complete, so the next digit replaces it
			// instead of extending it. No evaluation is flagged as pending, because nothing was
			// typed.
			m_clearOnNextDigit = true;

			m_equalPending = false;
		}

		private void EvaluateFormula()
		{
			// The evaluation needs to be protected against exceptions
			// because we want to display the error in the calculator

			try
			{
				// Overflow and division by zero leave the builder reset and the calculator in an
				// error state instead of propagating.
				m_builder.Evaluate();
			}
			catch( OverflowException )
			{
				this.ManageOverflow();
			}
			catch( DivideByZeroException )
			{
				this.ManageDivisionByZero();
			}
		}

		#endregion

		#region Other Helpers

		private void FlashButton( CalculatorFunctions function )
		{
			CalculatorButtonStyle buttonStyle = m_buttonStyles[ function ];

			if( ! buttonStyle.Enabled )
				return;

			buttonStyle.ParentWinCalculatorButton.SimulatePush();
		}

		private CalculatorFunctions GetFunctionByKey( char trappedChar )
		{
			for( int i = 0; i < m_buttonStyles.Count; i++ )
			{
				CalculatorButtonStyle buttonStyle = m_buttonStyles[ (CalculatorFunctions)i ];

				foreach( char c in buttonStyle.InputChars )
				{
					// Matching is case-insensitive, and the first button in CalculatorFunctions
					// order that lists the character wins.
					if( char.ToUpper( c ) == char.ToUpper( trappedChar ) )
						return buttonStyle.ParentWinCalculatorButton.Function;
				}

			}

			// -1 is the "no function" value that callers test for.
			return (CalculatorFunctions)( -1 );
		}

		private int GetBorderThickness()
		{
			int borderThickness = 0;

			switch( this.BorderStyle )
			{
				case EnhancedBorderStyle.Fixed3D:
					borderThickness = Fixed3DBorderSize;
					break;
				case EnhancedBorderStyle.FixedSingle:
					borderThickness = FixedSingleBorderSize;
					break;
				case EnhancedBorderStyle.UIStyle:
					borderThickness = UIBorderSize;
					break;
			}
			return borderThickness;
		}
		private int RecalculateWidth( int width )
		{
			Size size = SystemInformation.MaxWindowTrackSize;

			if( width > size.Width )
				width = size.Width;

			width = ( (ISupportIntegralResizing)this ).GetPreferredWidth( width );

			return width;
		}

		private int RecalculateHeight( int height )
		{
			Size size = SystemInformation.MaxWindowTrackSize;

			if( height > size.Height )
				height = size.Height;

			height = ( (ISupportIntegralResizing)this ).GetPreferredHeight( height );

			return height;
		}

		#endregion

    #region ISupportIntegralResizing Members

    [DefaultValue( true )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    bool ISupportIntegralResizing.IntegralHeight
    {
      get
      {
        object integralHeight = this.GetPropertyValue( WinCalculator.IntegralHeightPropertyKey );

        return ( integralHeight == null ) || ( bool )integralHeight;
      }
      set
      {
        // true is the default and is represented by the absence of a stored value; only false is
        // ever stored.
        if( value == true )
        {
          this.ResetIntegralHeight();
          return;
        }

        if( value.Equals( this.GetPropertyValue( WinCalculator.IntegralHeightPropertyKey ) ) )
          return;

        base.Properties[ WinCalculator.IntegralHeightPropertyKey ] = value;
      }
    }

    /// <summary>
    /// For internal use only. Restores the default IntegralHeight setting.
    /// </summary>
    public void ResetIntegralHeight()
    {
      if( this.IsPropertyDefined( WinCalculator.IntegralHeightPropertyKey ) )
        this.RemovePropertyValue( WinCalculator.IntegralHeightPropertyKey );
    }

    [DefaultValue( true )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    bool ISupportIntegralResizing.IntegralWidth
    {
      get
      {
        object integralWidth = this.GetPropertyValue( WinCalculator.IntegralWidthPropertyKey );

        return ( integralWidth == null ) || ( bool )integralWidth;
      }
      set
      {
        if( value == true )
        {
          this.ResetIntegralWidth();
          return;
        }

        if( value.Equals( this.GetPropertyValue( WinCalculator.IntegralWidthPropertyKey ) ) )
          return;

        base.Properties[ WinCalculator.IntegralWidthPropertyKey ] = value;
      }
    }

    /// <summary>
    /// For internal use only. Restores the default IntegralWidth setting.
    /// </summary>
    public void ResetIntegralWidth()
    {
      if( this.IsPropertyDefined( WinCalculator.IntegralWidthPropertyKey ) )
        this.RemovePropertyValue( WinCalculator.IntegralWidthPropertyKey );
    }

    int ISupportIntegralResizing.GetPreferredWidth( int width )
    {
		  int preferredWidth = 0;

		  preferredWidth += ( m_borderThickness * 2);
		  // Snaps the width so the area inside both borders is a whole multiple of ColCount,
		  // letting the five columns share it evenly. With a border of 2, 137 becomes 4 + (133 /
		  // 5) * 5 = 134. For any width at least as large as both borders, integer division rounds
		  // down, so the result does not exceed the request.
		  preferredWidth += ( width - preferredWidth ) / WinCalculator.ColCount * WinCalculator.ColCount;
		  return preferredWidth;
    }

    int ISupportIntegralResizing.GetPreferredHeight( int height )
    {
		  int preferredHeight = 0;
		
		  if(m_formulaBox.Visible)
      {
			  preferredHeight += m_formulaBox.Height;
			  preferredHeight += WinCalculator.FormulaBoxMarginSize;
      }

		  preferredHeight += ( m_borderThickness * 2);
		  // Rows are snapped the same way, but the formula box, its margin and both borders are
		  // reserved first and only the rest is cut to a multiple of RowCount. With a formula box
		  // height of 17, a margin of 1 and a border of 2, 110 becomes 22 + (88 / 5) * 5 = 107,
		  // and 107 maps to itself again.
		  preferredHeight += ( height - preferredHeight ) / WinCalculator.RowCount * WinCalculator.RowCount;

		  return preferredHeight;
    }
    
    #endregion
    #region Event Handlers

    private void formulaTextBoxArea_GotFocus( object sender, EventArgs e )
    {
      // Focus goes back to the calculator so keystrokes reach its key handlers instead of the
      // read-only text box.
      this.Focus();
    }

    #endregion
  }
}
