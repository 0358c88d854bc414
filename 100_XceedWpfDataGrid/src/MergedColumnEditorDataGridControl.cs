/*
 * A grid used inside the merged column editor: its rows are MergedColumnEditorDataRow containers,
 * and its visible columns get their titles and widths from this control. The last visible column
 * takes ColumnTitle. The columns before it take MergedColumnTitles by index. Whenever the control
 * is resized, all visible columns get an equal share of the items host's width.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  [System.ComponentModel.Browsable( false )]
  [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
  public class MergedColumnEditorDataGridControl : DataGridControl
  {
    public MergedColumnEditorDataGridControl()
    {
      // SetColumnsWidth is called only from this handler, so column widths are recomputed on
      // resize and not when the set of columns changes.
      this.SizeChanged += this.OnSizeChanged;
    }



    /// <summary>
    /// The callback runs only when the value changes, so this code never copies the default "Column
    /// Names" onto a column; it applies a title only once one is set.
    /// </summary>
    public static readonly DependencyProperty ColumnTitleProperty =
        DependencyProperty.Register( "ColumnTitle", typeof( object ), typeof( MergedColumnEditorDataGridControl ), new UIPropertyMetadata( "Column Names", new PropertyChangedCallback( MergedColumnEditorDataGridControl.ColumnTitleChanged ) ) );

    public static readonly DependencyProperty MergedColumnTitlesProperty =
        DependencyProperty.Register( "MergedColumnTitles", typeof( object[] ), typeof( MergedColumnEditorDataGridControl ), new UIPropertyMetadata( null, new PropertyChangedCallback( MergedColumnEditorDataGridControl.MergedColumnTitlesChanged ) ) );



    public object ColumnTitle
    {
      get
      {
        return ( object )base.GetValue( MergedColumnEditorDataGridControl.ColumnTitleProperty )!;
      }
      set
      {
        base.SetValue( MergedColumnEditorDataGridControl.ColumnTitleProperty, value );
      }
    }

    /// <summary>
    /// Handles changes to the ColumnTitle DependencyProperty.
    /// </summary>
    /// <param name="sender">The <see cref="MergedColumnEditorDataGridControl"/> on which
    /// the <see cref="ColumnTitle"/> property has been changed.</param>
    /// <param name="e">Event data for the event.</param>
    private static void ColumnTitleChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      MergedColumnEditorDataGridControl? control = sender as MergedColumnEditorDataGridControl;
      if( control == null )
        return;

      control.ColumnTitleChanged( e.OldValue, e.NewValue );
    }

    /// <summary>
    /// Called when the ColumnTitle DependencyProperty is changed.
    /// </summary>
    protected virtual void ColumnTitleChanged( object oldValue, object newValue )
    {
      // Only the last visible column is retitled. With no visible columns, the new value is
      // ignored and is not applied later.
      ReadOnlyColumnCollection? columns = this.VisibleColumns;
      if( ( columns != null ) && ( columns.Count > 0 ) )
      {
        columns.Last().Title = newValue;
      }
    }

    public object[] MergedColumnTitles
    {
      get
      {
        return ( object[] )base.GetValue( MergedColumnEditorDataGridControl.MergedColumnTitlesProperty )!;
      }
      set
      {
        base.SetValue( MergedColumnEditorDataGridControl.MergedColumnTitlesProperty, value );
      }
    }

    /// <summary>
    /// Handles changes to the MergedColumnTitles DependencyProperty.
    /// </summary>
    /// <param name="sender">The <see cref="MergedColumnEditorDataGridControl"/> on which
    /// the <see cref="MergedColumnTitles"/> property has been changed.</param>
    /// <param name="e">Event data for the event.</param>
    private static void MergedColumnTitlesChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      MergedColumnEditorDataGridControl? control = sender as MergedColumnEditorDataGridControl;
      if( control == null )
        return;

      control.MergedColumnTitlesChanged( ( object[] )e.OldValue!, ( object[] )e.NewValue! );
    }

    /// <summary>
    /// Called when the MergedColumnTitles DependencyProperty is changed.
    /// </summary>
    protected virtual void MergedColumnTitlesChanged( object[] oldValue, object[] newValue )
    {
      ReadOnlyColumnCollection? columns = this.VisibleColumns;
      if( columns == null )
        return;

      // The loop stops before the last column, which belongs to ColumnTitle. Example: with 4
      // visible columns and newValue {"A","B"}, columns 0 and 1 get "A" and "B", column 2 gets
      // null, and column 3 is left as it is. A null newValue clears every title except the last.
      for( int i = 0; i < columns.Count - 1; i++ )
      {
        columns[ i ].Title = ( ( newValue != null ) && ( i < newValue.Count() ) ) ? newValue[ i ] : null;
      }
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
      // Each item container is a MergedColumnEditorDataRow, which in turn creates
      // MergedColumnEditorDataCell cells.
      return new MergedColumnEditorDataRow();
    }

    private void SetColumnsWidth()
    {
      ReadOnlyColumnCollection? columns = this.VisibleColumns;
      if( ( columns == null ) || ( columns.Count <= 0 ) )
        return;

      FrameworkElement? itemsHost = this.ItemsHost;
      if( itemsHost == null )
        return;

      // One unit less than the host width is split evenly. For example, a host 301 wide with 3
      // columns gives each column 100.
      double columnWidth = ( itemsHost.ActualWidth - 1 ) / columns.Count;

      // Every visible column is given the same width, overwriting any width it had before.
      foreach( ColumnBase column in columns )
      {
        column.Width = columnWidth;
      }
    }

    private void OnSizeChanged( object sender, SizeChangedEventArgs e )
    {
      this.SetColumnsWidth();
    }
  }
}
