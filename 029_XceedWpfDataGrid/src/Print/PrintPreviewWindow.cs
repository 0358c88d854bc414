/*
 * Window that hosts a PrintPreviewControl. It takes its owner from the grid's window, is disabled
 * while printing and refuses to close mid-print. On closing, DialogResult is set from whether
 * printing succeeded, and the window disposes itself and its preview control once closed.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Printing;
using Xceed.Utils.Wpf;
using Xceed.Utils.Threading;
using System.Windows.Xps.Packaging;

namespace Xceed.Wpf.DataGrid.Print
{
  internal sealed class PrintPreviewWindow : Window, IDisposable
  {
    internal PrintPreviewWindow( PrintPreviewControl printPreviewControl )
    {
      if( printPreviewControl == null )
      {
        throw new ArgumentNullException( "printPreviewControl" );
      }

      this.PrintPreviewControl = printPreviewControl;

      Grid innerGrid = new Grid();
      innerGrid.Children.Add( this.PrintPreviewControl );

      this.AddChild( innerGrid );

      base.CommandBindings.Add( new CommandBinding( ApplicationCommands.Close, this.OnCloseCommand ) );
      this.PrintPreviewControl.IsPrintingChanged += this.PrintPreviewControl_IsPrintingChanged;
    }

    public PrintPreviewControl PrintPreviewControl
    {
      get;
      set;
    }

    private void PrintPreviewControl_IsPrintingChanged( object sender, RoutedEventArgs e )
    {
      base.IsEnabled = !this.PrintPreviewControl.IsPrinting;
    }

    private void OnCloseCommand( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;
      this.Close();
    }

    /// <summary>
    /// Closing is cancelled while printing. DialogResult is set only when the close goes ahead,
    /// taking the value of PrintedSuccessfully.
    /// </summary>
    protected override void OnClosing( CancelEventArgs e )
    {
      if( this.PrintPreviewControl != null )
      {
        e.Cancel = this.PrintPreviewControl.IsPrinting;
      }

      if( !( e.Cancel ) && ( this.PrintPreviewControl != null ) )
      {
        this.DialogResult = this.PrintPreviewControl.PrintedSuccessfully;
      }

      base.OnClosing( e );
    }

    /// <summary>
    /// Dispose runs before base.OnClosed, so the preview control is released before Closed handlers
    /// run.
    /// </summary>
    protected override void OnClosed( EventArgs e )
    {
      this.Dispose();
      base.OnClosed( e );
    }

    /// <summary>
    /// The owner becomes the nearest ancestor Window of the grid, and only when none is set yet.
    /// Any exception while finding or setting it is swallowed, so the preview still opens without
    /// an owner.
    /// </summary>
    internal void InitializePrintPreviewControl( DataGridControl datagridControl, string documentTitle, bool userPageRangeEnabled, EventHandler<ProgressEventArgs> progressCallBack, bool showProgressWindow, PrintTicket defaultPrintTicket )
    {
      if( datagridControl != null )
      {
        try
        {
          if( base.Owner == null )
          {
            base.Owner = TreeHelper.FindParent<Window>( datagridControl );
          }
        }
        catch { }
      }

      this.PrintPreviewControl.InitializePrintPreviewControl( datagridControl, documentTitle, userPageRangeEnabled, progressCallBack, showProgressWindow, defaultPrintTicket );
    }

    #region IDisposable Members

    //Always public, even in a sealed class in case someone subclasses it at some point.
    public void Dispose()
    {
      // Clears the owner, then detaches and disposes the preview control. A second call skips the
      // control because the property is null by then.
      if( base.Owner != null )
      {
        base.Owner = null;
      }

      if( this.PrintPreviewControl != null )
      {
        this.PrintPreviewControl.IsPrintingChanged -= this.PrintPreviewControl_IsPrintingChanged;
        this.PrintPreviewControl.Dispose();
        this.PrintPreviewControl = null;
      }
    }

    #endregion
  }
}
