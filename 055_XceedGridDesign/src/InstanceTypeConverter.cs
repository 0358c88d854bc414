/*
 * Lets a property grid edit a property that holds an instance of one of a fixed set of types,
 * shown as a drop-down of "(None)" followed by each type's short name. The constructor builds that
 * list once, and both GetStandardValues and ConvertFrom rely on it, with entry 0 standing for
 * null. Picking a name creates a fresh instance through Activator. Converting an instance back to
 * text gives the short name for Editors and Viewers namespace types and the full name otherwise.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace Xceed.Grid.Design
{
  internal abstract class InstanceTypeConverter : ExpandableObjectConverter
  {
    /// <summary>
    /// The order of validTypes sets the drop-down order: validTypes[i] becomes standard value i +
    /// 1.
    /// </summary>
    protected InstanceTypeConverter( Type[] validTypes )
    {
      m_validTypes = validTypes;

      // Build the collection of standard values
      string[] standardValues = new string[m_validTypes.Length + 1];

      // Add "(None)"
      standardValues[0] = "(None)";

      // Extract the Names
      for( int i = 0; i < m_validTypes.Length; i++ )
      {
        // Example: types whose Name is Alpha and Beta give { "(None)", "Alpha", "Beta" }.
        standardValues[i + 1] = m_validTypes[i].Name;
      }

      m_validTypeCollection = new StandardValuesCollection( standardValues );
    }

    public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
    {
      if( sourceType == typeof( string ) )
        return true;

      // Type is accepted so a designer can hand over a type object directly, which ConvertFrom
      // instantiates.
      if( sourceType == typeof( Type ) )
        return true;

      return base.CanConvertFrom( context, sourceType );
    }

    public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
    {
      if( value is Type )
      {
        // This needs a public parameterless constructor, or Activator throws.
        return Activator.CreateInstance( ( Type )value );
      }

      if( value is string )
      {
        // The first standard value is "(None)", so return null
        if( value.Equals( m_validTypeCollection[ 0 ] ) )
        {
          return null;
        }

        for( int i = 0; i < m_validTypes.Length; i++ )
        {
          Type validType = m_validTypes[ i ];

          // Accepting both FullName and Name lets every string ConvertTo produces convert back.
          // The first match in array order wins.
          if( value.Equals( validType.FullName ) || value.Equals( validType.Name ) )
          {
            return Activator.CreateInstance( validType );
          }
        }
      }

      // Strings that match no entry reach the base TypeConverter, which throws
      // NotSupportedException.
      return base.ConvertFrom( context, culture, value );
    }

    public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
    {
      if( destinationType == null )
        throw new ArgumentNullException( "destinationType" );

      if( destinationType == typeof( string ) )
      {
        // Null maps to "(None)", which ConvertFrom turns back into null.
        if( value == null )
          return m_validTypeCollection[ 0 ];

        if( value is string )
          return value;

        Type type = value.GetType();
        string result = type.FullName;
               
        // These short names are the ones listed in the drop-down. Types elsewhere keep their full
        // name, which ConvertFrom still matches.
        if( result.StartsWith( "Xceed.Grid.Editors." ) )
          return type.Name;

        if( result.StartsWith( "Xceed.Grid.Viewers." ) )
          return type.Name;

        return result;
      }

      return base.ConvertTo( context, culture, value, destinationType );
    }

    public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
    {
      return m_validTypeCollection;
    }

    public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
    {
      // Exclusive makes the property grid accept only listed values rather than free text.
      return true;
    }

    public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
    {
      return true;
    }

    public override bool GetPropertiesSupported( ITypeDescriptorContext context )
    {
      // Sub-properties expand only when the descriptor reports that the current value should be
      // serialized.
      return ( context.PropertyDescriptor.ShouldSerializeValue( context.Instance ) == true )
        && ( base.GetPropertiesSupported( context ) == true );
    }

    private Type[] m_validTypes;
    private StandardValuesCollection m_validTypeCollection;
  }
}
