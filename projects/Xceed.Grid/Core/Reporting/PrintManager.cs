using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// Prints the grid as it shows: GridPrintDocument asks it to lay out each page (the body rows
  /// that fit under the fixed header rows and above the fixed footer rows, and the scrolling
  /// columns that fit across the page; the columns left over print on the next pages with the same
  /// rows), then to paint that page part by part with the grid's own elements.
  /// </summary>
  internal class PrintManager
  {
    public PrintManager( GridControl gridControl, RowSelectorPane rowSelectorPane )
    {
      m_gridControl = gridControl;
      m_rowSelectorPane = rowSelectorPane;
    }

    #region Print and preview

    /// <summary>
    /// Prints the grid with its ReportSettings, or shows it in a print preview dialog.
    /// </summary>
    public void PrintGrid( bool preview )
    {
      using( GridPrintDocument document = this.CreatePrintDocument() )
      {
        if( preview )
        {
          using( PrintPreviewDialog dialog = new PrintPreviewDialog() )
          {
            dialog.Document = document;
            dialog.ShowDialog( m_gridControl.FindForm() );
          }
        }
        else
        {
          document.Print();
        }
      }
    }

    /// <summary>
    /// A print document of the grid set up from its ReportSettings (what they leave undefined
    /// stays the printer's default).
    /// </summary>
    internal GridPrintDocument CreatePrintDocument()
    {
      GridPrintDocument document = new GridPrintDocument( m_gridControl );
      ReportSettings settings = m_gridControl.ReportSettings;

      if( settings == null )
        return document;

      if( settings.IsTitleDefined )
        document.DocumentName = settings.Title;

      if( settings.IsPrinterNameDefined )
        document.PrinterSettings.PrinterName = settings.PrinterName;

      PageSettings page = document.DefaultPageSettings;

      if( settings.IsColorDefined )
        page.Color = settings.Color;

      if( settings.IsLandscapeDefined )
        page.Landscape = settings.Landscape;

      if( settings.IsMarginsDefined )
        page.Margins = settings.Margins;

      if( settings.IsPaperSizeDefined )
        page.PaperSize = settings.PaperSize;

      if( settings.IsPaperSourceDefined )
        page.PaperSource = settings.PaperSource;

      return document;
    }

    #endregion

    #region Page layout

    private class PrintedRow
    {
      public Row Row;
      public DetailGrid Grid;
      public Rectangle Bounds;
      public int SelectorLeft;
      public int SelectorWidth;
      public int ContentLeft;
      public int Depth;
    }

    /// <summary>
    /// Lays out one page: the fixed header rows, the body rows from currentPrintingRow that fit,
    /// the fixed footer rows, and for each grid the scrolling columns from its first index in
    /// firstColumnPaintIndex (0 when absent) that fit in the page's width. currentPrintingRow
    /// becomes the first row of the next page (null after the last row); lastColumnPaintIndex
    /// holds, for each grid on the page, the paint index of its last printed scrolling column;
    /// firstPageRectangle is the body part of the page.
    /// </summary>
    public void CalculateRectangleForOnePage( Graphics graphics, Rectangle pageRectangle, Hashtable firstColumnPaintIndex,
      ref Row currentPrintingRow, out Hashtable lastColumnPaintIndex, out Rectangle firstPageRectangle )
    {
      m_pageRectangle = pageRectangle;
      m_headerRows.Clear();
      m_bodyRows.Clear();
      m_footerRows.Clear();
      m_firstColumnPaintIndex = new Hashtable();
      lastColumnPaintIndex = new Hashtable();

      MasterGrid rootGrid = m_gridControl.RootGrid;

      if( rootGrid == null )
      {
        firstPageRectangle = pageRectangle;
        currentPrintingRow = null;
        return;
      }

      ArrayList headers = new ArrayList();
      ArrayList footers = new ArrayList();

      foreach( Row row in rootGrid.FixedHeaderRows )
      {
        if( row.Paintable )
          headers.Add( row );
      }

      foreach( Row row in rootGrid.FixedFooterRows )
      {
        if( row.Paintable )
          footers.Add( row );
      }

      ArrayList bodyRows = new ArrayList();
      rootGrid.CollectDisplayRows( bodyRows, true );

      int y = pageRectangle.Top;

      foreach( Row row in headers )
        y = this.AddRow( m_headerRows, row, y );

      int footerHeight = 0;

      foreach( Row row in footers )
        footerHeight += PrintManager.GetRowHeight( row );

      int bodyTop = y;
      int bodyBottom = Math.Max( bodyTop, pageRectangle.Bottom - footerHeight );
      firstPageRectangle = new Rectangle( pageRectangle.Left, bodyTop, pageRectangle.Width, bodyBottom - bodyTop );

      int index = ( currentPrintingRow == null ) ? bodyRows.Count : bodyRows.IndexOf( currentPrintingRow );

      if( index < 0 )
        index = bodyRows.Count;

      // At least one row per page, so a row taller than the page cannot stop the printing.
      while( index < bodyRows.Count )
      {
        Row row = ( Row )bodyRows[ index ];

        if( ( m_bodyRows.Count > 0 ) && ( y + PrintManager.GetRowHeight( row ) > bodyBottom ) )
          break;

        y = this.AddRow( m_bodyRows, row, y );
        index++;
      }

      currentPrintingRow = ( index < bodyRows.Count ) ? ( Row )bodyRows[ index ] : null;

      y = bodyBottom;

      foreach( Row row in footers )
        y = this.AddRow( m_footerRows, row, y );

      // The scrolling columns of each grid on the page.
      foreach( PrintedRow printed in this.AllRows() )
      {
        DetailGrid grid = printed.Grid;

        if( ( grid == null ) || lastColumnPaintIndex.ContainsKey( grid ) )
          continue;

        int first = ( firstColumnPaintIndex[ grid ] is int ) ? ( int )firstColumnPaintIndex[ grid ] : 0;
        ColumnList columns = grid.Columns;
        int left = this.FirstScrollingColumnLeft( grid, printed.ContentLeft );
        int last = first - 1;

        for( int i = first; i < columns.PaintableScrollingColumnCount; i++ )
        {
          int width = columns.GetScrollingColumnFromPaintIndex( i ).Width;

          if( ( i > first ) && ( left + width > pageRectangle.Right ) )
            break;

          left += width;
          last = i;
        }

        m_firstColumnPaintIndex[ grid ] = first;
        lastColumnPaintIndex[ grid ] = last;
      }

      m_lastColumnPaintIndex = lastColumnPaintIndex;
    }

    private static int GetRowHeight( Row row )
    {
      Borders borders = row.Borders;
      return row.Height + borders.Top + borders.Bottom;
    }

    private int AddRow( ArrayList rows, Row row, int y )
    {
      PrintedRow printed = new PrintedRow();
      printed.Row = row;
      printed.Grid = row.ParentGrid;

      int gridLeft = this.GetGridLeft( printed.Grid );
      RowSelectorPane pane = ( printed.Grid == null ) ? null : printed.Grid.RowSelectorPane;
      int selectorWidth = ( ( pane != null ) && pane.Visible ) ? pane.Width : 0;

      printed.SelectorLeft = gridLeft;
      printed.SelectorWidth = selectorWidth;
      printed.ContentLeft = gridLeft + selectorWidth;
      printed.Depth = m_gridControl.PaintManager.GetPrintRowDepth( row );
      printed.Bounds = new Rectangle( printed.ContentLeft, y, Math.Max( 0, m_pageRectangle.Right - printed.ContentLeft ), PrintManager.GetRowHeight( row ) );

      rows.Add( printed );
      return y + printed.Bounds.Height;
    }

    /// <summary>
    /// The left of a grid's rows on the page: the page's left for the root grid; a detail grid
    /// starts after its master row's selector, margins and its own side margin.
    /// </summary>
    private int GetGridLeft( DetailGrid grid )
    {
      if( ( grid == null ) || ( grid is MasterGrid ) || ( grid.ParentDataRow == null ) )
        return m_pageRectangle.Left;

      DetailGrid parentGrid = grid.ParentDataRow.ParentGrid;
      int left = this.GetGridLeft( parentGrid );

      if( ( parentGrid != null ) && parentGrid.RowSelectorPane.Visible )
        left += parentGrid.RowSelectorPane.Width;

      left += m_gridControl.PaintManager.GetPrintColumnsOffset( parentGrid );
      left += grid.SideMargin.Width;
      return left;
    }

    private int FirstFixedColumnLeft( DetailGrid grid, int contentLeft )
    {
      return contentLeft + m_gridControl.PaintManager.GetPrintColumnsOffset( grid );
    }

    private int FirstScrollingColumnLeft( DetailGrid grid, int contentLeft )
    {
      int left = this.FirstFixedColumnLeft( grid, contentLeft );
      ColumnList columns = grid.Columns;

      for( int i = 0; i < columns.PaintableFixedColumnCount; i++ )
        left += columns.GetFixedColumnFromPaintIndex( i ).Width;

      return left + m_gridControl.PaintManager.GetPrintSplitterWidth( grid );
    }

    private IEnumerable AllRows()
    {
      ArrayList rows = new ArrayList( m_headerRows );
      rows.AddRange( m_bodyRows );
      rows.AddRange( m_footerRows );
      return rows;
    }

    #endregion

    #region Page painting

    public void PrintGridBackground( Graphics graphics, Rectangle pageRectangle )
    {
      using( Brush brush = new SolidBrush( m_gridControl.BackColor ) )
        graphics.FillRectangle( brush, pageRectangle );
    }

    public void PrintRowSelectorPane( Graphics graphics )
    {
      foreach( PrintedRow printed in this.AllRows() )
      {
        if( printed.SelectorWidth > 0 )
        {
          Rectangle bounds = new Rectangle( printed.SelectorLeft, printed.Bounds.Top, printed.SelectorWidth, printed.Bounds.Height );
          m_gridControl.PaintManager.PrintElement( graphics, printed.Row.RowSelector, bounds );
        }
      }
    }

    public void PrintGroupMargins( Graphics graphics )
    {
      foreach( PrintedRow printed in this.AllRows() )
      {
        int marginWidth = m_gridControl.PaintManager.GetPrintGroupMarginWidth( printed.Grid );

        if( ( marginWidth <= 0 ) || ( printed.Depth <= 0 ) )
          continue;

        GroupBase marginGroup = printed.Row.ParentGroup;

        for( int depth = printed.Depth; depth > 0; depth-- )
        {
          while( ( marginGroup is Group ) && ( marginGroup.GetDepth() > depth ) )
            marginGroup = marginGroup.ParentGroup;

          if( marginGroup is Group )
          {
            Rectangle bounds = new Rectangle( printed.ContentLeft + ( depth - 1 ) * marginWidth, printed.Bounds.Top, marginWidth, printed.Bounds.Height );
            m_gridControl.PaintManager.PrintElementBackground( graphics, marginGroup.SideMargin, bounds );
          }
        }
      }
    }

    public void PrintVisibleFixedHeadersRows( Graphics graphics )
    {
      foreach( PrintedRow printed in m_headerRows )
        this.PrintRow( graphics, printed );
    }

    public void PrintVisibleBodyRows( Graphics graphics )
    {
      foreach( PrintedRow printed in m_bodyRows )
        this.PrintRow( graphics, printed );
    }

    public void PrintVisibleFixedFootersRows( Graphics graphics )
    {
      foreach( PrintedRow printed in m_footerRows )
        this.PrintRow( graphics, printed );
    }

    /// <summary>
    /// A row with its cells: the fixed columns, then the scrolling columns laid out for the page.
    /// </summary>
    private void PrintRow( Graphics graphics, PrintedRow printed )
    {
      PaintManager paintManager = m_gridControl.PaintManager;
      paintManager.PrintElement( graphics, printed.Row, printed.Bounds );

      CellRow cellRow = printed.Row as CellRow;
      DetailGrid grid = printed.Grid;

      if( ( cellRow == null ) || ( grid == null ) )
        return;

      ColumnList columns = grid.Columns;
      int left = this.FirstFixedColumnLeft( grid, printed.ContentLeft );

      for( int i = 0; i < columns.PaintableFixedColumnCount; i++ )
        left = this.PrintCell( graphics, cellRow, columns.GetFixedColumnFromPaintIndex( i ), left, printed.Bounds );

      left = this.FirstScrollingColumnLeft( grid, printed.ContentLeft );
      int first = ( m_firstColumnPaintIndex[ grid ] is int ) ? ( int )m_firstColumnPaintIndex[ grid ] : 0;
      int last = ( m_lastColumnPaintIndex[ grid ] is int ) ? ( int )m_lastColumnPaintIndex[ grid ] : -1;

      for( int i = first; i <= last; i++ )
        left = this.PrintCell( graphics, cellRow, columns.GetScrollingColumnFromPaintIndex( i ), left, printed.Bounds );
    }

    private int PrintCell( Graphics graphics, CellRow row, Column column, int left, Rectangle rowBounds )
    {
      Cell cell = row.Cells[ column.Index ];

      if( ( cell != null ) && cell.Visible )
        m_gridControl.PaintManager.PrintElement( graphics, cell, new Rectangle( left, rowBounds.Top, column.Width, rowBounds.Height ) );

      return left + column.Width;
    }

    public void PrintFixedColumnSplitters( Graphics graphics )
    {
      foreach( PrintedRow printed in this.AllRows() )
      {
        DetailGrid grid = printed.Grid;

        if( ( grid == null ) || !( printed.Row is CellRow ) )
          continue;

        int splitterWidth = m_gridControl.PaintManager.GetPrintSplitterWidth( grid );

        if( splitterWidth <= 0 )
          continue;

        Rectangle splitter = new Rectangle( this.FirstScrollingColumnLeft( grid, printed.ContentLeft ) - splitterWidth, printed.Bounds.Top, splitterWidth, printed.Bounds.Height );

        using( Brush brush = new SolidBrush( grid.FixedColumnSplitter.BackColor ) )
          graphics.FillRectangle( brush, splitter );
      }
    }

    /// <summary>
    /// The lines that join the rows of a detail grid on the page to its master row, down the
    /// detail grid's side margin.
    /// </summary>
    public void PrintDetailGridTreeLines( Graphics graphics, Rectangle bodyRectangle, Row firstPrintingRow )
    {
      Hashtable spans = new Hashtable();

      foreach( PrintedRow printed in m_bodyRows )
      {
        DetailGrid grid = printed.Grid;

        if( ( grid == null ) || ( grid is MasterGrid ) || ( grid.ParentDataRow == null ) )
          continue;

        Rectangle span = ( spans[ grid ] is Rectangle ) ? ( Rectangle )spans[ grid ] : Rectangle.Empty;
        int x = printed.SelectorLeft - grid.SideMargin.Width / 2;
        Rectangle line = new Rectangle( x, printed.Bounds.Top, 0, printed.Bounds.Height );
        spans[ grid ] = span.IsEmpty && ( span.Height == 0 ) ? line : Rectangle.Union( span, line );
      }

      using( Pen pen = new Pen( SystemColors.ControlDark ) )
      {
        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

        foreach( Rectangle span in spans.Values )
          graphics.DrawLine( pen, span.Left, Math.Max( bodyRectangle.Top, span.Top ), span.Left, Math.Min( bodyRectangle.Bottom, span.Bottom ) );
      }
    }

    #endregion

    private GridControl m_gridControl;
    private RowSelectorPane m_rowSelectorPane;
    private Rectangle m_pageRectangle;
    private ArrayList m_headerRows = new ArrayList();
    private ArrayList m_bodyRows = new ArrayList();
    private ArrayList m_footerRows = new ArrayList();
    private Hashtable m_firstColumnPaintIndex = new Hashtable();
    private Hashtable m_lastColumnPaintIndex = new Hashtable();
  }
}
