using System;
using System.IO;
using System.Linq;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.FileSystem.Tests
{
  public class FilterTests
  {
    private static string[] Names( AbstractFile[] files )
    {
      // Ordinal order puts upper case first, so "D.TXT" sorts ahead of "a.txt".
      return files.Select( f => f.Name ).OrderBy( n => n, StringComparer.Ordinal ).ToArray();
    }

    [Fact]
    public void FiltersSelectTheFilesThatGetFilesAndCopyFilesToProcess()
    {
      using( TempFolder temp = new TempFolder() )
      {
        temp.Write( "root/a.txt", new string( 'a', 10 ) );
        temp.Write( "root/b.log", new string( 'b', 1000 ) );
        temp.Write( "root/big.txt", new string( 'g', 3000 ) );
        File.SetLastWriteTime( temp.Write( "root/sub/c.txt", new string( 'c', 20 ) ), new DateTime( 2010, 1, 1 ) );
        temp.Write( "root/sub/D.TXT", new string( 'd', 30 ) );
        File.SetAttributes( temp.Write( "root/sub/ro.txt", "12345" ), FileAttributes.ReadOnly );

        DiskFolder root = new DiskFolder( temp.Combine( "root" ) );

        // *.txt matches D.TXT, so the mask ignores case, and passing true includes sub.
        Assert.Equal( new[] { "D.TXT", "a.txt", "big.txt", "c.txt", "ro.txt" }, Names( root.GetFiles( true, "*.txt" ) ) );
        Assert.Equal( new[] { "a.txt", "big.txt" }, Names( root.GetFiles( false, "*.txt" ) ) );
        // A leading '>' makes the mask case-sensitive, dropping D.TXT.
        Assert.Equal( new[] { "a.txt", "big.txt", "c.txt", "ro.txt" }, Names( root.GetFiles( true, ">*.txt" ) ) );
        // '|' separates alternative masks, and ?.t?t needs a one-character stem, which leaves out
        // big.txt and ro.txt.
        Assert.Equal( new[] { "D.TXT", "a.txt", "b.log", "c.txt" }, Names( root.GetFiles( true, "*.log|?.t?t" ) ) );
        // The 0..100 range leaves out b.log (1000 bytes) and big.txt (3000 bytes).
        Assert.Equal( new[] { "D.TXT", "a.txt", "c.txt", "ro.txt" }, Names( root.GetFiles( true, new SizeFilter( 0, 100 ) ) ) );
        // c.txt, dated 2010, falls before the 2015 lower bound.
        Assert.Equal( new[] { "D.TXT", "a.txt", "b.log", "big.txt", "ro.txt" },
          Names( root.GetFiles( true, new DateTimeFilter( new DateTime( 2015, 1, 1 ), DateTime.MaxValue ) ) ) );
        Assert.Equal( new[] { "ro.txt" }, Names( root.GetFiles( true, FileAttributes.ReadOnly ) ) );

        // several filters are all applied; And/Or/Not combine them
        Assert.Equal( new[] { "D.TXT", "a.txt", "c.txt", "ro.txt" }, Names( root.GetFiles( true, "*.txt", new SizeFilter( 0, 100 ) ) ) );
        Assert.Equal( new[] { "big.txt" }, Names( root.GetFiles( true, new AndFilter( "*.txt", new NotFilter( new SizeFilter( 0, 100 ) ) ) ) ) );
        Assert.Equal( new[] { "b.log", "ro.txt" }, Names( root.GetFiles( true, new OrFilter( "*.log", new AttributeFilter( FileAttributes.ReadOnly ) ) ) ) );

        // a filter of Recurse scope keeps the walk out of "sub"
        Assert.Equal( new[] { "a.txt", "b.log", "big.txt" }, Names( root.GetFiles( true, new NotFilter( new NameFilter( "sub", FilterScope.Recurse ) ) ) ) );

        DiskFolder target = new DiskFolder( temp.Combine( "target" ) );
        target.Create();
        // The copy needs *.txt and not read-only, so ro.txt and b.log stay behind.
        root.CopyFilesTo( target, true, true, "*.txt", new NotFilter( new AttributeFilter( FileAttributes.ReadOnly ) ) );

        string[] copied = Directory.GetFiles( temp.Combine( "target" ), "*", SearchOption.AllDirectories )
          .Select( p => p.Substring( temp.Combine( "target" ).Length + 1 ).Replace( '\\', '/' ) )
          .OrderBy( p => p, StringComparer.Ordinal ).ToArray();
        Assert.Equal( new[] { "a.txt", "big.txt", "sub/D.TXT", "sub/c.txt" }, copied );
      }
    }
  }
}
