/*
 * Edits a numeric value as text, accepting a change only if the text it would produce still parses
 * under the current NumberStyles and format provider. Typed text, custom decimal keys, Space
 * commands and pastes each build that text by removing the selection and inserting the new
 * characters, then check the result with GetValueFromText. Parsing uses a TryParse method found by
 * reflection on ValueDataType, after partial input such as a lone sign is completed with a zero.
 * During IME composition the work is done on a cached copy of the text, which is rolled back to
 * the last valid copy when input fails.
 */
namespace Xceed.Wpf.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;
	using System.Media;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Automation;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Input;

	public class NumericTextBox : ValueRangeTextBox
	{
		private static readonly NumberStyles DefaultNumberStyles = NumberStyles.Number;
		/// <summary>
		/// After initialization, a new NumberStyles value triggers a check of the current text in
		/// the coerce callback, which throws if the text does not parse. Before initialization the
		/// value is accepted without that check.
		/// </summary>
		public static readonly DependencyProperty NumberStylesProperty = DependencyProperty.Register( "NumberStyles", typeof( NumberStyles ), typeof( NumericTextBox ), new UIPropertyMetadata( DefaultNumberStyles, null, CoerceNumberStyles ) );

		/// <summary>
		/// The last IME cache whose text was valid; it is seeded in OnInitialized and restored when
		/// a composition turns invalid.
		/// </summary>
		private CachedTextInfo m_lastValidCacheTestInfo;
		/// <summary>
		/// The static TryParse( string, NumberStyles, IFormatProvider, out T ) of ValueDataType, or
		/// null when no type is set or the type has no such method.
		/// </summary>
		private MethodInfo m_tryParseMethodInfo;
		private List<Key> m_customDecimalKeys;
		/// <summary>
		/// Text at the previous change, tracked only while a PropertyChanged binding with a
		/// StringFormat is present, and used to place the caret after reformatting.
		/// </summary>
		private string m_lastText;

		static NumericTextBox()
		{
			// The default value type is double, whose TryParse accepts decimals and exponents when
			// the styles allow them.
			ValueDataTypeProperty.OverrideMetadata( typeof( NumericTextBox ), new UIPropertyMetadata( typeof( double ) ) );
			AutomationProperties.AutomationIdProperty.OverrideMetadata( typeof( NumericTextBox ), new UIPropertyMetadata( "NumericTextBox" ) );
			AutomationProperties.NameProperty.OverrideMetadata( typeof( NumericTextBox ), new UIPropertyMetadata( "NumericTextBox" ) );
		}

		public NumericTextBox()
		{
			// Space commands are judged by a preview can-execute handler, and Paste by its own
			// binding, so both are validated against the would-be text.
			CommandManager.AddPreviewCanExecuteHandler( this, OnPreviewCanExecuteCommands );
			CommandBindings.Add( new CommandBinding( ApplicationCommands.Paste, null, CanExecutePaste ) );

			//disallow drag and drop for this control because we cannot validate the data being dragged
			this.AllowDrop = false;
		}

		public List<Key> CustomDecimalKeys
		{
			get
			{
				// Created on first read with room for one key, so the getter never returns null;
				// the setter refuses null.
				if( m_customDecimalKeys == null )
				{
					m_customDecimalKeys = new List<Key>( 1 );
				}

				return m_customDecimalKeys;
			}
			set
			{
				if( value == null )
					throw new ArgumentNullException( "CustomDecimalKeys" );

				m_customDecimalKeys = value;
			}
		}

		public NumberStyles NumberStyles
		{
			get
			{
				return ( NumberStyles )this.GetValue( NumericTextBox.NumberStylesProperty );
			}
			set
			{
				this.SetValue( NumericTextBox.NumberStylesProperty, value );
			}
		}

		private static object CoerceNumberStyles( DependencyObject sender, object value )
		{
			var numericUpDown = sender as NumericTextBox;
			if( numericUpDown == null || !numericUpDown.IsInitialized )
				return value;

			numericUpDown.ValidateNumberStyles();

			return value;
		}

		private void ValidateNumberStyles()
		{
			if( DesignerProperties.GetIsInDesignMode( this ) )
				return;

			var text = this.Text;
			var isTextInvalid = false;
			// Only the invalid flag is used here, and the parsed value is discarded.
			GetValueFromText( text, out isTextInvalid );

			if( isTextInvalid )
				throw new ArgumentException( "The current text is invalid with the chosen number styles.", "NumberStyles" );
		}

		protected override void OnPreviewKeyDown( KeyEventArgs e )
		{
			base.OnPreviewKeyDown( e );

			// Before each key during composition, the cached text is checked and rolled back to
			// the last valid cache if it no longer parses.
			if( this.IsInIMEComposition )
			{
				this.ValidateTextCacheValue();
			}
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			//handle binded keys
			if( m_customDecimalKeys != null )
			{
				if( m_customDecimalKeys.Contains( e.Key ) )
				{
					var formatProvider = this.GetActiveFormatProvider();
					var formatInfo = NumberFormatInfo.GetInstance( formatProvider );
					var decimalStyle = this.NumberStyles;
					// With the default NumberStyles.Number, the Currency test fails because it
					// needs every Currency flag, so NumberDecimalSeparator is used. Example: in a
					// culture with a comma separator, a listed key inserts a comma.
					if( ( decimalStyle & NumberStyles.AllowDecimalPoint ) == NumberStyles.AllowDecimalPoint )
					{
						var decimalString = ( ( decimalStyle & NumberStyles.Currency ) == NumberStyles.Currency ) ? formatInfo.CurrencyDecimalSeparator : formatInfo.NumberDecimalSeparator;
						var args = new TextCompositionEventArgs( null, new TextComposition( null, this, decimalString ) )
						{
							RoutedEvent = TextInputEvent
						};
						// The raised event goes through OnTextInput, so the separator is still
						// rejected if it makes the text invalid, for example a second one giving
						// 1.2. that completes to 1.2.0; the key is marked handled either way.
						this.RaiseEvent( args );

						e.Handled = true;
					}
				}
			}

			base.OnKeyDown( e );
		}

		protected override void OnTextInput( TextCompositionEventArgs e )
		{
			var fullText = string.Empty;
			var selectionStart = 0;
			var selectionLength = 0;

			// During composition the TextBox may hold uncommitted characters, so the cached text
			// and selection serve as the base instead.
			if( this.IsInIMEComposition )
			{
				var cacheInfo = this.IMECompositionCachedTextInfo;
				fullText = cacheInfo.Text;
				selectionStart = cacheInfo.SelectionStart;
				selectionLength = cacheInfo.SelectionLength;
			}
			else
			{
				fullText = this.Text;
				selectionStart = this.SelectionStart;
				selectionLength = this.SelectionLength;
			}

			var newText = e.Text;

			//ignore NULL string
			if( string.IsNullOrEmpty( newText ) )
			{
				e.Handled = true;
				return;
			}

			//Compute the value that should result if we accept this change
			var modifiedFullText = fullText;
			// An empty base has nothing to remove, so the new text is inserted into an empty
			// string.
			if( string.IsNullOrEmpty( modifiedFullText ) )
				modifiedFullText = string.Empty;
			else
				modifiedFullText = modifiedFullText.Remove( selectionStart, selectionLength );

			// Example: text 12.5 with 2. selected (start 1, length 2) and input 9 gives 15 after
			// removal and 195 after insertion, and 195 is what gets validated.
			modifiedFullText = modifiedFullText.Insert( selectionStart, newText );

			//do not accept the change if the value is invalid
			var isModifiedFullTextInvalid = false;
			GetValueFromText( modifiedFullText, out isModifiedFullTextInvalid );

			if( isModifiedFullTextInvalid )
			{
				// Handling the event cancels the insertion; during composition the box is also
				// forced back to the cached text so the rejected characters disappear.
				e.Handled = true;

				if( this.IsInIMEComposition )
				{
					this.ResetText( this.IMECompositionCachedTextInfo );
				}
			}
			else
			{
				if( this.IsInIMEComposition )
				{
					// The caret goes just after the inserted text, for example selection start 1
					// with input 9 gives caret 2 and no selection.
					var zeroBasedCaretIndex = selectionStart + newText.Length;
					this.IMECompositionCachedTextInfo = new CachedTextInfo( modifiedFullText, zeroBasedCaretIndex, zeroBasedCaretIndex, 0 );
				}

				// The base class is reached only for valid text, so an invalid insertion never
				// changes Text.
				base.OnTextInput( e );
			}
		}

		protected override void OnTextChanged( TextChangedEventArgs e )
		{
			base.OnTextChanged( e );

			// The block runs only when VirtualizingPanel has no public field named
			// ScrollUnitProperty, found by reflection on every text change.
			if( typeof( VirtualizingPanel ).GetField( "ScrollUnitProperty" ) == null )
			{
				BindingExpression expression = BindingOperations.GetBindingExpression( this, TextProperty );
				// With PropertyChanged updates and a StringFormat, the text can be replaced by a
				// reformatted string while typing, so GetCaretPosition places the caret again by
				// comparing the previous text with the current one.
				if( ( expression != null ) && ( expression.ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.PropertyChanged ) && ( expression.ParentBinding.StringFormat != null ) )
				{
					if( m_lastText != null && e.Changes.Count > 0 )
					{
						this.CaretIndex = this.GetCaretPosition( m_lastText, this.Text, e.Changes.First().AddedLength > 0 );
					}
					m_lastText = this.Text;
				}
			}
		}

		protected override bool QueryValueFromTextCore( string text, out object value )
		{
			if( this.ValueDataType != null )
			{
				var parseResult = this.TryParse( text, this.NumberStyles, this.GetActiveFormatProvider(), out value );
				if( parseResult )
					return true;

				// When parsing fails and the styles include every Integer flag, the base
				// conversion is not tried. NumberStyles.Number includes them, so with the defaults
				// a failed parse is final.
				if( ( this.NumberStyles & NumberStyles.Integer ) == NumberStyles.Integer )
					return false;
			}
			return base.QueryValueFromTextCore( text, out value );
		}

		protected override string QueryTextFromValueCore( object value )
		{
			if( ( value != null ) && ( ( this.NumberStyles & NumberStyles.HexNumber ) == NumberStyles.HexNumber ) )
			{
				// Hex styles format with X through the active provider, for example 255 becomes
				// FF.
				return string.Format( this.GetActiveFormatProvider(), "{0:X}", value );
			}

			return base.QueryTextFromValueCore( value );
		}

		internal override void ValidateDataType( Type type )
		{
			if( type == null )
				throw new ArgumentNullException( "type" );

			if( !IsNumericType( type ) )
				throw new ArgumentException( "The ValueDataType property of the NumericTextBox must be a numeric type.", "type" );

			base.ValidateDataType( type );
		}

		internal override void RefreshConversionHelpers()
		{
			var inputType = this.ValueDataType;
			if( inputType == null )
			{
				m_tryParseMethodInfo = null;
			}
			else
			{
				// If the type lacks this exact overload the lookup gives null, and TryParse below
				// then rejects all non-empty text.
				m_tryParseMethodInfo = inputType.GetMethod( "TryParse", new[] { typeof( string ), typeof( NumberStyles ), typeof( IFormatProvider ), inputType.MakeByRefType() } );
			}

			base.RefreshConversionHelpers();
		}

		internal override void OnIMECompositionEnded( CachedTextInfo textInfo )
		{
			// When composition ends, the box is forced to the cached text so its content matches
			// what was validated.
			this.ResetText( textInfo );
			base.OnIMECompositionEnded( textInfo );
		}

		private void ResetText( CachedTextInfo textInfo )
		{
			if( textInfo == null )
				return;

			//we use forceText to refuse checkMouseInformation true in forceSelection
			this.ForceText( textInfo.Text, false );

			//refresh Value. For example, user input "-" within numericUpDown, the Value will be null. 
			//When type "3", the value should be "-3" rather null without this statement.
			this.RefreshValue();

			// A saved selection is restored as a range; otherwise only the caret is placed.
			if( textInfo.SelectionLength > 0 )
			{
				this.SelectionStart = textInfo.SelectionStart;
				this.SelectionLength = textInfo.SelectionLength;
			}
			else
			{
				this.CaretIndex = textInfo.CaretIndex;
			}
		}

		private void OnPreviewCanExecuteCommands( object sender, CanExecuteRoutedEventArgs e )
		{
			var command = e.Command as RoutedUICommand;

			if( command != null )
			{
				// Space and Shift+Space are decided here, before the TextBox handles them, by
				// testing a space at the selection. With the default styles a space after 12
				// passes as trailing white, while 1 2 fails.
				if( ( command.Name == "Space" ) || ( command.Name == "ShiftSpace" ) )
				{
					if( this.IsReadOnly )
					{
						e.CanExecute = false;
					}
					else
					{
						var modifiedFullText = this.Text;
						var selectionStart = this.SelectionStart;
						modifiedFullText = modifiedFullText.Remove( selectionStart, this.SelectionLength );
						modifiedFullText = modifiedFullText.Insert( selectionStart, " " );

						var isModifiedFullTextInvalid = false;
						GetValueFromText( modifiedFullText, out isModifiedFullTextInvalid );
						e.CanExecute = !isModifiedFullTextInvalid;
					}

					// Marking the event handled stops the can-execute query from routing further,
					// so this answer stands.
					e.Handled = true;
				}
			}
		}

		private void CanExecutePaste( object sender, CanExecuteRoutedEventArgs e )
		{
			var returnValue = false;
			if( !this.IsReadOnly )
			{
				try
				{
					// Clipboard access can throw, for example when another process holds the
					// clipboard, and any exception leaves paste disabled.
					var text = Clipboard.GetDataObject().GetData( DataFormats.StringFormat ) as string;

					if( text != null )
					{
						var modifiedFullText = this.Text;
						var selectionStart = this.SelectionStart;
						modifiedFullText = modifiedFullText.Remove( selectionStart, this.SelectionLength );
						modifiedFullText = modifiedFullText.Insert( selectionStart, text );

						var isModifiedFullTextInvalid = false;
						GetValueFromText( modifiedFullText, out isModifiedFullTextInvalid );
						returnValue = !isModifiedFullTextInvalid;
					}
				}
				catch
				{
					//do nothing
				}
			}

			e.CanExecute = returnValue;
			e.Handled = true;

			// The beep plays only when the paste was refused and BeepOnError is set.
			if( !e.CanExecute && this.BeepOnError )
			{
				//play the system beep sound
				SystemSounds.Beep.Play();
			}
		}

		private bool TryParse( string text, NumberStyles numberStyles, IFormatProvider formatProvider, out object parsedResult )
		{
			parsedResult = null;
			var nullValue = this.NullValue;

			//NULL text input will be allowed
			if( text == string.Empty )
			{
				parsedResult = nullValue;
				return true;
			}

			//Format the text input by cutting or completing
			var info = NumberFormatInfo.GetInstance( formatProvider );
			var isAllowExponent = ( numberStyles & NumberStyles.AllowExponent ) == NumberStyles.AllowExponent;
			var isAllowDecimalPoint = ( numberStyles & NumberStyles.AllowDecimalPoint ) == NumberStyles.AllowDecimalPoint;
			var isAllowLeadingWhite = ( numberStyles & NumberStyles.AllowLeadingWhite ) == NumberStyles.AllowLeadingWhite;
			var isAllowLeadingSign = ( numberStyles & NumberStyles.AllowLeadingSign ) == NumberStyles.AllowLeadingSign;

			var negativeSign = info.NegativeSign;
			var positiveSign = info.PositiveSign;
			var decimalSign = ( numberStyles & NumberStyles.Currency ) == NumberStyles.Currency ? info.CurrencyDecimalSeparator : info.NumberDecimalSeparator;

			//complete the exponet
			if( isAllowExponent )
			{
				// The completions let partial typing validate: 1e becomes 1e0 and 1E- becomes
				// 1E-0.
				if( text.EndsWith( "e" ) || text.EndsWith( "E" ) || text.EndsWith( "e" + negativeSign ) || text.EndsWith( "E" + negativeSign ) || text.EndsWith( "e" + positiveSign ) || text.EndsWith( "E" + positiveSign ) )
				{
					text = text.Insert( text.Length, "0" );
				}
			}

			//cut the leading whitespa
			if( isAllowLeadingWhite )
			{
				// Only space characters are trimmed; tabs and other whitespace are left for the
				// parser.
				text = text.TrimStart( new[] { ' ' } );
			}

			//complete the sign
			if( isAllowLeadingSign )
			{
				// A lone sign becomes -0 or +0, so typing a sign first is accepted.
				if( ( text.StartsWith( negativeSign ) && text.Length == negativeSign.Length ) || ( text.StartsWith( positiveSign ) && text.Length == positiveSign.Length ) )
				{
					text = text.Insert( text.Length, "0" );
				}
			}

			//complete the decimal
			if( isAllowDecimalPoint )
			{
				// A trailing separator is completed, for example 3. becomes 3.0 with a dot
				// separator.
				if( text.EndsWith( decimalSign ) )
				{
					text = text.Insert( text.Length, "0" );
				}
			}

			//parse this text into value type
			if( m_tryParseMethodInfo != null )
			{
				var parameters = new object[] { text, numberStyles, info, null };
				// Reflection cannot pass out arguments directly, so Invoke writes the parsed value
				// back into parameters[ 3 ]; info serves as the format provider.
				if( ( bool )m_tryParseMethodInfo.Invoke( null, parameters ) )
				{
					parsedResult = parameters[ 3 ];
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// When text grew from added characters, the caret goes after the first differing digit:
		/// old 123.00 and new 1,234.00 differ at index 4, giving caret 5. Same-length changes move
		/// the caret to the decimal separator unless it is already more than one past it. When
		/// deletion shrank the text, the caret steps back over non-digits.
		/// </summary>
		private int GetCaretPosition( string oldText, string newText, bool isAdding )
		{
			if( oldText.Equals( newText ) )
				return this.CaretIndex;

			if( isAdding )
			{
				if( newText.Length > oldText.Length )
					return this.GetDifferentDigitIndex( oldText, newText ) + 1;
				else if( newText.Length == oldText.Length )
				{
					var digitIndex = newText.IndexOf( this.GetCultureInfo().NumberFormat.NumberDecimalSeparator );
					if( digitIndex < 0 )
						return this.CaretIndex;
					else if( this.CaretIndex - 1 > digitIndex )
						return this.CaretIndex;
					return digitIndex;
				}
				else
				{
					var digitIndex = newText.IndexOf( this.GetCultureInfo().NumberFormat.NumberDecimalSeparator );
					if( digitIndex < 0 )
						return this.CaretIndex;
					return digitIndex;
				}
			}
			else
			{
				if( newText.Length < oldText.Length )
				{
					var digitIndex = this.GetDifferentDigitIndex( oldText, newText );
					// Stepping back past separators leaves the caret after a digit; in 1,34 an
					// index of 2 moves to 1 because index 1 holds the comma.
					while( digitIndex >= 1 && !char.IsDigit( newText[ digitIndex - 1 ] ) )
					{
						digitIndex--;
					}
					return digitIndex;
				}
				else if( newText.Length == oldText.Length )
				{
					var digitIndex = newText.IndexOf( this.GetCultureInfo().NumberFormat.NumberDecimalSeparator );
					if( digitIndex < 0 )
						return this.CaretIndex;
					else if( this.CaretIndex - 1 > digitIndex )
						return this.CaretIndex;
					return digitIndex;
				}
				else
				{
					return this.CaretIndex;
				}

			}
		}

		/// <summary>
		/// Walks both strings together, skipping a mismatched non-digit on either side such as a
		/// group separator, and returns the newText index of the first differing digit pair. If
		/// oldText runs out first, the index of the first extra character is returned; if newText
		/// runs out first, the current caret index is returned.
		/// </summary>
		private int GetDifferentDigitIndex( string oldText, string newText )
		{
			var newIndex = 0;
			var oldIndex = 0;

			while( newIndex < newText.Length && oldIndex < oldText.Length )
			{
				if( newText[ newIndex ] != oldText[ oldIndex ] )
				{
					if( !char.IsDigit( newText[ newIndex ] ) )
					{
						newIndex++;
					}
					else if( !char.IsDigit( oldText[ oldIndex ] ) )
					{
						oldIndex++;
					}
					else
					{
						return newIndex;
					}
				}
				else
				{
					newIndex++;
					oldIndex++;
				}
			}

			if( newIndex >= newText.Length )
				return this.CaretIndex;

			return newIndex;
		}

		private void ValidateTextCacheValue()
		{
			var textInfo = this.IMECompositionCachedTextInfo;

			var isTextInvalid = false;
			// Only the invalid flag matters here; the value is not used.
			var value = GetValueFromText( textInfo.Text, out isTextInvalid );

			if( !isTextInvalid )
			{
				m_lastValidCacheTestInfo = textInfo;
				return;
			}

			//Restore the last valid cached text
			this.IMECompositionCachedTextInfo = m_lastValidCacheTestInfo;
		}

		protected override void OnInitialized( EventArgs e )
		{
			base.OnInitialized( e );

			// Text set before initialization is checked here against the final NumberStyles,
			// because the coerce callback skipped it earlier.
			this.ValidateNumberStyles();

			//update last valid cache info
			m_lastValidCacheTestInfo = new CachedTextInfo( this );
		}
	}
}
