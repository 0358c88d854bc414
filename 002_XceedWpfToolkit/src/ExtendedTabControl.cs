/*
 * Keeps a TabControl's tab strip inside the template's scroll viewer by collapsing every tab
 * outside a window that runs from _scrollIndex (first shown) to _lastVisibleTabIndex (last shown).
 * The PreviousTab and NextTab commands shift that window, and a template combo box lists the
 * headers so the user can jump to any tab. InitDropList rebuilds the header list and resets the
 * window when ItemsSource changes or the control loads. Layout passes are queued at Loaded
 * priority so that containers exist and have real sizes. An attached property on a Decorator can
 * also keep one content control per selected tab alive and toggle their visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.Core.UIAutomation;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Parts are looked up by name in OnApplyTemplate; if the tab panel or scroll viewer is absent,
  /// the layout methods return early, and if the list is absent, no drop-down handlers are
  /// attached.
  /// </summary>
  [TemplatePart( Name = PART_SelectedContentHost, Type = typeof( ContentPresenter ) )]
  [TemplatePart( Name = PART_ScrollViewerPanel, Type = typeof( ScrollViewer ) )]
  [TemplatePart( Name = PART_TabPanel, Type = typeof( TabPanel ) )]
  [TemplatePart( Name = PART_TabList, Type = typeof( ComboBox ) )]
  public class ExtendedTabControl : TabControl
  {
    #region Constants

    private const string PART_SelectedContentHost = "PART_SelectedContentHost";
    private const string PART_ScrollViewerPanel = "PART_ScrollViewerPanel";
    private const string PART_TabPanel = "PART_TabPanel";
    private const string PART_TabList = "PART_TabList";

    #endregion //Constants

    #region Members

    private ComboBox _tabListComboBox;
    private ScrollViewer _scrollViewer;
    private TabPanel _tabPanel;
    /// <summary>
    /// Index of the first tab shown; tabs before it are collapsed, and the layout passes never trim
    /// the window below it.
    /// </summary>
    private int _scrollIndex = 0;
    /// <summary>
    /// Set when the header list is rebuilt, so the next drop-down opening swaps in the new list.
    /// </summary>
    private bool _newTabList = false;
    /// <summary>
    /// Index of the last tab shown; tabs after it are collapsed. Only the layout passes and the
    /// commands move it.
    /// </summary>
    private int _lastVisibleTabIndex;
    private double _tabPanelAllocatedWidth;
    private double _tabPanelAllocatedHeight;
    private ObservableCollection<string> _tabListValues;

    #endregion 

    #region Properties

    #region CachedContentTemplate Property

    public static readonly DependencyProperty CachedContentTemplateProperty = DependencyProperty.Register( "CachedContentTemplate", typeof( DataTemplate ), typeof( ExtendedTabControl ), new UIPropertyMetadata( null ) );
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

    #endregion

    #region CacheTabControl Property

    /// <summary>
    /// Attached to a Decorator to name the tab control whose selected content it should host.
    /// </summary>
    public static readonly DependencyProperty CacheTabControlProperty = DependencyProperty.RegisterAttached( "CacheTabControl", typeof( ExtendedTabControl ), typeof( ExtendedTabControl ), new UIPropertyMetadata( null, OnCacheTabControlPropertyChanged ) );
    public static ExtendedTabControl GetCacheTabControl( DependencyObject obj )
    {
      return ( ExtendedTabControl )obj.GetValue( CacheTabControlProperty );
    }
    public static void SetCacheTabControl( DependencyObject obj, ExtendedTabControl value )
    {
      obj.SetValue( CacheTabControlProperty, value );
    }
    /// <summary>
    /// Acts only when the target is a Decorator and the new value is non-null, so clearing the
    /// property changes nothing. The first attachment creates the manager, which subscribes to
    /// SelectionChanged. Later attachments move that manager to the new decorator. Either way the
    /// current selection is shown at once.
    /// </summary>
    private static void OnCacheTabControlPropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
    {
      Decorator decorator = obj as Decorator;
      if( decorator != null )
      {
        ExtendedTabControl newValue = args.NewValue as ExtendedTabControl;

        if( newValue == null )
          return;

        ExtendedTabControlCacheContentManager cacheContentManager = newValue.CacheContentManager as ExtendedTabControlCacheContentManager;

        if( cacheContentManager == null )
        {
          cacheContentManager = new ExtendedTabControlCacheContentManager( newValue, decorator );
          newValue.CacheContentManager = cacheContentManager;
        }
        else
        {
          cacheContentManager.ReplaceDecorator( decorator );
        }

        cacheContentManager.UpdateSelectedTabItemCacheContent( newValue.SelectedItem );
      }
    }

    #endregion

    #region CacheTabItems Property

    public static readonly DependencyProperty CacheTabItemsProperty = DependencyProperty.Register( "CacheTabItems", typeof( bool ), typeof( ExtendedTabControl ), new PropertyMetadata( false ) );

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

    #endregion

    #region ShowPrevNextButtons Property

    public static readonly DependencyProperty ShowPrevNextButtonsProperty = DependencyProperty.Register( "ShowPrevNextButtons", typeof( bool ), typeof( ExtendedTabControl ), new PropertyMetadata( true ) );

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

    #endregion

    #region ShowDropListButton Property

    public static readonly DependencyProperty ShowDropListButtonProperty = DependencyProperty.Register( "ShowDropListButton", typeof( bool ), typeof( ExtendedTabControl ), new PropertyMetadata( true ) );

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

    #endregion

    //note: this is an internal attacted property so that it can be used in the template
    internal static readonly DependencyProperty TabItemCachedContentProperty = DependencyProperty.RegisterAttached( "TabItemCachedContent", typeof( ContentControl ), typeof( ExtendedTabControl ), new UIPropertyMetadata( null ) );
    internal static ContentControl GetTabItemCachedContent( DependencyObject obj )
    {
      return ( ContentControl )obj.GetValue( TabItemCachedContentProperty );
    }
    internal static void SetTabItemCachedContent( DependencyObject obj, ContentControl value )
    {
      obj.SetValue( TabItemCachedContentProperty, value );
    }

    /// <summary>
    /// Typed as object and cast back to the nested manager in the attached-property callback; it
    /// stays null until a decorator is attached.
    /// </summary>
    internal object CacheContentManager
    {
      get;
      set;
    }

    #endregion

    #region Constructors

    static ExtendedTabControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ExtendedTabControl ), new FrameworkPropertyMetadata( typeof( ExtendedTabControl ) ) );
    }
    /// <summary>
    /// The commands are bound on the control itself, so they reach these handlers only when raised
    /// from the control or an element inside it, such as template buttons.
    /// </summary>
    public ExtendedTabControl()
    {
      Licenser.VerifyLicense();

      //initialize the scroll command binding
      this.CommandBindings.Add( new CommandBinding( ExtendedTabControlCommands.PreviousTab, ExecutePreviousTab, CanExecutePreviousTab ) );
      this.CommandBindings.Add( new CommandBinding( ExtendedTabControlCommands.NextTab, ExecuteNextTab, CanExecuteNextTab ) );

      this.Loaded += new RoutedEventHandler( ExtendedTabControl_Loaded );
    }

    #endregion

    #region Base Class Overrides

    protected override void OnItemsSourceChanged( IEnumerable oldValue, IEnumerable newValue )
    {
      base.OnItemsSourceChanged( oldValue, newValue );

      this.InitDropList();
    }

    /// <summary>
    /// TabItem items contribute their Header; any other item is wrapped in a temporary TabItem
    /// whose header is the item itself, so the list shows the item's ToString text. List positions
    /// match Items indexes, which the drop-down handler relies on.
    /// </summary>
    private void InitDropList()
    {

      var tabListValues = new ObservableCollection<string>();

      foreach( var item in this.Items )
      {
        TabItem tabItem = item as TabItem;
        if( tabItem == null )
        {
          tabItem = new TabItem();
          tabItem.Content = item;
          tabItem.Header = item;
        }
        tabListValues.Add( tabItem.Header.ToString() );
      }

      _tabListValues = tabListValues;
      _newTabList = true;

      //reset scroll panel
      _scrollIndex = 0;
      // Treats every tab as visible again; the deferred layout pass then collapses tabs from the
      // right until the strip fits.
      _lastVisibleTabIndex = Items.Count - 1;

      //updat the scroll layout
      if( Items.Count > 0 )
      {
        // Deferred because the item containers and their ActualWidth are not ready when
        // ItemsSource has just changed.
        Dispatcher.BeginInvoke( DispatcherPriority.Loaded, new Action( () =>
        {
          this.UpdateTabPanelLayout();
        } ) );
      }
    }

    void ExtendedTabControl_Loaded( object sender, RoutedEventArgs e )
    {
      this.InitDropList();
    }

    /// <summary>
    /// Top and Bottom strips are fitted by summing tab widths; Left and Right strips are fitted by
    /// the measured panel height.
    /// </summary>
    private void UpdateTabPanelLayout()
    {
      if( ( TabStripPlacement == Dock.Top ) || ( TabStripPlacement == Dock.Bottom ) )
      {
        UpdateTabPanelHorizontalLayout();
      }
      else
      {
        UpdateTabPanelVerticalLayout();
      }
    }

    /// <summary>
    /// Grows the window to the right while the tabs fit, then trims from the right while they
    /// overflow, never past _scrollIndex. Example: 300 pixels available and five 100-pixel tabs all
    /// visible give a sum of 500. The second loop collapses tab 4 (400) and tab 3 (300), then stops
    /// because 300 is not greater than 300, leaving _lastVisibleTabIndex at 2.
    /// </summary>
    private void UpdateTabPanelHorizontalLayout()
    {
      if( Items.Count < 1 )
        return;

      if( _scrollViewer == null )
        return;

      this._tabPanelAllocatedWidth = _scrollViewer.ActualWidth;

      //get the size of the visible TabItems
      var tabItems = this.Items.Cast<object>().Select( x => this.ItemContainerGenerator.ContainerFromItem( x ) as TabItem ).Where( x => x.Visibility == Visibility.Visible );

      // In design mode the width counts as zero, so the first loop breaks at once and no tab is
      // collapsed.
      double requestedTabPanelWidth = DesignerProperties.GetIsInDesignMode( this ) ? 0 : tabItems.Sum( x => x.ActualWidth );

      //Scroll Left
      while( requestedTabPanelWidth < _tabPanelAllocatedWidth )
      {
        //if all tabs are already visible, nothing to do.
        if( _lastVisibleTabIndex == Items.Count - 1 )
          break;

        // Adding a tab can overshoot the available width; the trimming loop below removes it
        // again.
        _lastVisibleTabIndex++;
        var nextItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _lastVisibleTabIndex ] ) as TabItem;
        nextItem.Visibility = Visibility.Visible;
        requestedTabPanelWidth += nextItem.ActualWidth;
      }

      //Scroll Right
      while( requestedTabPanelWidth > _tabPanelAllocatedWidth )
      {
        //can't scroll any more than the current _scrollIndex.
        if( _lastVisibleTabIndex == _scrollIndex )
          break;

        var nextItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _lastVisibleTabIndex ] ) as TabItem;
        requestedTabPanelWidth -= nextItem.ActualWidth;
        nextItem.Visibility = Visibility.Collapsed;

        _lastVisibleTabIndex--;
      }
    }

    /// <summary>
    /// Because the TabPanel's own height is compared here, UpdateLayout is forced after each
    /// visibility change so the next check sees the new measurement.
    /// </summary>
    private void UpdateTabPanelVerticalLayout()
    {
      if( Items.Count < 1 )
        return;

      if( ( _scrollViewer == null ) || ( _tabPanel == null ) )
        return;

      //loops are used because multiple tabs may need to be squeezed in
      //      even without a window resize
      UpdateLayout();

      this._tabPanelAllocatedHeight = _scrollViewer.ActualHeight;

      while( _tabPanel.ActualHeight < _tabPanelAllocatedHeight )
      {
        //if all tabs are already visible, nothing to do.
        if( _lastVisibleTabIndex == Items.Count - 1 )
          break;

        _lastVisibleTabIndex++;
        var nextItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _lastVisibleTabIndex ] ) as TabItem;
        nextItem.Visibility = Visibility.Visible;

        UpdateLayout();
      }

      //Scroll Right
      while( _tabPanel.ActualHeight > _tabPanelAllocatedHeight )
      {
        //can't scroll any more than the current _scrollIndex.
        if( _lastVisibleTabIndex == _scrollIndex )
          break;

        var nextItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _lastVisibleTabIndex ] ) as TabItem;
        nextItem.Visibility = Visibility.Collapsed;

        _lastVisibleTabIndex--;
        UpdateLayout();
      }
    }

    /// <summary>
    /// Handlers are detached from the previous list box before the lookup, so a re-applied template
    /// leaves no stale subscriptions. Clearing ItemsSource makes the first opening load the current
    /// header list.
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

      Dispatcher.BeginInvoke( DispatcherPriority.Loaded, new Action( () =>
      {
        this.UpdateTabPanelLayout();
      } ) );

    }

    /// <summary>
    /// The header list is attached lazily, on the first opening or after InitDropList has rebuilt
    /// it.
    /// </summary>
    void TabList_DropDownOpened( object sender, EventArgs e )
    {
      if( _tabListComboBox.ItemsSource == null || _newTabList )
      {
        _tabListComboBox.ItemsSource = _tabListValues;
        _newTabList = false;
      }
    }

    /// <summary>
    /// Picking an entry is a one-shot jump. The index is read and then reset to -1, so the same
    /// entry can be picked again. A target left of the window is reached by revealing tabs leftward
    /// one at a time, letting layout trim the right. A target right of the window is reached by
    /// collapsing tabs from the left until layout extends _lastVisibleTabIndex to it. Example:
    /// window 2..4, pick 6: tab 2 is collapsed, _scrollIndex becomes 3, layout refills, and this
    /// repeats until the last visible index reaches 6.
    /// </summary>
    void TabList_DropDownClosed( object sender, EventArgs e )
    {
      if( _tabListComboBox.SelectedIndex != -1 )
      {
        int selectedIndex = _tabListComboBox.SelectedIndex;
        _tabListComboBox.SelectedIndex = -1;

        TabItem newSelectedItem = this.ItemContainerGenerator.ContainerFromItem( this.Items[ selectedIndex ] ) as TabItem;


        //Ensure that Tabs are visible and scroll so that selected tab is always visible

        if( _scrollIndex > selectedIndex )
        {
          while( _scrollIndex > selectedIndex )
          {
            _scrollIndex--;
            var nextItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _scrollIndex ] ) as TabItem;
            nextItem.Visibility = Visibility.Visible;
            UpdateTabPanelLayout();

          }
        }
        else
        {
          if( _lastVisibleTabIndex < selectedIndex )
          {
            while( _lastVisibleTabIndex < selectedIndex )
            {
              var nextItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _scrollIndex ] ) as TabItem;
              nextItem.Visibility = Visibility.Collapsed;
              _scrollIndex++;
              UpdateTabPanelLayout();
            }
          }
        }

        // Selection happens after scrolling, so the chosen tab is already inside the visible
        // window.
        this.SelectedIndex = selectedIndex;
      }
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new TabControlAutomationPeer( this );
    }

    #region Commands
    /// <summary>
    /// Enabled only while tabs are hidden on the left.
    /// </summary>
    private void CanExecutePreviousTab( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = _scrollIndex > 0;
    }

    /// <summary>
    /// Shifts the window one step left by revealing the tab before it and collapsing the current
    /// last tab. The layout pass then refills or trims according to actual sizes.
    /// </summary>
    private void ExecutePreviousTab( object sender, ExecutedRoutedEventArgs e )
    {
      _scrollIndex--;
      var previousItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _scrollIndex ] ) as TabItem;
      previousItem.Visibility = Visibility.Visible;

      var lastItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _lastVisibleTabIndex ] ) as TabItem;
      lastItem.Visibility = Visibility.Collapsed;
      _lastVisibleTabIndex--;

      this.UpdateTabPanelLayout();
    }

    /// <summary>
    /// Enabled while the first shown tab is not the last item, even when every remaining tab
    /// already fits.
    /// </summary>
    private void CanExecuteNextTab( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = _scrollIndex < Items.Count - 1;
    }

    /// <summary>
    /// The target is one past the current last visible tab, or the current one at the end of the
    /// list. Each loop collapses the leftmost tab, reveals the next on the right and re-runs
    /// layout. It repeats until the right edge reaches the target, so a wide incoming tab can push
    /// out several tabs on the left. Example: window 0..2 of five tabs: target 3; tab 0 is
    /// collapsed, tab 3 is shown, and the loop stops if layout keeps tab 3.
    /// </summary>
    private void ExecuteNextTab( object sender, ExecutedRoutedEventArgs e )
    {
      int last = _lastVisibleTabIndex;
      if( _lastVisibleTabIndex < Items.Count - 1 )
        last = _lastVisibleTabIndex + 1;

      do
      {
        var lastItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _scrollIndex ] ) as TabItem;
        lastItem.Visibility = Visibility.Collapsed;
        _scrollIndex++;

        if( _lastVisibleTabIndex < Items.Count - 1 )
        {
          _lastVisibleTabIndex++;
          var nextItem = this.ItemContainerGenerator.ContainerFromItem( Items[ _lastVisibleTabIndex ] ) as TabItem;
          nextItem.Visibility = Visibility.Visible;
        }

        this.UpdateTabPanelLayout();

      } while( last > _lastVisibleTabIndex );
    }

    #endregion //Commands

    #endregion //Base Class Overrides

    #region ExtendedTabControlCacheContentManager Class

    //note: because we need to support Silverlight 4 we cannot use the reference parameter support that is included in Silverlight 5
    //      so there is no way to refactor this code out of the extended tabcontrol
    //      http://msdn.microsoft.com/en-us/library/office/gg585925(v=vs.95).aspx
    private class ExtendedTabControlCacheContentManager
    {
      #region Members

      /// <summary>
      /// Holds the hosting decorator and a StackPanel with one content control for each tab that
      /// has been selected, so content built once is kept.
      /// </summary>
      private ExtendedTabControl _extendedTabControl;
      private Decorator _decorator;

      //note: combobox is vertical holding the tabs as itemspanel and does not support animations so are using panel for content.
      private StackPanel _itemsHolder = new StackPanel();

      #endregion

      #region Constructors

      internal ExtendedTabControlCacheContentManager( ExtendedTabControl extendedTabControl, Decorator decorator )
      {
        _extendedTabControl = extendedTabControl;
        _decorator = decorator;
        _extendedTabControl.SelectionChanged += ExtendedTabControl_SelectionChanged;
      }

      #endregion

      #region Methods

      /// <summary>
      /// The StackPanel is detached from the old decorator first, because an element can have only
      /// one visual parent; the new decorator receives it on the next update.
      /// </summary>
      internal void ReplaceDecorator( Decorator newDecorator )
      {
        if( _decorator == newDecorator )
          return;

        _decorator.Child = null;
        _decorator = newDecorator;
      }

      #endregion

      #region Event Handlers

      /// <summary>
      /// With no selection or no generated container, the decorator is emptied. Otherwise the
      /// holder panel is hosted, a content control is created the first time a tab is selected, and
      /// only the entry whose TabItem is selected stays visible.
      /// </summary>
      internal void UpdateSelectedTabItemCacheContent( object selectedItem )
      {
        DependencyObject selectedContainer = _extendedTabControl.ItemContainerGenerator.ContainerFromItem( selectedItem );

        //note: if both conditions are not met then skip over this block and set the others visibility to collapsed
        if( ( selectedItem != null ) && ( selectedContainer != null ) )
        {
          if( _decorator.Child == null )
          {
            _decorator.Child = _itemsHolder;
          }

          ContentControl container = ExtendedTabControl.GetTabItemCachedContent( selectedContainer );

          if( container == null )
          {
            //note: container replacement content control that mimics the item container selected
            container = new ContentControl()
            {
              DataContext = selectedContainer,
              ContentTemplate = _extendedTabControl.CachedContentTemplate
            };

            // Binding to the container's Content keeps the cached copy in step when the tab's
            // content changes.
            container.SetBinding( ContentControl.ContentProperty, new Binding( "Content" ) { Source = selectedContainer } );
            // Stored on the container so later selections of the same tab reuse this control
            // instead of creating another.
            ExtendedTabControl.SetTabItemCachedContent( selectedContainer, container );
            _itemsHolder.Children.Add( container );
          }

          //Note: this could alternatively be done by adding a binding in TabItem style in XAML to datatemplate and a convertor
          foreach( ContentControl tabItemContent in _itemsHolder.Children )
          {
            // Each entry's DataContext is the TabItem it mirrors, which gives the selection check
            // without a separate lookup table.
            if( ( tabItemContent.DataContext is TabItem ) )
            {
              //Note: not very efficient doing this lookup but still quicker than animation since visibility is async in layout
              //Note: panel children supports slighly faster indexing than ItemCollections because it is a fixed size.
              tabItemContent.Visibility = ( tabItemContent.DataContext as TabItem ).IsSelected ? Visibility.Visible : Visibility.Collapsed;
            }
          }
        }
        else
        {
          _decorator.Child = null;
        }
      }

      private void ExtendedTabControl_SelectionChanged( object sender, SelectionChangedEventArgs e )
      {
        // SelectionChanged bubbles up from nested selectors, such as the template's list box or
        // selectors inside tab content, so only events raised by this tab control are handled.
        if( e.OriginalSource != _extendedTabControl )
          return;

        // An empty AddedItems yields null, which empties the decorator.
        object selectedItem = ( ( e.AddedItems != null ) && ( e.AddedItems.Count > 0 ) ) ? e.AddedItems[ 0 ] : null;

        this.UpdateSelectedTabItemCacheContent( selectedItem );
      }

      #endregion
    }

    #endregion
  }
}
