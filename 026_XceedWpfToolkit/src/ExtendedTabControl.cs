/*
 * Extends TabControl with add, remove, previous and next commands, a drop-down list of tab
 * headers, drag reordering of tabs, and content caching through the CacheTabControl attached
 * property. Scrolling is done by collapsing tab containers rather than by moving a scroll offset.
 * _scrollIndex and _lastVisibleTabIndex bound the visible run, and the layout methods grow or
 * shrink that run to fit the ScrollViewer's size. OnItemsChanged records the kind of collection
 * change in _collectionChangedAction, then UpdateTabItems queues UpdateTabPanelLayout on the
 * dispatcher; that method picks the width-based or height-based algorithm, and the width-based one
 * resets the action to None. After a layout pass, the container list and its first and last
 * visible indexes are saved, and the next Add, Insert or Remove starts from that saved state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit.Core.UIAutomation;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.Core;


namespace Xceed.Wpf.Toolkit
{
  [TemplatePart( Name = PART_SelectedContentHost, Type = typeof( ContentPresenter ) )]
  [TemplatePart( Name = PART_ScrollViewerPanel, Type = typeof( ScrollViewer ) )]
  [TemplatePart( Name = PART_TabPanel, Type = typeof( TabPanel ) )]
  [TemplatePart( Name = PART_TabList, Type = typeof( ComboBox ) )]
  public partial class ExtendedTabControl : TabControl
  {
    #region UI Parts private fields

    /// <summary>
    /// OnApplyTemplate looks up the last three names in the template. When a part is absent, its
    /// field stays null and the code that uses it returns early or skips wiring.
    /// </summary>
    private const string PART_SelectedContentHost = "PART_SelectedContentHost";
    private const string PART_ScrollViewerPanel = "PART_ScrollViewerPanel";
    private const string PART_TabPanel = "PART_TabPanel";
    private const string PART_TabList = "PART_TabList";
    private ComboBox _tabListComboBox;
    private ScrollViewer _scrollViewer;
    private TabPanel _tabPanel;

    #endregion UI Parts private fields
    #region Internal and Private fields

    /// <summary>
    /// Index in Items of the first visible tab; _lastVisibleTabIndex is the last one. Tabs outside
    /// this range are collapsed. Both are recomputed from container visibility after most layout
    /// changes, and FindIndex makes them -1 when no tab is visible.
    /// </summary>
    private int _scrollIndex;
    /// <summary>
    /// Set whenever _tabListValues is rebuilt, so the next drop-down open hands the new list to the
    /// combo box.
    /// </summary>
    private bool _newTabList;
    private int _lastVisibleTabIndex;
    /// <summary>
    /// Space available for tabs, read from the ScrollViewer's ActualWidth or ActualHeight at layout
    /// time.
    /// </summary>
    private double _tabPanelAllocatedWidth;
    private double _tabPanelAllocatedHeight;

    private ObservableCollection<string> _tabListValues;
    /// <summary>
    /// Mouse position at left button down, relative to the root element; MouseMove measures the
    /// drag distance from it.
    /// </summary>
    private Point _startPoint;
    /// <summary>
    /// True while DoDragDrop runs. UpdateTabItems and the MoveOrReplace layout case do nothing
    /// while it is set, because DragOver updates indexes and the header list itself after each
    /// swap.
    /// </summary>
    private bool _isDragging;
    /// <summary>
    /// Becomes true once the pointer is inside the dragged tab's bounds, or after an auto-scroll
    /// step. DragOver resets it after each reorder, so no further reorder happens until the pointer
    /// is over the moved tab again.
    /// </summary>
    private bool _isMouseOverDraggingItem;
    /// <summary>
    /// Items from the last Add or Remove notification, read later by the deferred layout pass.
    /// </summary>
    private IList _itemsToAdd;
    private IList _itemsToRemove;

    /// <summary>
    /// Selected index read right after a removal; -1 means the selected tab was removed.
    /// _previousSelectedTabIndex is the last recorded selected index, and is null before any
    /// selection or after every tab has been removed.
    /// </summary>
    private int _currentSelectedTabIndex;
    private int? _previousSelectedTabIndex;

    /// <summary>
    /// Visible range read from the saved snapshot. ResetVisibleIndexes and ResetVisibleTabItems
    /// reapply it before a change is laid out.
    /// </summary>
    private int _previousFirstVisibleTabItemIndex;
    private int _previousLastVisibleTabItemIndex;

    /// <summary>
    /// Containers in Items order as of the last save. Its Count is the item count before an Add,
    /// which tells the Add case which indexes are new.
    /// </summary>
    private List<TabItem> _previousTabItemsCollection;

    /// <summary>
    /// Set by OnItemsChanged or ExecuteRemoveTab, read by the deferred horizontal layout, and reset
    /// to None at the end of that layout.
    /// </summary>
    private CollectionChangedAction _collectionChangedAction;

    /// <summary>
    /// Set only for the duration of a SizeChanged-driven layout, which skips the height-based pass.
    /// </summary>
    private bool _isSizeChanged;

    /// <summary>
    /// Milliseconds ScrollTo blocks the calling thread before each auto-scroll step during a drag.
    /// </summary>
    private const int _scrollDelay = 300;

    #endregion Internal and Private fields

    #region Properties and Dependency properties

    #region CachedContentTemplate

    /// <summary>
    /// Becomes the ContentTemplate of each cache wrapper when the wrapper is first built. Changing
    /// it later does not affect wrappers already built.
    /// </summary>
    public DataTemplate CachedContentTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( CachedContentTemplateProperty );
      }
      set
      {
        SetValue( CachedContentTemplateProperty, value );
      }
    }

    public static readonly DependencyProperty CachedContentTemplateProperty = DependencyProperty.Register( "CachedContentTemplate", typeof( DataTemplate ), typeof( ExtendedTabControl ), new UIPropertyMetadata( null ) );

    #endregion CachedContentTemplate

    #region CacheTabControl

    /// <summary>
    /// Set on a Decorator, typically in the template, to make it the host that shows the selected
    /// tab's cached content.
    /// </summary>
    public static ExtendedTabControl GetCacheTabControl( DependencyObject obj )
    {
      return ( ExtendedTabControl )obj.GetValue( CacheTabControlProperty );
    }

    public static void SetCacheTabControl( DependencyObject obj, ExtendedTabControl value )
    {
      obj.SetValue( CacheTabControlProperty, value );
    }

    public static readonly DependencyProperty CacheTabControlProperty =
        DependencyProperty.RegisterAttached( "CacheTabControl", typeof( ExtendedTabControl ), typeof( ExtendedTabControl ), new UIPropertyMetadata( null, OnCacheTabControlPropertyChanged ) );

    /// <summary>
    /// Ignores targets that are not Decorators and values that are cleared. The first Decorator
    /// creates the manager and stores it on the control; a later Decorator takes over hosting from
    /// the old one. In both cases the current selection is shown at once, because no
    /// SelectionChanged may follow.
    /// </summary>
    private static void OnCacheTabControlPropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
    {
      if( !( obj is Decorator decorator ) )
        return;

      if( !( args.NewValue is ExtendedTabControl extendedTabControl ) )
        return;

      if( extendedTabControl.CacheContentManager is not ExtendedTabControlCacheContentManager cacheContentManager )
      {
        cacheContentManager = new ExtendedTabControlCacheContentManager( extendedTabControl, decorator );
        extendedTabControl.CacheContentManager = cacheContentManager;
      }
      else
      {
        cacheContentManager.ReplaceDecorator( decorator );
      }

      cacheContentManager.UpdateSelectedTabItemCacheContent( extendedTabControl.SelectedItem );
    }

    #endregion CacheTabControl

    #region CacheTabItems

    public bool CacheTabItems
    {
      get
      {
        return ( bool )GetValue( CacheTabItemsProperty );
      }
      set
      {
        SetValue( CacheTabItemsProperty, value );
      }
    }

    public static readonly DependencyProperty CacheTabItemsProperty = DependencyProperty.Register( "CacheTabItems", typeof( bool ), typeof( ExtendedTabControl ), new PropertyMetadata( false ) );
    #endregion CacheTabItems

    #region PreviousNextButtonsPosition

    public PreviousNextButtonsPosition PreviousNextButtonsPosition
    {
      get
      {
        return ( PreviousNextButtonsPosition )GetValue( PreviousNextButtonsPositionProperty );
      }
      set
      {
        SetValue( PreviousNextButtonsPositionProperty, value );
      }
    }

    public static readonly DependencyProperty PreviousNextButtonsPositionProperty = DependencyProperty.Register( "PreviousNextButtonsPosition", typeof( PreviousNextButtonsPosition ), typeof( ExtendedTabControl ), new UIPropertyMetadata( PreviousNextButtonsPosition.AfterTabItems ) );

    #endregion PreviousNextButtonsPosition

    #region AddButtonStyle

    public Style AddButtonStyle
    {
      get
      {
        return ( Style )GetValue( AddButtonStyleProperty );
      }
      set
      {
        SetValue( AddButtonStyleProperty, value );
      }
    }

    public static readonly DependencyProperty AddButtonStyleProperty =
        DependencyProperty.Register( "AddButtonStyle", typeof( Style ), typeof( ExtendedTabControl ), new PropertyMetadata( null ) );

    #endregion AddButtonStyle

    #region NextButtonStyle

    public Style NextButtonStyle
    {
      get
      {
        return ( Style )GetValue( NextButtonStyleProperty );
      }
      set
      {
        SetValue( NextButtonStyleProperty, value );
      }
    }

    public static readonly DependencyProperty NextButtonStyleProperty = DependencyProperty.Register( "NextButtonStyle", typeof( Style ), typeof( ExtendedTabControl ), new PropertyMetadata( null ) );

    #endregion NextButtonStyle

    #region PreviousButtonStyle

    public Style PreviousButtonStyle
    {
      get
      {
        return ( Style )GetValue( PreviousButtonStyleProperty );
      }
      set
      {
        SetValue( PreviousButtonStyleProperty, value );
      }
    }

    public static readonly DependencyProperty PreviousButtonStyleProperty = DependencyProperty.Register( "PreviousButtonStyle", typeof( Style ), typeof( ExtendedTabControl ), new PropertyMetadata( null ) );

    #endregion PreviousButtonStyle

    #region RemoveButtonStyle

    public Style RemoveButtonStyle
    {
      get
      {
        return ( Style )GetValue( RemoveButtonStyleProperty );
      }
      set
      {
        SetValue( RemoveButtonStyleProperty, value );
      }
    }

    public static readonly DependencyProperty RemoveButtonStyleProperty = DependencyProperty.Register( "RemoveButtonStyle", typeof( Style ), typeof( ExtendedTabControl ), new PropertyMetadata( null ) );

    #endregion RemoveButtonStyle

    #region ShowAddButton

    public bool ShowAddButton
    {
      get
      {
        return ( bool )GetValue( ShowAddButtonProperty );
      }
      set
      {
        SetValue( ShowAddButtonProperty, value );
      }
    }

    public static readonly DependencyProperty ShowAddButtonProperty =
        DependencyProperty.Register( "ShowAddButton", typeof( bool ), typeof( ExtendedTabControl ), new UIPropertyMetadata( true ) );

    #endregion ShowAddButton

    #region ShowDropListButton

    public bool ShowDropListButton
    {
      get
      {
        return ( bool )GetValue( ShowDropListButtonProperty );
      }
      set
      {
        SetValue( ShowDropListButtonProperty, value );
      }
    }

    public static readonly DependencyProperty ShowDropListButtonProperty = DependencyProperty.Register( "ShowDropListButton", typeof( bool ), typeof( ExtendedTabControl ), new PropertyMetadata( true ) );

    #endregion ShowDropListButton

    #region ShowPrevNextButtons

    public bool ShowPrevNextButtons
    {
      get
      {
        return ( bool )GetValue( ShowPrevNextButtonsProperty );
      }
      set
      {
        SetValue( ShowPrevNextButtonsProperty, value );
      }
    }

    public static readonly DependencyProperty ShowPrevNextButtonsProperty = DependencyProperty.Register( "ShowPrevNextButtons", typeof( bool ), typeof( ExtendedTabControl ), new PropertyMetadata( true, ShowPrevNextButtonsPropertyChanged ) );

    private static void ShowPrevNextButtonsPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ExtendedTabControl extendedTabControl = ( ( ExtendedTabControl )d );
      if( extendedTabControl != null )
      {
        extendedTabControl.OnShowPrevNextButtonsChanged( ( bool )e.OldValue, ( bool )e.NewValue );
      }
    }

    #region ShowPrevNextButtonsInternal

    /// <summary>
    /// Effective state of the previous/next buttons: true only when ShowPrevNextButtons is true and
    /// at least one tab is collapsed or hidden. HideOrShowPrevNextButtons computes it, and the
    /// private setter keeps callers from setting it.
    /// </summary>
    internal bool ShowPrevNextButtonsInternal
    {
      get
      {
        return ( bool )GetValue( ShowPrevNextButtonsInternalProperty );
      }
      private set
      {
        SetValue( ShowPrevNextButtonsInternalProperty, value );
      }
    }

    internal static readonly DependencyProperty ShowPrevNextButtonsInternalProperty = DependencyProperty.Register( "ShowPrevNextButtonsInternal", typeof( bool ), typeof( ExtendedTabControl ), new PropertyMetadata( true ) );

    #endregion ShowPrevNextButtonsInternal

    #endregion ShowPrevNextButtons

    #region ShowRemoveButton

    public bool ShowRemoveButton
    {
      get
      {
        return ( bool )GetValue( ShowRemoveButtonProperty );
      }
      set
      {
        SetValue( ShowRemoveButtonProperty, value );
      }
    }

    public static readonly DependencyProperty ShowRemoveButtonProperty =
        DependencyProperty.Register( "ShowRemoveButton", typeof( bool ), typeof( ExtendedTabControl ), new UIPropertyMetadata( true ) );

    #endregion ShowRemoveButton

    #region TabsMinHeight

    /// <summary>
    /// The four tab size limits are registered without metadata, so each defaults to 0.0.
    /// </summary>
    public double TabsMinHeight
    {
      get { return ( double )GetValue( TabsMinHeightProperty ); }
      set { SetValue( TabsMinHeightProperty, value ); }
    }

    public static readonly DependencyProperty TabsMinHeightProperty =
        DependencyProperty.Register( "TabsMinHeight", typeof( double ), typeof( ExtendedTabControl ) );

    #endregion TabsMinHeight

    #region TabsMaxHeight

    public double TabsMaxHeight
    {
      get { return ( double )GetValue( TabsMaxHeightProperty ); }
      set { SetValue( TabsMaxHeightProperty, value ); }
    }

    public static readonly DependencyProperty TabsMaxHeightProperty =
        DependencyProperty.Register( "TabsMaxHeight", typeof( double ), typeof( ExtendedTabControl ) );

    #endregion TabsMaxHeight

    #region TabsMinWidth

    public double TabsMinWidth
    {
      get { return ( double )GetValue( TabsMinWidthProperty ); }
      set { SetValue( TabsMinWidthProperty, value ); }
    }

    public static readonly DependencyProperty TabsMinWidthProperty =
        DependencyProperty.Register( "TabsMinWidth", typeof( double ), typeof( ExtendedTabControl ) );

    #endregion TabsMinWidth

    #region TabsMaxWidth

    public double TabsMaxWidth
    {
      get { return ( double )GetValue( TabsMaxWidthProperty ); }
      set { SetValue( TabsMaxWidthProperty, value ); }
    }

    public static readonly DependencyProperty TabsMaxWidthProperty =
        DependencyProperty.Register( "TabsMaxWidth", typeof( double ), typeof( ExtendedTabControl ) );

    #endregion TabsMaxWidth

    #region internal fields

    /// <summary>
    /// Attached to each tab container to hold its cache wrapper, so the same wrapper is found again
    /// on later selections.
    /// </summary>
    internal static readonly DependencyProperty TabItemCachedContentProperty = DependencyProperty.RegisterAttached( "TabItemCachedContent", typeof( ContentControl ), typeof( ExtendedTabControl ), new UIPropertyMetadata( null ) );

    /// <summary>
    /// Holds the cache manager once one has been created. It is typed as object, so readers cast it
    /// with a type pattern.
    /// </summary>
    internal object CacheContentManager { get; set; }

    internal static ContentControl GetTabItemCachedContent( DependencyObject obj )
    {
      return ( ContentControl )obj.GetValue( TabItemCachedContentProperty );
    }

    internal static void SetTabItemCachedContent( DependencyObject obj, ContentControl value )
    {
      obj.SetValue( TabItemCachedContentProperty, value );
    }

    #endregion internal fields

    #endregion Properties and Dependency properties

    /// <summary>
    /// Makes WPF look up the default style keyed by this type rather than by TabControl.
    /// </summary>
    static ExtendedTabControl()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( ExtendedTabControl ), new FrameworkPropertyMetadata( typeof( ExtendedTabControl ) ) );
    }

    public ExtendedTabControl()
    {
      Licenser.VerifyLicense();

      // Register the command handlers.
      this.CommandBindings.Add( new CommandBinding( ExtendedTabControlCommands.PreviousTab, ExecutePreviousTab, CanExecutePreviousTab ) );
      this.CommandBindings.Add( new CommandBinding( ExtendedTabControlCommands.NextTab, ExecuteNextTab, CanExecuteNextTab ) );
      this.CommandBindings.Add( new CommandBinding( ExtendedTabControlCommands.RemoveTab, ExecuteRemoveTab, CanExecuteRemoveTab ) );
      this.CommandBindings.Add( new CommandBinding( ExtendedTabControlCommands.AddTab, ExecuteAddTab, CanExecuteAddTab ) );

      // The control subscribes to its own events: layout is rebuilt on load and on resize, and
      // selection is tracked for reselection after removals.
      base.Loaded += ExtendedTabControl_Loaded;
      base.SelectionChanged += ExtendedTabControl_SelectionChanged;
      base.SizeChanged += ExtendedTabControl_SizeChanged;

      // Drop must be allowed for DragOver to be raised on this control while a tab is dragged over
      // it.
      this.AllowDrop = true;

      MouseMove += ExtendedTabControl_MouseMove;
      DragOver += ExtendedTabControl_DragOver;
      PreviewMouseLeftButtonDown += ExtendedTabControl_PreviewMouseLeftButtonDown;
    }

    #region Property Changed handlers

    private void OnShowPrevNextButtonsChanged( bool oldValue, bool newValue )
    {
      HideOrShowPrevNextButtons( newValue );
    }

    #endregion Property Changed handlers

    #region Mouse Event handlers

    /// <summary>
    /// The dragged tab is always the selected tab's container. The IsMouseOver check rejects drags
    /// that start outside that tab, for example in the tab content.
    /// </summary>
    private void ExtendedTabControl_MouseMove( object sender, MouseEventArgs e )
    {
      if( e.LeftButton == MouseButtonState.Pressed )
      {
        var tabItem = GetDraggedTabItem();
        if( tabItem == null )
          return;

        //only drag when mouse is inside the headers border.
        if( !tabItem.IsMouseOver )
          return;

        var position = e.GetPosition( null );
        var diff = _startPoint - position;

        // The drag starts only once the pointer has moved beyond the system minimum drag distance
        // on either axis from the mouse-down point.
        if( Math.Abs( diff.X ) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs( diff.Y ) > SystemParameters.MinimumVerticalDragDistance )
        {
          _isDragging = true;
          GiveFeedback += ExtendedTabControl_GiveFeedback;

          // DoDragDrop blocks until drop or cancel while still dispatching events, so DragOver
          // runs in the meantime. The GiveFeedback handler exists only for this one drag.
          // Afterwards, the range indexes are recomputed because DragOver may have reordered and
          // scrolled the tabs.
          DragDrop.DoDragDrop( tabItem, tabItem, DragDropEffects.All );

          GiveFeedback -= ExtendedTabControl_GiveFeedback;
          UpdateScrollAndLastVisibleTabIndexes();
          _isDragging = false;
        }
      }
    }

    /// <summary>
    /// Reorders live while dragging. Each time the pointer is over another tab, the dragged tab
    /// takes that tab's index and is selected again, and the strip auto-scrolls if the target sits
    /// at an edge of the visible run.
    /// </summary>
    private void ExtendedTabControl_DragOver( object sender, DragEventArgs e )
    {
      // The bound-mode reorder below writes through IList. The NotSupportedException is thrown
      // when ItemsSource does not implement INotifyCollectionChanged.
      if( ( ItemsSource != null ) && ( !( ItemsSource is INotifyCollectionChanged ) ) )
      {
        throw new NotSupportedException( "ItemsSource type not supported, use an ObservableCollection instead." );
      }

      var tabControl = sender as ExtendedTabControl;
      if( tabControl == null )
        return;

      // The target is the tab under the pointer, taken from e.Source or from the nearest TabItem
      // ancestor of the element that was hit.
      var targetItem = e.Source as TabItem ?? VisualTreeHelperEx.FindAncestorByType<TabItem>( e.OriginalSource as DependencyObject );
      if( targetItem == null )
        return;

      var draggingItem = GetDraggedTabItem();
      if( draggingItem == null )
        return;

      if( !_isMouseOverDraggingItem )
      {
        // Items holds data items in bound mode and TabItems otherwise, so the lookup key differs.
        ScrollTo( tabControl.Items.IndexOf( ( ItemsSource == null ) ? targetItem : targetItem.DataContext ) );

        draggingItem = GetDraggedTabItem();
        if( draggingItem == null )
          return;

        // Position relative to the dragged tab. Any coordinate outside 0..ActualWidth or
        // 0..ActualHeight means the pointer is not on it yet.
        var position = e.GetPosition( draggingItem );
        if( position.X < 0 )
          return;
        if( position.X > draggingItem.ActualWidth )
          return;
        if( position.Y < 0 )
          return;
        if( position.Y > draggingItem.ActualHeight )
          return;

        _isMouseOverDraggingItem = true;
      }

      if( ItemsSource != null )
      {
        // In bound mode, the two indexes are found in ItemsSource through each tab's DataContext.
        // A result of -1 means that DataContext is not in the list, and nothing moves.
        var draggingIndex = ( ItemsSource as IList ).IndexOf( draggingItem.DataContext );
        if( draggingIndex == -1 )
          return;

        var targetIndex = ( ItemsSource as IList ).IndexOf( targetItem.DataContext );
        if( targetIndex == -1 )
          return;

        if( draggingIndex != targetIndex )
        {
          // The two entries are swapped through a temporary. The dragged item ends at targetIndex
          // and is selected there, so GetDraggedTabItem keeps returning it for the rest of the
          // drag.
          var tempItem = ( ItemsSource as IList )[ targetIndex ];
          ( ItemsSource as IList )[ targetIndex ] = draggingItem.DataContext;
          ( ItemsSource as IList )[ draggingIndex ] = tempItem;
          base.SelectedIndex = targetIndex;

          ScrollTo( targetIndex );

          // The flag is reset so the bounds check runs again before the next swap. The header list
          // is rebuilt because the tab order changed.
          _isMouseOverDraggingItem = false;
          UpdateScrollAndLastVisibleTabIndexes();
          InitializeOrUpdateDropList();
        }
      }
      else
      {
        if( !targetItem.Equals( draggingItem ) )
        {
          int targetIndex = tabControl.Items.IndexOf( targetItem );
          if( targetIndex > -1 )
          {
            // Unbound mode moves instead of swapping. Dragging A onto C in A, B, C removes A,
            // giving B, C, then inserts it at index 2, giving B, C, A.
            tabControl.Items.Remove( draggingItem );
            tabControl.Items.Insert( targetIndex, draggingItem );
            tabControl.SelectedIndex = targetIndex;

            ScrollTo( targetIndex );

            _isMouseOverDraggingItem = false;
            UpdateScrollAndLastVisibleTabIndexes();
            InitializeOrUpdateDropList();
          }
        }
      }
    }

    /// <summary>
    /// Null when nothing is selected or when the selected item has no generated container.
    /// </summary>
    private TabItem GetDraggedTabItem()
    {
      if( this.SelectedItem == null )
        return null;

      return this.ItemContainerGenerator.ContainerFromItem( this.SelectedItem ) as TabItem;
    }

    /// <summary>
    /// When the target is the first visible tab and tabs are hidden before it, this waits, then
    /// scrolls back one step. When the target is the last visible tab and tabs are hidden after it,
    /// it scrolls forward one step. If only one tab is visible, both can run. Setting the flag lets
    /// the caller go on to the reorder without a new bounds check.
    /// </summary>
    private void ScrollTo( int targetIndex )
    {
      if( ( targetIndex == _scrollIndex ) && ( _scrollIndex > 0 ) )
      {
        System.Threading.Thread.Sleep( _scrollDelay );
        ExecutePreviousTab( null, null );
        _isMouseOverDraggingItem = true;
      }
      if( ( targetIndex == _lastVisibleTabIndex ) && ( _lastVisibleTabIndex < Items.Count - 1 ) )
      {
        System.Threading.Thread.Sleep( _scrollDelay );
        ExecuteNextTab( null, null );
        _isMouseOverDraggingItem = true;
      }
    }

    /// <summary>
    /// The preview event records the point even when a child element handles the button press.
    /// </summary>
    private void ExtendedTabControl_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
    {
      _startPoint = e.GetPosition( null );
    }

    /// <summary>
    /// Handling GiveFeedback with an arrow cursor replaces the default drag-effect cursors for the
    /// whole drag.
    /// </summary>
    private void ExtendedTabControl_GiveFeedback( object sender, GiveFeedbackEventArgs e )
    {
      Mouse.SetCursor( Cursors.Arrow );
      e.Handled = true;
    }

    #endregion Mouse event handlers

    #region Core methods

    /// <summary>
    /// Does nothing while a drag is in progress. Otherwise every generated tab is made visible, and
    /// the header list and visible range are reset before the queued layout collapses tabs to fit.
    /// </summary>
    private void UpdateTabItems()
    {
      if( !_isDragging )
      {
        var tabItems = this.Items.Cast<object>().Select( x => this.ItemContainerGenerator.ContainerFromItem( x ) as TabItem ).Where( x => x != null );
        foreach( var item in tabItems )
        {
          //set default visibility to visible
          item.Visibility = Visibility.Visible;
        }

        InitDropList();
        ArrangeTabPanelLayout();
      }
    }

    /// <summary>
    /// Resets the visible range to the whole list. The queued layout pass then trims it to what
    /// fits.
    /// </summary>
    private void InitDropList()
    {
      InitializeOrUpdateDropList();

      _scrollIndex = 0;
      _lastVisibleTabIndex = this.Items.Count - 1;
    }

    /// <summary>
    /// Builds the header texts shown in the drop-down. An item that is not a TabItem is wrapped in
    /// a temporary TabItem, so its text comes from the item's own ToString(). A TabItem here needs
    /// a non-null Header.
    /// </summary>
    private void InitializeOrUpdateDropList()
    {
      var stringCollection = new ObservableCollection<string>();
      foreach( object item in Items )
      {
        TabItem tabItem = item as TabItem;
        if( tabItem == null )
        {
          tabItem = new TabItem
          {
            Content = item,
            Header = item
          };
        }

        stringCollection.Add( tabItem.Header.ToString() );
      }

      // A new collection instance is assigned each time, so _newTabList tells DropDownOpened to
      // rebind the combo box.
      _tabListValues = stringCollection;
      _newTabList = true;
    }

    /// <summary>
    /// Queued on the dispatcher instead of run inline, so the layout runs after the current
    /// notification or event has finished. Nothing is queued for an empty list.
    /// </summary>
    private void ArrangeTabPanelLayout()
    {
      if( Items.Count > 0 )
      {
        Dispatcher.BeginInvoke( new Action( () =>
        {
          UpdateTabPanelLayout();
        } ) );
      }
    }

    /// <summary>
    /// Snapshot of containers by index, taken only after Loaded. Before that, the previous snapshot
    /// is kept.
    /// </summary>
    private void SaveCurrentTabItemsLayoutState()
    {
      if( !this.IsLoaded )
        return;

      _previousTabItemsCollection = new List<TabItem>();
      int count = this.Items.Count;
      if( count > 0 )
      {
        for( int i = 0; i < count; i++ )
        {
          TabItem item = this.ItemContainerGenerator.ContainerFromIndex( i ) as TabItem;
          _previousTabItemsCollection.Add( item );
        }
      }
    }

    /// <summary>
    /// Recomputes the visible range from actual container visibility after a drag or an unbound add
    /// or remove.
    /// </summary>
    private void UpdateScrollAndLastVisibleTabIndexes()
    {
      if( this.Items.Count > 0 )
      {
        var tabItems = this.Items.Cast<object>().Select( x => this.ItemContainerGenerator.ContainerFromItem( x ) as TabItem ).Where( x => x != null );

        _scrollIndex = tabItems.ToList().FindIndex( x => x.Visibility == Visibility.Visible );
        _lastVisibleTabIndex = tabItems.ToList().FindLastIndex( x => x.Visibility == Visibility.Visible );
      }
    }

    #region Layout methods

    #region Common layout methods

    /// <summary>
    /// Top and Bottom placement measure tab widths; Left and Right measure the TabPanel's height.
    /// During a SizeChanged update only the width-based path runs. The previous/next button state
    /// is recomputed in every case.
    /// </summary>
    private void UpdateTabPanelLayout()
    {
      if( ( TabStripPlacement == Dock.Top ) || ( TabStripPlacement == Dock.Bottom ) )
      {
        UpdateTabPanelHorizontalLayout();
      }
      else
      {
        if( !_isSizeChanged )
          UpdateTabPanelVerticalLayout();
      }

      HideOrShowPrevNextButtons( ShowPrevNextButtons );
    }

    #endregion Common layout methods

    private int GetFirstVisibleItemIndex( List<TabItem> tabItems )
    {
      return tabItems.FindIndex( x => x.Visibility == Visibility.Visible );
    }

    private int GetLastVisibleItemIndex( List<TabItem> tabItems )
    {
      return tabItems.FindLastIndex( x => x.Visibility == Visibility.Visible );
    }

    /// <summary>
    /// Updates the saved range only when a non-empty snapshot exists; otherwise the old values
    /// remain, and both start at 0.
    /// </summary>
    private void SetFirstAndLastVisibleTabItemIndexes()
    {
      if( ( _previousTabItemsCollection != null ) && ( _previousTabItemsCollection.Count > 0 ) )
      {
        _previousFirstVisibleTabItemIndex = GetFirstVisibleItemIndex( _previousTabItemsCollection );
        _previousLastVisibleTabItemIndex = GetLastVisibleItemIndex( _previousTabItemsCollection );
      }
    }

    #region Horizontal Layout

    /// <summary>
    /// Each case starts from the previously saved visible range, adjusts visibility for the
    /// recorded change, and then calls SaveAndUpdateLayout to record the new range and snapshot.
    /// </summary>
    private void UpdateTabPanelHorizontalLayout()
    {
      switch( _collectionChangedAction )
      {
        case CollectionChangedAction.Add:

          if( _scrollViewer == null )
            return;

          if( _itemsToAdd == null )
            return;

          // Reapplies the saved range. The new tabs have indexes past the old last visible index,
          // so they start collapsed.
          var items = ResetVisibleIndexes();

          List<TabItem> addedItems = new List<TabItem>();
          // New containers are those past the old count. For example, 5 tabs before and 7 now
          // gives indexes 5 and 6, and TabItemAdded is raised for each.
          if( ( _previousTabItemsCollection != null ) && ( Items.Count - _previousTabItemsCollection.Count > 0 ) )
          {
            for( int i = _previousTabItemsCollection.Count; i < Items.Count; i++ )
            {
              var addedItem = this.ItemContainerGenerator.ContainerFromIndex( i ) as TabItem;
              addedItems.Add( addedItem );

              RaiseTabItemAddedEvent( new TabItemEventArgs( addedItem ) );
              InitializeOrUpdateDropList();
            }
          }

          if( addedItems.Count < 1 )
            return;

          // Widths come from GetTabItemActualWidth, which briefly shows collapsed tabs to measure
          // them. In design mode all widths count as 0.
          var addedItemsWidth = ( System.ComponentModel.DesignerProperties.GetIsInDesignMode( this ) ) ? 0 : addedItems.Sum( x => this.GetTabItemActualWidth( x ) );
          var viewportWidth = _scrollViewer.ViewportWidth;
          var visibleItems = items.Where( x => x.Visibility == Visibility.Visible );
          var lastVisibleTabIndex = items.ToList().FindLastIndex( x => x.Visibility == Visibility.Visible );
          var newItemsWidth = ( System.ComponentModel.DesignerProperties.GetIsInDesignMode( this ) ) ? 0 : visibleItems.Sum( x => x.ActualWidth );

          // If the visible tabs plus the new ones fit, and the old run already ended at the last
          // old tab, the new tabs are simply shown. Otherwise the strip is refilled from the last
          // tab leftward until the summed width passes the viewport, and the tabs from the
          // leftmost one made visible down to index 0 are collapsed.
          if( ( ( newItemsWidth + addedItemsWidth < viewportWidth ) ) &&
              ( _previousTabItemsCollection != null ) && ( lastVisibleTabIndex == _previousTabItemsCollection.Count - 1 ) )
          {
            // Counts the tabs shown, so the loop stops after as many tabs as were added.
            var faults = 0;
            for( int i = _previousTabItemsCollection.Count; i < Items.Count; i++ )
            {
              items.ElementAt( i ).Visibility = Visibility.Visible;
              faults++;
              if( faults == addedItems.Count )
                break;
            }
          }
          else
          {
            double tabItemWidth = 0;
            int visibleItemIndex = -1;
            bool scrollIndexFound = false;
            for( int i = ( items.Count() - 1 ); i >= 0; i-- )
            {
              TabItem item = this.ItemContainerGenerator.ContainerFromIndex( i ) as TabItem;
              tabItemWidth += GetTabItemActualWidth( item );
              if( tabItemWidth > viewportWidth )
              {
                scrollIndexFound = true;
                break;
              }
              item.Visibility = Visibility.Visible;
              visibleItemIndex = i;
            }

            if( scrollIndexFound )
            {
              for( ; visibleItemIndex >= 0; visibleItemIndex-- )
              {
                ( this.ItemContainerGenerator.ContainerFromIndex( visibleItemIndex ) as TabItem ).Visibility = Visibility.Collapsed;
              }
            }
          }

        

          // An end-of-list add always selects the last tab.
          base.SelectedIndex = Items.Count - 1;
          SaveAndUpdateLayout( items );

          break;

        // An insert not at the end of the list. The layout keeps the last inserted tab on screen
        // and selects it.
        case CollectionChangedAction.Insert:

          if( _scrollViewer == null )
            return;

          if( _itemsToAdd == null )
            return;

          var insertItems = ResetVisibleIndexes();

          var insertedItems = new List<TabItem>();
          foreach( object added in _itemsToAdd )
          {
            insertedItems.Add( ( ItemContainerGenerator.ContainerFromItem( added ) as TabItem ) );
          }

          if( insertedItems.Count < 1 )
            return;

          var allItems = insertItems.ToList();

          int firstVisibleTabIndex = allItems.FindIndex( x => x.Visibility == Visibility.Visible );
          int lastVisibleIndex = allItems.FindLastIndex( x => x.Visibility == Visibility.Visible );
          var visibleTabItems = insertItems.Where( x => x.Visibility == Visibility.Visible ).ToList();

          var last = insertedItems.Last();
          var lastItemIndex = allItems.IndexOf( last );

          var insertItemsWidth = ( System.ComponentModel.DesignerProperties.GetIsInDesignMode( this ) ) ? 0 : visibleTabItems.Sum( x => x.ActualWidth );
          viewportWidth = _scrollViewer.ViewportWidth;

          // The inserted tab falls inside the visible run. If the run now overflows, either the
          // inserted tab alone is shown (when it is wider than the viewport), or tabs are
          // collapsed from the left of the run up to the inserted one, then from the right end,
          // until the run fits.
          if( ( lastItemIndex >= firstVisibleTabIndex ) && ( lastItemIndex <= lastVisibleIndex ) )
          {
            if( insertItemsWidth > viewportWidth )
            {
              if( GetTabItemActualWidth( last ) > viewportWidth )
              {
                for( int i = 0; i < insertItems.Count(); i++ )
                {
                  allItems[ i ].Visibility = ( i == lastItemIndex ) ? Visibility.Visible : Visibility.Collapsed;
                }
              }
              else
              {
                int index = 0;
                TabItem curItem = null;
                while( insertItemsWidth > viewportWidth )
                {
                  curItem = visibleTabItems[ index++ ];
                  // Stops on reaching the inserted tab, which is matched by header text.
                  if( curItem.Header.ToString() == last.Header.ToString() )
                    break;
                  curItem.Visibility = Visibility.Collapsed;
                  insertItemsWidth -= GetTabItemActualWidth( curItem );
                }

                if( insertItemsWidth > viewportWidth )
                {
                  index = visibleTabItems.Count;
                  while( insertItemsWidth > viewportWidth )
                  {
                    curItem = visibleTabItems[ --index ];
                    curItem.Visibility = Visibility.Collapsed;
                    insertItemsWidth -= GetTabItemActualWidth( curItem );
                  }
                }
              }
            }
          }
          else if( lastItemIndex < firstVisibleTabIndex )
          {
            int i;
            for( i = 0; i < lastItemIndex; i++ )
            {
              allItems[ i ].Visibility = Visibility.Collapsed;
            }

            double width = 0;
            for( i = lastItemIndex; i < allItems.Count; i++ )
            {
              var item = allItems[ i ];
              if( ( width += GetTabItemActualWidth( item ) ) > viewportWidth )
              {
                break;
              }
              item.Visibility = Visibility.Visible;
            }

            // When every tab from the inserted one to the end fits, the method returns here and
            // skips the selection and save below.
            if( i == allItems.Count )
              return;

            for( ; i < allItems.Count; i++ )
            {
              allItems[ i ].Visibility = Visibility.Collapsed;
            }
          }
          else
          {
            int i;
            for( i = allItems.Count - 1; i > lastItemIndex; i-- )
            {
              allItems[ i ].Visibility = Visibility.Collapsed;
            }

            double width = 0;
            for( i = lastItemIndex; i >= 0; i-- )
            {
              var item = allItems[ i ];
              if( ( width += GetTabItemActualWidth( item ) ) > viewportWidth )
              {
                break;
              }
              item.Visibility = Visibility.Visible;
            }

            for( ; i >= 0; i-- )
            {
              allItems[ i ].Visibility = Visibility.Collapsed;
            }
          }

          last.IsSelected = true;
          this.SaveAndUpdateLayout( insertItems );
          break;

        // Reapplies the saved run shifted left by the number of removed tabs, whichever positions
        // they had. It then reselects if needed and saves the layout.
        case CollectionChangedAction.Remove:
          var remainingTabItems = this.Items.Cast<object>().Select( x => this.ItemContainerGenerator.ContainerFromItem( x ) as TabItem ).Where( x => x != null );
          if( _scrollViewer == null )
            return;

          ResetVisibleTabItems( remainingTabItems );

          if( this.Items.Count < 0 )
          {
            base.SelectedIndex = -1;
            return;
          }

          UpdateSelectedTabItem();
          SaveAndUpdateLayout( remainingTabItems );

          break;

        // Outside a drag, the saved visible range is reapplied by index. The strip keeps its
        // position even though other items now occupy those indexes.
        case CollectionChangedAction.MoveOrReplace:

          IEnumerable<TabItem> reindexedTabItems;
          if( !_isDragging )
          {
            if( _scrollViewer == null )
              return;

            reindexedTabItems = this.Items.Cast<object>().Select( x => this.ItemContainerGenerator.ContainerFromItem( x ) as TabItem ).Where( x => x != null );
            reindexedTabItems = ResetVisibleIndexes();
            SaveAndUpdateLayout( reindexedTabItems );
          }

          break;

        // Reset and None keep the current visibility and only record it and refit it.
        default:
          var tabItems = this.Items.Cast<object>().Select( x => this.ItemContainerGenerator.ContainerFromItem( x ) as TabItem ).Where( x => x != null );
          SaveAndUpdateLayout( tabItems );
          break;
      }

      // Reached only by cases that finish; the early returns above leave the action set for the
      // next pass.
      _collectionChangedAction = CollectionChangedAction.None;
    }

    /// <summary>
    /// Order matters. The range indexes come from visibility first, because ArrangeTabItems grows
    /// or shrinks from _lastVisibleTabIndex. Then the snapshot and its range are saved for the next
    /// change. UpdateLayout applies the visibility changes synchronously.
    /// </summary>
    private void SaveAndUpdateLayout( IEnumerable<TabItem> items )
    {
      _scrollIndex = items.ToList().FindIndex( x => x.Visibility == Visibility.Visible );
      _lastVisibleTabIndex = items.ToList().FindLastIndex( x => x.Visibility == Visibility.Visible );

      ArrangeTabItems( items );
      SaveCurrentTabItemsLayoutState();
      SetFirstAndLastVisibleTabItemIndexes();

      this.UpdateLayout();
    }

    /// <summary>
    /// For example, with ShowPrevNextButtons true and every tab visible, the internal flag is
    /// false. It becomes true as soon as any tab is collapsed or hidden.
    /// </summary>
    private void HideOrShowPrevNextButtons( bool value )
    {
      if( value )
      {
        var tabItems = this.Items.Cast<object>().Select( x => this.ItemContainerGenerator.ContainerFromItem( x ) as TabItem ).Where( x => x != null );
        ShowPrevNextButtonsInternal = value && tabItems.Any( x => ( x.Visibility == Visibility.Collapsed ) || ( x.Visibility == Visibility.Hidden ) );
      }
      else
      {
        ShowPrevNextButtonsInternal = false;
      }
    }

    /// <summary>
    /// After a removal, -1 means the selected tab was removed, so the tab at the remembered index
    /// is selected, or the last tab if that index is now past the end. For example, with 4 tabs and
    /// tab 3 selected and removed, index 3 is not below count 3, so tab 2 is selected.
    /// </summary>
    private void UpdateSelectedTabItem()
    {
      if( _currentSelectedTabIndex == -1 && _previousSelectedTabIndex.HasValue )
      {
        if( this.Items.Count == 0 )
          return;

        var indexFound = _previousSelectedTabIndex.Value;
        var lastIndex = Items.Count - 1;

        var itemToselect = ( indexFound < Items.Count ) ? Items[ indexFound ] : Items[ lastIndex ];
        this.SelectedItem = itemToselect;
      }
      else if( _currentSelectedTabIndex > -1 )
      {
        _previousSelectedTabIndex = _currentSelectedTabIndex;
      }
    }

    /// <summary>
    /// Example: an old range of 3..6 with one tab removed shows tabs 2..5. With no recorded
    /// removals, nothing changes.
    /// </summary>
    private void ResetVisibleTabItems( IEnumerable<TabItem> tabItems )
    {
      if( _itemsToRemove != null && _itemsToRemove.Count > 0 )
      {
        for( int i = 0; i < tabItems.Count(); i++ )
        {
          if( ( i >= ( _previousFirstVisibleTabItemIndex - _itemsToRemove.Count ) ) &&
              ( i <= ( _previousLastVisibleTabItemIndex - _itemsToRemove.Count ) ) )
          {
            tabItems.ElementAt( i ).Visibility = Visibility.Visible;
          }
          else
          {
            tabItems.ElementAt( i ).Visibility = Visibility.Collapsed;
          }
        }
      }
    }

    /// <summary>
    /// Applies the saved range by index to the current containers and returns them in order. Items
    /// without a generated container are left out.
    /// </summary>
    private IEnumerable<TabItem> ResetVisibleIndexes()
    {
      int count = this.Items.Count;
      List<TabItem> items = new List<TabItem>();
      for( int i = 0; i < count; i++ )
      {
        TabItem tabItem = this.ItemContainerGenerator.ContainerFromIndex( i ) as TabItem;
        if( tabItem != null )
        {
          if( ( i >= _previousFirstVisibleTabItemIndex ) && ( i <= _previousLastVisibleTabItemIndex ) )
          {
            tabItem.Visibility = Visibility.Visible;
          }
          else
          {
            tabItem.Visibility = Visibility.Collapsed;
          }
          items.Add( tabItem );
        }
      }

      return items;
    }

    /// <summary>
    /// Grows the run rightward while the summed visible width is below the ScrollViewer width, then
    /// shrinks it from the right while over, never past _scrollIndex. For example, with width 250,
    /// visible tabs of 100 and 100 and a next tab of 80: the growing loop shows it (280), then the
    /// shrinking loop collapses it again (200).
    /// </summary>
    private void ArrangeTabItems( IEnumerable<TabItem> tabItems )
    {
      if( this.Items.Count < 1 )
        return;

      if( _scrollViewer == null )
        return;

      _tabPanelAllocatedWidth = _scrollViewer.ActualWidth;

      var visibleItems = tabItems.Where( x => x.Visibility == Visibility.Visible );
      var itemsTotalWidth = ( System.ComponentModel.DesignerProperties.GetIsInDesignMode( this ) ) ? 0 : visibleItems.Sum( x => x.ActualWidth );

      while( itemsTotalWidth < _tabPanelAllocatedWidth )
      {
        if( _lastVisibleTabIndex == this.Items.Count - 1 )
          break;

        _lastVisibleTabIndex++;
        var item = this.ItemContainerGenerator.ContainerFromItem( this.Items[ _lastVisibleTabIndex ] ) as TabItem;
        item.Visibility = Visibility.Visible;
        itemsTotalWidth += item.ActualWidth;
      }

      while( itemsTotalWidth > _tabPanelAllocatedWidth )
      {
        if( _lastVisibleTabIndex == _scrollIndex )
          break;

        var item = this.ItemContainerGenerator.ContainerFromItem( this.Items[ _lastVisibleTabIndex ] ) as TabItem;
        itemsTotalWidth -= item.ActualWidth;

        item.Visibility = Visibility.Collapsed;
        _lastVisibleTabIndex--;
      }

      _scrollIndex = tabItems.ToList().FindIndex( x => x.Visibility == Visibility.Visible );
      _lastVisibleTabIndex = tabItems.ToList().FindLastIndex( x => x.Visibility == Visibility.Visible );
    }

    /// <summary>
    /// A collapsed tab reports no width, so it is made visible, laid out synchronously, measured,
    /// and then restored to its original visibility.
    /// </summary>
    private double GetTabItemActualWidth( TabItem item )
    {
      var itemVisibility = item.Visibility;
      if( itemVisibility != Visibility.Visible )
        item.Visibility = Visibility.Visible;

      item.UpdateLayout();
      var width = item.ActualWidth;
      item.Visibility = itemVisibility;

      return width;
    }

    #endregion Horizontal Layout

    #region Vertical Layout

    /// <summary>
    /// Measures the TabPanel's actual height instead of summing tab sizes, with UpdateLayout after
    /// each change so the next read is current. It uses the same grow-then-shrink rule as
    /// ArrangeTabItems.
    /// </summary>
    private void UpdateTabPanelVerticalLayout()
    {
      if( this.Items.Count < 1 )
        return;

      if( ( _scrollViewer == null ) || ( _tabPanel == null ) )
        return;

      this.UpdateLayout();

      _tabPanelAllocatedHeight = _scrollViewer.ActualHeight;

      while( _tabPanel.ActualHeight < _tabPanelAllocatedHeight )
      {
        if( _lastVisibleTabIndex == Items.Count - 1 )
          break;

        _lastVisibleTabIndex++;
        var item = this.ItemContainerGenerator.ContainerFromItem( this.Items[ _lastVisibleTabIndex ] ) as TabItem;
        item.Visibility = Visibility.Visible;
        this.UpdateLayout();
      }

      while( _tabPanel.ActualHeight > _tabPanelAllocatedHeight )
      {
        if( _lastVisibleTabIndex == _scrollIndex )
          break;

        var item = this.ItemContainerGenerator.ContainerFromItem( this.Items[ _lastVisibleTabIndex ] ) as TabItem;
        item.Visibility = Visibility.Collapsed;
        _lastVisibleTabIndex--;

        this.UpdateLayout();
      }
    }

    #endregion Vertical Layout

    #endregion Layout methods

    #endregion Core methods

    #region Event handlers

    #region UI event handlers

    /// <summary>
    /// The header list is handed to the combo box only when it has none yet or the list was rebuilt
    /// since the last open.
    /// </summary>
    private void TabList_DropDownOpened( object sender, EventArgs e )
    {
      if( _tabListComboBox.ItemsSource == null || _newTabList )
      {
        _tabListComboBox.ItemsSource = _tabListValues;
        _newTabList = false;
      }
    }

    /// <summary>
    /// A chosen header scrolls the strip one tab at a time until that tab is inside the run, then
    /// selects it. Resetting the combo's SelectedIndex to -1 lets the same header be chosen again
    /// later.
    /// </summary>
    private void TabList_DropDownClosed( object sender, EventArgs e )
    {
      if( _tabListComboBox.SelectedIndex != -1 )
      {
        int selectedIndex = _tabListComboBox.SelectedIndex;
        _tabListComboBox.SelectedIndex = -1;

        // _scrollIndex is -1 when no tab is visible.
        if( ( selectedIndex < 0 ) || ( _scrollIndex < 0 ) )
          return;

        var selectedItem = this.ItemContainerGenerator.ContainerFromItem( this.Items[ selectedIndex ] ) as TabItem;

        if( _scrollIndex > selectedIndex )
        {
          while( _scrollIndex > selectedIndex )
          {
            _scrollIndex--;
            ( this.ItemContainerGenerator.ContainerFromItem( this.Items[ _scrollIndex ] ) as TabItem ).Visibility = Visibility.Visible;

            UpdateTabPanelLayout();
          }
        }
        else if( _lastVisibleTabIndex < selectedIndex )
        {
          // Forward example with equal widths: run 0..3, choose 5. Tab 0 is collapsed and the
          // layout grows the run to 4; tab 1 is collapsed and the run grows to 5.
          while( _lastVisibleTabIndex < selectedIndex )
          {
            ( this.ItemContainerGenerator.ContainerFromItem( this.Items[ _scrollIndex ] ) as TabItem ).Visibility = Visibility.Collapsed;
            _scrollIndex++;

            UpdateTabPanelLayout();
          }
        }

        base.SelectedIndex = selectedIndex;
      }
    }

    private void ExtendedTabControl_Loaded( object sender, RoutedEventArgs e )
    {
      InitDropList();
      ArrangeTabPanelLayout();

      // In bound mode, a list with items but no selection gets its first tab selected on load.
      if( ( this.ItemsSource != null ) && ( Items.Count > 0 ) && ( base.SelectedIndex == -1 ) )
      {
        base.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Records the newly selected index, except during a removal, when the index from before the
    /// removal must survive for UpdateSelectedTabItem. Bubbled changes from nested selectors carry
    /// items that are not in Items and give -1. If no index was ever recorded, any selection is
    /// cleared.
    /// </summary>
    private void ExtendedTabControl_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      ExtendedTabControl tabControl = sender as ExtendedTabControl;
      if( tabControl == null )
        return;

      if( _collectionChangedAction != CollectionChangedAction.Remove )
      {
        if( e.AddedItems == null || e.AddedItems.Count <= 0 )
          return;

        var index = tabControl.Items.IndexOf( e.AddedItems[ 0 ] );

        if( index > -1 )
          _previousSelectedTabIndex = index;
      }

      if( !_previousSelectedTabIndex.HasValue && base.SelectedIndex > -1 )
      {
        base.SelectedIndex = -1;
      }
    }

    private void ExtendedTabControl_SizeChanged( object sender, SizeChangedEventArgs e )
    {
      _isSizeChanged = true;
      UpdateTabPanelLayout();
      _isSizeChanged = false;
    }

    #endregion UI event handlers

    /// <summary>
    /// The old template's combo box is unhooked before the new part is taken. The combo box's
    /// ItemsSource is cleared so the next open reloads the headers. The layout is queued at Loaded
    /// priority, so it runs after pending layout of the new parts.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      _tabPanel = this.Template.FindName( PART_TabPanel, this ) as TabPanel;
      _scrollViewer = this.Template.FindName( PART_ScrollViewerPanel, this ) as ScrollViewer;

      if( _tabListComboBox != null )
      {
        _tabListComboBox.DropDownOpened -= TabList_DropDownOpened;
        _tabListComboBox.DropDownClosed -= TabList_DropDownClosed;
      }

      _tabListComboBox = this.Template.FindName( PART_TabList, this ) as ComboBox;

      if( _tabListComboBox != null )
      {
        _tabListComboBox.ItemsSource = null;
        _tabListComboBox.DropDownOpened += TabList_DropDownOpened;
        _tabListComboBox.DropDownClosed += TabList_DropDownClosed;
      }

      Dispatcher.BeginInvoke( DispatcherPriority.Loaded, new Action( () => { UpdateTabPanelLayout(); } ) );
    }

    protected override void OnItemsSourceChanged( IEnumerable oldValue, IEnumerable newValue )
    {
      base.OnItemsSourceChanged( oldValue, newValue );
      UpdateTabItems();
    }

    /// <summary>
    /// Classifies each change for the deferred layout. A change carrying null or empty-string items
    /// returns at once and also skips base.OnItemsChanged below.
    /// </summary>
    protected override void OnItemsChanged( NotifyCollectionChangedEventArgs e )
    {
      switch( e.Action )
      {
        case NotifyCollectionChangedAction.Add:
          _itemsToAdd = e.NewItems;
          if( _itemsToAdd == null || _itemsToAdd.Contains( null ) || _itemsToAdd.Contains( string.Empty ) )
            return;
          // Example: with 5 items after the add, NewStartingIndex 4 gives Add and NewStartingIndex
          // 1 gives Insert.
          _collectionChangedAction = ( e.NewStartingIndex == Items.Count - 1 ) ? CollectionChangedAction.Add : CollectionChangedAction.Insert;
          // The snapshot holds live containers, so this reads their current visibility, which
          // previous/next may have changed since the save.
          SetFirstAndLastVisibleTabItemIndexes();
          UpdateTabItems();

          break;

        case NotifyCollectionChangedAction.Remove:
          _itemsToRemove = e.OldItems;
          // Read after the item has left Items, so -1 means the selected tab was among the removed
          // ones.
          _currentSelectedTabIndex = Items.IndexOf( base.SelectedItem );
          if( _itemsToRemove == null || _itemsToRemove.Contains( null ) || _itemsToRemove.Contains( string.Empty ) )
            return;
          _collectionChangedAction = CollectionChangedAction.Remove;
          UpdateTabItems();

          // Once the list is empty, selection and the remembered index are cleared, so the next
          // tab starts fresh.
          if( ( Items.Count <= 0 ) && _previousSelectedTabIndex.HasValue )
          {
            base.SelectedItem = null;
            _previousSelectedTabIndex = null;
          }
          break;

        case NotifyCollectionChangedAction.Replace:
        case NotifyCollectionChangedAction.Move:
          var newItems = e.NewItems;
          if( newItems == null || newItems.Contains( null ) || newItems.Contains( string.Empty ) )
            return;
          _collectionChangedAction = CollectionChangedAction.MoveOrReplace;

          SetFirstAndLastVisibleTabItemIndexes();
          UpdateTabItems();
          break;

        case NotifyCollectionChangedAction.Reset:
          _collectionChangedAction = CollectionChangedAction.Reset;

          // The snapshot is dropped only when the reset leaves the list empty.
          if( Items.Count < 1 )
            _previousTabItemsCollection = null;
          break;
      }

      base.OnItemsChanged( e );
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new TabControlAutomationPeer( this );
    }

    #region Command handlers

    /// <summary>
    /// Enabled while tabs are hidden before the run.
    /// </summary>
    private void CanExecutePreviousTab( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = _scrollIndex > 0;
    }

    /// <summary>
    /// Shifts the run one step left: the tab before it is shown and its last tab is hidden. A
    /// layout pass then refits the run and the snapshot is saved. ScrollTo also calls this with
    /// null arguments.
    /// </summary>
    private void ExecutePreviousTab( object sender, ExecutedRoutedEventArgs e )
    {
      _scrollIndex--;
      ( this.ItemContainerGenerator.ContainerFromItem( this.Items[ _scrollIndex ] ) as TabItem ).Visibility = Visibility.Visible;
      ( this.ItemContainerGenerator.ContainerFromItem( this.Items[ _lastVisibleTabIndex ] ) as TabItem ).Visibility = Visibility.Collapsed;
      _lastVisibleTabIndex--;

      UpdateTabPanelLayout();
      SaveCurrentTabItemsLayoutState();
      SetFirstAndLastVisibleTabItemIndexes();
    }

    private void CanExecuteNextTab( object sender, CanExecuteRoutedEventArgs e )
    {
      // Enabled while tabs are hidden after the run.
      e.CanExecute = ( _scrollIndex < Items.Count - 1 && !( _lastVisibleTabIndex == Items.Count - 1 ) );
    }

    /// <summary>
    /// Shifts the run right until the tab just past the old end is visible. Each pass hides the
    /// first visible tab and, if any tabs remain, shows the next one. For example, a run of 0..2 in
    /// 5 tabs targets 3; one pass hides 0 and shows 3. No layout pass follows.
    /// </summary>
    private void ExecuteNextTab( object sender, ExecutedRoutedEventArgs e )
    {
      var nextItemIndex = _lastVisibleTabIndex;
      if( _lastVisibleTabIndex < Items.Count - 1 )
      {
        nextItemIndex = _lastVisibleTabIndex + 1;
      }
      do
      {
        ( this.ItemContainerGenerator.ContainerFromItem( this.Items[ _scrollIndex ] ) as TabItem ).Visibility = Visibility.Collapsed;
        _scrollIndex++;

        if( _lastVisibleTabIndex < Items.Count - 1 )
        {
          _lastVisibleTabIndex++;
          ( this.ItemContainerGenerator.ContainerFromItem( this.Items[ _lastVisibleTabIndex ] ) as TabItem ).Visibility = Visibility.Visible;
        }
      } while( nextItemIndex > _lastVisibleTabIndex );

      SaveCurrentTabItemsLayoutState();
      SetFirstAndLastVisibleTabItemIndexes();
    }

    private void CanExecuteAddTab( object sender, CanExecuteRoutedEventArgs e )
    {
      var extendedTabControl = sender as ExtendedTabControl;
      e.CanExecute = ( extendedTabControl != null && ( extendedTabControl.Items != null ) );
    }

    /// <summary>
    /// Bound mode adds to ItemsSource: "New Tab" for a list of strings, otherwise an instance built
    /// with the element type's parameterless constructor. The collection notification then drives
    /// the layout. Unbound mode adds a TabItem directly. Side placements select the new tab here;
    /// the horizontal Add layout selects it itself.
    /// </summary>
    private void ExecuteAddTab( object sender, ExecutedRoutedEventArgs e )
    {
      var tabControl = sender as ExtendedTabControl;
      if( tabControl != null )
      {
        if( ItemsSource != null )
        {
          if( !( ItemsSource is INotifyCollectionChanged ) )
          {
            throw new NotSupportedException( "ItemsSource type not supported, use an ObservableCollection instead." );
          }

          // Element type of the source's IEnumerable<T>, used to pick what kind of item to add.
          var listItemType = ItemsSource.AsQueryable().ElementType;

          if( listItemType == typeof( string ) )
          {
            ( ItemsSource as IList ).Add( "New Tab" );
          }
          else
          {
            object newItem = Activator.CreateInstance( listItemType );
            if( newItem != null )
            {
              ( ItemsSource as IList ).Add( newItem );
            }
          }
        }
        else
        {
          var tabItem = new TabItem { Header = "New Tab" };
          Items.Add( tabItem );
          UpdateScrollAndLastVisibleTabIndexes();
        }

        if( ( TabStripPlacement != Dock.Top ) && ( TabStripPlacement != Dock.Bottom ) )
        {
          base.SelectedIndex = Items.Count - 1;
        }
      }
    }

    private void CanExecuteRemoveTab( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = ( Items.Count > 0 );
    }

    /// <summary>
    /// The target is the tab whose button raised the command, found from e.Source or from the
    /// nearest TabItem ancestor. TabItemRemoved is raised before the tab leaves the list. The
    /// action is set before the removal, so it is already in place for every handler the removal
    /// triggers.
    /// </summary>
    private void ExecuteRemoveTab( object sender, ExecutedRoutedEventArgs e )
    {
      var tabControl = sender as ExtendedTabControl;
      if( tabControl != null )
      {
        var targetTabItem = e.Source as TabItem ?? VisualTreeHelperEx.FindAncestorByType<TabItem>( e.OriginalSource as DependencyObject );
        if( targetTabItem != null )
        {
          RaiseTabItemRemovedEvent( new TabItemEventArgs( targetTabItem ) );

          if( ItemsSource != null )
          {
            if( !( ItemsSource is INotifyCollectionChanged ) )
            {
              throw new NotSupportedException( "ItemsSource type not supported, use an ObservableCollection instead." );
            }

            _collectionChangedAction = CollectionChangedAction.Remove;
            ( ItemsSource as IList ).Remove( targetTabItem.DataContext );
          }
          else
          {
            int indexOfTargetTab = tabControl.Items.IndexOf( targetTabItem );
            if( indexOfTargetTab == -1 )
              return;

            _collectionChangedAction = CollectionChangedAction.Remove;
            tabControl.Items.RemoveAt( indexOfTargetTab );
            UpdateScrollAndLastVisibleTabIndexes();
          }
        }
      }
    }

    #region TabItemRemoved Event

    protected virtual void RaiseTabItemRemovedEvent( TabItemEventArgs e )
    {
      if( ( e.TabItem != null ) && ( TabItemRemoved != null ) )
      {
        TabItemRemoved( this, e );
      }
    }

    public event EventHandler<TabItemEventArgs> TabItemRemoved;

    #endregion //TabItemRemoved Event

    #region TabItemAdded Event

    /// <summary>
    /// Called from the horizontal Add layout once per new container, and only when the container
    /// and a subscriber both exist.
    /// </summary>
    protected virtual void RaiseTabItemAddedEvent( TabItemEventArgs e )
    {
      if( ( e.TabItem != null ) && ( TabItemAdded != null ) )
      {
        TabItemAdded( this, e );
      }
    }

    public event EventHandler<TabItemEventArgs> TabItemAdded;

    #endregion //TabItemAdded Event

    #endregion Command handlers

    #endregion Event handlers

    #region CollectionChangedAction

    /// <summary>
    /// None between layout passes. Reset sends the layout to its default case.
    /// </summary>
    private enum CollectionChangedAction
    {
      None,
      Add,
      Insert,
      Remove,
      MoveOrReplace,
      Reset
    }

    #endregion CollectionChangedAction
  }
}
