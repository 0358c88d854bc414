/*
 * A list that keeps insertion order while refusing duplicates. The List holds the order and serves
 * indexes, and the HashSet mirrors its members for duplicate checks and Contains. Every change
 * updates both, so they always hold the same items. Add, Insert and the indexer setter silently
 * ignore a value that is already present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{
	internal class HashSetList<T> : IList<T>
	{
		#region Private Members
		private List<T> m_list;
		private HashSet<T> m_hashSet;
		#endregion Private Members

		#region Constructors

		internal HashSetList( )
		{
			m_list = new List<T>( );
			m_hashSet = new HashSet<T>( );
		}

		#endregion Constructors

		#region IList<T> Implementation
		public int Count
		{
			get
			{
				return m_list.Count;
			}
		}

		public T this[ int index ]
		{
			get
			{
				return m_list[ index ];
			}
			set
			{
				// A value already present is ignored, and the value being replaced leaves the
				// hash set.
				T oldValue = m_list[ index ];
				if( m_hashSet.Add( value ) )
				{
					m_hashSet.Remove( oldValue );
					m_list[ index ] = value;
				}
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public void Add( T item )
		{
			if( m_hashSet.Add( item ) )
			{
				m_list.Add( item );
			}
		}

		public void Clear( )
		{
			m_list.Clear( );
			m_hashSet.Clear( );
		}

		public bool Contains( T item )
		{
			return m_hashSet.Contains( item );
		}

		public void CopyTo( T[] array, int arrayIndex )
		{
			m_list.CopyTo( array, arrayIndex );
		}

		/// <summary>
		/// Scans the list, while Contains uses the hash set.
		/// </summary>
		public int IndexOf( T item )
		{
			return m_list.IndexOf( item );
		}

		public void Insert( int index, T item )
		{
			if( m_hashSet.Add( item ) )
			{
				m_list.Insert( index, item );
			}
		}

		/// <summary>
		/// An absent item is harmless: both removals do nothing and false is returned.
		/// </summary>
		public bool Remove( T item )
		{
			m_hashSet.Remove( item );
			return m_list.Remove( item );
		}

		public void RemoveAt( int index )
		{
			m_hashSet.Remove( m_list[ index ] );
			m_list.RemoveAt( index );
		}

		public IEnumerator<T> GetEnumerator()
		{
			return m_list.GetEnumerator( );
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_list.GetEnumerator( );
		}
		#endregion IList<T> Implementation
	}
}
