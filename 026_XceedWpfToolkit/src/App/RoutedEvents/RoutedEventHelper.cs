/*
 * Lets callers raise a routed event on a target typed as object, or add or remove a handler on it,
 * by forwarding the call to whichever of UIElement or ContentElement the target is. UIElement is
 * checked first, and a target of any other type, including null, is silently ignored.
 */
using System;
using System.Windows;

namespace App.RoutedEvents
{
	internal abstract class RoutedEventHelper
	{
		internal static void RaiseRoutedEvent(object target, object args)
		{
			if (target is UIElement)
			{
				(target as UIElement).RaiseEvent((RoutedEventArgs)args);
				return;
			}
			if (target is ContentElement)
			{
				(target as ContentElement).RaiseEvent((RoutedEventArgs)args);
			}
		}

		internal static void AddRoutedEventHandler(object target, object routedEvent, object handler)
		{
			UIElement uielement = target as UIElement;
			if (uielement != null)
			{
				// routedEvent and handler are cast here, so they must be a RoutedEvent and a
				// Delegate, or the cast throws.
				uielement.AddHandler((RoutedEvent)routedEvent, (Delegate)handler);
				return;
			}
			ContentElement contentElement = target as ContentElement;
			if (contentElement != null)
			{
				contentElement.AddHandler((RoutedEvent)routedEvent, (Delegate)handler);
			}
		}

		internal static void RemoveRoutedEventHandler(object target, object routedEvent, object handler)
		{
			UIElement uielement = target as UIElement;
			if (uielement != null)
			{
				uielement.RemoveHandler((RoutedEvent)routedEvent, (Delegate)handler);
				return;
			}
			ContentElement contentElement = target as ContentElement;
			if (contentElement != null)
			{
				contentElement.RemoveHandler((RoutedEvent)routedEvent, (Delegate)handler);
			}
		}
	}
}
