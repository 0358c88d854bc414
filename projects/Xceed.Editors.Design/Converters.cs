using System;
using System.ComponentModel;
using System.Globalization;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// Named by the editors' TypeConverter attributes on their appearance objects: expandable in the
  /// property grid, with no text of its own on the collapsed line.
  /// </summary>
  internal class BlankExpandableObjectConverter : ExpandableObjectConverter
  {
    public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
    {
      if( destinationType == typeof( string ) )
        return string.Empty;

      return base.ConvertTo( context, culture, value, destinationType );
    }
  }

  /// <summary>
  /// The data types offered for WinNumericTextBox.DataType: the numeric types it formats and
  /// parses.
  /// </summary>
  internal class NumericDataTypeConverter : TypeListConverter
  {
    public NumericDataTypeConverter()
      : base( new Type[] {
        typeof( byte ),
        typeof( decimal ),
        typeof( double ),
        typeof( short ),
        typeof( int ),
        typeof( long ),
        typeof( sbyte ),
        typeof( float ),
        typeof( ushort ),
        typeof( uint ),
        typeof( ulong )
      } )
    {
    }
  }
}
