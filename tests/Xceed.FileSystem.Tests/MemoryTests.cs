using System;
using System.IO;
using System.Linq;
using System.Text;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.FileSystem.Tests
{
  public class MemoryTests
  {
    [Fact]
    public void MemoryFoldersAreCopiedFromAndToDisk()
    {
      using( TempFolder temp = new TempFolder() )
      {
        temp.Write( "tree/a.txt", "alpha" );
        string beta = temp.Write( "tree/sub/b.txt", "beta" );
        // A whole-second time, so the equality checks after two copies do not depend on sub-second
        // precision.
        DateTime written = new DateTime( 2021, 3, 4, 5, 6, 7 );
        File.SetLastWriteTime( beta, written );

        // Memory drives are reached by name, so a unique name keeps this test's tree apart from
        // any other memory folder.
        string drive = "Mem" + Guid.NewGuid().ToString( "N" );
        MemoryFolder memoryRoot = new MemoryFolder( drive, "" );
        Assert.True( memoryRoot.Exists );

        // disk -> memory
        new DiskFolder( temp.Combine( "tree" ) ).CopyTo( memoryRoot, true );
        AbstractFolder tree = memoryRoot.GetFolder( "tree" );
        Assert.True( tree.Exists );
        Assert.Equal( new[] { "a.txt", "b.txt" }, tree.GetFiles( true ).Select( f => f.Name ).OrderBy( n => n ).ToArray() );

        // the same drive is reached through a full name written with either separator
        MemoryFile b = new MemoryFile( drive + ":\\tree/sub\\b.txt" );
        // This file object is built from a full name rather than taken from the copied tree, yet
        // it sees the copied content and time.
        Assert.True( b.Exists );
        Assert.Equal( "beta", Encoding.UTF8.GetString( b.ToArray() ) );
        Assert.Equal( written, b.LastWriteDateTime );
        Assert.Equal( "tree", b.ParentFolder.ParentFolder.Name );

        // written in memory, then copied back to disk
        AbstractFile note = tree.CreateFile( "note.txt", false );
        using( StreamWriter writer = new StreamWriter( note.OpenWrite( true ) ) )
          writer.Write( "from memory" );
        // A memory file refuses a second open read stream while the first is open; the using
        // blocks close whichever stream was opened.
        Assert.Throws<FileSystemNotSupportedException>( () => { using( note.OpenRead() ) using( note.OpenRead() ) { } } );

        DiskFolder back = new DiskFolder( temp.Combine( "back" ) );
        tree.CopyTo( back, true );
        Assert.Equal( "from memory", File.ReadAllText( temp.Combine( "back", "tree", "note.txt" ) ) );
        Assert.Equal( "beta", File.ReadAllText( temp.Combine( "back", "tree", "sub", "b.txt" ) ) );
        Assert.Equal( written, File.GetLastWriteTime( temp.Combine( "back", "tree", "sub", "b.txt" ) ) );

        // deleting a memory folder removes what it holds
        tree.Delete();
        // The item built earlier from a full name sees the deletion, so it does not keep its own
        // copy of the content.
        Assert.False( b.Exists );
        Assert.Empty( memoryRoot.GetItems( true ) );
      }
    }

    [Fact]
    public void AMissingMemoryFolderRenamedToATakenNamePointsAtTheExistingSibling()
    {
      string drive = "Mem" + Guid.NewGuid().ToString( "N" );
      MemoryFolder taken = new MemoryFolder( drive, "taken" );
      taken.Create();

      MemoryFolder missing = new MemoryFolder( drive, "missing" );
      Assert.False( missing.Exists );

      // Renaming a missing folder onto a taken name does not throw; the item then points at the
      // existing sibling.
      missing.Name = "taken";
      Assert.Equal( taken.FullName, missing.FullName );
      Assert.True( missing.Exists );
    }
  }
}
