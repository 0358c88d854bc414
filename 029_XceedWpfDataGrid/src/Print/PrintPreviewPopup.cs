/*
 * Popup that shows a PrintPreviewControl inside a white bordered box. It closes on
 * ApplicationCommands.Close or when the user clicks outside. While the control is printing, the
 * popup stays open and is disabled. Closing it disposes the popup, which detaches and disposes the
 * preview control, so each instance is used for a single display.
 */
using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Printing;

namespace Xceed.Wpf.DataGrid.Print
{
  internal sealed class PrintPreviewPopup : Popup, IDisposable
  {
    private PrintPreviewControl m_printPreviewControl;

    public PrintPreviewPopup( PrintPreviewControl printPreviewControl )
    {
      if( printPreviewControl == null )
      {
        throw new ArgumentNullException( "printPreviewControl" );
      }

      // With StaysOpen false the popup closes when the user clicks outside it.
      base.StaysOpen = false;

      m_printPreviewControl = printPreviewControl;

      base.Child = new Border()
      {
        Background = Brushes.White,
        BorderBrush = Brushes.Black,
        BorderThickness = new Thickness( 1.0 ),
        Padding = new Thickness( 4.0 ),
        Child = m_printPreviewControl
      };

      // Lets a Close command raised from inside the preview control close the popup.
      base.CommandBindings.Add( new CommandBinding( ApplicationCommands.Close, this.OnCloseCommand ) );

      m_printPreviewControl.IsPrintingChanged += this.PrintPreviewControl_IsPrintingChanged;
    }

    internal void InitializePrintPreviewControl( DataGridControl datagridControl, string documentTitle, bool userPageRangeEnabled, EventHandler<ProgressEventArgs> progressCallBack, bool showProgressWindow, PrintTicket defaultPrintTicket )
    {
      m_printPreviewControl.InitializePrintPreviewControl( datagridControl, documentTitle, userPageRangeEnabled, progressCallBack, showProgressWindow, defaultPrintTicket );
    }

    private void OnCloseCommand( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;
      base.StaysOpen = false;
      base.IsOpen = false;
    }

    /// <summary>
    /// Closing disposes the preview control, so a closed popup cannot be reopened with its content.
    /// </summary>
    protected override void OnClosed( EventArgs e )
    {
      base.OnClosed( e );
      this.Dispose();
    }

    /// <summary>
    /// While printing, StaysOpen is true so an outside click does not close the popup mid-print,
    /// and the popup is disabled to block input. Both settings revert when printing ends.
    /// </summary>
    private void PrintPreviewControl_IsPrintingChanged( object sender, RoutedEventArgs e )
    {
      if( m_printPreviewControl.IsPrinting )
      {
        base.StaysOpen = true;
        base.IsEnabled = false;
      }
      else
      {
        base.StaysOpen = false;
        base.IsEnabled = true;
      }
    }

    #region IDisposable Members

    //Always public, even in a sealed class in case someone subclasses it at some point.
    public void Dispose()
    {
      // The Child is cleared only when it is the Border built in the constructor. A second call
      // skips the control cleanup because the field is null by then.
      if( base.Child is Border )
      {
        base.Child = null;
      }

      if( m_printPreviewControl != null )
      {
        m_printPreviewControl.IsPrintingChanged -= this.PrintPreviewControl_IsPrintingChanged;
        m_printPreviewControl.Dispose();
        m_printPreviewControl = null;
      }
    }

    #endregion
  }
}
