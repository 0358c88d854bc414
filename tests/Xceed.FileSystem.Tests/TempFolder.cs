using System;
using System.IO;

namespace Xceed.FileSystem.Tests
{
  /// <summary>
  /// A fresh folder under the system temp folder, deleted (read-only flags cleared) on Dispose.
  /// </summary>
  internal sealed class TempFolder : IDisposable
  {
    public TempFolder()
    {
      // A new Guid in each name keeps tests that run at the same time out of each other's folders.
      Path = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "xfs-" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( Path );
    }

    public string Path { get; private set; }

    public string Combine( params string[] parts )
    {
      string path = Path;
      foreach( string part in parts )
        path = System.IO.Path.Combine( path, part );
      return path;
    }

    public string Write( string relativePath, string content )
    {
      // Relative paths always use '/', whatever the platform; each segment is combined separately.
      string path = Combine( relativePath.Split( '/' ) );
      Directory.CreateDirectory( System.IO.Path.GetDirectoryName( path ) );
      File.WriteAllText( path, content );
      return path;
    }

    public void Dispose()
    {
      try
      {
        // Read-only files would make the recursive Delete fail, so their flags are cleared first.
        // An IOException is swallowed so cleanup never fails a test.
        foreach( string file in Directory.GetFiles( Path, "*", SearchOption.AllDirectories ) )
          File.SetAttributes( file, FileAttributes.Normal );
        Directory.Delete( Path, true );
      }
      catch( IOException )
      {
      }
    }
  }
}
