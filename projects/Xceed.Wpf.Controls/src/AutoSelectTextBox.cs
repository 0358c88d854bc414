using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Controls.Primitives
{
  public delegate void QueryMoveFocusEventHandler( object sender, QueryMoveFocusEventArgs e );

  // Text box that selects its text on focus and hands the focus on (QueryMoveFocus, which a parent such as
  // DateLayoutPanel may refuse) when its text reaches MaxLength or the caret leaves it with the arrow keys.
  public class AutoSelectTextBox : TextBox
  {
    /// <summary>
    /// Bubbles, so any ancestor can refuse the move through QueryMoveFocusEventArgs.
    /// </summary>
    public static readonly RoutedEvent QueryMoveFocusEvent = EventManager.RegisterRoutedEvent( "QueryMoveFocus",
      RoutingStrategy.Bubble, typeof( QueryMoveFocusEventHandler ), typeof( AutoSelectTextBox ) );

    public static readonly DependencyProperty AutoSelectOnFocusProperty = DependencyProperty.Register( "AutoSelectOnFocus",
      typeof( bool ), typeof( AutoSelectTextBox ), new UIPropertyMetadata( true ) );

    public static readonly DependencyProperty AutoMoveFocusProperty = DependencyProperty.Register( "AutoMoveFocus",
      typeof( bool ), typeof( AutoSelectTextBox ), new UIPropertyMetadata( false ) );

    public bool AutoSelectOnFocus
    {
      get { return ( bool )GetValue( AutoSelectOnFocusProperty ); }
      set { SetValue( AutoSelectOnFocusProperty, value ); }
    }

    public bool AutoMoveFocus
    {
      get { return ( bool )GetValue( AutoMoveFocusProperty ); }
      set { SetValue( AutoMoveFocusProperty, value ); }
    }

    protected override void OnGotKeyboardFocus( KeyboardFocusChangedEventArgs e )
    {
      base.OnGotKeyboardFocus( e );

      if( this.AutoSelectOnFocus )
        this.SelectAll();
    }

    protected override void OnPreviewKeyDown( KeyEventArgs e )
    {
      if( this.AutoMoveFocus && !e.Handled )
      {
        // Only with the caret at an edge and no selection; otherwise the arrows keep moving within
        // the text. Handled is set only when the focus really moved, so a refused move leaves the
        // key to normal handling.
        if( ( e.Key == Key.Left ) && ( this.CaretIndex == 0 ) && ( this.SelectionLength == 0 ) )
          e.Handled = this.MoveFocus( FocusNavigationDirection.Left, false );
        else if( ( e.Key == Key.Right ) && ( this.CaretIndex == this.Text.Length ) && ( this.SelectionLength == 0 ) )
          e.Handled = this.MoveFocus( FocusNavigationDirection.Right, false );
      }

      base.OnPreviewKeyDown( e );
    }

    protected override void OnTextChanged( TextChangedEventArgs e )
    {
      base.OnTextChanged( e );

      // Only while focused, so text set by code or binding never steals focus. MaxLength 0 means
      // no limit. The caret must be at the end, so editing the middle of a full box does not jump
      // away.
      if( this.AutoMoveFocus && this.IsKeyboardFocusWithin && ( this.MaxLength > 0 ) && ( this.Text.Length >= this.MaxLength )
        && ( this.CaretIndex == this.Text.Length ) )
      {
        this.MoveFocus( FocusNavigationDirection.Right, true );
      }
    }

    // Asks the parents first; true when the focus moved.
    private bool MoveFocus( FocusNavigationDirection direction, bool reachedMaxLength )
    {
      var query = new QueryMoveFocusEventArgs( direction, reachedMaxLength );
      this.RaiseEvent( query );

      // A parent's refusal wins; no traversal is attempted.
      if( !query.CanMoveFocus )
        return false;

      // Returns whether the focus actually moved.
      return this.MoveFocus( new TraversalRequest( direction ) );
    }
  }
}
