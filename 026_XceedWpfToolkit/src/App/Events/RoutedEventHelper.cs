using System;
using System.Windows;

namespace App.Events
{
	/// <summary>
	/// Some helper methods to manage routed events
	/// </summary>
	internal static class RoutedEventHelper
	{
		/// <summary>
		/// Raises a routed event on the given instance, if it is a UIElement or a ContentElement
		/// </summary>
		internal static void RaiseRoutedEvent(object instance, object routedEvent)
		{
			// Instances that are neither a UIElement nor a ContentElement are ignored silently;
			// the argument cast throws if routedEvent is not RoutedEventArgs.
			if (instance is UIElement element)
				element.RaiseEvent((RoutedEventArgs)routedEvent);

			else if (instance is ContentElement contentElement)
				contentElement.RaiseEvent((RoutedEventArgs)routedEvent);
		}

		internal static void AddRoutedHandler(object instance, object routedEvent, object eventHandler)
		{
			// UIElement and ContentElement are separate classes, so the order of these checks does
			// not change which branch runs.
			if (instance is ContentElement contentElement)
				contentElement.AddHandler((RoutedEvent)routedEvent, (Delegate)eventHandler);

			else if (instance is UIElement element)
				element.AddHandler((RoutedEvent)routedEvent, (Delegate)eventHandler);
		}

		/// <summary>
		/// Like adding, any other instance type does nothing, and a handler that was never added
		/// causes no error.
		/// </summary>
		internal static void RemoveRoutedHandler(object instance, object routedEvent, object eventHandler)
		{
			if (instance is UIElement element)
				element.RemoveHandler((RoutedEvent)routedEvent, (Delegate)eventHandler);

			else if (instance is ContentElement contentElement)
				contentElement.RemoveHandler((RoutedEvent)routedEvent, (Delegate)eventHandler);
		}
	}
}
