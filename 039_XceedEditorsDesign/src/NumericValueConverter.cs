using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Xceed.Editors.Design
{
	/// <summary>
	/// Design-time converter that parses the property grid's text into the data type of the
	/// WinNumericTextBox being edited.
	/// </summary>
	public class NumericValueConverter : StringConverter
	{
		public override bool CanConvertFrom( ITypeDescriptorContext context,
																																	Type sourceType )
		{
			// this is design time convertion from string to a numeric data type.
			if( context.Instance is WinNumericTextBox )
			{

				// Only string sources are accepted for a WinNumericTextBox; any other source type
				// throws instead of returning false.
				if( sourceType != typeof( string ) )
				{
					throw new Exception( "CanConvertFrom was called with a sourceType different than string.  The sourceType dataType is: " +
						sourceType.ToString() );
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		// Overrides the CanConvertTo method of TypeConverter.
		public override bool CanConvertTo( ITypeDescriptorContext context,
																																Type destinationType )
		{
			if( context.Instance is WinNumericTextBox )
			{
				return true;
			}
			else
			{
				return false;
			}
		}


		// Overrides the ConvertFrom method of TypeConverter.
		public override object ConvertFrom( ITypeDescriptorContext context,
																																	CultureInfo culture,
																																	object value )
		{
			string stringValue = value as string;

			if( stringValue == null )
			{
				// it shouldn't really happen but we'll be safe:
				throw new InvalidOperationException( "The value taken from the designer is not a string !" );
			}

			WinNumericTextBox numericTextBox = context.Instance as WinNumericTextBox;
			if( numericTextBox == null )
			{
				// this should never happen
				throw new InvalidOperationException( "The context's instance must be a WinNumericTextBox." );
			}

			// Throws when the instance is not a WinNumericTextBox; the returned type is not used.
			GetDataType( context.Instance );

			object inputValue;

			// Parsing is left to the control so the result matches its own working DataType.
			if( !numericTextBox.TryParse( stringValue, out inputValue ) )
			{
				throw new InvalidOperationException( "The value taken from the designer cannot be parsed into the WinNumericTextBox's working DataType." );
			}

			return inputValue;
		}


		// Overrides the ConvertTo method of TypeConverter.
		public override object ConvertTo( ITypeDescriptorContext context,
																																CultureInfo culture, object value, Type destinationType )
		{
			// Only string output is supported; every other destination type throws.
			if( destinationType != typeof( string ) )
			{
				throw new NotSupportedException( "Cannot convert the persisted object to anything but a string." );
			}

			// convert the object to a string so that more than one call to
			// ConvertTo with he same object will return identical results.
			if( value == null )
				return String.Empty;

			return value.ToString();
		}

		private Type GetDataType( object instance )
		{
			if( instance != null )
			{
				WinNumericTextBox numeric = instance as WinNumericTextBox;
				if( !( instance is WinNumericTextBox ) )
				{
					throw new InvalidOperationException( "GetDataType was called on a context instance which is not a WinNumericTextBox." );
				}

				return numeric.DataType;
			}

			return null;
		}
	}
}
