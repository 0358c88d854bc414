/*
 * Typed list of renderers. Add, Insert and Remove skip null, and Add returns -1 in that case.
 * IsEmpty is true when the count is zero.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
	internal class RendererCollection : System.Collections.CollectionBase
	{
		public bool IsEmpty
		{
			get
			{
				return ( base.Count <= 0 );
			}
		}

		public int Add( IRenderer item )
		{
			int index = -1;

			if( item != null )
			{
				index = base.List.Add( item );
			}

			return index;
		}

		public void AddRange( System.Collections.ICollection items )
		{
			if( items != null )
			{
				IList list = base.List;
				// Unlike Add, this has no null check per item. Each element is cast to IRenderer,
				// so an element of any other type throws.
				foreach( IRenderer item in items )
				{
					list.Add( item );
				}
			}
		}

		public void Remove( IRenderer item )
		{
			if( item != null )
			{
				base.List.Remove( item );
			}
		}

		public void Insert( int index, IRenderer item )
		{
			if( item != null )
			{
				base.List.Insert( index, item );
			}
		}

		public int IndexOf( IRenderer item )
		{
			return base.List.IndexOf( item );
		}

		public IRenderer this[ int index ]
		{
			get
			{
				return ( IRenderer ) base.List[ index ];
			}
			set
			{
				base.List[ index ] = value;
			}
		}

		public bool Contains( IRenderer value )
		{
			return base.List.Contains( value );
		}
	}
}
