/*
 * Holds the merged columns of one merged header: each added item must be a MergedColumn and gets
 * its parent header set to the owner, and removal clears that link only when it still points to
 * this owner. The public MainColumn setter discards its value, so only SetMainColumn, called from
 * inside the assembly, can change the main column.
 */
using System;

namespace Xceed.Wpf.DataGrid
{
	public class MergedColumnCollection : ColumnCollection
	{
		#region Public Properties

		#region MainColumn Property

		public override ColumnBase MainColumn
		{
			get
			{
				return base.MainColumn;
			}
			set
			{
				//No Direct write will be allowed
				//MergedColumnCollection should only be able to change the MainColumn
				//based on its owner's Main Column
			}
		}

		internal void SetMainColumn( ColumnBase column )
		{
			base.MainColumn = column;
		}
		#endregion

		#endregion

		#region Constructors

		internal MergedColumnCollection( MergedHeader owner, ILogicalParent parent )
			: base( parent )
		{
			if( owner == null )
				throw new ArgumentNullException( "owner" );

			m_owner = owner;
		}

		internal MergedColumnCollection( MergedHeader owner )
		{
			if( owner == null )
				throw new ArgumentNullException( "owner" );

			m_owner = owner;
		}
		#endregion

		protected override void OnItemAdding( int index, ColumnBase item )
		{
			MergedColumn col = item as MergedColumn;
			if( !( item is MergedColumn ) )
				throw new ArgumentException( "Only a MergedColumn can be added to this collection.", "item" );

			col.ParentMergedHeader = m_owner;

			base.OnItemAdding( index, item );
		}

		protected override void OnItemRemoved( int index, ColumnBase item )
		{
			var col = ( MergedColumn )item;
			// The check keeps a column that has since been given another header from losing that
			// newer parent link.
			if( col.ParentMergedHeader == m_owner )
				col.ParentMergedHeader = null;

			base.OnItemRemoved( index, item );
		}

		#region Private Fields
		private readonly MergedHeader m_owner;
		#endregion
	}
}
