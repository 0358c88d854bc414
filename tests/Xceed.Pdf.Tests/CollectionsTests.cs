using Xceed.Pdf.Layout.Text.Blocks;
using Xceed.Pdf.Utils.Collections;
using Xunit;

namespace Xceed.Pdf.Tests
{
  /// <summary>
  /// The library's own growable collections and trees (internal, reached through InternalsVisibleTo).
  /// </summary>
  public class CollectionsTests
  {
    [Fact]
    public void InsertingPartOfAnArrayOpensAGapOfItsCount()
    {
      Line first = new Line(), last = new Line(), inserted = new Line();
      LineCollection lines = new LineCollection();

      lines.Add( first );
      lines.Add( last );
      // Takes one element from index 2 of the array and puts it at index 1. The gap is one slot,
      // not the array length, so the size is 3 and last moves from 1 to 2.
      lines.Insert( new[] { first, first, inserted }, 2, 1, 1 );

      Assert.Equal( 3, lines.Size );
      Assert.Same( inserted, lines[ 1 ] );
      Assert.Same( last, lines[ 2 ] );
    }

    [Fact]
    public void ACollectionMadeWithNoRoomGrows()
    {
      // Zero initial capacity must still grow on the first Add.
      StringArray strings = new StringArray( 0 );

      strings.Add( "Helvetica" );
      Assert.Equal( 1, strings.Size );
    }

    [Fact]
    public void ScanningATreeKeepsEachNodeInIt()
    {
      ByteTree tree = new ByteTree();
      ByteTree.Node child = new ByteTree.Node();

      tree.Root = new ByteTree.Node();
      tree.Root.Content.Add( child );

      // Scan(1) returns the nodes one level below the root; Parent and Tree are checked after the
      // scan, which links them.
      Assert.Same( child, tree.Scan( 1 )[ 0 ] );
      Assert.Same( tree.Root, child.Parent );
      Assert.Same( tree, child.Tree );
    }
  }
}
