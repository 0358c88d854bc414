using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Utils.Collections
{
  public interface IBinaryTree<T> : IEnumerable<T>
  {
    IBinaryTreeNode<T> Root { get; }
    IBinaryTreeNode<T> Insert( T value );
    IBinaryTreeNode<T> InsertBefore( T value, IBinaryTreeNode<T> node );
    IBinaryTreeNode<T> InsertAfter( T value, IBinaryTreeNode<T> node );
    bool Remove( T value );
    bool Remove( IBinaryTreeNode<T> node );
    void Clear();
  }

  public interface IBinaryTreeNode<T>
  {
    T Value { get; }
    IBinaryTreeNode<T> Parent { get; }
    IBinaryTreeNode<T> Left { get; }
    IBinaryTreeNode<T> Right { get; }
    IBinaryTreeNode<T> GetPrevious();
    IBinaryTreeNode<T> GetNext();
    IBinaryTreeNode<T> GetLeftmost();
    IBinaryTreeNode<T> GetRightmost();
  }

  // Red-black tree ordered by position, not by key: values sit where they are inserted (first, before
  // or after a node), and the in-order walk gives that sequence. Subclasses make the nodes (CreateNode), find a
  // value's node (FindNode) and check values (EnsureValue/EnsureNewValue); MergedColumnEditorTree keeps the node on
  // its item.
  public abstract class LLRBTree<T> : IBinaryTree<T>
  {
    public IBinaryTreeNode<T> Root
    {
      get
      {
        return m_root;
      }
    }

    public int Count
    {
      get
      {
        return m_count;
      }
    }

    // Puts value first in the sequence.
    public IBinaryTreeNode<T> Insert( T value )
    {
      // An empty tree gets the value as its root; otherwise it goes before the current first, so
      // A,B followed by Insert(C) reads C,A,B.
      var first = ( m_root != null ) ? ( Node )m_root.GetLeftmostOrSelf() : null;
      return ( first != null ) ? this.InsertBefore( value, first ) : this.InsertAt( value, null, false );
    }

    public IBinaryTreeNode<T> InsertBefore( T value, IBinaryTreeNode<T> node )
    {
      // Throws for a node of another tree, or for a removed one whose OwnerTree Detach has
      // cleared.
      var target = this.EnsureNode( node );

      // The new node is the right-most of target's left subtree, or target's left child.
      if( target.LeftNode == null )
        return this.InsertAt( value, target, true );

      return this.InsertAt( value, ( Node )target.LeftNode.GetRightmostOrSelf(), false );
    }

    public IBinaryTreeNode<T> InsertAfter( T value, IBinaryTreeNode<T> node )
    {
      var target = this.EnsureNode( node );

      // The new node takes target's free right slot, or else the empty left slot of the left-most
      // node of its right subtree.
      if( target.RightNode == null )
        return this.InsertAt( value, target, false );

      return this.InsertAt( value, ( Node )target.RightNode.GetLeftmostOrSelf(), true );
    }

    public bool Remove( T value )
    {
      this.EnsureValue( value );

      var node = this.FindNode( value );
      // A value with no node, or with a node of another tree, gives false and leaves the tree and
      // Count unchanged.
      if( node == null || node.OwnerTree != this )
        return false;

      // RemoveNode reads the node's links, so ClearNode, which clears them, must come after it.
      this.RemoveNode( node );
      this.ClearNode( node );
      m_count--;
      return true;
    }

    public bool Remove( IBinaryTreeNode<T> node )
    {
      var target = node as Node;
      // The removal goes through the value, so it takes out whichever node FindNode returns for
      // it.
      return ( target != null ) && ( target.OwnerTree == this ) && this.Remove( target.Value );
    }

    public void Clear()
    {
      // Nodes are gathered first because GetNext follows the links ClearNode detaches; ClearNode
      // runs after the reset, so overrides see an empty tree.
      var nodes = new List<Node>();
      for( var node = ( m_root != null ) ? ( Node )m_root.GetLeftmostOrSelf() : null; node != null; node = ( Node )node.GetNext() )
        nodes.Add( node );

      m_root = null;
      m_count = 0;

      foreach( var node in nodes )
        this.ClearNode( node );
    }

    public IEnumerator<T> GetEnumerator()
    {
      for( var node = ( m_root != null ) ? ( Node )m_root.GetLeftmostOrSelf() : null; node != null; node = ( Node )node.GetNext() )
        yield return node.Value;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    protected abstract Node CreateNode( T value );

    protected abstract Node FindNode( T value );

    /// <summary>
    /// Overrides must call this base, or a removed node keeps its OwnerTree and still passes the
    /// ownership checks.
    /// </summary>
    protected virtual void ClearNode( Node node )
    {
      node.Detach();
    }

    protected virtual void EnsureValue( T value )
    {
    }

    protected virtual void EnsureNewValue( T value )
    {
      this.EnsureValue( value );
    }

    private Node EnsureNode( IBinaryTreeNode<T> node )
    {
      var target = node as Node;
      if( target == null || target.OwnerTree != this )
        throw new ArgumentException( "The node is not in this tree.", "node" );

      return target;
    }

    private IBinaryTreeNode<T> InsertAt( T value, Node parent, bool asLeft )
    {
      this.EnsureNewValue( value );

      var node = this.CreateNode( value );
      // Checked before any link is set, so a null node leaves the tree and Count untouched.
      if( node == null )
        throw new InvalidOperationException( "No node was created for the value." );

      // A red leaf keeps every black height, so only a red-red pair may need fixing.
      node.IsRed = true;
      node.ParentNode = parent;

      if( parent == null )
        m_root = node;
      else if( asLeft )
        parent.LeftNode = node;
      else
        parent.RightNode = node;

      m_count++;
      this.FixAfterInsert( node );
      return node;
    }

    // Red-black balancing after an insertion (parent pointers kept, positions unchanged).
    private void FixAfterInsert( Node node )
    {
      // A red parent is never the root, which is kept black, so grand is never null inside the
      // loop.
      while( node != m_root && node.ParentNode.IsRed )
      {
        var parent = node.ParentNode;
        var grand = parent.ParentNode;

        if( parent == grand.LeftNode )
        {
          var uncle = grand.RightNode;
          // A red uncle is fixed by recolouring alone, which moves the possible red-red pair up to
          // grand.
          if( IsRed( uncle ) )
          {
            parent.IsRed = false;
            uncle.IsRed = false;
            grand.IsRed = true;
            node = grand;
            continue;
          }

          // An inner child is rotated to the outer side first so that one rotation at grand
          // finishes.
          if( node == parent.RightNode )
          {
            node = parent;
            this.RotateLeft( node );
            parent = node.ParentNode;
          }

          parent.IsRed = false;
          grand.IsRed = true;
          this.RotateRight( grand );
        }
        else
        {
          var uncle = grand.LeftNode;
          if( IsRed( uncle ) )
          {
            parent.IsRed = false;
            uncle.IsRed = false;
            grand.IsRed = true;
            node = grand;
            continue;
          }

          if( node == parent.LeftNode )
          {
            node = parent;
            this.RotateRight( node );
            parent = node.ParentNode;
          }

          parent.IsRed = false;
          grand.IsRed = true;
          this.RotateLeft( grand );
        }
      }

      m_root.IsRed = false;
    }

    private void RemoveNode( Node node )
    {
      // A node with two children swaps places with its successor first, so that it has at most one child.
      if( node.LeftNode != null && node.RightNode != null )
        this.SwapWithSuccessor( node );

      var child = node.LeftNode ?? node.RightNode;
      // Taken before Replace because a null child cannot tell FixAfterRemove where the black is
      // missing.
      var parent = node.ParentNode;

      this.Replace( node, child );

      // Removing a red node changes no black height; a black node with a red child is made up for
      // by painting the child black.
      if( !node.IsRed )
      {
        if( IsRed( child ) )
          child.IsRed = false;
        else
          this.FixAfterRemove( child, parent );
      }
    }

    private void FixAfterRemove( Node node, Node parent )
    {
      while( node != m_root && !IsRed( node ) && parent != null )
      {
        if( node == parent.LeftNode )
        {
          var sibling = parent.RightNode;
          // A red sibling is rotated up so that node gets a black sibling and the cases below
          // apply.
          if( IsRed( sibling ) )
          {
            sibling.IsRed = false;
            parent.IsRed = true;
            this.RotateLeft( parent );
            sibling = parent.RightNode;
          }

          // Both nephews black: painting the sibling red evens the two sides and moves the missing
          // black up to parent.
          if( !IsRed( sibling.LeftNode ) && !IsRed( sibling.RightNode ) )
          {
            sibling.IsRed = true;
            node = parent;
            parent = node.ParentNode;
            continue;
          }

          // Far nephew black: a rotation at sibling puts a red nephew on the far side for the last
          // case.
          if( !IsRed( sibling.RightNode ) )
          {
            sibling.LeftNode.IsRed = false;
            sibling.IsRed = true;
            this.RotateRight( sibling );
            sibling = parent.RightNode;
          }

          // The final rotation gives node's side its missing black; setting node to the root ends
          // the loop.
          sibling.IsRed = parent.IsRed;
          parent.IsRed = false;
          sibling.RightNode.IsRed = false;
          this.RotateLeft( parent );
          node = m_root;
        }
        else
        {
          var sibling = parent.LeftNode;
          if( IsRed( sibling ) )
          {
            sibling.IsRed = false;
            parent.IsRed = true;
            this.RotateRight( parent );
            sibling = parent.LeftNode;
          }

          if( !IsRed( sibling.LeftNode ) && !IsRed( sibling.RightNode ) )
          {
            sibling.IsRed = true;
            node = parent;
            parent = node.ParentNode;
            continue;
          }

          if( !IsRed( sibling.LeftNode ) )
          {
            sibling.RightNode.IsRed = false;
            sibling.IsRed = true;
            this.RotateLeft( sibling );
            sibling = parent.LeftNode;
          }

          sibling.IsRed = parent.IsRed;
          parent.IsRed = false;
          sibling.LeftNode.IsRed = false;
          this.RotateRight( parent );
          node = m_root;
        }
      }

      if( node != null )
        node.IsRed = false;
    }

    // Exchanges the places (not the values) of node and its in-order successor.
    private void SwapWithSuccessor( Node node )
    {
      // The successor is left-most in the right subtree, so it has no left child and node, in its
      // place, has at most one.
      var successor = ( Node )node.RightNode.GetLeftmostOrSelf();

      var nodeParent = node.ParentNode;
      var nodeLeft = node.LeftNode;
      var nodeRight = node.RightNode;
      var nodeRed = node.IsRed;
      var successorParent = successor.ParentNode;
      var successorRight = successor.RightNode;
      var successorRed = successor.IsRed;

      // Places rather than values are exchanged because Value is fixed per node and callers hold
      // node references.
      this.Replace( node, successor );
      successor.LeftNode = nodeLeft;
      nodeLeft.ParentNode = successor;
      // Colours go with the positions, so the balance is unchanged before the removal.
      successor.IsRed = nodeRed;
      node.IsRed = successorRed;

      // When the successor is node's own right child, node becomes its right child; otherwise node
      // takes the successor's old slot.
      if( successorParent == node )
      {
        successor.RightNode = node;
        node.ParentNode = successor;
      }
      else
      {
        successor.RightNode = nodeRight;
        nodeRight.ParentNode = successor;
        successorParent.LeftNode = node;
        node.ParentNode = successorParent;
      }

      node.LeftNode = null;
      node.RightNode = successorRight;
      if( successorRight != null )
        successorRight.ParentNode = node;
    }

    private void Replace( Node node, Node replacement )
    {
      var parent = node.ParentNode;

      if( parent == null )
        m_root = replacement;
      else if( parent.LeftNode == node )
        parent.LeftNode = replacement;
      else
        parent.RightNode = replacement;

      if( replacement != null )
        replacement.ParentNode = parent;
    }

    private void RotateLeft( Node node )
    {
      var right = node.RightNode;
      node.RightNode = right.LeftNode;
      if( right.LeftNode != null )
        right.LeftNode.ParentNode = node;

      this.Replace( node, right );
      right.LeftNode = node;
      node.ParentNode = right;
    }

    private void RotateRight( Node node )
    {
      var left = node.LeftNode;
      node.LeftNode = left.RightNode;
      if( left.RightNode != null )
        left.RightNode.ParentNode = node;

      this.Replace( node, left );
      left.RightNode = node;
      node.ParentNode = left;
    }

    private static bool IsRed( Node node )
    {
      return ( node != null ) && node.IsRed;
    }

    public class Node : IBinaryTreeNode<T>
    {
      protected Node( LLRBTree<T> tree, T value )
      {
        this.OwnerTree = tree;
        this.Value = value;
      }

      public T Value { get; private set; }

      // The tree holding this node (null once removed).
      public IBinaryTree<T> Tree { get { return this.OwnerTree; } }

      internal LLRBTree<T> OwnerTree { get; private set; }
      internal bool IsRed { get; set; }
      internal Node ParentNode { get; set; }
      internal Node LeftNode { get; set; }
      internal Node RightNode { get; set; }

      // The tree this node belongs to.
      public IBinaryTree<T> Children
      {
        get
        {
          return this.OwnerTree;
        }
      }

      public IBinaryTreeNode<T> Parent { get { return this.ParentNode; } }
      public IBinaryTreeNode<T> Left { get { return this.LeftNode; } }
      public IBinaryTreeNode<T> Right { get { return this.RightNode; } }

      /// <summary>
      /// Excludes this node: null when there is no left child, unlike GetLeftmostOrSelf.
      /// </summary>
      public IBinaryTreeNode<T> GetLeftmost()
      {
        return ( this.LeftNode != null ) ? this.LeftNode.GetLeftmostOrSelf() : null;
      }

      public IBinaryTreeNode<T> GetRightmost()
      {
        return ( this.RightNode != null ) ? this.RightNode.GetRightmostOrSelf() : null;
      }

      internal IBinaryTreeNode<T> GetLeftmostOrSelf()
      {
        var node = this;
        while( node.LeftNode != null )
          node = node.LeftNode;
        return node;
      }

      internal IBinaryTreeNode<T> GetRightmostOrSelf()
      {
        var node = this;
        while( node.RightNode != null )
          node = node.RightNode;
        return node;
      }

      /// <summary>
      /// Climbs while coming up from a right child; null after the last node.
      /// </summary>
      public IBinaryTreeNode<T> GetNext()
      {
        if( this.RightNode != null )
          return this.RightNode.GetLeftmostOrSelf();

        var node = this;
        while( node.ParentNode != null && node.ParentNode.RightNode == node )
          node = node.ParentNode;

        return node.ParentNode;
      }

      public IBinaryTreeNode<T> GetPrevious()
      {
        if( this.LeftNode != null )
          return this.LeftNode.GetRightmostOrSelf();

        var node = this;
        while( node.ParentNode != null && node.ParentNode.LeftNode == node )
          node = node.ParentNode;

        return node.ParentNode;
      }

      internal void Detach()
      {
        this.ParentNode = null;
        this.LeftNode = null;
        this.RightNode = null;
        this.OwnerTree = null;
      }
    }

    private Node m_root;
    private int m_count;
  }
}
