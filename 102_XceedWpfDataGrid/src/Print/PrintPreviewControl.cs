using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Drawing.Printing;
using System.Printing;
using System.Security;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Print
{
  internal partial class PrintPreviewControl : UserControl, IDisposable
  {
    private DataGridControl m_dataGridControl;
    private PrintDialog m_printDialog;
    private PrintQueueCollection m_printers;
    private static readonly TimeSpan UserInputTimeSpanBeforeRefresh = TimeSpan.FromSeconds( 1 );
    private System.Windows.Threading.DispatcherTimer m_generatorTimer;
    private EventHandler<ProgressEventArgs> m_userProgressCallback;
    private string m_documentTitle;
    private bool m_shouldRefreshDocument;
    private bool m_showProgressWindow;
    private bool m_userPageRangeEnabled;
    private bool m_printedSuccessfully;
    private System.Windows.Threading.DispatcherOperation m_generateNextPageDispatcherOperation;
    private DataGridPaginator m_paginator;
    private bool m_hasPrintingPermission;
    private Size m_fallbackPaperSize;

    private static bool VerifyPrintingPermission()
    {
      try
      {
        // Demand throws SecurityException when the caller lacks default printing rights; the
        // configuration panel then stays collapsed and the fallback paper size is used.
        new PrintingPermission( PrintingPermissionLevel.DefaultPrinting ).Demand();
      }
      catch( SecurityException )
      {
        return false;
      }

      return true;
    }

    public PrintPreviewControl()
    {
      m_hasPrintingPermission = VerifyPrintingPermission();
      // The Printers and Document bindings resolve against this control.
      this.DataContext = this;
      this.InitializeComponent();

      if( m_hasPrintingPermission )
      {
        printConfigurationPanel.Visibility = Visibility.Visible;
        // This reads printersCombo items and sets the radio buttons, so it must run after
        // InitializeComponent.
        this.InitializeFromPrintDialog();
      }

      this.Loaded += new RoutedEventHandler( this.PrintPreviewControl_Loaded );
      this.Unloaded += new RoutedEventHandler( this.PrintPreviewControl_Unloaded );
      this.CommandBindings.Add( new CommandBinding( ApplicationCommands.Print, this.OnPrint ) );

      // Disabling the query for the Find and Copy commands on the document viewer.
      CanExecuteRoutedEventHandler cannotExecuteHandler = delegate( object sender, CanExecuteRoutedEventArgs e )
      {
        // A preview handler on this control answers before the document viewer can enable Find or
        // Copy.
        if( e.Command == ApplicationCommands.Find || e.Command == ApplicationCommands.Copy )
        {
          e.Handled = true;
          e.CanExecute = false;
        }
      };

      // Add the handler
      CommandManager.AddPreviewCanExecuteHandler( this, cannotExecuteHandler );
    }

    private void PrintPreviewControl_Unloaded( object sender, RoutedEventArgs e )
    {
      if( m_generatorTimer != null )
      {
        m_generatorTimer.Stop();
      }
    }

    private void PrintPreviewControl_Loaded( object sender, RoutedEventArgs e )
    {
      Grid findableContentHost = Xceed.Utils.Wpf.TreeHelper.FindChild<Grid>( documentViewer );

      if( findableContentHost != null )
      {
        UIElement findToolbarHost = findableContentHost.FindName( "PART_FindToolBarHost" ) as UIElement;

        if( findToolbarHost != null )
        {
          // Hidden to match the Find command being disabled in the constructor.
          findToolbarHost.Visibility = Visibility.Collapsed;
        }
      }

      // Creating a DispatcherTimer for the document generation.
      m_generatorTimer = new System.Windows.Threading.DispatcherTimer(
        PrintPreviewControl.UserInputTimeSpanBeforeRefresh,
        System.Windows.Threading.DispatcherPriority.Background,
        this.GeneratorTimerTick,
        this.Dispatcher );

      // The first page is queued at once instead of waiting a full timer interval.
      this.DispatchGenerateNextPage();

      m_generatorTimer.Start();
    }

    internal static readonly DependencyProperty IsPrintingProperty =
      DependencyProperty.Register( "IsPrinting", typeof( bool ), typeof( PrintPreviewControl ),
      new FrameworkPropertyMetadata( false, new PropertyChangedCallback( OnIsPrintingChanged ) ) );

    public bool IsPrinting
    {
      get
      {
        return ( bool )this.GetValue( PrintPreviewControl.IsPrintingProperty );
      }
      set
      {
        this.SetValue( PrintPreviewControl.IsPrintingProperty, value );
      }
    }

    internal static void OnIsPrintingChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl printPreviewControl = o as PrintPreviewControl;

      if( printPreviewControl == null )
        return;

      printPreviewControl.RaiseEvent( new RoutedEventArgs( PrintPreviewControl.IsPrintingChangedEvent ) );
    }

    internal static readonly RoutedEvent IsPrintingChangedEvent =
      EventManager.RegisterRoutedEvent( "IsPrintingChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler ),
      typeof( PrintPreviewControl ) );

    internal event RoutedEventHandler IsPrintingChanged
    {
      add
      {
        this.AddHandler( PrintPreviewControl.IsPrintingChangedEvent, value );
      }
      remove
      {
        this.RemoveHandler( PrintPreviewControl.IsPrintingChangedEvent, value );
      }
    }

    public static readonly DependencyProperty DocumentProperty =
      DependencyProperty.Register( "Document", typeof( FixedDocument ), typeof( PrintPreviewControl ),
        new UIPropertyMetadata( null ) );

    public FixedDocument Document
    {
      get
      {
        return ( FixedDocument )this.GetValue( PrintPreviewControl.DocumentProperty );
      }
      set
      {
        this.SetValue( PrintPreviewControl.DocumentProperty, value );
      }
    }

    public PrintQueueCollection Printers
    {
      get
      {
        if( m_hasPrintingPermission )
        {
          if( m_printers == null )
          {
            PrintServer printServer = new PrintServer();
            m_printers = printServer.GetPrintQueues( new EnumeratedPrintQueueTypes[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections } );
          }

          return m_printers;
        }
        else
          return null;
      }
    }

    internal bool PrintedSuccessfully
    {
      get
      {
        return m_printedSuccessfully;
      }
    }

    //This methods initializes the document/page content printed in this control.
    internal void InitializePrintPreviewControl( DataGridControl dataGridControl, string documentTitle,
      bool userPageRangeEnabled, EventHandler<ProgressEventArgs> progressCallback, bool showProgressWindow,
      Size fallbackPaperSize )
    {
      m_dataGridControl = dataGridControl;
      m_documentTitle = documentTitle;
      m_userPageRangeEnabled = userPageRangeEnabled;
      m_userProgressCallback = progressCallback;
      m_showProgressWindow = showProgressWindow;

      // The fallback paper size will be returned if the control can't
      // find a PrintDialog or Printer csapable of specifying the PageSize
      m_fallbackPaperSize = fallbackPaperSize;
    }

    private void InitializeFromPrintDialog()
    {
      m_printDialog = new PrintDialog();
      m_printDialog.PageRangeSelection = PageRangeSelection.AllPages;

      int cpt = 0;
      //Select default printer initially
      foreach( PrintQueue p in printersCombo.Items )
      {
        // Printer names are compared without regard to case.
        if( string.Compare( m_printDialog.PrintQueue.FullName, p.FullName, true ) == 0 )
        {
          printersCombo.SelectedIndex = cpt; break;
        }
        cpt++;
      }

      // Orientation
      PageOrientation? orientationCapability = m_printDialog.PrintQueue.UserPrintTicket.PageOrientation;

      // ReverseLandscape also shows as landscape, while SetPrintTicketPageOrientation writes only
      // Landscape or Portrait.
      if( orientationCapability.HasValue
          && ( orientationCapability.Value == PageOrientation.Landscape
               || orientationCapability.Value == PageOrientation.ReverseLandscape ) )
        this.chkOrientationLandscape.IsChecked = true;

      //Select the correct default size.
      this.pageSizeCombo.ItemsSource = m_printDialog.PrintQueue.GetPrintCapabilities().PageMediaSizeCapability;
      PageMediaSize currentPageMedia = m_printDialog.PrintQueue.UserPrintTicket.PageMediaSize;
      bool isSet = false;
      // The page size is chosen from the user ticket, then the queue's default ticket, then the
      // first listed size.
      foreach( PageMediaSize p in pageSizeCombo.Items )
      {
        if( p.PageMediaSizeName == currentPageMedia.PageMediaSizeName )
        {
          pageSizeCombo.SelectedItem = p;
          isSet = true;
          break;
        }
      }
      if( !isSet )
      {
        PageMediaSize sTestPageMediaSize = m_printDialog.PrintQueue.DefaultPrintTicket.PageMediaSize;

        foreach( PageMediaSize p in pageSizeCombo.Items )
        {
          if( sTestPageMediaSize != null && p.PageMediaSizeName == sTestPageMediaSize.PageMediaSizeName )
          {
            pageSizeCombo.SelectedItem = p;
            isSet = true;
            break;
          }
        }
        if( !isSet )
          pageSizeCombo.SelectedIndex = 0;
      }

      m_printDialog.PrintTicket = m_printDialog.PrintQueue.UserPrintTicket;

      // Handlers are attached only after the initial selections, so choosing the defaults neither
      // writes the ticket nor schedules a refresh.
      printersCombo.SelectionChanged += OnPrintersComboSelectionChanged;
      pageSizeCombo.SelectionChanged += OnPageSizeComboSelectionChanged;
    }

    private void GeneratorTimerTick( object sender, EventArgs e )
    {
      // A refresh spends a whole tick on teardown only: the paginator and Document are dropped
      // here, and the next tick builds a new paginator and restarts at page 0.
      if( m_shouldRefreshDocument )
      {
        if( m_generateNextPageDispatcherOperation != null )
        {
          m_generateNextPageDispatcherOperation.Abort();
          m_generateNextPageDispatcherOperation = null;
        }

        if( m_paginator != null )
        {
          m_paginator.Dispose();
          m_paginator = null;
        }

        this.Document = null;

        m_shouldRefreshDocument = false;
        return;
      }
      else if( m_paginator != null && m_paginator.IsPageCountValid )
      {
        //We only stop the timer when we are sure that the document
        //generation is done. If we stop it before the document is
        //generated, a problem can happen where the closure of the
        //print dialog will stop the dispatch queue, preventing the
        //printing prodcedure to perform when the print dialog is closed.
        m_generatorTimer.Stop();
        return;
      }

      // At most one page request is queued at a time, so generation advances by one page per tick
      // while the timer runs.
      if( m_generateNextPageDispatcherOperation == null )
        this.DispatchGenerateNextPage();
    }

    private void DispatchGenerateNextPage()
    {
      if( m_paginator == null )
      {
        m_paginator = this.CreatePaginator();
      }

      m_generateNextPageDispatcherOperation =
        this.Dispatcher.BeginInvoke(
        new Action( GenerateNextPage ), System.Windows.Threading.DispatcherPriority.Background );
    }

    private DataGridPaginator CreatePaginator()
    {

      DataGridPaginator localPaginator = ( ( IDocumentPaginatorSource )m_dataGridControl ).DocumentPaginator as DataGridPaginator;

      Size pageSize;
      Rect imageableArea;

      // Without printing permission, or when the printer gives no usable ticket, the fallback size
      // is used and the whole page counts as printable from the origin.
      if( !m_hasPrintingPermission || !this.TryGetPageSizeFromPrinter( out pageSize, out imageableArea ) )
      {
        pageSize = m_fallbackPaperSize;
        imageableArea = new Rect( new Point(), m_fallbackPaperSize );
      }

      localPaginator.PageSize = pageSize;
      localPaginator.ImageableArea = imageableArea;

      // The paginator is taken from the grid itself, so this flag and the page size change that
      // grid's paginator.
      localPaginator.IsPrintPreview = true;

      return localPaginator;
    }

    private bool TryGetPageSizeFromPrinter( out Size pageSize, out Rect imageableArea )
    {
      pageSize = new Size();
      imageableArea = new Rect();

      PrintQueue selectedPrintQueue = m_printDialog.PrintQueue;

      if( selectedPrintQueue != null )
      {
        PrintTicket printTicket = selectedPrintQueue.UserPrintTicket;
        PrintCapabilities printCapabilities = selectedPrintQueue.GetPrintCapabilities();

        if( printTicket != null && printCapabilities != null )
        {
          PageMediaSize pageMediaSize = printTicket.PageMediaSize;
          PageImageableArea pageImgArea = printCapabilities.PageImageableArea;

          if( pageMediaSize != null && pageImgArea != null )
          {
            // Landscape and ReverseLandscape swap width and height; a 816 x 1056 media size
            // becomes a 1056 x 816 page.
            if( printTicket.PageOrientation != PageOrientation.Landscape
                && printTicket.PageOrientation != PageOrientation.ReverseLandscape )
            {
              // A missing media dimension becomes 0 through GetValueOrDefault rather than failing.
              pageSize.Width = pageMediaSize.Width.GetValueOrDefault();
              pageSize.Height = pageMediaSize.Height.GetValueOrDefault();
              imageableArea.X = pageImgArea.OriginWidth;
              imageableArea.Y = pageImgArea.OriginHeight;
              imageableArea.Width = pageImgArea.ExtentWidth;
              imageableArea.Height = pageImgArea.ExtentHeight;
            }
            else
            {
              pageSize.Width = pageMediaSize.Height.GetValueOrDefault();
              pageSize.Height = pageMediaSize.Width.GetValueOrDefault();
              imageableArea.X = pageImgArea.OriginHeight;
              imageableArea.Y = pageImgArea.OriginWidth;
              imageableArea.Width = pageImgArea.ExtentHeight;
              imageableArea.Height = pageImgArea.ExtentWidth;
            }

            return true;
          }
        }
      }

      return false;
    }

    private void GenerateNextPage()
    {
      // A pending refresh makes this queued request a no-op; clearing the field lets the next tick
      // dispatch again.
      if( m_shouldRefreshDocument || m_paginator == null || m_paginator.IsPageCountValid )
      {
        m_generateNextPageDispatcherOperation = null;
        return;
      }

      //Indicate that we are generating the document.
      this.Cursor = Cursors.AppStarting;

      //Create a fixed doc with a fixed page and an image inside. Create a page content
      //and pass it to the fixed doc.
      try
      {
        if( this.Document == null )
          this.Document = new FixedDocument();

        //Save the currently generated page number.
        int pageNumberGenerated = this.Document.Pages.Count;

        //Generate the next page.
        m_paginator.GetPage( pageNumberGenerated );

        //Create an image.
        Image image = new Image();
        image.Source = m_paginator.GetPageBitmap( pageNumberGenerated );

        //Create a fixed page.
        FixedPage fixedPage = new FixedPage();

        //Set the PageSize of the FixedPage.
        Size pageSize = m_paginator.PageSize;
        fixedPage.Width = pageSize.Width;
        fixedPage.Height = pageSize.Height;

        //Add the image to the page.
        fixedPage.Children.Add( image );

        //Need to perform the layout to prevent the FixedPage to scale to 0 and be mal formed.
        fixedPage.Measure( pageSize );
        fixedPage.Arrange( new Rect( pageSize ) );
        fixedPage.UpdateLayout();

        //Create a page content.
        PageContent pageContent = new PageContent();

        //Add the fixed page to the page content.
        ( ( IAddChild )pageContent ).AddChild( fixedPage );

        //Add the page content to the page.
        this.Document.Pages.Add( pageContent );

      }
      finally
      {
        this.Cursor = Cursors.Arrow;
        // Cleared even when generation throws, so a failed page does not leave a stale operation
        // blocking later ticks.
        m_generateNextPageDispatcherOperation = null;
      }
    }

    private void OnSelectedOrientationChanged( object sender, RoutedEventArgs e )
    {
      // Checked fires while InitializeComponent applies IsChecked on the portrait button, before
      // the print dialog exists, hence this guard.
      if( m_hasPrintingPermission && m_printDialog != null )
      {
        this.SetPrintTicketPageOrientation();

        // InitializeFromPrintDialog can check the landscape button before Loaded has created the
        // timer.
        if( m_generatorTimer != null )
        {
          if( m_generatorTimer.IsEnabled )
          {
            m_generatorTimer.Stop();
          }
          m_generatorTimer.Start();

          // Restarting the timer delays the teardown a full interval after the latest change, so
          // rapid changes cause one refresh.
          m_shouldRefreshDocument = true;

          if( m_generatorTimer.IsEnabled )
          {
            m_generatorTimer.Stop();
          }
          m_generatorTimer.Start();
        }
      }
    }

    private void SetPrintTicketPageOrientation()
    {
      PrintTicket printTicket = m_printDialog.PrintQueue.UserPrintTicket;
      printTicket.PageOrientation = ( chkOrientationLandscape.IsChecked == true ) ?
        System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait;

      // The dialog receives the queue's user ticket so printing and TryGetPageSizeFromPrinter see
      // the same orientation.
      m_printDialog.PrintTicket = m_printDialog.PrintQueue.UserPrintTicket;
    }

    private void OnPrint( object sender, RoutedEventArgs e )
    {
      //when we print, we don't want to refresh the document anymore.
      e.Handled = true;
      m_shouldRefreshDocument = false;

      //we also want the timer to stop if it has not already been stopped.
      if( m_generatorTimer.IsEnabled )
      {
        m_generatorTimer.Stop();
      }

      using( PrintManager printManager = new PrintManager() )
      {
        //If we reach here we are definitely printing. The Print method can be long.
        this.IsPrinting = true;

        try
        {
          //if  we have the perms to print, we have a print dialog.
          if( m_printDialog != null )
          {
            m_printDialog.UserPageRangeEnabled = m_userPageRangeEnabled;

            if( m_printDialog.ShowDialog() == true )
            {
              this.m_printedSuccessfully = printManager.PrintFromPreview(
                m_dataGridControl, m_printDialog, m_documentTitle, m_userPageRangeEnabled,
                m_userProgressCallback, m_showProgressWindow );

              this.IsPrinting = false;

              // Honor WPF "Close" Pattern. If printing was successful,
              // close the PrintPreviewWindow.
              ApplicationCommands.Close.Execute( m_dataGridControl, this );
            }
            else
            {
              this.IsPrinting = false;
            }
          }
          else
          {
            if( printManager.Print( m_dataGridControl, m_documentTitle, m_userPageRangeEnabled,
              m_userProgressCallback, m_showProgressWindow ) )
            {
              this.m_printedSuccessfully = true;
              this.IsPrinting = false;

              //Honor WPF "Close" Pattern. If printing was successful,
              //close the PrintPreviewWindow.
              ApplicationCommands.Close.Execute( m_dataGridControl, this );
            }
            else
            {
              this.IsPrinting = false;
            }
          }
        }
        finally
        {
          // IsPrinting is reset even when printing throws, so IsPrintingChanged listeners always
          // see it end.
          this.IsPrinting = false;
        }

        if( m_generatorTimer != null )
        {
          // Generation resumes only if the document was not complete when printing began.
          if( m_paginator == null || !m_paginator.IsPageCountValid )
          {
            m_generatorTimer.Start();
          }
        }
      }
    }

    void OnPrintersComboSelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      if( m_hasPrintingPermission )
      {
        // The old ticket and its page size are read before PrintQueue is replaced, because after
        // the assignment UserPrintTicket refers to the new printer and the previous settings would
        // be lost.
        PrintTicket oldPrintTicket = m_printDialog.PrintQueue.UserPrintTicket; //Cpy current
        PageMediaSize pageMediaSize = oldPrintTicket.PageMediaSize;
        m_printDialog.PrintQueue = ( PrintQueue )printersCombo.SelectedValue;

        //set orientation
        System.Printing.ValidationResult res =
          m_printDialog.PrintQueue.MergeAndValidatePrintTicket(
          m_printDialog.PrintQueue.UserPrintTicket, oldPrintTicket, PrintTicketScope.DocumentScope );
        PrintTicket validatedPrintTicket = res.ValidatedPrintTicket; // Copy print ticket settings to new device. 
        m_printDialog.PrintQueue.UserPrintTicket = validatedPrintTicket; //Set to new printer

        //Update the Supported "PageSizes" caps for selected printer
        this.pageSizeCombo.ItemsSource = m_printDialog.PrintQueue.GetPrintCapabilities().PageMediaSizeCapability;

        //Select the correct page size in the list
        bool isSet = false;
        foreach( PageMediaSize p in pageSizeCombo.Items )
        {
          if( p.PageMediaSizeName == pageMediaSize.PageMediaSizeName )
          {
            pageSizeCombo.SelectedItem = p;
            isSet = true;
            break;
          }
        }
        //if not able to set the correct pagemediasize, retrieve the one present in the merged/validated printticket
        //and set the selection to that one or actual default of the machine.
        if( !isSet && ( validatedPrintTicket != null ) )
        {
          PageMediaSize defaultPageMediaSize = validatedPrintTicket.PageMediaSize;

          foreach( PageMediaSize p in pageSizeCombo.Items )
          {
            if( p.PageMediaSizeName == defaultPageMediaSize.PageMediaSizeName )
            {
              pageSizeCombo.SelectedItem = p;
              isSet = true;
              break;
            }
          }
          if( !isSet )
            pageSizeCombo.SelectedIndex = 0;
        }

        m_printDialog.PrintTicket = validatedPrintTicket;

        //let the timertick method know that a refresh should be made.
        m_shouldRefreshDocument = true;

        if( m_generatorTimer.IsEnabled )
        {
          m_generatorTimer.Stop();
        }
        m_generatorTimer.Start();

        // SelectionChanged bubbles, so it is marked handled here to keep it from ancestors.
        e.Handled = true;
      }
    }

    void OnPageSizeComboSelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      if( ( pageSizeCombo.Items.Count > 0 ) && ( m_hasPrintingPermission ) )
      {
        m_printDialog.PrintQueue.UserPrintTicket.PageMediaSize = pageSizeCombo.SelectedItem as PageMediaSize;
        // The size goes into the queue's user ticket, which TryGetPageSizeFromPrinter reads when
        // the paginator is rebuilt.
        m_printDialog.PrintTicket = m_printDialog.PrintQueue.UserPrintTicket;

        //let the timertick method know that a refresh should be made.
        m_shouldRefreshDocument = true;

        if( m_generatorTimer.IsEnabled )
        {
          m_generatorTimer.Stop();
        }
        m_generatorTimer.Start();
      }

      e.Handled = true;
    }

    public void Dispose()
    {
      //set them to null so that the if they are still referenced, 
      //exceptions are thrown and helps us debug.

      if( m_generatorTimer != null )
      {
        if( m_generatorTimer.IsEnabled )
          m_generatorTimer.Stop();

        m_generatorTimer = null;
      }

      if( m_dataGridControl != null )
      {
        m_dataGridControl = null;
      }

      if( m_printDialog != null )
      {
        m_printDialog = null;
      }

      if( m_printers != null )
      {
        m_printers = null;
      }

      if( m_paginator != null )
      {
        // The paginator is disposed here; the other fields are only released.
        m_paginator.Dispose();
        m_paginator = null;
      }
    }
  }
}
