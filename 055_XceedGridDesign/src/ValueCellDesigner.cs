using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Grid;

namespace Xceed.Grid.Design
{
	/// <summary>
	/// Class used to customize the design aspect of a ValueCell object. You should
	/// never have to use it in your code.
	/// </summary>
	internal class ValueCellDesigner : CellDesigner
	{

		/// <summary>
		/// Initializes the designer and ensures a default is set to the Value property.
		/// </summary>
		public override void Initialize( IComponent component )
		{
			base.Initialize( component );

			ValueCell cell = component as ValueCell;

			// This check runs after base.Initialize, so the base designer has already taken the
			// component when it throws.
			if( cell == null )
				throw new System.ArgumentException( "ValueCellDesigner has to be used by a ValueCell instance." );

			// A null Value is replaced with "" so it equals the DefaultValue("") declared below.
			// The designer then treats it as the default and does not serialize it.
			if( cell.Value == null )
			{
				cell.Value = "";
			}
		}

		/// <summary>
		/// Overrides post-processing filtered properties and prepares them for the
		/// editor (adds appropriate category and description attributes).
		/// </summary>
		/// <param name="properties">A list of properties that are filtered.</param>
		protected override void PostFilterProperties( IDictionary properties )
		{
			// The Value descriptor is rebuilt with these attributes, and StringConverter makes the
			// property grid edit it as text.
			properties[ "Value" ] = TypeDescriptor.CreateProperty(
				typeof( ValueCell ),
				( PropertyDescriptor )properties[ "Value" ],
				new Attribute[] {
				( Attribute ) BrowsableAttribute.Yes,
				( Attribute ) DesignerSerializationVisibilityAttribute.Visible,
				CategoryAttribute.Appearance,
				LocalizableAttribute.Yes,
				ApplyToDesignerAttribute.Yes,
				new DescriptionAttribute( "The content of the cell." ),
				new DefaultValueAttribute( "" ),
				new AmbientValueAttribute( "" ),
				new TypeConverterAttribute( typeof( StringConverter ) )
				} );

			base.PostFilterProperties( properties );
		}
	}

	/// <summary>
	/// TypeConverter that displays a DropDown list for users to select a column
	/// that contains the revelant value.
	/// </summary>
	internal class ValueMemberConverter : TypeConverter
	{
		// Caption used for None
		private static readonly string None = "(none)";

		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			if( sourceType == typeof( string ) )
			{
				return true;
			}

			return base.CanConvertFrom( context, sourceType );
		}

		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
		{
			if( destinationType == typeof( string ) )
			{
				return true;
			}

			return base.CanConvertTo( context, destinationType );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if( value is string )
			{
				// "(none)" maps back to an empty string; ConvertTo does the reverse, so the pair
				// round-trips.
				if( ( string )value == None )
				{
					return String.Empty;
				}
				else
				{
					return value;
				}
			}

			return base.ConvertFrom( context, culture, value );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if( destinationType == typeof( string ) )
			{
				// A null value is returned as is rather than shown as "(none)".
				if( ( string )value == String.Empty )
				{
					return None;
				}
				else
				{
					return value;
				}
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override bool GetStandardValuesSupported( ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
		{
			// Exclusive values restrict the drop-down to the listed names; free text cannot be
			// typed in.
			return true;
		}

		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			if( context != null )
			{
				return new StandardValuesCollection( this.GetColumnNames( context ) );
			}

			return null;
		}

		private string[] GetColumnNames( ITypeDescriptorContext context )
		{
			ArrayList list = new ArrayList();

			list.Add( None );

			if( context != null )
			{
				// Get all names
				if( context.Instance is GridControl )
				{
					foreach( Column c in ( ( GridControl )context.Instance ).Columns )
					{
						list.Add( c.FieldName );
					}
				}
				else if( context.Instance is Xceed.Grid.Editors.ComboBoxEditor )
				{
					foreach( Xceed.Editors.ColumnInfo info in ( ( Xceed.Grid.Editors.ComboBoxEditor )context.Instance ).Columns )
					{
						list.Add( info.Name );
					}
				}
				else if( context.Instance is Viewers.ComboBoxViewer )
				{
					// The viewer supplies its own list, which replaces the one built so far, so
					// "(none)" is inserted again.
					list = ( ( Viewers.ComboBoxViewer )context.Instance ).GetColumnNames();
					list.Insert( 0, None );
				}

				// The sort covers "(none)" too, so its place depends on the comparison. Duplicate
				// names are kept.
				list.Sort();
			}

			return ( string[] )list.ToArray( typeof( string ) );
		}
	}
}
