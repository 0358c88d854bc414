/*
 * Supplies TypeListConverter with a fixed list of fourteen primitive, DateTime, decimal and string
 * types, which a property grid offers as the choices for a data type.
 */
using System;
using System.ComponentModel;


namespace Xceed.Editors.Design
{
  internal class DataTypeConverter : TypeListConverter
  {
    public DataTypeConverter() : base( new Type[] {
      typeof( bool ),
      typeof( byte ),
      typeof( char ),
      typeof( DateTime ),
      typeof( decimal ),
      typeof( double ),
      typeof( float ),
      typeof( int ),
      typeof( long ),
      typeof( short ),
      typeof( string ),
      typeof( uint ),
      typeof( ulong ),
      typeof( ushort )
    } )

    {
    }
  }
}
