using System;
using System.ComponentModel;
using System.IO;
using Xceed.Compression;

namespace Examples
{
  /// <summary>
  /// Compresses a file with a chosen method through a CompressedStream, decompresses it back and
  /// tells whether the bytes are identical.
  /// usage: compression &lt;file&gt; [--method Deflated|BZip2|BWT|LZMA|PPMd|Stored|Deflated64] [--level Lowest|Normal|Highest] [--key LICENSEKEY]
  /// </summary>
  public static class CompressionExample
  {
    public static int Run( string[] args )
    {
      string file = null;
      string key = null;
      CompressionMethod method = CompressionMethod.Deflated;
      CompressionLevel level = CompressionLevel.Normal;

      for( int i = 0; i < args.Length; i++ )
      {
        if( ( args[ i ] == "--method" ) && ( i + 1 < args.Length ) )
          method = ( CompressionMethod )Enum.Parse( typeof( CompressionMethod ), args[ ++i ], true );
        else if( ( args[ i ] == "--level" ) && ( i + 1 < args.Length ) )
          level = ( CompressionLevel )Enum.Parse( typeof( CompressionLevel ), args[ ++i ], true );
        else if( ( args[ i ] == "--key" ) && ( i + 1 < args.Length ) )
          key = args[ ++i ];
        else
          file = args[ i ];
      }

      if( file == null )
      {
        Console.Error.WriteLine( "usage: compression <file> [--method Deflated|BZip2|BWT|LZMA|PPMd|Stored|Deflated64] [--level Lowest|Normal|Highest] [--key LICENSEKEY]" );
        return 2;
      }

      string compressedFile = file + "." + method.ToString().ToLowerInvariant();

      try
      {
        if( key != null )
          Licenser.LicenseKey = key;

        byte[] original = File.ReadAllBytes( file );

        using( FileStream output = File.Create( compressedFile ) )
        using( CompressedStream compressor = new CompressedStream( output, method, level ) )
        {
          compressor.Write( original, 0, original.Length );
        }

        MemoryStream restored = new MemoryStream();

        using( FileStream input = File.OpenRead( compressedFile ) )
        using( CompressedStream decompressor = new CompressedStream( input, method, level ) )
        {
          decompressor.CopyTo( restored );
        }

        long compressedSize = new FileInfo( compressedFile ).Length;
        bool identical = StructuralEquals( original, restored.ToArray() );

        Console.WriteLine( "{0}: {1} bytes, {2} {3}: {4} bytes ({5})", file, original.Length, method, level, compressedSize, compressedFile );
        Console.WriteLine( identical ? "Decompressed bytes are identical." : "Decompressed bytes DIFFER." );
        return identical ? 0 : 1;
      }
      catch( LicenseException ex )
      {
        // Nothing was compressed: the output file opened for it stays empty.
        File.Delete( compressedFile );
        Console.WriteLine( "License refused: " + ex.Message );
        return 3;
      }
      catch( Exception ex )
      {
        Console.WriteLine( ex.GetType().Name + ": " + ex.Message );
        return 1;
      }
    }

    private static bool StructuralEquals( byte[] a, byte[] b )
    {
      if( a.Length != b.Length )
        return false;

      for( int i = 0; i < a.Length; i++ )
        if( a[ i ] != b[ i ] )
          return false;

      return true;
    }
  }
}
