using System;
using System.IO;
using System.Linq;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.FileSystem.Tests
{
  public class IsolatedStorageTests
  {
    [Fact]
    public void IsolatedFoldersHoldFilesCopiedFromAndToDisk()
    {
      using( TempFolder temp = new TempFolder() )
      {
        temp.Write( "tree/a.txt", "alpha" );
        temp.Write( "tree/sub/b.txt", "beta" );

        // A random name keeps test runs from sharing a store folder.
        IsolatedFolder store = new IsolatedFolder( "xfs-" + Guid.NewGuid().ToString( "N" ) );
        Assert.False( store.Exists );
        store.Create();

        // The finally removes the store even when a check fails.
        try
        {
          new DiskFolder( temp.Combine( "tree" ) ).CopyTo( store, true );

          AbstractFolder tree = store.GetFolder( "tree" );
          Assert.True( tree.Exists );
          Assert.Equal( new[] { "a.txt", "b.txt" }, tree.GetFiles( true ).Select( f => f.Name ).OrderBy( n => n ).ToArray() );

          // The relative path is appended to FullName directly, with no separator in between.
          IsolatedFile b = new IsolatedFile( store.FullName + "tree/sub/b.txt" );
          using( StreamReader reader = new StreamReader( b.OpenRead() ) )
            Assert.Equal( "beta", reader.ReadToEnd() );

          AbstractFile note = tree.CreateFile( "note.txt", false );
          using( StreamWriter writer = new StreamWriter( note.OpenWrite( true ) ) )
            writer.Write( "isolated" );

          tree.CopyTo( new DiskFolder( temp.Combine( "back" ) ), true );
          Assert.Equal( "isolated", File.ReadAllText( temp.Combine( "back", "tree", "note.txt" ) ) );
          Assert.Equal( "alpha", File.ReadAllText( temp.Combine( "back", "tree", "a.txt" ) ) );

          // Into a sub-folder not made yet: Mono's store fails the look-ups under it with other errors than "not found".
          new DiskFolder( temp.Combine( "tree" ) ).CopyTo( new IsolatedFolder( store.FullName + "new/deeper" ), true );
          Assert.True( new IsolatedFile( store.FullName + "new/deeper/tree/sub/b.txt" ).Exists );
          // A path under a folder never made must report false rather than fail.
          Assert.False( new IsolatedFile( store.FullName + "none/x.txt" ).Exists );

          b.Delete();
          Assert.False( new IsolatedFile( store.FullName + "tree/sub/b.txt" ).Exists );
        }
        finally
        {
          store.Delete();
        }

        Assert.False( store.Exists );
      }
    }

    [Fact]
    public void ARenamedIsolatedFileKeepsItsSize()
    {
      IsolatedFolder store = new IsolatedFolder( "xfs-" + Guid.NewGuid().ToString( "N" ) );
      store.Create();

      try
      {
        AbstractFile file = store.CreateFile( "a.txt", false );
        using( StreamWriter writer = new StreamWriter( file.OpenWrite( true ) ) )
          writer.Write( "isolated" );
        // Refresh after writing so Size reflects the written bytes before the rename.
        file.Refresh();

        file.Name = "b.txt";
        Assert.Equal( "b.txt", file.Name );
        // "isolated" is 8 bytes, and the size must survive the rename.
        Assert.Equal( 8, file.Size );
      }
      finally
      {
        store.Delete();
      }
    }
  }
}
