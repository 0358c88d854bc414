/*
 * A red-black tree of editor items in which each item keeps a reference to its own node.
 * CreateNode stores that reference and ClearNode resets it, which lets FindNode return the node
 * directly from the item instead of searching. Owner is the item whose children the tree holds,
 * and it is null for a root tree. New values are rejected if they already carry a node, so an item
 * can sit in at most one of these trees at a time.
 */
using System;
using Xceed.Utils.Collections;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class MergedColumnEditorTree : LLRBTree<MergedColumnEditorDataItem>
  {
    private readonly MergedColumnEditorDataItem m_owner;

    internal MergedColumnEditorTree()
      : this( null )
    {
    }

    internal MergedColumnEditorTree( MergedColumnEditorDataItem owner )
    {
      m_owner = owner;
    }



    internal MergedColumnEditorDataItem Owner
    {
      get
      {
        return m_owner;
      }
    }



    protected override Node CreateNode( MergedColumnEditorDataItem value )
    {
      // Null items get no node and their Node property is not touched.
      if( value == null )
        return null;

      var node = new TreeNode( this, value );
      value.Node = node;

      return node;
    }

    protected override void ClearNode( Node node )
    {
      if( node == null )
        return;

      // The back-reference is cleared before the base cleanup, so the item's Parent becomes null
      // once it is removed.
      node.Value.Node = null;
      base.ClearNode( node );
    }

    protected override Node FindNode( MergedColumnEditorDataItem value )
    {
      if( value == null )
        return null;

      // Returns whatever node the item carries, which can belong to another
      // MergedColumnEditorTree. That is why EnsureNewValue's check also covers items held by other
      // trees.
      return value.Node as TreeNode;
    }

    protected override void EnsureValue( MergedColumnEditorDataItem value )
    {
      base.EnsureValue( value );

      // The null check runs after the base validation.
      if( value == null )
        throw new ArgumentNullException( "value" );
    }

    protected override void EnsureNewValue( MergedColumnEditorDataItem value )
    {
      base.EnsureNewValue( value );

      if( this.FindNode( value ) != null )
        throw new ArgumentException( "The value is already located in a tree.", "value" );
    }



    private sealed class TreeNode : Node, IMergedColumnEditorTreeNode
    {
      internal TreeNode( MergedColumnEditorTree owner, MergedColumnEditorDataItem value )
        : base( owner, value )
      {
      }



      /// <summary>
      /// Gives each node access to its item's own child tree, so the hierarchy can be walked
      /// downward from a node; it is null for item types without children.
      /// </summary>
      public MergedColumnEditorTree Children
      {
        get
        {
          MergedColumnEditorDataItem value = this.Value;
          return ( value != null ) ? ( value.ChildrenTree ) : null;
        }
      }
    }
  }
}
