/*
 * Exposes a data grid cell to UI Automation as a read-only data item that serves the GridItem,
 * TableItem and Value patterns. It keeps the cell's DataGridContext, parent row and parent column
 * in registered automation properties. Initialize fills these from the owning Cell, and
 * OnOwnerPropertyChanged updates them later. Each change callback recomputes the grid position and
 * queues a refresh of the column header items. The position comes from the column's index in
 * VisibleColumns. The header is the matching cell of the first non-merged ColumnManagerRow, found
 * later on the dispatcher. The value is the visible text in the cell's visual tree, joined by
 * single spaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Wpf.Controls;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid.Automation
{
  public class CellAutomationPeer : DataGridElementAutomationPeer, IGridItemProvider, ITableItemProvider, IValueProvider
  {
    /// <summary>
    /// Two callbacks are registered here: OnDataGridContextChanged moves the layout listener and
    /// refreshes position and headers, and OnNotifyDataGridContextChanged raises ContainingGrid
    /// changed for UI Automation clients.
    /// </summary>
    private static readonly DataGridAutomationProperty DataGridContextProperty = DataGridAutomationPropertyManager.Register<DataGridContext>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( true, false ), new DataGridAutomationPropertyChangedCallback( OnDataGridContextChanged ), new DataGridAutomationPropertyChangedCallback( OnNotifyDataGridContextChanged ) ) );
    private static readonly DataGridAutomationProperty RowProperty = DataGridAutomationPropertyManager.Register<Row>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyChangedCallback( OnRowChanged ) ) );
    private static readonly DataGridAutomationProperty ColumnProperty = DataGridAutomationPropertyManager.Register<ColumnBase>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( true, false ), new DataGridAutomationPropertyChangedCallback( OnColumnChanged ) ) );

    /// <summary>
    /// The default of -1 means no row position, and GetCellArea always gives Y = -1, so this code
    /// never sets any other row index.
    /// </summary>
    private static readonly DataGridAutomationProperty RowIndexProperty = DataGridAutomationPropertyManager.Register<int>( -1, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions(
  false, false, GridItemPatternIdentifiers.RowProperty ) ) );

    private static readonly DataGridAutomationProperty RowSpanProperty = DataGridAutomationPropertyManager.Register<int>( 1, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions(
  false, false, GridItemPatternIdentifiers.RowSpanProperty ) ) );

    /// <summary>
    /// The default of -1 matches the fallback GetCellArea returns when the context or column is
    /// missing, or when the column is not in VisibleColumns.
    /// </summary>
    private static readonly DataGridAutomationProperty ColumnIndexProperty = DataGridAutomationPropertyManager.Register<int>( -1, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions(
  true, false, GridItemPatternIdentifiers.ColumnProperty ) ) );

    private static readonly DataGridAutomationProperty ColumnSpanProperty = DataGridAutomationPropertyManager.Register<int>( 1, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions(
  false, false, GridItemPatternIdentifiers.ColumnSpanProperty ) ) );

    /// <summary>
    /// The default is null; ITableItemProvider.GetColumnHeaderItems replaces null with an empty
    /// array, so clients never receive null.
    /// </summary>
    private static readonly DataGridAutomationProperty ColumnHeaderItemsProperty = DataGridAutomationPropertyManager.Register<IRawElementProviderSimple[]>( null, new DataGridAutomationPropertyMetadata(
      new DataGridAutomationPropertyMetadataOptions(
      TableItemPatternIdentifiers.ColumnHeaderItemsProperty ) ) );

    internal const string RowPropertyName = "Row";
    internal const string ColumnPropertyName = "Column";
    /// <summary>
    /// Holds the header refresh that is queued but has not run yet. While it is non-null, further
    /// refresh requests are dropped, so several changes in a row cause only one worker call.
    /// </summary>
    private DispatcherOperation m_refreshColumnHeaderItemsOperation;

    public CellAutomationPeer( Cell owner )
      : base( owner )
    {
    }

    protected DataGridContext DataGridContext
    {
      get
      {
        // Reading the context, row or column first calls EnsureInitialized, because Initialize is
        // where these values are first copied from the owning Cell.
        this.EnsureInitialized();
        return ( DataGridContext )this.GetValue( CellAutomationPeer.DataGridContextProperty );
      }
      private set
      {
        this.SetValue( CellAutomationPeer.DataGridContextProperty, value );
      }
    }

    protected virtual void OnDataGridContextChanged( DataGridContext oldValue, DataGridContext newValue )
    {
      ColumnHierarchyManager oldColumnManager = ( oldValue != null ) ? oldValue.ColumnManager : null;
      ColumnHierarchyManager newColumnManager = ( newValue != null ) ? newValue.ColumnManager : null;

      // The ColumnsLayoutChanged weak listener is moved only when the column manager really
      // changes. This keeps the peer from being subscribed twice or left attached to a stale
      // manager. OnReceiveWeakEvent answers these events with RefreshArea.
      if( oldColumnManager != newColumnManager )
      {
        if( oldColumnManager != null )
        {
          ColumnsLayoutChangedEventManager.RemoveListener( oldColumnManager, this );
        }

        if( newColumnManager != null )
        {
          ColumnsLayoutChangedEventManager.AddListener( newColumnManager, this );
        }
      }

      this.RefreshArea();
      this.RefreshColumnHeaderItems();
    }

    /// <summary>
    /// Adapts the untyped change arguments to the typed virtual overload; a sender that is not a
    /// CellAutomationPeer is ignored.
    /// </summary>
    private static void OnDataGridContextChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
    {
      CellAutomationPeer peer = sender as CellAutomationPeer;

      if( peer == null )
        return;

      peer.OnDataGridContextChanged( ( DataGridContext )e.OldValue, ( DataGridContext )e.NewValue );
    }

    private static void OnNotifyDataGridContextChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
    {
      CellAutomationPeer peer = sender as CellAutomationPeer;

      if( peer == null )
        return;

      DataGridContext oldDataGridContext = ( DataGridContext )e.OldValue;
      DataGridContext newDataGridContext = ( DataGridContext )e.NewValue;

      // A null context gives a null peer, so the event can report a grid appearing or disappearing
      // as well as one grid replacing another.
      DataGridContextAutomationPeer oldDataGridContextPeer = oldDataGridContext != null ? DataGridContextAutomationPeer.CreatePeerForDataGridContext( oldDataGridContext ) : null;
      DataGridContextAutomationPeer newDataGridContextPeer = newDataGridContext != null ? DataGridContextAutomationPeer.CreatePeerForDataGridContext( newDataGridContext ) : null;

      IRawElementProviderSimple oldContainingGrid = peer.ProviderFromPeer( oldDataGridContextPeer );
      IRawElementProviderSimple newContainingGrid = peer.ProviderFromPeer( newDataGridContextPeer );

      peer.RaisePropertyChangedEvent( GridItemPatternIdentifiers.ContainingGridProperty, oldContainingGrid, newContainingGrid );
    }

    protected Row Row
    {
      get
      {
        this.EnsureInitialized();
        return ( Row )this.GetValue( CellAutomationPeer.RowProperty );
      }
      private set
      {
        this.SetValue( CellAutomationPeer.RowProperty, value );
      }
    }

    protected virtual void OnRowChanged( Row oldValue, Row newValue )
    {
      this.RefreshArea();
      this.RefreshColumnHeaderItems();
    }

    private static void OnRowChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
    {
      CellAutomationPeer peer = sender as CellAutomationPeer;

      if( peer == null )
        return;

      peer.OnRowChanged( ( Row )e.OldValue, ( Row )e.NewValue );
      // After the virtual handler, a property change named "Row" is also reported, so listeners
      // can see the row was reassigned.
      peer.OnPropertyChanged( CellAutomationPeer.RowPropertyName );
    }

    protected ColumnBase Column
    {
      get
      {
        this.EnsureInitialized();
        return ( ColumnBase )this.GetValue( CellAutomationPeer.ColumnProperty );
      }
      private set
      {
        this.SetValue( CellAutomationPeer.ColumnProperty, value );
      }
    }

    protected virtual void OnColumnChanged( ColumnBase oldValue, ColumnBase newValue )
    {
      // The Title listener is removed from the old column before the refreshes and added to the
      // new one after them, so only the current column's Title changes reach OnReceiveWeakEvent.
      if( oldValue != null )
      {
        PropertyChangedEventManager.RemoveListener( oldValue, this, ColumnBase.TitleProperty.Name );
      }

      // The automation ID is refreshed because GetAutomationIdOverride falls back to the column's
      // FieldName.
      this.RefreshAutomationId();
      this.RefreshArea();
      this.RefreshColumnHeaderItems();

      if( newValue != null )
      {
        PropertyChangedEventManager.AddListener( newValue, this, ColumnBase.TitleProperty.Name );
      }
    }

    private static void OnColumnChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
    {
      CellAutomationPeer peer = sender as CellAutomationPeer;

      if( peer == null )
        return;

      peer.OnColumnChanged( ( ColumnBase )e.OldValue, ( ColumnBase )e.NewValue );
      peer.OnPropertyChanged( CellAutomationPeer.ColumnPropertyName );
    }

    /// <summary>
    /// These private wrappers read the stored values without calling EnsureInitialized; the
    /// interface members below call EnsureInitialized before reading the same properties.
    /// </summary>
    private int RowIndex
    {
      get
      {
        return ( int )this.GetValue( CellAutomationPeer.RowIndexProperty );
      }
      set
      {
        this.SetValue( CellAutomationPeer.RowIndexProperty, value );
      }
    }

    private int RowSpan
    {
      get
      {
        return ( int )this.GetValue( CellAutomationPeer.RowSpanProperty );
      }
      set
      {
        this.SetValue( CellAutomationPeer.RowSpanProperty, value );
      }
    }

    private int ColumnIndex
    {
      get
      {
        return ( int )this.GetValue( CellAutomationPeer.ColumnIndexProperty );
      }
      set
      {
        this.SetValue( CellAutomationPeer.ColumnIndexProperty, value );
      }
    }

    private int ColumnSpan
    {
      get
      {
        return ( int )this.GetValue( CellAutomationPeer.ColumnSpanProperty );
      }
      set
      {
        this.SetValue( CellAutomationPeer.ColumnSpanProperty, value );
      }
    }

    private IRawElementProviderSimple[] ColumnHeaderItems
    {
      get
      {
        return ( IRawElementProviderSimple[] )this.GetValue( CellAutomationPeer.ColumnHeaderItemsProperty );
      }
      set
      {
        this.SetValue( CellAutomationPeer.ColumnHeaderItemsProperty, value );
      }
    }

    protected override object GetPatternOverride( PatternInterface patternInterface )
    {
      // The peer itself implements all three interfaces, so it is returned for each supported
      // pattern.
      switch( patternInterface )
      {
        case PatternInterface.GridItem:
        case PatternInterface.TableItem:
        case PatternInterface.Value:
          return this;
      }

      return base.GetPatternOverride( patternInterface );
    }

    protected override AutomationControlType GetAutomationControlTypeOverride()
    {
      return AutomationControlType.DataItem;
    }

    /// <summary>
    /// Sealed so subclasses keep the same rule. An explicit AutomationProperties.Name on the cell
    /// wins. Otherwise the column Title is formatted with the current culture; for example, a Title
    /// of 42 gives "42". With no title the name is empty.
    /// </summary>
    protected sealed override string GetNameOverride()
    {
      string name = AutomationProperties.GetName( this.Owner );

      if( !string.IsNullOrEmpty( name ) )
      {
        return name;
      }

      object columnTitle = this.Column?.Title;

      if( columnTitle != null )
      {
        return string.Format( CultureInfo.CurrentCulture, "{0}", columnTitle );
      }

      return string.Empty;
    }

    protected override string GetItemStatusOverride()
    {
      string itemStatus = base.GetItemStatusOverride();

      if( !string.IsNullOrEmpty( itemStatus ) )
      {
        return itemStatus;
      }

      // The fallback status is the visible column index in invariant text. For example, the third
      // visible column gives "2", and a hidden column gives "-1".
      return this.ColumnIndex.ToString( CultureInfo.InvariantCulture );
    }

    protected override string GetAutomationIdOverride()
    {
      string automationId = base.GetAutomationIdOverride();

      if( !string.IsNullOrEmpty( automationId ) )
      {
        return automationId;
      }

      ColumnBase column = this.Column;

      if( column != null )
      {
        // A column with FieldName "Price" gives "Cell_Price". A base ID that is not empty takes
        // precedence.
        return string.Format( "Cell_{0}", column.FieldName );
      }

      return string.Empty;
    }

    protected override void Initialize()
    {
      base.Initialize();

      Cell cell = ( Cell )this.Owner;

      // Assigning these three properties fires their change callbacks, which already refresh the
      // area and header items.
      this.DataGridContext = DataGridControl.GetDataGridContext( cell );
      this.Row = cell.ParentRow;
      this.Column = cell.ParentColumn;

      // The explicit refreshes after the setters make sure the position and headers are computed
      // during initialization. Extra header requests made while a refresh is already queued are
      // dropped, so only one worker call runs.
      this.RefreshArea();
      this.RefreshColumnHeaderItems();
    }

    protected override void OnOwnerPropertyChanged( PropertyChangedEventArgs e )
    {
      base.OnOwnerPropertyChanged( e );

      Cell cell = ( Cell )this.Owner;

      // A null or empty PropertyName means that every property may have changed, so each matching
      // check also passes in that case and all three values are read again.
      if( string.IsNullOrEmpty( e.PropertyName ) || ( e.PropertyName == DataGridControl.DataGridContextProperty.Name ) )
      {
        this.DataGridContext = DataGridControl.GetDataGridContext( cell );
      }

      if( string.IsNullOrEmpty( e.PropertyName ) || ( e.PropertyName == Cell.ParentRowProperty.Name ) )
      {
        this.Row = cell.ParentRow;
      }

      if( string.IsNullOrEmpty( e.PropertyName ) || ( e.PropertyName == Cell.ParentColumnProperty.Name ) )
      {
        this.Column = cell.ParentColumn;
      }
    }

    protected override bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      bool handled = base.OnReceiveWeakEvent( managerType, sender, e );

      // Title changes refresh the whole peer, because the name is derived from the title. Layout
      // changes only recompute the position. Both cases report the event as handled, and events
      // from other managers return the base result.
      if( typeof( PropertyChangedEventManager ) == managerType )
      {
        if( sender == ( object )this.Column )
        {
          string propertyName = ( ( PropertyChangedEventArgs )e ).PropertyName;

          if( string.IsNullOrEmpty( propertyName ) || ( propertyName == ColumnBase.TitleProperty.Name ) )
          {
            this.RefreshPeer();
          }
        }
      }
      else if( typeof( ColumnsLayoutChangedEventManager ) == managerType )
      {
        this.RefreshArea();
      }
      else
      {
        return handled;
      }

      return true;
    }

    internal virtual Rect GetCellArea()
    {
      DataGridContext dataGridContext = this.DataGridContext;
      ColumnBase column = this.Column;

      if( ( dataGridContext != null ) && ( column != null ) )
      {
        // For example, a column at index 3 in VisibleColumns gives Rect(3, -1, 1, 1). RefreshArea
        // then stores ColumnIndex 3, RowIndex -1, and spans of 1.
        int columnIndex = dataGridContext.VisibleColumns.IndexOf( column );

        if( columnIndex >= 0 )
        {
          return new Rect( columnIndex, -1, 1, 1 );
        }
      }

      return new Rect( -1, -1, 1, 1 );
    }

    internal virtual ColumnManagerCell GetColumnManagerCell()
    {
      // The lookup goes from the context to its first usable ColumnManagerRow, then to that row's
      // automation peer, and then to the cell for this column. A missing link at any step gives
      // null.
      if( this.Column == null )
        return null;

      ColumnManagerRow columnManagerRow = GetColumnManagerRow( this.DataGridContext );

      if( columnManagerRow == null )
        return null;

      // FromElement returns only a peer that already exists, so a header row whose peer has not
      // been created yet gives no header cell.
      RowAutomationPeer rowPeer = UIElementAutomationPeer.FromElement( columnManagerRow ) as RowAutomationPeer;

      if( rowPeer == null )
        return null;

      return rowPeer.GetCell( this.Column ) as ColumnManagerCell;
    }

    internal void RefreshArea()
    {
      Rect area = this.GetCellArea();

      // The rectangle's double values are cast to int. For example, Rect(3, -1, 1, 1) becomes
      // ColumnIndex 3, RowIndex -1, RowSpan 1 and ColumnSpan 1.
      this.RowIndex = ( int )area.Y;
      this.RowSpan = ( int )area.Height;
      this.ColumnIndex = ( int )area.X;
      this.ColumnSpan = ( int )area.Width;
    }

    private void RefreshColumnHeaderItems()
    {
      if( this.m_refreshColumnHeaderItemsOperation != null )
        return;

      // The lookup is deferred to the dispatcher at Send priority, so it runs after the current
      // property changes have been applied.
      this.m_refreshColumnHeaderItemsOperation = this.Dispatcher.BeginInvoke( new Action( this.RefreshColumnHeaderItemsWorker ), DispatcherPriority.Send );
    }

    private void RefreshColumnHeaderItemsWorker()
    {
      // A null field means no refresh is pending, so the call does nothing.
      if( this.m_refreshColumnHeaderItemsOperation == null )
        return;

      // The field is cleared before the lookup, so a change that arrives during or after the work
      // can queue a new refresh.
      this.m_refreshColumnHeaderItemsOperation = null;

      ColumnManagerCell columnManagerCell = GetColumnManagerCell();
      AutomationPeer peer = ( columnManagerCell != null ) ? UIElementAutomationPeer.CreatePeerForElement( columnManagerCell ) : null;
      // When no header cell or peer is found, an empty array is stored instead of null.
      this.ColumnHeaderItems = ( peer != null ) ? new IRawElementProviderSimple[] { this.ProviderFromPeer( peer ) } : new IRawElementProviderSimple[ 0 ];
    }

    private ColumnManagerRow GetColumnManagerRow( DataGridContext dataGridContext )
    {
      if( dataGridContext == null )
        return null;

      // Search order: the view's fixed headers and then fixed footers, but only for a context with
      // no SourceDetailConfiguration. These are followed by the context's own headers and then its
      // footers.
      IEnumerable<DataTemplate> headerTemplates = null;

      if( dataGridContext.SourceDetailConfiguration == null )
      {
        // DetailConfigurations don't have FixedHeaders, so we use the current view instead of the DataGridContext's one.

        Xceed.Wpf.DataGrid.Views.ViewBase view = dataGridContext.DataGridControl.View;

        if( view != null )
        {
          headerTemplates = view.FixedHeaders.Concat( view.FixedFooters );
        }
      }

      if( headerTemplates != null )
      {
        headerTemplates = headerTemplates.Concat( dataGridContext.Headers ).Concat( dataGridContext.Footers );
      }
      else
      {
        headerTemplates = dataGridContext.Headers.Concat( dataGridContext.Footers );
      }

      foreach( DataTemplate headerTemplate in headerTemplates )
      {
        HeaderFooterItem headerFooterItem = dataGridContext.GetContainerFromItem( headerTemplate ) as HeaderFooterItem;

        if( headerFooterItem == null )
          continue;

        ColumnManagerRow columnManagerRow = headerFooterItem.Container as ColumnManagerRow;

        if( columnManagerRow == null )
          continue;

        // Merged column manager rows are skipped, so the first plain ColumnManagerRow in the
        // search order is returned.
        if( columnManagerRow is MergedColumnManagerRow )
          continue;

        return columnManagerRow;
      }

      return null;
    }

    /// <summary>
    /// The text is rebuilt from the visual tree on every call and is not cached.
    /// </summary>
    private string GetText()
    {
      StringBuilder sb = new StringBuilder( 32 );

      this.BuildText( this.Owner, sb );
      return sb.ToString();
    }

    private bool TryGetText( UIElement element, out string text )
    {
      text = null;

      if( element == null )
        return false;

      // The types are checked in a fixed order: TextBlockLite, then TextBlock, then TextBox. The
      // first match supplies the text, even when that text is empty.
      TextBlockLite textBlockLite = element as TextBlockLite ?? null;

      if( textBlockLite != null )
      {
        text = textBlockLite.Text;
        return true;
      }

      TextBlock textBlock = element as TextBlock ?? null;

      if( textBlock != null )
      {
        text = textBlock.Text;
        return true;
      }

      TextBox textBox = element as TextBox ?? null;

      if( textBox != null )
      {
        text = textBox.Text;
        return true;
      }

      return false;
    }

    /// <summary>
    /// A depth-first walk of the visual tree. Invisible elements are skipped along with their whole
    /// subtree. A text element contributes its text and the walk does not go below it. Any other
    /// child is walked into. For example, a TextBlock "12" followed by a TextBox "kg" gives "12
    /// kg".
    /// </summary>
    private void BuildText( DependencyObject element, StringBuilder sb )
    {
      if( element == null )
        return;

      int childCount = VisualTreeHelper.GetChildrenCount( element );

      for( int childIndex = 0; childIndex < childCount; childIndex++ )
      {
        DependencyObject child = VisualTreeHelper.GetChild( element, childIndex );

        if( child is UIElement childElement )
        {
          if( !childElement.IsVisible )
            continue;

          if( this.TryGetText( childElement, out string text ) )
          {
            // Empty text is skipped entirely, so it never adds a doubled or leading space.
            if( string.IsNullOrEmpty( text ) )
              continue;

            if( sb.Length > 0 )
            {
              sb.Append( ' ' );
            }

            sb.Append( text );
            continue;
          }
        }

        this.BuildText( child, sb );
      }
    }

    #region IGridItemProvider Members

    int IGridItemProvider.Column
    {
      get
      {
        this.EnsureInitialized();
        // EnsureInitialized runs first so the stored index reflects the cell's current column
        // before clients read it.
        return ( int )this.GetValue( CellAutomationPeer.ColumnIndexProperty, true );
      }
    }

    int IGridItemProvider.ColumnSpan
    {
      get
      {
        this.EnsureInitialized();
        return ( int )this.GetValue( CellAutomationPeer.ColumnSpanProperty, true );
      }
    }

    IRawElementProviderSimple IGridItemProvider.ContainingGrid
    {
      get
      {
        DataGridContext dataGridContext = this.DataGridContext;
        // The containing grid is the context's peer, or that peer's EventsSource when it has one,
        // so clients see the element that actually raises the grid's events.
        DataGridContextAutomationPeer containingGridPeer = ( dataGridContext != null ) ? DataGridContextAutomationPeer.GetPeerForDataGridContext( dataGridContext ) : null;
        AutomationPeer eventsSource = containingGridPeer;

        if( ( containingGridPeer != null ) && ( containingGridPeer.EventsSource != null ) )
        {
          eventsSource = containingGridPeer.EventsSource;
        }

        return this.ProviderFromPeer( eventsSource );
      }
    }

    int IGridItemProvider.Row
    {
      get
      {
        this.EnsureInitialized();
        return ( int )this.GetValue( CellAutomationPeer.RowIndexProperty, true );
      }
    }

    int IGridItemProvider.RowSpan
    {
      get
      {
        this.EnsureInitialized();
        return ( int )this.GetValue( CellAutomationPeer.RowSpanProperty, true );
      }
    }

    #endregion

    #region ITableItemProvider Members

    IRawElementProviderSimple[] ITableItemProvider.GetColumnHeaderItems()
    {
      // Before the first header refresh has run, the stored value is null, so an empty array is
      // returned instead.
      return this.ColumnHeaderItems ?? new IRawElementProviderSimple[ 0 ];
    }

    IRawElementProviderSimple[] ITableItemProvider.GetRowHeaderItems()
    {
      // Row headers are not exposed; the result is always an empty array.
      return new IRawElementProviderSimple[ 0 ];
    }

    #endregion

    #region IValueProvider Members

    bool IValueProvider.IsReadOnly
    {
      get
      {
        // The value is always read-only, so UI Automation clients should not call SetValue; it
        // always throws NotSupportedException.
        return true;
      }
    }

    void IValueProvider.SetValue( string value )
    {
      throw new NotSupportedException( "Value is read only." );
    }

    string IValueProvider.Value
    {
      get
      {
        // Each read walks the cell's current visual tree, so the result reflects the text as it is
        // displayed at that moment.
        this.EnsureInitialized();
        return this.GetText();
      }
    }

    #endregion
  }
}
