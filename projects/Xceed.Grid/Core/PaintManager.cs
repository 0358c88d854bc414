using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// Lays out and paints the grid. The rows the root grid shows are stacked: the fixed header rows
  /// at the top, the body rows from the first visible one, the fixed footer rows at the bottom.
  /// Each row of a grid has its row selector in the pane on the left, its group margins, then
  /// its cells at the positions of the grid's columns: fixed columns first, then the scrolling
  /// columns from the first visible one. Every element paints itself through its Paint* methods
  /// with the graphics moved to its client position.
  /// </summary>
  internal class PaintManager
  {
    public PaintManager( GridControl gridControl, RowSelectorPane rowSelectorPane )
    {
      if( gridControl == null )
        throw new ArgumentNullException( "gridControl" );

      m_gridControl = gridControl;
      m_rowSelectorPane = rowSelectorPane;
    }

    public event ColumnPaintableStateChangedEventHandler ScrollingColumnPaintableStateChanged;

    internal void OnScrollingColumnPaintableStateChanged( ColumnPaintableStateChangedEventArgs e )
    {
      m_dirty = true;

      if( this.ScrollingColumnPaintableStateChanged != null )
        this.ScrollingColumnPaintableStateChanged( this, e );
    }

    public void Initialize()
    {
      m_dirty = true;
    }

    /// <summary>
    /// Layout waits until the grid is shown or painted.
    /// </summary>
    public void SuspendLayout()
    {
      m_dirty = true;
    }

    public bool IsDirty
    {
      get { return m_dirty; }
    }

    /// <summary>
    /// Marks the layout out of date and repaints the grid.
    /// </summary>
    public void Invalidate()
    {
      m_dirty = true;
      m_scrollBarsDirty = true;
      m_gridControl.Invalidate();
    }

    /// <summary>
    /// Marks the layout out of date without asking the scroll bars to follow (the scroll manager
    /// uses it while it sets them).
    /// </summary>
    internal void InvalidateLayout()
    {
      m_dirty = true;
    }

    public void ClearCachedRowHeight()
    {
      m_dirty = true;
    }

    public int GridBorderWidth
    {
      get { return m_gridBorderWidth; }
      set
      {
        m_gridBorderWidth = value;
        m_dirty = true;
      }
    }

    #region Graphics

    public Graphics GetGraphics()
    {
      if( m_graphicsCount == 0 )
        m_graphics = m_gridControl.IsHandleCreated ? m_gridControl.CreateGraphics() : Graphics.FromImage( new Bitmap( 1, 1 ) );

      m_graphicsCount++;
      return m_graphics;
    }

    public void ReleaseGraphics()
    {
      if( m_graphicsCount == 0 )
        return;

      m_graphicsCount--;

      if( m_graphicsCount == 0 )
      {
        m_graphics.Dispose();
        m_graphics = null;
      }
    }

    #endregion

    #region Rectangles

    /// <summary>
    /// The grid's area inside its border and scroll bars.
    /// </summary>
    public Rectangle GetGridClientRectangle()
    {
      Rectangle rect = m_gridControl.ClientRectangle;
      rect.Inflate( -m_gridBorderWidth, -m_gridBorderWidth );

      ScrollManager scrollManager = m_gridControl.ScrollManager;

      if( scrollManager != null )
      {
        rect.Width -= scrollManager.VerticalScrollBarWidth;
        rect.Height -= scrollManager.HorizontalScrollBarHeight;
      }

      if( rect.Width < 0 )
        rect.Width = 0;

      if( rect.Height < 0 )
        rect.Height = 0;

      return rect;
    }

    /// <summary>
    /// The part of the client area the body rows use (between the fixed rows).
    /// </summary>
    public Rectangle GridBodyRectangle
    {
      get
      {
        this.EnsureLayout();
        return m_bodyRectangle;
      }
    }

    #endregion

    #region Layout

    private class RowLayout
    {
      public Row Row;
      public DetailGrid Grid;
      public Rectangle Bounds;
      public int SelectorLeft;
      public int SelectorWidth;
      public int ContentLeft;
      public int Depth;
    }

    private void EnsureLayout()
    {
      if( m_dirty || ( m_layoutSize != m_gridControl.ClientSize ) )
        this.Layout();
    }

    /// <summary>
    /// Places the rows and records where each row, selector and cell stands.
    /// </summary>
    private void Layout()
    {
      m_dirty = false;
      m_layoutSize = m_gridControl.ClientSize;
      m_rows.Clear();
      m_rowsByElement.Clear();

      MasterGrid rootGrid = m_gridControl.RootGrid;
      Rectangle client = this.GetGridClientRectangle();

      if( rootGrid == null )
      {
        m_bodyRectangle = client;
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

      m_bodyRows = new ArrayList();
      rootGrid.CollectDisplayRows( m_bodyRows, true );

      if( m_firstVisibleBodyRowIndex >= m_bodyRows.Count )
        m_firstVisibleBodyRowIndex = Math.Max( 0, m_bodyRows.Count - 1 );

      int y = client.Top;

      foreach( Row row in headers )
        y = this.AddRow( row, client, y );

      int footerHeight = 0;

      foreach( Row row in footers )
        footerHeight += row.Height + row.Borders.Top + row.Borders.Bottom;

      int bodyTop = y;
      int bodyBottom = Math.Max( bodyTop, client.Bottom - footerHeight );
      m_bodyRectangle = new Rectangle( client.Left, bodyTop, client.Width, bodyBottom - bodyTop );
      m_visibleBodyRowCount = 0;
      m_fullyVisibleBodyRowCount = 0;

      for( int i = m_firstVisibleBodyRowIndex; i < m_bodyRows.Count; i++ )
      {
        if( y >= bodyBottom )
          break;

        Row row = ( Row )m_bodyRows[ i ];
        y = this.AddRow( row, client, y );
        m_visibleBodyRowCount++;

        if( y <= bodyBottom )
          m_fullyVisibleBodyRowCount++;
      }

      y = bodyBottom;

      foreach( Row row in footers )
        y = this.AddRow( row, client, y );
    }

    private int AddRow( Row row, Rectangle client, int y )
    {
      RowLayout layout = new RowLayout();
      layout.Row = row;
      layout.Grid = row.ParentGrid;

      // The row's height is that of its content; its borders (grid lines) come on top.
      Borders borders = row.Borders;
      int height = row.Height + borders.Top + borders.Bottom;
      int gridLeft = this.GetGridLeft( layout.Grid, client );
      RowSelectorPane pane = ( layout.Grid == null ) ? null : layout.Grid.RowSelectorPane;
      int selectorWidth = ( ( pane != null ) && pane.Visible ) ? pane.Width : 0;

      layout.SelectorLeft = gridLeft;
      layout.SelectorWidth = selectorWidth;
      layout.ContentLeft = gridLeft + selectorWidth;
      layout.Depth = this.GetRowDepth( row );
      layout.Bounds = new Rectangle( layout.ContentLeft, y, Math.Max( 0, client.Right - layout.ContentLeft ), height );

      m_rows.Add( layout );
      m_rowsByElement[ row ] = layout;
      return y + height;
    }

    /// <summary>
    /// The left of a grid's rows: the grid client left for the root grid; a detail grid starts
    /// after its master row's selector, group margins and its own side margin.
    /// </summary>
    private int GetGridLeft( DetailGrid grid, Rectangle client )
    {
      if( ( grid == null ) || ( grid is MasterGrid ) || ( grid.ParentDataRow == null ) )
        return client.Left;

      DataRow parentRow = grid.ParentDataRow;
      DetailGrid parentGrid = parentRow.ParentGrid;
      int left = this.GetGridLeft( parentGrid, client );

      if( ( parentGrid != null ) && parentGrid.RowSelectorPane.Visible )
        left += parentGrid.RowSelectorPane.Width;

      left += this.GetColumnsOffset( parentGrid );
      left += grid.SideMargin.Width;
      return left;
    }

    /// <summary>
    /// How many group margins stand left of the row.
    /// </summary>
    private int GetRowDepth( Row row )
    {
      GroupBase group = row.ParentGroup;

      if( !( group is Group ) )
        return 0;

      int depth = group.GetDepth();
      IStructuredList list = row.ContainingList;

      // Header and footer rows of a group start at their group's margin.
      if( ( list is RowList ) && !row.Indented )
        depth--;

      return Math.Max( 0, depth );
    }

    private int GetGroupMarginWidth( DetailGrid grid )
    {
      if( ( grid == null ) || ( grid.GroupTemplates.Count == 0 ) )
        return 0;

      return grid.GroupTemplates[ 0 ].SideMargin.Width;
    }

    /// <summary>
    /// The room the group margins of a grid take before its first column.
    /// </summary>
    private int GetColumnsOffset( DetailGrid grid )
    {
      if( grid == null )
        return 0;

      return grid.GroupTemplates.Count * this.GetGroupMarginWidth( grid ) + this.GetDetailMarginWidth( grid );
    }

    /// <summary>
    /// Width of the margin, before the first column of a grid with detail grid templates, where
    /// the data rows show their expand/collapse button.
    /// </summary>
    internal const int DetailGridMarginWidth = 16;

    private int GetDetailMarginWidth( DetailGrid grid )
    {
      return ( ( grid != null ) && grid.HaveDetailGrids ) ? PaintManager.DetailGridMarginWidth : 0;
    }

    /// <summary>
    /// The rectangle of a data row's expand/collapse button area (empty when not shown).
    /// </summary>
    private Rectangle GetDetailGridManagerBounds( RowLayout layout )
    {
      DataRow dataRow = layout.Row as DataRow;

      if( ( dataRow == null ) || ( layout.Grid == null ) || !layout.Grid.HaveDetailGrids || !dataRow.ShowsPlusMinus )
        return Rectangle.Empty;

      int left = layout.ContentLeft + layout.Grid.GroupTemplates.Count * this.GetGroupMarginWidth( layout.Grid );
      return new Rectangle( left, layout.Bounds.Top, PaintManager.DetailGridMarginWidth, layout.Bounds.Height );
    }

    /// <summary>
    /// The left of the first fixed column of a grid's rows (in grid coordinates).
    /// </summary>
    internal int FirstFixedColumnLeftPosition( DetailGrid grid )
    {
      Rectangle client = this.GetGridClientRectangle();
      int left = this.GetGridLeft( grid, client );
      RowSelectorPane pane = ( grid == null ) ? null : grid.RowSelectorPane;

      if( ( pane != null ) && pane.Visible )
        left += pane.Width;

      return left + this.GetColumnsOffset( grid );
    }

    /// <summary>
    /// The left of the first visible scrolling column of a grid.
    /// </summary>
    internal int FirstScrollingColumnLeftPosition( DetailGrid grid )
    {
      int left = this.FirstFixedColumnLeftPosition( grid );

      if( grid == null )
        return left;

      ColumnList columns = grid.Columns;

      for( int i = 0; i < columns.PaintableFixedColumnCount; i++ )
        left += columns.GetFixedColumnFromPaintIndex( i ).Width;

      return left + this.GetSplitterWidth( grid );
    }

    /// <summary>
    /// The width of the splitter after the fixed columns (0 when it does not show).
    /// </summary>
    private int GetSplitterWidth( DetailGrid grid )
    {
      FixedColumnSplitter splitter = grid.FixedColumnSplitter;

      if( ( splitter == null ) || !splitter.GetPaintableAssumingParentIsPaintable() )
        return 0;

      return splitter.Width;
    }

    internal int GetFirstVisibleScrollingColumnPaintIndex( DetailGrid grid )
    {
      return ( grid is MasterGrid ) ? m_firstVisibleColumnPaintIndex : 0;
    }

    /// <summary>
    /// The bounds of a column in a grid's rows (x and width only); empty when the column is not
    /// shown.
    /// </summary>
    private bool GetColumnSpan( DetailGrid grid, Column column, Rectangle client, out int left, out int width )
    {
      left = 0;
      width = column.Width;

      if( column.PaintIndex < 0 )
        return false;

      if( column.Fixed )
      {
        left = this.FirstFixedColumnLeftPosition( grid );

        for( int i = 0; i < column.PaintIndex; i++ )
          left += grid.Columns.GetFixedColumnFromPaintIndex( i ).Width;

        return true;
      }

      int first = this.GetFirstVisibleScrollingColumnPaintIndex( grid );

      if( column.PaintIndex < first )
        return false;

      left = this.FirstScrollingColumnLeftPosition( grid );

      for( int i = first; i < column.PaintIndex; i++ )
        left += grid.Columns.GetScrollingColumnFromPaintIndex( i ).Width;

      return left < client.Right;
    }

    /// <summary>
    /// The position of a scrolling column at a horizontal offset in pixels from the first visible
    /// one; the offset keeps what is left past that column.
    /// </summary>
    internal int GetHorizontalScrollOffsetFromPixelOffset( DetailGrid grid, ref int pixelOffset, int paintIndex )
    {
      int index = paintIndex;
      ColumnList columns = grid.Columns;

      while( ( index < columns.PaintableScrollingColumnCount ) && ( pixelOffset >= columns.GetScrollingColumnFromPaintIndex( index ).Width ) )
      {
        pixelOffset -= columns.GetScrollingColumnFromPaintIndex( index ).Width;
        index++;
      }

      return index;
    }

    #endregion

    #region Element bounds

    public Rectangle GetVisualElementBounds( VisualGridElement element )
    {
      this.EnsureLayout();
      Rectangle client = this.GetGridClientRectangle();

      Row row = element as Row;

      if( row != null )
      {
        RowLayout layout = ( RowLayout )m_rowsByElement[ row ];
        return ( layout == null ) ? Rectangle.Empty : layout.Bounds;
      }

      Cell cell = element as Cell;

      if( cell != null )
      {
        RowLayout layout = ( cell.ParentRow == null ) ? null : ( RowLayout )m_rowsByElement[ cell.ParentRow ];
        int left;
        int width;

        if( ( layout == null ) || ( cell.ParentColumn == null ) || ( layout.Grid == null ) || !this.GetColumnSpan( layout.Grid, cell.ParentColumn, client, out left, out width ) )
          return Rectangle.Empty;

        return new Rectangle( left, layout.Bounds.Top, width, layout.Bounds.Height );
      }

      DetailGridManager detailGridManager = element as DetailGridManager;

      if( detailGridManager != null )
      {
        RowLayout layout = ( RowLayout )m_rowsByElement[ detailGridManager.DataRow ];
        return ( layout == null ) ? Rectangle.Empty : this.GetDetailGridManagerBounds( layout );
      }

      RowSelector selector = element as RowSelector;

      if( selector != null )
      {
        RowLayout layout = ( selector.Row == null ) ? null : ( RowLayout )m_rowsByElement[ selector.Row ];

        if( ( layout == null ) || ( layout.SelectorWidth == 0 ) )
          return Rectangle.Empty;

        return new Rectangle( layout.SelectorLeft, layout.Bounds.Top, layout.SelectorWidth, layout.Bounds.Height );
      }

      if( element is MasterGrid )
        return client;

      return Rectangle.Empty;
    }

    /// <summary>
    /// The top-left of the element's client area (inside its borders), in grid coordinates.
    /// </summary>
    public Point GetVisualElementClientPosition( VisualGridElement element )
    {
      return this.GetVisualElementBounds( element ).Location;
    }

    public Rectangle GetVisualElementClientRectangle( VisualGridElement element )
    {
      Rectangle bounds = this.GetVisualElementBounds( element );
      Borders borders = element.Borders;
      return new Rectangle( 0, 0, Math.Max( 0, bounds.Width - borders.Left - borders.Right ), Math.Max( 0, bounds.Height - borders.Top - borders.Bottom ) );
    }

    public Rectangle GetVisualElementDisplayRectangle( VisualGridElement element )
    {
      return this.GetVisualElementClientRectangle( element );
    }

    public VisualGridElement GetVisualGridElementAtPoint( Point point )
    {
      return this.GetVisualGridElementAtPoint( point.X, point.Y );
    }

    /// <summary>
    /// The element under a point: a cell, a row selector or a row (null outside the rows).
    /// </summary>
    public VisualGridElement GetVisualGridElementAtPoint( int x, int y )
    {
      this.EnsureLayout();
      Rectangle client = this.GetGridClientRectangle();

      // The rows painted last are on top: the fixed footers over a partly shown body row.
      for( int i = m_rows.Count - 1; i >= 0; i-- )
      {
        RowLayout layout = ( RowLayout )m_rows[ i ];

        if( ( y < layout.Bounds.Top ) || ( y >= layout.Bounds.Bottom ) )
          continue;

        if( ( layout.SelectorWidth > 0 ) && ( x >= layout.SelectorLeft ) && ( x < layout.SelectorLeft + layout.SelectorWidth ) )
          return layout.Row.RowSelector;

        Rectangle managerBounds = this.GetDetailGridManagerBounds( layout );

        if( managerBounds.Contains( x, y ) )
          return ( ( DataRow )layout.Row ).DetailGridManager;

        CellRow cellRow = layout.Row as CellRow;

        if( ( cellRow != null ) && ( layout.Grid != null ) )
        {
          foreach( Column column in layout.Grid.Columns.GetPaintableColumnsInOrder() )
          {
            int left;
            int width;

            if( this.GetColumnSpan( layout.Grid, column, client, out left, out width ) && ( x >= left ) && ( x < left + width ) )
              return cellRow.Cells[ column.Index ];
          }
        }

        return layout.Row;
      }

      return null;
    }

    #endregion

    #region Scrolling

    /// <summary>
    /// The first body row shown.
    /// </summary>
    public Row FirstVisibleBodyRow
    {
      get
      {
        this.EnsureLayout();

        if( ( m_bodyRows == null ) || ( m_firstVisibleBodyRowIndex >= m_bodyRows.Count ) )
          return null;

        return ( Row )m_bodyRows[ m_firstVisibleBodyRowIndex ];
      }
    }

    internal int FirstVisibleBodyRowIndex
    {
      get { return m_firstVisibleBodyRowIndex; }
    }

    internal int BodyRowCount
    {
      get
      {
        this.EnsureLayout();
        return ( m_bodyRows == null ) ? 0 : m_bodyRows.Count;
      }
    }

    public void SetFirstVisibleBodyRow( Row row, int paintIndex )
    {
      if( paintIndex < 0 )
        return;

      this.SetFirstVisibleBodyRowIndex( paintIndex );
    }

    internal void SetFirstVisibleBodyRowIndex( int index )
    {
      this.EnsureLayout();
      int count = ( m_bodyRows == null ) ? 0 : m_bodyRows.Count;
      index = Math.Max( 0, Math.Min( index, Math.Max( 0, count - 1 ) ) );

      if( index == m_firstVisibleBodyRowIndex )
        return;

      m_firstVisibleBodyRowIndex = index;
      this.Invalidate();
      m_gridControl.OnFirstVisibleRowChanged( EventArgs.Empty );

      if( m_gridControl.ScrollManager != null )
        m_gridControl.ScrollManager.SetScrollBarsPosition();
    }

    /// <summary>
    /// The index of a row among the body rows shown (-1 when it is not one).
    /// </summary>
    public int GetRowPaintIndex( Row row, bool bodyOnly )
    {
      this.EnsureLayout();
      return ( m_bodyRows == null ) ? -1 : m_bodyRows.IndexOf( row );
    }

    /// <summary>
    /// The first scrolling column shown in the root grid.
    /// </summary>
    public Column RootGridFirstVisibleRow
    {
      get
      {
        MasterGrid rootGrid = m_gridControl.RootGrid;

        if( ( rootGrid == null ) || ( m_firstVisibleColumnPaintIndex >= rootGrid.Columns.PaintableScrollingColumnCount ) )
          return null;

        return rootGrid.Columns.GetScrollingColumnFromPaintIndex( m_firstVisibleColumnPaintIndex );
      }
    }

    internal int FirstVisibleColumnPaintIndex
    {
      get { return m_firstVisibleColumnPaintIndex; }
    }

    public void SetFirstVisibleColumn( int paintIndex )
    {
      MasterGrid rootGrid = m_gridControl.RootGrid;
      int count = ( rootGrid == null ) ? 0 : rootGrid.Columns.PaintableScrollingColumnCount;
      paintIndex = Math.Max( 0, Math.Min( paintIndex, Math.Max( 0, count - 1 ) ) );

      if( paintIndex == m_firstVisibleColumnPaintIndex )
        return;

      m_firstVisibleColumnPaintIndex = paintIndex;
      this.Invalidate();
      m_gridControl.OnFirstVisibleColumnChanged( EventArgs.Empty );

      if( m_gridControl.ScrollManager != null )
        m_gridControl.ScrollManager.SetScrollBarsPosition();
    }

    /// <summary>
    /// The body rows that fit in the body area from the first visible one.
    /// </summary>
    internal int GetVisibleBodyRowCount()
    {
      this.EnsureLayout();
      return m_fullyVisibleBodyRowCount;
    }

    /// <summary>
    /// The scrolling columns of the root grid that fit in the grid from the first visible one.
    /// </summary>
    internal int GetVisibleScrollingColumnCount()
    {
      MasterGrid rootGrid = m_gridControl.RootGrid;

      if( rootGrid == null )
        return 0;

      Rectangle client = this.GetGridClientRectangle();
      int left = this.FirstScrollingColumnLeftPosition( rootGrid );
      int count = 0;
      ColumnList columns = rootGrid.Columns;

      for( int i = m_firstVisibleColumnPaintIndex; i < columns.PaintableScrollingColumnCount; i++ )
      {
        left += columns.GetScrollingColumnFromPaintIndex( i ).Width;

        if( left > client.Right )
          break;

        count++;
      }

      return Math.Max( 1, count );
    }

    /// <summary>
    /// Scrolls so the row shows in full.
    /// </summary>
    internal void BringRowIntoView( Row row )
    {
      this.EnsureLayout();

      if( ( m_bodyRows == null ) || ( row == null ) )
        return;

      int index = m_bodyRows.IndexOf( row );

      if( index < 0 )
        return;

      if( index < m_firstVisibleBodyRowIndex )
      {
        this.SetFirstVisibleBodyRowIndex( index );
        return;
      }

      // Scroll down until the row's bottom is inside the body area.
      int first = m_firstVisibleBodyRowIndex;

      while( first < index )
      {
        int height = 0;

        for( int i = first; i <= index; i++ )
        {
          Row bodyRow = ( Row )m_bodyRows[ i ];
          height += bodyRow.Height + bodyRow.Borders.Top + bodyRow.Borders.Bottom;
        }

        if( height <= m_bodyRectangle.Height )
          break;

        first++;
      }

      this.SetFirstVisibleBodyRowIndex( first );
    }

    internal void BringColumnIntoView( Column column )
    {
      CellRow row = m_gridControl.RootGrid.CurrentRow as CellRow;

      if( ( row != null ) && ( column.ParentGrid == row.ParentGrid ) )
      {
        this.BringCellIntoView( row.Cells[ column.Index ] );
        return;
      }

      if( !column.Fixed && ( column.ParentGrid is MasterGrid ) && ( column.PaintIndex >= 0 ) && ( column.PaintIndex < m_firstVisibleColumnPaintIndex ) )
        this.SetFirstVisibleColumn( column.PaintIndex );
    }

    internal void BringCellIntoView( Cell cell )
    {
      if( cell.ParentRow != null )
        this.BringRowIntoView( cell.ParentRow );

      Column column = cell.ParentColumn;

      if( ( column == null ) || column.Fixed || !( column.ParentGrid is MasterGrid ) || ( column.PaintIndex < 0 ) )
        return;

      if( column.PaintIndex < m_firstVisibleColumnPaintIndex )
      {
        this.SetFirstVisibleColumn( column.PaintIndex );
        return;
      }

      Rectangle client = this.GetGridClientRectangle();
      ColumnList columns = column.ParentGrid.Columns;
      int first = m_firstVisibleColumnPaintIndex;

      while( first < column.PaintIndex )
      {
        int right = this.FirstScrollingColumnLeftPosition( column.ParentGrid );

        for( int i = first; i <= column.PaintIndex; i++ )
          right += columns.GetScrollingColumnFromPaintIndex( i ).Width;

        if( right <= client.Right )
          break;

        first++;
      }

      this.SetFirstVisibleColumn( first );
    }

    #endregion

    #region Painting

    /// <summary>
    /// Paints the background, every row shown with its cells, selector and margins, and the grid
    /// border.
    /// </summary>
    public void PaintGrid( PaintEventArgs e )
    {
      if( m_scrollBarsDirty && ( m_gridControl.ScrollManager != null ) )
      {
        m_scrollBarsDirty = false;
        m_gridControl.ScrollManager.SetScrollBarsPosition();
      }

      this.EnsureLayout();

      Graphics graphics = e.Graphics;
      Rectangle clientRectangle = m_gridControl.ClientRectangle;
      Rectangle client = this.GetGridClientRectangle();

      using( Brush brush = new SolidBrush( m_gridControl.BackColor ) )
        graphics.FillRectangle( brush, clientRectangle );

      MasterGrid rootGrid = m_gridControl.RootGrid;

      if( rootGrid == null )
        return;

      Region oldClip = graphics.Clip;
      graphics.SetClip( client );

      try
      {
        foreach( RowLayout layout in m_rows )
        {
          if( !layout.Bounds.IntersectsWith( e.ClipRectangle ) && !e.ClipRectangle.IsEmpty )
            continue;

          this.PaintRow( graphics, layout, client );
        }
      }
      finally
      {
        graphics.Clip = oldClip;
        oldClip.Dispose();
      }

      if( m_gridBorderWidth > 0 )
      {
        Rectangle border = clientRectangle;
        border.Width -= 1;
        border.Height -= 1;

        using( Pen pen = new Pen( SystemColors.ControlDark ) )
        {
          for( int i = 0; i < m_gridBorderWidth; i++ )
          {
            graphics.DrawRectangle( pen, border );
            border.Inflate( -1, -1 );
          }
        }
      }
    }

    private void PaintRow( Graphics graphics, RowLayout layout, Rectangle client )
    {
      Row row = layout.Row;
      Rectangle bounds = layout.Bounds;

      // The row itself: background over its whole width, then its foreground.
      this.PaintElement( graphics, row, bounds, VisualGridElementState.None );

      // The group margins left of the row's content.
      DetailGrid grid = layout.Grid;
      int marginWidth = this.GetGroupMarginWidth( grid );
      GroupBase group = row.ParentGroup;

      if( ( marginWidth > 0 ) && ( layout.Depth > 0 ) )
      {
        GroupBase marginGroup = group;

        for( int depth = layout.Depth; depth > 0; depth-- )
        {
          while( ( marginGroup != null ) && ( marginGroup is Group ) && ( marginGroup.GetDepth() > depth ) )
            marginGroup = marginGroup.ParentGroup;

          Rectangle marginRect = new Rectangle( layout.ContentLeft + ( depth - 1 ) * marginWidth, bounds.Top, marginWidth, bounds.Height );

          if( marginGroup is Group )
            this.PaintElementBackground( graphics, marginGroup.SideMargin, marginRect );
        }
      }

      // The expand/collapse button of a data row with detail grids.
      Rectangle managerBounds = this.GetDetailGridManagerBounds( layout );

      if( !managerBounds.IsEmpty )
        this.PaintElement( graphics, ( ( DataRow )row ).DetailGridManager, managerBounds, VisualGridElementState.None );

      // The cells of a cell row at the positions of their columns.
      CellRow cellRow = row as CellRow;

      if( ( cellRow != null ) && ( grid != null ) )
      {
        foreach( Column column in grid.Columns.GetPaintableColumnsInOrder() )
        {
          int left;
          int width;

          if( !this.GetColumnSpan( grid, column, client, out left, out width ) )
            continue;

          Cell cell = cellRow.Cells[ column.Index ];

          if( ( cell == null ) || !cell.Visible )
            continue;

          Rectangle cellBounds = new Rectangle( left, bounds.Top, width, bounds.Height );
          VisualGridElementState state = cell.GetCurrentVisualState();

          if( ( state == VisualGridElementState.None ) && cell.IsMouseOver && this.IsHotTracked( cell ) )
            state = VisualGridElementState.Hot;

          this.PaintElement( graphics, cell, cellBounds, state );

          if( cell.IsCurrent && m_gridControl.Focused && ( cell.GetRootGrid() != null ) && cell.GetRootGrid().ShowFocusRectangle )
          {
            Rectangle focus = cellBounds;
            focus.Width -= 2;
            focus.Height -= 2;
            ControlPaint.DrawFocusRectangle( graphics, focus );
          }
        }
      }

      // The splitter between the fixed and the scrolling columns.
      if( ( cellRow != null ) && ( grid != null ) )
      {
        int splitterWidth = this.GetSplitterWidth( grid );

        if( splitterWidth > 0 )
        {
          Rectangle splitter = new Rectangle( this.FirstScrollingColumnLeftPosition( grid ) - splitterWidth, bounds.Top, splitterWidth, bounds.Height );

          using( Brush brush = new SolidBrush( grid.FixedColumnSplitter.BackColor ) )
            graphics.FillRectangle( brush, splitter );
        }
      }

      // The row selector in the pane.
      if( layout.SelectorWidth > 0 )
      {
        Rectangle selectorBounds = new Rectangle( layout.SelectorLeft, bounds.Top, layout.SelectorWidth, bounds.Height );
        this.PaintElement( graphics, row.RowSelector, selectorBounds, VisualGridElementState.None );
      }
    }

    #region Printing (used by PrintManager)

    internal void PrintElement( Graphics graphics, VisualGridElement element, Rectangle bounds )
    {
      this.PaintElement( graphics, element, bounds, VisualGridElementState.None );
    }

    internal void PrintElementBackground( Graphics graphics, VisualGridElement element, Rectangle bounds )
    {
      this.PaintElementBackground( graphics, element, bounds );
    }

    internal int GetPrintColumnsOffset( DetailGrid grid )
    {
      return this.GetColumnsOffset( grid );
    }

    internal int GetPrintGroupMarginWidth( DetailGrid grid )
    {
      return this.GetGroupMarginWidth( grid );
    }

    internal int GetPrintSplitterWidth( DetailGrid grid )
    {
      return this.GetSplitterWidth( grid );
    }

    internal int GetPrintRowDepth( Row row )
    {
      return this.GetRowDepth( row );
    }

    #endregion

    private bool IsHotTracked( Cell cell )
    {
      return false;
    }

    private void PaintElementBackground( Graphics graphics, VisualGridElement element, Rectangle bounds )
    {
      GridPaintEventArgs e = this.CreatePaintEventArgs( graphics, element, bounds, element.GetDisplayVisualStyle( VisualGridElementState.None ) );
      GraphicsState state = graphics.Save();

      try
      {
        graphics.TranslateTransform( bounds.X, bounds.Y );
        element.PaintBackground( e );
      }
      finally
      {
        graphics.Restore( state );
      }
    }

    /// <summary>
    /// Paints an element in its slot: background, foreground, borders (grid lines) and the Paint
    /// event, with the graphics moved to the slot.
    /// </summary>
    private void PaintElement( Graphics graphics, VisualGridElement element, Rectangle bounds, VisualGridElementState visualState )
    {
      if( ( bounds.Width <= 0 ) || ( bounds.Height <= 0 ) )
        return;

      StatelessVisualGridElementStyle style = PaintManager.GetMergedDisplayVisualStyle( element, visualState );
      GridPaintEventArgs e = this.CreatePaintEventArgs( graphics, element, bounds, style );
      GraphicsState state = graphics.Save();

      try
      {
        graphics.TranslateTransform( bounds.X, bounds.Y );
        graphics.IntersectClip( new Rectangle( 0, 0, bounds.Width, bounds.Height ) );

        element.PaintBackground( e );

        if( visualState == VisualGridElementState.Hot )
          element.PaintHotState( e );

        element.PaintForeground( e );
        element.PaintBorders( e );
        element.OnPaint( e );
      }
      finally
      {
        graphics.Restore( state );
      }
    }

    /// <summary>
    /// The element's idle style with what the style of the state (selection, error, hot)
    /// defines laid over it.
    /// </summary>
    internal static StatelessVisualGridElementStyle GetMergedDisplayVisualStyle( VisualGridElement element, VisualGridElementState visualState )
    {
      StatelessVisualGridElementStyle style = element.GetDisplayVisualStyle( VisualGridElementState.None );

      if( visualState == VisualGridElementState.None )
        return style;

      StatelessVisualGridElementStyle stateStyle = element.GetDisplayVisualStyle( visualState );

      if( stateStyle.IsBackColorDefined )
        style.BackColor = stateStyle.BackColor;

      if( stateStyle.IsForeColorDefined )
        style.ForeColor = stateStyle.ForeColor;

      if( stateStyle.IsFontDefined )
        style.Font = stateStyle.Font;

      if( stateStyle.IsHorizontalAlignmentDefined )
        style.HorizontalAlignment = stateStyle.HorizontalAlignment;

      if( stateStyle.IsVerticalAlignmentDefined )
        style.VerticalAlignment = stateStyle.VerticalAlignment;

      if( stateStyle.IsWordWrapDefined )
        style.WordWrap = stateStyle.WordWrap;

      if( stateStyle.IsClipPartialLineDefined )
        style.ClipPartialLine = stateStyle.ClipPartialLine;

      if( stateStyle.IsTrimmingDefined )
        style.Trimming = stateStyle.Trimming;

      if( stateStyle.IsBackgroundImageDefined )
      {
        style.BackgroundImage = stateStyle.BackgroundImage;
        style.BackgroundImageAlignment = stateStyle.BackgroundImageAlignment;
        style.BackgroundImageStyle = stateStyle.BackgroundImageStyle;
      }

      if( stateStyle.IsGradientMapDefined )
        style.SetGradientMapCore( stateStyle.GetGradientMapCore() );

      if( stateStyle.IsOverrideUIStyleDefined )
        style.OverrideUIStyle = stateStyle.OverrideUIStyle;

      return style;
    }

    private GridPaintEventArgs CreatePaintEventArgs( Graphics graphics, VisualGridElement element, Rectangle bounds, StatelessVisualGridElementStyle style )
    {
      Borders borders = element.Borders;
      Rectangle clientRect = new Rectangle( borders.Left, borders.Top,
        Math.Max( 0, bounds.Width - borders.Left - borders.Right ),
        Math.Max( 0, bounds.Height - borders.Top - borders.Bottom ) );

      return new GridPaintEventArgs( graphics, bounds.Location, clientRect, clientRect, style,
        bounds.Width, false, m_gridControl );
    }

    public void DrawHorizontalGridLine( Graphics graphics, int x, int y, int width, int absoluteX )
    {
      MasterGrid rootGrid = m_gridControl.RootGrid;

      if( ( rootGrid == null ) || ( width <= 0 ) )
        return;

      using( Pen pen = rootGrid.GridLinePen )
        graphics.DrawLine( pen, x, y, x + width - 1, y );
    }

    public void DrawVerticalGridLine( Graphics graphics, int x, int y, int height, int absoluteY )
    {
      MasterGrid rootGrid = m_gridControl.RootGrid;

      if( ( rootGrid == null ) || ( height <= 0 ) )
        return;

      using( Pen pen = rootGrid.GridLinePen )
        graphics.DrawLine( pen, x, y, x, y + height - 1 );
    }

    /// <summary>
    /// Draws (or erases, drawing again) the line that follows a column or row being resized.
    /// </summary>
    public void PaintResizingLine( int position, int width, bool horizontal )
    {
      Rectangle client = this.GetGridClientRectangle();
      Rectangle line = horizontal
        ? new Rectangle( client.Left, position, client.Width, Math.Max( 1, width ) )
        : new Rectangle( position, client.Top, Math.Max( 1, width ), client.Height );

      ControlPaint.FillReversibleRectangle( m_gridControl.RectangleToScreen( line ), Color.Black );
    }

    #endregion

    private GridControl m_gridControl;
    private RowSelectorPane m_rowSelectorPane;
    private bool m_dirty = true;
    private bool m_scrollBarsDirty = true;
    private Size m_layoutSize;
    private int m_gridBorderWidth; // = 0
    private Graphics m_graphics; // = null
    private int m_graphicsCount; // = 0
    private ArrayList m_rows = new ArrayList();
    private Hashtable m_rowsByElement = new Hashtable();
    private ArrayList m_bodyRows; // = null
    private Rectangle m_bodyRectangle;
    private int m_firstVisibleBodyRowIndex; // = 0
    private int m_visibleBodyRowCount; // = 0
    private int m_fullyVisibleBodyRowCount; // = 0
    private int m_firstVisibleColumnPaintIndex; // = 0
  }
}
