using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{
	/// <summary>
	/// Workbook views kept by integer id and always enumerated in ascending id order.
	/// </summary>
	public class WorkbookViewCollection : WorkbookElement, IEnumerable<WorkbookView>
	{
		#region Fields

		readonly Dictionary<int, WorkbookView> m_WorkbookViews = new Dictionary<int, WorkbookView>();
		#endregion

		#region Constructors

		internal WorkbookViewCollection( Workbook workbook )
			: base( workbook )
		{
		}

		#endregion

		#region Properties
		/// <summary>
		/// Gets the number of items in the list.
		/// </summary>
		public int Count
		{
			get
			{
				return m_WorkbookViews.Count;
			}
		}

		/// <summary>
		/// Gets the WorkbookView object with the specified ID.
		/// </summary>
		public WorkbookView this[ int workbookViewId ]
		{
			get
			{
				WorkbookView workbookView;
				if( !m_WorkbookViews.TryGetValue( workbookViewId, out workbookView ) )
				{
					// The message assumes ids run from zero without gaps, which holds when views
					// are created only through Add().
					throw new Exception( "This WorkbookView is not created. Last index is " + ( Count - 1 ).ToString( ) + ". Use Add() to create one." );
				}
				return workbookView;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a new WorkbookView to the collection.
		/// </summary>
		public WorkbookView Add( )
		{
			// Uses Count as the next id, so views added with Add() get the ids 0, 1, 2 and so on.
			return Add( this.Count );
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Adds the WorkbookView with the specified id to the collection.
		/// </summary>
		WorkbookView Add( int workbookViewId )
		{
			WorkbookView workbookView;
			// Returns the existing view when the id is already taken, so the same id never creates
			// a second view.
			if( !m_WorkbookViews.TryGetValue( workbookViewId, out workbookView ) )
			{
				workbookView = new WorkbookView( );
				m_WorkbookViews.Add( workbookViewId, workbookView );
			}

			return workbookView;
		}

		#endregion

		#region IEnumerable<WorkbookView> Members

		/// <summary>
		/// Sorts by id on every enumeration, because Dictionary order is not guaranteed.
		/// </summary>
		public IEnumerator<WorkbookView> GetEnumerator( )
		{
			return Enumerable.Select<KeyValuePair<int, WorkbookView>, WorkbookView>( Enumerable.OrderBy<KeyValuePair<int, WorkbookView>, int>( m_WorkbookViews, delegate( KeyValuePair<int, WorkbookView> entry )
			{
				return entry.Key;
			} ), delegate( KeyValuePair<int, WorkbookView> entry )
			{
				return entry.Value;
			} ).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator( )
		{
			return this.GetEnumerator();
		}

		#endregion

	}
}
