/*
 * A grid for the merged column editor that treats its last visible column as a title column.
 * ColumnTitle is written to that last column's title. MergedColumnTitles fills the titles of the
 * other visible columns by position. Rows are MergedColumnEditorDataRow containers. On every size
 * change, all visible columns get an equal share of the items host's width.
 */
using System.Linq;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  [System.ComponentModel.Browsable( false )]
  [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class MergedColumnEditorDataGridControl : DataGridControl
	{
		#region ColumnTitle Property

		public object ColumnTitle
		{
			get
			{
				return this.GetValue( ColumnTitleProperty );
			}
			set
			{
				this.SetValue( ColumnTitleProperty, value );
			}
		}

		public static readonly DependencyProperty ColumnTitleProperty =
			DependencyProperty.Register( "ColumnTitle", typeof( object ), typeof( MergedColumnEditorDataGridControl ), new UIPropertyMetadata( "Column Names", ColumnTitleChanged ) );

		private static void ColumnTitleChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			MergedColumnEditorDataGridControl mergedColEditor = sender as MergedColumnEditorDataGridControl;
			if( mergedColEditor == null )
				return;

			mergedColEditor.ColumnTitleChanged( e.OldValue, e.NewValue );
		}

		protected virtual void ColumnTitleChanged( object oldValue, object newValue )
		{
			if( VisibleColumns == null )
				return;

			if( VisibleColumns.Count <= 0 )
				return;
				
			// Last column is always the dummyColumn
			var last = VisibleColumns.Last();
			last.Title = newValue;
		}
		#endregion

		#region MergedColumnTitles Property

		public object[] MergedColumnTitles
		{
			get
			{
				return ( object[] )this.GetValue( MergedColumnTitlesProperty );
			}
			set
			{
				this.SetValue( MergedColumnTitlesProperty, value );
			}
		}

		public static readonly DependencyProperty MergedColumnTitlesProperty =
			DependencyProperty.Register( "MergedColumnTitles", typeof( object[] ), typeof( MergedColumnEditorDataGridControl ), new UIPropertyMetadata( null, MergedColumnTitlesChanged ) );

		private static void MergedColumnTitlesChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			MergedColumnEditorDataGridControl mergedColEditor = sender as MergedColumnEditorDataGridControl;
			if( mergedColEditor == null )
				return;

			mergedColEditor.MergedColumnTitlesChanged( ( object[] )e.OldValue, ( object[] )e.NewValue );
		}

		protected virtual void MergedColumnTitlesChanged( object[] oldValue, object[] newValue )
		{
			if( VisibleColumns == null )
				return;

			int visibleColsCount = VisibleColumns.Count;
			// The loop stops one short of the count so the last column, which shows ColumnTitle,
			// is left alone; positions past the array's length, or a null array, get a null title.
			// Example: with 4 visible columns and titles {a, b}, columns 0 to 2 get a, b and null.
			for( int i = 0; i < visibleColsCount - 1; i++ )
			{
				VisibleColumns[ i ].Title = ( newValue != null && i < newValue.Count() ) ? newValue[ i ] : null;
			}
		}
		#endregion

		public MergedColumnEditorDataGridControl()
		{
			this.SizeChanged += new SizeChangedEventHandler( OnSizeChanged );
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new MergedColumnEditorDataRow();
		}

		private void SetColumnsWidth()
		{
			if( VisibleColumns == null )
				return;

			if( VisibleColumns.Count <= 0 )
				return;

			// Without an items host no width is set, and the next SizeChanged tries again.
			var itemsHost = this.ItemsHost;
			if( itemsHost == null )
				return;

			// One unit is taken off the host width before it is split. Example: a host 301 wide
			// with 3 visible columns gives each column (301 - 1) / 3 = 100.
			double columnWidth = ( itemsHost.ActualWidth - 1 ) / VisibleColumns.Count;

			foreach( ColumnBase c in VisibleColumns )
			{
				c.Width = new ColumnWidth( columnWidth );
			}
		}

		private void OnSizeChanged( object sender, SizeChangedEventArgs e )
		{
			SetColumnsWidth();
		}
	}
}
