using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Controls;

namespace Xceed.Grid
{
  /// <summary>
  /// The grid's scroll bars: the vertical one scrolls the body rows one row at a time, the
  /// horizontal one the scrolling columns of the root grid one column at a time. Each shows when
  /// the grid's ScrollBars allow it and the content does not fit.
  /// </summary>
  internal class ScrollManager : IDisposable
  {
    public ScrollManager( GridControl gridControl )
      : this( gridControl, null, null )
    {
    }

    public ScrollManager( GridControl gridControl, WinHorizontalScrollBar horizontalScrollBar, WinVerticalScrollBar verticalScrollBar )
    {
      if( gridControl == null )
        throw new ArgumentNullException( "gridControl" );

      m_gridControl = gridControl;
      m_horizontalScrollBar = horizontalScrollBar;
      m_verticalScrollBar = verticalScrollBar;
    }

    /// <summary>
    /// When no bar is supplied, a hidden one is created and added to the grid's controls. Supplied
    /// and created bars both get the handlers.
    /// </summary>
    public void Initialize()
    {
      if( m_horizontalScrollBar == null )
      {
        m_horizontalScrollBar = new WinHorizontalScrollBar();
        m_horizontalScrollBar.Visible = false;
        m_gridControl.Controls.Add( m_horizontalScrollBar );
      }

      if( m_verticalScrollBar == null )
      {
        m_verticalScrollBar = new WinVerticalScrollBar();
        m_verticalScrollBar.Visible = false;
        m_gridControl.Controls.Add( m_verticalScrollBar );
      }

      m_horizontalScrollBar.ValueChanged += new EventHandler( this.HorizontalScrollBar_ValueChanged );
      m_verticalScrollBar.ValueChanged += new EventHandler( this.VerticalScrollBar_ValueChanged );
    }

    internal WinHorizontalScrollBar HorizontalScrollBar
    {
      get { return m_horizontalScrollBar; }
    }

    internal WinVerticalScrollBar VerticalScrollBar
    {
      get { return m_verticalScrollBar; }
    }

    internal int VerticalScrollBarWidth
    {
      // This is 0 while the bar is hidden, so no space is held for it.
      get { return ( ( m_verticalScrollBar != null ) && m_showVertical ) ? m_verticalScrollBar.Width : 0; }
    }

    internal int HorizontalScrollBarHeight
    {
      get { return ( ( m_horizontalScrollBar != null ) && m_showHorizontal ) ? m_horizontalScrollBar.Height : 0; }
    }

    /// <summary>
    /// Shows, sizes and sets the scroll bars from the grid's content and first visible row and
    /// column.
    /// </summary>
    public void SetScrollBarsPosition()
    {
      if( ( m_updating ) || ( m_verticalScrollBar == null ) || ( m_gridControl.RootGrid == null ) )
        return;

      // Setting Value below raises ValueChanged; while this flag is set the handlers return, so
      // syncing the bars never moves the grid. It also makes a nested call return at once.
      m_updating = true;

      try
      {
        PaintManager paintManager = m_gridControl.PaintManager;
        GridScrollBars scrollBars = m_gridControl.ScrollBars;
        MasterGrid rootGrid = m_gridControl.RootGrid;

        // Decide from the area without scroll bars, then again with the other bar shown.
        m_showVertical = false;
        m_showHorizontal = false;
        paintManager.InvalidateLayout();

        // A shown bar narrows the area left for the content, and that can make the other bar
        // needed. Layout is invalidated after each decision, so the second pass measures with the
        // first pass's bars. Example: the vertical bar narrows the columns until they overflow, so
        // the second pass adds the horizontal bar.
        for( int pass = 0; pass < 2; pass++ )
        {
          int bodyRows = paintManager.BodyRowCount;
          int visibleRows = paintManager.GetVisibleBodyRowCount();
          // A first visible row past 0 keeps the bar shown, even when all rows would fit, so the
          // view can still be scrolled back.
          bool needVertical = ( bodyRows > visibleRows ) || ( paintManager.FirstVisibleBodyRowIndex > 0 );

          int scrollingColumns = rootGrid.Columns.PaintableScrollingColumnCount;
          bool needHorizontal = ( paintManager.FirstVisibleColumnPaintIndex > 0 ) || this.ColumnsOverflow( rootGrid );

          m_showVertical = ( ( scrollBars & GridScrollBars.ForcedVertical ) != 0 ) || ( ( ( scrollBars & GridScrollBars.Vertical ) != 0 ) && needVertical );
          // Unless forced, the horizontal bar needs at least one scrolling column to move.
          m_showHorizontal = ( ( scrollBars & GridScrollBars.ForcedHorizontal ) != 0 ) || ( ( ( scrollBars & GridScrollBars.Horizontal ) != 0 ) && needHorizontal && ( scrollingColumns > 0 ) );
          paintManager.InvalidateLayout();
        }

        Rectangle client = m_gridControl.ClientRectangle;
        int border = paintManager.GridBorderWidth;

        m_verticalScrollBar.Visible = m_showVertical;
        m_horizontalScrollBar.Visible = m_showHorizontal;

        if( m_showVertical )
        {
          // The height leaves out the horizontal bar, so the two bars don't overlap in the corner.
          // Both flags are final at this point.
          m_verticalScrollBar.Bounds = new Rectangle( client.Right - border - m_verticalScrollBar.Width, client.Top + border,
            m_verticalScrollBar.Width, Math.Max( 0, client.Height - 2 * border - this.HorizontalScrollBarHeight ) );
          m_verticalScrollBar.Minimum = 0;
          // With 100 body rows and 20 visible, Maximum is 99 and LargeChange 20.
          m_verticalScrollBar.Maximum = Math.Max( 0, paintManager.BodyRowCount - 1 );
          m_verticalScrollBar.LargeChange = Math.Max( 1, paintManager.GetVisibleBodyRowCount() );
          m_verticalScrollBar.SmallChange = 1;
          // Clamped so a first visible index past the last row never exceeds Maximum.
          m_verticalScrollBar.Value = Math.Min( paintManager.FirstVisibleBodyRowIndex, m_verticalScrollBar.Maximum );
        }

        if( m_showHorizontal )
        {
          m_horizontalScrollBar.Bounds = new Rectangle( client.Left + border, client.Bottom - border - m_horizontalScrollBar.Height,
            Math.Max( 0, client.Width - 2 * border - this.VerticalScrollBarWidth ), m_horizontalScrollBar.Height );
          m_horizontalScrollBar.Minimum = 0;
          m_horizontalScrollBar.Maximum = Math.Max( 0, rootGrid.Columns.PaintableScrollingColumnCount - 1 );
          m_horizontalScrollBar.LargeChange = Math.Max( 1, paintManager.GetVisibleScrollingColumnCount() );
          m_horizontalScrollBar.SmallChange = 1;
          m_horizontalScrollBar.Value = Math.Min( paintManager.FirstVisibleColumnPaintIndex, m_horizontalScrollBar.Maximum );
        }
      }
      finally
      {
        m_updating = false;
      }
    }

    private bool ColumnsOverflow( MasterGrid rootGrid )
    {
      PaintManager paintManager = m_gridControl.PaintManager;
      Rectangle client = paintManager.GetGridClientRectangle();
      // The count starts at the first scrolling column's left edge, so the space taken by the
      // columns before it counts.
      int right = paintManager.FirstScrollingColumnLeftPosition( rootGrid );

      for( int i = 0; i < rootGrid.Columns.PaintableScrollingColumnCount; i++ )
        right += rootGrid.Columns.GetScrollingColumnFromPaintIndex( i ).Width;

      return right > client.Right;
    }

    /// <summary>
    /// Scrolls one step (a row or a column), a page, to an end, or to the current cell.
    /// </summary>
    public void Scroll( ScrollDirection direction )
    {
      PaintManager paintManager = m_gridControl.PaintManager;
      int rowIndex = paintManager.FirstVisibleBodyRowIndex;
      int columnIndex = paintManager.FirstVisibleColumnPaintIndex;

      switch( direction )
      {
        case ScrollDirection.Up:
          paintManager.SetFirstVisibleBodyRowIndex( rowIndex - 1 );
          break;
        case ScrollDirection.Down:
          if( this.CanScrollDown() )
            paintManager.SetFirstVisibleBodyRowIndex( rowIndex + 1 );
          break;
        case ScrollDirection.Home:
          paintManager.SetFirstVisibleBodyRowIndex( 0 );
          break;
        case ScrollDirection.End:
          // This is the last full page: 100 rows with 20 visible gives 80. When every row fits, it
          // stays at 0.
          paintManager.SetFirstVisibleBodyRowIndex( Math.Max( 0, paintManager.BodyRowCount - paintManager.GetVisibleBodyRowCount() ) );
          break;
        case ScrollDirection.Left:
          paintManager.SetFirstVisibleColumn( columnIndex - 1 );
          break;
        case ScrollDirection.Right:
          paintManager.SetFirstVisibleColumn( columnIndex + 1 );
          break;
        case ScrollDirection.LeftmostPage:
          paintManager.SetFirstVisibleColumn( 0 );
          break;
        case ScrollDirection.RightmostPage:
          paintManager.SetFirstVisibleColumn( m_gridControl.RootGrid.Columns.PaintableScrollingColumnCount - 1 );
          break;
        case ScrollDirection.CursorIntoView:
          // The current cell is used first, then the current row. With neither, nothing scrolls.
          if( m_gridControl.CurrentCell != null )
            m_gridControl.CurrentCell.BringIntoView();
          else if( m_gridControl.CurrentRow != null )
            m_gridControl.CurrentRow.BringIntoView();
          break;
      }
    }

    private bool CanScrollDown()
    {
      PaintManager paintManager = m_gridControl.PaintManager;
      // Down moves only while rows remain below the view. With first 80, 20 visible and 100 rows,
      // 100 < 100 is false.
      return paintManager.FirstVisibleBodyRowIndex + paintManager.GetVisibleBodyRowCount() < paintManager.BodyRowCount;
    }

    private void VerticalScrollBar_ValueChanged( object sender, EventArgs e )
    {
      if( m_updating )
        return;

      m_gridControl.PaintManager.SetFirstVisibleBodyRowIndex( m_verticalScrollBar.Value );
    }

    private void HorizontalScrollBar_ValueChanged( object sender, EventArgs e )
    {
      if( m_updating )
        return;

      m_gridControl.PaintManager.SetFirstVisibleColumn( m_horizontalScrollBar.Value );
    }

    public void Dispose()
    {
      // This only detaches the handlers. The bars stay in the grid's controls.
      if( m_horizontalScrollBar != null )
        m_horizontalScrollBar.ValueChanged -= new EventHandler( this.HorizontalScrollBar_ValueChanged );

      if( m_verticalScrollBar != null )
        m_verticalScrollBar.ValueChanged -= new EventHandler( this.VerticalScrollBar_ValueChanged );
    }

    private GridControl m_gridControl;
    private WinHorizontalScrollBar m_horizontalScrollBar;
    private WinVerticalScrollBar m_verticalScrollBar;
    private bool m_showVertical; // = false
    private bool m_showHorizontal; // = false
    private bool m_updating; // = false
  }
}
