using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace Xceed.Utils.Collections
{
  /// <summary>
  /// Case-insensitive string dictionary stored as an adaptive radix tree of UTF-16 bytes. The
  /// comparer decides final key equality at the leaves.
  /// </summary>
  public class AdaptiveRadixTreeString<ValueType> : IDictionary<string, ValueType>
  {
    public const int NODE4 = 1;
    public const int NODE16 = 2;
    public const int NODE48 = 3;
    public const int NODE256 = 4;
    public const int MAX_PREFIX_LEN = 9;

    /// <summary>
    /// The comparer confirms keys at leaves; it should agree with the invariant-culture
    /// upper-casing the tree paths use.
    /// </summary>
    public AdaptiveRadixTreeString( IComparer<string> comparer )
    {
      m_keyCollection = new KeyCollection( this );
      m_valueCollection = new ValueCollection( this );
      m_comparer = comparer;
      m_culture = CultureInfo.InvariantCulture;
      this.art_tree_init();
    }

    public bool Trace
    {
      get { return m_log; }
      set { m_log = value; }
    }

    public delegate int art_callback( object userData, string key, ValueType value );

    public enum NodeType : byte
    {
      Node4 = 1,
      Node16 = 2,
      Node48 = 3,
      Node256 = 4
    } ;

    public class Item
    {
    } ;

    // This struct is included as part of all the various node sizes
    public class art_node : Item
    {
      public NodeType type;
      public byte num_children;
      public int partial_len;
      public byte[] partial = new byte[ MAX_PREFIX_LEN ];
      public Item[] children;

      public override String ToString()
      {
        StringBuilder sb = new StringBuilder();
        sb.Append( type );
        sb.Append( ':' );
        sb.Append( num_children );
        sb.Append( '(' );

        for( int i = 0, iCount = Math.Min( MAX_PREFIX_LEN, this.partial_len ); i < iCount; ++i )
        {
          if( i > 0 )
            sb.Append( ' ' );
          sb.Append( AdaptiveRadixTreeString<ValueType>.DisplayKeyByte( this.partial[ i ] ) );
        }

        sb.Append( ')' );
        return sb.ToString();
      }
    } ;

    public class art_node4 : art_node
    {
      public byte[] keys;

      public art_node4()
      {
        keys = new byte[ 4 ];
        children = new Item[ 4 ];
      }
    }

    public class art_node16 : art_node
    {
      public byte[] keys;

      public art_node16()
      {
        keys = new byte[ 16 ];
        children = new Item[ 16 ];
      }
    } ;

    public class art_node48 : art_node
    {
      public byte[] keys;

      public art_node48()
      {
        keys = new byte[ 256 ];
        children = new Item[ 48 ];
      }
    } ;

    public class art_node256 : art_node
    {
      public art_node256()
      {
        children = new Item[ 256 ];
      }
    } ;

    public class art_leaf : Item
    {
      public ValueType value;
      public string key;

      public override String ToString()
      {
        return String.Format( "leaf:'{0}'", this.key );
      }
    } ;

    private static readonly int[] MultiplyDeBruijnBitPosition =
      {
    0, 1, 28, 2, 29, 14, 24, 3, 30, 22, 20, 15, 25, 17, 4, 8,
    31, 27, 13, 23, 21, 19, 16, 7, 26, 12, 18, 6, 11, 5, 10, 9
};

    private static int __builtin_ctz( uint bitfield )
    {
      // Isolates the lowest set bit, then multiplies by a de Bruijn constant so the top five bits
      // index the table giving that bit's position. Example: bitfield 12 (binary 1100) isolates 4
      // and yields 2. Input 0 is not meaningful; callers only pass non-zero values.
      return MultiplyDeBruijnBitPosition[ ( ( uint )( ( bitfield & -bitfield ) * 0x077CB531U ) ) >> 27 ];
    }

    /// <summary>
    /// Computes the number of bytes necessary to build the given key.
    /// </summary>
    /// <remarks>
    /// We store a byte-wise trie, using these internal node types:
    /// 
    ///  The smallest node type can
    ///  store up to 4 child nodes
    ///  and uses an array of length 4 for
    ///  keys and another array of the
    ///  same length for pointers.
    ///  The keys and pointers are stored
    ///  at corresponding positions
    ///  and the keys are sorted.
    /// 
    /// The second node type replaces
    ///  the two arrays by one array of
    ///  16 keys and a corresponding
    ///  array of 16 pointers. Similar
    ///  to the previous node type, this
    ///  is a compact representation of
    ///  a given subtree.
    /// 
    ///  The third node type is a byteindex
    ///  array of length 256 combined
    ///  with an array of 48 pointers.
    ///  The digit is used as an index
    ///  into this
    ///  array. Empty pointers are set to
    ///  NULL. When scanning a
    ///  node, one can immediately
    ///  see if a child for the
    ///  corresponding digit exists and
    ///  then get a pointer to the
    ///  according subtree.
    /// 
    ///  The largest node type is
    ///  simply an array of 256 pointers and is used for storing between 49
    ///  and 256 entries. With this
    ///  representation, all digits can be
    ///  mapped directly a pointer
    ///  to a child node (or NULL if
    ///  the respective child is not
    ///  present in the trie).
    ///  To inspect the type of a node, inspect the type field of the node structure.
    ///  
    /// Note that finding the byteindex slot in the 256 array indexes only involves a single subtraction and 1 index 
    /// operation in the 48 element array which is much faster than the binary search through up to 16 entries in the node16 type
    /// </remarks>
    private static int ComputeKeyByteLength( string key )
    {
      // if the key is 10 chars, we require 20 bytes plus the first end byte to build the full key.
      return ( ( key.Length ) * 2 + 1 );

    }

    private static object DisplayKeyByte( byte c )
    {
      if( ( c >= 32 ) && ( c < 127 ) )
        return ( ( char )c );

      return ( c );
    }

    /// <summary>
    /// Returns the internal byte that is used to build the search tree, from the character in the string at the given index.
    /// </summary>
    /// <remarks>
    /// Since we cannot define a 256-ary tree using 26 chars, we split each char into two bytes. One containing the messagy high byte and one containing
    /// the dense low byte.
    /// If we just had the dense low bytes, we would have problems with strings differing in their high byte, but ending at the same index.
    /// 
    /// In addition, we compare with a case-insensitive string. To achieve this, we up-case each char before we split it into the high and low bytes.
    /// 
    /// Past the end of the string, the bytes 0xff and 0x5a are returned, as for the lower-case
    /// full-width 'z' (U+FF5A), which the up-casing never leaves in a key.
    /// </remarks>
    /// <param name="key">The string to be used for building the tree.</param>
    /// <param name="index">The index of the desired character in the string. Odd indexes retrieve the low byte, even inexes retrieve the high byte.</param>
    /// <returns>The byte to be used as a key in the tree.</returns>
    private byte GetKeyByte( string key, int index )
    {
      byte keyByte;
      // Each UTF-16 char yields two tree bytes: even index is the high byte, odd index the low
      // byte. Index 5 reads the low byte of char 2.
      int stringIndex = index >> 1;
      if( stringIndex < key.Length )
      {
        char stringChar = key[ stringIndex ];
        // Upper-casing before splitting makes "a" and "A" walk the same path, so the tree groups
        // keys case-insensitively while the comparer decides final equality.
        stringChar = Char.ToUpper( stringChar, m_culture );
        if( ( index & 0x01 ) == 0 )
          keyByte = ( byte )( stringChar >> 8 );
        else
          keyByte = ( byte )stringChar;
      }
      else if( stringIndex == key.Length )
      {
        // At the end of the string, we add a high byte with a high value and a low byte that no
        // up-cased char has after it. This allows the key to end at an inner node and still be
        // searched in a case-insensitive fashion.
        keyByte = ( ( index & 0x01 ) == 0 ) ? ( byte )0xff : ( byte )0x5a;
      }
      else
      {
        // Indexes beyond the two end bytes are invalid; a 3-char key accepts byte indexes 0..7,
        // where 6 and 7 are the end bytes.
        throw new System.ArgumentOutOfRangeException( "stringIndex", stringIndex, "Key byte index" );
      }

      return ( keyByte );
    }

    private void CopyKeyBytes( string source, int sourceIndex, byte[] destination, int destinationIndex, int count )
    {
      if( count <= 0 )
        // Nothing to copy.
        return;

      sourceIndex += count - 1;
      destinationIndex += count - 1;

      // Go backwards, allowing the code to optimize if we are shortening the array and can reuse the same array object
      do
      {
        byte b = GetKeyByte( source, sourceIndex-- );
        destination[ destinationIndex-- ] = b;
      }
      while( --count > 0 );
    }

    // Macros to manipulate pointer tags

    private bool IS_LEAF( Item x )
    {
      return ( x is art_leaf );
    }

    // mst always return the same value
    private art_leaf SET_LEAF( Item x )
    {
      return ( ( art_leaf )x );
    }

    private art_leaf LEAF_RAW( Item x )
    {
      return ( ( art_leaf )x );
    }

    // Allocates a node of the given type
    private art_node alloc_node( NodeType type )
    {
      art_node n;

      switch( type )
      {
        case NodeType.Node4:
          n = new art_node4();
          break;
        case NodeType.Node16:
          n = new art_node16();
          break;
        case NodeType.Node48:
          n = new art_node48();
          break;
        case NodeType.Node256:
          n = new art_node256();
          break;
        default:
          throw new Exception();
      }

      n.type = type;
      return ( n );
    }


    // Initializes an ART tree
    public int art_tree_init()
    {
      this.root = null;
      this.size = 0;
      return 0;
    }

    private void destroy_node( Item n )
    {
      // Break if null
      if( n == null )
        return;

      // Free the child if it is a leaf
      if( IS_LEAF( n ) )
        return;

      int idx;
      art_node an = ( art_node )n;

      switch( an.type )
      {
        case NodeType.Node4:
          art_node4 p1 = ( art_node4 )n;
          for( idx = 0; idx < an.num_children; idx++ )
            destroy_node( p1.children[ idx ] );
          return;
        case NodeType.Node16:
          art_node16 p2 = ( art_node16 )n;
          for( idx = 0; idx < an.num_children; idx++ )
            destroy_node( p2.children[ idx ] );
          return;
        case NodeType.Node48:
          art_node48 p3 = ( art_node48 )n;
          for( idx = 0; idx < an.num_children; idx++ )
            destroy_node( p3.children[ idx ] );
          return;
        case NodeType.Node256:
          art_node256 p256 = ( art_node256 )n;
          for( idx = 0; idx < 256; idx++ )
          {
            if( p256.children[ idx ] != null )
              destroy_node( p256.children[ idx ] );
          }
          return;
        default:
          throw new Exception();
      }
    }

    // Destroys an ART tree
    public void art_tree_destroy()
    {
      destroy_node( this.root );
    }

    private Item find_child( art_node n, byte c )
    {
      // Find the child node
      int childIndex;
      return ( find_child( n, c, out childIndex ) );
    }

    private Item find_child( art_node n, byte c, out int childIndex )
    {
      // Find the child node
      childIndex = find_child_index( n, c );
      return ( childIndex >= 0 ) ? n.children[ childIndex ] : null;
    }

    /// <summary>
    /// Returns the slot in the children array, or -1; for node256 the slot is the byte itself.
    /// </summary>
    private int find_child_index( art_node n, byte c )
    {
      int i = 0;
      switch( n.type )
      {
        default:
          {
            Debug.Fail( "Unknown node type in find_child" );
            throw new Exception();
          }
        case NodeType.Node4:
          {
            // Simple loop for 4 entries.
            var nn = ( art_node4 )n;
            for( ; i < n.num_children; i++ )
            {
              if( nn.keys[ i ] == c )
                return ( i );
            }
          } break;
        case NodeType.Node16:
          {
            var nn = ( art_node16 )n;

            // Compare the key to a whole host of stuff all at once
            uint bitfield = 0;
            for( ; i < 16; i++ )
            {
              if( nn.keys[ i ] == c )
                bitfield |= ( ( uint )1 << i );
            }

            // mask off entries we don't have and find the bit position of the match
            uint mask = ( ( uint )1 << n.num_children ) - 1;
            bitfield &= mask;

            // If we found a match, its lowest set bit is our index
            if( bitfield != 0 )
            {
              i = AdaptiveRadixTreeString<ValueType>.__builtin_ctz( bitfield ); // __builtin_ctz
              return ( i );
            }
          } break;
        case NodeType.Node48:
          {
            // Implicitly map to an array of pointers.

            // Find the character index into the array of 256 char indexes. This will contain a number 1 .. 48, telling us which
            // of the 48 entries to pick. However, since C variables aren't 1-based but 0-based, we subtract 1, and use the row
            // 0 here as a "no-value" marker (cf. the NULL pointer).
            var nn = ( art_node48 )n;
            i = nn.keys[ c ];
            if( i != 0 )
              return ( i - 1 );
          } break;
        case NodeType.Node256:
          {
            var nn = ( art_node256 )n;

            // Simple direct index.
            if( nn.children[ c ] != null )
              return ( ( int )c );
          } break;
      }

      return ( -1 );
    }

    // Returns the number of prefix characters shared between the key and node.
    private int check_prefix( art_node n, string key, int depth )
    {
      // Compares at most the stored part of the prefix and never past the key's first end byte.
      int max_cmp = Math.Min( Math.Min( n.partial_len, MAX_PREFIX_LEN ), ( ComputeKeyByteLength( key ) - depth ) );

      for( int idx = 0; idx < max_cmp; idx++ )
      {
        if( n.partial[ idx ] != this.GetKeyByte( key, depth + idx ) )
          return ( idx );
      }
      return ( max_cmp );
    }

    // Checks if a leaf matches
    // Returns 0 if the leaf key matches the full key, non-zero otherwise
    private int leaf_matches( art_leaf n, string key, int depth )
    {
      // A length mismatch rejects the key before the comparer runs, so only keys of equal length
      // can match.
      if( n.key.Length != key.Length )
        return ( 1 );

      // Equality is decided by the comparer passed to the constructor, not by the tree bytes;
      // depth is not used.
      return ( this.m_comparer.Compare( n.key, key ) );
    }

    // Searches for a value in the ART tree
    // key -			The key
    // Returns the default value if not found
    public ValueType art_search( string key )
    {
      art_leaf lf = search_leaf( key );
      return ( ( lf != null ) ? lf.value : default( ValueType ) );
    }

    // Returns the leaf holding the key, or null if not found
    private art_leaf search_leaf( string key )
    {

      Item child;
      Item n = this.root;
      int prefix_len, depth = 0;

      while( n != null )
      {
        // Might be a leaf
        if( this.IS_LEAF( n ) )
        {

          art_leaf lf = LEAF_RAW( n );
          // Check if the expanded path matches

          if( leaf_matches( lf, key, depth ) == 0 )
            return ( lf );

          return ( null );
        }

        // if it is a node
        art_node an = ( art_node )n;
        // Bail if the prefix does not match
        if( an.partial_len != 0 )
        {
          prefix_len = check_prefix( an, key, depth );
          // Only the first MAX_PREFIX_LEN prefix bytes are stored; longer prefixes are skipped
          // optimistically, and the leaf comparison at the end confirms the match.
          if( prefix_len != Math.Min( MAX_PREFIX_LEN, an.partial_len ) )
            return ( null );
          // Depth advances by the full prefix length, including bytes that were not checked,
          // because the node represents all of them.
          depth += an.partial_len;
        }

        if( depth > ComputeKeyByteLength( key ) )
          return ( null );

        // Recursively search if found
        byte b = this.GetKeyByte( key, depth );
        child = find_child( an, b );
        // A missing child ends the loop and the search returns null.
        n = ( child != null ) ? child : null;
        depth++;
      }

      return ( null );
    }

    private art_leaf minimum( Item n )
    {
      // Handle base cases
      if( n == null )
        return ( null );

      if( IS_LEAF( n ) )
        return ( LEAF_RAW( n ) );

      int idx;
      art_node an = ( art_node )n;

      switch( an.type )
      {
        case NodeType.Node4:
          return ( minimum( ( ( art_node4 )n ).children[ 0 ] ) );
        case NodeType.Node16:
          return ( minimum( ( ( art_node16 )n ).children[ 0 ] ) );
        case NodeType.Node48:
          // Node48 keys are slot numbers plus one, with 0 meaning empty; the first non-zero entry
          // in byte order leads to the smallest child.
          for( idx = 0; ( ( art_node48 )n ).keys[ idx ] == 0; idx++ )
            ; //IDLE
          idx = ( ( art_node48 )n ).keys[ idx ] - 1;
          return ( minimum( ( ( art_node48 )n ).children[ idx ] ) );
        case NodeType.Node256:
          for( idx = 0; ( ( art_node256 )n ).children[ idx ] == null; idx++ )
            ; //IDLE
          return ( minimum( ( ( art_node256 )n ).children[ idx ] ) );
        default:
          throw new Exception();
      }
    }

    private art_leaf maximum( Item n )
    {
      // Handle base cases
      if( n == null )
        return ( null );

      if( IS_LEAF( n ) )
      {
        return LEAF_RAW( n );
      }

      int idx;
      art_node an = ( art_node )n;

      switch( an.type )
      {
        case NodeType.Node4:
          return ( maximum( ( ( art_node4 )n ).children[ an.num_children - 1 ] ) );
        case NodeType.Node16:
          return ( maximum( ( ( art_node16 )n ).children[ an.num_children - 1 ] ) );
        case NodeType.Node48:
          // Scans down from byte 255, so the last occupied byte leads to the largest child.
          for( idx = 255; ( ( art_node48 )n ).keys[ idx ] == 0; idx-- )
            ; //IDLE
          idx = ( ( art_node48 )n ).keys[ idx ] - 1;
          return ( maximum( ( ( art_node48 )n ).children[ idx ] ) );

        case NodeType.Node256:
          for( idx = 255; ( ( art_node256 )n ).children[ idx ] == null; idx-- )
            ; //IDLE
          return ( maximum( ( ( art_node256 )n ).children[ idx ] ) );

        default:
          throw new Exception();
      }
    }

    // Returns the minimum valued leaf
    public art_leaf art_minimum()
    {
      return ( minimum( root ) );
    }

    // Returns the maximum valued leaf
    public art_leaf art_maximum()
    {
      return ( maximum( root ) );
    }

    private art_leaf make_leaf( string key, ValueType value )
    {
      art_leaf l = new art_leaf();
      l.value = value;
      l.key = key;

      return ( l );
    }

    private int longest_common_prefix( art_leaf l1, art_leaf l2, int depth )
    {
      // The limit covers character bytes and the shorter key's first end byte at index Length*2,
      // so for "AB" against "ABC" this returns 4 - depth.
      int max_cmp = Math.Min( ComputeKeyByteLength( l1.key ), ComputeKeyByteLength( l2.key ) ) - depth;
      int idx;

      for( idx = 0; idx < max_cmp; idx++ )
      {
        // according to the internal key mapping, they are two bytes each thus add "depth"
        if( this.GetKeyByte( l1.key, depth + idx ) != this.GetKeyByte( l2.key, depth + idx ) )
          return ( idx );
      }
      return ( idx );
    }

    // Copies the header information of a node into another one
    private void copy_header( art_node dest, art_node src )
    {
      dest.num_children = src.num_children;
      dest.partial_len = src.partial_len;
      // Only the stored bytes are copied; partial_len keeps the full logical length, which can
      // exceed MAX_PREFIX_LEN.
      Array.Copy( src.partial, dest.partial, Math.Min( MAX_PREFIX_LEN, src.partial_len ) );
    }

    private void add_child256( art_node256 n, ref Item parentItem, int parentChildIndex, byte c, Item child )
    {
      n.num_children++;
      n.children[ c ] = child;
    }

    private void add_child48( art_node48 n, ref Item parentItem, int parentChildIndex, byte c, Item child )
    {
      if( n.num_children < 48 )
      {
        // Use the first free slot
        int pos = 0;
        // Removal can null out any slot, so the first free slot is not always at num_children; the
        // search still ends within 48 because fewer than 48 slots are used.
        for( ; n.children[ pos ] != null; pos++ )
          ; //IDLE
        n.children[ pos ] = child;
        // The value stored is the slot plus one, so 0 stays free to mean "no child"; slot 0 is
        // stored as 1.
        n.keys[ c ] = ( byte )( pos + 1 );
        n.num_children++;
        return;
      }

      // Grow into a node256
      art_node256 new_node = ( art_node256 )alloc_node( NodeType.Node256 );
      // Rebuilds the direct 256 table from the indirect keys, undoing the slot-plus-one encoding.
      for( int i = 0; i < 256; i++ )
      {
        if( n.keys[ i ] != 0 )
          new_node.children[ i ] = n.children[ n.keys[ i ] - 1 ];
      }
      copy_header( new_node, n );
      // The parent link is swapped to the larger node before the child is added, so the new child
      // goes into the node that stays in the tree.
      replace( ref parentItem, parentChildIndex, new_node );
      add_child256( new_node, ref parentItem, parentChildIndex, c, child );
    }

    private void add_child16( art_node16 n, ref Item parentItem, int parentChildIndex, byte c, Item child )
    {
      if( n.num_children < 16 )
      {
        // Only the first num_children key slots are live; with 5 children the mask is 0x1F.
        uint mask = ( ( uint )1 << n.num_children ) - 1;

        // Find the keys that are greater than the new key
        uint bitfield = 0;
        for( int i = 0; i < 16; i++ )
        {
          if( c < n.keys[ i ] )
            bitfield |= ( ( uint )1 << i );
        }

        // mask off entries we don't have
        bitfield &= mask;

        int idx;
        if( bitfield != 0 )
        {
          // Shift to make room
          idx = AdaptiveRadixTreeString<ValueType>.__builtin_ctz( bitfield );
          Array.Copy( n.keys, idx, n.keys, idx + 1, n.num_children - idx );
          Array.Copy( n.children, idx, n.children, idx + 1, n.num_children - idx );
        }
        else
          idx = n.num_children;

        // Set the child
        n.keys[ idx ] = c;
        n.children[ idx ] = child;
        n.num_children++;
        return;
      }

      // Grow into a node48
      art_node48 new_node = ( art_node48 )alloc_node( NodeType.Node48 );
      Array.Copy( n.children, new_node.children, n.num_children );
      for( int i = 0; i < n.num_children; i++ )
        new_node.keys[ n.keys[ i ] ] = ( byte )( i + 1 );
      copy_header( new_node, n );
      replace( ref parentItem, parentChildIndex, new_node );
      add_child48( new_node, ref parentItem, parentChildIndex, c, child );
    }

    private void add_child4( art_node4 n, ref Item parentItem, int parentChildIndex, byte c, Item child )
    {
      if( n.num_children < 4 )
      {
        int idx = 0;
        // Stops at the first key greater than c, so the node's keys stay in ascending order.
        for( ; idx < n.num_children; idx++ )
        {
          if( c < n.keys[ idx ] )
            break;
        }

        // Shift to make room
        Array.Copy( n.keys, idx, n.keys, idx + 1, n.num_children - idx );
        Array.Copy( n.children, idx, n.children, idx + 1, n.num_children - idx );

        // Insert the element
        n.keys[ idx ] = c;
        n.children[ idx ] = child;
        n.num_children++;
        return;
      }

      // Grow into a node16
      art_node16 new_node = ( art_node16 )alloc_node( NodeType.Node16 );
      Array.Copy( n.children, new_node.children, n.num_children );
      Array.Copy( n.keys, new_node.keys, n.num_children );
      copy_header( new_node, n );
      replace( ref parentItem, parentChildIndex, new_node );
      add_child16( new_node, ref parentItem, parentChildIndex, c, child );
    }

    private void add_child( art_node n, ref Item parentItem, int parentChildIndex, byte c, Item child )
    {
      switch( n.type )
      {
        case NodeType.Node4:
          add_child4( ( art_node4 )n, ref parentItem, parentChildIndex, c, child );
          return;
        case NodeType.Node16:
          add_child16( ( art_node16 )n, ref parentItem, parentChildIndex, c, child );
          return;
        case NodeType.Node48:
          add_child48( ( art_node48 )n, ref parentItem, parentChildIndex, c, child );
          return;
        case NodeType.Node256:
          add_child256( ( art_node256 )n, ref parentItem, parentChildIndex, c, child );
          return;
        default:
          throw new Exception();
      }
    }

    // Calculates the index at which the prefixes mismatch
    // n is the node that contains the mismatching prefix.
    // key is the string used to search for the key
    // depth at which the current node was reached 
    private int prefix_mismatch( art_node n, string key, int depth )
    {
      int max_cmp = Math.Min( Math.Min( MAX_PREFIX_LEN, n.partial_len ), ( ComputeKeyByteLength( key ) - depth ) );
      // Compare the prefix stored in the node against the corresponding bytes in the key.
      int idx = 0;
      for( ; idx < max_cmp; idx++ )
      {
        if( n.partial[ idx ] != this.GetKeyByte( key, depth + idx ) )
          return ( idx );
      }

      // Limit the number of bytes stored directly with the node, so the prefix may need to loop through the keys.
      if( n.partial_len > MAX_PREFIX_LEN )
      {
        // Prefix is longer than what we've checked, find a leaf
        art_leaf l = minimum( n );

        max_cmp = Math.Min( ComputeKeyByteLength( l.key ), ComputeKeyByteLength( key ) ) - depth;
        for( ; idx < max_cmp; idx++ )
        {
          byte l1 = this.GetKeyByte( l.key, idx + depth );

          byte l2 = this.GetKeyByte( key, depth + idx );

          if( l1 != l2 )
            return ( idx );
        }
      }

      return ( idx );
    }

    // Replaces a child in the tree
    // if childIndex < 0 then the given item corresponds directly to the child itself, instead of a node containing the child.
    private void replace( ref Item item, int childIndex, Item newItem )
    {
      // Direct child
      if( childIndex < 0 )
      {
        item = newItem;
        return;
      }

      art_node node = ( art_node )item;
      node.children[ childIndex ] = newItem;
    }

    /// <summary>
    /// Returns the replaced value, or default for a new key. parentItem and parentChildIndex give
    /// the slot that holds item so splits can replace it.
    /// </summary>
    private ValueType recursive_insert( Item item, ref Item parentItem, int parentChildIndex, string key, ValueType value, int depth, ref int old )
    {
      // If we are at a null node, inject a leaf
      if( item == null )
      {
        // An empty position, including an empty root, just takes the new leaf.
        art_leaf l = SET_LEAF( make_leaf( key, value ) );
        replace( ref parentItem, parentChildIndex, l );
        return ( default( ValueType ) );
      }

      // If we are at a leaf, we need to replace it with a node
      if( IS_LEAF( item ) )
      {
        art_leaf l = LEAF_RAW( item );

        // Check if we are updating an existing value
        if( leaf_matches( l, key, depth ) == 0 )
        {
          // old is set so art_insert knows an existing key was updated and does not grow the
          // count.
          old = 1;
          ValueType old_val = l.value;
          l.value = value;
          return ( old_val );
        }

        // New value, we must split the leaf into a node4
        art_node4 an = ( art_node4 )alloc_node( NodeType.Node4 );

        // Create a new leaf
        art_leaf l2 = make_leaf( key, value );

        // Determine longest prefix
        int longest_prefix = longest_common_prefix( l, l2, depth );
        an.partial_len = longest_prefix;
        // The new key's bytes from depth serve as the shared prefix; at most MAX_PREFIX_LEN of
        // them are stored.
        CopyKeyBytes( key, depth, an.partial, 0, Math.Min( MAX_PREFIX_LEN, longest_prefix ) );
        // The new node takes the leaf's place in the parent before the leaves are added.
        replace( ref parentItem, parentChildIndex, an );

        // Add the leaves!
        byte b = GetKeyByte( l.key, depth + longest_prefix );
        add_child4( an, ref parentItem, parentChildIndex, b, l );
        b = GetKeyByte( l2.key, depth + longest_prefix );
        add_child4( an, ref parentItem, parentChildIndex, b, l2 );

        return ( default( ValueType ) );
      }

      art_node inode = ( art_node )item;

      // Check if given node has a prefix
      if( inode.partial_len != 0 )
      {
        // Determine if the prefixes differ, since we need to split
        int prefix_diff = prefix_mismatch( inode, key, depth );
        // The uint cast turns a negative value into a huge one, so it takes the full-match branch.
        if( ( ( uint )prefix_diff ) >= inode.partial_len )
        {
          // the whole prefix matches, so we can continue the search for the insertion location, skipping the prefix
          depth += inode.partial_len;
        }
        else
        {
          // Prefix is different, create a new node4
          art_node4 nodenew = ( art_node4 )alloc_node( NodeType.Node4 );
          // The new node keeps only the part of the prefix both share; the byte that differs
          // becomes the branching key.
          nodenew.partial_len = prefix_diff;
          Array.Copy( inode.partial, nodenew.partial, Math.Min( MAX_PREFIX_LEN, prefix_diff ) );
          replace( ref parentItem, parentChildIndex, nodenew );

          // the existing ( inode ) node and the new ( key, value ) will live in a newly created node
          // so the prefix is already in place in this one, and the continued search for the exsting inode will be after the prefix
          if( inode.partial_len <= MAX_PREFIX_LEN )
          {
            // Adjust the prefix of the old node
            // Recreate (in the existing node) the prefixes that will be divided up between the top node and the newly allocated node.
            add_child4( nodenew, ref parentItem, parentChildIndex, inode.partial[ prefix_diff ], inode );
            // The old node drops the shared part plus the branching byte, and its stored bytes
            // move left by prefix_diff + 1.
            inode.partial_len -= ( prefix_diff + 1 );
            Array.Copy( inode.partial, prefix_diff + 1, inode.partial, 0, Math.Min( MAX_PREFIX_LEN, inode.partial_len ) );
          }
          else
          {
            inode.partial_len -= ( prefix_diff + 1 );
            // Find the minimum value in this node's subtrees.
            art_leaf l = minimum( inode );
            byte b = GetKeyByte( l.key, depth + prefix_diff );
            add_child4( nodenew, ref parentItem, parentChildIndex, b, inode );
            CopyKeyBytes( l.key, ( depth + prefix_diff + 1 ), inode.partial, 0, Math.Min( MAX_PREFIX_LEN, inode.partial_len ) );
          }

          // Insert the new leaf. We have effectively moved the inode node one level deeper down into a prefix node and taken the prefix role for ourselves.
          // Therefdore we record this as creating a leaf attached to an existing node.

          // Create a new leaf
          art_leaf l2 = make_leaf( key, value );
          byte b2 = GetKeyByte( key, depth + prefix_diff );
          add_child4( nodenew, ref parentItem, parentChildIndex, b2, l2 );
          return ( default( ValueType ) );
        }
      }

      // Find a child to recurse to
      byte b3 = GetKeyByte( key, depth );

      // We are adding a leaf into this node (not the kee-sprouting-node),
      // so we lookup where that child is, in case it exists.
      int childIndex;
      Item child = this.find_child( inode, b3, out childIndex );

      // There was a child ( probably cause it is a sprouting-node )
      if( child != null )
      {
        // recursively try to insert using the found child as a base node
        return ( this.recursive_insert( child, ref item, childIndex, key, value, depth + 1, ref old ) );
      }

      // No child, node goes within us, since we could fit the full prefix into the node ( or inode is a keyferry or leaf )
      art_leaf l3 = make_leaf( key, value );
      b3 = GetKeyByte( key, depth );

      // Adding may grow the node type, which replaces this node in its parent through parentItem
      // and parentChildIndex.
      add_child( inode, ref parentItem, parentChildIndex, b3, l3 );
      return ( default( ValueType ) );

    }

    // Inserts a new value into the ART tree
    public ValueType art_insert( string key, ValueType value )
    {
      int old_val = 0;
      // The root is passed by reference with index -1, so replace writes straight into root when
      // the root itself changes.
      ValueType old = recursive_insert( root, ref root, -1, key, value, 0, ref old_val );
      // The count grows only when no existing leaf was overwritten.
      if( old_val == 0 )
        ++this.size;
      return old;
    }

    private void remove_child256( art_node256 n, ref Item _ref, byte c )
    {
      // Remove the child
      n.children[ c ] = null;
      n.num_children--;

      // Resize to a node48 on underflow, not immediately to prevent
      // trashing if we sit on the 48/49 boundary
      if( n.num_children == 37 )
      {
        art_node48 new_node = ( art_node48 )alloc_node( NodeType.Node48 );
        _ref = new_node;
        copy_header( new_node, n );

        int pos = 0;
        for( int i = 0; i < 256; i++ )
        {
          if( n.children[ i ] != null )
          {
            new_node.children[ pos ] = n.children[ i ];
            new_node.keys[ i ] = ( byte )( pos + 1 );
            pos++;
          }
        }

      }
    }

    private void remove_child48( art_node48 n, ref Item _ref, byte c )
    {
      int pos = n.keys[ c ];
      n.keys[ c ] = 0;
      n.children[ pos - 1 ] = null;
      n.num_children--;

      // Shrinks to node16 at 12 children, again below the grow point, to damp switching.
      if( n.num_children == 12 )
      {
        art_node16 new_node = ( art_node16 )alloc_node( NodeType.Node16 );
        _ref = new_node;
        copy_header( new_node, n );

        int child = 0;
        for( int i = 0; i < 256; i++ )
        {
          pos = n.keys[ i ];
          if( pos != 0 )
          {
            // Scanning bytes in ascending order leaves the node16 keys sorted.
            new_node.keys[ child ] = ( byte )i;
            new_node.children[ child ] = n.children[ pos - 1 ];
            child++;
          }
        }
      }
    }

    /// <summary>
    /// leaf must sit among the first num_children children.
    /// </summary>
    private void remove_child16( art_node16 n, ref Item _ref, ref Item leaf )
    {      // Find the index of the child
      // Node4 and node16 locate the slot by the child reference, not the key byte c.
      int pos = Array.IndexOf( n.children, leaf, 0, n.num_children );

      // Move to the end
      Array.Copy( n.keys, ( pos + 1 ), n.keys, pos, ( n.num_children - 1 - pos ) );
      Array.Copy( n.children, ( pos + 1 ), n.children, pos, ( n.num_children - 1 - pos ) );
      n.num_children--;

      if( n.num_children == 3 )
      {
        art_node4 new_node = ( art_node4 )alloc_node( NodeType.Node4 );
        _ref = new_node;
        copy_header( new_node, n );
        // All four entries are copied, but only the first three are live, as num_children says.
        Array.Copy( n.keys, new_node.keys, 4 );
        Array.Copy( n.children, new_node.children, 4 );
      }
    }

    private void remove_child4( art_node4 n, ref Item _ref, ref Item leaf )
    {
      // Find the index of the child
      int pos = Array.IndexOf( n.children, leaf, 0, n.num_children );

      // Move to the end
      Array.Copy( n.keys, ( pos + 1 ), n.keys, pos, ( n.num_children - 1 - pos ) );
      Array.Copy( n.children, ( pos + 1 ), n.children, pos, ( n.num_children - 1 - pos ) );
      n.num_children--;

      // Remove nodes with only a single child
      if( n.num_children == 1 )
      {
        Item child = n.children[ 0 ];
        if( !IS_LEAF( child ) )
        {
          // Concatenate the prefixes
          art_node an = ( art_node )child;
          int prefix = n.partial_len;
          // The parent's branching byte joins its prefix, then as many of the child's stored bytes
          // as still fit in MAX_PREFIX_LEN.
          if( prefix < MAX_PREFIX_LEN )
          {
            n.partial[ prefix ] = n.keys[ 0 ];
            prefix++;
          }

          if( prefix < MAX_PREFIX_LEN )
          {
            int sub_prefix = Math.Min( an.partial_len, ( MAX_PREFIX_LEN - prefix ) );
            Array.Copy( an.partial, 0, n.partial, prefix, sub_prefix );
            prefix += sub_prefix;
          }

          // Store the prefix in the child
          Array.Copy( n.partial, an.partial, Math.Min( prefix, MAX_PREFIX_LEN ) );
          // The merged length is the parent prefix, plus one for the branching byte, plus the
          // child prefix; 2 + 1 + 3 gives 6.
          an.partial_len += n.partial_len + 1;
        }
        // The single remaining child replaces this node in its parent.
        _ref = child;
      }
    }

    private void remove_child( art_node n, ref Item _ref, byte c, ref Item leaf )
    {
      switch( n.type )
      {
        case NodeType.Node4:
          remove_child4( ( art_node4 )n, ref _ref, ref leaf );
          return;
        case NodeType.Node16:
          remove_child16( ( art_node16 )n, ref _ref, ref leaf );
          return;
        case NodeType.Node48:
          remove_child48( ( art_node48 )n, ref _ref, c );
          return;
        case NodeType.Node256:
          remove_child256( ( art_node256 )n, ref _ref, c );
          return;
        default:
          throw new Exception();
      }
    }

    /// <summary>
    /// Returns the removed leaf, or null if the key is absent; _ref is the slot that holds item.
    /// </summary>
    private art_leaf recursive_delete( Item item, ref Item _ref, string key, int depth )
    {
      // Search terminated
      if( item == null )
        return ( null );

      // Handle hitting a leaf node
      if( IS_LEAF( item ) )
      {
        art_leaf l = LEAF_RAW( item );
        if( leaf_matches( l, key, depth ) == 0 )
        {
          // This path only deletes a leaf that is the root, or that an earlier shrink put in the
          // slot; it clears the slot.
          _ref = null;
          return ( l );
        }
        return ( null );
      }

      art_node n = ( art_node )item;

      // Bail if the prefix does not match
      if( n.partial_len != 0 )
      {
        int prefix_len = check_prefix( n, key, depth );
        if( prefix_len != Math.Min( MAX_PREFIX_LEN, n.partial_len ) )
          return ( null );
        depth += n.partial_len;
      }

      if( depth > ComputeKeyByteLength( key ) )
        return ( null );

      // Find child node
      byte c = GetKeyByte( key, depth );
      int childIndex;
      Item child = find_child( n, c, out childIndex );
      if( child == null )
        return ( null );

      // If the child is leaf, delete from this node
      if( IS_LEAF( child ) )
      {
        art_leaf l = LEAF_RAW( child );
        if( leaf_matches( l, key, depth ) == 0 )
        {
          // The node's own parent slot is passed, so a shrink or collapse can replace this node.
          remove_child( n, ref _ref, GetKeyByte( key, depth ), ref child );
          return ( l );
        }

        return ( null );
      }
      else
      {
        // Recurse
        return ( recursive_delete( child, ref n.children[ childIndex ], key, depth + 1 ) );
      }
    }

    // Deletes a value from the ART tree
    public ValueType art_delete( string key )
    {
      art_leaf l = recursive_delete( root, ref root, key, 0 );
      if( l != null )
      {
        // The count drops only when a leaf was actually found and unlinked.
        --this.size;
        return l.value;
      }

      return ( default( ValueType ) );
    }

    // Recursively iterates over the tree
    private int recursive_iter( Item item, art_callback cb, object userData )
    {
      // Handle base cases
      if( item == null )
        return ( 0 );

      if( IS_LEAF( item ) )
      {
        art_leaf l = LEAF_RAW( item );
        return ( cb( userData, l.key, l.value ) );
      }

      art_node n = ( art_node )item;

      int idx;

      switch( n.type )
      {
        case NodeType.Node4:
          for( int i = 0; i < n.num_children; i++ )
          {
            int res = recursive_iter( ( ( art_node4 )n ).children[ i ], cb, userData );
            if( res != 0 )
              return ( res );
          }
          break;

        case NodeType.Node16:
          for( int i = 0; i < n.num_children; i++ )
          {
            int res = recursive_iter( ( ( art_node16 )n ).children[ i ], cb, userData );
            if( res != 0 )
              return ( res );
          }
          break;
        case NodeType.Node48:
          for( int i = 0; i < 256; i++ )
          {
            idx = ( ( art_node48 )n ).keys[ i ];
            if( idx == 0 )
              continue;

            int res = recursive_iter( ( ( art_node48 )n ).children[ idx - 1 ], cb, userData );
            if( res != 0 )
              return ( res );
          }
          break;

        case NodeType.Node256:
          for( int i = 0; i < 256; i++ )
          {
            if( ( ( art_node256 )n ).children[ i ] != null )
            {
              int res = recursive_iter( ( ( art_node256 )n ).children[ i ], cb, userData );
              if( res != 0 )
                return ( res );
            }
          }
          break;
        default:
          throw new Exception();
      }

      return ( 0 );
    }

    // Iterates through the entries pairs in the map,
    // invoking a callback for each. The call back gets a
    // key, value for each and returns an integer stop value.
    // If the callback returns non-zero, then the iteration stops.
    // cb is a function called for each node.
    // return value from the callback. If non-zero, the iteration stops
    // or 0 on a complete iteration.
    public int art_iter( art_callback cb, object userData )
    {
      // The callback's non-zero return stops the walk and is passed back; 0 means every leaf was
      // visited.
      return recursive_iter( root, cb, userData );
    }

    [Conditional( "DEBUG" )]
    private void Log( string format, params object[] args )
    {
      if( this.m_log == false )
        return;
    }

    private Stack<TreeTraversalPosition> TreeTraversalStart()
    {
      if( ( root == null ) || ( IS_LEAF( root ) ) )
        return ( null );

      Stack<TreeTraversalPosition> stack = new Stack<TreeTraversalPosition>();
      TreeTraversalPosition position;
      position.Node = ( art_node )root;
      // -1 means no child visited yet; the first pop moves it to 0.
      position.Index = -1;
      stack.Push( position );
      return ( stack );
    }

    private art_leaf TreeTraversalGetNextLeaf( Stack<TreeTraversalPosition> stack )
    {
      // if stack is null then root is a leaf or root is null 
      if( stack == null )
        return ( root as art_leaf );

      while( stack.Count > 0 )
      {
        Item item = null;
        TreeTraversalPosition position = stack.Pop();
        position.Index += 1;
        // Node48 and node256 children can have gaps, so the whole array is scanned; node4 and
        // node16 keep their children packed in the first num_children slots.
        int childCount = ( position.Node.type >= NodeType.Node48 ) ? position.Node.children.Length : position.Node.num_children;
        // Node48 is walked in slot order, not key order, so enumeration order can differ from
        // art_iter, which follows key-byte order.
        while( ( position.Index < childCount ) && ( ( item = position.Node.children[ position.Index ] ) == null ) )
          position.Index += 1;

        if( item != null )
        {
          // The parent is pushed back with its advanced index before going down, so traversal
          // resumes at the next sibling.
          stack.Push( position );
          if( ( position.Node = item as art_node ) != null )
          {
            position.Index = -1;
            stack.Push( position );
          }
          else
            return ( LEAF_RAW( item ) );
        }
      }

      return ( null );
    }

    private int leaf_prefix_matches( art_leaf n, string prefix, int prefix_len )
    {
      // Fail if the key length is too short
      int nodeKeyLen = n.key.Length;
      if( nodeKeyLen < prefix_len )
        return ( 1 );

      // Compare the keys
      string nodePrefix;
      // Only the first prefix_len characters of the leaf key are compared, through the comparer.
      if( nodeKeyLen != prefix_len )
        nodePrefix = n.key.Substring( 0, prefix_len );
      else
        nodePrefix = n.key;

      return ( this.m_comparer.Compare( nodePrefix, prefix ) );
    }

    /// <summary>
    /// Walks to the node covering key and calls cb for every leaf under it whose key starts with
    /// it.
    /// </summary>
    public int art_iter_prefix( string key, int key_len, art_callback cb, object userData )
    {
      Item child;
      Item n = this.root;
      int prefix_len, depth = 0;

      while( n != null )
      {
        // Might be a leaf
        if( IS_LEAF( n ) )
        {
          art_leaf l = LEAF_RAW( n );
          // Check if the expanded path matches

          if( leaf_prefix_matches( l, key, key_len ) == 0 )
            return ( cb( userData, l.key, l.value ) );

          return ( 0 );
        }

        // if it is a node
        art_node an = ( art_node )n;

        // depth counts tree bytes and key_len counts characters, so key_len is doubled to compare
        // in the same unit.
        if( depth == key_len * 2 )
        {
          // the user requested prefix is longer, or equal to, the current key
          // if we can't complete the prefix match, then we bail out
          // we might, however, have entered a sub node (note the sprouting node design!), so the user can match e.g. ("b" or "ba"  against "ba_man" since "ba" is a prefix in "ba_man"
          // and the user relies on that a node that contains a prefix, "ba", actually matches a node that uses the prefix

          // get a leaf that will share the prefix if this node does
          art_leaf l = minimum( an );
          if( leaf_prefix_matches( l, key, key_len ) == 0 )
            // the leaf has the prefix, so this node is part of the sub tree we are searching
            // so we have reached the end of the prefix match and we can march clearly to the end of the tree from here.
            return ( recursive_iter( an, cb, userData ) );

          // didn't share the prefix
          return ( 0 );
        }

        // Bail if the prefix does not match
        if( an.partial_len != 0 )
        {
          // The partial prefix must be the same
          // We compare the prefix stored in the node against the key.
          int prefix_diff = prefix_mismatch( an, key, depth );
          if( prefix_diff > an.partial_len )
          {
            // The stored prefix was not fully matched.
            // We will use the part of the prefix that can match, and compare it using the full match test method.
            prefix_diff = an.partial_len;
          }

          // No match before the end of the requested prefix, this node does not contain the prefix
          if( ( prefix_diff < an.partial_len ) && ( ( depth + prefix_diff ) < key_len * 2 ) )
            return ( 0 );

          // if we have compared the full key, then we know that any child will match
          // this is since normally a nodes prefix contains those characters, but in the case of sprouting nodes, there are no prefix chars
          if( ( depth + prefix_diff ) >= key_len * 2 )
            return recursive_iter( an, cb, userData );

          // so we are not full matched yet, skip ahead past the prefix
          depth += an.partial_len;
        }

        // Find a child to recurse to
        byte b = GetKeyByte( key, depth );
        child = find_child( an, b );
        n = child;
        depth++;
      }

      return ( 0 );
    }

    ICollection<string> IDictionary<string, ValueType>.Keys
    {
      get
      {
        return ( m_keyCollection );
      }
    }

    ICollection<ValueType> IDictionary<string, ValueType>.Values
    {
      get
      {
        return ( m_valueCollection );
      }
    }

    ValueType IDictionary<string, ValueType>.this[ string key ]
    {
      get
      {
        if( key == null )
          throw new ArgumentNullException( "key" );

        art_leaf leaf = search_leaf( key );

        // A key that is not present throws; a stored default value is returned like any other.
        if( leaf == null )
          throw new KeyNotFoundException( key );

        return ( leaf.value );
      }
      set
      {
        if( m_readOnly )
          throw new NotSupportedException();

        if( key == null )
          throw new ArgumentNullException( "key" );

        // Setting through the indexer overwrites an existing value.
        art_insert( key, value );
      }
    }

    void IDictionary<string, ValueType>.Add( string key, ValueType value )
    {
      if( key == null )
        throw new ArgumentNullException( "key" );

      if( m_readOnly )
        throw new NotSupportedException( "The IDictionary is read-only." );

      // The duplicate check runs before the insert, so an existing value is left untouched.
      if( search_leaf( key ) != null )
        throw new ArgumentException( "An element with the same key already exists in the IDictionary." );

      art_insert( key, value );
    }

    bool IDictionary<string, ValueType>.ContainsKey( string key )
    {
      return ( search_leaf( key ) != null );
    }

    bool IDictionary<string, ValueType>.Remove( string key )
    {
      ulong oldSize = this.size;
      art_delete( key );
      return ( this.size != oldSize );
    }

    bool IDictionary<string, ValueType>.TryGetValue( string key, out ValueType value )
    {
      art_leaf leaf = search_leaf( key );
      value = ( leaf != null ) ? leaf.value : default( ValueType );
      return ( leaf != null );
    }

    int System.Collections.Generic.ICollection<KeyValuePair<string, ValueType>>.Count
    {
      get { return ( ( int )size ); }
    }

    bool System.Collections.Generic.ICollection<KeyValuePair<string, ValueType>>.IsReadOnly
    {
      get { return ( false ); }
    }

    void System.Collections.Generic.ICollection<KeyValuePair<string, ValueType>>.Add( KeyValuePair<string, ValueType> item )
    {
      this.art_insert( item.Key, item.Value );
    }

    void System.Collections.Generic.ICollection<KeyValuePair<string, ValueType>>.Clear()
    {
      // Dropping the root releases the whole tree and resets the count.
      this.art_tree_init();
    }

    bool System.Collections.Generic.ICollection<KeyValuePair<string, ValueType>>.Contains( KeyValuePair<string, ValueType> item )
    {
      return ( ( ( IDictionary<string, ValueType> )( this ) ).ContainsKey( item.Key ) );
    }

    void System.Collections.Generic.ICollection<KeyValuePair<string, ValueType>>.CopyTo( KeyValuePair<string, ValueType>[] array, int arrayIndex )
    {
      art_iter(
        ( userData, key, value ) =>
        {
          // Entries are written in iteration order, starting at arrayIndex; the array must have
          // room for Count entries.
          array[ arrayIndex++ ] = new KeyValuePair<string, ValueType>( key, value );
          return ( 0 );
        },
        null );
    }

    IEnumerator<KeyValuePair<string, ValueType>> System.Collections.Generic.IEnumerable<KeyValuePair<string, ValueType>>.GetEnumerator()
    {
      return ( new EnumeratorKeyValuePair( this ) );
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return ( new EnumeratorKeyValuePair( this ) );
    }

    bool System.Collections.Generic.ICollection<KeyValuePair<string, ValueType>>.Remove( KeyValuePair<string, ValueType> item )
    {
      ulong oldSize = this.size;
      art_delete( item.Key );
      return ( this.size != oldSize );
    }

    private KeyCollection m_keyCollection;
    private ValueCollection m_valueCollection;
    private bool m_readOnly;
    private bool m_log;
    private IComparer<string> m_comparer;
    private CultureInfo m_culture;
    private Item root;
    private ulong size; // Number of items in the tree

    // KeyCollection implements a strictly readonly ICollection bound to a AdaptiveRadixTreeString instance.
    // KeyCollection implements IEnumerable by forwarding the calls to the reference into the bound instance.
    private class KeyCollection : ICollection<string>
    {
      private AdaptiveRadixTreeString<ValueType> m_tree;

      public KeyCollection( AdaptiveRadixTreeString<ValueType> tree )
      {
        m_tree = tree;
      }

      void ICollection<string>.Add( string item )
      {
        throw new NotSupportedException();
      }

      void ICollection<string>.Clear()
      {
        throw new NotSupportedException();
      }

      bool ICollection<string>.Contains( string item )
      {
        return ( ( ( IDictionary<string, ValueType> )( m_tree ) ).ContainsKey( item ) );
      }

      void ICollection<string>.CopyTo( string[] array, int arrayIndex )
      {
        m_tree.art_iter(
            ( userData, key, value ) =>
            {
              array[ arrayIndex++ ] = key;
              return ( 0 );
            },
            null );
      }

      int ICollection<string>.Count
      {
        get { return ( ( int )m_tree.size ); }
      }

      bool ICollection<string>.IsReadOnly
      {
        get { return ( true ); }
      }

      bool ICollection<string>.Remove( string item )
      {
        return ( ( ( IDictionary<string, ValueType> )m_tree ).Remove( item ) );
      }

      IEnumerator<string> System.Collections.Generic.IEnumerable<string>.GetEnumerator()
      {
        return ( new EnumeratorKey( m_tree ) );
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return ( new EnumeratorKey( m_tree ) );
      }
    }

    // ValueCollection implements a strictly readonly ICollection based on the AdaptiveRadixTreeString class
    // ValueCollection implements IEnumerable by forwardint the calls to the reference into the bound instance.
    private class ValueCollection : ICollection<ValueType>
    {
      private AdaptiveRadixTreeString<ValueType> m_tree;

      public ValueCollection( AdaptiveRadixTreeString<ValueType> tree )
      {
        m_tree = tree;
      }

      void ICollection<ValueType>.Add( ValueType item )
      {
        throw new NotSupportedException();
      }

      void ICollection<ValueType>.Clear()
      {
        throw new NotSupportedException();
      }

      bool ICollection<ValueType>.Contains( ValueType item )
      {
        // iterates all items
        bool found = false;
        m_tree.art_iter(
          ( userData, key, value ) =>
          {
            if( EqualityComparer<ValueType>.Default.Equals( value, item ) )
            {
              found = true;
              // A non-zero return stops iteration at the first equal value.
              return ( 1 );
            }
            return ( 0 );
          },
        null );
        return ( found );
      }

      void ICollection<ValueType>.CopyTo( ValueType[] array, int arrayIndex )
      {
        m_tree.art_iter(
            ( userData, key, value ) =>
            {
              array[ arrayIndex++ ] = value;
              return ( 0 );
            },
            null );
      }

      int ICollection<ValueType>.Count
      {
        get { return ( ( int )m_tree.size ); }
      }

      bool ICollection<ValueType>.IsReadOnly
      {
        get { return ( true ); }
      }

      bool ICollection<ValueType>.Remove( ValueType item )
      {
        throw new NotSupportedException();
      }

      IEnumerator<ValueType> System.Collections.Generic.IEnumerable<ValueType>.GetEnumerator()
      {
        return ( new EnumeratorValue( m_tree ) );
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return ( new EnumeratorValue( m_tree ) );
      }
    }

    private class Enumerator
    {
      public Enumerator( AdaptiveRadixTreeString<ValueType> tree )
      {
        m_tree = tree;
        // Reset builds the traversal stack right away, so the enumerator starts at the tree as it
        // is at construction.
        this.Reset();
      }

      public art_leaf CurrentLeaf
      {
        get
        {
          // Reading before MoveNext, or after it returns false, is invalid here.
          if( m_currentLeaf == null )
            throw new InvalidOperationException( "The enumerator is positioned before the first element of the collection or after the last element." );
          return ( m_currentLeaf );
        }
      }

      public void Dispose()
      {
      }

      public bool MoveNext()
      {
        m_currentLeaf = m_tree.TreeTraversalGetNextLeaf( m_traversalStack );
        if( m_traversalStack == null )
          m_traversalStack = new Stack<TreeTraversalPosition>();
        return ( m_currentLeaf != null );
      }

      public void Reset()
      {
        m_traversalStack = m_tree.TreeTraversalStart();
        m_currentLeaf = null;
      }

      private AdaptiveRadixTreeString<ValueType> m_tree;
      private Stack<TreeTraversalPosition> m_traversalStack;
      private art_leaf m_currentLeaf;
    }

    private class EnumeratorKey : Enumerator, IEnumerator<string>
    {
      public EnumeratorKey( AdaptiveRadixTreeString<ValueType> tree )
        : base( tree )
      { }

      string System.Collections.Generic.IEnumerator<string>.Current
      {
        get
        {
          art_leaf leaf = CurrentLeaf;
          return ( leaf.key );
        }
      }

      object System.Collections.IEnumerator.Current
      {
        get
        {
          art_leaf leaf = CurrentLeaf;
          return ( leaf.key );
        }
      }
    }

    private class EnumeratorValue : Enumerator, IEnumerator<ValueType>
    {
      public EnumeratorValue( AdaptiveRadixTreeString<ValueType> tree )
        : base( tree )
      { }

      ValueType IEnumerator<ValueType>.Current
      {
        get
        {
          art_leaf leaf = CurrentLeaf;
          return ( leaf.value );
        }
      }

      object System.Collections.IEnumerator.Current
      {
        get
        {
          art_leaf leaf = CurrentLeaf;
          return ( leaf.value );
        }
      }
    }

    private class EnumeratorKeyValuePair : Enumerator, IEnumerator<KeyValuePair<string, ValueType>>
    {
      public EnumeratorKeyValuePair( AdaptiveRadixTreeString<ValueType> tree )
        : base( tree )
      { }

      KeyValuePair<string, ValueType> System.Collections.Generic.IEnumerator<KeyValuePair<string, ValueType>>.Current
      {
        get
        {
          art_leaf leaf = CurrentLeaf;
          return ( new KeyValuePair<string, ValueType>( leaf.key, leaf.value ) );
        }
      }

      object System.Collections.IEnumerator.Current
      {
        get
        {
          art_leaf leaf = CurrentLeaf;
          return ( new KeyValuePair<string, ValueType>( leaf.key, leaf.value ) );
        }
      }
    }

    private struct TreeTraversalPosition
    {
      public art_node Node;
      public int Index;
    }
  }
}
