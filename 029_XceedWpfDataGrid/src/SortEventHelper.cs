/*
 * Declares a bubbling SortFinished routed event and raises it either from a SortEventHelper
 * instance or from any element passed in, through RoutedEventHelper.
 */
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  public class SortEventHelper : UIElement
  {
    public static readonly RoutedEvent SortFinishedEvent =
      EventManager.RegisterRoutedEvent( "SortFinished",
      RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( SortEventHelper ) );

    public event RoutedEventHandler SortFinished
    {
      add
      {
        this.AddHandler( SortFinishedEvent, value );
      }

      remove
      {
        this.RemoveHandler( SortFinishedEvent, value );
      }
    }

    internal RoutedEventArgs RaiseSortFinishedEvent()
    {
      return SortEventHelper.RaiseSortFinishedEvent( this );
    }

    /// <summary>
    /// Returns the args so callers can read Handled after routing; a null target returns null
    /// instead.
    /// </summary>
    internal static RoutedEventArgs RaiseSortFinishedEvent( DependencyObject target )
    {
      if( target == null )
        return null;

      RoutedEventArgs args = new RoutedEventArgs();
      // RoutedEvent must be set before raising, or routing fails.
      args.RoutedEvent = SortFinishedEvent;

      RoutedEventHelper.RaiseEvent( target, args );

      return args;
    }
  }
}
