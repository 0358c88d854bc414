/*
 * Serves as the header row for one level of merged column headers. It keeps the public Level
 * dependency property and an internal RowLevel object in sync in both directions. Whenever it
 * needs columns, configuration or chooser columns, it looks up the MergedHeader for that level in
 * the DataGridContext's MergedHeaders, so its cells come from the merged columns rather than the
 * grid's regular columns. Sorting and auto-filtering are locked off through coerce callbacks that
 * throw. As a drop target, it accepts only merged header cells dragged during animated column
 * reordering.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using Xceed.Utils.Wpf.DragDrop;
using Xceed.Wpf.DataGrid.Automation;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  [SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )]
  public class MergedColumnManagerRow : ColumnManagerRow, IDropTarget
  {
    /// <summary>
    /// Defaults to -1, which means "no level"; any negative value clears the RowLevel instead of
    /// storing a number.
    /// </summary>
    public static readonly DependencyProperty LevelProperty;

    /// <summary>
    /// The level object exposed through LevelCache and used as the key into MergedHeaders; its
    /// change notifications are mirrored back into Level.
    /// </summary>
    private readonly RowLevel m_level = RowLevel.Create();

    static MergedColumnManagerRow()
    {
      MergedColumnManagerRow.LevelProperty = DependencyProperty.Register( "Level", typeof( int ), typeof( MergedColumnManagerRow ),
        new FrameworkPropertyMetadata( -1, MergedColumnManagerRow.OnLevelChanged ) );

      // AllowAutoFilter cannot be true on MergedColumnManagerRow
      ColumnManagerRow.AllowAutoFilterProperty.OverrideMetadata( typeof( MergedColumnManagerRow ),
        new UIPropertyMetadata( false, null, MergedColumnManagerRow.OnCoerceAllowAutoFilter ) );

      // AllowSort cannot be true on MergedColumnManagerRow
      ColumnManagerRow.AllowSortProperty.OverrideMetadata( typeof( MergedColumnManagerRow ),
        new UIPropertyMetadata( false, null, MergedColumnManagerRow.OnCoerceAllowSort ) );
    }

    public MergedColumnManagerRow()
    {
      // The subscription happens only if the RowLevel implements INotifyPropertyChanged; otherwise
      // changes made directly on it never reach Level.
      var notifyPropertyChanged = m_level as INotifyPropertyChanged;
      if( notifyPropertyChanged != null )
      {
        notifyPropertyChanged.PropertyChanged += this.OnLevelPropertyChanged;
      }
    }

    public int Level
    {
      get
      {
        return ( int )this.GetValue( MergedColumnManagerRow.LevelProperty );
      }
      internal set
      {
        this.SetValue( MergedColumnManagerRow.LevelProperty, value );
      }
    }

    /// <summary>
    /// Pushes Level into the RowLevel: for example, 2 calls SetValue(2), and -1 calls ClearValue.
    /// The echo back through OnLevelPropertyChanged assigns the same value, and a dependency
    /// property does not call this callback again for an unchanged value, so the loop stops.
    /// </summary>
    private static void OnLevelChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var mergedColumnManagerRow = sender as MergedColumnManagerRow;
      if( mergedColumnManagerRow == null )
        return;

      var level = mergedColumnManagerRow.m_level;
      var newLevel = ( int )e.NewValue;

      if( newLevel >= 0 )
      {
        level.SetValue( newLevel );
      }
      else
      {
        level.ClearValue();
      }
    }

    internal override RowLevel LevelCache
    {
      get
      {
        return m_level;
      }
    }

    protected override Size MeasureOverride( Size constraint )
    {
      var result = base.MeasureOverride( constraint );

      // The height is adopted only when it differs from MinHeight, no explicit Height is set, and
      // at least one cell is in view, so an empty row does not pin MinHeight.
      if( ( result.Height != this.MinHeight ) && double.IsNaN( this.Height ) && ( this.CellsInViewCount > 0 ) )
      {
        var valueSource = DependencyPropertyHelper.GetValueSource( this, MergedColumnManagerRow.MinHeightProperty );
        // MinHeight is overwritten only while it still comes from a default or a default style;
        // local or style values set by the user are left alone.
        switch( valueSource.BaseValueSource )
        {
          case BaseValueSource.Default:
          case BaseValueSource.DefaultStyle:
          case BaseValueSource.DefaultStyleTrigger:
            {
              // SetCurrentValue keeps the value source, so the check above still passes on later
              // measures. For example, a measured 24 with a default MinHeight of 0 makes 24 the
              // floor for later layouts.
              this.SetCurrentValue( MergedColumnManagerRow.MinHeightProperty, result.Height );
              break;
            }
        }
      }

      return result;
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new MergedColumnManagerRowAutomationPeer( this );
    }

    /// <summary>
    /// Every cell is a MergedColumnManagerCell whatever the column is; IsValidCellType accepts only
    /// that type, so recycled cells of other types are rejected.
    /// </summary>
    protected override Cell CreateCell( ColumnBase column )
    {
      return new MergedColumnManagerCell();
    }

    protected override bool IsValidCellType( Cell cell )
    {
      return ( cell is MergedColumnManagerCell );
    }

    protected internal override void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( MergedColumnManagerRow ), MergedColumnManagerRow.DefaultStyleKeyProperty );
    }

    protected override void PrepareContainer( DataGridContext dataGridContext, object item )
    {
      base.PrepareContainer( dataGridContext, item );

      // A null header for this level clears both the column chooser columns and the configuration,
      // so no state carries over from an earlier preparation.
      var mergedHeader = dataGridContext.MergedHeaders[ this.LevelCache ];

      if (mergedHeader != null)
      {
        this.SetColumnChooserColumns( mergedHeader.ColumnChooserMergedColumns );
        this.Configuration = mergedHeader.MergedColumnManagerRowConfiguration;
      }
      else
      {
        this.SetColumnChooserColumns( null );
        this.Configuration = null;
      }
    }

    protected override void ClearContainer()
    {
      // The configuration is cleared before the base cleanup runs.
      this.Configuration = null;
      base.ClearContainer();
    }

    protected override void SynchronizeActualAndTemplateCells( DataGridContext dataGridContext, ColumnCollection columns, bool hasVirtualizingCellsHost )
    {
      // The incoming columns are discarded and replaced by this level's merged columns, or null if
      // no header exists for the level.
      columns = dataGridContext.MergedHeaders[ this.LevelCache ]?.MergedColumns;
      base.SynchronizeActualAndTemplateCells( dataGridContext, columns, hasVirtualizingCellsHost );
    }

    internal override HashedLinkedList<ColumnBase> GetColumnsByVisiblePosition( DataGridContext dataGridContext )
    {
      return dataGridContext.MergedHeaders[ this.LevelCache ]?.MergedColumnsByVisiblePosition;
    }

    private static object OnCoerceAllowAutoFilter( DependencyObject sender, object requestedValue )
    {
      throw new InvalidOperationException( "An attempt was made to permit AutoFiltering on a merged header." );
    }

    private static object OnCoerceAllowSort( DependencyObject sender, object requestedValue )
    {
      throw new InvalidOperationException( "An attempt was made to permit Sorting on a merged header." );
    }

    private void OnLevelPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;
      // A null or empty property name signals that everything changed, so it is treated like a
      // HasValue or Value change.
      if( ( string.IsNullOrEmpty( propertyName ) )
        || ( propertyName == "HasValue" )
        || ( propertyName == "Value" ) )
      {
        if( m_level.TryGetValue( out int level ) )
        {
          this.Level = level;
        }
        else
        {
          // An empty RowLevel maps back to -1, the same sentinel OnLevelChanged treats as "clear".
          this.Level = -1;
        }
      }
    }

    bool IDropTarget.CanDropElement( UIElement draggedElement, RelativePoint mousePosition )
    {
      // Only a MergedColumnManagerCell that is currently being dragged by an animated
      // ColumnReorderingDragSourceManager can be dropped; everything else is refused.
      if( !( draggedElement is MergedColumnManagerCell draggedElementAsMergedColumnManagerCell ) )
        return false;

      if( draggedElementAsMergedColumnManagerCell.DragSourceManager is ColumnReorderingDragSourceManager colReorderingManager
        && colReorderingManager.IsAnimatedColumnReorderingEnabled && draggedElementAsMergedColumnManagerCell.IsBeingDragged )
      {
        var dataGridContext = DataGridControl.GetDataGridContext( this );
        if( dataGridContext == null )
          return false;

        var mergedHeader = dataGridContext.MergedHeaders[ this.LevelCache ];
        // The dragged cell's column must belong to this row's own merged header, so cells cannot
        // move between levels.
        if( mergedHeader == null || !mergedHeader.MergedColumns.Contains( draggedElementAsMergedColumnManagerCell.ParentColumn ) )
          return false;

        // Takes the first MergedColumnManagerCell among the drop targets under the pointer.
        var dropCell = colReorderingManager.GetDropTargetsAtPoint( mousePosition )
          .Select( dropTarget => new { dropTarget, dropCell = dropTarget as MergedColumnManagerCell } )
          .Where( a => a.dropCell != null )
          .Select( a => a.dropCell ).FirstOrDefault();

        // When the pointer is over a different merged cell, the decision is delegated to that
        // cell; over the dragged cell itself or over empty space, the drop is allowed.
        if( dropCell != null && dropCell != draggedElementAsMergedColumnManagerCell && !( ( IDropTarget )dropCell ).CanDropElement( draggedElement, mousePosition ) )
          return false;
        else return true;
      }
      return false;
    }

    void IDropTarget.Drop( UIElement draggedElement, RelativePoint mousePosition )
    {
      if( !( draggedElement is MergedColumnManagerCell draggedElementAsMergedColumnManagerCell ) )
        return;

      // Dropping only commits an animated reordering; any other drag manager makes this a no-op.
      if( draggedElementAsMergedColumnManagerCell.DragSourceManager is ColumnReorderingDragSourceManager colReorderingManager &&
        colReorderingManager.IsAnimatedColumnReorderingEnabled )
      {
        colReorderingManager.CommitReordering();
      }
    }
  }
}
