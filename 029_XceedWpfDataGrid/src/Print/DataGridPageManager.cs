/*
 * Builds a second, read-only DataGridControl that copies a source grid's columns, merged headers
 * and detail configurations. It hosts that copy in a page control sized to the paginator's page
 * area and walks it one page at a time. The constructor only creates the copy grid and page
 * control. Initialize must run before any paging: it copies the configuration, lays the page out
 * twice and then creates the AutoScroller, whose Scrolled event lays the page out again.
 * Exceptions raised while updating, preparing or restoring a page are stored in Error instead of
 * thrown, after which paging reports no more pages and layout calls do nothing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Utils.Debug;
using Xceed.Utils.Threading;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Utils;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Print
{
  internal sealed class DataGridPageManager : IDisposable
  {
    /// <summary>
    /// Grid the user sees; it is read for configuration and state and is not changed here.
    /// </summary>
    private DataGridControl m_sourceDataGridControl;
    /// <summary>
    /// Copy built for printing; it lives inside m_pageControl and is rendered page by page.
    /// </summary>
    private DataGridControl m_printDataGridControl;
    private DataGridPageControl m_pageControl;
    /// <summary>
    /// Besides supplying the page area, this field is the disposal flag: IsDisposed is true once it
    /// is null.
    /// </summary>
    private DataGridPaginator m_paginator;
    /// <summary>
    /// Created in Initialize and cleared in Dispose, so the dimension and position getters below
    /// work only between those two calls.
    /// </summary>
    private AutoScroller m_autoScroller;

    /// <summary>
    /// Throws ArgumentNullException for any null argument. The source's DataContext is passed to
    /// the page control so bindings in the page style resolve against the same data as the source
    /// grid.
    /// </summary>
    internal DataGridPageManager( DataGridControl dataGridControl, PrintViewBase view, DataGridPaginator paginator )
    {
      if( dataGridControl == null )
        throw new ArgumentNullException( "dataGridControl" );
      if( view == null )
        throw new ArgumentNullException( "view" );
      if( paginator == null )
        throw new ArgumentNullException( "paginator" );

      m_sourceDataGridControl = dataGridControl;
      m_printDataGridControl = CreateDataGridForPrinting( dataGridControl, view );
      m_pageControl = CreateDataGridPageControl( m_printDataGridControl, view, dataGridControl.DataContext );
      m_paginator = paginator;
    }

    /// <summary>
    /// Root visual of a page: the page control with the print grid inside its host decorator.
    /// </summary>
    internal Visual View
    {
      get
      {
        return m_pageControl;
      }
    }

    internal bool IsInError
    {
      get
      {
        return ( this.Error != null );
      }
    }

    /// <summary>
    /// Set only by the catch blocks of UpdatePage, PreparePage and RestorePage, and nothing here
    /// clears it. Those methods return early once it is set, so it holds the first captured
    /// exception.
    /// </summary>
    internal Exception Error
    {
      get;
      private set;
    }

    /// <summary>
    /// Guards Initialize so a second call returns at once.
    /// </summary>
    private bool IsInitialized
    {
      get;
      set;
    }

    private bool IsDisposed
    {
      get
      {
        return ( m_paginator == null );
      }
    }

    /// <summary>
    /// UpdatePage sets the page control's size to this rectangle, then measures and arranges the
    /// control with it.
    /// </summary>
    private Rect ViewRect
    {
      get
      {
        return m_paginator.GetOrientedImageableArea();
      }
    }

    /// <summary>
    /// Order matters. Configuration is copied first so the first layout has columns to size. Saved
    /// global state is applied only after that layout. The scroller comes last, so scrolling starts
    /// on a fully configured grid.
    /// </summary>
    internal void Initialize()
    {
      if( this.IsInitialized == true )
        return;

      this.IsInitialized = true;

      PrepareDataGridForPrinting( m_sourceDataGridControl, m_printDataGridControl );

      // First pass just to update the handled colums with the correct size.
      this.UpdatePage();

      if( !this.IsInError && !this.IsDisposed )
      {
        // State is read from the source's DataGridContext and applied to the print grid's context,
        // so the print grid takes on the source's settings after its columns exist.
        SaveRestoreGlobalStateVisitor saveRestoreGlobalStateVisitor
            = new SaveRestoreGlobalStateVisitor( true );

        saveRestoreGlobalStateVisitor.SaveState( m_sourceDataGridControl.DataGridContext );
        saveRestoreGlobalStateVisitor.RestoreState( m_printDataGridControl.DataGridContext );

        // Second layout pass, so the restored state is reflected in the page before the first page
        // is positioned.
        this.UpdatePage();
      }

      // The scroller is created even after an error, as long as the manager was not disposed
      // during layout. Paging methods still return false in that case because they check IsInError
      // first.
      if( !this.IsDisposed )
      {
        m_autoScroller = CreateAutoScroller( m_printDataGridControl );
        // Subscribing before Home means any Scrolled raised while moving to the first page re-lays
        // out the page.
        m_autoScroller.Scrolled += this.OnAutoScrollerScrolled;

        if( !this.IsInError )
          m_autoScroller.Home();
      }
    }

    /// <summary>
    /// The page layout is refreshed through OnAutoScrollerScrolled, not here. The return value is
    /// whatever the scroller reports.
    /// </summary>
    internal bool MoveNextPage()
    {
      if( this.IsInError || this.IsDisposed )
        return false;

      return m_autoScroller.MoveNext();
    }

    internal bool HasMorePage()
    {
      if( this.IsInError || this.IsDisposed )
        return false;

      return m_autoScroller.CanMoveNext();
    }

    /// <summary>
    /// Restore runs first to undo the previous page's per-element changes. Update then lays out the
    /// current scroll position, and Prepare readies the elements of the page just laid out.
    /// </summary>
    internal void RefreshView()
    {
      if( this.IsInError || this.IsDisposed )
        return;

      this.RestorePage();
      this.UpdatePage();
      this.PreparePage();
    }

    /// <summary>
    /// Valid only after Initialize and before Dispose, because m_autoScroller is null outside that
    /// window; this applies to all the getters below.
    /// </summary>
    internal double GetFirstDirectionExtentDimension()
    {
      return m_autoScroller.GetFirstDirectionExtentDimension();
    }

    internal double GetSecondDirectionExtentDimension()
    {
      return m_autoScroller.GetSecondDirectionExtentDimension();
    }

    internal double GetFirstDirectionViewportDimension()
    {
      return m_autoScroller.GetFirstDirectionViewportDimension();
    }

    internal double GetSecondDirectionViewportDimension()
    {
      return m_autoScroller.GetSecondDirectionViewportDimension();
    }

    internal int GetFirstDirectionPosition()
    {
      return m_autoScroller.FirstDirectionPosition;
    }

    internal int GetSecondDirectionPosition()
    {
      return m_autoScroller.SecondDirectionPosition;
    }

    internal int GetLinearPosition()
    {
      return m_autoScroller.LinearPosition;
    }

    private void OnAutoScrollerScrolled( object sender, EventArgs e )
    {
      this.UpdatePage();
    }

    /// <summary>
    /// Forces a synchronous layout at the page size, then pumps the dispatcher at ApplicationIdle
    /// priority before the print components run their own updates. Any exception is stored in
    /// Error.
    /// </summary>
    private void UpdatePage()
    {
      if( this.IsInError || this.IsDisposed )
        return;

      try
      {
        Rect viewRect = this.ViewRect;
        m_pageControl.Height = viewRect.Height;
        m_pageControl.Width = viewRect.Width;
        m_pageControl.Measure( viewRect.Size );
        m_pageControl.Arrange( viewRect );
        m_pageControl.UpdateLayout();

        // Pumping the dispatcher can run other queued code, including this manager's Dispose,
        // which is why IsDisposed is checked again below.
        DispatcherHelper.DoEvents( System.Windows.Threading.DispatcherPriority.ApplicationIdle );

        if( !IsDisposed )
        {
          foreach( IPrintPageInit element in GetPrintComponents( m_printDataGridControl ) )
          {
            element.UpdatePage();
          }
        }
      }
      catch( Exception e )
      {
        this.Error = e;
      }
    }

    private void PreparePage()
    {
      if( this.IsInError || this.IsDisposed )
        return;

      try
      {
        foreach( IPrintPageInit element in GetPrintComponents( m_printDataGridControl ) )
        {
          element.PreparePage();
        }
      }
      catch( Exception e )
      {
        this.Error = e;
      }
    }

    private void RestorePage()
    {
      if( this.IsInError || this.IsDisposed )
        return;

      try
      {
        foreach( IPrintPageInit element in GetPrintComponents( m_printDataGridControl ) )
        {
          element.RestorePage();
        }
      }
      catch( Exception e )
      {
        this.Error = e;
      }
    }

    /// <summary>
    /// If the grid itself implements IPrintPageInit, only the grid is returned and no descendants
    /// are searched. Otherwise the tree is searched depth-first, and expand stops the search from
    /// going below any IPrintPageInit it finds. Example: grid &gt; panel &gt; A(IPrintPageInit)
    /// &gt; B(IPrintPageInit) yields only A.
    /// </summary>
    private static IEnumerable<IPrintPageInit> GetPrintComponents( DataGridControl dataGridControl )
    {
      bool expand( DependencyObject item )
      {
        return !( item is IPrintPageInit );
      }

      if( dataGridControl is IPrintPageInit printDataGridControl )
        return new[] { printDataGridControl };

      return TreeHelper.GetDescendants<IPrintPageInit>( new DepthFirstSearchTreeTraversalStrategy(), dataGridControl, null, expand );
    }

#region Helper Methods

    private static DataGridControl CreateDataGridForPrinting( DataGridControl source, PrintViewBase view )
    {
      return new DataGridControl( view );
    }

    /// <summary>
    /// The style is set before ApplyTemplate, so the template applied is the one from the view's
    /// PageStyle when one is given. The print grid is then placed in the template's host decorator.
    /// </summary>
    private static DataGridPageControl CreateDataGridPageControl( DataGridControl source, PrintViewBase view, object dataContext )
    {
      var pageControl = new DataGridPageControl( source )
      {
        DataContext = dataContext
      };

      if( view.PageStyle != null )
      {
        pageControl.Style = view.PageStyle;
      }

      pageControl.ApplyTemplate();
      pageControl.DataGridHostDecorator.Child = source;

      return pageControl;
    }

    /// <summary>
    /// Uses a scroller supplied by the items host when that host implements IAutoScrollerProvider,
    /// and otherwise a default AutoScroller over the grid's ScrollViewer.
    /// </summary>
    private static AutoScroller CreateAutoScroller( DataGridControl printDataGridControl )
    {
      var viewHost = printDataGridControl.ScrollViewer;
      var autoScroller = ( printDataGridControl.ItemsHost is IAutoScrollerProvider autoScrollerProvider )
          ? autoScrollerProvider.CreateAutoScroller( viewHost )
          : new AutoScroller( viewHost );

      //If we are printing, be sure we are using the PagePrintOrder of the view
      if( printDataGridControl.GetView() is PrintViewBase printView )
      {
        autoScroller.PagePrintOrder = printView.PagePrintOrder;
      }

      return autoScroller;
    }

    /// <summary>
    /// All settings are applied between BeginInit and EndInit, and finally ensures EndInit runs
    /// even if copying throws. Auto-creation of columns and detail configurations is turned off, so
    /// the print grid shows only what is copied here. Items are assigned after EndInit.
    /// </summary>
    private static void PrepareDataGridForPrinting( DataGridControl source, DataGridControl target )
    {
      target.BeginInit();

      try
      {
        target.AutoCreateDetailConfigurations = false;
        target.AutoCreateColumns = false;
        target.AsyncDataRetrievalTimeout = source.AsyncDataRetrievalTimeout;
        target.FlowDirection = source.FlowDirection;
        target.DefaultDetailConfiguration = source.DefaultDetailConfiguration;
        target.DefaultGroupConfiguration = source.DefaultGroupConfiguration;
        target.GroupConfigurationSelector = source.GroupConfigurationSelector;

        target.ReadOnly = true;
        target.Focusable = false;

        target.NavigationBehavior = NavigationBehavior.None;

        // With no view on the source, star-width handling defaults to ColumnStretchMode.First.
        var columnStretchMode = ( source.View == null ) ? ColumnStretchMode.First : TableView.GetColumnStretchMode( source.View );
        CopyColumnsConfiguration( source.DataGridContext.ColumnManager, target.DataGridContext.ColumnManager, columnStretchMode );
        CopyDetailConfigurations( source.DetailConfigurations, target.DetailConfigurations, columnStretchMode );
      }
      finally
      {
        target.EndInit();
      }

      // A source ItemsSource that is an ICollectionView is shared as is. Otherwise the source's
      // Items collection is used.
      target.ItemsSource = source.ItemsSource is System.ComponentModel.ICollectionView ? source.ItemsSource : source.Items;
    }

    /// <summary>
    /// Runs inside DeferUpdate so the target manager is updated once at the end. The first pass
    /// copies only Column instances and records each source-to-copy pair in columnMapping. The
    /// second pass rebuilds merged headers and uses columnMapping to find the copied child columns.
    /// </summary>
    private static void CopyColumnsConfiguration( ColumnHierarchyManager sourceManager, ColumnHierarchyManager targetManager, ColumnStretchMode columnStretchMode )
    {
      using( targetManager.DeferUpdate() )
      {
        var columnMapping = new Dictionary<ColumnBase, ColumnBase>();

        var sourceMergedHeaders = sourceManager.MergedHeaders;
        var sourceColumns = sourceManager.Columns;
        var targetColumns = targetManager.Columns;

        //First pass is for simple column
        foreach( var column in sourceColumns.Select( item => new { item, column = item as Column } )
            .Where( a => ( a.column != null ) ).Select( a => ( a.column ) ) )
        {
          var newColumn = Column.Create( column.FieldName, column.Title, column.GetDisplayMemberBinding() );

          // Copy all 'standard' properties from the source Column
          newColumn.Title = column.Title;
          newColumn.TitleTemplate = column.TitleTemplate;
          newColumn.TitleTemplateSelector = column.TitleTemplateSelector;

          newColumn.CellContentStringFormat = column.CellContentStringFormat;
          newColumn.CellContentTemplate = column.CellContentTemplate;
          newColumn.CellContentTemplateSelector = column.CellContentTemplateSelector;
          newColumn.CellHorizontalContentAlignment = column.CellHorizontalContentAlignment;
          newColumn.CellVerticalContentAlignment = column.CellVerticalContentAlignment;

          newColumn.GroupConfiguration = column.GroupConfiguration;
          newColumn.GroupValueStringFormat = column.GroupValueStringFormat;
          newColumn.GroupValueTemplate = column.GroupValueTemplate;
          newColumn.GroupValueTemplateSelector = column.GroupValueTemplateSelector;

          newColumn.DefaultCulture = column.DefaultCulture;
          newColumn.TextTrimming = column.TextTrimming;
          newColumn.TextWrapping = column.TextWrapping;

          newColumn.ForeignKeyConfiguration = column.ForeignKeyConfiguration;

          newColumn.Visible = column.Visible;
          newColumn.VisiblePosition = column.VisiblePosition;
          newColumn.Description = column.Description;

          CopyColumnWidth( column, newColumn, columnStretchMode );

          //backup which columns were copied so that we can locate which target column corresponds to
          //the main column in the source Column Manager
          columnMapping.Add( column, newColumn );

          targetColumns.Add( newColumn );
        }

        // Set the MainColumn mirror
        if( sourceColumns.MainColumn != null )
        {
          if( columnMapping.TryGetValue( sourceColumns.MainColumn, out var templateColumn ) )
          {
            targetColumns.MainColumn = templateColumn;
          }
        }

        // Second pass is to convert MergedHeader to work for Print

        // We need to do this backward, to respect the order in which they are displayed in the ui:
        // For every merged column..
        for( int i = sourceMergedHeaders.Count - 1; i >= 0; i-- )
        {
          var sourceMergedHeader = sourceMergedHeaders[ i ];
          var targetMergedHeader = new MergedHeader();
          targetManager.MergedHeaders.Insert( 0, targetMergedHeader );

          var sourceMergedColumns = sourceMergedHeader.MergedColumns;
          var targetMergedColumns = targetMergedHeader.MergedColumns;

          // The cast to MergedColumn assumes every entry of a merged header is a MergedColumn.
          foreach( var mergedColumn in sourceMergedColumns.Cast<MergedColumn>() )
          {
            var newMergedColumn = new MergedColumn()
            {
              FieldName = mergedColumn.FieldName,
              Title = mergedColumn.Title,
              TitleTemplate = mergedColumn.TitleTemplate,
              TitleTemplateSelector = mergedColumn.TitleTemplateSelector,
              TextTrimming = mergedColumn.TextTrimming,
              TextWrapping = mergedColumn.TextWrapping,
              Visible = mergedColumn.Visible,
              VisiblePosition = mergedColumn.VisiblePosition
            };

            CopyColumnWidth( mergedColumn, newMergedColumn, columnStretchMode );

            // Children not found in columnMapping are dropped from the copy. Because merged
            // columns are added to the mapping as each one is built, a header handled later, which
            // has a lower index, can refer to merged columns from headers with higher indexes.
            foreach( var childColumn in mergedColumn.ChildColumns )
            {
              if( columnMapping.TryGetValue( childColumn, out var templateColumn ) )
              {
                newMergedColumn.ChildColumns.Add( templateColumn );
              }
            }

            columnMapping.Add( mergedColumn, newMergedColumn );
            targetMergedColumns.Add( newMergedColumn );
          }
        }
      }
    }

    /// <summary>
    /// Copies each detail configuration, adds it to the target, then recurses into its nested
    /// detail configurations, so any depth is mirrored. Auto-creation is off, so the copied columns
    /// are the only ones. Default headers and footers are off, and the source lists are added
    /// explicitly.
    /// </summary>
    private static void CopyDetailConfigurations( DetailConfigurationCollection sourceDetailConfigurations, DetailConfigurationCollection targetDetailConfigurations, ColumnStretchMode columnStretchMode )
    {
      for( int i = 0; i < sourceDetailConfigurations.Count; i++ )
      {
        var sourceDetailConfiguration = sourceDetailConfigurations[ i ];
        var targetDetailConfiguration = new DetailConfiguration()
        {
          UseDefaultHeadersFooters = false,
          AutoCreateDetailConfigurations = false,
          AutoCreateColumns = false
        };

        // CopyColumns
        CopyColumnsConfiguration( sourceDetailConfiguration.ColumnManager, targetDetailConfiguration.ColumnManager, columnStretchMode );

        targetDetailConfiguration.AutoCreateForeignKeyConfigurations = sourceDetailConfiguration.AutoCreateForeignKeyConfigurations;
        targetDetailConfiguration.Title = sourceDetailConfiguration.Title;
        targetDetailConfiguration.TitleTemplate = sourceDetailConfiguration.TitleTemplate;
        targetDetailConfiguration.RelationName = sourceDetailConfiguration.RelationName;
        targetDetailConfiguration.ItemContainerStyle = sourceDetailConfiguration.ItemContainerStyle;
        targetDetailConfiguration.ItemContainerStyleSelector = sourceDetailConfiguration.ItemContainerStyleSelector;
        targetDetailConfiguration.DefaultDetailConfiguration = sourceDetailConfiguration.DefaultDetailConfiguration;
        targetDetailConfiguration.DefaultGroupConfiguration = sourceDetailConfiguration.DefaultGroupConfiguration;
        targetDetailConfiguration.GroupConfigurationSelector = sourceDetailConfiguration.GroupConfigurationSelector;

        // CloneHeaders
        for( int j = 0; j < sourceDetailConfiguration.Headers.Count; j++ )
        {
          targetDetailConfiguration.Headers.Add( sourceDetailConfiguration.Headers[ j ] );
        }

        // CloneFooters
        for( int j = 0; j < sourceDetailConfiguration.Footers.Count; j++ )
        {
          targetDetailConfiguration.Footers.Add( sourceDetailConfiguration.Footers[ j ] );
        }

        targetDetailConfigurations.Add( targetDetailConfiguration );

        CopyDetailConfigurations( sourceDetailConfiguration.DetailConfigurations, targetDetailConfiguration.DetailConfigurations, columnStretchMode );
      }
    }

    /// <summary>
    /// Star-sized columns that will stretch under the mode keep their default width, so they still
    /// stretch in the print grid. Other star columns are fixed at their current ActualWidth, and
    /// non-star widths copy Width.Value. Example: with mode Last and three star columns, the last
    /// visible one returns early and the others get fixed widths such as 120.
    /// </summary>
    private static void CopyColumnWidth( ColumnBase sourceColumn, ColumnBase destinationColumn, ColumnStretchMode mode )
    {
      double width;

      if( sourceColumn.Width.UnitType == ColumnWidthUnitType.Star )
      {
        switch( mode )
        {
          case ColumnStretchMode.First:
            if( sourceColumn.IsFirstVisible )
              return; // First column star sized columns are stretched.

            break;

          case ColumnStretchMode.Last:
            if( sourceColumn.IsLastVisible )
              return; // Last column star sized columns are stretched.

            break;

          case ColumnStretchMode.All:
            return; // All star sized columns are strethced.
        }

        width = sourceColumn.ActualWidth;
      }
      else
      {
        width = sourceColumn.Width.Value;
      }

      // When the destination is a MergedColumn, Width is assigned through that type instead of
      // through ColumnBase.
      if( destinationColumn is MergedColumn mergedColumn )
      {
        mergedColumn.Width = width;
      }
      else
      {
        destinationColumn.Width = width;
      }
    }
#endregion

#region IDisposable Members

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Interlocked.Exchange lets only the first call continue, including a finalizer call. Managed
    /// objects are detached only when disposing. The finalizer path just drops references.
    /// </summary>
    private void Dispose( bool disposing )
    {
      var paginator = Interlocked.Exchange( ref m_paginator, null );
      if( paginator == null )
        return;

      if( disposing )
      {
        this.RestorePage();

        if( m_printDataGridControl != null )
        {
          // The print view is taken out of the logical tree and ItemsSource is cleared, so the
          // print grid no longer holds the view or the source's collection.
          m_printDataGridControl.CleanUpAfterUnload();

          if( m_printDataGridControl.GetView() is PrintViewBase view )
          {
            m_printDataGridControl.RemovePrintViewFromLogicalTree( view );
          }

          m_printDataGridControl.ItemsSource = null;
        }

        if( m_pageControl != null )
        {
          m_pageControl.DataContext = null;
          // Detaches the print grid from the page control's decorator and drops the shared
          // DataContext.
          m_pageControl.DataGridHostDecorator.Child = null;
        }

        if( m_autoScroller != null )
        {
          // Unhooks the handler so later scrolling no longer calls UpdatePage on this disposed
          // manager.
          m_autoScroller.Scrolled -= this.OnAutoScrollerScrolled;
        }
      }

      m_sourceDataGridControl = null;
      m_printDataGridControl = null;
      m_pageControl = null;
      m_autoScroller = null;
      m_paginator = null;
    }

    ~DataGridPageManager()
    {
      this.Dispose( false );
    }
#endregion
  }
}
