using System;

namespace Xceed.Utils.Dates
{
  /// <summary>
  /// DOS (local time, 2-second steps, 1980-2107) and Unix (seconds since 1970 UTC) date forms.
  /// The DOS pair is given date word first, time word second, as the callers name it.
  /// </summary>
  internal static class Dates
  {
    private static readonly DateTime UnixEpoch = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

    public static void ToDosDateTime( DateTime dateTime, out ushort date, out ushort time )
    {
      if( dateTime.Year < 1980 )
        dateTime = new DateTime( 1980, 1, 1 );
      else if( dateTime.Year > 2107 )
        dateTime = new DateTime( 2107, 12, 31, 23, 59, 58 );

      time = ( ushort )( ( dateTime.Hour << 11 ) | ( dateTime.Minute << 5 ) | ( dateTime.Second / 2 ) );
      date = ( ushort )( ( ( dateTime.Year - 1980 ) << 9 ) | ( dateTime.Month << 5 ) | dateTime.Day );
    }

    public static DateTime FromDosDateTime( ushort date, ushort time )
    {
      return new DateTime(
        ( ( date >> 9 ) & 0x7F ) + 1980,
        ( date >> 5 ) & 0x0F,
        date & 0x1F,
        ( time >> 11 ) & 0x1F,
        ( time >> 5 ) & 0x3F,
        ( time & 0x1F ) * 2,
        DateTimeKind.Local );
    }

    public static uint ToUnixDateTime( DateTime dateTime )
    {
      double seconds = ( dateTime.ToUniversalTime() - UnixEpoch ).TotalSeconds;

      if( seconds <= 0 )
        return 0;

      if( seconds >= uint.MaxValue )
        return uint.MaxValue;

      return ( uint )seconds;
    }

    public static DateTime FromUnixDateTime( uint seconds )
    {
      return UnixEpoch.AddSeconds( seconds ).ToLocalTime();
    }
  }
}
