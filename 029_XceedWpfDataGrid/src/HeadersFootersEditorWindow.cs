/*
 * Hosts a headers-and-footers editor in a resizable tool window that is kept off the taskbar. The
 * constructor copies the grid and its context from the configuration into the window's read-only
 * grid properties. It also bounds the first content-sized layout with the configuration's minimum
 * and maximum sizes; once the window has loaded, those limits and SizeToContent are cleared. The
 * window closes on ApplicationCommands.Close or when its content raises
 * HeadersFootersEditorEvents.ClosedEvent.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class HeadersFootersEditorWindow : Window
  {
    static HeadersFootersEditorWindow()
    {
      ResizeModeProperty.OverrideMetadata( typeof( HeadersFootersEditorWindow ), new FrameworkPropertyMetadata( ResizeMode.CanResizeWithGrip ) );
      ShowInTaskbarProperty.OverrideMetadata( typeof( HeadersFootersEditorWindow ), new FrameworkPropertyMetadata( false ) );
      WindowStyleProperty.OverrideMetadata( typeof( HeadersFootersEditorWindow ), new FrameworkPropertyMetadata( WindowStyle.ToolWindow ) );
    }

    internal HeadersFootersEditorWindow( HeadersFootersEditorWindowConfiguration configuration )
    {
      if( configuration == null )
        throw new ArgumentNullException( "configuration" );

      // Both properties are read-only, so they are set through their property keys.
      this.SetValue( DataGridControl.ParentDataGridControlPropertyKey, configuration.DataGridContext.DataGridControl );
      this.SetValue( DataGridControl.DataGridContextPropertyKey, configuration.DataGridContext );

      this.MinWidth = configuration.StartMinSize.Width;
      this.MaxWidth = configuration.StartMaxSize.Width;
      this.MinHeight = configuration.StartMinSize.Height;
      this.MaxHeight = configuration.StartMaxSize.Height;

      // The window first sizes itself to its content, but only within the starting limits set
      // above.
      this.SizeToContent = SizeToContent.WidthAndHeight;

      this.Loaded += new RoutedEventHandler( this.OnLoaded );
      // The handler is added without handledEventsToo, so a ClosedEvent already marked handled
      // below does not close the window.
      this.AddHandler( HeadersFootersEditorEvents.ClosedEvent, new RoutedEventHandler( OnHeadersFootersEditorClosed ) );

      this.CommandBindings.Add( new CommandBinding( ApplicationCommands.Close, new ExecutedRoutedEventHandler( this.OnCloseCommand ) ) );
    }

    private void OnLoaded( object sender, RoutedEventArgs e )
    {
      // The handler detaches itself, so the limits are cleared only on the first Loaded; after
      // that the user can resize without them.
      this.Loaded -= this.OnLoaded;

      this.ClearValue( MaxWidthProperty );
      this.ClearValue( MaxHeightProperty );
      this.ClearValue( MinWidthProperty );
      this.ClearValue( MinHeightProperty );
      this.ClearValue( SizeToContentProperty );
    }

    private void OnCloseCommand( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;

      this.Close();
    }

    private void OnHeadersFootersEditorClosed( object sender, RoutedEventArgs e )
    {
      this.Close();
    }
  }
}
