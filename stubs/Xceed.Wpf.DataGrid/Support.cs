// Stand-in: the grid core's supporting pieces that 029 names (commands, routed events, weak event managers,
// generator nodes, page infos, helper controls, default editors and selectors). Plain: routed commands and events
// registered, weak event managers forwarding the matching events, values stored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public static class DataGridCommands
  {
    public static readonly RoutedCommand ApplyFilter = new RoutedCommand( "ApplyFilter", typeof( DataGridCommands ) );
    public static readonly RoutedCommand ClearFilter = new RoutedCommand( "ClearFilter", typeof( DataGridCommands ) );
    public static readonly RoutedCommand CloseFilter = new RoutedCommand( "CloseFilter", typeof( DataGridCommands ) );
    public static readonly RoutedCommand CloseSearch = new RoutedCommand( "CloseSearch", typeof( DataGridCommands ) );
    public static readonly RoutedCommand CancelEdit = new RoutedCommand( "CancelEdit", typeof( DataGridCommands ) );
  }

  public static class HeadersFootersEditorEvents
  {
    public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent( "Closed", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( HeadersFootersEditorEvents ) );
  }

  public static class StatsEditorEvents
  {
    public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent( "Closed", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( StatsEditorEvents ) );
  }

  public static class ColumnChooserEvents
  {
    public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent( "Closed", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( ColumnChooserEvents ) );
  }

  public class DataGridInternalException : Exception
  {
    public DataGridInternalException() { }
    public DataGridInternalException( string message ) : base( message ) { }
    public DataGridInternalException( string message, DataGridControl dataGridControl ) : base( message ) { }
  }

  // Weak event managers: the listener hears the source's change through IWeakEventListener.
  internal sealed class ColumnsLayoutChangedEventManager : WeakEventManager
  {
    public static void AddListener( ColumnHierarchyManager source, IWeakEventListener listener ) { CurrentManager.ProtectedAddListener( source, listener ); }
    public static void RemoveListener( ColumnHierarchyManager source, IWeakEventListener listener ) { CurrentManager.ProtectedRemoveListener( source, listener ); }
    protected override void StartListening( object source ) { ( ( ColumnHierarchyManager )source ).LayoutChanged += this.DeliverEvent; }
    protected override void StopListening( object source ) { ( ( ColumnHierarchyManager )source ).LayoutChanged -= this.DeliverEvent; }

    private static ColumnsLayoutChangedEventManager CurrentManager
    {
      get
      {
        var manager = ( ColumnsLayoutChangedEventManager )GetCurrentManager( typeof( ColumnsLayoutChangedEventManager ) );
        if( manager == null )
        {
          manager = new ColumnsLayoutChangedEventManager();
          SetCurrentManager( typeof( ColumnsLayoutChangedEventManager ), manager );
        }

        return manager;
      }
    }
  }

  internal sealed class ViewChangedEventManager : WeakEventManager
  {
    public static void AddListener( DataGridControl source, IWeakEventListener listener ) { CurrentManager.ProtectedAddListener( source, listener ); }
    public static void RemoveListener( DataGridControl source, IWeakEventListener listener ) { CurrentManager.ProtectedRemoveListener( source, listener ); }
    protected override void StartListening( object source ) { ( ( DataGridControl )source ).ViewChanged += this.DeliverEvent; }
    protected override void StopListening( object source ) { ( ( DataGridControl )source ).ViewChanged -= this.DeliverEvent; }

    private static ViewChangedEventManager CurrentManager
    {
      get
      {
        var manager = ( ViewChangedEventManager )GetCurrentManager( typeof( ViewChangedEventManager ) );
        if( manager == null )
        {
          manager = new ViewChangedEventManager();
          SetCurrentManager( typeof( ViewChangedEventManager ), manager );
        }

        return manager;
      }
    }
  }

  internal sealed class ItemsSourceChangeCompletedEventManager : WeakEventManager
  {
    public static void AddListener( DataGridControl source, IWeakEventListener listener ) { CurrentManager.ProtectedAddListener( source, listener ); }
    public static void RemoveListener( DataGridControl source, IWeakEventListener listener ) { CurrentManager.ProtectedRemoveListener( source, listener ); }
    protected override void StartListening( object source ) { ( ( DataGridControl )source ).ItemsSourceChangeCompleted += this.DeliverEvent; }
    protected override void StopListening( object source ) { ( ( DataGridControl )source ).ItemsSourceChangeCompleted -= this.DeliverEvent; }

    private static ItemsSourceChangeCompletedEventManager CurrentManager
    {
      get
      {
        var manager = ( ItemsSourceChangeCompletedEventManager )GetCurrentManager( typeof( ItemsSourceChangeCompletedEventManager ) );
        if( manager == null )
        {
          manager = new ItemsSourceChangeCompletedEventManager();
          SetCurrentManager( typeof( ItemsSourceChangeCompletedEventManager ), manager );
        }

        return manager;
      }
    }
  }

  // Copies the state of a grid (expanded details and groups) onto another (the print copy).
  internal sealed class SaveRestoreGlobalStateVisitor
  {
    /// <summary>
    /// restoreDataItemsExpansion is ignored in this stub, and only the context's CurrentItem is
    /// saved and restored; Xceed's visitor also carries the expanded state of groups and details
    /// over to the other grid.
    /// </summary>
    internal SaveRestoreGlobalStateVisitor( bool restoreDataItemsExpansion )
    {
    }

    internal void SaveState( DataGridContext dataGridContext )
    {
      m_current = dataGridContext.CurrentItem;
    }

    internal void RestoreState( DataGridContext dataGridContext )
    {
      dataGridContext.CurrentItem = m_current;
    }

    private object m_current;
  }

  public class GroupGeneratorNode
  {
    internal Group UIGroup { get; set; }
    internal bool IsExpanded { get { return this.UIGroup == null || this.UIGroup.IsExpanded; } }
    internal HeaderFooterGeneratorNode HeaderNode { get; set; }
    internal HeaderFooterGeneratorNode FooterNode { get; set; }
    internal HeaderFooterGeneratorNode GetHeaderNode() { return this.HeaderNode; }
    internal HeaderFooterGeneratorNode GetFooterNode() { return this.FooterNode; }
  }

  // The position of an item in the generator's nodes.
  internal sealed class GeneratorNodeHelper
  {
    internal GeneratorNodeHelper( GroupGeneratorNode node, int index, int sourceDataIndex )
    {
      this.Node = node;
      this.Index = index;
      this.SourceDataIndex = sourceDataIndex;
    }

    internal GroupGeneratorNode Node { get; private set; }
    internal int Index { get; private set; }
    internal int SourceDataIndex { get; private set; }

    /// <summary>
    /// Empty in this stub, so Index keeps the value handed to the constructor; Xceed's helper
    /// recomputes it by walking back over the nodes before Node.
    /// </summary>
    internal void ReverseCalculateIndex()
    {
    }
  }

  internal sealed class StickyContainerGenerated
  {
    internal StickyContainerGenerated( DependencyObject stickyContainer, int index, bool isNewlyRealized )
    {
      this.StickyContainer = stickyContainer;
      this.Index = index;
      this.IsNewlyRealized = isNewlyRealized;
    }

    internal DependencyObject StickyContainer { get; private set; }
    internal int Index { get; private set; }
    internal bool IsNewlyRealized { get; private set; }
  }

  internal interface IDataGridItemContainer
  {
    bool IsRecyclingCandidate { get; set; }
    void PrepareContainer( DataGridContext dataGridContext, object item );
    void ClearContainer();
    void CleanUpOnRemove();
  }

  internal interface ICustomVirtualizingPanel
  {
    void BringIntoView( int index );
  }

  public abstract class DataItemDataProviderBase
  {
    public abstract object Data { get; }
    public bool IsEmpty { get { return this.Data == null || this.Data is EmptyDataItem; } }
  }

  // The item a virtualized list shows while the real one is not fetched yet.
  public sealed class EmptyDataItem
  {
  }

  public class ObservableColumnCollection : ObservableCollection<ColumnBase>
  {
  }

  // A typed view of an untyped list.
  internal sealed class IListWrapper<T> : IEnumerable<T>
  {
    internal IListWrapper( IList list )
    {
      m_list = list;
    }

    public int Count { get { return m_list.Count; } }

    public T this[ int index ] { get { return ( T )m_list[ index ]; } }

    public bool Contains( T item ) { return m_list.Contains( item ); }

    public IEnumerator<T> GetEnumerator() { return m_list.Cast<T>().GetEnumerator(); }

    IEnumerator IEnumerable.GetEnumerator() { return m_list.GetEnumerator(); }

    private readonly IList m_list;
  }

  public class CellValidationError
  {
    public CellValidationError( object ruleInError, Cell cellInError, object errorContent, Exception exception )
    {
      this.RuleInError = ruleInError;
      this.CellInError = cellInError;
      this.ErrorContent = errorContent;
      this.Exception = exception;
    }

    public object RuleInError { get; private set; }
    public Cell CellInError { get; private set; }
    public object ErrorContent { get; private set; }
    public Exception Exception { get; private set; }
  }

  public class TextBlockLite : FrameworkElement
  {
    /// <summary>
    /// A plain property here, and the element draws nothing; in Xceed, Text is a dependency
    /// property that the element renders, so bindings to it take effect.
    /// </summary>
    public string Text { get; set; }
  }

  public class DataGridScrollViewer : ScrollViewer
  {
    internal double SynchronizedScrollViewersWidth { get { return this.ExtentWidth; } }
  }

  public partial class GroupByControl : ItemsControl
  {
  }

  public partial class HierarchicalGroupByControl : ItemsControl
  {
  }

  public partial class GroupNavigationControl : ItemsControl
  {
  }

  // The default editors: one per value type, and the filter cells' templates.
  public static class DefaultCellEditorSelector
  {
    internal static readonly DataTemplate FilterCriterionTextBoxTemplate = new DataTemplate();
    internal static readonly DataTemplate FilterCriterionCheckBoxTemplate = new DataTemplate();
    internal static readonly DataTemplate FilterCriterionForeignKeyComboBoxTemplate = new DataTemplate();
    internal static readonly DataTemplate FilterCriterionForeignKeyTextBoxTemplate = new DataTemplate();

    /// <summary>
    /// This stub ignores dataType and always returns a new, empty CellEditor; Xceed's selector
    /// returns the default editor matching the data type, such as a text box or a check box.
    /// </summary>
    public static CellEditor SelectCellEditor( Type dataType )
    {
      return new CellEditor();
    }
  }

  public class DefaultSpannedCellSelector : SpannedCellSelector
  {
    public DefaultSpannedCellSelector( bool isXpfCompatibilityModeActivated )
    {
    }
  }

  public class DefaultSpannedCellConfigurationSelector : SpannedCellConfigurationSelector
  {
    public DefaultSpannedCellConfigurationSelector( object container )
    {
    }
  }

  // Which columns of a context are fixed (the first FixedColumnCount visible ones) and which scroll.
  internal abstract class TableViewColumnVirtualizationManagerBase : ColumnVirtualizationManager
  {
    protected TableViewColumnVirtualizationManagerBase( DataGridContext dataGridContext )
    {
      this.DataGridContext = dataGridContext;
    }

    internal DataGridContext DataGridContext { get; private set; }

    private IEnumerable<ColumnBase> VisibleColumns
    {
      get
      {
        return this.DataGridContext.Columns.Where( c => c.Visible ).OrderBy( c => c.VisiblePosition );
      }
    }

    internal ICollection<ColumnBase> FixedFieldNames
    {
      get { return this.VisibleColumns.Take( this.DataGridContext.ColumnManager.GetFixedColumnCount() ).ToList(); }
    }

    internal ICollection<ColumnBase> ScrollingFieldNames
    {
      get { return this.VisibleColumns.Skip( this.DataGridContext.ColumnManager.GetFixedColumnCount() ).ToList(); }
    }
  }

  internal sealed class TreeGridViewMasterColumnVirtualizationManager : TableViewColumnVirtualizationManagerBase
  {
    internal TreeGridViewMasterColumnVirtualizationManager( DataGridContext dataGridContext ) : base( dataGridContext ) { }
  }

  internal sealed class TreeGridViewDetailColumnVirtualizationManager : TableViewColumnVirtualizationManagerBase
  {
    internal TreeGridViewDetailColumnVirtualizationManager( DataGridContext dataGridContext ) : base( dataGridContext ) { }
  }

  internal static class PropertyRouteParser
  {
    // A route as text: segments from the root joined by ".", indexers as "[...]".
    internal static string Parse( PropertyRoute route )
    {
      if( route == null )
        return null;

      var current = route.Current;
      string parent = Parse( route.Parent );

      if( current.Type == PropertyRouteSegmentType.Self )
        return parent ?? ".";

      if( current.Type == PropertyRouteSegmentType.Indexer )
        return ( parent ?? string.Empty ) + "[" + current.Name + "]";

      return string.IsNullOrEmpty( parent ) || parent == "." ? current.Name : parent + "." + current.Name;
    }

    internal static PropertyRoute Parse( string path )
    {
      if( string.IsNullOrEmpty( path ) )
        return null;

      if( path == "." )
        return new PropertyRoute( PropertyRouteSegment.Self );

      PropertyRoute route = null;
      int start = 0;
      for( int i = 0; i <= path.Length; i++ )
      {
        if( i < path.Length && path[ i ] != '.' && path[ i ] != '[' )
          continue;

        if( i > start )
          route = PropertyRoute.Combine( new PropertyRouteSegment( PropertyRouteSegmentType.Property, path.Substring( start, i - start ) ), route );

        if( i < path.Length && path[ i ] == '[' )
        {
          int end = path.IndexOf( ']', i );
          if( end < 0 )
            return PropertyRoute.Combine( new PropertyRouteSegment( PropertyRouteSegmentType.Other, path ), null );

          route = PropertyRoute.Combine( new PropertyRouteSegment( PropertyRouteSegmentType.Indexer, path.Substring( i + 1, end - i - 1 ) ), route );
          i = end;
        }

        start = i + 1;
      }

      return route;
    }

    // The route of an item property (its name; a nested property's name holds its path).
    internal static string Parse( DataGridItemPropertyBase itemProperty )
    {
      return ( itemProperty != null ) ? itemProperty.Name : null;
    }
  }

  internal static class ItemsSourceHelper
  {
    internal static DataGridItemPropertyBase GetItemPropertyFromProperty( DataGridItemPropertyCollection itemProperties, string name )
    {
      return ( itemProperties == null ) ? null : itemProperties[ name ];
    }
  }
}

namespace Xceed.Wpf.DataGrid.Print
{
  internal class TableViewPageInfo
  {
    internal TableViewPageInfo( int start, int end, double size )
    {
      this.Start = start;
      this.End = end;
      this.Size = size;
    }

    internal int Start { get; private set; }
    internal int End { get; private set; }
    internal int Length { get { return this.End - this.Start + 1; } }
    internal double Size { get; private set; }
  }

  internal sealed class TableViewFullPageInfo : TableViewPageInfo
  {
    internal TableViewFullPageInfo( int start, int end, double size ) : base( start, end, size ) { }
  }
}

namespace Xceed.Wpf.DataGrid.Export
{
  public class ExportColumn
  {
    internal ExportColumn( Column sourceColumn )
    {
      this.SourceColumn = sourceColumn;
    }

    public Column SourceColumn { get; private set; }
    public string FieldName { get { return this.SourceColumn.FieldName; } }
    public object Title { get { return this.SourceColumn.Title; } }
  }
}
