using System;

namespace Xceed.Reporting.Paper.Render
{
	/// <summary>
	/// Typed wrapper over CollectionBase in which Add, Remove and Insert silently ignore null. The
	/// indexer setter does not filter null.
	/// </summary>
	internal class ElementRendererCollection : System.Collections.CollectionBase
	{

		//
		// Constructor
		//
		public ElementRendererCollection()
		{
		}
		#region Page-Related Member Function
		//
		// Boolean: Returns True if the Collection object has no items.
		//
		public bool IsEmpty
		{
			get
			{
				return ( this.Count <= 0 );
			}
		} // IsEmpty
		#endregion

		#region Public Member Functions
		//
		// Contains: Determines whether the specified ElementRenderer is in the collection.
		//
		public bool Contains( ElementRenderer item )
		{
			return List.Contains( item );
		} // Contains

		//
		// Add: Adds an item to the collection at the end of the collection.
		//
		public int Add( ElementRenderer renderer )
		{
			// -1 tells the caller that a null renderer was not added.
			int returnValue = -1;

			if( renderer != null )
			{
				returnValue = List.Add( renderer );
			}

			return returnValue;
		} // Add

		//
		// Remove: Removes the first occurrence of a specific item from the collection.
		//
		public void Remove( ElementRenderer renderer )
		{
			if( renderer != null )
			{
				// CollectionBase throws ArgumentException when the renderer is not in the list.
				List.Remove( renderer );
				return;
			}
		}

		//
		// Insert: Inserts an item into the collection at the specified index.
		//
		public void Insert( int index, ElementRenderer renderer )
		{
			if( renderer != null )
			{
				// CollectionBase throws ArgumentOutOfRangeException when index is below zero or
				// above Count.
				List.Insert( index, renderer );
				return;
			}
		} // Insert



		#endregion

		#region Accessor Functions
		//
		// Item: Gets or sets the ElementRenderer at the specified index.
		//
		public ElementRenderer this[ int index ]
		{
			get
			{
				return ( ElementRenderer )List[ index ];
			}
			set
			{
				List[ index ] = value;
			}
		} // this[ int ]        
		#endregion
	} // ElementRendererCollection
}
