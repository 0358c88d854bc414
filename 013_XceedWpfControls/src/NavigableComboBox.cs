/*
 * Makes a combo box whose arrow keys move keyboard focus to neighbouring controls instead of
 * changing the selection, as long as the combo box itself has focus. The wheel does not change the
 * selection while the list is closed; instead it is passed on to the parent.
 */
namespace Xceed.Wpf.Controls
{
  using System.Windows;
  using System.Windows.Automation;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Input;
  using Primitives;

  public class NavigableComboBox : ComboBox
  {
    static NavigableComboBox()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( NavigableComboBox ), new FrameworkPropertyMetadata( typeof( NavigableComboBox ) ) );

      // Gives every instance the same default automation id and name unless they are set on the
      // instance.
      AutomationProperties.AutomationIdProperty.OverrideMetadata( typeof( NavigableComboBox ), new UIPropertyMetadata( "NavigableComboBox" ) );
      AutomationProperties.NameProperty.OverrideMetadata( typeof( NavigableComboBox ), new UIPropertyMetadata( "NavigableComboBox" ) );
    }

    protected override void OnPreviewKeyDown( KeyEventArgs e )
    {
      if( ( e.Key == Key.Down )                                      ||
          ( e.Key == Key.Up )                                        ||
          ( e.Key == Key.Left )                                      ||
          ( e.Key == Key.Right ) )
      {
        // Only key presses aimed at the combo box itself are redirected; keys from its items or an
        // editable text part go to the base handling.
        if( e.OriginalSource == this )
        {
          e.Handled = true;

          FocusNavigationDirection direction;
          switch( e.Key )
          {
            case Key.Down:
              direction = FocusNavigationDirection.Down;
              break;

            case Key.Up:
              direction = FocusNavigationDirection.Up;
              break;

            case Key.Left:
              direction = FocusNavigationDirection.Left;
              break;

            case Key.Right:
              direction = FocusNavigationDirection.Right;
              break;

            default:
              direction = FocusNavigationDirection.Next;
              break;
          }

          // Handled is set first, so the base class never sees the key and the selection stays as
          // it is.
          this.MoveFocus( new TraversalRequest( direction ) );
          return;
        }
      }

      base.OnPreviewKeyDown( e );
    }

    protected override void OnPreviewMouseWheel( MouseWheelEventArgs e )
    {
      base.OnPreviewMouseWheel( e );

      // The wheel is taken over only when focus is inside the closed combo box; with the list
      // open, the base behaviour scrolls the list.
      if( this.IsKeyboardFocusWithin && !this.IsDropDownOpen )
      {
        e.Handled = true;

        // A fresh bubbling MouseWheel event is raised on the visual parent, so an enclosing scroll
        // viewer can still scroll.
        var newEventArg = new MouseWheelEventArgs( e.MouseDevice, e.Timestamp, e.Delta ) { RoutedEvent = Mouse.MouseWheelEvent };
        ( this.VisualParent as UIElement )?.RaiseEvent( newEventArg );
      }
    }
  }
}
