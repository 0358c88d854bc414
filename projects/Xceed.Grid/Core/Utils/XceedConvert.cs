using System;
using System.ComponentModel;
using System.Globalization;

namespace Xceed.Utils
{
  /// <summary>
  /// Converts values between the data types of cells and of editor controls: null and DBNull stay
  /// null, strings parse with the given provider, enums and nullable types convert to and from
  /// their underlying values, other types go through IConvertible or the type's converter.
  /// </summary>
  internal static class XceedConvert
  {
    public static object ChangeType( object value, Type conversionType )
    {
      return XceedConvert.ChangeType( value, conversionType, null );
    }

    public static object ChangeType( object value, Type conversionType, IFormatProvider provider )
    {
      if( conversionType == null )
        throw new ArgumentNullException( "conversionType" );

      // Null or DBNull gives null even for value-type targets, so callers must handle null.
      if( ( value == null ) || ( value == DBNull.Value ) )
        return null;

      if( provider == null )
        provider = CultureInfo.CurrentCulture;

      // A Nullable<T> target converts to T; for example "5" to int? gives a boxed 5.
      Type targetType = Nullable.GetUnderlyingType( conversionType ) ?? conversionType;

      if( targetType.IsInstanceOfType( value ) )
        return value;

      string text = value as string;

      if( targetType == typeof( string ) )
      {
        IFormattable formattable = value as IFormattable;
        return ( formattable != null ) ? formattable.ToString( null, provider ) : value.ToString();
      }

      // Blank or whitespace text converts to null rather than failing to parse.
      if( ( text != null ) && ( text.Trim().Length == 0 ) && ( targetType != typeof( string ) ) )
        return null;

      if( targetType.IsEnum )
      {
        // Enum names parse ignoring case; numbers go through Enum.ToObject.
        if( text != null )
          return Enum.Parse( targetType, text, true );

        return Enum.ToObject( targetType, value );
      }

      if( targetType == typeof( Guid ) && ( text != null ) )
        return new Guid( text );

      if( targetType == typeof( TimeSpan ) && ( text != null ) )
        return TimeSpan.Parse( text, provider );

      if( ( value is IConvertible ) && typeof( IConvertible ).IsAssignableFrom( targetType ) )
        return Convert.ChangeType( value, targetType, provider );

      TypeConverter converter = TypeDescriptor.GetConverter( targetType );

      // The converter receives the provider only when it is a CultureInfo, and null otherwise.
      if( ( converter != null ) && converter.CanConvertFrom( value.GetType() ) )
        return converter.ConvertFrom( null, provider as CultureInfo, value );

      // This is the last resort and throws InvalidCastException when no conversion exists.
      return Convert.ChangeType( value, targetType, provider );
    }
  }

  /// <summary>
  /// Cached Type objects of the System.Data.SqlTypes numeric types.
  /// </summary>
  internal static class SqlTypes
  {
    public static readonly Type ByteType = typeof( System.Data.SqlTypes.SqlByte );
    public static readonly Type Int16Type = typeof( System.Data.SqlTypes.SqlInt16 );
    public static readonly Type Int32Type = typeof( System.Data.SqlTypes.SqlInt32 );
    public static readonly Type Int64Type = typeof( System.Data.SqlTypes.SqlInt64 );
    public static readonly Type DecimalType = typeof( System.Data.SqlTypes.SqlDecimal );
    public static readonly Type DoubleType = typeof( System.Data.SqlTypes.SqlDouble );
    public static readonly Type SingleType = typeof( System.Data.SqlTypes.SqlSingle );
    public static readonly Type MoneyType = typeof( System.Data.SqlTypes.SqlMoney );
  }
}
