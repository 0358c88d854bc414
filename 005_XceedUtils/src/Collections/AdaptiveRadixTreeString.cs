using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Xceed.Utils.Collections
{
	public class AdaptiveRadixTreeString<ValueType>
	: IDictionary<string, ValueType>, ICollection<KeyValuePair<string, ValueType>>, IEnumerable<KeyValuePair<string, ValueType>>
	{
		public enum NodeType : byte
		{
			Node4 = 0x1,
			Node16 = 0x02,
			Node48 = 0x03,
			Node256 = 0x4
		}

		public const int NODE4 = 0x1;
		public const int NODE16 = 0x2;
		public const int NODE48 = 0x3;
		public const int NODE256 = 0x4;

		public const int MAX_PREFIX_LEN = 9;

		/* This macro hides the (implicit) cast necessary to test whether
		   a child pointer is a leaf.*/
		private bool IS_LEAF( Item x )
		{
			return (x is art_leaf);
		}

		private art_leaf SET_LEAF( Item x )
		{
			return (art_leaf)x;
		}

		static readonly int[] MultiplyDeBruijnBitPosition = {
			0, 1, 28, 2, 29, 14, 24, 3, 30, 22, 20, 15, 25, 17, 4, 8,
			31, 27, 13, 23, 21, 19, 16, 7, 26, 12, 18, 6, 11, 5, 10, 9
		};

		/// <summary>
		/// Returns the index of the lowest set bit, for example 0x8 gives 3 and 0x6 gives 1.
		/// Callers must pass a nonzero value, because zero has no set bit and the result for it
		/// means nothing.
		/// </summary>
		private static int __builtin_ctz( uint bitfield )
		{
			// bitfield & -bitfield: this isolates the LSB (and succesfully deals with integer overflow)
			// First multiply by precomputed magic number:  125613361
			// Then logical right-shift by 27.
			// This will hash/distribute the 1 bits in the 32 possible positions (thanks to the DeBruijn sequence).

			return MultiplyDeBruijnBitPosition[unchecked( ( UInt32 )( ( bitfield & -( Int64 )bitfield ) * 0x077CB531L ) ) >> 27];
		}

		/**
		 * Initializes an ART tree
		 * @return 0 on success.
		 */
		public int art_tree_init( )
		{
			root = null;
			size = 0;
			return 0;
		}

		AdaptiveRadixTreeString<ValueType>.art_leaf make_leaf( string key, ValueType value )
		{
			art_leaf l = new art_leaf();
			l.value = value;
			l.key = key;
			return l;
		}

		/// <summary>
		/// Compares raw key bytes from depth onward and returns how many of them match. Leaves keep
		/// their whole key, so no bytes are ever missing here. The shorter key's first end byte, 0xFF,
		/// is included in the comparison range.
		/// </summary>
		int longest_common_prefix( art_leaf l1, art_leaf l2, int depth )
		{
			// Unlike reference ART implementation (from where this code comes from) we always store the full key.
			int max_cmp = Math.Min( ComputeKeyByteLength( l1.key ), ComputeKeyByteLength( l2.key ) ) - depth;
			Int32 idx;
			for( idx = 0; idx < max_cmp; idx++ )
			{
				if( GetKeyByte( l1.key, depth + idx ) != GetKeyByte( l2.key, depth + idx ) )
					return idx;
			}
			return idx;
		}

		void copy_header( art_node dest, art_node src )
		{
			dest.num_children = src.num_children;
			dest.partial_len = src.partial_len;
			System.Array.Copy( src.partial, dest.partial, Math.Min( MAX_PREFIX_LEN, src.partial_len ) );
		}

		void add_child256( art_node256 n, ref Item parentItem, int parentChildIndex, byte c, Item child )
		{
			n.num_children++;
			n.children[c] = child;
		}

		void add_child48( art_node48 n, ref Item parentItem, int parentChildIndex, byte c, Item child )
		{
			int pos;

			if( n.num_children < 48 )
			{
				// While num_children is below 48 at least one slot is free, so this scan always
				// stops inside the array. Slots freed by removal are reused.
				for( pos = 0; ( n.children[pos] != null ); pos++ ) ;
				n.children[pos] = child;
				// The key slot stores position + 1, so 0 can mean "no child for this byte". This
				// is also why a Node48 can hold at most 48 children even though its key table has
				// 256 entries.
				n.keys[c] = ( byte )( pos + 1 );
				n.num_children++;
			}
			else
			{
				// On overflow the node is replaced by a larger one. The parent link is updated
				// before the new child is added, and the add is then retried on the new node,
				// which cannot be full.
				art_node256 new_node = ( art_node256 )alloc_node( NodeType.Node256 );
				for( Int32 i = 0; i < 256; i++ )
				{
					if( n.keys[i] != 0 )
					{
						new_node.children[i] = n.children[n.keys[i] - 1];
					}
				}
				copy_header( new_node, n );
				// After this call parentItem, or the parent's child slot, points at new_node, and
				// the old node is no longer reachable from the tree.
				replace( ref parentItem, parentChildIndex, new_node );
				add_child256( new_node, ref parentItem, parentChildIndex, c, child );
			}
		}

		void add_child16( art_node16 n, ref Item parentItem, int parentChildIndex, byte c, Item child )
		{
			int pos;
			if( n.num_children < 16 )
			{
				// Only slots below num_children hold live keys. With 3 children the mask is 0b111,
				// so stale bytes in slots 3 to 15 are ignored.
				uint mask = ( uint )( 1 << n.num_children ) - 1;

				// support non-x86 architectures
				Int16 j;
				uint bitfield = 0;
				for( j = 0; j < 16; ++j )
				{
					if( c < n.keys[j] )
						bitfield |= ( uint )( 1 << j );
				}
				bitfield &= mask;

				if( bitfield != 0 )
				{
					// The first stored key greater than c is where c must go. The entries from
					// there on move up one slot so the keys stay in ascending order.
					pos = __builtin_ctz( bitfield );
					System.Array.Copy( n.keys, pos, n.keys, pos + 1, n.num_children - pos );
					System.Array.Copy( n.children, pos, n.children, pos + 1, n.num_children - pos );
				}
				else
					pos = n.num_children;

				n.keys[pos] = c;
				n.children[pos] = child;
				n.num_children++;
			}
			else
			{
				art_node48 new_node = ( art_node48 )alloc_node( NodeType.Node48 );

				System.Array.Copy( n.children, new_node.children, n.num_children );
				for( Int32 i = 0; i < n.num_children; i++ )
				{
					new_node.keys[n.keys[i]] = ( byte )( i + 1 );
				}
				copy_header( new_node, n );
				replace( ref parentItem, parentChildIndex, new_node );
				add_child48( new_node, ref parentItem, parentChildIndex, c, child );
			}
		}

		void add_child4( art_node4 n, ref Item parentItem, int parentChildIndex, byte c, Item child )
		{
			int idx;
			if( n.num_children < 4 )
			{
				for( idx = 0; idx < n.num_children; idx++ )
				{
					if( c < n.keys[idx] )
						break;
				}
				System.Array.Copy( n.keys, idx, n.keys, idx + 1, n.num_children - idx );
				System.Array.Copy( n.children, idx, n.children, idx + 1, n.num_children - idx );

				n.keys[idx] = c;
				n.children[idx] = child;
				n.num_children++;
			}
			else
			{
				art_node16 new_node = ( art_node16 )alloc_node( NodeType.Node16 );
				System.Array.Copy( n.children, new_node.children, n.num_children );
				System.Array.Copy( n.keys, new_node.keys, n.num_children );

				copy_header( new_node, n );
				replace( ref parentItem, parentChildIndex, new_node );
				add_child16( new_node, ref parentItem, parentChildIndex, c, child );
			}
		}

		void add_child( art_node n, ref Item parentItem, int parentChildIndex, byte c, Item child )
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
					throw new Exception( );
			}
		}

		int prefix_mismatch( art_node n, string key, int depth )
		{
			// The stored partial holds at most MAX_PREFIX_LEN bytes. The comparison also stops at
			// the end of the key's bytes, counting the 0xFF end marker.
			int max_cmp = Math.Min( Math.Min( MAX_PREFIX_LEN, n.partial_len ), ComputeKeyByteLength( key ) - depth );
			int idx;
			for( idx = 0; idx < max_cmp; idx++ )
			{
				if( n.partial[idx] != GetKeyByte( key, depth + idx ) )
					return idx;
			}

			// If the prefix is short we can avoid finding a leaf.
			if( n.partial_len > MAX_PREFIX_LEN )
			{
				// Prefix is longer than what we've checked, find a leaf.
				art_leaf l = minimum( n );
				max_cmp = Math.Min( ComputeKeyByteLength( l.key ), ComputeKeyByteLength( key ) ) - depth;
				for( ; idx < max_cmp; idx++ )
				{
					byte k1 = GetKeyByte( l.key, idx + depth );
					byte k2 = GetKeyByte( key, depth + idx );

					if( k1 != k2 )
						return idx;
				}
			}

			return idx;
		}

		/// <summary>
		/// A negative childIndex means item is the link itself, such as the root, and gets
		/// overwritten. Otherwise item is an inner node, and its children slot at childIndex is
		/// replaced.
		/// </summary>
		void replace( ref Item item, int childIndex, Item newItem )
		{
			if( childIndex < 0 )
			{
				item = newItem;
			}
			else
			{
				art_node node = ( art_node )item;
				node.children[childIndex] = newItem;
			}
		}

		art_node alloc_node( NodeType type )
		{
			art_node result;
			switch( type )
			{
				case NodeType.Node4:
					result = new art_node4( );
					break;
				case NodeType.Node16:
					result = new art_node16( );
					break;
				case NodeType.Node48:
					result = new art_node48( );
					break;
				case NodeType.Node256:
					result = new art_node256( );
					break;
				default:
					throw new Exception( );
			}

			result.type = type;
			return result;
		}

		/**
		 * Called when the tree is destroyed, and should release any resources.
		 * The ART does not hold references to the keys/values, so there is no need
		 * to clean each value, however the tree can be destroyed many times, without
		 * being initialized using art_tree_init. This function should return immediately
		 * if the tree is not initialized.
		 */
		public void art_tree_destroy( )
		{
			destroy_node( root );
		}

		void destroy_node( Item n )
		{
			// Break if null
			if( n == null )
				return;

			// Special case leafs
			if( IS_LEAF( n ) )
				return;

			int i;

			art_node x = ( art_node )n;
			switch( x.type )
			{
				case NodeType.Node4:
					art_node4 n4 = ( art_node4 )n;

					for( i = 0; i < x.num_children; i++ )
					{
						destroy_node( n4.children[i] );
					}
					break;

				case NodeType.Node16:
					art_node16 n16 = ( art_node16 )n;

					for( i = 0; i < x.num_children; i++ )
					{
						destroy_node( n16.children[i] );
					}
					break;

				case NodeType.Node48:
					art_node48 n48 = ( art_node48 )n;

					for( i = 0; i < x.num_children; i++ )
					{
						destroy_node( n48.children[i] );
					}
					break;

				case NodeType.Node256:
					art_node256 n256 = ( art_node256 )n;

					for( i = 0; i < 256; i++ )
					{
						if( n256.children[i] != null )
							destroy_node( n256.children[i] );
					}
					break;

				default:
					throw new Exception( );
			}
		}

		Item find_child( art_node n, byte c )
		{
			Int32 childIndex;
			return find_child( n, c, out childIndex );
		}

		Item find_child( art_node n, byte c, out Int32 childIndex )
		{
			childIndex = find_child_index( n, c );
			if( childIndex >= 0 )
				return n.children[childIndex];
			else
				return null;
		}

		int find_child_index( art_node n, byte c )
		{
			art_node4 n4;
			art_node16 n16;
			art_node48 n48;
			art_node256 n256;
			int i;
			uint bitfield;

			switch( n.type )
			{
				case NodeType.Node4:
					n4 = ( art_node4 )n;
					for( i = 0; i < n.num_children; i++ )
					{
						if( ( n4.keys[i] == c ) )
							return i;
					}
					break;

				case NodeType.Node16:
					n16 = ( art_node16 )n;

					// support non-86 architectures
					// Compare the key to all 16 stored keys
					bitfield = 0;
					for( i = 0; i < 16; ++i )
					{
						if( n16.keys[i] == c )
							bitfield |= ( uint )1 << i;
					}

					// Use a mask to ignore children that don't exist
					uint mask = ( uint )( 1 << n.num_children ) - 1;
					bitfield &= mask;

					// If we have a match (any bit set) then we can
					// return the pointer match using ctz to get
					// the index.
					if( bitfield != 0 )
					{
						i = __builtin_ctz( bitfield );
						return i;
					}
					break;

				case NodeType.Node48:
					n48 = ( art_node48 )n;
					i = n48.keys[c];
					if( i != 0 )
						return i - 1;
					break;

				case NodeType.Node256:
					n256 = ( art_node256 )n;
					if( n256.children[c] != null )
						return c;
					break;

				default:
					throw new Exception( );
			}
			return -1;
		}

		art_leaf minimum( Item n )
		{
			// Handle base cases
			if( n == null )
				return null;

			if( IS_LEAF( n ) )
				return LEAF_RAW( n );

			int idx;
			art_node x = ( art_node )n;

			switch( x.type )
			{
				case NodeType.Node4:
					return minimum( ( ( art_node4 )n ).children[0] );
				case NodeType.Node16:
					return minimum( ( ( art_node16 )n ).children[0] );
				case NodeType.Node48:
					idx = 0;
					while( ( ( art_node48 )n ).keys[idx] == 0 ) idx++;
					idx = ( ( art_node48 )n ).keys[idx] - 1;
					return minimum( ( ( art_node48 )n ).children[idx] );
				case NodeType.Node256:
					idx = 0;
					while( ( ( art_node256 )n ).children[idx] == null ) idx++;
					return minimum( ( ( art_node256 )n ).children[idx] );
				default:
					throw new Exception( );
			}
		}

		art_leaf maximum( Item n )
		{
			// Handle base cases
			if( n == null )
				return null;

			if( IS_LEAF( n ) )
				return LEAF_RAW( n );

			int idx;
			art_node x = ( art_node )n;

			switch( x.type )
			{
				case NodeType.Node4:
					return maximum( ( ( art_node4 )n ).children[x.num_children - 1] );
				case NodeType.Node16:
					return maximum( ( ( art_node16 )n ).children[x.num_children - 1] );
				case NodeType.Node48:
					idx = 255;
					while( ( ( art_node48 )n ).keys[idx] == 0 ) idx--;
					idx = ( ( art_node48 )n ).keys[idx] - 1;
					return maximum( ( ( art_node48 )n ).children[idx] );
				case NodeType.Node256:
					idx = 255;
					while( ( ( art_node256 )n ).children[idx] == null ) idx--;
					return maximum( ( ( art_node256 )n ).children[idx] );
				default:
					throw new Exception( );
			}
		}

		/**
		 * Returns the minimum valued leaf
		 */
		public art_leaf art_minimum( )
		{
			return minimum( root );
		}

		/**
		 * Returns the maximum valued leaf
		 */
		public art_leaf art_maximum( )
		{
			return maximum( root );
		}

		private static int ComputeKeyByteLength( string key )
		{
			// Two bytes per character, plus the first end byte. The checked arithmetic throws
			// OverflowException rather than wrapping when a string is over int.MaxValue / 2
			// characters long.
			return checked( key.Length * 2 + 1 );
		}

		// We need to uppercase the key because we want case-insensitive keys
		private byte GetKeyByte( string key, Int32 index )
		{
			byte result;

			Int32 stringIndex = index / 2;
			checked
			{
				if( stringIndex < key.Length )
				{
					char c = key[stringIndex];
					c = Char.ToUpper( c, m_culture );

					if( ( index % 2 ) == 0 )
						result = ( byte )( c >> 8 );
					else
						result = unchecked( ( byte )c );
				}
				// Past the end come 0xFF and 0x5A, as for the lower-case full-width 'z' (U+FF5A), which
				// the up-casing never leaves in a key.
				else if( stringIndex == key.Length )
					result = ( ( index % 2 ) == 0 ) ? ( byte )0xFF : ( byte )0x5A;
				else
					throw new ArgumentOutOfRangeException( "stringIndex", stringIndex, "Key byte index" );
			}

			return result;
		}

		private static object DisplayKeyByte( byte c )
		{
			if( (c >= 0x20) && (c < 0x7f) )
				return ( char )c;
			return c;
		}

		/// <summary>
		/// Copies from the last byte down to the first. A count of zero or less copies nothing. The
		/// checked block makes index arithmetic that overflows throw instead of wrapping.
		/// </summary>
		private void CopyKeyBytes( string source, int sourceIndex, byte[] destination, int destinationIndex, int count )
		{
			checked
			{
				if( count <= 0 )
					return;
				sourceIndex += ( count - 1 );
				destinationIndex += ( count - 1 );
				if( destinationIndex == destination.Length )
					destination.ToString();
				do
				{
					destination[destinationIndex--] = GetKeyByte( source, sourceIndex-- );
				} while( --count > 0 );
			}
		}

		/**
		 * INTERNAL FUNCTION
	 	 * Inserts a new value into the ART tree
		 * @arg n Pointer to the item, updated in cases where nodes are changed.
		 * @arg parentItem Pointer to the parent item (or null if top level) used to update the parent if the item changes size.
		 * @arg key Null terminated key
	 	 * @arg depth The current depth of the tree
		 * @arg value Opaque value.
		 * @return null if the item was newly inserted, otherwise the old value pointer is returned.
		 */
		ValueType recursive_insert( Item item, ref Item parentItem, int parentChildIndex, string key, ValueType value, int depth, ref Int32 old )
		{
			// If we are at a NULL node, inject a leaf
			if( item == null )
			{
				art_leaf l = SET_LEAF( make_leaf( key, value ) );
				replace( ref parentItem, parentChildIndex, l );
				return default( ValueType );
			}

			// If we are at a leaf, we need to replace it with a node
			byte k;

			// Reaching a leaf means either the same key is being updated, or a new Node4 must
			// split the path where the two keys' bytes first differ.
			if( IS_LEAF( item ) )
			{
				art_leaf l = LEAF_RAW( item );

				// Check if we are updating an existing value
				if( leaf_matches( l, key, depth ) == 0 )
				{
					old = 1;
					ValueType ret = l.value;
					l.value = value;
					return ret;
				}

				// New value, we must split the leaf into a node4
				art_node4 n4 = ( art_node4 )alloc_node( NodeType.Node4 );

				// Create a new leaf
				art_leaf l2 = make_leaf( key, value );

				// Determine longest prefix
				int longest_prefix = longest_common_prefix( l, l2, depth );
				// partial_len records the full shared length, but only the first MAX_PREFIX_LEN
				// bytes are stored. For example, a 12-byte common prefix stores 9 bytes and keeps
				// partial_len = 12.
				n4.partial_len = longest_prefix;
				CopyKeyBytes( key, depth, n4.partial, 0, Math.Min( MAX_PREFIX_LEN, longest_prefix ) );
				replace( ref parentItem, parentChildIndex, n4 );

				// Add the leafs to the new node4
				k = GetKeyByte( l.key, depth + longest_prefix );
				add_child4( n4, ref parentItem, parentChildIndex, k, l );

				k = GetKeyByte( l2.key, depth + longest_prefix );
				add_child4( n4, ref parentItem, parentChildIndex, k, l2 );
				return default( ValueType );
			}

			art_node n = ( art_node )item;

			// Check if given node has a prefix
			if( n.partial_len > 0 )
			{
				// Determine if the prefixes differ, since we need to split
				int prefix_diff = prefix_mismatch( n, key, depth );
				// The unsigned cast makes this a plain "prefix fully matched" test. On a full
				// match the search skips the whole compressed path, including any bytes not stored
				// in partial.
				if( (uint)prefix_diff >= n.partial_len )
				{
					depth += n.partial_len;
				}
				else
				{
					// Create a new node
					art_node4 n4 = ( art_node4 )alloc_node( NodeType.Node4 );
					// The new Node4 takes the part of the prefix both keys share. The old node
					// keeps what follows the first mismatching byte, and that byte becomes its key
					// in the new Node4.
					n4.partial_len = prefix_diff;
					System.Array.Copy( n.partial, n4.partial, Math.Min( MAX_PREFIX_LEN, prefix_diff ) );
					replace( ref parentItem, parentChildIndex, n4 );

					// Adjust the prefix of the old node
					if( n.partial_len <= MAX_PREFIX_LEN )
					{
						add_child4( n4, ref parentItem, parentChildIndex, n.partial[prefix_diff], n );
						n.partial_len -= ( prefix_diff + 1 );
						System.Array.Copy( n.partial, prefix_diff + 1, n.partial, 0, Math.Min( MAX_PREFIX_LEN, n.partial_len ) );
					}
					else
					{
						// When the old prefix was longer than the stored bytes, the distinguishing
						// byte and the new stored prefix have to come from a leaf's full key.
						// partial_len is reduced first so the copy length uses the new value.
						n.partial_len -= ( prefix_diff + 1 );
						art_leaf l = minimum( n );
						k = GetKeyByte( l.key, depth + prefix_diff );
						add_child4( n4, ref parentItem, parentChildIndex, k, n );
						CopyKeyBytes( l.key, depth + prefix_diff + 1, n.partial, 0, Math.Min( MAX_PREFIX_LEN, n.partial_len ) );
					}

					// Insert the new leaf
					art_leaf l2 = make_leaf( key, value );
					k = GetKeyByte( key, depth + prefix_diff );
					add_child4( n4, ref parentItem, parentChildIndex, k, l2 );
					return default( ValueType );
				}
			}

			// Find a child to recurse to
			k = GetKeyByte( key, depth );
			Int32 childIdx;
			Item child = find_child( n, k, out childIdx );
			if( child != null )
				return recursive_insert( child, ref item, childIdx, key, value, depth + 1, ref old );

			// No child, node goes within us
			art_leaf l3 = make_leaf( key, value );
			k = GetKeyByte( key, depth );
			// add_child may replace n with a larger node through the parent link, which is why the
			// parent and not n is passed as the reference.
			add_child( n, ref parentItem, parentChildIndex, k, l3 );
			return default( ValueType );
		}

		/**
		 * Inserts a new value into the ART tree
		 * @arg key Null terminated key
		 * @arg value Opaque value.
		 * @return null if the item was newly inserted, otherwise
		 * the old value pointer is returned.
		 */
		public ValueType art_insert( string key, ValueType value )
		{
			Int32 old = 0;
			// The root is passed as the link with index -1, so inserting into an empty tree or
			// growing the root node replaces root directly.
			ValueType result = recursive_insert( root, ref root, -1, key, value, 0, ref old );
			if( old == 0 )
				size++;
			return result;
		}

		void remove_child256( art_node256 n, ref Item _ref, byte c )
		{
			n.children[c] = null;
			n.num_children--;

			// Resize to a node48 on underflow, not immediately to prevent
			// trashing if we sit on the 48/49 boundary
			if( n.num_children == 37 )
			{
				art_node48 new_node = ( art_node48 )alloc_node( NodeType.Node48 );
				_ref = new_node;
				copy_header( new_node, n );

				Int32 pos = 0;
				for( Int32 i = 0; i < 256; i++ )
				{
					if( n.children[i] != null )
					{
						new_node.children[pos] = n.children[i];
						new_node.keys[i] = ( byte )( pos + 1 );
						pos++;
					}
				}
			}
		}

		void remove_child48( art_node48 n, ref Item _ref, byte c )
		{
			Int32 pos = n.keys[c];
			n.keys[c] = 0;
			n.children[pos - 1] = null;
			n.num_children--;

			// Resize to a node16 on underflow, not immediately to prevent
			// trashing if we sit on the 48/49 boundary
			if( n.num_children == 12 )
			{
				art_node16 new_node = ( art_node16 )alloc_node( NodeType.Node16 );
				_ref = new_node;
				copy_header( new_node, n );

				Int32 child = 0;
				for( Int32 i = 0; i < 256; i++ )
				{
					pos = n.keys[i];
					if( pos != 0 )
					{
						new_node.keys[child] = ( byte )i;
						new_node.children[child] = n.children[pos - 1];
						child++;
					}
				}
			}
		}

		void remove_child16( art_node16 n, ref Item _ref, ref Item leaf )
		{
			// The child is found by reference, not by key byte. Later slots move down by one to
			// keep the array packed and sorted.
			int pos = System.Array.IndexOf( n.children, leaf );
			System.Array.Copy( n.keys, pos + 1, n.keys, pos, n.num_children - 1 - pos );
			System.Array.Copy( n.children, pos + 1, n.children, pos, n.num_children - 1 - pos );
			n.num_children--;

			// Resize to a node4 on underflow, not immediately to prevent
			// trashing if we sit on the 4/5 boundary
			if( n.num_children == 3 )
			{
				art_node4 new_node = ( art_node4 )alloc_node( NodeType.Node4 );
				_ref = new_node;
				copy_header( new_node, n );
				// After the shift exactly 3 live entries remain, and the fourth copied slot is a
				// leftover. Node4 only ever reads the first num_children entries.
				System.Array.Copy( n.keys, new_node.keys, 4 );
				System.Array.Copy( n.children, new_node.children, 4 );
			}
		}

		void remove_child4( art_node4 n, ref Item _ref, ref Item leaf )
		{
			int pos = System.Array.IndexOf( n.children, leaf );
			System.Array.Copy( n.keys, pos + 1, n.keys, pos, n.num_children - 1 - pos );
			System.Array.Copy( n.children, pos + 1, n.children, pos, n.num_children - 1 - pos );
			n.num_children--;

			// Remove nodes with only a single child
			if( n.num_children == 1 )
			{
				Item child = n.children[0];
				if( !IS_LEAF( child ) )
				{
					// Concatenate the prefixes
					art_node cur_node = ( art_node )child;
					int prefix = n.partial_len;
					if( prefix < MAX_PREFIX_LEN )
					{
						n.partial[prefix] = n.keys[0];
						prefix++;
					}
					if( prefix < MAX_PREFIX_LEN )
					{
						int sub_prefix = Math.Min( cur_node.partial_len, MAX_PREFIX_LEN - prefix );
						System.Array.Copy( cur_node.partial, 0, n.partial, prefix, sub_prefix );
						prefix += sub_prefix;
					}

					// Store the prefix in the child
					System.Array.Copy( n.partial, cur_node.partial, Math.Min( prefix, MAX_PREFIX_LEN ) );
					cur_node.partial_len += ( n.partial_len + 1 );
				}
				// _ref now points at the remaining child, which takes this node's place in its
				// parent.
				_ref = child;
			}
		}

		void remove_child( art_node n, ref Item _ref, byte c, ref Item leaf )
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
					throw new Exception( );
			}
		}

		art_leaf recursive_delete( Item item, ref Item _ref, string key, int depth )
		{
			// Search terminated
			if( item == null )
				return null;

			// Handle hitting a leaf node
			art_leaf l;
			if( IS_LEAF( item ) )
			{
				l = LEAF_RAW( item );
				if( leaf_matches( l, key, depth ) == 0 )
				{
					// Clears the caller's link. This is how a single-leaf root empties the tree.
					_ref = null; // set node to null
					return l;
				}
				return null;
			}

			// Bail if the prefix does not match
			art_node n = ( art_node )item;
			int nbRemaining;
			if( n.partial_len > 0 )
			{
				nbRemaining = check_prefix( n, key, depth );
				// Only the stored bytes can be checked here. A partial_len longer than
				// MAX_PREFIX_LEN is trusted past that point, and the final leaf_matches call
				// settles the match.
				if( nbRemaining != Math.Min( MAX_PREFIX_LEN, n.partial_len ) )
					return null;
				depth = depth + n.partial_len;
			}

			if( depth > ComputeKeyByteLength( key ) )
				return null;

			// Find child node
			byte c = GetKeyByte( key, depth );
			Int32 childIdx;
			Item child = find_child( n, c, out childIdx );
			if( child == null )
				return null;

			// If the child is leaf, delete from this node
			if( IS_LEAF( child ) )
			{
				art_leaf l2 = LEAF_RAW( child );
				if( leaf_matches( l2, key, depth ) == 0 )
				{
					// remove_child may replace n through _ref when it shrinks or collapses. The
					// caller then stores _ref back into its own slot.
					remove_child( n, ref _ref, GetKeyByte( key, depth ), ref child );
					return l2;
				}
				return null;
			}

			// Recurse
			art_leaf result = recursive_delete( child, ref child, key, depth + 1 );
			n.children[childIdx] = child;
			return result;
		}

		/**
		 * Deletes a value from the ART tree
		 * @arg key Null terminated key
		 * @return The removed value, if any, otherwise null
		 */
		public ValueType art_delete( string key )
		{
			art_leaf leaf = recursive_delete( root, ref root, key, 0 );
			if( leaf != null )
			{
				size--;
				return leaf.value;
			}
			return default( ValueType );
		}

		Int32 recursive_iter( Item item, art_callback cb, object userData )
		{
			// Handle base cases
			if( item == null )
				return 0;

			if( IS_LEAF( item ) )
			{
				art_leaf leaf = LEAF_RAW( item );
				// A nonzero result from the callback stops the walk and is returned up through
				// every level.
				return cb( userData, leaf.key, leaf.value );
			}

			int idx, res;
			art_node node = ( art_node )item;
			switch( node.type )
			{
				case NodeType.Node4:
					for( int i = 0; i < node.num_children; i++ )
					{
						res = recursive_iter( ( ( art_node4 )node ).children[i], cb, userData );
						if( res != 0 )
							return res;
					}
					break;

				case NodeType.Node16:
					for( int i = 0; i < node.num_children; i++ )
					{
						res = recursive_iter( ( ( art_node16 )node ).children[i], cb, userData );
						if( res != 0 )
							return res;
					}
					break;

				case NodeType.Node48:
					// Node48 is walked by key byte, so entries come out in ascending byte order
					// even though the slots are not sorted.
					for( int i = 0; i < 256; i++ )
					{
						idx = ( ( art_node48 )node ).keys[i];
						if( idx == 0 )
							continue;

						res = recursive_iter( ( ( art_node48 )node ).children[idx - 1], cb, userData );
						if( res != 0 )
							return res;
					}
					break;

				case NodeType.Node256:
					for( int i = 0; i < 256; i++ )
					{
						if( ( ( art_node256 )node ).children[i] == null )
							continue;
						res = recursive_iter( ( ( art_node256 )node ).children[i], cb, userData );
						if( res != 0 )
							return res;
					}
					break;

				default:
					throw new Exception( );
			}
			return 0;
		}

		/**
		 * Iterates through the entries pairs in the map,
		 * invoking a callback for each. The call back gets a
		 * key, value for each and returns an integer stop value.
		 * If the callback returns non-zero, then the iteration stops.
		 * @arg cb The callback function to invoke
		 * @arg data Opaque handle passed to the callback
		 * @return 0 on success, or the return of the callback.
		 */
		public Int32 art_iter( art_callback cb, object userData )
		{
			return recursive_iter( root, cb, userData );
		}

		public class Item
		{
		}

		public class art_node : Item
		{
			public NodeType type;
			public byte num_children;
			public int partial_len;
			/// <summary>
			/// Only the first MAX_PREFIX_LEN bytes of the compressed path are kept. partial_len
			/// holds the true length and may be larger.
			/// </summary>
			public byte[] partial = new byte[MAX_PREFIX_LEN];
			public Item[] children;

			public override string ToString( )
			{
				int displayPartialLen = Math.Min( MAX_PREFIX_LEN, partial_len );
				StringBuilder sb = new StringBuilder( );
				sb.Append( type );
				sb.Append( ':' );
				sb.Append( num_children );
				sb.Append( "(" );
				if( displayPartialLen > 0 )
				{
					for( Int32 i = 0; i < displayPartialLen; i++ )
					{
						if( i > 0 )
							sb.Append( ' ' );
						sb.Append( DisplayKeyByte( partial[i] ) );
					}
				}
				sb.Append( ')' );
				return sb.ToString( );
			}
		}

		public class art_node4 : art_node
		{
			public byte[] keys;

			public art_node4( )
			{
				keys = new byte[4];
				children = new Item[4];
			}
		}

		public class art_node16 : art_node
		{
			public byte[] keys;

			public art_node16( )
			{
				keys = new byte[16];
				children = new Item[16];
			}
		}

		public class art_node48 : art_node
		{
			public byte[] keys;  // 256

			public art_node48( )
			{
				keys = new byte[256];
				children = new Item[48];
			}
		}

		public class art_node256 : art_node
		{
			public art_node256( )
			{
				children = new Item[256];
			}
		}

		art_leaf LEAF_RAW( Item x )
		{
			return ( art_leaf )( x );
		}

		public class art_leaf : Item
		{
			public ValueType value;
			public string key;

			public override string ToString( )
			{
				return string.Format( "leaf:'{0}'", key );
			}
		} // art_leaf

		private Item root;

		/**
		 * Returns the size of the ART tree.
		 */
		private UInt64 size;

		private KeyCollection m_keyCollection;
		private ValueCollection m_valueCollection;

		private bool m_readOnly;
		private bool m_log;
		private IComparer<string> m_comparer;
		private CultureInfo m_culture = CultureInfo.InvariantCulture;

		public AdaptiveRadixTreeString( IComparer<string> comparer )
		{
			m_keyCollection = new KeyCollection( this );
			m_valueCollection = new ValueCollection( this );
			m_comparer = comparer;
			art_tree_init( );
		}

		public bool Trace
		{
			get
			{
				return m_log;
			}
			set
			{
				m_log = value;
			}
		}

		/**
		 * Checks if a leaf matches
		 * @return 0 on success.
		 */
		int leaf_matches( art_leaf n, string key, int depth )
		{
			// Fail if the key lengths are different
			if( n.key.Length != key.Length )
				return 1;

			// Compare the keys starting at the depth
			return m_comparer.Compare( n.key, key );
		}

		/**
		 * Searches for a value in the ART tree
		 * @arg key The key
		 * @return NULL if the item was not found, otherwise
		 * the value pointer is returned.
		 */
		public ValueType art_search( string key )
		{
			art_leaf l = search_leaf( key );
			return ( l != null ) ? l.value : default( ValueType );
		}

		// Returns the leaf holding the key, or null if not found
		private art_leaf search_leaf( string key )
		{
			Item n = root;
			Int32 prefix_len, depth = 0;

			while( n != null )
			{
				// Might be a leaf
				if( IS_LEAF( n ) )
				{
					// Check if the expanded path matches
					art_leaf l = LEAF_RAW( n );
					if( leaf_matches( l, key, depth ) == 0 )
					{
						return l;
					}
					return null;
				}

				// Bail if the prefix does not match
				art_node curNode = ( art_node )n;
				if( curNode.partial_len != 0 )
				{
					prefix_len = check_prefix( curNode, key, depth );
					if( prefix_len != Math.Min( MAX_PREFIX_LEN, curNode.partial_len ) )
						return null;
					depth += curNode.partial_len;
				}

				if( depth > ComputeKeyByteLength( key ) )
					return null;

				// Recursively search
				byte nodeKey = GetKeyByte( key, depth );
				Item child = find_child( curNode, nodeKey );
				n = ( child != null ) ? child : null;

				depth++;
			}
			return null;
		}

		/**
		 * Returns the number of prefix characters shared between
		 * the key and node.
		 */
		int check_prefix( art_node n, string key, int depth )
		{
			int max_cmp = Math.Min( Math.Min( n.partial_len, MAX_PREFIX_LEN ), ComputeKeyByteLength( key ) - depth );
			int idx;
			for( idx = 0; idx < max_cmp; idx++ )
			{
				if( n.partial[idx] != GetKeyByte( key, depth + idx ) )
					return idx;
			}
			return idx;
		}

		[Conditional( "DEBUG" )]
		private void Log( string format, params object[] args )
		{
			if( m_log )
			{
			}
		}

		#region Iteration Support

		struct TreeTraversalPosition
		{
			public art_node Node;
			public int Index;
		}

		Stack<TreeTraversalPosition> TreeTraversalStart()
		{
			// A null stack tells TreeTraversalGetNextLeaf that the tree is empty or is a single
			// leaf.
			if( root == null || IS_LEAF( root ) )
				return null;
			var stack = new Stack<TreeTraversalPosition>();
			var pos = new TreeTraversalPosition();
			pos.Node = ( art_node )root;
			pos.Index = -1;
			stack.Push( pos );
			return stack;
		}

		art_leaf TreeTraversalGetNextLeaf( Stack<TreeTraversalPosition> stack )
		{
			// With no stack, root is returned on every call. The caller decides when iteration
			// ends.
			if( stack == null )
			{
				// If stack is null we have a single leaf or no elements in the tree.
				// null is returned in the latter case
				return root as art_leaf;
			}
			while( stack.Count > 0 )
			{
				Item item = null;
				var pos = stack.Pop();
				pos.Index++;
				// Node48 and Node256 may have gaps, so every slot is scanned and empty ones are
				// skipped. For Node48 this follows slot order, not key byte order.
				int count = ( pos.Node.type == NodeType.Node48 || pos.Node.type == NodeType.Node256 ) ? pos.Node.children.Length : pos.Node.num_children;
				while( pos.Index < count && ( item = pos.Node.children[pos.Index] ) == null )
				{
					pos.Index++;
				}
				if( item != null )
				{
					// The parent's position is pushed back before descending, so the next call
					// continues from the next sibling.
					stack.Push( pos );
					if( ( pos.Node = item as art_node ) != null )
					{
						pos.Index = -1;
						stack.Push( pos );
					}
					else
					{
						return LEAF_RAW( item );
					}
				}
			}
			return null;
		}

		#endregion Iteration Support

		#region Partial Match Support

		/**
		 * Finds the leaf that matches the given prefix
		 * @return 0 on success.
		 */
		int leaf_prefix_matches( art_leaf n, string prefix, int prefix_len )
		{
			// Fail if the key length is too short
			int n_key_len = n.key.Length;
			if( n_key_len < prefix_len )
				return 1;

			// Compare the keys
			string key;
			if( n_key_len == prefix_len )
				key = n.key;
			else
				key = n.key.Substring( 0, prefix_len );
			return m_comparer.Compare( key, prefix );
		}

		/**
		 * Iterates through all the leaf nodes that match a given prefix
		 */
		public Int32 art_iter_prefix( string key, Int32 key_len, art_callback cb, object userData )
		{
			Item n = root;
			int prefix_len, depth = 0;

			while( n != null )
			{
				// Might be a leaf
				if( IS_LEAF( n ) )
				{
					// Check if the expanded path matches
					art_leaf l = LEAF_RAW( n );
					if( leaf_prefix_matches( l, key, key_len ) == 0 )
					{
						return cb( userData, l.key, l.value );
					}
					return 0;
				}

				// Bail if the prefix does not match
				art_node curNode = ( art_node )n;
				// depth counts key bytes and key_len counts characters, so key_len is doubled to
				// compare in the same unit. Once the whole
				// prefix is used up, every leaf below matches if the minimum one does.
				if( depth == key_len * 2 )
				{
					art_leaf leaf = minimum( curNode );
					if( leaf_prefix_matches( leaf, key, key_len ) == 0 )
						return recursive_iter( curNode, cb, userData );
					return 0;
				}

				if( curNode.partial_len != 0 )
				{
					prefix_len = prefix_mismatch( curNode, key, depth );

					// The mismatch count can run past the stored prefix when it is read from a
					// leaf, so it is capped at this node's prefix length.
					if( prefix_len > curNode.partial_len )
						prefix_len = curNode.partial_len;
					// If there is no match before the end of the requested prefix, search is terminated
					if( ( prefix_len < curNode.partial_len ) && ( depth + prefix_len < key_len * 2 ) )
						return 0;

					// If we've matched the prefix, iterate on this node
					else if( depth + prefix_len >= key_len * 2 )
						return recursive_iter( curNode, cb, userData );
					depth += curNode.partial_len;
				}

				// Recursively search
				byte nodeKey = GetKeyByte( key, depth );
				Item child = find_child( curNode, nodeKey );
				n = child;

				depth++;
			}
			return 0;
		}

		#endregion Partial Match Support

		#region IDictionary implementation

		ICollection<string> IDictionary<string, ValueType>.Keys
		{
			get
			{
				return m_keyCollection;
			}
		}

		ICollection<ValueType> IDictionary<string, ValueType>.Values
		{
			get
			{
				return m_valueCollection;
			}
		}

		ValueType IDictionary<string, ValueType>.this[ string key ]
		{
			get
			{
				if( key == null )
					throw new ArgumentNullException( "key" );
				var leaf = search_leaf( key );
				// A key that is not present throws; a stored default value is returned like any other.
				if( leaf == null )
					throw new KeyNotFoundException( key );
				return leaf.value;
			}
			set
			{
				if( m_readOnly )
					throw new NotSupportedException( );
				if( key == null )
					throw new ArgumentNullException( "key" );
				// Assignment adds or replaces silently, and only the read-only flag stops it.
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
			return search_leaf( key ) != null;
		}

		bool IDictionary<string, ValueType>.Remove( string key )
		{
			var oldSize = size;
			art_delete( key );
			return size != oldSize;
		}

		bool IDictionary<string, ValueType>.TryGetValue( string key, out ValueType value )
		{
			var leaf = search_leaf( key );
			value = ( leaf != null ) ? leaf.value : default( ValueType );
			return leaf != null;
		}

		#endregion IDictionary implementation

		#region ICollection implementation

		int ICollection<KeyValuePair<string, ValueType>>.Count
		{
			get
			{
				checked
				{
					// size is 64-bit. The checked cast throws OverflowException above int.MaxValue
					// instead of returning a negative count.
					return ( int )size;
				}
			}
		}

		bool ICollection<KeyValuePair<string, ValueType>>.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		void ICollection<KeyValuePair<string, ValueType>>.Add( KeyValuePair<string, ValueType> item )
		{
			art_insert( item.Key, item.Value );
		}

		void ICollection<KeyValuePair<string, ValueType>>.Clear( )
		{
			// Only drops the root and resets size. Enumerators created earlier still hold their
			// own stacks.
			art_tree_init( );
		}

		bool ICollection<KeyValuePair<string, ValueType>>.Contains( KeyValuePair<string, ValueType> item )
		{
			return ( ( IDictionary<string, ValueType> )this ).ContainsKey( item.Key );
		}

		void ICollection<KeyValuePair<string, ValueType>>.CopyTo( KeyValuePair<string, ValueType>[] array, int arrayIndex )
		{
			art_iter( delegate( object userData, string key, ValueType value )
			{
				// Entries are written in tree order starting at arrayIndex. Bounds are checked
				// only by the array itself.
				array[arrayIndex++] = new KeyValuePair<string, ValueType>( key, value );
				return 0; // continue iteration
			}, null );
		}

		#endregion ICollection implementation

		#region IEnumerable implementation

		IEnumerator<KeyValuePair<string, ValueType>> IEnumerable<KeyValuePair<string, ValueType>>.GetEnumerator( )
		{
			return new EnumeratorKeyValuePair( this );
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator( )
		{
			return new EnumeratorKeyValuePair( this );
		}

		#endregion IEnumerable implementation

		#region ICollection Remove

		bool ICollection<KeyValuePair<string, ValueType>>.Remove( KeyValuePair<string, ValueType> item )
		{
			var oldSize = size;
			art_delete( item.Key );
			return size != oldSize;
		}

		#endregion ICollection Remove


		#region Additional classes: KeyCollection, ValueCollection, Enumerator, EnumeratorKey, EnumeratorValue, EnumeratorKeyValuePair

		class KeyCollection : ICollection<string>
		{
			private AdaptiveRadixTreeString<ValueType> m_tree;

			public KeyCollection( AdaptiveRadixTreeString<ValueType> tree )
			{
				m_tree = tree;
			}

			void ICollection<string>.Add( string item )
			{
				throw new NotSupportedException( );
			}

			void ICollection<string>.Clear( )
			{
				throw new NotSupportedException( );
			}

			bool ICollection<string>.Contains( string item )
			{
				return ( ( IDictionary<string, ValueType> )m_tree ).ContainsKey( item );
			}

			void ICollection<string>.CopyTo( string[] array, int arrayIndex )
			{
				m_tree.art_iter( delegate( object userData, string key, ValueType value )
				{
					array[arrayIndex++] = key;
					return 0; // continue iteration
				}, null );
			}

			int ICollection<string>.Count
			{
				get
				{
					checked
					{
						return ( int )m_tree.size;
					}
				}
			}

			bool ICollection<string>.IsReadOnly
			{
				get
				{
					return true;
				}
			}

			bool ICollection<string>.Remove( string item )
			{
				return ( ( IDictionary<string, ValueType> )m_tree ).Remove( item );
			}

			IEnumerator<string> IEnumerable<string>.GetEnumerator( )
			{
				return new EnumeratorKey( m_tree );
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator( )
			{
				return new EnumeratorKey( m_tree );
			}
		}

		class ValueCollection : ICollection<ValueType>
		{
			private AdaptiveRadixTreeString<ValueType> m_tree;

			public ValueCollection( AdaptiveRadixTreeString<ValueType> tree )
			{
				m_tree = tree;
			}

			void ICollection<ValueType>.Add( ValueType item )
			{
				throw new NotSupportedException( );
			}

			void ICollection<ValueType>.Clear( )
			{
				throw new NotSupportedException( );
			}

			bool ICollection<ValueType>.Contains( ValueType item )
			{
				bool found = false;
				m_tree.art_iter( delegate( object userData, string key, ValueType value )
				{
					if( EqualityComparer<ValueType>.Default.Equals( value, item ) )
					{
						found = true;
						// Returning 1 stops art_iter at the first equal value.
						return 1; // Stop iteration
					}
					return 0;
				}, null );
				return found;
			}

			void ICollection<ValueType>.CopyTo( ValueType[] array, int arrayIndex )
			{
				m_tree.art_iter( delegate( object userData, string key, ValueType value )
				{
					array[arrayIndex++] = value;
					return 0; // continue iteration
				}, null );
			}

			int ICollection<ValueType>.Count
			{
				get
				{
					checked
					{
						return ( int )m_tree.size;
					}
				}
			}

			bool ICollection<ValueType>.IsReadOnly
			{
				get
				{
					return true;
				}
			}

			bool ICollection<ValueType>.Remove( ValueType item )
			{
				throw new NotSupportedException( );
			}

			IEnumerator<ValueType> IEnumerable<ValueType>.GetEnumerator( )
			{
				return new EnumeratorValue( m_tree );
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator( )
			{
				return new EnumeratorValue( m_tree );
			}
		}

		class Enumerator
		{
			private AdaptiveRadixTreeString<ValueType> m_tree;
			private Stack<TreeTraversalPosition> m_traversalStack;
			private art_leaf m_currentLeaf;

			public Enumerator( AdaptiveRadixTreeString<ValueType> tree )
			{
				m_tree = tree;
				Reset( );
			}

			public art_leaf CurrentLeaf
			{
				get
				{
					// The leaf is null before the first MoveNext and after the last one.
					if( m_currentLeaf == null )
						throw new InvalidOperationException( "The enumerator is positioned before the first element of the collection or after the last element." );
					return m_currentLeaf;
				}
			}

			public void Dispose( )
			{
			}

			public Boolean MoveNext( )
			{
				m_currentLeaf = m_tree.TreeTraversalGetNextLeaf( m_traversalStack );
				if( m_traversalStack == null )
					m_traversalStack = new Stack<TreeTraversalPosition>( );
				return ( m_currentLeaf != null );
			}

			public void Reset( )
			{
				// The traversal starts from the root as it is now. Changing the tree while
				// enumerating is not tracked.
				m_traversalStack = m_tree.TreeTraversalStart( );
				m_currentLeaf = null;
			}
		}

		class EnumeratorKey : Enumerator, IEnumerator<string>
		{
			public EnumeratorKey( AdaptiveRadixTreeString<ValueType> tree )
			: base( tree )
			{
			}

			string IEnumerator<string>.Current
			{
				get
				{
					art_leaf leaf = CurrentLeaf;
					return leaf.key;
				}
			}

			System.Object System.Collections.IEnumerator.Current
			{
				get
				{
					art_leaf leaf = CurrentLeaf;
					return leaf.key;
				}
			}
		}

		class EnumeratorValue : Enumerator, IEnumerator<ValueType>
		{
			public EnumeratorValue( AdaptiveRadixTreeString<ValueType> tree )
			: base( tree )
			{
			}

			ValueType IEnumerator<ValueType>.Current
			{
				get
				{
					art_leaf leaf = CurrentLeaf;
					return leaf.value;
				}
			}

			System.Object System.Collections.IEnumerator.Current
			{
				get
				{
					art_leaf leaf = CurrentLeaf;
					return leaf.value;
				}
			}
		}

		class EnumeratorKeyValuePair : Enumerator, IEnumerator<KeyValuePair<string, ValueType>>
		{
			public EnumeratorKeyValuePair( AdaptiveRadixTreeString<ValueType> tree )
			: base( tree )
			{
			}

			KeyValuePair<string, ValueType> IEnumerator<KeyValuePair<string, ValueType>>.Current
			{
				get
				{
					art_leaf leaf = CurrentLeaf;
					return new KeyValuePair<string, ValueType>( leaf.key, leaf.value );
				}
			}

			System.Object System.Collections.IEnumerator.Current
			{
				get
				{
					art_leaf leaf = CurrentLeaf;
					return new KeyValuePair<string, ValueType>( leaf.key, leaf.value );
				}
			}
		}

		#endregion Additionnal class KeyCollection, ValueCollection, Enumerator, EnumeratorKey, EnumeratorValue, EnumeratorKeyValuePair

		/**
		 * Typedef for the callback function used by iterators
		 * @param data Opaque handle
		 * @param key The node key
		 * @param value The node value
		 * @return 0 to continue iteration, otherwise stop iteration
		 */

		public delegate Int32 art_callback( object userData, string key, ValueType value );
	}
}
