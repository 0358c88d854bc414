/*
 * Models a tree of char-valued nodes. The tree holds only its root; each Node keeps its children
 * in a NodeCollection it owns, and that collection sets the children's Parent links. Only the root
 * stores the owning tree, through the Root setter; every other node finds it by walking up its
 * Parent links. Scan walks the tree breadth-first and returns the nodes at a given depth.
 */
namespace Xceed.Pdf.Utils.Collections
{
  internal partial class CharTree
  {
    #region class Node
    internal class Node
    {
      #region Private fields //////////////////////////////////////////////
      private CharTree _tree;
      private CharTree.Node _parent;
      private char _value;
      private CharTree.NodeCollection _content;
      #endregion

      #region Constructors ////////////////////////////////////////////////
      internal Node()
      {
        _tree = null;
        _parent = null;
        _value = '\0';
        // The collection gets this node as Owner, so nodes added to it get this node as Parent.
        _content = new CharTree.NodeCollection();
        _content.Owner = this;
      }
      #endregion

      #region Internal properties /////////////////////////////////////////
      internal CharTree Tree
      {
        get
        {
          // A node with its own tree reference answers directly; any other node asks its parent.
          // If no node on the Parent chain has a tree set, the result is null.
          if (_tree != null)
            return _tree;
          else if (_parent != null)
            return _parent.Tree;
          else
            return null;
        }
        set { _tree = value; }
      }

      internal CharTree.Node Parent
      {
        get { return _parent; }
        set { _parent = value; }
      }

      internal char Value
      {
        get { return _value; }
        set { _value = value; }
      }

      internal CharTree.NodeCollection Content
      {
        get { return _content; }
      }
      #endregion

      #region Internal methods ////////////////////////////////////////////
      internal bool IsRoot()
      {
        if (_parent == null)
          return true;

        return false;
      }

      internal bool IsLeaf()
      {
        if (_content.Size == 0)
          return true;
        
        return false;
      }
      #endregion
    }
    #endregion

    #region Private fields /////////////////////////////////////////////////
    private CharTree.Node _root;
    #endregion

    #region Constructors ///////////////////////////////////////////////////
    internal CharTree()
    { 
      _root = null;    
    }
    #endregion

    #region Internal properties ////////////////////////////////////////////
    internal CharTree.Node Root
    {
      get { return _root; }
      set 
      { 
        _root = value; 
        if (_root != null)
          _root.Tree = this;
      }
    }
    #endregion

    #region Internal methods ///////////////////////////////////////////////
    /// <summary>
    /// Level 0 returns a collection holding just the root. Each further level replaces the working
    /// set with all children of the previous one. Example: if the root has children A and B, and A
    /// has child C, Scan(2) returns {C}. A level deeper than the tree gives an empty collection.
    /// Root must be set before this is called, because Add reads the node to set its Parent.
    /// </summary>
    internal CharTree.NodeCollection Scan(int level)
    {
      CharTree.NodeCollection returnCollection = new CharTree.NodeCollection();
      CharTree.NodeCollection tmpCollection = new CharTree.NodeCollection();


      // The temporary collection has no Owner, so this also sets the root's Parent to null.
      tmpCollection.Add(_root);
      
      CharTree.NodeCollection content;
      int nbNodes;
      for (int cpt = 0; cpt < level; cpt++)
      {
        int ccpt = 0;
        nbNodes = tmpCollection.Size;
        if (nbNodes == 0)
          break;

        while (ccpt < nbNodes)
        {
          content = tmpCollection[ccpt].Content;
          for (int count = 0, size = content.Size; count < size; count++)
          {
            returnCollection.Add(content[count]);
            // Adding the child to returnCollection set its Parent to null, which is that
            // collection's Owner; this line restores the link to the real parent.
            content[count].Parent = content.Owner;
          }

          ccpt++;
        }

        tmpCollection = returnCollection;
        returnCollection = new CharTree.NodeCollection();
      }

      returnCollection = tmpCollection;
      return returnCollection;
    }
    #endregion
  }
}
