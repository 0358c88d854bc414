/*
 * Typed list of page renderers. Add skips null and then returns -1; otherwise it returns the new
 * index. The Page indexer compares with == and returns the first match, or null. Its setter
 * replaces only the first matching entry and does nothing when no entry matches.
 */
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
	internal class PageRendererCollection : System.Collections.CollectionBase
	{
		public int Add( PageRenderer page )
		{
			int index = -1;

			if( page != null )
			{
				index = base.List.Add( page );
			}

			return index;
		}

		public void Remove( PageRenderer page )
		{
			if( page != null )
			{
				base.List.Remove( page );
			}
		}

		public PageRenderer this[ int index ]
		{
			get
			{
				return ( PageRenderer ) base.List[ index ];
			}
			set
			{
				base.List[ index ] = value;
			}
		}

		public PageRenderer this[ Page page ]
		{
			get
			{
				PageRenderer item = null;

				foreach( PageRenderer pageRenderer in base.List )
				{
					if( pageRenderer.Page == page )
					{
						item = pageRenderer;
						break;
					}
				}

				return item;
			}
			set
			{
				int count = base.List.Count;
				int i = 0;

				IList list = base.List;

				for( ; i < count; i++ )
				{
					if( ( ( PageRenderer ) list[ i ] ).Page == page )
					{
						list[ i ] = value;
						return;
					}
				}
			}
		}

		public bool IsEmpty
		{
			get
			{
				return ( base.Count <= 0 );
			}
		}
	}
}
