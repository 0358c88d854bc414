/*
 * Draws translucent overlays on a grid: a band over the rows under the mouse, and a vertical band
 * over the group margin, the row selector pane or the fixed columns. Mouse moves and changes of
 * the first visible row or column all lead to UpdateHighlightedRegions. That method keeps a copy
 * of both rectangles, works out the horizontal and vertical regions from the element under the
 * point, and invalidates only if either rectangle changed. OnPaint fills the non-empty rectangles
 * after the base grid has painted, using colours kept in the Properties store. The two location
 * properties raise change events through the Events list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Samples
{
  public class HotTrackGridControl : GridControl
  {
    public HotTrackGridControl()
    {
      // The column manager row is kept in a field and is placed in the fixed headers, so it takes
      // part in the FixedHeader band like any other fixed header row.
      m_columnManagerRow = new ColumnManagerRow();
      this.FixedHeaderRows.Add( m_columnManagerRow );
    }

    #region AlphaColumnColor Property

    public Color AlphaColumnColor
    {
      get
      {
        // A colour is stored only when it differs from the default, so the getter falls back to
        // the default when the key is absent.
        if( this.IsPropertyDefined( AlphaColumnColorKey ) )
          return ( Color )this.Properties[ AlphaColumnColorKey ];

        return DefaultAlphaColumnColor;
      }
      set
      {
        // Assigning the default clears the stored entry instead of storing a copy of it.
        if( value == HotTrackGridControl.DefaultAlphaColumnColor )
        {
          this.ResetAlphaColumnColor();
          return;
        }

        this.Properties[ AlphaColumnColorKey ] = value;
      }
    }

    public void ResetAlphaColumnColor()
    {
      this.Properties[ AlphaColumnColorKey ] = null;
    }
    #endregion

    #region AlphaRowColor Property
    public Color AlphaRowColor
    {
      get
      {
        if( this.IsPropertyDefined( AlphaRowColorKey ) )
          return ( Color )this.Properties[ AlphaRowColorKey ];

        return DefaultAlphaRowColor;
      }
      set
      {
        if( value == HotTrackGridControl.DefaultAlphaRowColor )
        {
          this.ResetAlphaRowColor();
          return;
        }

        this.Properties[ AlphaRowColorKey ] = value;
      }
    }

    public void ResetAlphaRowColor()
    {
      this.Properties[ AlphaRowColorKey ] = null;
    }
    #endregion

    #region HorizontalHighlightedLocation property
    public RowLocation HorizontalHighlightedLocation
    {
      get
      {
        return m_horizontalHighlightedLocation;
      }
      set
      {
        // The early return means the event fires only on a real change, so repeated resets to None
        // raise nothing.
        if( value == m_horizontalHighlightedLocation )
          return;

        m_horizontalHighlightedLocation = value;
        this.OnHorizontalHighlightedLocationChanged( EventArgs.Empty );
      }
    }
    /// <summary>
    /// Handlers live in the base Events list under a static key, which avoids a delegate field on
    /// every instance.
    /// </summary>
    public event EventHandler HorizontalHighlightedLocationChanged
    {
      add
      {
        base.Events.AddHandler( HotTrackGridControl.HorizontalHighlightedLocationChangedEventKey, value );
      }

      remove
      {
        base.Events.RemoveHandler( HotTrackGridControl.HorizontalHighlightedLocationChangedEventKey, value );
      }
    }

    protected virtual void OnHorizontalHighlightedLocationChanged( EventArgs e )
    {
      this.RaiseEvent( HotTrackGridControl.HorizontalHighlightedLocationChangedEventKey, e );
    }
    #endregion

    #region VerticalHighlightedLocation property
    public VerticalHighlightedLocation VerticalHighlightedLocation
    {
      get
      {
        return m_verticalHighlightedLocation;
      }
      set
      {
        if( value == m_verticalHighlightedLocation )
          return;

        m_verticalHighlightedLocation = value;
        this.OnVerticalHighlightedLocationChanged( EventArgs.Empty );
      }
    }
    public event EventHandler VerticalHighlightedLocationChanged
    {
      add
      {
        base.Events.AddHandler( HotTrackGridControl.VerticalHighlightedLocationChangedEventKey, value );
      }

      remove
      {
        base.Events.RemoveHandler( HotTrackGridControl.VerticalHighlightedLocationChangedEventKey, value );
      }
    }

    protected virtual void OnVerticalHighlightedLocationChanged( EventArgs e )
    {
      this.RaiseEvent( HotTrackGridControl.VerticalHighlightedLocationChangedEventKey, e );
    }
    #endregion

    protected override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );

      // To force a repaint when the mouse leaves the control bounds.
      m_cachedAlphaColumnsRectangle = Rectangle.Empty;
      m_cachedAlphaRowsRectangle = Rectangle.Empty;

      // Both locations go to None here, raising their change events if they were set; the
      // unconditional Invalidate then erases the overlays, since no region update runs on leave.
      this.ResetAlphaColumnRectangle();
      this.ResetAlphaRowRectangle();

      this.Invalidate();
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );
      // Mouse events already give client coordinates, so the point is passed on unchanged.
      this.UpdateHighlightedRegions( new Point( e.X, e.Y ) );
    }

    protected override void OnFirstVisibleRowChanged( EventArgs e )
    {
      base.OnFirstVisibleRowChanged( e );
      // Scrolling moves different rows and columns under a still cursor, so the regions are worked
      // out again from the cursor's current position.
      this.UpdateHighlightedRegions();
    }

    protected override void OnFirstVisibleColumnChanged( EventArgs e )
    {
      base.OnFirstVisibleColumnChanged( e );
      this.UpdateHighlightedRegions();
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      // The base grid paints first so that the overlays sit over its content; where both bands
      // overlap, the column colour is laid over the row colour.
      base.OnPaint( e );

      //Draw the highlighted regions rectangles
      if( !m_alphaRowsRectangle.IsEmpty )
      {
        using( SolidBrush brush = new SolidBrush( AlphaRowColor ) )
        {
          e.Graphics.FillRectangle( brush, m_alphaRowsRectangle );
        }
      }

      if( !m_alphaColumnsRectangle.IsEmpty )
      {
        using( SolidBrush brush = new SolidBrush( AlphaColumnColor ) )
        {
          e.Graphics.FillRectangle( brush, m_alphaColumnsRectangle );
        }
      }
    }

    private void UpdateHighlightedRegions()
    {
      // Control.MousePosition is in screen coordinates and must be converted before hit-testing.
      Point mousePosition = this.PointToClient( Control.MousePosition );
      this.UpdateHighlightedRegions( mousePosition );
    }

    private void UpdateHighlightedRegions( Point point )
    {
      // Cache the existing regions to verify if redraw is needed.
      m_cachedAlphaRowsRectangle = m_alphaRowsRectangle;
      m_cachedAlphaColumnsRectangle = m_alphaColumnsRectangle;

      // Determine the grid element under the mouse.
      VisualGridElement visualGridElement = this.GetVisualGridElementAtPoint( point );

      if( visualGridElement != null )
      {
        // The two regions are found independently, and each resets only its own rectangle and
        // location when it finds nothing.
        this.CalculateHorizontalRegion( visualGridElement );
        this.CalculateVerticalRegion( visualGridElement, point );
      }
      else
      {
        // With no grid element under the point, both bands are cleared.
        this.ResetAlphaRowRectangle();
        this.ResetAlphaColumnRectangle();
      }

      // Verify if the highlighted regions changed to repaint.
      if( m_cachedAlphaRowsRectangle != m_alphaRowsRectangle
          || m_cachedAlphaColumnsRectangle != m_alphaColumnsRectangle )
      {
        this.Invalidate();
      }
    }

    private void ResetAlphaRowRectangle()
    {
      m_alphaRowsRectangle = Rectangle.Empty;
      this.HorizontalHighlightedLocation = RowLocation.None;
    }

    private void ResetAlphaColumnRectangle()
    {
      m_alphaColumnsRectangle = Rectangle.Empty;
      this.VerticalHighlightedLocation = VerticalHighlightedLocation.None;
    }

    private void CalculateHorizontalRegion( VisualGridElement visualGridElement )
    {
      // A hovered cell stands for its parent row; any other element, such as a group margin,
      // yields no row and clears the row band.
      Row row = visualGridElement as Row;
      if( row == null )
      {
        Cell cell = visualGridElement as Cell;
        if( cell != null )
          row = cell.ParentRow;
      }

      if( row == null )
      {
        this.ResetAlphaRowRectangle();
        return;
      }

      Row[] subRows = null;

      // The band covers every row that shares the hovered row's location: fixed headers and fixed
      // footers come from the grid, while headers, data rows and footers come from the row's
      // parent group, so hovering a data row highlights only its own group's data rows. Other
      // locations leave subRows null.
      switch( row.Location )
      {
        case RowLocation.FixedHeader:
          RowList fixedHeaders = this.FixedHeaderRows;
          subRows = new Row[ fixedHeaders.Count ];
          fixedHeaders.CopyTo( subRows, 0 );
          break;

        case RowLocation.Header:
          RowList headers = row.ParentGroup.HeaderRows;
          subRows = new Row[ headers.Count ];
          headers.CopyTo( subRows, 0 );
          break;

        case RowLocation.Data:
          ReadOnlyDataRowList data = row.ParentGroup.GetSortedDataRows( false );
          subRows = new Row[ data.Count ];
          data.CopyTo( subRows, 0 );
          break;

        case RowLocation.Footer:
          RowList footers = row.ParentGroup.FooterRows;
          subRows = new Row[ footers.Count ];
          footers.CopyTo( subRows, 0 );
          break;

        case RowLocation.FixedFooter:
          RowList fixedFooters = this.FixedFooterRows;
          subRows = new Row[ fixedFooters.Count ];
          fixedFooters.CopyTo( subRows, 0 );
          break;
      }

      if( ( subRows == null ) || ( subRows.Length == 0 ) )
      {
        this.ResetAlphaRowRectangle();
        return;
      }

      // Despite their names, maxX and maxY track the smallest left and top edges, and minX and
      // minY track the largest right and bottom edges, giving the union of all the row rectangles;
      // for example, rows at (10,20,100×18) and (10,38,100×18) give LTRB(10,20,110,56).
      int maxX = int.MaxValue;
      int maxY = int.MaxValue;
      int minX = 0;
      int minY = 0;

      for( int i = 0, end = subRows.Length; i < end; i++ )
      {
        Row current = subRows[ i ];

        // Each row's rectangle is mapped through screen coordinates into the grid's client space,
        // so that all rows share one coordinate system with the mouse point.
        Rectangle recClient = this.RectangleToClient( current.RectangleToScreen( current.ClientRectangle ) );

        // Rows with an empty rectangle add nothing to the union.
        if( !recClient.IsEmpty )
        {
          if( recClient.X < maxX )
            maxX = recClient.X;

          if( recClient.Y < maxY )
            maxY = recClient.Y;

          if( recClient.Right > minX )
            minX = recClient.Right;

          if( recClient.Bottom > minY )
            minY = recClient.Bottom;
        }
      }

      this.HorizontalHighlightedLocation = row.Location;
      m_alphaRowsRectangle = Rectangle.FromLTRB( maxX, maxY, minX, minY );
    }

    private void CalculateVerticalRegion( VisualGridElement visualGridElement, Point point )
    {
      // GroupMargin
      GroupMargin groupMargin = visualGridElement as GroupMargin;
      if( groupMargin != null )
      {
        m_alphaColumnsRectangle = this.RectangleToClient( groupMargin.RectangleToScreen( groupMargin.ClientRectangle ) );
        this.VerticalHighlightedLocation = VerticalHighlightedLocation.GroupMargin;
        return;
      }

      // Row Selector
      RowSelectorPane rowSelectorPane = visualGridElement as RowSelectorPane;
      if( rowSelectorPane == null )
      {
        // Hovering a single row selector highlights the grid's whole row selector pane.
        RowSelector rowSelector = visualGridElement as RowSelector;
        if( rowSelector != null )
          rowSelectorPane = this.RowSelectorPane;
      }

      if( rowSelectorPane != null )
      {
        m_alphaColumnsRectangle = this.RectangleToClient( rowSelectorPane.RectangleToScreen( rowSelectorPane.ClientRectangle ) );
        this.VerticalHighlightedLocation = VerticalHighlightedLocation.RowSelectorPane;
        return;
      }

      //Fixed Columns
      ArrayList fixedColumnList = this.GetFixedColumnList();
      int fixedColumnListSize = fixedColumnList.Count;

      // With no visible fixed columns, there is no third band to show.
      if( fixedColumnListSize == 0 )
      {
        this.ResetAlphaColumnRectangle();
        return;
      }

      // The list is in display order, so its last entry is the rightmost fixed column, and that
      // column's cell edge marks where the band ends.
      string lastFixedColumnFieldName = ( ( Column )fixedColumnList[ fixedColumnListSize - 1 ] ).FieldName;

      // Here are the coordinates for the regions based on the client area of the GridControl
      int y1 = 0;
      // The band spans the full client height, from top to bottom.
      int y2 = this.ClientRectangle.Bottom;
      int x1 = this.ClientRectangle.Left + ( ( GroupMargin )( this.RowSelectorPane ) ).Width; // Here I have excluded the GroupMargin and RowSelectorPane areas
      int x2 = 0;

      // The first data row whose cell in that column has a non-empty rectangle supplies the right
      // edge. If no row does, x2 stays 0, the rectangle has no positive width, Contains fails and
      // the band is reset.
      for( int i = 0, end = this.DataRows.Count; i < end; i++ )
      {
        CellRow row = this.DataRows[ i ] as CellRow;

        // I'm using the last fixed column object as a reference to determine the right boundary for the fixed column regions
        Cell currentCell = row.Cells[ lastFixedColumnFieldName ];
        Rectangle recClient = this.RectangleToClient( currentCell.RectangleToScreen( currentCell.ClientRectangle ) );

        if( !recClient.IsEmpty )
        {
          x2 = recClient.Right;
          break;
        }
      }

      Rectangle tempAlphaColumns = Rectangle.FromLTRB( x1, y1, x2, y2 );
      // Any element other than a margin or selector reaches this point, so the band is shown only
      // while the point is inside it.
      if( tempAlphaColumns.Contains( point ) == true )
      {
        m_alphaColumnsRectangle = tempAlphaColumns;
        this.VerticalHighlightedLocation = VerticalHighlightedLocation.FixedColumns;
      }
      else
        this.ResetAlphaColumnRectangle();
    }

    private ArrayList GetFixedColumnList()
    {
      int columnCount = this.Columns.Count;
      // The column count is an upper bound on the number of fixed columns, so it is used as the
      // list's starting capacity.
      ArrayList fixedColumnsList = new ArrayList( columnCount );

      for( int i = 0; i < columnCount; i++ )
      {
        // Walking by visible index keeps the list in on-screen order, which the right-edge lookup
        // relies on.
        Column column = this.Columns.GetColumnAtVisibleIndex( i );
        if( ( column.Visible == true ) && ( column.Fixed == true ) )
          fixedColumnsList.Add( column );
      }

      return fixedColumnsList;
    }

    // Members
    private static readonly object AlphaColumnColorKey = new object();
    /// <summary>
    /// An alpha of 80 out of 255 keeps both default colours translucent, so the grid stays readable
    /// under the bands.
    /// </summary>
    private static readonly Color DefaultAlphaColumnColor = Color.FromArgb( 80, 29, 50, 139 );
    private static readonly object AlphaRowColorKey = new object();
    private static readonly Color DefaultAlphaRowColor = Color.FromArgb( 80, 1, 151, 2 );
    private static readonly object HorizontalHighlightedLocationChangedEventKey = new object();
    private static readonly object VerticalHighlightedLocationChangedEventKey = new object();
    /// <summary>
    /// The cached rectangles hold the previous update's values and are compared afterwards to
    /// decide whether to repaint.
    /// </summary>
    private Rectangle m_cachedAlphaRowsRectangle = Rectangle.Empty;
    private Rectangle m_cachedAlphaColumnsRectangle = Rectangle.Empty;
    private Rectangle m_alphaRowsRectangle = Rectangle.Empty;
    private Rectangle m_alphaColumnsRectangle = Rectangle.Empty;
    private ColumnManagerRow m_columnManagerRow;
    private RowLocation m_horizontalHighlightedLocation = RowLocation.None;
    private VerticalHighlightedLocation m_verticalHighlightedLocation;
  }
}
