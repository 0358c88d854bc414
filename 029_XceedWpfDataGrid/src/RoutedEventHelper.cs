/*
 * Raises routed events and adds or removes their handlers on a target that may be either a
 * UIElement or a ContentElement, since DependencyObject itself has none of these methods. Each
 * method tries UIElement first, then ContentElement; any other target, null included, is silently
 * ignored.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  internal static class RoutedEventHelper
  {
    internal static void RaiseEvent( DependencyObject target, RoutedEventArgs args )
    {
      UIElement uiElement = target as UIElement;

      if( uiElement != null )
      {
        uiElement.RaiseEvent( args );
        // Return so the UIElement path skips the ContentElement cast.
        return;
      }

      ContentElement contentElement = target as ContentElement;

      // If the target is neither type, the args are never routed and Handled stays false.
      if( contentElement != null )
      {
        contentElement.RaiseEvent( args );
      }
    }

    internal static void AddHandler( DependencyObject element, RoutedEvent routedEvent, Delegate handler )
    {
      UIElement uiElement = element as UIElement;

      if( uiElement != null )
      {
        uiElement.AddHandler( routedEvent, handler );
        return;
      }

      ContentElement contentElement = element as ContentElement;

      if( contentElement != null )
      {
        contentElement.AddHandler( routedEvent, handler );
      }
    }

    /// <summary>
    /// Removal only takes effect when the same delegate given to AddHandler is passed.
    /// </summary>
    internal static void RemoveHandler( DependencyObject element, RoutedEvent routedEvent, Delegate handler )
    {
      UIElement uiElement = element as UIElement;

      if( uiElement != null )
      {
        uiElement.RemoveHandler( routedEvent, handler );
        return;
      }

      ContentElement contentElement = element as ContentElement;

      if( contentElement != null )
      {
        contentElement.RemoveHandler( routedEvent, handler );
      }
    }
  }
}
