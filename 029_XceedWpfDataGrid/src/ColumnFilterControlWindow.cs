/*
 * A tool window shows the column filter UI outside the grid, set up from a
 * ColumnFilterControlWindowConfiguration. The constructor copies the parent grid, the data grid
 * context and the filter context onto the window, so its content resolves them as it would inside
 * the grid. It also applies starting size limits together with SizeToContent. On the first Loaded
 * the window is moved to fit inside the placement rectangle, and then those limits and
 * SizeToContent are cleared so the user can resize freely. The Close and CloseFilter commands and
 * the bubbling Closed routed event all close the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  internal class ColumnFilterControlWindow : Window
  {
    /// <summary>
    /// A bubbling routed event; the handler added in the constructor closes the window whenever it
    /// reaches it.
    /// </summary>
    internal static readonly RoutedEvent ClosedEvent;

    static ColumnFilterControlWindow()
    {
      ClosedEvent = EventManager.RegisterRoutedEvent( "Closed",
        RoutingStrategy.Bubble,
        typeof( RoutedEventHandler ),
        typeof( ColumnFilterControlWindow ) );

      // The defaults give a window that resizes with a grip, does not appear in the taskbar and
      // uses tool-window chrome.
      ResizeModeProperty.OverrideMetadata( typeof( ColumnFilterControlWindow ), new FrameworkPropertyMetadata( ResizeMode.CanResizeWithGrip ) );
      ShowInTaskbarProperty.OverrideMetadata( typeof( ColumnFilterControlWindow ), new FrameworkPropertyMetadata( false ) );
      WindowStyleProperty.OverrideMetadata( typeof( ColumnFilterControlWindow ), new FrameworkPropertyMetadata( WindowStyle.ToolWindow ) );
    }

    internal ColumnFilterControlWindow( ColumnFilterControlWindowConfiguration configuration )
    {
      if( configuration == null )
        throw new System.ArgumentNullException( "configuration" );

      this.Configuration = configuration;

      // To get the right DataGridControl resource
      this.SetValue( DataGridControl.ParentDataGridControlPropertyKey, configuration.DataGridContext.DataGridControl );

      // To get the right DataGridContext
      DataGridControl.SetDataGridContext( this, configuration.DataGridContext );

      this.SetValue( ColumnFilterControl.ColumnFilterContextProperty, configuration.FilterContext );

      // These limits last only until Loaded; together with SizeToContent they bound the first
      // measured size.
      this.MinWidth = configuration.StartMinSize.Width;
      this.MaxWidth = configuration.StartMaxSize.Width;
      this.MinHeight = configuration.StartMinSize.Height;
      this.MaxHeight = configuration.StartMaxSize.Height;

      this.SizeToContent = SizeToContent.WidthAndHeight;

      this.Loaded += new RoutedEventHandler( this.OnLoaded );

      this.AddHandler( ColumnFilterControlWindow.ClosedEvent, new RoutedEventHandler( this.OnFilterEditorClosed ) );

      this.CommandBindings.Add( new CommandBinding( ApplicationCommands.Close, OnCloseCommand ) );
      this.CommandBindings.Add( new CommandBinding( DataGridCommands.CloseFilter, OnCloseCommand ) );
    }

    internal ColumnFilterControlWindowConfiguration Configuration
    {
      get;
    }

    private void UpdatePosition()
    {
      var placement = this.Configuration.Placement;
      if( placement.IsEmpty == true )
        return;

      // The window's actual size in screen coordinates, taken from the screen positions of its two
      // opposite corners.
      var windowBounds = new Rect(
        this.PointToScreen( new Point( 0, 0 ) ),
        this.PointToScreen( new Point( this.ActualWidth, this.ActualHeight ) ) );

      var newPoint = placement.TopLeft;

      // Shifts the window left so its right edge stays inside the placement, never past 0. For
      // example, placement X from 100 to 500 with a window width of 450 gives 100 + 450 > 500, so
      // X becomes 50.
      if( newPoint.X + windowBounds.Width > placement.Right )
      {
        newPoint.X = Math.Max( 0, placement.Right - windowBounds.Width );
      }

      // Same rule vertically: the window moves up so its bottom fits, with Y clamped at 0.
      if( newPoint.Y + windowBounds.Height > placement.Bottom )
      {
        newPoint.Y = Math.Max( 0, placement.Bottom - windowBounds.Height );
      }

      this.Left = newPoint.X;
      this.Top = newPoint.Y;
    }

    private void OnLoaded( object sender, RoutedEventArgs e )
    {
      // Unsubscribing makes the positioning and clearing below run only once.
      this.Loaded -= new RoutedEventHandler( this.OnLoaded );

      this.UpdatePosition();

      // Cleared after positioning, so the limits and automatic sizing shape only the first layout.
      this.ClearValue( FrameworkElement.MaxWidthProperty );
      this.ClearValue( FrameworkElement.MaxHeightProperty );
      this.ClearValue( FrameworkElement.MinWidthProperty );
      this.ClearValue( FrameworkElement.MinHeightProperty );
      this.ClearValue( Window.SizeToContentProperty );
    }

    private void OnCloseCommand( object sender, ExecutedRoutedEventArgs e )
    {
      // Marking the event handled stops the command from routing further once the window closes.
      e.Handled = true;
      this.Close();
    }

    private void OnFilterEditorClosed( object sender, RoutedEventArgs e )
    {
      this.Close();
    }
  }
}
