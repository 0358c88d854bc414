using System;
using System.Collections.Generic;
using System.Linq;
using Xceed.Utils.Collections;
using Xceed.Wpf.DataGrid;
using Xunit;

namespace Xceed.Wpf.DataGrid.Tests
{
  public class CollectionsTests
  {
    // A positional tree keeping each value's node on the side, as MergedColumnEditorTree keeps it on its item.
    private sealed class Tree : LLRBTree<string>
    {
      /// <summary>
      /// Values double as keys of the side dictionary, so each value in this tree must be distinct;
      /// a repeated value would replace the earlier node's entry.
      /// </summary>
      protected override Node CreateNode( string value )
      {
        var node = new TreeNode( this, value );
        m_nodes[ value ] = node;
        return node;
      }

      protected override Node FindNode( string value )
      {
        Node node;
        return m_nodes.TryGetValue( value, out node ) ? node : null;
      }

      /// <summary>
      /// The side entry is dropped along with the node, so a later FindNode of that value returns
      /// null and Remove of it reports false.
      /// </summary>
      protected override void ClearNode( Node node )
      {
        m_nodes.Remove( node.Value );
        base.ClearNode( node );
      }

      internal IBinaryTreeNode<string> NodeOf( string value )
      {
        return this.FindNode( value );
      }

      private sealed class TreeNode : Node
      {
        internal TreeNode( Tree tree, string value ) : base( tree, value ) { }
      }

      private readonly Dictionary<string, Node> m_nodes = new Dictionary<string, Node>();
    }

    [Fact]
    public void TreeKeepsInsertionPositionsThroughRebalancingAndRemovals()
    {
      var tree = new Tree();
      var expected = new List<string>();

      var first = tree.Insert( "a" );
      expected.Add( "a" );
      var last = first;
      // Appends 201 values after "a", each after the previous one, which forces many rebalancing
      // rotations.
      for( int i = 0; i < 200; i++ )
      {
        string value = "v" + i;
        last = tree.InsertAfter( value, last );
        expected.Add( value );
      }

      tree.InsertBefore( "before-v50", tree.NodeOf( "v50" ) );
      expected.Insert( expected.IndexOf( "v50" ), "before-v50" );
      tree.Insert( "head" );
      expected.Insert( 0, "head" );

      Assert.Equal( expected, tree.ToList() );

      // Removes every third value counting from index 0, "head" included: 68 of the 203 values,
      // leaving 135.
      foreach( var value in expected.Where( ( v, i ) => i % 3 == 0 ).ToList() )
      {
        Assert.True( tree.Remove( value ) );
        expected.Remove( value );
      }

      // "head" was removed above, so a second removal finds no node.
      Assert.False( tree.Remove( "head" ) );
      Assert.Equal( expected, tree.ToList() );
      Assert.Equal( expected.Count, tree.Count );

      // Walking the nodes gives the same order both ways.
      var node = tree.NodeOf( expected[ 0 ] );
      Assert.Null( node.GetPrevious() );
      var walked = new List<string>();
      for( ; node != null; node = node.GetNext() )
        walked.Add( node.Value );
      Assert.Equal( expected, walked );

      // Balanced: no path is longer than twice the shortest possible.
      Assert.True( Depth( tree.Root ) <= 2 * Math.Ceiling( Math.Log( expected.Count + 1, 2 ) ) );

      tree.Clear();
      Assert.Empty( tree );
      Assert.Null( tree.Root );
    }

    [Fact]
    public void TreeRefusesNodesOfAnotherTree()
    {
      var tree = new Tree();
      var other = new Tree();
      var node = other.Insert( "x" );

      // A node belongs to the tree that made it; passing another tree's node as the anchor throws.
      Assert.Throws<ArgumentException>( () => tree.InsertAfter( "y", node ) );
    }

    /// <summary>
    /// Counts the nodes on the longest path from this node down; an empty subtree counts 0.
    /// </summary>
    private static int Depth( IBinaryTreeNode<string> node )
    {
      return ( node == null ) ? 0 : 1 + Math.Max( Depth( node.Left ), Depth( node.Right ) );
    }

    [Fact]
    public void RangeTreeFindsTheEntriesMeetingAnArea()
    {
      var pages = new RSTree1D<string>();
      pages.Add( new RSTree1D<string>.Area( 0, 100 ), "page0" );
      pages.Add( new RSTree1D<string>.Area( 200, 100 ), "page2" );
      pages.Add( new RSTree1D<string>.Area( 100, 100 ), "page1" );

      // Areas are a start and a length with the end excluded: 99..100 meets page0 (0..99) and
      // page1 (100..199), not page2.
      Assert.Equal( new[] { "page0", "page1" }, pages.GetEntriesWithin( new RSTree1D<string>.Area( 99, 2 ) ).Select( e => e.Item ) );
      // Start plus length is int.MaxValue - 1, so the end stays within int while reaching past
      // every page.
      Assert.Equal( new[] { "page1", "page2" }, pages.GetEntriesWithin( new RSTree1D<string>.Area( 150, int.MaxValue - 151 ) ).Select( e => e.Item ) );
      // page2 ends before 300, so an area starting there meets nothing.
      Assert.False( pages.Overlaps( new RSTree1D<string>.Area( 300, 5 ) ) );
      // The empty area meets nothing, and Add refuses it below.
      Assert.False( pages.Overlaps( RSTree1D<string>.Area.Empty ) );

      Assert.True( pages.Remove( new RSTree1D<string>.Area( 100, 100 ), "page1" ) );
      // The pair is gone after the first removal, so a second one reports false.
      Assert.False( pages.Remove( new RSTree1D<string>.Area( 100, 100 ), "page1" ) );
      // With page1 removed, 150..159 falls in a gap.
      Assert.False( pages.Overlaps( new RSTree1D<string>.Area( 150, 10 ) ) );
      Assert.Equal( 2, pages.Count );
      Assert.Throws<ArgumentException>( () => pages.Add( RSTree1D<string>.Area.Empty, "none" ) );
    }

    [Fact]
    public void AreaTreeFindsTheSpannedCellsMeetingARectangle()
    {
      var cells = new RSTree2D<string>();
      cells.Add( new RSTree2D<string>.Area( 0, 2, 0, 3 ), "top-left 2x3" );
      cells.Add( new RSTree2D<string>.Area( 5, 1, 5, 1 ), "single" );

      // Each pair of arguments is a start and a length on one axis, ends excluded: 2 on the second
      // axis is inside 0..2, but 3 is not, and 2 on the first axis is outside 0..1.
      Assert.Equal( new[] { "top-left 2x3" }, cells.GetEntriesWithin( new RSTree2D<string>.Area( 1, 1, 2, 1 ) ).Select( e => e.Item ) );
      Assert.False( cells.Overlaps( new RSTree2D<string>.Area( 1, 1, 3, 1 ) ) );
      Assert.False( cells.Overlaps( new RSTree2D<string>.Area( 2, 3, 0, 1 ) ) );
      // Spans 0..9 on the first axis and meets the single cell at 5, 5.
      Assert.True( cells.Overlaps( new RSTree2D<string>.Area( 0, 10, 5, 1 ) ) );
    }

    [Fact]
    public void BiMapLooksUpBothWaysAndRefusesDuplicates()
    {
      var map = new BiMap<string, int>();
      map.Add( "one", 1 );

      int value;
      string key;
      Assert.True( map.TryGetValue( "one", out value ) );
      Assert.Equal( 1, value );
      Assert.True( map.TryGetKey( 1, out key ) );
      Assert.Equal( "one", key );
      // Values must be unique as well as keys, since the map looks up both ways.
      Assert.Throws<ArgumentException>( () => map.Add( "uno", 1 ) );

      Assert.True( map.RemoveKey( "one" ) );
      // Removing by key also drops the value-to-key lookup.
      Assert.False( map.TryGetKey( 1, out key ) );
    }

    [Fact]
    public void WeakDictionaryDropsCollectedKeys()
    {
      var dictionary = new WeakDictionary<object, string>();
      var kept = new object();
      dictionary.Add( kept, "kept" );
      // The collectable key is made in another method so no local of this frame keeps it
      // reachable.
      AddCollectable( dictionary );

      // Collect, run finalizers, then collect again, so objects released by finalizers are
      // reclaimed too.
      GC.Collect();
      GC.WaitForPendingFinalizers();
      GC.Collect();

      string value;
      Assert.True( dictionary.TryGetValue( kept, out value ) );
      Assert.Equal( "kept", value );
      Assert.Equal( 1, dictionary.Count );
      Assert.Throws<ArgumentException>( () => dictionary.Add( kept, "again" ) );
      // Keeps "kept" reachable until here, so the collections above cannot reclaim it after its
      // last use.
      GC.KeepAlive( kept );
    }

    private static void AddCollectable( WeakDictionary<object, string> dictionary )
    {
      dictionary.Add( new object(), "gone" );
    }

    [Fact]
    public void DistinctValuesKeepOneOfEachAndSort()
    {
      // Six entries with a repeated 3 and a repeated null leave four distinct values, null among
      // them.
      var values = new ObservableHashList { 3, 1, 3, null, 2, null };

      Assert.Equal( 4, values.Count );
      values.Remove( null );
      values.Sort();
      Assert.Equal( new object[] { 1, 2, 3 }, values );
    }
  }
}
