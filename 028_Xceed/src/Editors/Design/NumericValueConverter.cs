/*
 * Converts design-time text to and from the value of a WinNumericTextBox. It works only when the
 * grid's context instance is a WinNumericTextBox. In that case typed text is parsed with the box's
 * own TryParse, so the result has the box's working data type. Values are shown with ToString, and
 * null is shown as an empty string.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Xceed.Editors.Design
{
	public class NumericValueConverter: StringConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Any other instance type makes conversion unsupported. A null context would fail here
			// before any type check.
			WinNumericTextBox wePanel = context.Instance as WinNumericTextBox;

			if (wePanel != null)
			{
				// For a WinNumericTextBox, only string input is accepted. Any other source type
				// throws instead of returning false.
				if (sourceType != typeof(string))
				  throw new Exception("CanConvertFrom was called with a sourceType different than string.  The sourceType dataType is: " + sourceType.ToString());
				return true;				
			}

			return false;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			WinNumericTextBox wePanel = context.Instance as WinNumericTextBox;

			if (wePanel != null)
			{								
				return true;				
			}
			
			return false;
		}		

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string s = value as string;

			if (s == null)
			{
			  throw new InvalidOperationException("The value taken from the designer is not a string !");
			}

			WinNumericTextBox numericTextBox = context.Instance as WinNumericTextBox;

			if (numericTextBox == null)
			{
				throw new InvalidOperationException ("The context's instance must be a WinNumericTextBox.");
			}

			GetDataType(context.Instance);

			object result;
			// Parsing is done by the text box so that its own data type and parse rules apply.
			// Text the box rejects becomes an exception, which the property grid can report to the
			// user.
			bool parsed = numericTextBox.TryParse(s, out result);
			if (! parsed )
			{
				throw new InvalidOperationException("The value taken from the designer cannot be parsed into the WinNumericTextBox's working DataType.");
			}
			
			// We need to return the value parsed into the TextBoxes's data type.		
			return result;
		}
		
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if( destinationType != typeof( string ) )
			{
				throw new NotSupportedException("Cannot convert the persisted object to anything but a string.");
			}
		 
			if( value == null )
			{
				// An unset value is shown as an empty cell rather than as the text "null".
				return string.Empty;
			}

			return value.ToString();
		}

		/// <summary>
		/// Returns the box's DataType, returns null for a null instance, and throws for any other
		/// object type.
		/// </summary>
		private Type GetDataType(object instance)
		{
			if (instance!=null)
			{
				WinNumericTextBox numericTextBox = instance as  WinNumericTextBox;
				if (numericTextBox == null)
				{
					throw new InvalidOperationException("GetDataType was called on a context instance which is not a WinNumericTextBox.");
				}
 
				Type result = numericTextBox.DataType;
				return result;
			}
			return null;
		}
	}
}
