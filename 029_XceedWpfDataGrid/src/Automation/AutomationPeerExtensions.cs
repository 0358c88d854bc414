/*
 * Extension helpers that let data grid automation peers search items, change selection, bring
 * items into view and refresh UI Automation caches. Refreshing a peer's children schedules a
 * background-priority ResetChildrenCache for each peer up the EventsSource chain, and a shared
 * table of pending dispatcher operations keeps one pending reset per peer. The two FindItem
 * overloads walk items in order, fetch each item's peer and test it with IsItemFound, which reads
 * one of six supported properties and compares it after TypeConverter conversion. Each selection
 * change is bracketed by a SelectionChangerManager Begin/End pair, and BringIntoView runs at once
 * on the UI thread or re-posts itself once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Xceed.Utils.Collections;

namespace Xceed.Wpf.DataGrid.Automation
{
  internal static class AutomationPeerExtensions
  {
    /// <summary>
    /// For each peer from source up the EventsSource chain, InvalidateChildrenCache walks the chain
    /// again from that peer, so upper peers are reached more than once; for chain A→B→C, A
    /// schedules A, B and C, then B and C find their resets already pending and add nothing.
    /// </summary>
    internal static void RefreshChildrenCache( this AutomationPeer source )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      for( AutomationPeer peer = source; peer != null; peer = peer.EventsSource )
      {
        InvalidateChildrenCache( peer );
      }
    }

    /// <summary>
    /// Unlike the children cache, each peer in the EventsSource chain is invalidated synchronously
    /// here, with nothing deferred through the dispatcher.
    /// </summary>
    internal static void RefreshPeer( this AutomationPeer source )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      for( AutomationPeer peer = source; peer != null; peer = peer.EventsSource )
      {
        peer.InvalidatePeer();
      }
    }

    /// <summary>
    /// Both overloads pass force true, so if the grid is not ready the request is re-posted once
    /// through the dispatcher.
    /// </summary>
    internal static void BringIntoView( this ContextualDataGridContentAutomationPeer source, object item )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      BringIntoView( source.DataGridContext, item, true );
    }

    internal static void BringIntoView( this ContextualDataGridElementAutomationPeer source, object item )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      BringIntoView( source.DataGridContext, item, true );
    }

    /// <summary>
    /// A propertyId of 0 matches the first item that has a peer; any other id must be one of the
    /// six that TryGetPropertyValue can read.
    /// </summary>
    internal static AutomationPeer FindItem( this DataGridContextAutomationPeer source, AutomationPeer startAfter, int propertyId, object value )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      if( ( propertyId != 0 ) && ( !IsPropertySupportedForExtraction( propertyId ) ) )
        throw new ArgumentException( "Property not supported" );

      try
      {
        // CollectionViewWrapper supplies the Count, IndexOf and GetItemAt used for the indexed
        // scan below.
        CollectionViewWrapper items = new CollectionViewWrapper( source.DataGridContext.Items );
        int count = items.Count;

        if( count <= 0 )
          return null;

        int step = 0;

        // A startAfter that is not a data row peer, has no item, or whose item is not in Items
        // ends the search with null rather than restarting from the top.
        if( startAfter != null )
        {
          var dataRowPeer = startAfter as IDataRowAutomationPeer;

          if( ( dataRowPeer == null ) || ( dataRowPeer.Item == null ) )
            return null;

          step = items.IndexOf( dataRowPeer.Item );
          if( step < 0 )
            return null;

          // Start with item after this one
          step++;
        }

        for( int i = step; i < count; i++ )
        {
          // An item without a peer gives null, which IsItemFound treats as no match.
          var result = source.GetItemPeer( items.GetItemAt( i ) );

          if( IsItemFound( result, propertyId, value ) )
          {
            return result;
          }
        }
      }
      finally
      {
        // Runs on every exit, including the early null returns and a found result.
        source.RefreshChildrenCache();
      }

      return null;
    }

    /// <summary>
    /// Scans the group's leaf items in enumeration order and skips items whose own group is not
    /// IsComputedExpanded; peers come from the context peer, not from the group peer.
    /// </summary>
    internal static AutomationPeer FindItem( this DataGridGroupAutomationPeer source, AutomationPeer startAfter, int propertyId, object value )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      if( ( propertyId != 0 ) && ( !IsPropertySupportedForExtraction( propertyId ) ) )
        throw new ArgumentException( "Property not supported" );

      try
      {
        DataGridContextAutomationPeer contextPeer = source.DataGridContextPeer;
        DataGridContext context = source.DataGridContext;

        if( context == null )
          return null;

        using( var items = source.Group.GetLeafItems().GetEnumerator() )
        {
          // An empty group yields null; the finally block still refreshes the cache.
          if( !items.MoveNext() )
            return null;

          if( startAfter != null )
          {
            var dataRowPeer = startAfter as IDataRowAutomationPeer;

            if( dataRowPeer == null )
              return null;

            object item = dataRowPeer.Item;

            if( item == null )
              return null;

            // Items are matched with object.Equals, so an equal but distinct instance stops the
            // scan too.
            while( !object.Equals(items.Current, item) )
            {
              if( !items.MoveNext() )
              {
                // We did not find our item
                return null;
              }
            }

            Group itemGroup = context.GetGroupFromItem( item );
            // When startAfter's item sits in a collapsed group, the search returns null instead of
            // continuing.
            if( (itemGroup == null) || ( !itemGroup.IsComputedExpanded ))
              return null;

            if( !items.MoveNext() )
              return null;
          }

          // do/while because the enumerator already sits on the first candidate, either the first
          // leaf or the one after startAfter.
          do
          {
            Group itemGroup = context.GetGroupFromItem( items.Current );
            if( ( itemGroup != null ) && ( itemGroup.IsComputedExpanded ) )
            {
              var result = contextPeer.GetItemPeer( items.Current );
              if( IsItemFound( result, propertyId, value ) )
              {
                return result;
              }
            }
          } while( items.MoveNext() );
        }
      }
      finally
      {
        source.RefreshChildrenCache();
      }

      return null;
    }

    /// <summary>
    /// itemIndex is looked up directly in the context's selected-items store; without a context the
    /// answer is false.
    /// </summary>
    internal static bool IsSelected( this RowBaseAutomationPeer source, int itemIndex )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      DataGridContext dataGridContext = source.DataGridContext;

      if( dataGridContext == null )
        return false;

      return dataGridContext.SelectedItemsStore.Contains( itemIndex );
    }

    /// <summary>
    /// Replaces the current selection with this single item. A null item or missing context does
    /// nothing.
    /// </summary>
    internal static void SelectJustThisItem( this RowBaseAutomationPeer source, object item, int itemIndex )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      DataGridContext dataGridContext = source.DataGridContext;

      if( ( item == null ) || ( dataGridContext == null ) )
        return;

      DataGridControl dataGridControl = dataGridContext.DataGridControl;

      // End runs in finally so the manager's Begin/End bracket is closed even when the selection
      // change throws.
      dataGridControl.SelectionChangerManager.Begin();
      try
      {
        dataGridControl.SelectionChangerManager.SelectJustThisItem( dataGridContext, itemIndex, item );
      }
      finally
      {
        dataGridControl.SelectionChangerManager.End( true, true );
      }
    }

    internal static void AddItemToSelection( this RowBaseAutomationPeer source, object item, int itemIndex )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      DataGridContext dataGridContext = source.DataGridContext;

      if( ( item == null ) || ( dataGridContext == null ) )
        return;

      DataGridControl dataGridControl = dataGridContext.DataGridControl;

      // In single selection mode, selecting the item already selected is allowed, but any other
      // item throws while something is selected.
      if( dataGridControl.SelectionModeToUse == SelectionMode.Single )
      {
        // The != here compares references, so an equal but distinct object counts as a different
        // item.
        if( (dataGridControl.SelectedItem != null) && (dataGridControl.SelectedItem != item))
          throw new InvalidOperationException( "An attempt was made to select more than 1 item." );
      }

      dataGridControl.SelectionChangerManager.Begin();
      try
      {
        // The item is added as a one-item range at itemIndex, keeping existing selections.
        dataGridControl.SelectionChangerManager.SelectItems( dataGridContext, new SelectionRangeWithItems( itemIndex, item ) );
      }
      finally
      {
        dataGridControl.SelectionChangerManager.End( true, true );
      }
    }

    internal static void RemoveItemFromSelection( this RowBaseAutomationPeer source, object item, int itemIndex )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      DataGridContext dataGridContext = source.DataGridContext;

      if( ( item == null ) || ( dataGridContext == null ) )
        return;

      DataGridControl dataGridControl = dataGridContext.DataGridControl;

      dataGridControl.SelectionChangerManager.Begin();
      try
      {
        // Removes the one-item range at itemIndex from the selection; a null item or missing
        // context does nothing.
        dataGridControl.SelectionChangerManager.UnselectItems( dataGridContext, new SelectionRangeWithItems( itemIndex, item ) );
      }
      finally
      {
        dataGridControl.SelectionChangerManager.End( true, true );
      }
    }

    /// <summary>
    /// Walks the EventsSource chain from source and schedules a deferred reset for each peer; no
    /// cache is reset synchronously.
    /// </summary>
    private static void InvalidateChildrenCache( this AutomationPeer source )
    {
      for( AutomationPeer peer = source; peer != null; peer = peer.EventsSource )
      {
        ScheduleResetChildrenCache( peer );
      }
    }

    /// <summary>
    /// Maps each peer to its last scheduled reset operation; all access goes through the
    /// collection's SyncRoot lock because it is a static shared table.
    /// </summary>
    private static readonly WeakDictionary<AutomationPeer, DispatcherOperation> s_resetChildrenCachePending = new WeakDictionary<AutomationPeer, DispatcherOperation>();

    private static void ResetChildrenCache( AutomationPeer peer )
    {
      lock( ( ( ICollection )s_resetChildrenCachePending ).SyncRoot )
      {
        // The entry is removed before the reset runs, so a refresh requested during or after the
        // reset schedules a new operation instead of being skipped.
        s_resetChildrenCachePending.Remove( peer );
      }

      peer.ResetChildrenCache();
    }

    private static void ScheduleResetChildrenCache( AutomationPeer peer )
    {
      lock( ( ( ICollection )s_resetChildrenCachePending ).SyncRoot )
      {
        DispatcherOperation operation;
        // A still-pending operation already covers this peer, so no second one is queued;
        // completed or aborted operations do not block a new one.
        if( s_resetChildrenCachePending.TryGetValue( peer, out operation ) && ( operation != null ) && ( operation.Status == DispatcherOperationStatus.Pending ) )
          return;

        Action<AutomationPeer> action = new Action<AutomationPeer>( ResetChildrenCache );

        // Background priority defers the reset until higher-priority dispatcher work has run,
        // letting several refresh requests in a row collapse into one reset.
        operation = peer.Dispatcher.BeginInvoke( DispatcherPriority.Background, action, peer );

        s_resetChildrenCachePending.Add( peer, operation );
      }
    }

    /// <summary>
    /// A null item or context does nothing.
    /// </summary>
    private static void BringIntoView( DataGridContext dataGridContext, object item, bool force )
    {
      if( ( item == null ) || ( dataGridContext == null ) )
        return;

      DataGridControl dataGridControl = dataGridContext.DataGridControl;
      Dispatcher dispatcher = dataGridControl.Dispatcher;

      // Scrolling happens only on the UI thread and only after the context's generator has
      // produced its containers.
      if( dispatcher.CheckAccess() && ( dataGridContext.CustomItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated ) )
      {
        dataGridControl.BringItemIntoViewHelper( dataGridContext, item );
      }
      else if( force )
      {
        // The retry is posted with force false, so if the grid is still not ready at Loaded
        // priority the request is dropped instead of re-posting forever.
        dispatcher.BeginInvoke( DispatcherPriority.Loaded, new Action<DataGridContext, object, bool>( BringIntoView ), dataGridContext, item, false );
      }
    }

    /// <summary>
    /// Returns false for a missing peer, true for any peer when propertyId is 0, and otherwise
    /// compares the peer's property value with value.
    /// </summary>
    private static bool IsItemFound( AutomationPeer source, int propertyId, object value )
    {
      if( source == null )
        return false;

      if( propertyId == 0 )
        return true;

      object itemValue;

      if( !source.TryGetPropertyValue( propertyId, out itemValue ) )
        return false;

      if( ( itemValue == null ) || ( value == null ) )
        return ( itemValue == value );

      try
      {
        object valueToConvert;

        Type searchingValueType = value.GetType();
        Type itemValueType = itemValue.GetType();

        // First tries converting the search value to the item value's type with the search type's
        // converter, then falls back to the item type's converter converting from the search type;
        // both use the invariant culture. Example: searching IsSelected with the string "True"
        // fails the first step, then BooleanConverter converts it to true, which equals a selected
        // item's boxed true.
        TypeConverter converter = TypeDescriptor.GetConverter( searchingValueType );
        if( ( converter != null ) && converter.CanConvertTo( itemValueType ) )
        {
          valueToConvert = converter.ConvertTo( null, CultureInfo.InvariantCulture, value, itemValueType );
        }
        else
        {
          converter = TypeDescriptor.GetConverter( itemValueType );
          if( ( converter != null ) && converter.CanConvertFrom( searchingValueType ) )
          {
            valueToConvert = converter.ConvertFrom( null, CultureInfo.InvariantCulture, value );
          }
          else
            return false;
        }

        // object.Equals compares boxed values by value, so an int 5 matches an int 5.
        return object.Equals( valueToConvert, itemValue );
      }
      catch( Exception )
      {
        // The conversion was not possible
        return false;
      }
    }

    /// <summary>
    /// Reads one of six properties from the peer; pattern properties succeed only when the peer
    /// exposes that pattern, and any exception thrown while reading yields false.
    /// </summary>
    private static bool TryGetPropertyValue( this AutomationPeer source, int propertyId, out object value )
    {
      value = null;

      if( source != null )
      {
        try
        {
          if( AutomationElementIdentifiers.NameProperty.Id == propertyId )
          {
            value = source.GetName();
            return true;
          }

          if( AutomationElementIdentifiers.AutomationIdProperty.Id == propertyId )
          {
            value = source.GetAutomationId();
            return true;
          }

          if( AutomationElementIdentifiers.ClassNameProperty.Id == propertyId )
          {
            value = source.GetClassName();
            return true;
          }

          if( AutomationElementIdentifiers.ControlTypeProperty.Id == propertyId )
          {
            // The ControlType's Id is stored, since that integer is the form in which the control
            // type is compared; a control type with no mapping makes GetControlType return null,
            // and the resulting exception is caught below, giving false.
            value = GetControlType( source ).Id;
            return true;
          }

          if( SelectionItemPatternIdentifiers.IsSelectedProperty.Id == propertyId )
          {
            ISelectionItemProvider provider = source.GetPattern( PatternInterface.SelectionItem ) as ISelectionItemProvider;
            if( provider != null )
            {
              value = provider.IsSelected;
              return true;
            }
          }
          else if( ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty.Id == propertyId )
          {
            IExpandCollapseProvider provider = source.GetPattern( PatternInterface.ExpandCollapse ) as IExpandCollapseProvider;
            if( provider != null )
            {
              value = provider.ExpandCollapseState;
              return true;
            }
          }
        }
        catch( Exception )
        {
        }
      }

      return false;
    }

    private static bool IsPropertySupportedForExtraction( int propertyId )
    {
      // Must list exactly the ids TryGetPropertyValue handles, since FindItem rejects any nonzero
      // id not in this list.
      return ( AutomationElementIdentifiers.NameProperty.Id == propertyId ) || ( AutomationElementIdentifiers.AutomationIdProperty.Id == propertyId ) || ( AutomationElementIdentifiers.ClassNameProperty.Id == propertyId ) || ( AutomationElementIdentifiers.ControlTypeProperty.Id == propertyId ) || ( SelectionItemPatternIdentifiers.IsSelectedProperty.Id == propertyId ) || ( ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty.Id == propertyId );
    }

    /// <summary>
    /// Translates the peer-side AutomationControlType into the client-side ControlType object; any
    /// value not listed returns null.
    /// </summary>
    private static ControlType GetControlType( AutomationPeer itemPeer )
    {
      switch( itemPeer.GetAutomationControlType() )
      {
        case AutomationControlType.Button:
          return ControlType.Button;

        case AutomationControlType.Calendar:
          return ControlType.Calendar;

        case AutomationControlType.CheckBox:
          return ControlType.CheckBox;

        case AutomationControlType.ComboBox:
          return ControlType.ComboBox;

        case AutomationControlType.Edit:
          return ControlType.Edit;

        case AutomationControlType.Hyperlink:
          return ControlType.Hyperlink;

        case AutomationControlType.Image:
          return ControlType.Image;

        case AutomationControlType.ListItem:
          return ControlType.ListItem;

        case AutomationControlType.List:
          return ControlType.List;

        case AutomationControlType.Menu:
          return ControlType.Menu;

        case AutomationControlType.MenuBar:
          return ControlType.MenuBar;

        case AutomationControlType.MenuItem:
          return ControlType.MenuItem;

        case AutomationControlType.ProgressBar:
          return ControlType.ProgressBar;

        case AutomationControlType.RadioButton:
          return ControlType.RadioButton;

        case AutomationControlType.ScrollBar:
          return ControlType.ScrollBar;

        case AutomationControlType.Slider:
          return ControlType.Slider;

        case AutomationControlType.Spinner:
          return ControlType.Spinner;

        case AutomationControlType.StatusBar:
          return ControlType.StatusBar;

        case AutomationControlType.Tab:
          return ControlType.Tab;

        case AutomationControlType.TabItem:
          return ControlType.TabItem;

        case AutomationControlType.Text:
          return ControlType.Text;

        case AutomationControlType.ToolBar:
          return ControlType.ToolBar;

        case AutomationControlType.ToolTip:
          return ControlType.ToolTip;

        case AutomationControlType.Tree:
          return ControlType.Tree;

        case AutomationControlType.TreeItem:
          return ControlType.TreeItem;

        case AutomationControlType.Custom:
          return ControlType.Custom;

        case AutomationControlType.Group:
          return ControlType.Group;

        case AutomationControlType.Thumb:
          return ControlType.Thumb;

        case AutomationControlType.DataGrid:
          return ControlType.DataGrid;

        case AutomationControlType.DataItem:
          return ControlType.DataItem;

        case AutomationControlType.Document:
          return ControlType.Document;

        case AutomationControlType.SplitButton:
          return ControlType.SplitButton;

        case AutomationControlType.Window:
          return ControlType.Window;

        case AutomationControlType.Pane:
          return ControlType.Pane;

        case AutomationControlType.Header:
          return ControlType.Header;

        case AutomationControlType.HeaderItem:
          return ControlType.HeaderItem;

        case AutomationControlType.Table:
          return ControlType.Table;

        case AutomationControlType.TitleBar:
          return ControlType.TitleBar;

        case AutomationControlType.Separator:
          return ControlType.Separator;

        default:
          break;
      }

      return null;
    }
  }
}
