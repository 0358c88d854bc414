/*
 * A typed CollectionBase list of Element objects, which Group uses to hold its children. Add skips
 * a null element and returns -1 for it; otherwise it returns the position where the element was
 * stored.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
	internal class ElementCollection : CollectionBase
	{
		public ElementCollection()
		{
		}

		public ElementCollection( params Element[] elements )
		{
			this.AddRange( elements );
		}

		public int Add( Element element )
		{
			int index = -1;

			if( element != null )
			{
				index = this.List.Add( element );
			}

			return index;
		}

		public void AddRange( params Element[] items )
		{
			if( items != null )
			{
				IList list = this.List;

				foreach( Element item in items )
				{
					list.Add( item );
				}
			}
		}

		public void AddRange( ICollection elements )
		{
			if( elements != null )
			{
				IList list = this.List;

				foreach( Element element in elements )
				{
					list.Add( element );
				}
			}
		}

		public void Remove( Element element )
		{
			if( element != null )
			{
				this.List.Remove( element );
			}
		}

		/// <summary>
		/// Returns the element it was given, even when that element is null and nothing was
		/// inserted, so callers can chain the call.
		/// </summary>
		public Element Insert( int index, Element element )
		{
			if( element != null )
			{
				this.List.Insert( index, element );
			}

			return element;
		}

		public Element this[ int index ]
		{
			get
			{
				return (Element)this.List[ index ];
			}
			set
			{
				this.List[ index ] = value;
			}
		}

		public int IndexOf( Element element )
		{
			return this.List.IndexOf( element );
		}

		public bool IsEmpty
		{
			get
			{
				return ( this.Count <= 0 );
			}
		}
	}
}
