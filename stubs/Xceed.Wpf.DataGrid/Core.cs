// Stand-in: the grid core that 029 builds on (control, contexts, columns, rows, cells, groups, headers and
// footers). Plain: properties store their values, rows make one cell per visible column, the control makes
// DataRows for its items; no virtualization, no cell editing chrome, no selection or navigation logic.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Utils.Collections;
using Xceed.Wpf.DataGrid.Automation;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public partial class DataGridControl : ItemsControl, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );
      this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( e.Property.Name ) );

      // SelectionModeToUse follows SelectionMode; its listeners (the context's automation peer) ask for it by name.
      if( e.Property == SelectionModeProperty )
        this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( nameof( this.SelectionModeToUse ) ) );
    }

    // A grid laid out by view (the printing copy of a grid).
    internal DataGridControl( ViewBase view )
      : this()
    {
      this.View = view;
    }

    public static readonly DependencyProperty AllowUIAutomationProperty = DependencyProperty.Register( "AllowUIAutomation", typeof( bool ), typeof( DataGridControl ), new PropertyMetadata( true ) );
    public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register( "SelectionMode", typeof( SelectionMode ), typeof( DataGridControl ), new PropertyMetadata( SelectionMode.Extended ) );
    internal static readonly DependencyPropertyKey DetailConfigurationPropertyKey = DependencyProperty.RegisterAttachedReadOnly( "DetailConfiguration",
      typeof( DetailConfiguration ), typeof( DataGridControl ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits ) );
    public static readonly DependencyProperty DetailConfigurationProperty = DetailConfigurationPropertyKey.DependencyProperty;
    internal static readonly DependencyProperty ContainerProperty = DependencyProperty.RegisterAttached( "Container", typeof( DependencyObject ), typeof( DataGridControl ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits ) );
    internal static readonly DependencyProperty SpannedCellManagerProperty = DependencyProperty.RegisterAttached( "SpannedCellManager", typeof( SpannedCellManager ), typeof( DataGridControl ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits ) );

    internal static readonly Size DefaultPrintPageSize = new Size( 816d, 1056d );

    public bool AllowUIAutomation
    {
      get { return ( bool )GetValue( AllowUIAutomationProperty ); }
      set { SetValue( AllowUIAutomationProperty, value ); }
    }

    public SelectionMode SelectionMode
    {
      get { return ( SelectionMode )GetValue( SelectionModeProperty ); }
      set { SetValue( SelectionModeProperty, value ); }
    }

    internal SelectionMode SelectionModeToUse { get { return this.SelectionMode; } }
    public TimeSpan AsyncDataRetrievalTimeout { get; set; }
    public bool AutoCreateColumns { get; set; } = true;
    public bool AutoCreateDetailConfigurations { get; set; }
    public DefaultDetailConfiguration DefaultDetailConfiguration { get; set; }
    public GroupConfiguration DefaultGroupConfiguration { get; set; }
    public GroupConfigurationSelector GroupConfigurationSelector { get; set; }
    public NavigationBehavior NavigationBehavior { get; set; }
    public bool ReadOnly { get; set; }
    public object SelectedItem { get; set; }
    // The print view the grid prints with (a PrintTableView unless set).
    public Xceed.Wpf.DataGrid.Views.PrintViewBase PrintView { get; set; }

    internal DocumentPaginator DocumentPaginator
    {
      get
      {
        return m_paginator ?? ( m_paginator = new Xceed.Wpf.DataGrid.Print.DataGridPaginator( this, this.PrintView ?? new PrintTableView() ) );
      }
    }

    private DocumentPaginator m_paginator;
    internal Panel FixedHeadersHostPanel { get; set; }
    internal Panel FixedFootersHostPanel { get; set; }
    internal ScrollViewer ScrollViewer { get; set; }
    internal SelectionManager SelectionChangerManager { get; } = new SelectionManager();

    public static DetailConfiguration GetDetailConfiguration( DependencyObject obj )
    {
      return ( DetailConfiguration )obj.GetValue( DetailConfigurationProperty );
    }

    internal static FrameworkElement GetContainer( DependencyObject obj )
    {
      return obj.GetValue( ContainerProperty ) as FrameworkElement;
    }

    internal static SpannedCellManager GetSpannedCellManager( DependencyObject obj )
    {
      return ( SpannedCellManager )obj.GetValue( SpannedCellManagerProperty );
    }

    internal void BringItemIntoViewHelper( DataGridContext dataGridContext, object item )
    {
      this.BringItemIntoView( item );
    }

    internal void PrepareItemContainer( DependencyObject container, object item )
    {
      this.PrepareContainerForItemOverride( container, item );
    }

    internal void CleanUpAfterUnload()
    {
      this.ItemsSource = null;
    }

    internal void RemovePrintViewFromLogicalTree( ViewBase view )
    {
      this.RemoveLogicalChild( view );
    }

    internal void ShowWaitCursor()
    {
      Mouse.OverrideCursor = Cursors.Wait;
    }

    internal void HideWaitCursor()
    {
      Mouse.OverrideCursor = null;
    }

    public static readonly DependencyProperty ViewProperty = DependencyProperty.Register( "View", typeof( ViewBase ), typeof( DataGridControl ),
      new FrameworkPropertyMetadata( null, OnViewChanged ) );

    public static readonly DependencyProperty ItemsSourceNameProperty = DependencyProperty.Register( "ItemsSourceName", typeof( object ), typeof( DataGridControl ) );

    internal static readonly DependencyPropertyKey ParentDataGridControlPropertyKey = DependencyProperty.RegisterAttachedReadOnly( "ParentDataGridControl",
      typeof( DataGridControl ), typeof( DataGridControl ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits ) );
    public static readonly DependencyProperty ParentDataGridControlProperty = ParentDataGridControlPropertyKey.DependencyProperty;

    internal static readonly DependencyPropertyKey DataGridContextPropertyKey = DependencyProperty.RegisterAttachedReadOnly( "DataGridContext",
      typeof( DataGridContext ), typeof( DataGridControl ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits ) );
    public static readonly DependencyProperty DataGridContextProperty = DataGridContextPropertyKey.DependencyProperty;

    // Styled by its own type (Generic.xaml's template holds the header and footer panels); a source that is not
    // a collection view is viewed through a DataGridCollectionView, whose item properties filter it.
    static DataGridControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( DataGridControl ), new FrameworkPropertyMetadata( typeof( DataGridControl ) ) );
      ItemsSourceProperty.OverrideMetadata( typeof( DataGridControl ), new FrameworkPropertyMetadata( null,
        ( d, value ) => ( value == null || value is ICollectionView ) ? value : new DataGridCollectionView( ( IEnumerable )value ) ) );
    }

    public DataGridControl()
    {
      Licenser.VerifyLicense();

      m_columns = new ColumnCollection( this, null );
      m_dataGridContext = new DataGridContext( this, null, null, m_columns );
      this.SetValue( ParentDataGridControlPropertyKey, this );
      this.SetValue( DataGridContextPropertyKey, m_dataGridContext );
      this.View = new TableView();
    }

    public ViewBase View
    {
      get { return ( ViewBase )GetValue( ViewProperty ); }
      set { SetValue( ViewProperty, value ); }
    }

    public ColumnCollection Columns { get { return m_columns; } }

    public ReadOnlyColumnCollection VisibleColumns { get { return m_dataGridContext.VisibleColumns; } }

    public DataGridContext DataGridContext { get { return m_dataGridContext; } }

    public DetailConfigurationCollection DetailConfigurations { get; } = new DetailConfigurationCollection();

    internal SearchingManager SearchingManager
    {
      get
      {
        return m_searchingManager ?? ( m_searchingManager = new SearchingManager( this ) );
      }
    }

    public object CurrentItem
    {
      get { return m_dataGridContext.CurrentItem; }
      set { m_dataGridContext.CurrentItem = value; }
    }

    public ColumnBase CurrentColumn
    {
      get { return m_dataGridContext.CurrentColumn; }
      set { m_dataGridContext.CurrentColumn = value; }
    }

    public IList SelectedItems { get { return ( IList )m_dataGridContext.SelectedItems; } }

    public bool IsBeingEdited { get; internal set; }

    internal CustomItemContainerGenerator CustomItemContainerGenerator
    {
      get
      {
        return m_generator ?? ( m_generator = new CustomItemContainerGenerator( this ) );
      }
    }

    internal DataGridItemsHost ItemsHost { get; set; }

    public static DataGridContext GetDataGridContext( DependencyObject obj )
    {
      return ( obj == null ) ? null : ( DataGridContext )obj.GetValue( DataGridContextProperty );
    }

    internal static void SetDataGridContext( DependencyObject obj, DataGridContext value )
    {
      obj.SetValue( DataGridContextPropertyKey, value );
    }

    public static DataGridControl GetParentDataGridControl( DependencyObject obj )
    {
      return ( obj == null ) ? null : ( DataGridControl )obj.GetValue( ParentDataGridControlProperty );
    }

    internal ViewBase GetView()
    {
      return this.View;
    }

    public object GetItemFromContainer( DependencyObject container )
    {
      return m_dataGridContext.GetItemFromContainer( container );
    }

    public DependencyObject GetContainerFromItem( object item )
    {
      return this.ItemContainerGenerator.ContainerFromItem( item );
    }

    /// <summary>
    /// Does nothing when the item has no generated container, while the library scrolls an item
    /// that is not yet realized into view.
    /// </summary>
    public void BringItemIntoView( object item )
    {
      var element = this.GetContainerFromItem( item ) as FrameworkElement;
      if( element != null )
        element.BringIntoView();
    }

    // Shows the print preview of the grid in a window (029's PrintPreviewWindow).
    public void ShowPrintPreviewWindow()
    {
      using( var window = new Xceed.Wpf.DataGrid.Print.PrintPreviewWindow( new Xceed.Wpf.DataGrid.Print.PrintPreviewControl() ) )
      {
        window.InitializePrintPreviewControl( this, this.Name, true, null, false, null );
        window.ShowDialog();
      }
    }

    public void Print( string documentName, bool showPrintDialog )
    {
      using( var printManager = new Xceed.Wpf.DataGrid.Print.PrintManager() )
      {
        printManager.Print( this, documentName, showPrintDialog, null, false, null );
      }
    }

    /// <summary>
    /// Only clears IsBeingEdited in this stub; the library also commits the edited row's values to
    /// its source.
    /// </summary>
    public void EndEdit() { this.IsBeingEdited = false; }

    // Column changes made inside are laid out once, at the end.
    internal IDisposable DeferColumnsUpdate()
    {
      return m_dataGridContext.ColumnManager.DeferUpdate();
    }

    internal AdornerDecorator DragDropAdornerDecorator { get; set; }

    internal int GetIndexFromContainer( DependencyObject container )
    {
      return this.ItemContainerGenerator.IndexFromContainer( container );
    }
    /// <summary>
    /// Only clears IsBeingEdited in this stub; the library also rolls back the edited row's values.
    /// </summary>
    public void CancelEdit() { this.IsBeingEdited = false; }

    protected override DependencyObject GetContainerForItemOverride()
    {
      return new DataRow();
    }

    protected override bool IsItemItsOwnContainerOverride( object item )
    {
      return item is Row;
    }

    protected override void PrepareContainerForItemOverride( DependencyObject element, object item )
    {
      base.PrepareContainerForItemOverride( element, item );

      var row = element as Row;
      if( row != null )
        row.PrepareContainerForItem( m_dataGridContext, item );
    }

    protected override void ClearContainerForItemOverride( DependencyObject element, object item )
    {
      var row = element as Row;
      if( row != null )
        row.ClearContainerForItem();

      base.ClearContainerForItemOverride( element, item );
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new DataGridControlAutomationPeer( this );
    }

    private static void OnViewChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var grid = ( DataGridControl )sender;
      var view = e.NewValue as ViewBase;
      if( view != null )
        view.SetParentDataGridControl( grid );

      foreach( var templates in GetHeadersFooters( e.OldValue as ViewBase ) )
        templates.CollectionChanged -= grid.OnHeadersFootersChanged;

      foreach( var templates in GetHeadersFooters( view ) )
        templates.CollectionChanged += grid.OnHeadersFootersChanged;

      grid.OnHeadersFootersChanged( null, null );
      grid.ViewChanged?.Invoke( grid, EventArgs.Empty );
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      this.ScrollViewer = this.GetTemplateChild( "PART_ScrollViewer" ) as ScrollViewer;
      this.FixedHeadersHostPanel = this.GetTemplateChild( "PART_FixedHeadersHostPanel" ) as Panel;
      this.FixedFootersHostPanel = this.GetTemplateChild( "PART_FixedFootersHostPanel" ) as Panel;
      this.OnHeadersFootersChanged( null, null );
    }

    // The view's fixed headers, headers, footers and fixed footers, in that order.
    private static IEnumerable<ObservableCollection<DataTemplate>> GetHeadersFooters( ViewBase view )
    {
      return ( view == null ) ? Enumerable.Empty<ObservableCollection<DataTemplate>>() : new[] { view.FixedHeaders, view.Headers, view.Footers, view.FixedFooters };
    }

    // Each template of the view's headers and footers is shown by a HeaderFooterItem in its panel of the grid's
    // template (which prepares the row the template makes).
    private void OnHeadersFootersChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      var panels = new[] { this.FixedHeadersHostPanel, this.GetTemplateChild( "PART_HeadersHostPanel" ) as Panel, this.GetTemplateChild( "PART_FootersHostPanel" ) as Panel, this.FixedFootersHostPanel };
      var templates = GetHeadersFooters( this.View ).ToList();
      for( int i = 0; i < panels.Length; i++ )
      {
        if( panels[ i ] == null )
          continue;

        panels[ i ].Children.Clear();
        foreach( var template in ( i < templates.Count ) ? templates[ i ] : Enumerable.Empty<DataTemplate>() )
          panels[ i ].Children.Add( new HeaderFooterItem { ContentTemplate = template } );
      }
    }

    internal event EventHandler ViewChanged;
    internal event EventHandler ItemsSourceChangeCompleted;

    protected override void OnItemsSourceChanged( IEnumerable oldValue, IEnumerable newValue )
    {
      base.OnItemsSourceChanged( oldValue, newValue );
      this.ItemsSourceChangeCompleted?.Invoke( this, EventArgs.Empty );
    }

    public event EventHandler<DataGridSelectionChangingEventArgs> SelectionChanging;
    public event EventHandler<DataGridSelectionChangedEventArgs> SelectionChanged;

    private readonly ColumnCollection m_columns;
    private readonly DataGridContext m_dataGridContext;
    private CustomItemContainerGenerator m_generator;
    private SearchingManager m_searchingManager;
  }

  // The grid's search (029's SearchControl drives it): SearchText is looked for in the cells' text, NextOrPrevious
  // makes the next or previous matching item current.
  internal sealed class SearchingManager
  {
    internal SearchingManager( DataGridControl dataGridControl )
    {
      m_dataGridControl = dataGridControl;
    }

    internal SearchControl SearchControl { get; set; }

    internal string SearchText { get; set; }

    internal double StartDelay { get; private set; }

    internal void SetStartDelay( double delay )
    {
      this.StartDelay = delay;
    }

    // The text changed: the search starts over from the current item.
    internal void StartOrRestartSearch( string text, bool hasSearchText )
    {
      this.SearchText = hasSearchText ? text : string.Empty;
      if( hasSearchText )
        this.NextOrPrevious( true );
    }

    internal object NextOrPrevious( bool forward )
    {
      var items = m_dataGridControl.Items.Cast<object>().ToList();
      string text = this.SearchText;
      if( items.Count == 0 || string.IsNullOrEmpty( text ) )
        return null;

      int start = items.IndexOf( m_dataGridControl.CurrentItem );
      for( int step = 1; step <= items.Count; step++ )
      {
        int index = ( ( start + ( forward ? step : -step ) ) % items.Count + items.Count ) % items.Count;
        var item = items[ index ];
        if( m_dataGridControl.Columns.Any( column => Contains( column.GetCellValue( item ), text ) ) )
        {
          m_dataGridControl.CurrentItem = item;
          m_dataGridControl.BringItemIntoView( item );
          return item;
        }
      }

      return null;
    }

    // Clears the search; close also detaches the search control.
    internal void ResetOrClose( bool reset, bool close )
    {
      if( reset )
        this.SearchText = string.Empty;

      if( close )
        this.SearchControl = null;
    }

    private static bool Contains( object value, string text )
    {
      return ( value != null ) && ( Convert.ToString( value, CultureInfo.CurrentCulture ).IndexOf( text, StringComparison.CurrentCultureIgnoreCase ) >= 0 );
    }

    private readonly DataGridControl m_dataGridControl;
  }
}
