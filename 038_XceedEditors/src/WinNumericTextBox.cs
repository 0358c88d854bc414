/*
 * Implements a numeric text-box control whose typed Value, NullValue, MinValue and MaxValue all
 * follow a configurable DataType and go through a reflection-based DataTypeInfo for parsing and
 * formatting. Each setting lives in the base class's sparse property store, keyed by a static
 * object, and a missing entry means the matching Default member applies. Setters usually follow
 * one pattern: assigning the default resets the entry, assigning the stored value does nothing,
 * and otherwise the value is stored and a change event is raised through the shared Events list.
 * Value changes flow into the text area through SynchTextBoxArea, and typed text comes back
 * through TryParse. A calculator serves as the drop-down and as the inline input mode, and data
 * bindings are hooked so that DBNull maps to NullValue and DisplayNullText.
 */
#nullable disable

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Microsoft.Win32;

using Xceed.Utils;

namespace Xceed.Editors
{
  [ToolboxItem( true )]
  [DefaultEvent( "ValueChanged" )]
  [DefaultProperty( "Value" )]
  [ToolboxBitmap( typeof( WinNumericTextBox ) )]
  [Designer( "Xceed.Editors.Design.WinNumericTextBoxDesigner,Xceed.Editors.Design" )]
  public class WinNumericTextBox : WinTextBox, IWeakUserPreferenceChangedEventListener
  {
    /// <summary>
    /// Signature used to marshal AdjustToUserPreferences onto the control's thread through Invoke
    /// when a preference change arrives on another thread.
    /// </summary>
    private delegate void AdjustToUserPreferencesHandler( UserPreferenceChangedEventArgs e );

    #region Static Members

    /// <summary>
    /// Number styles passed to the data type's Parse method by TryParse. They allow surrounding
    /// whitespace, a leading or trailing sign, a decimal point, group separators and an exponent,
    /// so "1,234.5e2" is accepted under a culture that uses ',' and '.'.
    /// </summary>
    internal static NumberStyles EditNumberStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;

    /// <summary>
    /// Each pair of keys is compared by identity only. The PropertyKey indexes the property store,
    /// and the ChangedEventKey indexes the Events handler list.
    /// </summary>
    private static readonly object DataTypePropertyKey = new object();
    private static readonly object DataTypeChangedEventKey = new object();

    private static readonly object DecimalsPropertyKey = new object();
    private static readonly object DecimalsChangedEventKey = new object();

    private static readonly object DecimalSeparatorInputCharsPropertyKey = new object();
    private static readonly object DecimalSeparatorInputCharsChangedEventKey = new object();

    private static readonly object DigitInputCharsPropertyKey = new object();
    private static readonly object DigitInputCharsChangedEventKey = new object();

    private static readonly object DisplayFormatProviderPropertyKey = new object();
    private static readonly object DisplayFormatProviderChangedEventKey = new object();

    private static readonly object DisplayFormatSpecifierPropertyKey = new object();
    private static readonly object DisplayFormatSpecifierChangedEventKey = new object();

    private static readonly object DisplayNullTextPropertyKey = new object();
    private static readonly object DisplayNullTextChangedEventKey = new object();

    private static readonly object EditFormatProviderPropertyKey = new object();
    private static readonly object EditFormatProviderChangedEventKey = new object();

    private static readonly object InputModePropertyKey = new object();
    private static readonly object InputModeChangedEventKey = new object();

    private static readonly object MaxValuePropertyKey = new object();
    private static readonly object MaxValueChangedEventKey = new object();

    private static readonly object MinValuePropertyKey = new object();
    private static readonly object MinValueChangedEventKey = new object();

    private static readonly object NegativeSignInputCharsPropertyKey = new object();
    private static readonly object NegativeSignInputCharsChangedEventKey = new object();

    private static readonly object NullValuePropertyKey = new object();
    private static readonly object NullValueChangedEventKey = new object();

    private static readonly object ValuePropertyKey = new object();
    private static readonly object ValueChangedEventKey = new object();

    #endregion

    /// <summary>
    /// Reflection helper for the current DataType that supplies its Parse method, its ToString call
    /// and its MinValue and MaxValue fields. The DataType setter and ResetDataType must replace it
    /// in step with the stored DataType.
    /// </summary>
    private DataTypeInfo m_dataTypeInfo;

    #region Constructors

    /// <summary>
    /// Extra constructor for code signed with the strong-name key given in the permission
    /// attributes. Only such code may link to it or inherit from it. Unlike the public constructors
    /// it performs no license check, and it passes the caller type and border style to the base.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public WinNumericTextBox( Type callerType, EnhancedBorderStyle borderStyle, bool allowDropDown )
      : base( callerType, borderStyle )
    {
      this.Initialize( allowDropDown );
    }

    /// <summary>
    /// At run time the license is verified before any setup, but the check is skipped while a
    /// designer hosts the control. The drop-down is enabled by default.
    /// </summary>
    public WinNumericTextBox()
    {
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
        Licenser.VerifyLicense( FeatureID.WinNumericTextBox );

      this.Initialize( true );
    }

    public WinNumericTextBox( bool allowDropDown )
    {
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
        Licenser.VerifyLicense( FeatureID.WinNumericTextBox );

      this.Initialize( allowDropDown );
    }

    /// <summary>
    /// Used by Clone. Initialize is not called, so no drop-down button or text sync happens here.
    /// Only the event hooks are re-attached and the template's data type info is reused, so the
    /// clone parses and formats as the same DataType.
    /// </summary>
    protected WinNumericTextBox( WinNumericTextBox template )
      : base( template )
    {
      this.InitializeEvents();
      this.m_dataTypeInfo = template.m_dataTypeInfo;
    }

    #endregion

    #region Initializers

    /// <summary>
    /// Runs once per new instance. It hooks events, builds and registers the drop-down button,
    /// creates the data type info for the current DataType, and then writes the initial text.
    /// </summary>
    private void Initialize( bool allowDropDown )
    {
      this.InitializeEvents();
      this.AllowDropDown = allowDropDown;

      // The button is made with this control's runtime type, given the drop-down defaults, added
      // to SideButtons and then set as DropDownButton, so the same instance is both a side button
      // and the drop-down trigger.
      WinButton dropDownButton = new WinButton( this.GetType() );
      this.SetDropDownButtonDefaults( dropDownButton );
      this.SideButtons.Add( dropDownButton );
      this.DropDownButton = dropDownButton;

      // Must exist before SynchTextBoxArea, because formatting the initial value and reading the
      // default Min and Max values go through this info.
      this.m_dataTypeInfo = new DataTypeInfo( this.DataType );

      NumericTextBoxArea textBoxArea = this.TextBoxArea;
      // The first text sync is a programmatic write, so PreventModifiedAffectation is raised
      // around it. The finally block lowers it again even if the sync throws.
      textBoxArea.PreventModifiedAffectation = true;

      try
      {
        this.SynchTextBoxArea();
      }
      finally
      {
        textBoxArea.PreventModifiedAffectation = false;
      }
    }

    private void InitializeEvents()
    {
      // Every Binding added later gets the numeric Parse and Format handlers through this hook.
      // Dispose detaches it.
      this.DataBindings.CollectionChanged += this.DataBindings_CollectionChanged;

      // To retrieve the changes from user settings
      WeakUserPreferenceChangedEventManager.Subscribe( this );
    }

    #endregion

    #region DataType Property

    /// <summary>
    /// The CLR numeric type that Value, NullValue, MinValue and MaxValue are held in. It defaults
    /// to double.
    /// </summary>
    [Category( "Data" )]
    [Description( "The datatype of the value entered in the WinNumericTextBox control." )]
    [TypeConverter( "Xceed.Editors.Design.NumericDataTypeConverter,Xceed.Editors.Design" )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public Type DataType
    {
      get
      {
        // A null entry means the property was never set or was reset, so the default type applies.
        object dataType = this.GetPropertyValue( DataTypePropertyKey );

        if( dataType != null )
          return ( Type )dataType;

        return this.DefaultDataType;
      }
      set
      {
        // Null is rejected outright. Assigning DefaultDataType goes through ResetDataType, so the
        // default is never stored explicitly.
        if( value == null )
          throw new ArgumentNullException( "DataType" );

        if( value == this.DefaultDataType )
        {
          this.ResetDataType();
          return;
        }

        // Assigning the type already stored is a no-op and raises no event.
        if( value.Equals( this.GetPropertyValue( DataTypePropertyKey ) ) )
          return;

        // The old type and info are captured so a failed switch can restore both.
        Type prevDataType = this.DataType;
        DataTypeInfo prevDataTypeInfo = this.m_dataTypeInfo;

        try
        {
          // The info and the stored type are switched before validation and conversion.
          // ConvertObject compares against DataType and parses with this info's Parse method, so
          // the new type must already be active. Undefined MinValue and MaxValue now read the new
          // type's own limits and need no conversion.
          this.m_dataTypeInfo = new DataTypeInfo( value );

          this.Properties[ DataTypePropertyKey ] = value;

          try
          {
            // Validation and conversion happen in this order. For example, switching from int to
            // double with DisplayFormatSpecifier "X" fails here, because hexadecimal formatting is
            // defined only for integral types, and nothing has been converted yet.
            this.ValidateFormatSpecifier( this.DisplayFormatSpecifier );
            this.ConvertValues();
          }
          catch
          {
            // Rollback puts the previous type back in the store, even when that was the default,
            // and restores the previous info. The exception then propagates so the outer handler
            // can wrap it.
            this.Properties[ DataTypePropertyKey ] = prevDataType;
            this.m_dataTypeInfo = prevDataTypeInfo;
            throw;
          }
        }
        catch( Exception e )
        {
          // Any failure, including a failed conversion of Value or the limits, surfaces as an
          // ArgumentException with the cause as its inner exception.
          throw new ArgumentException( "The specified datatype could not be set.", "DataType", e );
        }

        // Raised only after a successful switch.
        this.OnDataTypeChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Override to change the type used while DataType is not set. ResetDataType and the setter
    /// both compare against this.
    /// </summary>
    protected virtual Type DefaultDataType
    {
      get
      {
        return typeof( double );
      }
    }

    /// <summary>
    /// Does nothing when DataType was never set. Otherwise it runs the same validate, convert and
    /// roll back sequence as the setter, targeting DefaultDataType.
    /// </summary>
    public void ResetDataType()
    {
      if( this.IsPropertyDefined( DataTypePropertyKey ) )
      {
        Type prevDataType = this.DataType;
        DataTypeInfo prevDataTypeInfo = this.m_dataTypeInfo;

        try
        {
          // The info is switched to the default type first, and then the entry is removed so that
          // DataType reports the default type during conversion.
          this.m_dataTypeInfo = new DataTypeInfo( this.DefaultDataType );

          this.RemovePropertyValue( DataTypePropertyKey );

          try
          {
            this.ValidateFormatSpecifier( this.DisplayFormatSpecifier );
            this.ConvertValues();
          }
          catch
          {
            // On failure the previous type is written back as an explicit entry and the previous
            // info is restored.
            this.Properties[ DataTypePropertyKey ] = prevDataType;
            this.m_dataTypeInfo = prevDataTypeInfo;
            throw;
          }
        }
        catch( Exception e )
        {
          throw new ArgumentException( "The DataType property could not be reset.", "DataType", e );
        }

        this.OnDataTypeChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Tells the designer to persist DataType only when an explicit entry exists.
    /// </summary>
    internal bool ShouldSerializeDataType()
    {
      return this.IsPropertyDefined( DataTypePropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DataType property is changed." )]
    public event EventHandler DataTypeChanged
    {
      add
      {
        this.Events.AddHandler( DataTypeChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( DataTypeChangedEventKey, value );
      }
    }

    /// <summary>
    /// Override to react to DataType changes. The base implementation raises DataTypeChanged
    /// through the Events list.
    /// </summary>
    protected virtual void OnDataTypeChanged( EventArgs e )
    {
      this.RaiseEvent( DataTypeChangedEventKey, EventArgs.Empty );
    }

    #endregion

    #region Decimals Property

    /// <summary>
    /// Stored and reported through DecimalsChanged. This type never reads it.
    /// </summary>
    [Category( "Data" )]
    [Description( "The maximum number of digits which can be entered after the decimal point." )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public int Decimals
    {
      get
      {
        object decimals = this.GetPropertyValue( DecimalsPropertyKey );

        if( decimals != null )
          return ( int )decimals;

        return this.DefaultDecimals;
      }
      set
      {
        // -1 is both the lowest accepted value and the default. Anything smaller throws before the
        // store is touched.
        if( value < -1 )
          throw new ArgumentOutOfRangeException( "Decimals", ( object )value, "Decimals must be greater than or equal to -1." );

        // Assigning -1 removes the entry instead of storing it.
        if( value == this.DefaultDecimals )
        {
          this.ResetDecimals();
          return;
        }

        if( value.Equals( this.GetPropertyValue( DecimalsPropertyKey ) ) )
          return;

        this.Properties[ DecimalsPropertyKey ] = value;
        this.OnDecimalsChanged( EventArgs.Empty );
      }
    }

    protected virtual int DefaultDecimals
    {
      get
      {
        return -1;
      }
    }

    /// <summary>
    /// Raises DecimalsChanged only when an explicit value was removed.
    /// </summary>
    public void ResetDecimals()
    {
      if( this.IsPropertyDefined( DecimalsPropertyKey ) )
      {
        this.RemovePropertyValue( DecimalsPropertyKey );
        this.OnDecimalsChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeDecimals()
    {
      return this.IsPropertyDefined( DecimalsPropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Decimals property is changed." )]
    public event EventHandler DecimalsChanged
    {
      add
      {
        this.Events.AddHandler( DecimalsChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( DecimalsChangedEventKey, value );
      }
    }

    protected virtual void OnDecimalsChanged( EventArgs e )
    {
      this.RaiseEvent( DecimalsChangedEventKey, e );
    }

    #endregion

    #region DecimalSeparatorInputChars Property

    /// <summary>
    /// Characters accepted from the keyboard as the decimal separator. The three input sets
    /// (digits, decimal separators and negative signs) must not share characters, and each setter
    /// enforces that against the other two.
    /// </summary>
    public char[] DecimalSeparatorInputChars
    {
      get
      {
        object decimalSeparatorInputChars = this.GetPropertyValue( DecimalSeparatorInputCharsPropertyKey );

        if( decimalSeparatorInputChars != null )
          return ( char[] )decimalSeparatorInputChars;

        return this.DefaultDecimalSeparatorInputChars;
      }
      set
      {
        // Compared against a freshly built default array.
        if( value == this.DefaultDecimalSeparatorInputChars )
        {
          this.ResetDecimalSeparatorInputChars();
          return;
        }

        if( value.Equals( this.GetPropertyValue( DecimalSeparatorInputCharsPropertyKey ) ) )
          return;

        // The new set is turned into a string so that IndexOfAny can find an overlap with the
        // current digit or negative-sign set. For example, with the default negative set {'-'},
        // assigning {'.', '-'} throws.
        string newCharsString = new string( value );
        if( newCharsString.IndexOfAny( this.DigitInputChars ) > -1 || newCharsString.IndexOfAny( this.NegativeSignInputChars ) > -1 )
          throw new ArgumentException( "DecimalSeparatorInputChars contains a character already present in the InputDigits or InputNegativeSigns character arrays.", "DecimalSeparatorInputChars" );

        this.Properties[ DecimalSeparatorInputCharsPropertyKey ] = value;
        this.OnDecimalSeparatorInputCharsChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Takes the first character of the active edit provider's NumberDecimalSeparator, such as '.'
    /// for the invariant culture, or an empty array when the separator is empty. A new array is
    /// built on each read.
    /// </summary>
    protected virtual char[] DefaultDecimalSeparatorInputChars
    {
      get
      {
        // ActiveEditFormatProvider never returns null. It falls back to the current culture, so
        // this default follows the user's locale.
        NumberFormatInfo info = this.ActiveEditFormatProvider;
        if( info.NumberDecimalSeparator.Length == 0 )
          return new char[ 0 ];

        return new char[] { info.NumberDecimalSeparator[ 0 ] };
      }
    }

    public void ResetDecimalSeparatorInputChars()
    {
      if( this.IsPropertyDefined( DecimalSeparatorInputCharsPropertyKey ) )
      {
        this.RemovePropertyValue( DecimalSeparatorInputCharsPropertyKey );
        this.OnDecimalSeparatorInputCharsChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeDecimalSeparatorInputChars()
    {
      return this.IsPropertyDefined( DecimalSeparatorInputCharsPropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DecimalSeparatorInputChars property is changed." )]
    public event EventHandler DecimalSeparatorInputCharsChanged
    {
      add
      {
        this.Events.AddHandler( DecimalSeparatorInputCharsChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( DecimalSeparatorInputCharsChangedEventKey, value );
      }
    }

    protected virtual void OnDecimalSeparatorInputCharsChanged( EventArgs e )
    {
      this.RaiseEvent( DecimalSeparatorInputCharsChangedEventKey, EventArgs.Empty );
    }

    #endregion

    #region DigitInputChars Property

    /// <summary>
    /// Characters accepted as digits, stored as an array that defaults to '0' through '9'. The same
    /// no-overlap rule with the separator and sign sets applies.
    /// </summary>
    public char[] DigitInputChars
    {
      get
      {
        object digitInputChars = this.GetPropertyValue( DigitInputCharsPropertyKey );

        if( digitInputChars != null )
          return ( char[] )digitInputChars;

        return this.DefaultDigitInputChars;
      }
      set
      {
        if( value == this.DefaultDigitInputChars )
        {
          this.ResetDigitInputChars();
          return;
        }

        if( value.Equals( this.GetPropertyValue( DigitInputCharsPropertyKey ) ) )
          return;

        string newCharsString = new string( value );
        // Rejects a digit set that contains any current decimal-separator or negative-sign
        // character, and stores nothing in that case.
        if( newCharsString.IndexOfAny( this.DecimalSeparatorInputChars ) > -1 || newCharsString.IndexOfAny( this.NegativeSignInputChars ) > -1 )
          throw new ArgumentException( "DigitInputChars contains a character already present in the InputDecimalSeparators or InputNegativeSigns character arrays.", "DigitInputChars" );

        this.Properties[ DigitInputCharsPropertyKey ] = value;
        this.OnDigitInputCharsChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// A new array is built on every read, so callers may modify the result without affecting later
    /// defaults.
    /// </summary>
    protected virtual char[] DefaultDigitInputChars
    {
      get
      {
        return new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
      }
    }

    public void ResetDigitInputChars()
    {
      if( this.IsPropertyDefined( DigitInputCharsPropertyKey ) )
      {
        this.RemovePropertyValue( DigitInputCharsPropertyKey );
        this.OnDigitInputCharsChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeDigitInputChars()
    {
      return this.IsPropertyDefined( DigitInputCharsPropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DigitInputChars property is changed." )]
    public event EventHandler DigitInputCharsChanged
    {
      add
      {
        this.Events.AddHandler( DigitInputCharsChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( DigitInputCharsChangedEventKey, value );
      }
    }

    protected virtual void OnDigitInputCharsChanged( EventArgs e )
    {
      this.RaiseEvent( DigitInputCharsChangedEventKey, EventArgs.Empty );
    }

    #endregion

    #region DisplayFormatProvider Property

    /// <summary>
    /// Number format used when the value is shown for display. It is hidden from the designer and
    /// is not serialized.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public NumberFormatInfo DisplayFormatProvider
    {
      get
      {
        // IsPropertyDefined is checked here instead of testing for null, because the default is
        // itself null.
        if( this.IsPropertyDefined( DisplayFormatProviderPropertyKey ) )
          return ( NumberFormatInfo )this.GetPropertyValue( DisplayFormatProviderPropertyKey );
        else
          return this.DefaultDisplayFormatProvider;
      }
      set
      {
        // A reference comparison with the default, which is null, so assigning null resets.
        if( ReferenceEquals( value, this.DefaultDisplayFormatProvider ) )
        {
          this.ResetDisplayFormatProvider();
          return;
        }

        if( value.Equals( this.GetPropertyValue( DisplayFormatProviderPropertyKey ) ) )
          return;

        this.Properties[ DisplayFormatProviderPropertyKey ] = value;
        // The text area is refreshed before the event fires, so handlers already see text
        // formatted with the new provider.
        this.TextBoxArea.RefreshCurrentText();

        this.OnDisplayFormatProviderChanged( EventArgs.Empty );
      }
    }

    public void ResetDisplayFormatProvider()
    {
      if( this.IsPropertyDefined( DisplayFormatProviderPropertyKey ) )
      {
        this.RemovePropertyValue( DisplayFormatProviderPropertyKey );
        this.TextBoxArea.RefreshCurrentText();

        this.OnDisplayFormatProviderChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Null here makes ActiveDisplayFormatProvider fall back to the current culture's format.
    /// </summary>
    protected virtual NumberFormatInfo DefaultDisplayFormatProvider
    {
      get
      {
        return null;
      }
    }

    private bool ShouldSerializeDisplayFormatProvider()
    {
      return this.IsPropertyDefined( DisplayFormatProviderPropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DisplayFormatProvider property is changed." )]
    public event EventHandler DisplayFormatProviderChanged
    {
      add
      {
        this.Events.AddHandler( DisplayFormatProviderChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( DisplayFormatProviderChangedEventKey, value );
      }
    }

    protected virtual void OnDisplayFormatProviderChanged( EventArgs e )
    {
      this.RaiseEvent( DisplayFormatProviderChangedEventKey, e );
    }

    #endregion

    #region DisplayFormatSpecifier Property

    /// <summary>
    /// Standard or custom .NET numeric format string used for display. The edit text is always
    /// formatted with an empty specifier instead.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The format specifier that will be used to display the WinNumericTextBox's Value." )]
    [TypeConverter( "Xceed.Editors.Design.NumericFormatSpecifierConverter,Xceed.Editors.Design" )]
    [DefaultValue( "" )]
    [Localizable( true )]
    public string DisplayFormatSpecifier
    {
      get
      {
        object displayFormatSpecifier = this.GetPropertyValue( DisplayFormatSpecifierPropertyKey );

        if( displayFormatSpecifier != null )
          return ( string )displayFormatSpecifier;

        return string.Empty;
      }
      set
      {
        // Null and empty both mean no specifier, so they clear the entry.
        if( ( value == null ) || ( value.Equals( string.Empty ) ) )
        {
          this.ResetDisplayFormatSpecifier();
          return;
        }

        if( value.Equals( this.GetPropertyValue( DisplayFormatSpecifierPropertyKey ) ) )
          return;

        try
        {
          // Check if we can set this value
          this.ValidateFormatSpecifier( value );
        }
        catch( Exception e )
        {
          // The underlying FormatException is kept as the inner exception.
          throw new ArgumentException( "The specified DisplayFormatSpecifier is invalid for the WinNumericTextBox's DataType.", "DisplayFormatSpecifier", e );
        }

        this.Properties[ DisplayFormatSpecifierPropertyKey ] = value;
        // The displayed text is rebuilt with the new specifier before handlers run.
        this.TextBoxArea.RefreshCurrentText();

        this.OnDisplayFormatSpecifierChanged( EventArgs.Empty );
      }
    }

    public void ResetDisplayFormatSpecifier()
    {
      if( this.IsPropertyDefined( DisplayFormatSpecifierPropertyKey ) )
      {
        this.RemovePropertyValue( DisplayFormatSpecifierPropertyKey );
        this.TextBoxArea.RefreshCurrentText();

        this.OnDisplayFormatSpecifierChanged( EventArgs.Empty );
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DisplayFormatSpecifier property is changed." )]
    public event EventHandler DisplayFormatSpecifierChanged
    {
      add
      {
        this.Events.AddHandler( DisplayFormatSpecifierChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( DisplayFormatSpecifierChangedEventKey, value );
      }
    }

    protected virtual void OnDisplayFormatSpecifierChanged( EventArgs e )
    {
      this.RaiseEvent( DisplayFormatSpecifierChangedEventKey, e );
    }

    /// <summary>
    /// Checks a specifier by formatting the data type's MinValue field with it under the active
    /// display provider. It returns nothing and signals an invalid specifier by letting the
    /// exception out. The DataType setter and ResetDataType call it after switching the info, so
    /// the check runs against the new type.
    /// </summary>
    private void ValidateFormatSpecifier( string formatSpecifier )
    {
      this.m_dataTypeInfo.InvokeToString( this.m_dataTypeInfo.MinValue, formatSpecifier, this.ActiveDisplayFormatProvider );
    }

    #endregion

    #region DisplayNullText Property

    /// <summary>
    /// Text shown in place of the value when Value equals NullValue. NumericFormatter and
    /// NumericParser also use it for string-typed bindings.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The text that is displayed when the WinNumericTextBox's Value is NullValue." )]
    public string DisplayNullText
    {
      get
      {
        object displayNullText = this.GetPropertyValue( DisplayNullTextPropertyKey );

        if( displayNullText != null )
          return ( string )displayNullText;

        return this.DefaultDisplayNullText;
      }
      set
      {
        // Assigning the default empty string resets. This comparison is by string content because
        // both operands are strings.
        if( value == this.DefaultDisplayNullText )
        {
          this.ResetDisplayNullText();
          return;
        }

        if( value.Equals( this.GetPropertyValue( DisplayNullTextPropertyKey ) ) )
          return;

        this.Properties[ DisplayNullTextPropertyKey ] = value;
        // The text area is refreshed so that a null value shows the new text at once.
        this.TextBoxArea.RefreshCurrentText();

        this.OnDisplayNullTextChanged( EventArgs.Empty );
      }
    }

    protected virtual string DefaultDisplayNullText
    {
      get
      {
        return string.Empty;
      }
    }

    public void ResetDisplayNullText()
    {
      if( this.IsPropertyDefined( DisplayNullTextPropertyKey ) )
      {
        this.RemovePropertyValue( DisplayNullTextPropertyKey );
        this.TextBoxArea.RefreshCurrentText();
        this.OnDisplayNullTextChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeDisplayNullText()
    {
      return this.IsPropertyDefined( DisplayNullTextPropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DisplayNullText property is changed." )]
    public event EventHandler DisplayNullTextChanged
    {
      add
      {
        this.Events.AddHandler( DisplayNullTextChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( DisplayNullTextChangedEventKey, value );
      }
    }

    protected virtual void OnDisplayNullTextChanged( EventArgs e )
    {
      this.RaiseEvent( DisplayNullTextChangedEventKey, EventArgs.Empty );
    }

    #endregion

    #region DropDownControl Property

    /// <summary>
    /// The calculator shown in the drop-down, exposed through a typed view of the base property. It
    /// is null when the base control is not a WinCalculator.
    /// </summary>
    [Category( "DropDown" )]
    [Description( "The WinCalculator used as the WinNumericTextBox's dropdown control." )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [MergableProperty( false )]
    public new WinCalculator DropDownControl
    {
      get
      {
        return base.DropDownControl as WinCalculator;
      }
    }

    /// <summary>
    /// Any attempt to replace the drop-down through the base API throws, so the calculator cannot
    /// be swapped from outside.
    /// </summary>
    protected override void SetDropDownControlCore( Control control )
    {
      throw new InvalidOperationException( "A DropDownControl cannot be assigned to a " + this.GetType().ToString() + "." );
    }

    /// <summary>
    /// Internal way around the override above. It calls the base implementation directly, for code
    /// in this assembly that has to install a drop-down.
    /// </summary>
    internal void SetDropDownControl( Control control )
    {
      base.SetDropDownControlCore( control );
    }

    /// <summary>
    /// The base class calls this when it first needs the drop-down, so the calculator is created
    /// lazily.
    /// </summary>
    protected override Control CreateDefaultDropDownControl()
    {
      return new DropDownCalculator();
    }

    /// <summary>
    /// When a new calculator is attached, the raw text is converted to edit form and pushed into
    /// it, so the calculator opens on the value already typed. This runs before base listeners are
    /// notified.
    /// </summary>
    protected override void OnDropDownControlChanged( EventArgs e )
    {
      NumericTextBoxArea textBoxArea = this.TextBoxArea;
      string editText = textBoxArea.FormatToEditText( textBoxArea.RawText );
      textBoxArea.SynchDropDownValue( editText );

      base.OnDropDownControlChanged( e );
    }

    #endregion

    #region EditFormatProvider Property

    /// <summary>
    /// Number format used for edit text, parsing, the default input characters and ConvertObject.
    /// It is hidden from the designer.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public NumberFormatInfo EditFormatProvider
    {
      get
      {
        if( this.IsPropertyDefined( EditFormatProviderPropertyKey ) )
          return ( NumberFormatInfo )this.GetPropertyValue( EditFormatProviderPropertyKey );
        else
          return this.DefaultEditFormatProvider;
      }
      set
      {
        if( ReferenceEquals( value, this.DefaultEditFormatProvider ) )
        {
          this.ResetEditFormatProvider();
          return;
        }

        if( value.Equals( this.GetPropertyValue( EditFormatProviderPropertyKey ) ) )
          return;

        this.Properties[ EditFormatProviderPropertyKey ] = value;
        // The current text is rebuilt under the new separators and sign before the change event.
        this.TextBoxArea.RefreshCurrentText();

        this.OnEditFormatProviderChanged( EventArgs.Empty );
      }
    }

    public void ResetEditFormatProvider()
    {
      if( this.IsPropertyDefined( EditFormatProviderPropertyKey ) )
      {
        this.RemovePropertyValue( EditFormatProviderPropertyKey );
        this.TextBoxArea.RefreshCurrentText();

        this.OnEditFormatProviderChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Null makes ActiveEditFormatProvider use the current culture, which is why a locale change
    /// triggers a resync in AdjustToUserPreferences.
    /// </summary>
    protected virtual NumberFormatInfo DefaultEditFormatProvider
    {
      get
      {
        return null;
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the EditFormatProvider property is changed." )]
    public event EventHandler EditFormatProviderChanged
    {
      add
      {
        this.Events.AddHandler( EditFormatProviderChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( EditFormatProviderChangedEventKey, value );
      }
    }

    protected virtual void OnEditFormatProviderChanged( EventArgs e )
    {
      this.RaiseEvent( EditFormatProviderChangedEventKey, e );
    }

    #endregion

    #region InputMode Property

    /// <summary>
    /// Selects how keystrokes are interpreted. It defaults to free text, and InLineCalculator
    /// routes input through the drop-down calculator.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "The WinNumericTextBox's input mode." )]
    public NumericInputModes InputMode
    {
      get
      {
        object inputMode = this.GetPropertyValue( InputModePropertyKey );

        if( inputMode != null )
          return ( NumericInputModes )inputMode;

        return this.DefaultInputMode;
      }
      set
      {
        if( value == this.DefaultInputMode )
        {
          this.ResetInputMode();
          return;
        }

        // Assigning the current explicit mode is a no-op and skips the pending-operation handling
        // below.
        if( value.Equals( this.GetPropertyValue( InputModePropertyKey ) ) )
          return;

        // If the current mode is Calculator and an operation is pending, complete it first.
        if( this.InputMode == NumericInputModes.InLineCalculator )
        {
          // The drop-down is read as DropDownCalculator, the type CreateDefaultDropDownControl
          // produces.
          DropDownCalculator calculator = this.DropDownControl as DropDownCalculator;

          if( calculator.EqualPending )
          {
            try
            {
              // The pending operation is resolved with Equal so that the result is not lost when
              // leaving calculator mode. Errors from that evaluation are swallowed so the mode
              // change still goes through.
              calculator.ExecuteFunction( CalculatorFunctions.Equal, false, true );
            }
            catch
            {
            }
          }
        }

        this.Properties[ InputModePropertyKey ] = value;
        this.OnInputModeChanged( EventArgs.Empty );
      }
    }

    protected virtual NumericInputModes DefaultInputMode
    {
      get
      {
        return NumericInputModes.FreeText;
      }
    }

    /// <summary>
    /// Performs the same calculator completion as the setter before the entry is removed, since the
    /// default mode is FreeText.
    /// </summary>
    public void ResetInputMode()
    {
      if( this.IsPropertyDefined( InputModePropertyKey ) )
      {
        // If in calculator mode with an operation pending
        // try to complete it and then reset the InputMode
        if( this.InputMode == NumericInputModes.InLineCalculator )
        {
          DropDownCalculator calculator = this.DropDownControl as DropDownCalculator;

          if( calculator.EqualPending )
          {
            try
            {
              calculator.ExecuteFunction( CalculatorFunctions.Equal, false, true );
            }
            catch
            {
            }
          }
        }

        this.RemovePropertyValue( InputModePropertyKey );
        this.OnInputModeChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeInputMode()
    {
      return this.IsPropertyDefined( InputModePropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the InputMode property is changed." )]
    public event EventHandler InputModeChanged
    {
      add
      {
        this.Events.AddHandler( InputModeChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( InputModeChangedEventKey, value );
      }
    }

    protected virtual void OnInputModeChanged( EventArgs e )
    {
      this.RaiseEvent( InputModeChangedEventKey, EventArgs.Empty );
    }

    #endregion

    #region MaxValue Property

    /// <summary>
    /// Inclusive upper bound for Value. It is held as an object of DataType and, when unset, is
    /// that type's own maximum.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "The maximum value of the Value property." )]
    [TypeConverter( "Xceed.Editors.Design.NumericValueConverter,Xceed.Editors.Design" )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public object MaxValue
    {
      get
      {
        object currentValue = this.GetPropertyValue( MaxValuePropertyKey );

        if( currentValue != null )
          return currentValue;

        return this.DefaultMaxValue;
      }
      set
      {
        // An upper bound must be a number. Null and DBNull both throw ArgumentNullException.
        if( value == null || value == DBNull.Value )
          throw new ArgumentNullException( "value" );

        try
        {
          // A value of another type is converted by a text round trip through ConvertObject. For
          // example, the int 100 becomes the double 100.0 when DataType is double.
          if( value.GetType() != this.DataType )
            value = this.ConvertObject( value );
        }
        catch( Exception e )
        {
          throw new ArgumentException( "MaxValue cannot be converted into " + this.DataType.ToString() + ".", "MaxValue", e );
        }

        // Equal to the type's own maximum, so the entry is removed instead of stored. The clamping
        // steps below still run in that case.
        if( this.CompareObjects( value, this.DefaultMaxValue ) == 0 )
        {
          this.ResetMaxValue();
        }
        else
        {
          object prevValue = this.MaxValue;

          // Only an equal value of the same type leaves early. It then skips the event and the
          // clamping below.
          if( ( this.CompareObjects( value, prevValue ) == 0 )
          && ( value.GetType() == prevValue.GetType() ) )
          {
            return;
          }

          this.Properties[ MaxValuePropertyKey ] = value;
          this.OnMaxValueChanged( EventArgs.Empty );
        }

        // If necessary, synch the MinValue to the new MaxValue
        if( this.CompareObjects( value, this.MinValue ) < 0 )
          this.MinValue = value;

        // If Value is not NullValue and is above the new MaxValue,
        // change Value to the new MaxValue.
        object currentText = this.Value;
        // A Value equal to NullValue is left alone even when it lies outside the new range.
        // Otherwise, for example, a Value of 50 becomes 5 through the Value setter, which raises
        // ValueChanged.
        if( ( this.CompareObjects( currentText, this.NullValue ) != 0 )
        && ( this.CompareObjects( value, currentText ) < 0 ) )
        {
          this.Value = value;
        }
      }
    }

    /// <summary>
    /// Read through reflection from the DataType's static MaxValue field, so for int this is
    /// int.MaxValue.
    /// </summary>
    protected virtual object DefaultMaxValue
    {
      get
      {
        return this.m_dataTypeInfo.MaxValueFieldInfo.GetValue( null );
      }
    }

    /// <summary>
    /// Removes the explicit bound only. It does not clamp MinValue or Value, because widening to
    /// the type maximum cannot violate either.
    /// </summary>
    public void ResetMaxValue()
    {
      if( this.IsPropertyDefined( MaxValuePropertyKey ) )
      {
        this.RemovePropertyValue( MaxValuePropertyKey );
        this.OnMaxValueChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeMaxValue()
    {
      return this.IsPropertyDefined( MaxValuePropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the MaxValue property is changed." )]
    public event EventHandler MaxValueChanged
    {
      add
      {
        this.Events.AddHandler( MaxValueChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( MaxValueChangedEventKey, value );
      }
    }

    protected virtual void OnMaxValueChanged( EventArgs e )
    {
      this.RaiseEvent( MaxValueChangedEventKey, EventArgs.Empty );
    }

    #endregion

    #region MinValue Property

    /// <summary>
    /// Inclusive lower bound for Value, the mirror of MaxValue. It is never null, because the
    /// setter rejects null and the default comes from the type's MinValue field.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "The minimum value of the Value property." )]
    [TypeConverter( "Xceed.Editors.Design.NumericValueConverter,Xceed.Editors.Design" )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public object MinValue
    {
      get
      {
        object currentMinValue = this.GetPropertyValue( MinValuePropertyKey );

        if( currentMinValue != null )
          return currentMinValue;

        return this.DefaultMinValue;
      }
      set
      {
        if( value == null || value == DBNull.Value )
          throw new ArgumentNullException( "value" );

        try
        {
          // A value of another type is converted by the same text round trip as MaxValue.
          if( value.GetType() != this.DataType )
            value = this.ConvertObject( value );
        }
        catch( Exception e )
        {
          throw new ArgumentException( "MinValue cannot be converted into " + this.DataType.ToString() + ".", "MinValue", e );
        }

        // Equal to the type minimum, so the entry is removed. The clamping below still runs.
        if( this.CompareObjects( value, this.DefaultMinValue ) == 0 )
        {
          this.ResetMinValue();
        }
        else
        {
          object prevValue = this.MinValue;

          if( ( this.CompareObjects( value, prevValue ) == 0 )
          && ( value.GetType() == prevValue.GetType() ) )
          {
            return;
          }

          this.Properties[ MinValuePropertyKey ] = value;
          this.OnMinValueChanged( EventArgs.Empty );
        }

        // If necessary, synch the MaxValue to the new MinValue
        if( this.CompareObjects( value, this.MaxValue ) > 0 )
          this.MaxValue = value;

        // If Value is not NullValue and is below the new MinValue,
        // change Value to the new MinValue.
        object currentText = this.Value;

        // Raises a non-null Value that is now below the minimum up to it, through the Value
        // setter.
        if( ( this.CompareObjects( currentText, this.NullValue ) != 0 )
        && ( this.CompareObjects( value, currentText ) > 0 ) )
        {
          this.Value = value;
        }
      }
    }

    /// <summary>
    /// Read through reflection from the DataType's static MinValue field, such as double.MinValue
    /// for the default type.
    /// </summary>
    protected virtual object DefaultMinValue
    {
      get
      {
        return this.m_dataTypeInfo.MinValueFieldInfo.GetValue( null );
      }
    }

    public void ResetMinValue()
    {
      if( this.IsPropertyDefined( MinValuePropertyKey ) )
      {
        this.RemovePropertyValue( MinValuePropertyKey );
        this.OnMinValueChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeMinValue()
    {
      return this.IsPropertyDefined( MinValuePropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the MinValue property is changed." )]
    public event EventHandler MinValueChanged
    {
      add
      {
        this.Events.AddHandler( MinValueChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( MinValueChangedEventKey, value );
      }
    }

    protected virtual void OnMinValueChanged( EventArgs e )
    {
      this.RaiseEvent( MinValueChangedEventKey, EventArgs.Empty );
    }

    #endregion

    #region NegativeSignInputChars Property

    /// <summary>
    /// Characters accepted as the negative sign. The set must not overlap the digit or
    /// decimal-separator sets.
    /// </summary>
    public char[] NegativeSignInputChars
    {
      get
      {
        object negativeSignInputChars = this.GetPropertyValue( NegativeSignInputCharsPropertyKey );

        if( negativeSignInputChars != null )
          return ( char[] )negativeSignInputChars;

        return this.DefaultNegativeSignInputChars;
      }
      set
      {
        if( value == this.DefaultNegativeSignInputChars )
        {
          this.ResetNegativeSignInputChars();
          return;
        }

        if( value.Equals( this.GetPropertyValue( NegativeSignInputCharsPropertyKey ) ) )
          return;

        string newCharsString = new string( value );
        // Overlap is checked against the current effective sets, defaults included. For example,
        // {'.'} is rejected while '.' is the default decimal separator.
        if( newCharsString.IndexOfAny( this.DigitInputChars ) > -1 || newCharsString.IndexOfAny( this.DecimalSeparatorInputChars ) > -1 )
          throw new ArgumentException( "NegativeSignInputChars contains a character already present in the InputDigits or InputDecimalSeparators character arrays.", "NegativeSignInputChars" );

        this.Properties[ NegativeSignInputCharsPropertyKey ] = value;
        this.OnNegativeSignInputCharsChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// The first character of the active edit provider's NegativeSign, such as '-', or an empty
    /// array when the sign is empty.
    /// </summary>
    protected virtual char[] DefaultNegativeSignInputChars
    {
      get
      {
        NumberFormatInfo info = this.ActiveEditFormatProvider;
        if( info.NegativeSign.Length == 0 )
          return new char[ 0 ];

        return new char[] { info.NegativeSign[ 0 ] };
      }
    }

    public void ResetNegativeSignInputChars()
    {
      if( this.IsPropertyDefined( NegativeSignInputCharsPropertyKey ) )
      {
        this.RemovePropertyValue( NegativeSignInputCharsPropertyKey );
        this.OnNegativeSignInputCharsChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeNegativeSignInputChars()
    {
      return this.IsPropertyDefined( NegativeSignInputCharsPropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the NegativeSignInputChars property is changed." )]
    public event EventHandler NegativeSignInputCharsChanged
    {
      add
      {
        this.Events.AddHandler( NegativeSignInputCharsChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( NegativeSignInputCharsChangedEventKey, value );
      }
    }

    protected virtual void OnNegativeSignInputCharsChanged( EventArgs e )
    {
      this.RaiseEvent( NegativeSignInputCharsChangedEventKey, EventArgs.Empty );
    }

    #endregion

    #region NullValue Property

    /// <summary>
    /// The numeric value that stands for "no value". The box shows empty edit text and
    /// DisplayNullText for it, it is exempt from the range checks, and it defaults to null.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "The null (Nothing in Visual Basic) value of the WinNumericTextBox control." )]
    [TypeConverter( "Xceed.Editors.Design.NumericValueConverter,Xceed.Editors.Design" )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public object NullValue
    {
      get
      {
        object nullValue = this.GetPropertyValue( NullValuePropertyKey );

        if( nullValue != null )
          return nullValue;

        return this.DefaultNullValue;
      }
      set
      {
        // Assigning null, the default, resets. Comparison is by reference, so a boxed zero is
        // never taken for the default.
        if( ReferenceEquals( value, this.DefaultNullValue ) )
        {
          this.ResetNullValue();
          return;
        }

        // Assigning the stored NullValue is a no-op.
        if( value.Equals( this.GetPropertyValue( NullValuePropertyKey ) ) )
          return;

        if( value != null )
        {
          try
          {
            // Converted into DataType like the other values. For example, the string "0" would go
            // through ConvertObject into the current type.
            if( value.GetType() != this.DataType )
              value = this.ConvertObject( value );
          }
          catch( Exception e )
          {
            throw new ArgumentException( "NullValue cannot be converted into " + this.DataType.ToString() + ".", "NullValue", e );
          }
        }

        // This must be checked against the old NullValue before the new one is stored, because
        // NullValue reads the store.
        bool currentTextIsNull = false;

        if( this.CompareObjects( this.Value, this.NullValue ) == 0 )
          currentTextIsNull = true;

        this.Properties[ NullValuePropertyKey ] = value;

        // If the box was showing "no value", Value moves to the new NullValue so the box still
        // shows "no value". For example, with Value 0 and NullValue 0, setting NullValue to -1
        // turns Value into -1.
        if( currentTextIsNull )
          this.SetValueCore( value, true );

        // Refreshed in every case, since the edit text for the old null marker may now be a
        // visible number.
        this.TextBoxArea.RefreshCurrentText();
        this.OnNullValueChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Null by default, which lets Value be null or DBNull.
    /// </summary>
    protected virtual object DefaultNullValue
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Mirrors the setter. If Value currently equals the explicit NullValue, it follows the reset
    /// to the default null.
    /// </summary>
    public void ResetNullValue()
    {
      if( this.IsPropertyDefined( NullValuePropertyKey ) )
      {
        bool currentTextIsNull = false;

        if( this.CompareObjects( this.Value, this.NullValue ) == 0 )
          currentTextIsNull = true;

        this.RemovePropertyValue( NullValuePropertyKey );

        if( currentTextIsNull )
          this.SetValueCore( this.DefaultNullValue, true );

        this.TextBoxArea.RefreshCurrentText();
        this.OnNullValueChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeNullValue()
    {
      return this.IsPropertyDefined( NullValuePropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the NullValue property is changed." )]
    public event EventHandler NullValueChanged
    {
      add
      {
        this.Events.AddHandler( NullValueChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( NullValueChangedEventKey, value );
      }
    }

    protected virtual void OnNullValueChanged( EventArgs e )
    {
      this.RaiseEvent( NullValueChangedEventKey, EventArgs.Empty );
    }

    #endregion

    #region TextBoxArea Property

    /// <summary>
    /// Called by the base class to create the text area. Overrides must return a NumericTextBoxArea
    /// or a subclass, because InitializeTextBoxArea checks for it.
    /// </summary>
    protected override TextBoxArea CreateTextBoxArea()
    {
      return new NumericTextBoxArea();
    }

    /// <summary>
    /// TextBoxArea casts the base area with 'as', so a wrong type shows up as null, and that is
    /// reported here with a clear error.
    /// </summary>
    internal override void InitializeTextBoxArea()
    {
      base.InitializeTextBoxArea();

      if( this.TextBoxArea == null )
        throw new InvalidOperationException( "CreateTextBoxArea must return an instance, or child of, NumericTextBoxArea." );
    }

    /// <summary>
    /// Typed view of the base text area, null when the area is not a NumericTextBoxArea.
    /// </summary>
    [Category( "Data" )]
    [Description( "The NumericTextBoxArea responsible for the text area of the WinNumericTextBox control." )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    [ReadOnly( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public new NumericTextBoxArea TextBoxArea
    {
      get
      {
        return base.TextBoxArea as NumericTextBoxArea;
      }
    }

    #endregion

    #region Value Property

    /// <summary>
    /// The typed numeric value. When unset it equals NullValue through DefaultValue.
    /// </summary>
    [Category( "Data" )]
    [Description( "The numeric value of the editor without seperators or other formatting characters." )]
    [TypeConverter( "Xceed.Editors.Design.NumericValueConverter,Xceed.Editors.Design" )]
    public object Value
    {
      get
      {
        // A stored null means no explicit value, so Value falls back to DefaultValue, which is the
        // current NullValue.
        object storedValue = this.GetPropertyValue( ValuePropertyKey );

        if( storedValue != null )
          return storedValue;

        return this.DefaultValue;
      }
      set
      {
        object nullValue = this.NullValue;

        // Null or DBNull is accepted only while NullValue is null, in which case it clears Value.
        // Otherwise it throws.
        if( value == null || value == DBNull.Value )
        {
          if( nullValue != null )
            throw new ArgumentOutOfRangeException( "Value", value, "Value cannot be null (Nothing in Visual Basic) or DBNull if null is not the control's NullValue." );
        }

        NumericTextBoxArea textBoxArea = this.TextBoxArea;

        // A programmatic set must not count as a user edit. The flag is raised here and lowered in
        // finally, and Modified is cleared after each successful store.
        if( textBoxArea != null )
          textBoxArea.PreventModifiedAffectation = true;

        try
        {
          if( ( value == null ) || ( value == DBNull.Value ) )
          {
            // Null and DBNull both become a stored null, which SetValueCore treats as a reset to
            // the default.
            this.SetValueCore( null, true );

            if( textBoxArea != null )
              textBoxArea.Modified = false;

            return;
          }

          try
          {
            if( value.GetType() != this.DataType )
              value = this.ConvertObject( value );
          }
          catch( Exception e )
          {
            throw new ArgumentException( "Value cannot be converted into " + this.DataType.ToString() + ".", "Value", e );
          }

          // NullValue skips the range checks. For example, with NullValue 0 and MinValue 1,
          // assigning 0 is allowed.
          if( this.CompareObjects( value, nullValue ) != 0 )
          {
            // Bounds are inclusive, so a Value equal to MinValue or MaxValue is accepted.
            if( this.CompareObjects( value, this.MinValue ) < 0 )
              throw new ArgumentOutOfRangeException( "Value", value.ToString(), "Value must be greater than or equal to MinValue." );

            if( this.CompareObjects( value, this.MaxValue ) > 0 )
              throw new ArgumentOutOfRangeException( "Value", value.ToString(), "Value must be less than or equal to MaxValue." );
          }

          this.SetValueCore( value, true );

          if( textBoxArea != null )
            textBoxArea.Modified = false;
        }
        finally
        {
          if( textBoxArea != null )
            textBoxArea.PreventModifiedAffectation = false;
        }
      }
    }

    /// <summary>
    /// Stores a value that is already converted and checked. When synchTextBoxArea is true, the
    /// edit text is rewritten to match. ValueChanged is raised only when the stored value actually
    /// changes.
    /// </summary>
    internal void SetValueCore( object value, bool synchTextBoxArea )
    {
      // A value equal to the default, which is NullValue, removes the entry, so an unset Value and
      // a NullValue assignment end in the same state.
      if( this.CompareObjects( value, this.DefaultValue ) == 0 )
      {
        this.ResetValueCore( synchTextBoxArea );
      }
      else
      {
        object prevValue = this.Value;

        // Same value and same runtime type, so there is no event. The text is still resynced,
        // which lets callers restore the text to the current value.
        if( ( this.CompareObjects( value, prevValue ) == 0 )
        && ( value.GetType() == prevValue.GetType() ) )
        {
          if( synchTextBoxArea )
            this.SynchTextBoxArea();

          return;
        }

        // The store is updated before SynchTextBoxArea, because that method formats this.Value.
        this.Properties[ ValuePropertyKey ] = value;

        if( synchTextBoxArea )
          this.SynchTextBoxArea();

        this.OnValueChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Returns NullValue, so an empty control reports NullValue as its Value.
    /// </summary>
    protected virtual object DefaultValue
    {
      get
      {
        return this.NullValue;
      }
    }

    internal object GetDefaultValue()
    {
      return this.DefaultValue;
    }

    /// <summary>
    /// The same as assigning NullValue. Modified is cleared first, inside the guarded section.
    /// </summary>
    public void ResetValue()
    {
      NumericTextBoxArea textBoxArea = this.TextBoxArea;
      textBoxArea.PreventModifiedAffectation = true;

      try
      {
        textBoxArea.Modified = false;
        this.ResetValueCore( true );
      }
      finally
      {
        textBoxArea.PreventModifiedAffectation = false;
      }
    }

    /// <summary>
    /// Removes the stored value, resyncs the text on request and raises ValueChanged. It does
    /// nothing if no explicit value is stored.
    /// </summary>
    private void ResetValueCore( bool SynchTextBoxArea )
    {
      if( this.IsPropertyDefined( ValuePropertyKey ) )
      {
        this.RemovePropertyValue( ValuePropertyKey );

        if( SynchTextBoxArea )
          this.SynchTextBoxArea();

        this.OnValueChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeValue()
    {
      return this.IsPropertyDefined( ValuePropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Value property is changed." )]
    public event EventHandler ValueChanged
    {
      add
      {
        this.Events.AddHandler( ValueChangedEventKey, value );
      }

      remove
      {
        this.Events.RemoveHandler( ValueChangedEventKey, value );
      }
    }

    protected virtual void OnValueChanged( EventArgs e )
    {
      this.RaiseEvent( ValueChangedEventKey, EventArgs.Empty );
    }

    #endregion

    /// <summary>
    /// A null argument or a locale change rebuilds the edit text and repaints, since the null
    /// default edit and display providers follow the current culture. Nothing happens before the
    /// window handle exists.
    /// </summary>
    private void AdjustToUserPreferences( UserPreferenceChangedEventArgs e )
    {
      if( ( e == null ) || ( e.Category == UserPreferenceCategory.Locale ) )
      {
        if( this.IsHandleCreated )
        {
          this.SynchTextBoxArea();
          this.Invalidate( true );
        }
      }
    }

    /// <summary>
    /// Builds a copy through the protected copy constructor.
    /// </summary>
    public override object Clone()
    {
      return new WinNumericTextBox( this );
    }

    /// <summary>
    /// Turns edit text into a value of DataType without throwing. It returns false on any failure,
    /// and parsedResult may then be null.
    /// </summary>
    public bool TryParse( string editText, out object parsedResult )
    {
      bool parsed = true;

      parsedResult = null;

      try
      {
        // A lone negative sign or decimal separator is completed
        // with a 0 so that it can be parsed.
        string parseText = this.TextBoxArea.ParseFromEditText( editText );

        object nullValue = this.NullValue;

        // Empty text means no value, so the result is NullValue and parsing succeeds.
        if( parseText == string.Empty )
        {
          parsedResult = nullValue;
          return true;
        }

        NumberFormatInfo info = this.ActiveEditFormatProvider;

        // For example, with the invariant culture "-" becomes "-0" and "." becomes "0.", both of
        // which parse to zero.
        if( parseText == info.NegativeSign )
          parseText = info.NegativeSign + "0";
        if( parseText == info.NumberDecimalSeparator )
          parseText = "0" + info.NumberDecimalSeparator;

        // The type's static Parse(string, NumberStyles, IFormatProvider) is invoked through
        // reflection with EditNumberStyle and the edit provider. Every exception, including range
        // overflow, ends in the catch block.
        MethodInfo parseMethodInfo = this.m_dataTypeInfo.ParseMethodInfo;
        parsedResult = parseMethodInfo.Invoke( null, new object[] { parseText, WinNumericTextBox.EditNumberStyle, info } );
      }
      catch
      {
        parsed = false;
      }

      return parsed;
    }

    /// <summary>
    /// Fixed minimum size for the calculator drop-down.
    /// </summary>
    protected override System.Drawing.Size DefaultDropDownMinSize
    {
      get
      {
        return new Size( 135, 112 );
      }
    }

    protected override DropDownAnchor DefaultDropDownAnchor
    {
      get
      {
        return DropDownAnchor.Left;
      }
    }

    /// <summary>
    /// The calculator drop-down has a fixed layout, so resizing is turned off.
    /// </summary>
    protected override bool DefaultDropDownResizable
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Invalidate followed by Update repaints at once, before base mouse-up handling runs.
    /// </summary>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      this.Invalidate();
      this.Update();

      base.OnMouseUp( e );
    }

    /// <summary>
    /// On disposal the bindings are cleared, the collection hook is removed and the preference
    /// subscription is dropped, and then the base class disposes.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( this.DataBindings != null )
        {
          this.DataBindings.Clear();
          this.DataBindings.CollectionChanged -= this.DataBindings_CollectionChanged;
        }

        // Stop listening to user preference changes
        WeakUserPreferenceChangedEventManager.Unsubscribe( this );
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// Opening the drop-down hides the text caret while the calculator has input. Closing it
    /// completes any pending calculator operation unless the close was a cancellation, moves the
    /// caret to the end and shows it again.
    /// </summary>
    protected override void OnDroppedDownChanged( EventArgs e )
    {
      NumericTextBoxArea textBoxArea = this.TextBoxArea;

      if( this.DroppedDown == true )
      {
        textBoxArea.EnforceHideCaret = true;
      }
      else
      {
        if( textBoxArea.CancellingFromDropDown == false )
        {
          WinCalculator winCalculator = this.DropDownControl;

          try
          {
            // Errors from finishing the operation are swallowed so the drop-down still closes
            // normally.
            if( winCalculator.EqualPending )
              winCalculator.ExecuteFunction( CalculatorFunctions.Equal, false, true );
          }
          catch
          {
          }
        }

        // Caret goes after the last character, so typing resumes at the end of the result.
        textBoxArea.SelectionStart = textBoxArea.Text.Length;

        textBoxArea.EnforceHideCaret = false;
      }

      base.OnDroppedDownChanged( e );
    }

    #region Internal Properties

    /// <summary>
    /// The display provider, with null resolved by NumberFormatInfo.GetInstance to the current
    /// culture's format.
    /// </summary>
    internal NumberFormatInfo ActiveDisplayFormatProvider
    {
      get
      {
        return NumberFormatInfo.GetInstance( this.DisplayFormatProvider );
      }
    }

    /// <summary>
    /// The edit provider, resolved the same way. Parsing, edit formatting and the default input
    /// characters all use it.
    /// </summary>
    internal NumberFormatInfo ActiveEditFormatProvider
    {
      get
      {
        return NumberFormatInfo.GetInstance( this.EditFormatProvider );
      }
    }

    /// <summary>
    /// Reports a pending calculator operation without creating the drop-down. If it was never
    /// instantiated, there can be nothing pending.
    /// </summary>
    internal bool DropDownCalculatorHasEqualPending
    {
      get
      {
        if( !this.DropDownInstantiated )
          return false;

        DropDownCalculator calc = this.DropDownControl as DropDownCalculator;
        if( calc.EqualPending )
          return true;

        return false;
      }
    }

    #endregion

    #region Internal Methods

    internal override void DropDownButton_MouseDown( object sender, MouseEventArgs e )
    {
      WinCalculator winCalculator = this.DropDownControl;

      base.DropDownButton_MouseDown( sender, e );
    }

    // Returns: a negative number if val1 is less than val2; a positive number if val1 is greater
    // than val2; 0 if val1 equals val2.
    internal int CompareObjects( object val1, object val2 )
    {
      // Null sorts below any number. For example, CompareObjects(null, 5) is -1, CompareObjects(5,
      // null) is 1, and two nulls are equal.
      if( ( val1 == null ) || ( val2 == null ) )
      {
        if( ( val1 == null ) && ( val2 == null ) )
          return 0;

        if( val2 == null )
          return 1;

        return -1;
      }

      // Both operands are converted into DataType before comparing, so the int 5 and the double
      // 5.0 compare equal when DataType is double.
      try
      {
        Type dataType = this.DataType;

        if( val1.GetType() != dataType )
          val1 = this.ConvertObject( val1 );
        if( val2.GetType() != dataType )
          val2 = this.ConvertObject( val2 );
      }
      catch( Exception e )
      {
        // A conversion failure surfaces as an ArgumentException with the cause attached.
        throw new ArgumentException( "Value comparison failed.", e );
      }

      // CompareTo on the built-in numeric types may return any sign-bearing number, so callers
      // test the sign only.
      return ( ( IComparable )val1 ).CompareTo( val2 );
    }

    /// <summary>
    /// Bounds are inclusive. Because MinValue is never null and null sorts below every number, a
    /// null value always reports out of range.
    /// </summary>
    internal bool ValueIsInRange( object valueToValidate )
    {
      if( this.CompareObjects( valueToValidate, this.MinValue ) < 0 )
        return false;

      if( this.CompareObjects( valueToValidate, this.MaxValue ) > 0 )
        return false;

      return true;
    }

    /// <summary>
    /// Null becomes empty text. Any other value is formatted by the data type's ToString with the
    /// given specifier and provider.
    /// </summary>
    internal string GetValueAsString( object value, string formatSpecifier, NumberFormatInfo numberFormatInfo )
    {
      if( value == null )
        return string.Empty;

      return this.m_dataTypeInfo.InvokeToString( value, formatSpecifier, numberFormatInfo );
    }

    /// <summary>
    /// Writes edit text for the current Value into the text area through SetRawTextCore. NullValue
    /// becomes empty text, and any other value uses an empty specifier and the edit provider, so
    /// 1234.5 under the invariant culture shows "1234.5".
    /// </summary>
    internal void SynchTextBoxArea()
    {
      object newValue = this.Value;

      if( this.CompareObjects( newValue, this.NullValue ) == 0 )
      {
        this.TextBoxArea.SetRawTextCore( string.Empty );
      }
      else
      {
        string newText = this.GetValueAsString( newValue, string.Empty, this.ActiveEditFormatProvider );
        this.TextBoxArea.SetRawTextCore( newText );
      }
    }

    /// <summary>
    /// Checks text by invoking the type's Parse through reflection with the given styles and
    /// provider. Reflection wraps the parser's exception, so InnerException is tested for
    /// FormatException, and that case returns false.
    /// </summary>
    internal bool ValidateStringFormat( string rawText, NumberStyles numberStyles, NumberFormatInfo numberFormatInfo )
    {
      try
      {
        this.m_dataTypeInfo.ParseMethodInfo.Invoke( null, new object[] { rawText, numberStyles, numberFormatInfo } );
      }
      catch( Exception e )
      {
        if( e.InnerException is FormatException )
          return false;
      }

      return true;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Converts a value into DataType by a text round trip. The value is formatted with its own
    /// type's ToString under the edit provider, passed through FormatToEditText and parsed by
    /// TryParse. Null passes through unchanged. For example, the double 2.5 to decimal gives "2.5"
    /// and then 2.5m, while 2.5 to int fails the parse and throws.
    /// </summary>
    private object ConvertObject( object valueToConvert )
    {
      if( valueToConvert == null )
        return null;

      if( valueToConvert.GetType() == this.DataType )
        return valueToConvert;

      // A separate info is built for the source type, because m_dataTypeInfo describes the target
      // type.
      DataTypeInfo otherDataTypeInfo = new DataTypeInfo( valueToConvert.GetType() );

      string strValue = otherDataTypeInfo.InvokeToString( valueToConvert, null, this.ActiveEditFormatProvider );

      strValue = this.TextBoxArea.FormatToEditText( strValue );

      object convertedValue = null;

      if( !this.TryParse( strValue, out convertedValue ) )
        throw new ArgumentException( "The value cannot be converted into " + this.DataType.ToString() + ".", "valueToConvert" );

      return convertedValue;
    }

    /// <summary>
    /// Used during a DataType switch. All four values are converted before any is assigned, so a
    /// conversion failure leaves the control unchanged.
    /// </summary>
    private void ConvertValues()
    {
      // Convert the current Value, NullValue, MinValue and MaxValue.
      object prevValue = this.Value;
      // Undefined limits and NullValue already come from the new type's defaults at this point, so
      // their conversion returns them unchanged.
      object prevMinValue = this.MinValue;
      object prevMaxValue = this.MaxValue;
      object prevNullValue = this.NullValue;

      object newValue;
      object newNullValue;
      object newMinValue;
      object newMaxValue;

      try
      {
        newValue = this.ConvertObject( prevValue );
      }
      catch( Exception e )
      {
        throw new ArgumentException( "The value cannot be converted into the datatype specified by the control's DataType property.", "Value", e );
      }

      try
      {
        newNullValue = this.ConvertObject( prevNullValue );
      }
      catch( Exception e )
      {
        throw new ArgumentException( "NullValue cannot be converted into the datatype specified by the control's DataType property.", "NullValue", e );
      }

      try
      {
        newMinValue = this.ConvertObject( prevMinValue );
      }
      catch( Exception e )
      {
        throw new ArgumentException( "MinValue cannot be converted into the datatype specified by the control's DataType property.", "MinValue", e );
      }

      try
      {
        newMaxValue = this.ConvertObject( prevMaxValue );
      }
      catch( Exception e )
      {
        throw new ArgumentException( "MaxValue cannot be converted into the datatype specified by the control's DataType property..", "MaxValue", e );
      }

      try
      {
        // SEQUENCE IMPORTANT
        this.Value = newValue;
        // Value goes first, checked against the bounds still in place, and then NullValue.
        // MinValue and MaxValue follow, and each may clamp Value, which raises ValueChanged.
        this.NullValue = newNullValue;
        this.MinValue = newMinValue;
        this.MaxValue = newMaxValue;
      }
      catch
      {
        // SEQUENCE IMPORTANT
        this.Value = prevValue;
        // Restores the previous objects in the same order and rethrows, so the DataType setter can
        // roll back its own state.
        this.NullValue = prevNullValue;
        this.MinValue = prevMinValue;
        this.MaxValue = prevMaxValue;

        throw;
      }
    }

    /// <summary>
    /// Wires the null-mapping converters onto each Binding added to DataBindings and removes them
    /// when a binding is removed. A Refresh action changes nothing.
    /// </summary>
    private void DataBindings_CollectionChanged( object sender, CollectionChangeEventArgs e )
    {
      CollectionChangeAction action = e.Action;

      switch( action )
      {
        case CollectionChangeAction.Refresh:

          break;

        case CollectionChangeAction.Add:

          Binding binding = e.Element as Binding;

          if( binding != null )
          {
            binding.Parse += this.NumericParser;
            binding.Format += this.NumericFormatter;
          }
          break;

        case CollectionChangeAction.Remove:

          Binding removedBinding = e.Element as Binding;

          if( removedBinding != null )
          {
            removedBinding.Parse -= this.NumericParser;
            removedBinding.Format -= this.NumericFormatter;
          }
          break;
      }
    }

    /// <summary>
    /// Runs when a binding pushes a source value into the control. A DBNull becomes NullValue for a
    /// DataType target, or DisplayNullText for a string target. Other values pass through.
    /// </summary>
    private void NumericFormatter( object sender, ConvertEventArgs e )
    {
      if( e.DesiredType == this.DataType )
      {
        if( e.Value is DBNull )
          e.Value = this.NullValue;
      }
      else
      {
        if( e.DesiredType == typeof( string ) )
        {
          if( e.Value is DBNull )
            e.Value = this.DisplayNullText;
        }
      }
    }

    /// <summary>
    /// Runs when a binding writes back to the source. A value whose edit text matches NullValue's
    /// edit text is sent as DBNull. For example, with NullValue 0, a Value of 0 is formatted as
    /// "0", matches, and is stored as DBNull.
    /// </summary>
    private void NumericParser( object sender, ConvertEventArgs e )
    {
      if( e.DesiredType == this.DataType )
      {
        NumberFormatInfo info = this.ActiveEditFormatProvider;

        string nullString = this.GetValueAsString( this.NullValue, string.Empty, info );
        string valueString = this.GetValueAsString( e.Value, string.Empty, info );

        if( valueString == nullString )
          e.Value = DBNull.Value;
      }
      else
      {
        if( e.DesiredType == typeof( string ) )
        {
          NumberFormatInfo info = this.ActiveEditFormatProvider;

          // For string-typed targets the null match becomes DisplayNullText instead of DBNull.
          if( this.GetValueAsString( e.Value, string.Empty, info ) == this.GetValueAsString( this.NullValue, string.Empty, info ) )
            e.Value = this.DisplayNullText;
        }
      }
    }

    #endregion

    #region IWeakUserPreferenceChangedEventListener Members

    /// <summary>
    /// Called by the weak preference manager, possibly on another thread. Invoke runs the
    /// adjustment synchronously on the control's thread, and a direct call is made when already on
    /// it.
    /// </summary>
    void IWeakUserPreferenceChangedEventListener.HandleUserPreferenceChanged( object sender, UserPreferenceChangedEventArgs e )
    {
      if( this.InvokeRequired )
      {
        this.Invoke( new AdjustToUserPreferencesHandler( this.AdjustToUserPreferences ), new object[] { e } );
      }
      else
      {
        this.AdjustToUserPreferences( e );
      }
    }

    #endregion
  }
}
