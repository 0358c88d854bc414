/*
 * Models one spreadsheet data validation rule: a value type, a comparison operator, a single value
 * or a min/max pair, optional input and error messages, and the cell ranges it covers. The value
 * setters pass every input through ValidateValueType, which turns it into the type's runtime form
 * (int, double, DateTime or string) and throws on input it can't convert. Type and ComparisonType
 * are fixed at construction because the setters consult them to decide whether Value or
 * MinValue/MaxValue may be set. Read fills a rule already built with its type and operator from
 * the sqref attribute and formula children, Write emits the same element, and Validate tests a
 * cell value against the stored operands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
	/// <summary>
	/// Thrown by ValidateValueType when a value can't be converted for the rule's type; Validate
	/// catches it and reports the value as invalid.
	/// </summary>
	internal class DataValidationException : Exception
	{
		public DataValidationException( string message ) : base( message )
		{
		}
	}

	public class DataValidation : IEquatable<DataValidation>
	{
		/// <summary>
		/// When null, Write still emits showInputMessage="1" but no prompt text.
		/// </summary>
		public DataValidationMessage InputMessage;
		public DataValidationError Error;

		/// <summary>
		/// Single operand for operators other than Between and NotBetween, and the formula text for
		/// List and Custom rules.
		/// </summary>
		IComparable m_value;
		/// <summary>
		/// Bounds used only by Between and NotBetween; they are stored already converted by
		/// ValidateValueType.
		/// </summary>
		IComparable m_minValue;
		IComparable m_maxValue;

		/// <summary>
		/// Cell ranges the rule applies to; DataValidationCollection listens to its empty-range
		/// event to drop the rule.
		/// </summary>
		public ExcelRangeBuilder RangeBuilder { get; private set; } = new ExcelRangeBuilder( );

		public static DataValidation Create( ValidationType type, DataComparisonType comparisonType = DataComparisonType.Between )
		{
			return new DataValidation( type, comparisonType );
		}

		private string Sqref
		{
			get
			{
				string sqref = "";
				// Notations are joined with single spaces, for example "A1:A5 C3", which is the
				// form Read splits back apart.
				RangeBuilder.GetNotations( ).ForEach( delegate ( string range )
				{
				   sqref += range + " ";
				} );
				// Remove trailing whitespace
				return sqref.Trim( );
			}
		}

		public bool IgnoreBlank { get; set; } = true;
		/// <summary>
		/// Written inverted: only a false value produces showDropDown="1".
		/// </summary>
		public bool InCellDropdown { get; set; } = true;

		public DataValidation( ValidationType type = ValidationType.AnyValue,DataComparisonType comparisonType = DataComparisonType.Between )
		{
			Type = type;
			ComparisonType = comparisonType;
		}

		public IComparable Value
		{
			get
			{
				return m_value;
			}

			set
			{
				// Because the default operator is Between, a rule created as
				// DataValidation.Create(ValidationType.WholeNumber) rejects Value and needs
				// MinValue and MaxValue; AnyValue, List and Custom accept Value with any operator.
				if( ( Type != ValidationType.Custom ) && ( Type != ValidationType.AnyValue ) && ( Type != ValidationType.List ) && ( ( ComparisonType == DataComparisonType.Between ) || ( ComparisonType == DataComparisonType.NotBetween ) ) )
				{
					throw new InvalidDataException( "You must Set MinValue and Max Value, not Value, for ComparisonType : " + ComparisonType.ToString( ) );
				}
				m_value = ValidateValueType( value );
			}
		}

		public IComparable MinValue
		{
			get
			{
				return m_minValue;
			}

			set
			{
				// The value is converted here, and the converted object is what gets stored.
				IComparable convertedValue = ValidateValueType( value );
				// Conversion runs before this check, so an unconvertible value throws even when
				// the operator would reject it. A null input stores null rather than the converted
				// result, for example 0 from Convert.ToInt32.
				if( ( ComparisonType == DataComparisonType.Between ) || ( ComparisonType == DataComparisonType.NotBetween ) )
				{
					m_minValue = ( value != null ) ? convertedValue : null;
				}
				else if( value != null )
				{
					throw new InvalidDataException( "You must set Value, not MinValue with this Type and ComparisonType" );
				}
			}
		}

		public IComparable MaxValue
		{
			get
			{
				return m_maxValue;
			}

			set
			{
				IComparable convertedValue = ValidateValueType( value );
				if( ( ComparisonType == DataComparisonType.Between ) || ( ComparisonType == DataComparisonType.NotBetween ) )
				{
					// Same rule as MinValue: a null input clears the bound, and a non-null input
					// is rejected unless the operator is Between or NotBetween.
					m_maxValue = ( value != null ) ? convertedValue : null;
				}
				else if( value != null )
				{
					throw new InvalidDataException( "You must set Value, not MaxValue, for ComparisonType : " + ComparisonType.ToString( ) );
				}
			}
		}

		public ValidationType Type { get; private set; }
		public DataComparisonType ComparisonType { get; private set; }

		#region Set Methods

		/// <summary>
		/// Each Set method returns this so calls can be chained after Create.
		/// </summary>
		public DataValidation SetInputMessage( string title, string text, bool show = true )
		{
			InputMessage = new DataValidationMessage( title, text, show );
			return this;
		}

		public DataValidation SetValue( IComparable value )
		{
			if( ( Type != ValidationType.AnyValue ) && ( Type != ValidationType.List ) && ( Type != ValidationType.Custom ) && ( ( ComparisonType == DataComparisonType.Between ) || ( ComparisonType == DataComparisonType.NotBetween ) ) )
			{
				throw new InvalidDataException( "You must use SetRange, not SetValue, for ComparisonType : " + ComparisonType.ToString( ) );
			}
			Value = value;
			return this;
		}

		public DataValidation SetRange( IComparable minValue, IComparable maxValue )
		{
			// Passing this check is not enough on its own: for List or Custom rules with a
			// single-operand operator, the MaxValue and MinValue setters still throw on non-null
			// bounds.
			if( ( ( Type != ValidationType.AnyValue ) ) && ( Type != ValidationType.List ) && ( Type != ValidationType.Custom ) && ( ( ComparisonType != DataComparisonType.Between ) && ( ComparisonType != DataComparisonType.NotBetween ) ) )
			{
				throw new InvalidDataException( "You must use SetValue(), not SetRange(), for this Type or ComparisonType" );
			}
			MaxValue = maxValue;
			MinValue = minValue;
			return this;
		}

		public DataValidation SetError( string title, string text, DataValidationErrorStyle style = DataValidationErrorStyle.Stop, bool show = true )
		{
			Error = new DataValidationError( title, text, style, show );
			return this;
		}

		/// <summary>
		/// Notations are added to the existing ranges, not substituted for them.
		/// </summary>
		public DataValidation SetNotations( IEnumerable<string> notations )
		{
			RangeBuilder.Add( notations );
			return this;
		}

		#endregion

		/// <summary>
		/// Expects the reader on a dataValidation start element. Without a sqref attribute it
		/// returns before consuming anything, so the rule keeps no ranges and no operands.
		/// </summary>
		internal void Read( XmlReader xmlReader )
		{
			if( xmlReader.GetAttribute( "sqref" ) == null )
				return;

			RangeBuilder.Add( xmlReader.GetAttribute( "sqref" ).Split( ' ' ).ToList( ) );

			string formula1 = null, formula2 = null;

			// Scans forward to the matching end element, capturing the text of formula1 and
			// formula2; ReadElementContentAsString moves the reader past each formula element.
			while( xmlReader.Read( ) )
			{
				if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.Name == "formula1" ) )
				{
					formula1 = xmlReader.ReadElementContentAsString( );
				}
				if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.Name == "formula2" ) )
				{
					formula2 = xmlReader.ReadElementContentAsString( );
				}
				if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "dataValidation" ) )
				{
					break;
				}
			}

			// List, Custom and single-operand operators read only formula1 as Value. Between and
			// NotBetween on other types read formula1 as the minimum and formula2 as the maximum.
			if( ( Type == ValidationType.List ) || ( Type == ValidationType.Custom ) || ( ( ComparisonType != DataComparisonType.Between ) && ( ComparisonType != DataComparisonType.NotBetween ) ) )
			{
				SetValue( StringToValueObject( formula1 ) );
			}
			else
			{
				SetRange( StringToValueObject( formula1 ), StringToValueObject( formula2 ) );
			}
		}

		internal void Write( XmlWriter xmlWriter )
		{
			xmlWriter.WriteStartElement( "dataValidation" );
			// AnyValue omits the type attribute entirely. WholeNumber maps to "whole"; other names
			// only lose their first capital, so TextLength becomes "textLength".
			if( Type != ValidationType.AnyValue )
			{
				if( Type == ValidationType.WholeNumber )
				{
					xmlWriter.WriteAttributeString( "type", "whole" );
				}
				else
				{
					string type = Type.ToString( );
					// Make it lowercase for the first letter
					xmlWriter.WriteAttributeString( "type", type[ 0 ].ToString( ).ToLower( ) + type.Substring( 1 ) );
				}
			}

			// Between is the implied operator and is not written. GreaterThanOrEqual becomes
			// "greaterThanOrEqual", which DataValidationCollection.Read capitalizes back.
			if( ComparisonType != DataComparisonType.Between )
			{
				string comparisonType = ComparisonType.ToString( );
				// Make it lowercase for the first letter
				comparisonType = comparisonType[ 0 ].ToString( ).ToLower( ) + comparisonType.Substring( 1 );
				xmlWriter.WriteAttributeString( "operator", comparisonType );
			}

			if( IgnoreBlank )
			{
				xmlWriter.WriteAttributeString( "allowBlank", "1" );
			}

			if( !InCellDropdown )
			{
				xmlWriter.WriteAttributeString( "showDropDown", "1" );
			}

			if( InputMessage != null )
			{
				xmlWriter.WriteAttributeString( "showInputMessage", ( InputMessage.Show ) ? "1" : "0" );
				xmlWriter.WriteAttributeString( "prompt", InputMessage.Text );
				xmlWriter.WriteAttributeString( "promptTitle", InputMessage.Title );
			}
			else
			{
				xmlWriter.WriteAttributeString( "showInputMessage", "1" );
			}

			if( Error != null )
			{
				xmlWriter.WriteAttributeString( "showErrorMessage", ( Error.Show ) ? "1" : "0" );
				xmlWriter.WriteAttributeString( "error", Error.Text );
				xmlWriter.WriteAttributeString( "errorTitle", Error.Title );
				// The whole style name is lowercased, so Stop becomes "stop".
				xmlWriter.WriteAttributeString( "errorStyle", Error.Style.ToString( ).ToLower( ) );
			}
			else
			{
				xmlWriter.WriteAttributeString( "showErrorMessage", "1" );
			}

			string notations = Sqref;
			if( !string.IsNullOrEmpty( notations ) )
			{
				xmlWriter.WriteAttributeString( "sqref", notations );
			}

			// Bounds are written only when both are set; otherwise Value, if any, goes out as
			// formula1.
			if( ( MinValue != null ) && ( MaxValue != null ) )
			{
				xmlWriter.WriteElementString( "formula1", ValueObjectToString( MinValue ) );
				xmlWriter.WriteElementString( "formula2", ValueObjectToString( MaxValue ) );
			}
			else if( Value != null )
			{
				xmlWriter.WriteElementString( "formula1", ValueObjectToString( Value ) );
			}

			xmlWriter.WriteEndElement( );
		}

		/// <summary>
		/// Returns true for null or non-IComparable input. The input is converted like stored
		/// values, so the string "7" becomes 7 for WholeNumber. Any exception, including a failed
		/// conversion, yields false.
		/// </summary>
		internal bool Validate( object value )
		{
			if( value == null )
				return true;

			if( !( value is IComparable ) )
				return true;

			try
			{
				IComparable comparableValue = ValidateValueType( (IComparable)value );
				// Once conversion succeeds, these types accept any value; no list membership or
				// formula is checked here.
				if( ( Type == ValidationType.List ) || ( Type == ValidationType.Custom ) || ( Type == ValidationType.AnyValue ) )
				{
					return true;
				}
				switch( ComparisonType )
				{
					case DataComparisonType.Between:
						// The bounds are inclusive: with min 1 and max 10, the value 10 passes and
						// 11 fails.
						if( ( comparableValue.CompareTo( ValidateValueType( m_minValue ) ) < 0 ) || ( comparableValue.CompareTo( ValidateValueType( m_maxValue ) ) > 0 ) )
						{
							return false;
						}
						break;
					case DataComparisonType.NotBetween:
						// A value equal to either bound is inside the range and therefore fails.
						if( ( comparableValue.CompareTo( ValidateValueType( m_minValue ) ) >= 0 ) && ( comparableValue.CompareTo( ValidateValueType( m_maxValue ) ) <= 0 ) )
						{
							return false;
						}
						break;
					case DataComparisonType.Equal:
						// Equality goes through EqualValues, so doubles within 5% of each other
						// count as equal.
						if( !EqualValues( m_value, comparableValue ) )
						{
							return false;
						}

						break;
					case DataComparisonType.NotEqual:
						if( EqualValues( m_value, comparableValue ) )
						{
							return false;
						}
						break;

					case DataComparisonType.GreaterThan:
						// m_value was converted when it was set, so it is compared without being
						// converted again.
						if( ( comparableValue.CompareTo( m_value ) <= 0 ) )
						{
							return false;
						}
						break;

					case DataComparisonType.LessThan:
						if( ( comparableValue.CompareTo( m_value ) >= 0 ) )
						{
							return false;
						}
						break;

					case DataComparisonType.GreaterThanOrEqual:
						if( ( comparableValue.CompareTo( m_value ) < 0 ) )
						{
							return false;
						}
						break;

					case DataComparisonType.LessThanOrEqual:
						if( ( comparableValue.CompareTo( m_value ) > 0 ) )
						{
							return false;
						}
						break;

				}
			}
			catch( Exception )
			{
				return false;
			}

			return true;
		}

		#region Private Methods

		/// <summary>
		/// Converts a value into the runtime type the rule compares with. AnyValue falls to the
		/// default and is returned unchanged.
		/// </summary>
		private IComparable ValidateValueType( IComparable value )
		{
			switch( Type )
			{
				case ValidationType.WholeNumber:
				{
					try
					{
						// Convert.ToInt32 rounds a double to the nearest integer, so 3.7 becomes
						// 4.
						return Convert.ToInt32( value );
					}
					catch( Exception )
					{
						throw new DataValidationException( "Value must be able to convert to type int for WholeNumber Validation" );
					}
				}
				case ValidationType.Decimal:
				{
					try
					{
						return Convert.ToDouble( value );
					}
					catch( Exception )
					{
						throw new DataValidationException( "Value must be able to convert to type double for Decimal Validation" );
					}
				}
				case ValidationType.Date:
				{
					// Strings go through DateTime.Parse with the current culture. Its
					// FormatException is not wrapped, and null matches neither branch and throws.
					if( value is DateTime )
					{
						return (DateTime)value;
					}
					else if( value is string )
					{
						return DateTime.Parse( (string)value );
					}
					throw new DataValidationException( "Value must be of type DateTime or date formatted string for Date Validation" );
				}
				case ValidationType.Time:
				{
					if( value is DateTime )
					{
						return (DateTime)value;
					}
					else if( value is string )
					{
						return DateTime.Parse( (string)value );
					}
					throw new DataValidationException( "Value must be of type DateTime or date formatted string for Time Validation" );
				}
				case ValidationType.TextLength:
				{
					try
					{
						int intValue = Convert.ToInt32( value );
						if( intValue < 0 )
						{
							throw new DataValidationException( "Value must be greater than or equal to 0 for TextLength Validation" );
						}
						return intValue;
					}
					catch( Exception )
					{
						throw new DataValidationException( "Value must be able to convert to type int for TextLength Validation" );
					}
				}
				case ValidationType.List:
				{
					// List accepts null or a string.
					if( ( !( value is string ) ) && ( value != null ) )
					{
						throw new DataValidationException( "Value must be of type string for List Validation" );
					}

					return value;
				}
				case ValidationType.Custom:
				{
					// Custom needs a non-null string.
					if( ( !( value is string ) ) || ( value == null ) )
					{
						throw new DataValidationException( "Value must be of type string for Custom Validation" );
					}

					return value;
				}
				default:
				{
					return value;
				}
			}
		}

		/// <summary>
		/// Parses formula text read from the file. Date formulas are integer serial numbers and
		/// Time formulas are fractional numbers, both turned into DateTime values by
		/// ExcelDateTimeConverter.
		/// </summary>
		private IComparable StringToValueObject( string value )
		{
			switch( Type )
			{
				case ValidationType.WholeNumber:
				{
					return int.Parse( value );
				}
				case ValidationType.Decimal:
				{
					return double.Parse( value );
				}
				case ValidationType.Date:
				{
					return ExcelDateTimeConverter.DateExcelToDateTime( int.Parse( value ) );
				}
				case ValidationType.Time:
				{
					return ExcelDateTimeConverter.TimeExcelToDateTime( double.Parse( value ) );
				}
				case ValidationType.TextLength:
				{
					return int.Parse( value );
				}
				default:
				{
					return (IComparable)HelperFunctions.ConvertStringToValueType( value );
				}
			}
		}

		/// <summary>
		/// Inverse of StringToValueObject: Date and Time values must be DateTime and are written as
		/// serial numbers; all other values use ToString.
		/// </summary>
		private string ValueObjectToString( object value )
		{
			if( Type == ValidationType.Date )
			{
				return ExcelDateTimeConverter.DateTimeToDateExcel( (DateTime)value ).ToString( );
			}
			else if( Type == ValidationType.Time )
			{
				return ExcelDateTimeConverter.DateTimeToTimeExcel( (DateTime)value ).ToString( );
			}

			return value.ToString( );
		}

		/// <summary>
		/// Two nulls are equal and a single null is not. Doubles match when their difference is
		/// under 5% of their mean: 100 and 104 have a mean of 102, a tolerance of 5.1 and a
		/// difference of 4, so they match. Date rules compare only the date part and Time rules
		/// only the time of day.
		/// </summary>
		private bool EqualValues( IComparable local, IComparable other )
		{
			if( local == null && other == null )
				return true;
			else if( local == null && other != null )
				return false;
			else if( local != null && other == null )
				return false;

			if( ( local is double ) && ( other is double ) )
			{
				double maxAllowedError = Math.Abs( ( ( (double)local + (double)other ) / 2 ) * 0.05 );
				double difference = Math.Abs( (double)local - (double)other );
				return ( difference < maxAllowedError );
			}
			if( Type == ValidationType.Date && other is DateTime )
			{
				DateTime localValue = local is DateTime ? (DateTime)local : DateTime.Parse( (string)local );
				DateTime otherValue = local is DateTime ? (DateTime)other : DateTime.Parse( (string)other );

				return localValue.Date == otherValue.Date;
			}
			if( Type == ValidationType.Time && other is DateTime )
			{
				DateTime localValue = local is DateTime ? (DateTime)local : DateTime.Parse( (string)local );
				DateTime otherValue = local is DateTime ? (DateTime)other : DateTime.Parse( (string)other );

				return localValue.TimeOfDay.Equals( otherValue.TimeOfDay );
			}

			return local.Equals( other );
		}

		#endregion

		#region Equality, Hashing & Cloning

		/// <summary>
		/// Messages, type, operator, the three operands and both flags are compared; ranges are
		/// not. The collection's HashSet therefore treats two rules that differ only in their
		/// ranges as the same rule.
		/// </summary>
		public bool Equals( DataValidation other )
		{
			if( other == null )
			{
				return false;
			}

			if( ( other.InputMessage == null && InputMessage != null )
			  || ( InputMessage == null && other.InputMessage != null ) )
			{
				return false;
			}

			if( InputMessage != null && !InputMessage.Equals( other.InputMessage ) )
			{
				return false;
			}

			if( ( other.Error == null && Error != null )
			  || ( Error == null && other.Error != null ) )
			{
				return false;
			}

			if( Error != null && !Error.Equals( other.Error ) )
			{
				return false;
			}

			return ( other.Type == Type
			 && other.ComparisonType == ComparisonType
			 && EqualValues( Value, other.Value )
			 && EqualValues( MinValue, other.MinValue )
			 && EqualValues( MaxValue, other.MaxValue )
			 && InCellDropdown == other.InCellDropdown
			 && IgnoreBlank == other.IgnoreBlank );
		}

		public override bool Equals( object obj )
		{
			DataValidation other = obj as DataValidation;
			return other != null && Equals( other );
		}

		/// <summary>
		/// Combines fields with 17 and multiplier 31. Null operands and messages are skipped, and
		/// the two flags are not included.
		/// </summary>
		public override int GetHashCode( )
		{
			int result = 17;
			result = ( result * 31 ) + Type.GetHashCode( );
			result = ( result * 31 ) + ComparisonType.GetHashCode( );
			if( Value != null )
			{
				result = ( result * 31 ) + Value.GetHashCode( );
			}

			if( MinValue != null )
			{
				result = ( result * 31 ) + MinValue.GetHashCode( );
			}

			if( MaxValue != null )
			{
				result = ( result * 31 ) + MaxValue.GetHashCode( );
			}

			if( InputMessage != null )
			{
				result = ( result * 31 ) + InputMessage.GetHashCode( );
			}

			if( Error != null )
			{
				result = ( result * 31 ) + Error.GetHashCode( );
			}

			return result;
		}

		/// <summary>
		/// Operands are copied through the property setters, so they are converted again. The clone
		/// gets a new, empty RangeBuilder, so its ranges must be added separately.
		/// </summary>
		public DataValidation Clone( )
		{
			DataValidation result = new DataValidation( Type, ComparisonType );
			if( Value != null )
			{
				result.Value = Value;
			}
			if( MinValue != null )
			{
				result.MinValue = MinValue;
			}
			if( MaxValue != null )
			{
				result.MaxValue = MaxValue;
			}
			result.IgnoreBlank = IgnoreBlank;
			result.InCellDropdown = InCellDropdown;

			if( InputMessage != null )
			{
				result.InputMessage = InputMessage.Clone( );
			}

			if( Error != null )
			{
				// The override returns a DataValidationError typed as its base class, so the cast
				// back is valid.
				result.Error = (DataValidationError)Error.Clone( );
			}

			return result;
		}

		#endregion
	}
}
