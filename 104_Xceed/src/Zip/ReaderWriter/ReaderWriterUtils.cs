/*
 * Converts entry names between slash-separated form and a form that starts with the platform
 * directory separator, and caps integer values at the largest 16- or 32-bit unsigned value instead
 * of letting a cast truncate them.
 */
using System;
using System.IO;

namespace Xceed.Zip.ReaderWriter
{
  internal class ReaderWriterUtils
  {
    static public string FixFilename( string filename )
    {
      filename = filename.Replace( '/', Path.DirectorySeparatorChar );

      // A name that already starts with the separator gets a dot inserted, so on Windows "/a"
      // becomes "\.\a".
      if( filename.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
        return Path.DirectorySeparatorChar.ToString() + "." + filename;
      else
        return Path.DirectorySeparatorChar.ToString() + filename;
    }

    static public string UnfixFilename( string filename )
    {
      // Removes only the single leading separator, so "\dir\f" gives "dir/f".
      if( filename.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
        return filename.Substring( 1 ).Replace( Path.DirectorySeparatorChar, '/' );

      return filename.Replace( Path.DirectorySeparatorChar, '/' );
    }

    static public UInt16 SafeUInt16( long value )
    {
      // Values above 65535 saturate, so 70000 returns 65535.
      if( value > UInt16.MaxValue )
        return UInt16.MaxValue;

      return (UInt16)value;
    }

    static public UInt16 SafeUInt16( UInt64 value )
    {
      if( value > UInt16.MaxValue )
        return UInt16.MaxValue;

      return (UInt16)value;
    }

    static public UInt16 SafeUInt16( UInt32 value )
    {
      if( value > UInt16.MaxValue )
        return UInt16.MaxValue;

      return (UInt16)value;
    }

    static public UInt32 SafeUInt32( long value )
    {
      // Values above 4294967295 return 4294967295.
      if( value > UInt32.MaxValue )
        return UInt32.MaxValue;

      return (UInt32)value;
    }

    static public UInt32 SafeUInt32( UInt64 value )
    {
      if( value > UInt32.MaxValue )
        return UInt32.MaxValue;

      return (UInt32)value;
    }
  }
} // namespace Xceed.Zip.ReaderWriter
