/*
 * Maps each element to its renderer for one Environment. It calls back handlers registered per
 * element whenever an entry is set through the indexer. After a set completes, each handler whose
 * filter equals the key receives the element and both renderers. The old renderer is null when the
 * key was new. Values must be ElementRenderer instances, or the cast in the callback throws.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper.Render
{
	internal class RendererDictionary : System.Collections.DictionaryBase
	{
		#region ref Constructors

		public RendererDictionary( Environment environment )
		{
			this.m_environment = environment;
		}

		#endregion ref Constructors

		#region ref Methods

		protected override void OnSetComplete( object key, object oldValue, object newValue )
		{
			base.OnSetComplete( key, oldValue, newValue );

			foreach( FilteredHandler filteredHandler in this.m_rendererChanged )
			{
				if( key.Equals( filteredHandler.Filter ) )
				{
					filteredHandler.Handler.RendererChanged( this, ( Element ) key, ( ElementRenderer ) oldValue, ( ElementRenderer ) newValue );
				}
			}
		}

		public void AddRenderedChangedHandler( Element key, IRendererChangedEventHandler handler )
		{
			// Duplicate registrations are kept, so the same handler is called once for each
			// registration.
			this.m_rendererChanged.Add( new FilteredHandler( key, handler ) );
		}

		public void RemoveRendererChangedHandler( Element key, IRendererChangedEventHandler handler )
		{
			this.m_rendererChanged.Remove( key, handler );
		}

		#endregion ref Methods

		#region ref Properties

		public ElementRenderer this[ Element key ]
		{
			get
			{
				// A null key returns null instead of reaching the dictionary; a key that is not
				// present also yields null.
				if( key != null )
					return ( ElementRenderer ) this.Dictionary[ key ];

				return null;
			}
			set
			{
				this.Dictionary[ key ] = value;
			}
		}

		public Environment Environment
		{
			get
			{
				return this.m_environment;
			}
		}

		#endregion ref Properties

		#region ref Members

		protected class FilteredHandlerCollection : System.Collections.CollectionBase
		{
			#region ref Methods

			public int Add( FilteredHandler item )
			{
				return base.List.Add( item );
			}

			public int Add( Element filter, IRendererChangedEventHandler handler )
			{
				return base.List.Add( new FilteredHandler( filter, handler ) );
			}

			public void Remove( FilteredHandler item )
			{
				base.InnerList.Remove( item );
			}

			/// <summary>
			/// Searches from the end, so only the most recently added matching registration is
			/// removed. No match leaves the list unchanged.
			/// </summary>
			public void Remove( Element filter, IRendererChangedEventHandler handler )
			{
				FilteredHandler filteredHandler;

				int i = base.InnerList.Count - 1;
				for( ; i >= 0; i-- )
				{
					filteredHandler = ( FilteredHandler ) base.InnerList[ i ];
					if( filteredHandler.Filter.Equals( filter ) && filteredHandler.Handler.Equals( handler ) )
						break;
				}

				if( i >= 0 )
				{
					base.InnerList.RemoveAt( i );
				}
			}

			#endregion ref Methods
		}

		protected class FilteredHandler
		{
			#region ref Constructors

			public FilteredHandler( Element filter, IRendererChangedEventHandler handler )
			{
				this.Filter = filter;
				this.Handler = handler;
			}

			#endregion ref Constructors

			#region ref Members

			public Element Filter;
			public IRendererChangedEventHandler Handler;

			#endregion ref Members
		}

		public interface IRendererChangedEventHandler
		{
			void RendererChanged( RendererDictionary sender, Element key, ElementRenderer oldRenderer, ElementRenderer newRenderer );
		}

		private Environment m_environment;

		/// <summary>
		/// Created here, so handlers can be registered from the moment the dictionary exists.
		/// </summary>
		protected FilteredHandlerCollection m_rendererChanged = new FilteredHandlerCollection();
		#endregion ref Members
	}
}
