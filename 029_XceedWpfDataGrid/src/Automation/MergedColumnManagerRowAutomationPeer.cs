/*
 * Exposes a merged column manager row, using the owner's type name as its automation id and the
 * visible merged columns of the header at the row's level as its columns.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Xceed.Wpf.DataGrid.Automation
{
	public class MergedColumnManagerRowAutomationPeer : ColumnManagerRowAutomationPeer
	{
		public MergedColumnManagerRowAutomationPeer( MergedColumnManagerRow owner )
			: base( owner )
		{
		}

		protected override string GetAutomationIdOverride()
		{
			return ( Owner.GetType().Name );
		}

		protected override IList<ColumnBase> GetColumns()
		{
			var dataGridContext = this.DataGridContext;

			if ( dataGridContext == null )
				return null;

			int level;
			// If the row's level cache holds no value, there are no columns.
			if ( !( ( MergedColumnManagerRow )( Owner ) ).LevelCache.TryGetValue( out level ) )
				return null;

			var headers = dataGridContext.MergedHeaders;

			// A level outside the headers list, for example 2 when only 2 headers exist, also
			// gives no columns.
			if( ( headers == null ) || ( level < 0 ) || ( level >= headers.Count ) )
				return null;

			return headers[ level ].VisibleMergedColumns;
		}
	}
}
