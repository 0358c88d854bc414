/*
 * A WPF user control that previews how a DataGridControl will print and then prints it. The
 * preview is a FixedDocument built one page at a time: each page is a bitmap from a
 * DataGridPaginator, and a chain of background dispatcher calls keeps asking for pages until the
 * paginator reports a valid page count. The printer, paper-size and orientation controls write
 * into the PrintTicket held by one PrintDialog. Each such change sets a refresh flag and restarts
 * a timer, and a later tick throws the preview away and starts it again. The same dialog is used
 * when the user prints. InitializePrintPreviewControl must supply the grid before the control
 * loads, because Loaded at once creates the paginator from that grid.
 */
using System;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Utils.Wpf;
 
using Xceed.Wpf.DataGrid.Export;

namespace Xceed.Wpf.DataGrid.Print
{
  /// <summary>
  /// Interaction logic for PrintPreviewControl.xaml
  /// </summary>
  public partial class PrintPreviewControl : UserControl, IDisposable
  {
    /// <summary>
    /// Interval of the generator timer. Refreshes wait for one of its ticks, so quick successive
    /// changes to the settings lead to a single rebuild of the preview.
    /// </summary>
    private static readonly TimeSpan UserInputTimeSpanBeforeRefresh = TimeSpan.FromSeconds( 1 );

    /// <summary>
    /// The section titles, labels, button contents and tooltips below are bindable UI strings, each
    /// with an English default given in its metadata.
    /// </summary>
    public static readonly DependencyProperty PrinterSectionTitleProperty = DependencyProperty.Register(
      "PrinterSectionTitle", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "Printer" ) );

    public static readonly DependencyProperty PageOrientationSectionTitleProperty = DependencyProperty.Register(
      "PageOrientationSectionTitle", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "Page Orientation" ) );

    public static readonly DependencyProperty PrinterNameLabelProperty = DependencyProperty.Register(
      "PrinterNameLabel", typeof( string ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "Name:" ) );

    public static readonly DependencyProperty PaperSizeLabelProperty = DependencyProperty.Register(
      "PaperSizeLabel", typeof( string ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "Paper Size:" ) );

    /// <summary>
    /// The underscore marks the access key when the content is shown by a control that recognizes
    /// access keys.
    /// </summary>
    public static readonly DependencyProperty PortraitRadioButtonContentProperty = DependencyProperty.Register(
      "PortraitRadioButtonContent", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "P_ortrait" ) );

    public static readonly DependencyProperty LandscapeRadioButtonContentProperty = DependencyProperty.Register(
      "LandscapeRadioButtonContent", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "L_andscape" ) );

    public static readonly DependencyProperty PrintButtonContentProperty = DependencyProperty.Register(
      "PrintButtonContent", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "Print" ) );

    public static readonly DependencyProperty CancelButtonContentProperty = DependencyProperty.Register(
      "CancelButtonContent", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "Cancel" ) );

    public static readonly DependencyProperty PortraitRadioButtonToolTipProperty = DependencyProperty.Register(
      "PortraitRadioButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "Select the page orientation." ) );

    public static readonly DependencyProperty LandscapeRadioButtonToolTipProperty = DependencyProperty.Register(
      "LandscapeRadioButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( "Select the page orientation." ) );

    /// <summary>
    /// The toolbar tooltip properties default to null and have change callbacks. While a property
    /// is unset, the viewer's own toolbar button keeps its tooltip. Once it is set, the matching
    /// button's ToolTip is bound to it.
    /// </summary>
    public static readonly DependencyProperty PrintToolbarButtonToolTipProperty = DependencyProperty.Register(
      "PrintToolbarButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( null, OnPrintToolbarButtonToolTipChanged ) );

    public static readonly DependencyProperty CopyToolbarButtonToolTipProperty = DependencyProperty.Register(
      "CopyToolbarButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( null, OnCopyToolbarButtonToolTipChanged ) );

    public static readonly DependencyProperty ZoomInToolbarButtonToolTipProperty = DependencyProperty.Register(
      "ZoomInToolbarButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( null, OnZoomInToolbarButtonToolTipChanged ) );

    public static readonly DependencyProperty ZoomOutToolbarButtonToolTipProperty = DependencyProperty.Register(
      "ZoomOutToolbarButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( null, OnZoomOutToolbarButtonToolTipChanged ) );

    public static readonly DependencyProperty ActualSizeToolbarButtonToolTipProperty = DependencyProperty.Register(
      "ActualSizeToolbarButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( null, OnActualSizeToolbarButtonToolTipChanged ) );

    public static readonly DependencyProperty PageWidthToolbarButtonToolTipProperty = DependencyProperty.Register(
      "PageWidthToolbarButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( null, OnPageWidthToolbarButtonToolTipChanged ) );

    public static readonly DependencyProperty WholePageToolbarButtonToolTipProperty = DependencyProperty.Register(
      "WholePageToolbarButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( null, OnWholePageToolbarButtonToolTipChanged ) );

    public static readonly DependencyProperty TwoPagesToolbarButtonToolTipProperty = DependencyProperty.Register(
      "TwoPagesToolbarButtonToolTip", typeof( object ), typeof( PrintPreviewControl ), new UIPropertyMetadata( null, OnTwoPagesToolbarButtonToolTipChanged ) );

    /// <summary>
    /// The preview document. GenerateNextPage creates it on demand, appends one page per pass, and
    /// the timer resets it to null when a refresh is due.
    /// </summary>
    public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
      "Document", typeof( FixedDocument ), typeof( PrintPreviewControl ), new UIPropertyMetadata( null ) );

    /// <summary>
    /// True while a print operation started by OnPrint is running. The change callback raises
    /// IsPrintingChangedEvent.
    /// </summary>
    internal static readonly DependencyProperty IsPrintingProperty = DependencyProperty.Register(
     "IsPrinting", typeof( bool ), typeof( PrintPreviewControl ), new FrameworkPropertyMetadata( false, OnIsPrintingChanged ) );

    /// <summary>
    /// A bubbling routed event, so ancestors such as a hosting window can react when printing
    /// starts or ends.
    /// </summary>
    internal static readonly RoutedEvent IsPrintingChangedEvent = EventManager.RegisterRoutedEvent( "IsPrintingChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler ), typeof( PrintPreviewControl ) );

    /// <summary>
    /// Sets up the timer and the print dialog, hooks loading and unloading, and takes over the
    /// Print command. The timer's Tick is not attached here. Loaded attaches it.
    /// </summary>
    public PrintPreviewControl()
    {
      // Decided once and stored in a readonly field. Every printer-related handler returns early
      // when this is false.
      m_hasPrintingPermission = VerifyPrintingPermission();
      m_generatorTimer = new WeakTimer( UserInputTimeSpanBeforeRefresh );

      // Set before InitializeComponent so that bindings in the markup with no explicit source
      // resolve against this control's own properties, such as Printers and the labels.
      DataContext = this;

      InitializeComponent();

      // The configuration panel and the PrintDialog exist only with permission. Without it,
      // m_printDialog stays null and OnPrint takes the direct PrintManager.Print path.
      if( m_hasPrintingPermission )
      {
        this.printConfigurationPanel.Visibility = Visibility.Visible;

        this.InitializeFromPrintDialog();
      }

      // Loaded and Unloaded start and stop page generation. Because they can run more than once,
      // each pair attaches and detaches the timer's Tick.
      this.Loaded += this.PrintPreviewControl_Loaded;
      this.Unloaded += new RoutedEventHandler( this.PrintPreviewControl_Unloaded );

      // Override default command binding.
      this.CommandBindings.Add(
        new CommandBinding(
          ApplicationCommands.Print,
          OnPrint ) );

      // A preview handler runs before bubbling handlers. Marking Find and Copy as handled and not
      // executable disables those commands for every element inside this control.
      CommandManager.AddPreviewCanExecuteHandler( this, delegate( object sender, CanExecuteRoutedEventArgs e )
      {
        if( ( e.Command == ApplicationCommands.Find ) || ( e.Command == ApplicationCommands.Copy ) )
        {
          e.Handled = true;
          e.CanExecute = false;
        }
      } );
    }

    public object PrinterSectionTitle
    {
      get
      {
        return this.GetValue( PrinterSectionTitleProperty );
      }
      set
      {
        this.SetValue( PrinterSectionTitleProperty, value );
      }
    }

    public object PageOrientationSectionTitle
    {
      get
      {
        return this.GetValue( PageOrientationSectionTitleProperty );
      }
      set
      {
        this.SetValue( PageOrientationSectionTitleProperty, value );
      }
    }

    public string PrinterNameLabel
    {
      get
      {
        return ( string )this.GetValue( PrinterNameLabelProperty );
      }
      set
      {
        this.SetValue( PrinterNameLabelProperty, value );
      }
    }

    public string PaperSizeLabel
    {
      get
      {
        return ( string )this.GetValue( PaperSizeLabelProperty );
      }
      set
      {
        this.SetValue( PaperSizeLabelProperty, value );
      }
    }

    public object PortraitRadioButtonContent
    {
      get
      {
        return this.GetValue( PortraitRadioButtonContentProperty );
      }
      set
      {
        this.SetValue( PortraitRadioButtonContentProperty, value );
      }
    }

    public object LandscapeRadioButtonContent
    {
      get
      {
        return this.GetValue( LandscapeRadioButtonContentProperty );
      }
      set
      {
        this.SetValue( LandscapeRadioButtonContentProperty, value );
      }
    }

    public object PrintButtonContent
    {
      get
      {
        return this.GetValue( PrintButtonContentProperty );
      }
      set
      {
        this.SetValue( PrintButtonContentProperty, value );
      }
    }

    public object CancelButtonContent
    {
      get
      {
        return this.GetValue( CancelButtonContentProperty );
      }
      set
      {
        this.SetValue( CancelButtonContentProperty, value );
      }
    }

    public object PortraitRadioButtonToolTip
    {
      get
      {
        return this.GetValue( PortraitRadioButtonToolTipProperty );
      }
      set
      {
        this.SetValue( PortraitRadioButtonToolTipProperty, value );
      }
    }

    public object LandscapeRadioButtonToolTip
    {
      get
      {
        return this.GetValue( LandscapeRadioButtonToolTipProperty );
      }
      set
      {
        this.SetValue( LandscapeRadioButtonToolTipProperty, value );
      }
    }

    public object PrintToolbarButtonToolTip
    {
      get
      {
        return this.GetValue( PrintToolbarButtonToolTipProperty );
      }
      set
      {
        this.SetValue( PrintToolbarButtonToolTipProperty, value );
      }
    }

    /// <summary>
    /// All eight tooltip callbacks follow this pattern. They forward to UpdateToolbarButtonTooltip
    /// with the button found at load time. That button is null before Loaded, and
    /// UpdateToolbarButtonTooltip ignores a null target.
    /// </summary>
    private static void OnPrintToolbarButtonToolTipChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl pp = sender as PrintPreviewControl;
      if( pp == null )
        return;

      pp.UpdateToolbarButtonTooltip( pp.m_printToolbarButton, PrintToolbarButtonToolTipProperty );
    }

    public object CopyToolbarButtonToolTip
    {
      get
      {
        return this.GetValue( CopyToolbarButtonToolTipProperty );
      }
      set
      {
        this.SetValue( CopyToolbarButtonToolTipProperty, value );
      }
    }

    private static void OnCopyToolbarButtonToolTipChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl pp = sender as PrintPreviewControl;
      if( pp == null )
        return;

      pp.UpdateToolbarButtonTooltip( pp.m_copyToolbarButton, CopyToolbarButtonToolTipProperty );
    }

    public object ZoomInToolbarButtonToolTip
    {
      get
      {
        return this.GetValue( ZoomInToolbarButtonToolTipProperty );
      }
      set
      {
        this.SetValue( ZoomInToolbarButtonToolTipProperty, value );
      }
    }

    private static void OnZoomInToolbarButtonToolTipChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl pp = sender as PrintPreviewControl;
      if( pp == null )
        return;

      pp.UpdateToolbarButtonTooltip( pp.m_zoomInToolbarButton, ZoomInToolbarButtonToolTipProperty );
    }

    public object ZoomOutToolbarButtonToolTip
    {
      get
      {
        return this.GetValue( ZoomOutToolbarButtonToolTipProperty );
      }
      set
      {
        this.SetValue( ZoomOutToolbarButtonToolTipProperty, value );
      }
    }

    private static void OnZoomOutToolbarButtonToolTipChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl pp = sender as PrintPreviewControl;
      if( pp == null )
        return;

      pp.UpdateToolbarButtonTooltip( pp.m_zoomOutToolbarButton, ZoomOutToolbarButtonToolTipProperty );
    }

    public object ActualSizeToolbarButtonToolTip
    {
      get
      {
        return this.GetValue( ActualSizeToolbarButtonToolTipProperty );
      }
      set
      {
        this.SetValue( ActualSizeToolbarButtonToolTipProperty, value );
      }
    }

    private static void OnActualSizeToolbarButtonToolTipChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl pp = sender as PrintPreviewControl;
      if( pp == null )
        return;

      pp.UpdateToolbarButtonTooltip( pp.m_actualSizeToolbarButton, ActualSizeToolbarButtonToolTipProperty );
    }

    public object PageWidthToolbarButtonToolTip
    {
      get
      {
        return this.GetValue( PageWidthToolbarButtonToolTipProperty );
      }
      set
      {
        this.SetValue( PageWidthToolbarButtonToolTipProperty, value );
      }
    }

    private static void OnPageWidthToolbarButtonToolTipChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl pp = sender as PrintPreviewControl;
      if( pp == null )
        return;

      pp.UpdateToolbarButtonTooltip( pp.m_pageWidthToolbarButton, PageWidthToolbarButtonToolTipProperty );
    }

    public object WholePageToolbarButtonToolTip
    {
      get
      {
        return this.GetValue( WholePageToolbarButtonToolTipProperty );
      }
      set
      {
        this.SetValue( WholePageToolbarButtonToolTipProperty, value );
      }
    }

    private static void OnWholePageToolbarButtonToolTipChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl pp = sender as PrintPreviewControl;
      if( pp == null )
        return;

      pp.UpdateToolbarButtonTooltip( pp.m_wholePageToolbarButton, WholePageToolbarButtonToolTipProperty );
    }

    public object TwoPagesToolbarButtonToolTip
    {
      get
      {
        return this.GetValue( TwoPagesToolbarButtonToolTipProperty );
      }
      set
      {
        this.SetValue( TwoPagesToolbarButtonToolTipProperty, value );
      }
    }

    private static void OnTwoPagesToolbarButtonToolTipChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl pp = sender as PrintPreviewControl;
      if( pp == null )
        return;

      pp.UpdateToolbarButtonTooltip( pp.m_twoPagesToolbarButton, TwoPagesToolbarButtonToolTipProperty );
    }

    public FixedDocument Document
    {
      get
      {
        return ( FixedDocument )GetValue( DocumentProperty );
      }
      set
      {
        SetValue( DocumentProperty, value );
      }
    }

    /// <summary>
    /// Returns null without permission. Otherwise it asks the local PrintServer for queues with the
    /// Local and Connections enumeration flags once, then returns the cached collection until
    /// Dispose clears it.
    /// </summary>
    public PrintQueueCollection Printers
    {
      get
      {
        if( !m_hasPrintingPermission )
          return null;

        if( m_printers == null )
        {
          PrintServer printServer = new PrintServer();
          m_printers = printServer.GetPrintQueues( new EnumeratedPrintQueueTypes[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections } );
        }

        return m_printers;
      }
    }

    internal bool IsPrinting
    {
      get
      {
        return ( bool )GetValue( IsPrintingProperty );
      }
      set
      {
        SetValue( IsPrintingProperty, value );
      }
    }

    /// <summary>
    /// WPF calls this only when the value actually changes. Repeated assignments of false in
    /// OnPrint therefore raise the event once per start and once per end.
    /// </summary>
    internal static void OnIsPrintingChanged(  DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      PrintPreviewControl pp = o as PrintPreviewControl;
      if( pp == null )
        return;

      pp.RaiseEvent( new RoutedEventArgs( PrintPreviewControl.IsPrintingChangedEvent ) );
    }

    internal event RoutedEventHandler IsPrintingChanged
    {
      add
      {
        this.AddHandler( IsPrintingChangedEvent, value );
      }
      remove
      {
        this.RemoveHandler( IsPrintingChangedEvent, value );
      }
    }

    /// <summary>
    /// Set to true only after a print job reports success. It is never reset to false.
    /// </summary>
    internal bool PrintedSuccessfully
    {
      get;
      private set;
    }

    /// <summary>
    /// Checked by DispatchGenerateNextPage and GenerateNextPage so that a dispatcher operation
    /// already queued does nothing after Dispose.
    /// </summary>
    private bool IsDisposed
    {
      get;
      set;
    }

    /// <summary>
    /// Stores the print job parameters used by CreatePaginator and OnPrint. When a default ticket
    /// is given, it is merged into the selected queue's current ticket, falling back to the queue's
    /// default ticket. The combos are refreshed only if the merge reports a change.
    /// </summary>
    internal void InitializePrintPreviewControl( DataGridControl dataGridControl, string documentTitle, bool userPageRangeEnabled, EventHandler<ProgressEventArgs> progressCallback, bool showProgressWindow, PrintTicket defaultPrintTicket )
    {
      m_dataGridControl = dataGridControl;
      m_documentTitle = documentTitle;
      m_userPageRangeEnabled = userPageRangeEnabled;
      m_userProgressCallback = progressCallback;
      m_showProgressWindow = showProgressWindow;
      m_defaultPrintTicket = defaultPrintTicket;

      if( m_printDialog != null && m_defaultPrintTicket != null )
      {
        PrintQueue printQueue = PrintHelper.GetPrintQueue( m_printDialog );
        PrintTicket printTicket = PrintHelper.GetPrintTicket( printQueue ) ?? PrintHelper.GetDefaultPrintTicket( printQueue );

        if( PrintHelper.MergePrintTicket( printQueue, printTicket, m_defaultPrintTicket ) )
        {
          this.RefreshContent();
        }
      }
    }

    /// <summary>
    /// Returns true unconditionally, so every instance gets the configuration panel and a
    /// PrintDialog.
    /// </summary>
    private static bool VerifyPrintingPermission()
    {
      return true;
    }

    /// <summary>
    /// Creates the dialog that holds the selected queue and ticket for both preview and printing,
    /// then loads the combos from that queue.
    /// </summary>
    private void InitializeFromPrintDialog()
    {
      m_printDialog = new PrintDialog();
      // All pages are the starting range. OnPrint decides later whether the user may choose a page
      // range.
      m_printDialog.PageRangeSelection = PageRangeSelection.AllPages;

      // Get the current print queue and ticket to be modified based on the available reports.
      this.RefreshContent();
    }

    /// <summary>
    /// Brings the printer combo, the orientation box and the paper-size combo in line with the
    /// dialog's current queue and ticket, then stores that ticket back on the dialog.
    /// </summary>
    private void RefreshContent()
    {
      if( m_printDialog == null )
        return;

      // Detached while the selections are set in code, so these updates do not run the user
      // handlers and schedule a preview rebuild. Both are reattached at the end.
      printersCombo.SelectionChanged -= new SelectionChangedEventHandler( OnPrintersComboSelectionChanged );
      pageSizeCombo.SelectionChanged -= new SelectionChangedEventHandler( OnPageSizeComboSelectionChanged );

      // Note: m_printDialog.PrintQueue can never return a null value.
      PrintQueue printQueue = PrintHelper.GetPrintQueue( m_printDialog );
      if( printQueue != null )
      {
        // Printer names are matched case-insensitively on FullName. If no item matches, the combo
        // keeps its current selection.
        for( int i = 0; i < ( ( printersCombo.Items != null ) ? printersCombo.Items.Count : 0 ); i++ )
        {
          PrintQueue tempPrintQueue = printersCombo.Items.GetItemAt( i ) as PrintQueue;
          if( ( tempPrintQueue != null ) && ( string.Compare( printQueue.FullName, tempPrintQueue.FullName, true ) == 0 ) )
          {
            printersCombo.SelectedIndex = i;
            break;
          }
        }

        PrintTicket printTicket = PrintHelper.GetPrintTicket( printQueue );
        // Both Landscape and ReverseLandscape check the landscape box. This method never clears
        // the box for other orientations.
        if( ( printTicket != null ) && ( printTicket.PageOrientation != null ) && ( ( printTicket.PageOrientation.Value == PageOrientation.Landscape ) || ( printTicket.PageOrientation.Value == PageOrientation.ReverseLandscape ) ) )
        {
          this.chkOrientationLandscape.IsChecked = true;
        }

        PrintCapabilities printCapabilities = PrintHelper.GetPrintCapabilities( printQueue, printTicket );
        PageMediaSize pageMediaSize = ( printTicket != null ) ? printTicket.PageMediaSize : null;

        // Need to keep track of a flag instead of checking 'pageSizeCombo.SelectedIndex < 0' since
        // in some cases like when a printer has only one paper size available, the combobox.SelectedIndex 
        // will already equal 0 before iterating through the available paper sizes, resulting in a page width
        // of 0 (can't set render size to Nan?).
        bool hasMatchingPaperSize = false;

        // Page sizes come from the queue's capabilities. If no capabilities are returned, the
        // combo's previous items remain.
        if( printCapabilities != null )
        {
          // Paper sizes are matched by PageMediaSizeName, not by dimensions. Example: a ticket
          // with a media name of ISOA4 selects the capability entry with that same name, even if
          // that entry is listed as the tenth item.
          pageSizeCombo.ItemsSource = printCapabilities.PageMediaSizeCapability;

          if( pageMediaSize != null )
          {
            foreach( PageMediaSize supportedPageMediaSize in pageSizeCombo.Items )
            {
              if( supportedPageMediaSize.PageMediaSizeName == pageMediaSize.PageMediaSizeName )
              {
                pageSizeCombo.SelectedItem = supportedPageMediaSize;
                hasMatchingPaperSize = true;
                break;
              }
            }
          }
        }

        // Fallback order: the ticket's size, then the printer default ticket's size, then the
        // first listed size. Nothing is selected only when the list is empty.
        if( !hasMatchingPaperSize && ( pageSizeCombo.Items.Count > 0 ) )
        {
          PrintTicket printerDefaultPrintTicket = PrintHelper.GetDefaultPrintTicket( printQueue );
          PageMediaSize printTicketDefaultPageMediaSize = ( printerDefaultPrintTicket != null ) ? printerDefaultPrintTicket.PageMediaSize : null;
          bool foundMatch = false;

          if( printTicketDefaultPageMediaSize != null )
          {
            foreach( PageMediaSize supportedPageMediaSize in pageSizeCombo.Items )
            {
              if( supportedPageMediaSize.PageMediaSizeName == printTicketDefaultPageMediaSize.PageMediaSizeName )
              {
                pageSizeCombo.SelectedItem = supportedPageMediaSize;
                foundMatch = true;
                break;
              }
            }
          }

          if( !foundMatch )
            pageSizeCombo.SelectedIndex = 0;
        }

        // The dialog later shown by OnPrint therefore starts from the same ticket the preview
        // used.
        m_printDialog.PrintTicket = printTicket;
      }

      // Reattached only after every programmatic selection above has been made.
      printersCombo.SelectionChanged += new SelectionChangedEventHandler( OnPrintersComboSelectionChanged );
      pageSizeCombo.SelectionChanged += new SelectionChangedEventHandler( OnPageSizeComboSelectionChanged );
    }

    /// <summary>
    /// Drives the generation loop. A pending refresh is handled alone on one tick: pending work is
    /// cancelled and the document cleared. Generation resumes on a following tick with a new
    /// paginator.
    /// </summary>
    private void GeneratorTimerTick( object sender, EventArgs e )
    {
      // Aborting the queued GenerateNextPage and disposing the paginator keeps pages made with the
      // old settings from being added to the new document.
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

      // When all pages exist, the timer stops. A later settings change restarts it.
      if( ( m_paginator != null ) && m_paginator.IsPageCountValid )
      {
        m_generatorTimer.Stop();
        return;
      }

      // Only one GenerateNextPage is queued at a time. Ticks that arrive while one is pending do
      // nothing.
      if( m_generateNextPageDispatcherOperation == null )
      {
        this.DispatchGenerateNextPage();
      }
    }

    /// <summary>
    /// Creates the paginator lazily, so it picks up the printer settings in effect at that moment,
    /// then queues one page of work.
    /// </summary>
    private void DispatchGenerateNextPage()
    {
      if( this.IsDisposed )
        return;

      if( m_paginator == null )
      {
        m_paginator = this.CreatePaginator();
      }

      // Background priority lets input and rendering run between pages, which keeps the preview
      // responsive while a long grid is paginated.
      m_generateNextPageDispatcherOperation = this.Dispatcher.BeginInvoke( ( Action )this.GenerateNextPage, DispatcherPriority.Background );
    }

    /// <summary>
    /// Takes the grid's DocumentPaginator and configures it for preview with the page size,
    /// imageable area and orientation from the selected printer. Without usable printer values, it
    /// falls back to the default ticket or DataGridControl.DefaultPrintPageSize.
    /// </summary>
    private DataGridPaginator CreatePaginator()
    {
      DataGridPaginator result = m_dataGridControl.DocumentPaginator as DataGridPaginator;

      Size pageSize;
      Rect imageableArea;
      System.Printing.PageOrientation pageOrientation;

      // Without permission, the printer is never consulted, and the default print ticket supplies
      // the values.
      if( !m_hasPrintingPermission || !this.TryGetPageSizeFromPrinter( out pageSize, out imageableArea, out pageOrientation ) )
      {
        if( m_defaultPrintTicket != null )
        {
          PageMediaSize printTicketPageMediaSize = m_defaultPrintTicket.PageMediaSize;
          // Both dimensions are needed. A ticket size with only a width still falls back to the
          // grid's default page size.
          if( printTicketPageMediaSize == null || !printTicketPageMediaSize.Width.HasValue || !printTicketPageMediaSize.Height.HasValue )
          {
            pageSize = DataGridControl.DefaultPrintPageSize;
          }
          else
          {
            pageSize = new Size( printTicketPageMediaSize.Width.Value, printTicketPageMediaSize.Height.Value );
          }

          pageOrientation = m_defaultPrintTicket.PageOrientation ?? System.Printing.PageOrientation.Portrait;
        }
        else
        {
          pageSize = DataGridControl.DefaultPrintPageSize;
          pageOrientation = System.Printing.PageOrientation.Portrait;
        }

        // In the fallback cases, the whole page is treated as printable, with no margins.
        imageableArea = new Rect( new Point( 0, 0 ), pageSize );
      }

      result.PageSize = pageSize;
      result.ImageableArea = imageableArea;
      result.PageOrientation = pageOrientation;
      // Lets the paginator render for on-screen preview rather than for a print job.
      result.IsPrintPreview = true;

      return result;
    }

    /// <summary>
    /// Reads the page size, imageable area and orientation from the dialog's current queue and
    /// ticket.
    /// </summary>
    private bool TryGetPageSizeFromPrinter( out Size pageSize, out Rect imageableArea, out System.Printing.PageOrientation pageOrientation )
    {
      PrintQueue printQueue = PrintHelper.GetPrintQueue( m_printDialog );
      PrintTicket printTicket = PrintHelper.GetPrintTicket( printQueue );

      pageSize = PrintHelper.GetPageSize( printTicket );
      imageableArea = PrintHelper.GetImageableArea( printQueue, printTicket );
      pageOrientation = PrintHelper.GetPageOrientation( printTicket );

      // Succeeds only when both the size and the area are non-empty. If either is missing, the
      // caller replaces all three outputs.
      return !pageSize.IsEmpty && !imageableArea.IsEmpty;
    }

    /// <summary>
    /// Appends the next page of the preview, then queues itself again. The chain ends when this
    /// method finds the page count valid, a refresh pending, the paginator gone or the control
    /// disposed.
    /// </summary>
    private void GenerateNextPage()
    {
      // Clearing the operation field on every exit lets GeneratorTimerTick know it may queue new
      // work.
      if( this.IsDisposed || m_shouldRefreshDocument || ( m_paginator == null ) || m_paginator.IsPageCountValid )
      {
        m_generateNextPageDispatcherOperation = null;
        return;
      }

      // Shows the busy cursor while one page is rendered. The finally block restores it even if
      // rendering throws.
      this.Cursor = Cursors.AppStarting;

      try
      {
        if( this.Document == null )
        {
          this.Document = new FixedDocument();
        }

        // The next page index equals the number of pages already added. Example: with 3 pages
        // present, page 3 (zero-based) is requested.
        int index = this.Document.Pages.Count;

        DocumentPage newDocumentPage = m_paginator.GetPage( index );
        // A null or Missing page adds nothing, so the same index is requested again on the next
        // pass.
        if( ( newDocumentPage != null ) && ( newDocumentPage != DocumentPage.Missing ) )
        {
          Image pageImage = new Image();
          // The page is shown as a bitmap image sized to the oriented page. This image, not the
          // live visual, is what the viewer displays.
          pageImage.Source = m_paginator.GetPageBitmap( index );

          FixedPage newFixedPage = new FixedPage();

          Size orientedPageSize = m_paginator.GetOrientedPageSize();
          newFixedPage.Width = orientedPageSize.Width;
          newFixedPage.Height = orientedPageSize.Height;
          newFixedPage.Children.Add( pageImage );

          // Measure, arrange and layout update run before the page is added, so it has its final
          // size when the viewer shows it.
          newFixedPage.Measure( orientedPageSize );
          newFixedPage.Arrange( new Rect( orientedPageSize ) );
          newFixedPage.UpdateLayout();

          PageContent pageContent = new PageContent();
          ( ( IAddChild )pageContent ).AddChild( newFixedPage );

          // Adding to the bound Document makes the new page appear in the viewer at once, while
          // later pages are still being generated.
          this.Document.Pages.Add( pageContent );
        }
      }
      finally
      {
        // Runs even if GetPage throws. In that case the exception propagates and the chain stops
        // until the timer queues work again.
        this.Cursor = Cursors.Arrow;
        m_generateNextPageDispatcherOperation = null;
      }

      // Re-entry goes through DispatchGenerateNextPage, so each page is a separate dispatcher
      // operation rather than a loop.
      this.DispatchGenerateNextPage();
    }

    /// <summary>
    /// While the source property holds its default value, a ToolTip binding on the button is
    /// removed only if this control created it. Otherwise the button is bound one-way to the
    /// property, unless an identical binding already exists.
    /// </summary>
    private void UpdateToolbarButtonTooltip( DependencyObject target, DependencyProperty sourceProperty )
    {
      if( ( target == null ) || ( sourceProperty == null ) )
        return;

      // Checks where the value comes from, not the value itself, so an explicitly set null still
      // counts as set and keeps the binding.
      if( DependencyPropertyHelper.GetValueSource( this, sourceProperty ).BaseValueSource == BaseValueSource.Default )
      {
        Binding binding = BindingOperations.GetBinding( target, ToolTipProperty );
        if( ( binding != null ) && ( binding.Source == this ) )
        {
          BindingOperations.ClearBinding( target, ToolTipProperty );
        }

        return;
      }

      {
        Binding binding = BindingOperations.GetBinding( target, ToolTipProperty );
        if( binding != null )
        {
          if( binding.Source == this )
          {
            PropertyPath propertyPath = binding.Path;
            // An existing binding from this control to exactly this property is left alone,
            // avoiding a needless rebind on every change.
            if( ( propertyPath != null ) && ( propertyPath.PathParameters != null ) && ( propertyPath.PathParameters.Count == 1 ) && ( propertyPath.PathParameters[ 0 ] == sourceProperty ) )
              return;
          }
        }
      }

      Binding newBinding = new Binding();
      newBinding.Path = new PropertyPath( sourceProperty );
      newBinding.Mode = BindingMode.OneWay;
      newBinding.Source = this;
      BindingOperations.SetBinding( target, ToolTipProperty, newBinding );
    }

    /// <summary>
    /// Removes only bindings whose source is this control, so tooltips set elsewhere on a replaced
    /// button survive.
    /// </summary>
    private void ClearToolbarButtonTooltip( DependencyObject target )
    {
      if( target == null )
        return;

      Binding binding = BindingOperations.GetBinding( target, ToolTipProperty );
      if( ( binding == null ) || ( binding.Source != this ) )
        return;

      BindingOperations.ClearBinding( target, ToolTipProperty );
    }

    /// <summary>
    /// Looks up the find toolbar part in the DocumentViewer's template. Returns null when the
    /// viewer has no template.
    /// </summary>
    private UIElement GetFindToolBarHost()
    {
      ControlTemplate template = documentViewer.Template;
      if( template == null )
        return null;

      return template.FindName( "PART_FindToolBarHost", documentViewer ) as UIElement;
    }

    /// <summary>
    /// Finds the viewer's toolbar inside its template. Descendants are kept when they are exactly
    /// ContentControl, not a subclass, with an empty name, and a second filter checks that their
    /// templated parent is the viewer. A candidate counts only if it has exactly one visual child
    /// and that child is a ToolBar. The first such ToolBar is returned, or null.
    /// </summary>
    private ToolBar GetOptionsToolBar()
    {
      var query =
        TreeHelper.GetDescendants<ContentControl>( new DepthFirstSearchTreeTraversalStrategy(),
                                                   this.documentViewer,
                                                   ctrl => ( typeof( ContentControl ) == ctrl.GetType() ) &&
                                                           string.IsNullOrEmpty( ctrl.Name ),
                                                   ctrl => ( ctrl as FrameworkElement ) != null && 
                                                           ( ctrl as FrameworkElement ).TemplatedParent == this.documentViewer )
        .Where(
            cc => VisualTreeHelper.GetChildrenCount( cc ) == 1
        )
        .Select(
            cc => new { cc, toolbar = VisualTreeHelper.GetChild( cc, 0 ) as ToolBar }
        )
        .Where(
            a => a.toolbar != null
        )
        .Select(
            a => a.toolbar
        );

      return query.FirstOrDefault();
    }

    /// <summary>
    /// Runs when an orientation radio button changes. It writes the orientation into the ticket,
    /// then schedules a rebuild of the preview.
    /// </summary>
    private void OnSelectedOrientationChanged( object sender, RoutedEventArgs e )
    {
      if( !m_hasPrintingPermission )
        return;

      if( m_printDialog == null )
        return;

      this.SetPrintTicketPageOrientation();

      // Stop then Start restarts the timer. Combined with the flag, a burst of changes ends in one
      // rebuild.
      m_generatorTimer.Stop();
      m_shouldRefreshDocument = true;
      m_generatorTimer.Start();
    }

    /// <summary>
    /// Rewrites the orientation on the selected queue's ticket and hands that ticket to the dialog.
    /// </summary>
    private void SetPrintTicketPageOrientation()
    {
      PrintTicket printTicket = PrintHelper.GetPrintTicket( PrintHelper.GetPrintQueue( m_printDialog ) );
      if( printTicket == null )
        return;

      // IsChecked is a nullable bool. Only true means landscape, and both false and null
      // (indeterminate) mean portrait.
      printTicket.PageOrientation = ( this.chkOrientationLandscape.IsChecked == true )
        ? PageOrientation.Landscape
        : PageOrientation.Portrait;

      m_printDialog.PrintTicket = printTicket;
    }

    /// <summary>
    /// Handles the Print command. It pauses generation and shows the dialog (or prints directly
    /// when there is no dialog). On success it closes the preview, then resumes generation if pages
    /// remain.
    /// </summary>
    private void OnPrint( object sender, RoutedEventArgs e )
    {
      // Marked handled first, so the command goes no further than this control whatever the
      // outcome.
      e.Handled = true;
      
      // Clearing the flag drops any pending refresh, so the timer cannot discard the document
      // while the print runs.
      m_generatorTimer.Stop();
      m_shouldRefreshDocument = false;

      // The PrintManager is disposed when this block ends, whether printing succeeded, was
      // cancelled or threw.
      using( PrintManager printManager = new PrintManager() )
      {
        // The finally block guarantees IsPrinting returns to false even if printing throws.
        this.IsPrinting = true;
        try
        {
          if( m_printDialog != null )
          {
            m_printDialog.UserPageRangeEnabled = m_userPageRangeEnabled;

            // Cancelling the dialog prints nothing and leaves the preview open.
            if( m_printDialog.ShowDialog() == true )
            {
              this.PrintedSuccessfully = printManager.PrintFromPreview( m_dataGridControl, m_printDialog, m_documentTitle, m_userPageRangeEnabled, m_userProgressCallback, m_showProgressWindow );
              this.IsPrinting = false;
              // Close is executed with the grid as parameter and this control as target, so a host
              // handling Close can dismiss the preview after a successful print.
              ApplicationCommands.Close.Execute( m_dataGridControl, this );
            }
            else
            {
              this.IsPrinting = false;
            }
          }
          else if( printManager.Print( m_dataGridControl, m_documentTitle, m_userPageRangeEnabled, m_userProgressCallback, m_showProgressWindow, m_defaultPrintTicket ) )
          {
            // Direct path used when there is no dialog. The default print ticket passed here
            // replaces any user choice.
            this.PrintedSuccessfully = true;
            this.IsPrinting = false;
            ApplicationCommands.Close.Execute( m_dataGridControl, this );
          }
          else
          {
            this.IsPrinting = false;
          }
        }
        finally
        {
          this.IsPrinting = false;
        }

        // Generation restarts only if the page count is not yet valid, which covers the case where
        // the user cancelled the dialog.
        if( ( m_paginator == null ) || !m_paginator.IsPageCountValid )
        {
          m_generatorTimer.Start();
        }
      }
    }

    /// <summary>
    /// Switches the dialog to the newly chosen printer. Settings from the previous printer's ticket
    /// are carried over and validated against the new printer, the paper-size list is rebuilt, and
    /// a rebuild of the preview is scheduled.
    /// </summary>
    private void OnPrintersComboSelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      if( !m_hasPrintingPermission )
        return;

      // The old queue's ticket is read before the queue is switched, since it is needed as the
      // delta in the merge below.
      PrintQueue printQueue = PrintHelper.GetPrintQueue( m_printDialog );
      PrintTicket previousPrintTicket = PrintHelper.GetPrintTicket( printQueue );

      printQueue = ( PrintQueue )printersCombo.SelectedValue;
      m_printDialog.PrintQueue = printQueue;

      PrintTicket printTicket = PrintHelper.GetPrintTicket( printQueue );
      if( printTicket != null )
      {
        // In MergeAndValidatePrintTicket, the delta (the old ticket) takes precedence over the
        // base. Values the new printer cannot honor are adjusted by validation. The result becomes
        // the queue's user ticket and is read back.
        printQueue.UserPrintTicket = printQueue.MergeAndValidatePrintTicket( printTicket, previousPrintTicket, System.Printing.PrintTicketScope.DocumentScope ).ValidatedPrintTicket;
        printTicket = PrintHelper.GetPrintTicket( printQueue );
      }

      // Unlike RefreshContent, this method leaves the page-size handler attached, so selections
      // made below also run OnPageSizeComboSelectionChanged.
      PrintCapabilities printCapabilities = PrintHelper.GetPrintCapabilities( printQueue, printTicket );
      if( printCapabilities != null )
      {
        pageSizeCombo.ItemsSource = printCapabilities.PageMediaSizeCapability;
        PageMediaSize pageMediaSize = ( printTicket != null ) ? printTicket.PageMediaSize : null;

        // Need to keep track of a flag instead of checking 'pageSizeCombo.SelectedIndex < 0' since
        // in some cases like when a printer has only one paper size available, the combobox.SelectedIndex 
        // will already equal 0 before iterating through the available paper sizes and all widths will be equal to 0.
        bool hasMatchingPaperSize = false;

        if( pageMediaSize != null )
        {
          // Same matching rule as RefreshContent: by media name first, then the printer default's
          // name, then the first item.
          foreach( PageMediaSize supportedPageMediaSize in pageSizeCombo.Items )
          {
            if( supportedPageMediaSize.PageMediaSizeName == pageMediaSize.PageMediaSizeName )
            {
              pageSizeCombo.SelectedItem = supportedPageMediaSize;
              hasMatchingPaperSize = true;
              break;
            }
          }
        }

        if( !hasMatchingPaperSize && ( pageSizeCombo.Items.Count > 0 ) )
        {
          PrintTicket printerDefaultPrintTicket = PrintHelper.GetDefaultPrintTicket( printQueue );
          PageMediaSize printTicketDefaultPageMediaSize = ( printerDefaultPrintTicket != null ) ? printerDefaultPrintTicket.PageMediaSize : null;
          bool foundMatch = false;

          if( printTicketDefaultPageMediaSize != null )
          {
            foreach( PageMediaSize supportedPageMediaSize in pageSizeCombo.Items )
            {
              if( supportedPageMediaSize.PageMediaSizeName == printTicketDefaultPageMediaSize.PageMediaSizeName )
              {
                pageSizeCombo.SelectedItem = supportedPageMediaSize;
                foundMatch = true;
                break;
              }
            }
          }

          if( !foundMatch )
            pageSizeCombo.SelectedIndex = 0;
        }
      }
      else
      {
        // With no capabilities, the list is emptied. The page-size handler ignores an empty list.
        pageSizeCombo.ItemsSource = null;
      }

      // Whatever selections were made above, the ticket read after the merge is what the dialog
      // ends up holding.
      m_printDialog.PrintTicket = printTicket;

      // Schedules the rebuild rather than doing it at once.
      m_generatorTimer.Stop();
      m_shouldRefreshDocument = true;
      m_generatorTimer.Start();

      e.Handled = true;
    }

    /// <summary>
    /// Writes the chosen paper size into the selected queue's ticket and schedules a rebuild of the
    /// preview.
    /// </summary>
    private void OnPageSizeComboSelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      // Set before the early returns, so the selection change never bubbles further, even when it
      // is ignored.
      e.Handled = true;

      if( !m_hasPrintingPermission )
        return;

      // Guards against the change raised when ItemsSource is cleared.
      if( pageSizeCombo.Items.Count <= 0 )
        return;

      PrintTicket printTicket = PrintHelper.GetPrintTicket( PrintHelper.GetPrintQueue( m_printDialog ) );
      if( printTicket == null )
        return;

      // If nothing is selected, the as-cast yields null and the ticket's media size is cleared.
      printTicket.PageMediaSize = pageSizeCombo.SelectedItem as PageMediaSize;
      m_printDialog.PrintTicket = printTicket;

      m_generatorTimer.Stop();
      m_shouldRefreshDocument = true;
      m_generatorTimer.Start();
    }

    /// <summary>
    /// Stops generation while the control is out of the tree. A queued page operation can still run
    /// once, but nothing requeues it unless Loaded runs again.
    /// </summary>
    private void PrintPreviewControl_Unloaded( object sender, RoutedEventArgs e )
    {
      m_generatorTimer.Stop();
      // Delegate removal compares target and method, so a new delegate instance still removes the
      // one added in Loaded.
      m_generatorTimer.Tick -= new EventHandler( this.GeneratorTimerTick );
    }

    /// <summary>
    /// Runs once the viewer's template exists. It hides the viewer's find bar, rebinds the toolbar
    /// tooltips, then starts page generation and the timer.
    /// </summary>
    private void PrintPreviewControl_Loaded( object sender, RoutedEventArgs e )
    {
      UIElement findToolBarHost = this.GetFindToolBarHost();
      if( findToolBarHost != null )
      {
        findToolBarHost.Visibility = Visibility.Collapsed;
      }

      // The toolbar may be a different instance after each load. Every button below is
      // re-resolved, and bindings are moved only when the instance changed.
      ToolBar optionsToolBar = this.GetOptionsToolBar();

      // Buttons are looked up by name inside the toolbar's scope. A missing toolbar or button
      // yields null and clears the stored reference.
      Button printToolbarButton = ( optionsToolBar != null ) ? optionsToolBar.FindName( "PrintButton" ) as Button : null;
      if( printToolbarButton != m_printToolbarButton )
      {
        this.ClearToolbarButtonTooltip( m_printToolbarButton );
        this.UpdateToolbarButtonTooltip( printToolbarButton, PrintToolbarButtonToolTipProperty );
        m_printToolbarButton = printToolbarButton;
      }

      Button copyToolbarButton = ( optionsToolBar != null ) ? optionsToolBar.FindName( "CopyButton" ) as Button : null;
      if( copyToolbarButton != m_copyToolbarButton )
      {
        this.ClearToolbarButtonTooltip( m_copyToolbarButton );
        this.UpdateToolbarButtonTooltip( copyToolbarButton, CopyToolbarButtonToolTipProperty );
        m_copyToolbarButton = copyToolbarButton;
      }

      Button zoomInToolbarButton = ( optionsToolBar != null ) ? optionsToolBar.FindName( "ZoomInButton" ) as Button : null;
      if( zoomInToolbarButton != m_zoomInToolbarButton )
      {
        this.ClearToolbarButtonTooltip( m_zoomInToolbarButton );
        this.UpdateToolbarButtonTooltip( zoomInToolbarButton, ZoomInToolbarButtonToolTipProperty );
        m_zoomInToolbarButton = zoomInToolbarButton;
      }

      Button zoomOutToolbarButton = ( optionsToolBar != null ) ? optionsToolBar.FindName( "ZoomOutButton" ) as Button : null;
      if( zoomOutToolbarButton != m_zoomOutToolbarButton )
      {
        this.ClearToolbarButtonTooltip( m_zoomOutToolbarButton );
        this.UpdateToolbarButtonTooltip( zoomOutToolbarButton, ZoomOutToolbarButtonToolTipProperty );
        m_zoomOutToolbarButton = zoomOutToolbarButton;
      }

      Button actualSizeToolbarButton = ( optionsToolBar != null ) ? optionsToolBar.FindName( "ActualSizeButton" ) as Button : null;
      if( actualSizeToolbarButton != m_actualSizeToolbarButton )
      {
        this.ClearToolbarButtonTooltip( m_actualSizeToolbarButton );
        this.UpdateToolbarButtonTooltip( actualSizeToolbarButton, ActualSizeToolbarButtonToolTipProperty );
        m_actualSizeToolbarButton = actualSizeToolbarButton;
      }

      Button pageWidthToolbarButton = ( optionsToolBar != null ) ? optionsToolBar.FindName( "PageWidthButton" ) as Button : null;
      if( pageWidthToolbarButton != m_pageWidthToolbarButton )
      {
        this.ClearToolbarButtonTooltip( m_pageWidthToolbarButton );
        this.UpdateToolbarButtonTooltip( pageWidthToolbarButton, PageWidthToolbarButtonToolTipProperty );
        m_pageWidthToolbarButton = pageWidthToolbarButton;
      }

      Button wholePageToolbarButton = ( optionsToolBar != null ) ? optionsToolBar.FindName( "WholePageButton" ) as Button : null;
      if( wholePageToolbarButton != m_wholePageToolbarButton )
      {
        this.ClearToolbarButtonTooltip( m_wholePageToolbarButton );
        this.UpdateToolbarButtonTooltip( wholePageToolbarButton, WholePageToolbarButtonToolTipProperty );
        m_wholePageToolbarButton = wholePageToolbarButton;
      }

      Button twoPagesToolbarButton = ( optionsToolBar != null ) ? optionsToolBar.FindName( "TwoPagesButton" ) as Button : null;
      if( twoPagesToolbarButton != m_twoPagesToolbarButton )
      {
        this.ClearToolbarButtonTooltip( m_twoPagesToolbarButton );
        this.UpdateToolbarButtonTooltip( twoPagesToolbarButton, TwoPagesToolbarButtonToolTipProperty );
        m_twoPagesToolbarButton = twoPagesToolbarButton;
      }

      // The first page is queued at once instead of waiting one timer interval.
      this.DispatchGenerateNextPage();
      m_generatorTimer.Tick += new EventHandler( this.GeneratorTimerTick );
      m_generatorTimer.Start();
    }

    /// <summary>
    /// Stops generation and releases the grid, the dialog, the printer cache and the paginator. A
    /// second call does nothing.
    /// </summary>
    public void Dispose()
    {
      if( this.IsDisposed )
        return;

      this.IsDisposed = true;
      m_generatorTimer.Stop();
      m_generatorTimer.Tick -= new EventHandler( this.GeneratorTimerTick );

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

      // The paginator is the only resource disposed here. A GenerateNextPage already queued sees
      // IsDisposed and exits.
      if( m_paginator != null )
      {
        m_paginator.Dispose();
        m_paginator = null;
      }
    }

    /// <summary>
    /// State shared by the generation loop, the settings handlers and OnPrint.
    /// </summary>
    private DataGridControl m_dataGridControl;
    private PrintDialog m_printDialog;
    private PrintQueueCollection m_printers;
    /// <summary>
    /// Created in the constructor. Tick is attached in Loaded and detached in Unloaded and Dispose.
    /// </summary>
    private readonly WeakTimer m_generatorTimer;
    private EventHandler<ProgressEventArgs> m_userProgressCallback;
    private string m_documentTitle;
    /// <summary>
    /// Set by the settings handlers and consumed by the next timer tick, which clears the document
    /// and paginator.
    /// </summary>
    private bool m_shouldRefreshDocument;
    private bool m_showProgressWindow;
    private bool m_userPageRangeEnabled;
    /// <summary>
    /// Holds the queued GenerateNextPage, or null. At most one is outstanding at a time.
    /// </summary>
    private DispatcherOperation m_generateNextPageDispatcherOperation;
    /// <summary>
    /// Created lazily by DispatchGenerateNextPage. It is disposed and set to null on refresh and on
    /// Dispose.
    /// </summary>
    private DataGridPaginator m_paginator;
    private readonly bool m_hasPrintingPermission;
    /// <summary>
    /// The ticket passed to InitializePrintPreviewControl. CreatePaginator and the direct print
    /// path use it as a fallback.
    /// </summary>
    private PrintTicket m_defaultPrintTicket;
    /// <summary>
    /// Toolbar buttons found in the viewer template at load time. Their ToolTip bindings track the
    /// matching tooltip properties.
    /// </summary>
    private Button m_printToolbarButton;
    private Button m_copyToolbarButton;
    private Button m_zoomInToolbarButton;
    private Button m_zoomOutToolbarButton;
    private Button m_actualSizeToolbarButton;
    private Button m_pageWidthToolbarButton;
    private Button m_wholePageToolbarButton;
    private Button m_twoPagesToolbarButton;
  }
}
