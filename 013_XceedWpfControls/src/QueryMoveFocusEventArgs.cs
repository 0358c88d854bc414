/*
 * Routed event data for AutoSelectTextBox.QueryMoveFocusEvent, carrying the navigation direction
 * and whether the text reached its maximum length. A handler can clear CanMoveFocus to veto the
 * move, as DateLayoutPanel does for its last field.
 */
namespace Xceed.Wpf.Controls
{
  using System.Windows;
  using System.Windows.Input;
  using Primitives;

  public class QueryMoveFocusEventArgs : RoutedEventArgs
  {
    /// <summary>
    /// Private, so any instance has to go through the internal constructor, which ties it to the
    /// routed event.
    /// </summary>
    private QueryMoveFocusEventArgs()
    {
    }

    internal QueryMoveFocusEventArgs( FocusNavigationDirection direction, bool reachedMaxLength )
      : base( AutoSelectTextBox.QueryMoveFocusEvent )
    {
      this.FocusNavigationDirection = direction;
      this.ReachedMaxLength = reachedMaxLength;
    }

    public FocusNavigationDirection FocusNavigationDirection
    {
      get;
    }

    public bool ReachedMaxLength
    {
      get;
    }

    /// <summary>
    /// Starts as true, so focus may move unless a handler sets it to false.
    /// </summary>
    public bool CanMoveFocus
    {
      get;
      set;
    } = true;
  }
}
