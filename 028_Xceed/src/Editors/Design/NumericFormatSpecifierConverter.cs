/*
 * Lets a property grid show .NET numeric format specifiers by name while storing the one-letter
 * code. ConvertTo turns a stored code such as "c" into "Currency" for display. ConvertFrom turns a
 * chosen or typed name back into the code. Both look up the same static table, and the drop-down
 * list is built from its descriptions. The list is not exclusive, so text that matches no
 * description, such as "n2", passes through to the base string conversion as typed.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows.Forms;

namespace Xceed.Editors.Design
{
	class NumericFormatSpecifierConverter: StringConverter
	{
		/// <summary>
		/// Pairs each format code with its display name; both conversion directions and the
		/// drop-down read this one table, so adding a row updates all three.
		/// </summary>
		private static StandardValue[] NumberStandardValueList = new StandardValue[] 
		{
			new StandardValue("g", "General"),
			new StandardValue("c", "Currency"),
			new StandardValue("f", "Fixed-point"),
			new StandardValue("n", "Number"),
			new StandardValue("p", "Percent"),
			new StandardValue("d", "Decimal"),			
			new StandardValue("e", "Scientific")
		};

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if( sourceType == typeof( string ) )
				return true;

			return base.CanConvertFrom( context, sourceType );
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if( destinationType == typeof( string ) )
				return true;

			return base.CanConvertTo( context, destinationType );
		}
		
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if( value is string )
			{
				foreach( StandardValue val in NumberStandardValueList )
				{
					// Matching is exact and case-sensitive, so "currency" matches nothing and is
					// handed to the base converter unchanged.
					if( ( string )value == val.Description )
						return val.Format;
				}
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A null context skips the lookup, so the raw code is returned without a name.
			if( destinationType == typeof( string ) && context != null )
			{
				foreach( StandardValue val in NumberStandardValueList )
				{
					// A code with no entry, such as "G" or "n2", finds no match and is shown as
					// stored.
					if( (string)value == val.Format )
						return val.Description;
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
		
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StandardValuesCollection coll = null;
			StringCollection stringcoll = new StringCollection();
			StandardValue[] standardValues = NumberStandardValueList;

			// If the table were empty, this returns null rather than an empty collection.
			if( ( standardValues != null ) && ( standardValues.Length > 0 ) )
			{
				foreach( StandardValue val in standardValues )
				{
					stringcoll.Add( val.Description );
				}	
				
				coll = new StandardValuesCollection(stringcoll);
			}

			return coll;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Returning false keeps the grid's text box editable, so custom specifiers can be
			// typed in addition to the listed names.
			return false;
		}

		/// <summary>
		/// One row of the table: the code that is stored and the name that is shown.
		/// </summary>
		private struct StandardValue
		{
			public string Format;
			public string Description;
			public StandardValue(string format, string description)
			{
				Format = format;
				Description = description;
			}
		}
	}
}
