/*
 * Shows a stats editor control in a modal tool window that is owned by the grid's window, and
 * reports whether the user chose to apply changes. Show builds a configuration with the grid
 * context and starting size limits. The constructor puts the grid and context on the window and
 * fixes its size, and OnLoaded lifts those limits so the user can resize. The Close command,
 * CancelEdit or the editor's closed event each end ShowDialog, after which the control's flag is
 * returned.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.DataGrid
{
  internal class StatsEditorWindow : Window
  {
    private StatsEditorWindow( StatsEditorWindowConfiguration configuration )
      : base()
    {
      if( configuration == null )
        throw new ArgumentNullException( "configuration" );

      Configuration = configuration;
      
      // These attach the grid and its context to the window itself.
      this.SetValue( DataGridControl.ParentDataGridControlPropertyKey, configuration.DataGridContext.DataGridControl );
      this.SetValue( DataGridControl.DataGridContextPropertyKey, configuration.DataGridContext );

      // Show passes 600×450 as both the minimum and the maximum, so the window opens at exactly
      // 600 by 450 until OnLoaded clears these values.
      MinWidth = configuration.StartMinSize.Width;
      MaxWidth = configuration.StartMaxSize.Width;
      MinHeight = configuration.StartMinSize.Height;
      MaxHeight = configuration.StartMaxSize.Height;
      SizeToContent = SizeToContent.WidthAndHeight;
      this.Loaded += OnLoaded;

      this.AddHandler( StatsEditorEvents.ClosedEvent, new RoutedEventHandler( OnStatsEditorClosed ) );
      
      this.CommandBindings.Add( new CommandBinding( ApplicationCommands.Close, OnCloseCommand ) );
      this.CommandBindings.Add( new CommandBinding( DataGridCommands.CancelEdit, OnCloseStatsEditor ) );
    }

    static StatsEditorWindow()
    {
      ResizeModeProperty.OverrideMetadata( typeof( StatsEditorWindow ), new FrameworkPropertyMetadata( ResizeMode.CanResizeWithGrip ) );
      ShowInTaskbarProperty.OverrideMetadata( typeof( StatsEditorWindow ), new FrameworkPropertyMetadata( false ) );
      WindowStyleProperty.OverrideMetadata( typeof( StatsEditorWindow ), new FrameworkPropertyMetadata( WindowStyle.ToolWindow ) );
    }

    internal StatsEditorWindowConfiguration Configuration { get; }

    internal static bool Show(DataGridContext dataGridContext, StatRowTemplateBuilder builder)
    {
      if( dataGridContext == null )
        return false;

      StatsEditorControl control = new StatsEditorControl() { StatRowTemplateBuilder = builder };
      DataGridControl dgControl = dataGridContext.DataGridControl;
      Size startMinSize = new Size( 600, 450 );
      Size startMaxSize = new Size( 600, 450 );
      StatsEditorWindowConfiguration configuration = new StatsEditorWindowConfiguration( dataGridContext, dgControl, startMinSize, startMaxSize );
      StatsEditorWindow window = new StatsEditorWindow( configuration );
      // BeginInit and EndInit group the content, owner and startup location into one
      // initialization, and the finally block makes sure EndInit runs even if setting them throws.
      window.BeginInit();
      try
      {
        window.Content = control;
        window.Owner = TreeHelper.FindParent<Window>( dgControl );
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }
      finally
      {
        window.EndInit();
      }

      window.ShowDialog();

      // ShowDialog blocks until the window closes. The flag is only true if the editor called
      // Close(true); closing through the window's commands leaves the auto property's default of
      // false.
      return control.ShouldApplyChanges;
    }

    private void OnLoaded( object sender, RoutedEventArgs e )
    {
      // Unsubscribing first makes the size reset happen only once, even if Loaded is raised again.
      this.Loaded -= OnLoaded;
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

    /// <summary>
    /// The editor raises this event after it has recorded ShouldApplyChanges, so the window only
    /// needs to close.
    /// </summary>
    private void OnStatsEditorClosed( object sender, RoutedEventArgs e )
    {
      this.Close();
    }

    private void OnCloseStatsEditor( object sender, ExecutedRoutedEventArgs e )
    {
      this.Close();
    }
  }


  /// <summary>
  /// Read-only bundle of the grid context, target element and starting size limits. The
  /// two-argument constructor leaves both sizes at the default Size of 0 by 0, and a null context
  /// throws.
  /// </summary>
  internal sealed class StatsEditorWindowConfiguration
  {
    internal StatsEditorWindowConfiguration( DataGridContext dataGridContext, DependencyObject targetElement )
    {
      if( dataGridContext == null )
        throw new ArgumentNullException( "dataGridContext" );

      this.DataGridContext = dataGridContext;
      this.TargetElement = targetElement;
    }

    internal StatsEditorWindowConfiguration( DataGridContext dataGridContext,
                                           DependencyObject targetElement,
                                           Size startMinSize,
                                           Size startMaxSize )
    {
      if( dataGridContext == null )
        throw new ArgumentNullException( "dataGridContext" );

      this.DataGridContext = dataGridContext;
      this.TargetElement = targetElement;
      this.StartMinSize = startMinSize;
      this.StartMaxSize = startMaxSize;
    }

    internal DataGridContext DataGridContext { get; }
    internal DependencyObject TargetElement { get; }
    internal Size StartMinSize { get; }
    internal Size StartMaxSize { get; }
  }
}
