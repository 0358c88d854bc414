using System;
using System.ComponentModel;
using System.Globalization;
using System.Media;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Controls.Primitives;

namespace Xceed.Wpf.Controls
{
  // Text box keeping Text and a typed Value (ValueDataType) in step, within MinValue..MaxValue. The conversions are
  // QueryValueFromTextCore/QueryTextFromValueCore (NumericTextBox and DateTimeTextBox override them); a text that
  // does not convert sets HasParsingError, a value out of range IsValueOutOfRange.
  public class ValueRangeTextBox : AutoSelectTextBox
  {
    public static readonly DependencyProperty ValueDataTypeProperty = DependencyProperty.Register( "ValueDataType", typeof( Type ),
      typeof( ValueRangeTextBox ), new UIPropertyMetadata( null, OnValueDataTypeChanged ) );

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof( object ),
      typeof( ValueRangeTextBox ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged ) );

    public static readonly DependencyProperty NullValueProperty = DependencyProperty.Register( "NullValue", typeof( object ),
      typeof( ValueRangeTextBox ), new UIPropertyMetadata( null ) );

    public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register( "MinValue", typeof( object ),
      typeof( ValueRangeTextBox ), new UIPropertyMetadata( null, OnRangeChanged ) );

    public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register( "MaxValue", typeof( object ),
      typeof( ValueRangeTextBox ), new UIPropertyMetadata( null, OnRangeChanged ) );

    public static readonly DependencyProperty FormatProviderProperty = DependencyProperty.Register( "FormatProvider", typeof( IFormatProvider ),
      typeof( ValueRangeTextBox ), new UIPropertyMetadata( null, OnFormatProviderChanged ) );

    public static readonly DependencyProperty BeepOnErrorProperty = DependencyProperty.Register( "BeepOnError", typeof( bool ),
      typeof( ValueRangeTextBox ), new UIPropertyMetadata( false ) );

    private static readonly DependencyPropertyKey HasParsingErrorPropertyKey = DependencyProperty.RegisterReadOnly( "HasParsingError",
      typeof( bool ), typeof( ValueRangeTextBox ), new PropertyMetadata( false, OnErrorChanged ) );
    public static readonly DependencyProperty HasParsingErrorProperty = HasParsingErrorPropertyKey.DependencyProperty;

    private static readonly DependencyPropertyKey IsValueOutOfRangePropertyKey = DependencyProperty.RegisterReadOnly( "IsValueOutOfRange",
      typeof( bool ), typeof( ValueRangeTextBox ), new PropertyMetadata( false, OnErrorChanged ) );
    public static readonly DependencyProperty IsValueOutOfRangeProperty = IsValueOutOfRangePropertyKey.DependencyProperty;

    private static readonly DependencyPropertyKey HasValidationErrorPropertyKey = DependencyProperty.RegisterReadOnly( "HasValidationError",
      typeof( bool ), typeof( ValueRangeTextBox ), new PropertyMetadata( false ) );
    public static readonly DependencyProperty HasValidationErrorProperty = HasValidationErrorPropertyKey.DependencyProperty;

    public ValueRangeTextBox()
    {
      // Text-input start is raised before PreviewTextInput, so the start of an input method
      // composition can be caught here.
      TextCompositionManager.AddPreviewTextInputStartHandler( this, this.OnPreviewTextInputStart );
    }

    public Type ValueDataType
    {
      get { return ( Type )GetValue( ValueDataTypeProperty ); }
      set { SetValue( ValueDataTypeProperty, value ); }
    }

    public object Value
    {
      get { return GetValue( ValueProperty ); }
      set { SetValue( ValueProperty, value ); }
    }

    public object NullValue
    {
      get { return GetValue( NullValueProperty ); }
      set { SetValue( NullValueProperty, value ); }
    }

    public object MinValue
    {
      get { return GetValue( MinValueProperty ); }
      set { SetValue( MinValueProperty, value ); }
    }

    public object MaxValue
    {
      get { return GetValue( MaxValueProperty ); }
      set { SetValue( MaxValueProperty, value ); }
    }

    public IFormatProvider FormatProvider
    {
      get { return ( IFormatProvider )GetValue( FormatProviderProperty ); }
      set { SetValue( FormatProviderProperty, value ); }
    }

    public bool BeepOnError
    {
      get { return ( bool )GetValue( BeepOnErrorProperty ); }
      set { SetValue( BeepOnErrorProperty, value ); }
    }

    public bool HasParsingError
    {
      get { return ( bool )GetValue( HasParsingErrorProperty ); }
    }

    public bool IsValueOutOfRange
    {
      get { return ( bool )GetValue( IsValueOutOfRangeProperty ); }
    }

    public bool HasValidationError
    {
      get { return ( bool )GetValue( HasValidationErrorProperty ); }
    }

    // The format the value is shown with (through the value type's ToString(string, IFormatProvider)).
    public string FormatSpecifier
    {
      get;
      set;
    }

    internal bool IsInIMEComposition
    {
      get;
      private set;
    }

    internal CachedTextInfo IMECompositionCachedTextInfo
    {
      get;
      set;
    }

    internal IFormatProvider GetActiveFormatProvider()
    {
      return this.FormatProvider ?? CultureInfo.CurrentCulture;
    }

    internal CultureInfo GetCultureInfo()
    {
      // A format provider that is not a CultureInfo is still used for formatting. Parsing and
      // range conversions fall back to the current culture.
      return ( this.GetActiveFormatProvider() as CultureInfo ) ?? CultureInfo.CurrentCulture;
    }

    internal static bool IsNumericType( Type type )
    {
      if( type == null )
        return false;

      // A nullable type counts as its underlying type, so int? is numeric.
      type = Nullable.GetUnderlyingType( type ) ?? type;

      // Type.GetTypeCode gives an enum its underlying integer code, so enums are excluded before
      // the switch.
      if( type.IsEnum )
        return false;

      switch( Type.GetTypeCode( type ) )
      {
        case TypeCode.Byte:
        case TypeCode.SByte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
        case TypeCode.Single:
        case TypeCode.Double:
        case TypeCode.Decimal:
          return true;
      }

      return false;
    }

    internal virtual void ValidateDataType( Type type )
    {
    }

    // Picks the value type's ToString(string, IFormatProvider) when it has one.
    internal virtual void RefreshConversionHelpers()
    {
      var type = this.ValueDataType;
      // GetMethod returns null when the type has no such overload; formatting then goes through
      // IFormattable or plain ToString.
      this.SetValueToStringMethodInfo( ( type == null ) ? null : type.GetMethod( "ToString", new Type[] { typeof( string ), typeof( IFormatProvider ) } ) );
    }

    internal void SetValueToStringMethodInfo( MethodInfo methodInfo )
    {
      m_valueToStringMethodInfo = methodInfo;
    }

    /// <summary>
    /// The order matters: the formatting method first, then the text from Value, then Value parsed
    /// back from that text.
    /// </summary>
    internal virtual void OnFormatProviderChanged()
    {
      this.RefreshConversionHelpers();
      this.RefreshCurrentText( false );
      this.RefreshValue();
    }

    internal virtual void OnIMECompositionEnded( CachedTextInfo textInfo )
    {
    }

    // The value the text converts to; hasParsingError when it does not.
    internal object GetValueFromText( string text, out bool hasParsingError )
    {
      object value;
      hasParsingError = !this.QueryValueFromTextCore( text, out value );
      return hasParsingError ? null : value;
    }

    protected virtual bool QueryValueFromTextCore( string text, out object value )
    {
      value = null;
      var type = this.ValueDataType;

      // Empty text is never a parsing error; it stands for NullValue.
      if( string.IsNullOrEmpty( text ) )
      {
        value = this.NullValue;
        return true;
      }

      // With no type, or with string or object as the type, the text is the value itself.
      if( type == null || type == typeof( string ) || type == typeof( object ) )
      {
        value = text;
        return true;
      }

      try
      {
        var converter = TypeDescriptor.GetConverter( type );
        value = converter.ConvertFrom( null, this.GetCultureInfo(), text );
        return true;
      }
      catch( Exception exception ) when( exception is FormatException || exception is NotSupportedException || exception is ArgumentException || exception is OverflowException )
      {
        return false;
      }
    }

    protected virtual string QueryTextFromValueCore( object value )
    {
      // NullValue shows as empty text, which QueryValueFromTextCore turns back into NullValue.
      if( value == null || value == DependencyProperty.UnsetValue || object.Equals( value, this.NullValue ) )
        return string.Empty;

      var provider = this.GetActiveFormatProvider();

      // The type check covers a Value whose type differs from the one the method was looked up on.
      if( ( m_valueToStringMethodInfo != null ) && m_valueToStringMethodInfo.DeclaringType.IsInstanceOfType( value ) )
        return ( string )m_valueToStringMethodInfo.Invoke( value, new object[] { this.FormatSpecifier, provider } );

      var formattable = value as IFormattable;
      return ( formattable != null ) ? formattable.ToString( this.FormatSpecifier, provider ) : value.ToString();
    }

    // The text a value is shown with; the masked box puts it through its mask.
    internal virtual void RefreshCurrentText( bool preserveCurrentCaretPosition )
    {
      this.ForceText( this.QueryTextFromValueCore( this.Value ), preserveCurrentCaretPosition );
    }

    internal void ForceText( string text, bool preserveCaret )
    {
      // Read before Text is set, because setting Text moves the caret.
      int caretIndex = this.CaretIndex;
      // While this is set, OnTextChanged does not parse the text back into Value, so writing the
      // text for a value cannot loop.
      m_isForcingText = true;

      try
      {
        this.Text = text;
      }
      finally
      {
        m_isForcingText = false;
      }

      if( preserveCaret )
        this.CaretIndex = Math.Min( caretIndex, this.Text.Length );
    }

    // Value from the current text, with the parsing and range flags.
    internal void RefreshValue()
    {
      bool hasParsingError;
      object value = this.GetValueFromText( this.GetTextToParse(), out hasParsingError );

      this.SetValue( HasParsingErrorPropertyKey, hasParsingError );

      // On a parsing error, Value and IsValueOutOfRange keep their previous state; only
      // HasParsingError changes.
      if( hasParsingError )
        return;

      this.SetValue( IsValueOutOfRangePropertyKey, !this.IsInRange( value ) );

      // Keeps OnValueChanged from rewriting the text the user is typing.
      m_isUpdatingValue = true;
      try
      {
        this.Value = value;
      }
      finally
      {
        m_isUpdatingValue = false;
      }
    }

    internal virtual string GetTextToParse()
    {
      return this.Text;
    }

    private bool IsInRange( object value )
    {
      // A null or non-comparable value is always in range.
      var comparable = value as IComparable;
      if( comparable == null )
        return true;

      try
      {
        // The bounds are converted to the value's type, so a MinValue of "5" with an int value
        // compares as 5. A bound that throws InvalidCastException is ignored.
        if( this.MinValue != null && comparable.CompareTo( Convert.ChangeType( this.MinValue, value.GetType(), this.GetCultureInfo() ) ) < 0 )
          return false;

        if( this.MaxValue != null && comparable.CompareTo( Convert.ChangeType( this.MaxValue, value.GetType(), this.GetCultureInfo() ) ) > 0 )
          return false;
      }
      catch( InvalidCastException )
      {
      }

      return true;
    }

    protected override void OnInitialized( EventArgs e )
    {
      base.OnInitialized( e );

      this.RefreshConversionHelpers();

      // With a null Value, any text already set is left in place.
      if( this.Value != null )
        this.RefreshCurrentText( false );
    }

    protected override void OnTextChanged( TextChangedEventArgs e )
    {
      base.OnTextChanged( e );

      // Text changes before initialization are not parsed; OnInitialized writes the text from
      // Value instead.
      if( !m_isForcingText && this.IsInitialized )
        this.RefreshValue();
    }

    protected override void OnPreviewTextInput( TextCompositionEventArgs e )
    {
      // The next text input after a composition start ends the composition, using the state cached
      // when it started.
      if( this.IsInIMEComposition )
      {
        this.IsInIMEComposition = false;
        var textInfo = this.IMECompositionCachedTextInfo;
        this.OnIMECompositionEnded( textInfo );
      }

      base.OnPreviewTextInput( e );
    }

    private void OnPreviewTextInputStart( object sender, TextCompositionEventArgs e )
    {
      // Raised when an input method starts a composition; the text box's state then is kept for its end.
      if( e.TextComposition != null )
      {
        this.IsInIMEComposition = true;
        this.IMECompositionCachedTextInfo = new CachedTextInfo( this );
      }
    }

    internal void Beep()
    {
      if( this.BeepOnError )
        SystemSounds.Beep.Play();
    }

    private static void OnValueDataTypeChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var textBox = ( ValueRangeTextBox )sender;
      textBox.ValidateDataType( ( Type )e.NewValue );
      textBox.RefreshConversionHelpers();
      textBox.RefreshCurrentText( false );
    }

    private static void OnValueChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var textBox = ( ValueRangeTextBox )sender;
      if( textBox.m_isUpdatingValue )
        return;

      // A Value set from outside clears any parsing error and rewrites the text, keeping the caret
      // where it was.
      textBox.SetValue( IsValueOutOfRangePropertyKey, !textBox.IsInRange( e.NewValue ) );
      textBox.SetValue( HasParsingErrorPropertyKey, false );
      textBox.RefreshCurrentText( true );
    }

    private static void OnRangeChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var textBox = ( ValueRangeTextBox )sender;
      textBox.SetValue( IsValueOutOfRangePropertyKey, !textBox.IsInRange( textBox.Value ) );
    }

    private static void OnFormatProviderChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ( ( ValueRangeTextBox )sender ).OnFormatProviderChanged();
    }

    private static void OnErrorChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var textBox = ( ValueRangeTextBox )sender;
      // HasValidationError is kept as the OR of the two other flags whenever either one changes.
      textBox.SetValue( HasValidationErrorPropertyKey, textBox.HasParsingError || textBox.IsValueOutOfRange );
    }

    private MethodInfo m_valueToStringMethodInfo;
    private bool m_isForcingText;
    private bool m_isUpdatingValue;
  }
}
