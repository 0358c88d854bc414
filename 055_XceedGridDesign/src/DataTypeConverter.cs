/*
 * Type converter for a column's DataType that offers a fixed list of primitive, string, image and
 * nullable value types and converts them to and from display text. A nullable type is shown as its
 * underlying type's full name with a trailing question mark. ConvertFrom reverses this by matching
 * the text against the same names. For code generation a type becomes an InstanceDescriptor that
 * calls Type.GetType with the assembly-qualified name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;


namespace Xceed.Grid.Design
{
  internal class DataTypeConverter : TypeListConverter
  {
    public DataTypeConverter()
      : base(
          new Type[]
          {
            typeof( bool ),
            typeof( byte ),
            typeof( char ),
            typeof( DateTime ),
            typeof( decimal ),
            typeof( double ),
            typeof( short ),
            typeof( int ),
            typeof( long ),
            typeof( float ),
            typeof( string ),
            typeof( ushort ),
            typeof( uint ),
            typeof( ulong ),
            typeof( System.Drawing.Bitmap ),
            typeof( System.Drawing.Image ),
            typeof( Nullable<bool> ),
            typeof( Nullable<byte> ),
            typeof( Nullable<char> ),
            typeof( Nullable<DateTime> ),
            typeof( Nullable<decimal> ),
            typeof( Nullable<double> ),
            typeof( Nullable<short> ),
            typeof( Nullable<int> ),
            typeof( Nullable<long> ),
            typeof( Nullable<float> ),
            typeof( Nullable<ushort> ),
            typeof( Nullable<uint> ),
            typeof( Nullable<ulong> )
          } )
    {
    }

    public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
    {
      string valueAsString = value as string;
      if( valueAsString != null )
      {
        // Matching is exact and case-sensitive against names built the same way as in ConvertTo;
        // text that matches none falls through to TypeListConverter.
        foreach( Type t in this.GetStandardValues( null ) )
        {
          Type underlyingType = Nullable.GetUnderlyingType( t );
          // Nullable<int> gives "System.Int32?" and int gives "System.Int32".
          string fullName = ( underlyingType == null ) ? t.FullName : underlyingType.FullName + "?";

          if( valueAsString == fullName )
            return t;
        }
      }

      return base.ConvertFrom( context, culture, value );
    }

    public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
    {
      if( destinationType == null )
      {
        throw new ArgumentNullException( "destinationType" );
      }

      if( destinationType == typeof( string ) )
      {
        Type valueAsType = value as Type;

        // A null value, or one that is not a Type, is shown as "(none)".
        if( valueAsType == null )
          return "(none)";

        Type underlyingType = Nullable.GetUnderlyingType( valueAsType );
        return ( underlyingType == null ) ? valueAsType.FullName : underlyingType.FullName + "?";
      }
      if( ( destinationType == typeof( InstanceDescriptor ) ) && ( value is Type ) )
      {
        // The descriptor makes generated code call Type.GetType with the assembly-qualified name,
        // so types from other assemblies, such as Bitmap, can be resolved.
        MethodInfo method = typeof( Type ).GetMethod( "GetType", new Type[] { typeof( string ) } );
        if( method != null )
        {
          return new InstanceDescriptor( method,
            new object[] { ( ( Type )value ).AssemblyQualifiedName } );
        }
      }

      return base.ConvertTo( context, culture, value, destinationType );
    }
  }
}
