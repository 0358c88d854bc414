using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Xceed.Utils.Licensing;

namespace Xceed.Compression.Tests
{
  /// <summary>
  /// Begins the tests behind the licence check, from test code only: the internal access given to
  /// this project lets it build a CompressionLicense through its private constructor, fill the base
  /// licence's private fields and put it in Licenser's private LicenseList.
  /// </summary>
  internal static class TestLicense
  {
    private static readonly object s_lock = new object();
    private static bool s_done;

    public static void Register()
    {
      lock( s_lock )
      {
        if( s_done )
          return;

        Register( typeof( CompressionLicense ), typeof( Licenser ) );
        s_done = true;
      }
    }

    public static void Register( Type licenseType, Type licenserType )
    {
      object license = Activator.CreateInstance( licenseType, true );
      Type baseType = typeof( XceedLicense );
      baseType.GetField( "m_product", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( license, LicenseProduct.XceedZipNET );
      baseType.GetField( "m_version", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( license, new XceedLicense.VersionNumber( 7, 2 ) );
      baseType.GetField( "m_licenseKey", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( license, "test" );

      IList list = ( IList )licenserType.GetField( "LicenseList", BindingFlags.Static | BindingFlags.NonPublic ).GetValue( null );

      lock( list.SyncRoot )
        list.Add( license );
    }
  }

  internal static class TestData
  {
    public static byte[] Text( int size )
    {
      StringBuilder text = new StringBuilder();
      Random random = new Random( 12345 );
      string[] words = { "alpha", "beta", "gamma", "delta", "compress", "stream", "zip", "data", "\n", "0123456789" };

      while( text.Length < size )
        text.Append( words[ random.Next( words.Length ) ] ).Append( ' ' );

      return Encoding.ASCII.GetBytes( text.ToString( 0, size ) );
    }

    /// <summary>
    /// Runs a command with the given input file and returns its standard output bytes.
    /// </summary>
    public static byte[] Run( string fileName, string arguments, byte[] input )
    {
      ProcessStartInfo info = new ProcessStartInfo( fileName, arguments );
      info.UseShellExecute = false;
      info.RedirectStandardInput = true;
      info.RedirectStandardOutput = true;
      info.RedirectStandardError = true;

      using( Process process = Process.Start( info ) )
      {
        MemoryStream output = new MemoryStream();
        System.Threading.Tasks.Task copy = process.StandardOutput.BaseStream.CopyToAsync( output );
        System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();

        process.StandardInput.BaseStream.Write( input, 0, input.Length );
        process.StandardInput.Close();
        copy.Wait();
        process.WaitForExit();

        if( process.ExitCode != 0 )
          throw new InvalidOperationException( fileName + " " + arguments + " failed: " + error.Result );

        return output.ToArray();
      }
    }

    /// <summary>
    /// Runs a python3 snippet that reads standard input as sys.stdin.buffer and writes bytes out.
    /// </summary>
    public static byte[] Python( string code, byte[] input )
    {
      return Run( "python3", "-c \"" + code + "\"", input );
    }
  }
}
