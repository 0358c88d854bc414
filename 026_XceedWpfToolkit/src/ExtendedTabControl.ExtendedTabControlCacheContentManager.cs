/*
 * Builds and keeps one ContentControl per tab, bound to that tab's Content and stored on the tab
 * through TabItemCachedContent, and shows the selected tab's wrapper in a Decorator so tab content
 * is not rebuilt on each switch. The owning control creates the manager when CacheTabControl is
 * set on a Decorator. After that, the manager refreshes on each SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
  public partial class ExtendedTabControl
  {
    private class ExtendedTabControlCacheContentManager
    {
      private ExtendedTabControl _extendedTabControl;
      private Decorator _decorator;
      private HashSet<ContentControl> _itemsHolder = new HashSet<ContentControl>();

      internal ExtendedTabControlCacheContentManager( ExtendedTabControl extendedTabControl, Decorator decorator )
      {
        _extendedTabControl = extendedTabControl;
        _decorator = decorator;

        _extendedTabControl.SelectionChanged += ExtendedTabControl_SelectionChanged;
      }

      internal void ReplaceDecorator( Decorator newDecorator )
      {
        if( _decorator == newDecorator )
          return;

        // A visual can have only one parent, so the old host must release the cached child before
        // the new host takes it.
        _decorator.Child = null;
        _decorator = newDecorator;
      }

      internal void UpdateSelectedTabItemCacheContent( object selectedItem )
      {
        var selectedTabItem = _extendedTabControl.ItemContainerGenerator.ContainerFromItem( selectedItem );
        if( ( selectedItem == null ) || ( selectedTabItem == null ) )
        {
          _decorator.Child = null;
          return;
        }

        var cachedContent = ExtendedTabControl.GetTabItemCachedContent( selectedTabItem );
        if( cachedContent == null )
        {
          cachedContent = new ContentControl() { DataContext = selectedTabItem, ContentTemplate = _extendedTabControl.CachedContentTemplate };
          cachedContent.SetBinding( ContentControl.ContentProperty, new System.Windows.Data.Binding( "Content" ) { Source = selectedTabItem } );
          ExtendedTabControl.SetTabItemCachedContent( selectedTabItem, cachedContent );
          _itemsHolder.Add( cachedContent ); //to keep a ref to generated cache content in order to avoid GC
        }

        // The child to show is found by scanning all wrappers for the selected tab's wrapper. If
        // none matches, the decorator keeps its previous child.
        var contentControl = _itemsHolder.FirstOrDefault( contentControl => ( contentControl.DataContext is TabItem ) && ( ( TabItem ) contentControl.DataContext ).IsSelected );
        if( contentControl != null )
        {
          _decorator.Child = contentControl;
        }
      }

      private void ExtendedTabControl_SelectionChanged( object sender, SelectionChangedEventArgs e )
      {
        // SelectionChanged bubbles, so changes raised by selectors inside tab content are ignored
        // here.
        if( e.OriginalSource != _extendedTabControl )
          return;

        var selectedItem = ( e.AddedItems != null ) && ( e.AddedItems.Count > 0 ) ? e.AddedItems[ 0 ] : null;
        UpdateSelectedTabItemCacheContent( selectedItem );
      }
    }
  }
}
