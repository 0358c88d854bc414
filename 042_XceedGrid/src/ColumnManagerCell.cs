/*
 * Column header cell for a grid: its value is its parent column's title, it paints a themed header
 * that shows sort state, and it turns mouse input into sorting, column resizing and the start of a
 * column drag. The mouse handlers drive a small state machine kept in the cell's property bag.
 * SetColumnState picks Over or ResizerReady from where the pointer sits relative to the cell's
 * edges. OnMouseDown moves to ColumnPressed or ResizingColumn, OnMouseMove either tracks a resize
 * line or hands a drag to the parent ColumnManagerRow, and OnMouseUp commits the width and returns
 * to Idle. Painting shares GetCurrentState, which folds column position, sort direction and
 * pressed or hot status into one ColumnHeaderUIState.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Xceed.Grid.Collections;
using Xceed.Utils.Drawing;

namespace Xceed.Grid
{
   [Designer( "Xceed.Grid.Design.ColumnManagerCellDesigner,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
   public class ColumnManagerCell : Cell
   {
    internal static readonly Type ColumnManagerCellType =
     typeof( ColumnManagerCell );

    /// <summary>
    /// States of the mouse state machine. Idle is never stored: SetMouseState removes the entry
    /// instead, and MouseState reports Idle when nothing is stored.
    /// </summary>
    protected internal enum ColumnManagerCellMouseState : byte
    {
     Idle,
     ResizerReady,
     ResizingColumn,
     ColumnPressed,
     MovingColumn,
     Over
    }

    /// <summary>
    /// Lower bound on a column's width during drag-resize and auto-fit, combined with the column's
    /// own MinWidth through Math.Max.
    /// </summary>
    private const int m_resizeColumnMinWidth = 3;
    /// <summary>
    /// Distance in pixels from a cell edge within which the pointer arms a resize.
    /// </summary>
    private const int m_resizeCursorBoundary = 3;
    /// <summary>
    /// Distance the pointer must travel from the press point, on either axis, before a press
    /// becomes a column drag.
    /// </summary>
    private const int m_mouseMoveThreshold = 3;

    /// <summary>
    /// Identity objects used as property-bag keys, so each property is found by reference rather
    /// than by name.
    /// </summary>
    private static readonly object HotTrackingPropertyKey = new object();
    private static readonly object MouseStatePropertyKey = new object();


    /// <summary>
    /// Column whose width a resize changes: this cell's column when the pointer is near the right
    /// edge, the previous paintable column near the left edge, null when no edge is near.
    /// </summary>
    private Column m_columnToManipulate;
    /// <summary>
    /// Press position in cell client coordinates, used by OnMouseMove for the drag threshold;
    /// cleared after a drag starts or on reset.
    /// </summary>
    private Point m_beginDragPosition = Point.Empty;

    /// <summary>
    /// Latest width after clamping; OnMouseUp writes it to the column when a resize ends.
    /// </summary>
    private int m_validResizedWidth;
    /// <summary>
    /// Grid x of the edge being dragged at press time; m_lineDifference is the offset from the
    /// pointer to that edge, so the resize line starts on the edge and not under the pointer.
    /// </summary>
    private int m_startingLine;
    private int m_lineDifference;

    public ColumnManagerCell()
    {
    }

    public ColumnManagerCell( string name )
      : this()
    {
     this.Initialize( name );
    }

    public void Initialize( string name )
    {
     base.Initialize( name );
    }

    // Copy Constructor
    protected ColumnManagerCell( ColumnManagerCell template )
      : base( template )
    {
    }

    protected internal ColumnManagerCell( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected internal override Cell CreateInstance()
    {
     return new ColumnManagerCell( this );
    }

    #region HotTracking Property

    [Category( "Behavior" )]
    [Description( "Indicates if hot tracking is enabled for the grid element." )]
    public bool HotTracking
    {
     get
     {
      // An explicitly stored value wins; otherwise the row's setting is used while
      // IsHotTrackingAmbient is true, else DefaultHotTracking.
      object propertyValue = this.GetPropertyValue( HotTrackingPropertyKey );

      if( propertyValue != PropertyNotSetObject )
       return ( bool )propertyValue;
      else
       return ( this.IsHotTrackingAmbient ) ? this.AmbientHotTracking : this.DefaultHotTracking;
     }

     set
     {
      // Returns early only when a stored value already equals the new one; with nothing stored,
      // the value is always stored, even if it matches the inherited one, which makes it explicit.
      if( this.IsPropertyDefined( HotTrackingPropertyKey ) && ( value.Equals( this.GetPropertyValue( HotTrackingPropertyKey ) ) ) )
       return;

      this.SetPropertyValue( HotTrackingPropertyKey, value );
      this.Invalidate();
     }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public virtual bool IsHotTrackingAmbient
    {
     get
     {
      return ( !this.IsPropertyDefined( HotTrackingPropertyKey ) );
     }
    }

    protected virtual bool DefaultHotTracking
    {
     get
     {
      return false;
     }
    }

    /// <summary>
    /// Removing the stored value returns the property to the ambient row setting; a repaint happens
    /// only when something was actually removed.
    /// </summary>
    public void ResetHotTracking()
    {
     if( this.IsPropertyDefined( HotTrackingPropertyKey ) )
     {
      this.RemovePropertyValue( HotTrackingPropertyKey );
      this.Invalidate();
     }
    }

    /// <summary>
    /// Follows the WinForms designer convention, so HotTracking is serialized only when set
    /// explicitly on this cell.
    /// </summary>
    private bool ShouldSerializeHotTracking()
    {
     return this.IsPropertyDefined( HotTrackingPropertyKey );
    }

    protected virtual bool AmbientHotTracking
    {
     get
     {
      // The parent row is cast directly, so a parent row of another type raises
      // InvalidCastException here.
      Row parentRow = this.ParentRow;
      if( parentRow != null )
       return ( ( ColumnManagerRow )parentRow ).HotTracking;
      else
       return this.DefaultHotTracking;
     }
    }

    #endregion //HotTracking

    #region MouseState Property

    protected ColumnManagerCellMouseState MouseState
    {
     get
     {
      object propertyValue = this.GetPropertyValue( MouseStatePropertyKey );
      if( propertyValue != PropertyNotSetObject )
       return ( ColumnManagerCellMouseState )propertyValue;
      else
       return ColumnManagerCellMouseState.Idle;
     }
    }

    private void SetMouseState( ColumnManagerCellMouseState mouseState )
    {
     // Idle is stored as the absence of an entry, so cells at rest keep nothing in the property
     // bag.
     if( mouseState == ColumnManagerCellMouseState.Idle )
     {
      this.RemovePropertyValue( MouseStatePropertyKey );
      return;
     }

     this.SetPropertyValue( MouseStatePropertyKey, mouseState );
    }

    #endregion MouseState

    public override Borders Borders
    {
     get
     {
      // No cell borders are drawn; the header edges come from PaintBackground instead.
      return Borders.Empty;
     }
    }

    protected override Color AmbientBackColor
    {
     get
     {
      Row parentRow = this.ParentRow;

      if( parentRow != null )
      {
       // A background image or gradient on the row makes the cell transparent, so the row's
       // background shows through it.
       if( ( parentRow.BackgroundImage != null ) || ( parentRow.GetGradientMapCore().GradientStops.Count != 0 ) )
        return System.Drawing.Color.Transparent;
      }

      return base.AmbientBackColor;
     }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override ICellViewer DefaultCellViewer
    {
     get
     {
      return null;
     }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override bool IsCellViewerAmbient
    {
     get
     {
      return false;
     }
    }

    // The column's viewer manager is not the column manager cell's either (reports read it).
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override bool IsCellViewerManagerAmbient
    {
     get
     {
      return false;
     }
    }

    [Browsable( false )]
    public override bool IsVerticalAlignmentAmbient
    {
     get
     {
      return false;
     }
    }

    protected override VerticalAlignment DefaultVerticalAlignment
    {
     get
     {
      return VerticalAlignment.Top;
     }
    }

    protected internal override int GetFittedDisplayHeight( AutoHeightMode mode, int cellDisplayWidth, Graphics graphics, bool printing )
    {
     // Horizontal theme margins are removed from the width available for measuring, and the
     // vertical margins are added to the measured height.
     Xceed.UI.Margins paddings = Xceed.UI.Theme.ColumnHeaderMargins;

     cellDisplayWidth -= ( paddings.Left + paddings.Right );

     if( mode == AutoHeightMode.AllContent )
     {
      Column columns = this.ParentColumn;

      if( columns != null )
      {
       // Only in AllContent mode with a sorted column, 13 more pixels are removed. Example:
       // margins 4/4/2/2 and width 100 on a sorted column give a measuring width of 79, and the
       // result is base height plus 4.
       if( columns.SortDirection != SortDirection.None )
       {
        cellDisplayWidth -= 13;
       }
      }
     }

     return base.GetFittedDisplayHeight( mode, cellDisplayWidth, graphics, printing ) + paddings.Top + paddings.Bottom;
    }

    protected internal override int GetFittedDisplayWidth( AutoWidthMode mode, Graphics graphics, bool printing )
    {
     Xceed.UI.Margins paddings = Xceed.UI.Theme.ColumnHeaderMargins;

     // The fitted width is the base width plus both horizontal margins, plus 13 when the column is
     // sorted. Example: margins 4 and 4, sorted, base 60 gives 81.
     int paddingGap = paddings.Left + paddings.Right;

     Column column = this.ParentColumn;

     if( column != null )
     {
      if( column.SortDirection != SortDirection.None )
      {
       paddingGap += 13;
      }
     }

     return base.GetFittedDisplayWidth( mode, graphics, printing ) + paddingGap;
    }

    protected internal override string GetDisplayTextCore()
    {
     object cellValue = this.Value;

     // Null and DBNull both yield an empty string, and PaintForeground then draws no text.
     if( ( cellValue == null ) || ( cellValue == DBNull.Value ) )
      return string.Empty;

     return cellValue.ToString();
    }

    /// <summary>
    /// Only strings are accepted, and they are written through to the parent column's Title. Null
    /// throws ArgumentNullException, a non-string throws ArgumentOutOfRangeException, and a cell
    /// with no column throws InvalidOperationException.
    /// </summary>
    protected sealed override void SetValue( object value )
    {
     if( value == null )
      throw new ArgumentNullException( "value" );

     string title = value as string;
     if( title == null )
      throw new ArgumentOutOfRangeException( "value", value, "Only string values can be assigned to a ColumnManagerCell." );

     Column parentColumn = this.ParentColumn;
     if( parentColumn == null )
      throw new InvalidOperationException( "An attempt was made to set the value of a ColumnManagerCell that is not yet associated with a parent column." );

     parentColumn.Title = title;
    }

    protected sealed override object GetValue()
    {
     // The value is read from the column's Title, so the header and the column always agree;
     // without a column it is an empty string.
     Column parentColumn = this.ParentColumn;
     if( parentColumn == null )
      return string.Empty;

     return parentColumn.Title;
    }

    protected internal override void OnMouseEnter( EventArgs e )
    {
     base.OnMouseEnter( e );
     // Repaints on entry so the hot look can appear.
     this.Invalidate();
    }

    protected internal override void PaintBackground( GridPaintEventArgs e )
    {
     StatelessVisualGridElementStyle style = e.DisplayVisualStyle;
     Rectangle bounds = e.DisplayRectangle;
     Color back = style.BackColor;
     Graphics g = e.Graphics;

     Rectangle clientArea = e.DisplayRectangle;

     bool overrideUIStyle = e.DisplayVisualStyle.OverrideUIStyle;

     Xceed.UI.Theme theme;

     // With OverrideUIStyle, the base background is painted, the classic theme is used, and the 3D
     // edges are drawn by hand below. Otherwise the cell's theme paints the whole header
     // background.
     if( overrideUIStyle )
     {
        theme = Xceed.UI.Theme.WindowsClassic;

        base.PaintBackground( e );
     }
     else
     {
        theme = this.Theme;
     }

     ColumnManagerCellMouseState columnManagerState = this.MouseState;

     // A pressed look is allowed only while pressed or moving a column; GetCurrentState also
     // requires the left button to be down.
     bool canBeDown = ( columnManagerState == ColumnManagerCellMouseState.MovingColumn ) || ( columnManagerState == ColumnManagerCellMouseState.ColumnPressed );

     Xceed.UI.ColumnHeaderUIState uiState = ColumnManagerCell.GetCurrentState( e.Printing, this.RectangleToScreen( e.ClientRectangle ), this.ParentColumn, this.Alignment, this.HotTracking, canBeDown, this.IsMouseOver );


     Rectangle theadBounds;
     Rectangle tbodyBounds;

     // Splits the client area into the header and body rectangles, mirrored for right-to-left
     // layout; PaintForeground repeats the same call so its text lands in the same body rectangle.
     theme.CalculateColumnHeaderRectangles( clientArea, uiState, ( this.GridControl.RightToLeft == RightToLeft.Yes ), 8, out tbodyBounds, out theadBounds );

     if( overrideUIStyle )
     {
      bool isDown = uiState.IsDown;

      // Raised edges are drawn only when the header is not down; a down header gets no hand-drawn
      // edges.
      if( !isDown )
      {
       // Light and dark shades keep the back color's alpha, but a fully transparent back color
       // gets opaque edges so they stay visible.
       Color bColor = Color.FromArgb( ( int )back.A, ControlPaint.LightLight( back ) );
       if( bColor.A == 0 )
        bColor = Color.FromArgb( 255, bColor );

       Color dColor = Color.FromArgb( ( int )back.A, ControlPaint.Dark( back ) );
       if( dColor.A == 0 )
        dColor = Color.FromArgb( 255, dColor );

       // Corners are inclusive pixels, hence the -1 on right and bottom.
       Point bottomLeft = new Point( bounds.X, bounds.Y + bounds.Height - 1 );
       Point topLeft = new Point( bounds.X, bounds.Y );
       Point topRight = new Point( bounds.X + bounds.Width - 1, bounds.Y );
       Point bottomRight = new Point( bounds.X + bounds.Width - 1, bounds.Y + bounds.Height - 1 );

       bool isFirst = uiState.IsFirst;
       bool isMiddle = uiState.IsMiddle;
       bool isLast = uiState.IsLast;
       bool isAlone = uiState.IsAlone;

       // The edges depend on position. First draws bottom, top and a shortened right edge (2 down
       // from the top, 3 up from the bottom). Middle adds a shortened left highlight. Last has a
       // shortened left highlight and a right edge raised by 1 at the bottom. Alone has full top,
       // bottom and right edges and no left edge.
       if( isFirst )
       {
        DrawTool.DrawSolidColorLines( g, bottomLeft, bottomRight, dColor );

        DrawTool.DrawSolidColorLines( g, topLeft, topRight, bColor );

        bottomRight.Y -= 3;
        topRight.Y += 2;

        DrawTool.DrawSolidColorLines( g, topRight, bottomRight, dColor );
       }
       else if( isMiddle )
       {
        DrawTool.DrawSolidColorLines( g, bottomLeft, bottomRight, dColor );

        DrawTool.DrawSolidColorLines( g, topLeft, topRight, bColor );

        bottomLeft.Y -= 3;
        topLeft.Y += 2;

        DrawTool.DrawSolidColorLines( g, topLeft, bottomLeft, bColor );

        bottomRight.Y -= 3;
        topRight.Y += 2;

        DrawTool.DrawSolidColorLines( g, topRight, bottomRight, dColor );

       }
       else if( isLast )
       {
        DrawTool.DrawSolidColorLines( g, bottomLeft, bottomRight, dColor );

        DrawTool.DrawSolidColorLines( g, topLeft, topRight, bColor );

        bottomLeft.Y -= 3;
        topLeft.Y += 2;

        DrawTool.DrawSolidColorLines( g, topLeft, bottomLeft, bColor );


        bottomRight.Y -= 1;

        DrawTool.DrawSolidColorLines( g, topRight, bottomRight, dColor );
       }
       else if( isAlone )
       {
        DrawTool.DrawSolidColorLines( g, bottomLeft, bottomRight, dColor );

        DrawTool.DrawSolidColorLines( g, topLeft, topRight, bColor );

        DrawTool.DrawSolidColorLines( g, topRight, bottomRight, dColor );
       }

      }
     }
     else
     {
      theme.PaintColumnHeaderBackground( e.Graphics, clientArea, uiState, Color.Black, back, style.BackgroundImage, style.BackgroundImageAlignment, ( Xceed.UI.ImageStyle )style.BackgroundImageStyle, 1.0d );
     }


     theme.PaintColumnHeader( e.Graphics, clientArea, uiState, Color.Black, back, null, ContentAlignment.TopLeft, ( Xceed.UI.ImageStyle )ImageStyle.Normal, 1.0d, theadBounds, tbodyBounds );


     // When the header is not down, the last or lone header gets a vertical grid line on its
     // rightmost pixel column.
     if( !uiState.IsDown )
     {
      if( ( uiState.IsLast ) || ( uiState.IsAlone ) )
      {
       this.GridControl.PaintManager.DrawVerticalGridLine( e.Graphics, clientArea.Right - 1, clientArea.Top, clientArea.Height, 0 );
      }
     }
    }

    protected internal override void PaintHotState( GridPaintEventArgs e )
    {
     // Base hot painting runs only in override style, or when the theme name contains "Classic" at
     // a position after its first character.
     if( ( e.DisplayVisualStyle.OverrideUIStyle ) || ( this.Theme.Name.IndexOf( "Classic" ) > 0 ) )
      base.PaintHotState( e );
    }

    protected internal override void PaintForeground( GridPaintEventArgs e )
    {
     // Without display text, nothing is computed or drawn.
     string displayText = this.GetDisplayTextCore();

     if( displayText.Length > 0 )
     {
      StatelessVisualGridElementStyle style = e.DisplayVisualStyle;

      Xceed.UI.Theme theme = this.Theme;

      ColumnManagerCellMouseState columnManagerState = this.MouseState;

      bool canBeDown = ( columnManagerState == ColumnManagerCellMouseState.MovingColumn ) || ( columnManagerState == ColumnManagerCellMouseState.ColumnPressed );

      Xceed.UI.ColumnHeaderUIState uiState = ColumnManagerCell.GetCurrentState( e.Printing, this.RectangleToScreen( e.ClientRectangle ), this.ParentColumn, this.Alignment, this.HotTracking, canBeDown, this.IsMouseOver );


      Rectangle theadBounds;
      Rectangle tbodyBounds;

      theme.CalculateColumnHeaderRectangles( e.DisplayRectangle, uiState, ( this.GridControl.RightToLeft == RightToLeft.Yes ), 8, out tbodyBounds, out theadBounds );

      // The brush and string format are disposed by the using blocks after each draw.
      using( Brush foreBrush = new SolidBrush( style.ForeColor ) )
      {
       using( StringFormat sf = this.GetStringFormat( style.HorizontalAlignment, style.VerticalAlignment, style.WordWrap, style.ClipPartialLine, style.Trimming ) )
       {
        e.Graphics.DrawString( displayText, style.Font, foreBrush, tbodyBounds, sf );
       }
      }
     }
    }

    protected internal override void OnMouseDown( MouseEventArgs e )
    {
     try
     {
      // Only a left press with no other button held starts anything; any other combination resets
      // the state, including a drop target left by a drag.
      if( ( e.Button == MouseButtons.Left ) && ( ( Control.MouseButtons & ~MouseButtons.Left ) == MouseButtons.None ) )
      {
       ColumnManagerRow columnManagerRow = this.ParentRow as ColumnManagerRow;
       // Clears a drop target left over from an earlier drag before a new interaction starts.
       if( columnManagerRow != null )
        columnManagerRow.ResetDropTarget();

       // Capture keeps mouse moves and the release arriving here even when the pointer leaves the
       // cell.
       this.Capture = true;

       // Refreshes the hover state from the press point; SetColumnState leaves pressed, resizing
       // and moving states as they are.
       this.SetColumnState( this.ClientPointToGrid( new Point( e.X, e.Y ) ) );

       ColumnManagerCellMouseState columnManagerCellMouseState = this.MouseState;

       switch( columnManagerCellMouseState )
       {
        // A plain press remembers its point for the drag threshold in OnMouseMove.
        case ColumnManagerCellMouseState.Idle:
        case ColumnManagerCellMouseState.Over:
         this.SetMouseState( ColumnManagerCellMouseState.ColumnPressed );

         m_beginDragPosition = new Point( e.X, e.Y );
         break;

        case ColumnManagerCellMouseState.ResizerReady:
         if( m_columnToManipulate != null )
         {
          // The resize starts from the column's current width, so a press with no movement leaves
          // the width unchanged.
          m_validResizedWidth = m_columnToManipulate.Width;
          this.SetMouseState( ColumnManagerCellMouseState.ResizingColumn );

          Cursor.Current = Cursors.VSplit;

          if( this.ParentRow is ColumnManagerRow )
          {
           Point mousePoint = this.ClientPointToGrid( new Point( e.X, e.Y ) );

           Rectangle bounds = this.Bounds;
           // The cell's right edge, limited by the visible grid body's right edge.
           int clipRight = Math.Min( bounds.Right - 1, this.GridControl.PaintManager.GridBodyRectangle.Right - 1 );

           this.m_lineDifference = 0;
           // Example: right edge at 199 and pointer at 197 give m_lineDifference 2, so the line is
           // drawn at 199 and the width is unchanged. When the cell runs past the body, the line
           // starts at the pointer with no offset. Near the left edge, the start is bounds.Left -
           // 1.
           if( mousePoint.X > ( clipRight - m_resizeCursorBoundary ) )
           {
            this.m_startingLine = bounds.Right - 1;
            if( bounds.Right - 1 > clipRight )
            {
             this.m_startingLine = mousePoint.X;
             m_lineDifference = 0;
            }
            else
            {
             this.m_lineDifference = this.m_startingLine - mousePoint.X;
            }
           }
           else
           {
            this.m_startingLine = bounds.Left - 1;
            this.m_lineDifference = this.m_startingLine - mousePoint.X;
           }

           this.SetResizingColumnWidthToMousePosition( mousePoint );
          }
         }
         break;
       }
      }
      else
      {
       this.ResetColumnState( true );
      }
     }
     finally
     {
      // The finally block still runs the base handler and a repaint if the state code throws.
      base.OnMouseDown( e );
      this.Invalidate();
     }
    }

    protected internal override void OnMouseUp( MouseEventArgs e )
    {
     try
     {
      if( e.Button == MouseButtons.Left )
      {
       // Releases the capture taken in OnMouseDown.
       if( this.Capture )
        this.Capture = false;

       ColumnManagerCellMouseState columnState = this.MouseState;

       if( ( columnState == ColumnManagerCellMouseState.ResizingColumn ) && ( m_columnToManipulate != null ) )
       {
        // Commits the last clamped width only when a resize was in progress.
        m_columnToManipulate.Width = m_validResizedWidth;
       }
      }

      // Passing false means an active move's drop target is not reset here.
      this.ResetColumnState( false );

      // With no buttons still down, the hover or resizer-ready state is recomputed at the release
      // point right away.
      if( Form.MouseButtons == MouseButtons.None )
      {
       this.SetColumnState( this.ClientPointToGrid( new Point( e.X, e.Y ) ) );
      }
     }
     finally
     {
      base.OnMouseUp( e );
      this.Invalidate();
     }
    }

    protected internal override void OnMouseMove( MouseEventArgs e )
    {
     try
     {
      Point mousePoint = this.ClientPointToGrid( new Point( e.X, e.Y ) );

      // A direct cast: a parent row of another type throws, and only a missing row skips the
      // handler.
      ColumnManagerRow columnManagerRow = ( ColumnManagerRow )this.ParentRow;

      if( columnManagerRow != null )
      {
       ColumnManagerCellMouseState columnManagerState = this.MouseState;

       if( columnManagerState == ColumnManagerCellMouseState.ResizingColumn )
       {
        if( m_columnToManipulate != null )
        {
         Cursor.Current = Cursors.VSplit;
         this.SetResizingColumnWidthToMousePosition( mousePoint );
        }
       }
       else if( columnManagerState == ColumnManagerCellMouseState.ColumnPressed )
       {
        // Example: press at (10,5) and move to (14,5): 4 > 3 starts a drag; a move to (13,7) does
        // not.
        if( ( Math.Abs( e.X - m_beginDragPosition.X ) > m_mouseMoveThreshold ) || ( Math.Abs( e.Y - m_beginDragPosition.Y ) > m_mouseMoveThreshold ) )
        {
         GridControl grid = this.GridControl;
         // The drag starts only if the grid is missing, cannot take focus or selection, or the
         // mouse-down focus succeeded; otherwise the cell stays pressed.
         if( ( grid == null ) || ( grid.CanFocus == false ) || ( grid.CanSelect == false ) || ( grid.MouseDownFocusSucceeded == true ) )
         {
          // Start Drag&Drop
          this.SetMouseState( ColumnManagerCellMouseState.MovingColumn );
          m_beginDragPosition = Point.Empty;
          // BeginDrag receives the pointer in screen coordinates.
          columnManagerRow.BeginDrag( this, this.PointToScreen( new Point( e.X, e.Y ) ) );
         }
        }
       }
       else if( e.Button == MouseButtons.None )
       {
        // Plain hovering with no button down only updates the resize-zone state and cursor.
        this.SetColumnState( mousePoint );
       }
      }
     }
     finally
     {
      base.OnMouseMove( e );
     }
    }

    protected internal override void OnMouseLeave( EventArgs e )
    {
     try
     {
      // Leaving the cell clears every interaction, including the drop target of a drag.
      this.ResetColumnState( true );
     }
     finally
     {
      base.OnMouseLeave( e );
      this.Invalidate();
     }
    }

    protected internal override void OnClick( EventArgs e )
    {
     try
     {
      Column column = this.ParentColumn;
      // Sorting happens only while the state is still ColumnPressed, that is, when the press never
      // turned into a drag or resize, and only for sortable columns.
      if( ( column != null ) && column.CanBeSorted && ( this.MouseState == ColumnManagerCellMouseState.ColumnPressed ) )
      {
       this.SortColumn();
      }
     }
     finally
     {
      base.OnClick( e );
     }

    }

    protected internal override void OnDoubleClick( EventArgs e )
    {
     try
     {
      ColumnManagerCellMouseState columnManagerState = this.MouseState;

      if( ( ( ColumnManagerRow )this.ParentRow ).AllowColumnResize &&
       ( this.m_columnToManipulate != null ) &&
       ( columnManagerState == ColumnManagerCellMouseState.ResizerReady ) ||
       ( columnManagerState == ColumnManagerCellMouseState.ResizingColumn ) )
      {
       GridControl gc = this.GridControl;

       // Graphics are taken from the paint manager for measuring and released in the finally block
       // below, together with the wait cursor.
       if( gc != null )
        gc.PaintManager.GetGraphics();

       Cursor.Current = Cursors.WaitCursor;

       try
       {
        // The auto-fit width is clamped between max(MinWidth, 3) and MaxWidth, where -1 means no
        // maximum. Example: fitted 2 with MinWidth 0 gives 3; fitted 500 with MaxWidth 300 gives
        // 300.
        int fittedWidth = m_columnToManipulate.GetFittedWidth();

        int minWidth = Math.Max( m_columnToManipulate.MinWidth, m_resizeColumnMinWidth );

        int maxWidth = m_columnToManipulate.MaxWidth;

        if( fittedWidth < minWidth )
        {
         this.m_validResizedWidth = minWidth;
        }
        else if( ( maxWidth != -1 ) && ( fittedWidth > maxWidth ) )
        {
         this.m_validResizedWidth = maxWidth;
        }
        else
        {
         this.m_validResizedWidth = fittedWidth;
        }

       }
       finally
       {
        if( gc != null )
         gc.PaintManager.ReleaseGraphics();

        Cursor.Current = Cursors.Default;
       }
      }
     }
     finally
     {
      base.OnDoubleClick( e );
     }
    }

    internal override bool GetHotUIState()
    {
     // Hot only while the pointer is over the cell and the parent row's HotTracking is on.
     if( this.IsMouseOver )
     {
      ColumnManagerRow columnManagerRow = ( ColumnManagerRow )this.ParentRow;

      if( columnManagerRow != null )
        return columnManagerRow.HotTracking;
     }

     return false;
    }

    internal void SortColumn()
    {
     // We assume the Detail/MasterGrid to which the ColumnManagerCell was assigned to is the one that must be used to sort.
     DetailGrid detailGrid = this.ParentGrid;
     Column sortedColumn = this.ParentColumn;

     // Needs a grid, a column and a row whose AllowSort is true; the parent row is cast directly.
     if( ( detailGrid != null ) && ( sortedColumn != null ) && ( ( ColumnManagerRow )this.ParentRow ).AllowSort )
     {
      Cursor.Current = Cursors.WaitCursor;

      try
      {
       // If the grid is using ColumnManagerCells as ColumnHeaders, we must make
       // sure that any changed that were made to the selected Row are Comitted before
       // sorting. This ensures that the correct Row is selected after the sort change.

       MasterGrid rootGrid = detailGrid.GetRootGrid();

       // Commits the current row first, but only when it belongs to the same synchronized root
       // grid as this cell's grid.
       if( rootGrid != null )
       {
        Row currentRow = rootGrid.CurrentRow;

        if( currentRow != null )
        {
         DetailGrid currentParentGrid = currentRow.ParentGrid;

         if( ( currentParentGrid != null ) &&
          ( currentParentGrid.SynchronizedRootGrid == detailGrid.SynchronizedRootGrid ) )
         {
          rootGrid.GridControl.CommitCurrentRowAndCell( currentRow );
         }
        }
       }

       // BeginInit and EndInit bracket the sort change, and EndInit runs even when the change
       // throws.
       detailGrid.BeginInit();

       try
       {
        int sortIndex = sortedColumn.SortIndex;
        SortedColumnList sortedColumns = detailGrid.SortedColumns;

        // Without Shift, an unsorted column or a multi-column sort clears the list, so this column
        // becomes the only sort. When it is already the only sorted column, the list is kept and
        // only its direction cycles. With Shift, existing sorts stay.
        if( ( Control.ModifierKeys & Keys.Shift ) == 0 )
        {
         // remove the old sorting when the SHIFT key is not down.
         if( ( sortIndex == -1 ) || ( sortedColumns.Count > 1 ) )
          sortedColumns.Clear();
        }

        // The direction cycles Ascending, then Descending, then None, then Ascending again.
        switch( sortedColumn.SortDirection )
        {
         case SortDirection.Ascending:
          {
           sortedColumn.SortDirection = SortDirection.Descending;
           break;
          }
         case SortDirection.Descending:
          {
           sortedColumn.SortDirection = SortDirection.None;
           break;
          }
         case SortDirection.None:
          {
           sortedColumn.SortDirection = SortDirection.Ascending;
           break;
          }
         default:
          {
           // Any other enum value is rejected with GridInternalException.
           throw new GridInternalException( "The value of the ColumnManagerCell's parent column's SortDirection property is set to an unexpected value : " + sortedColumn.SortDirection + "." );
          }
        }
       }
       finally
       {
        detailGrid.EndInit();
       }
      }
      catch( GridValidationException )
      {
      }
      finally
      {
       Cursor.Current = Cursors.Default;
      }
     }
    }

    protected override string DefaultAccessibleDefaultActionDescription
    {
     get
     {
      // Name and description given to accessibility clients for the header's default action.
      return "Sort";
     }
    }

    protected override string DefaultAccessibleDescription
    {
     get
     {
      return "Change the sort direction for this column";
     }
    }

    /// <summary>
    /// An InheritanceDemand: only code signed with the given strong-name key may override this
    /// member.
    /// </summary>
    [System.Security.Permissions.StrongNameIdentityPermissionAttribute( System.Security.Permissions.SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    internal override GridElementAccessibleObject CreateAccessibilityInstance()
    {
     return new ColumnManagerCellAccessibleObject( this );
    }

    /// <summary>
    /// Builds the flags for painting. Position flags use the 1-based paint index. Example with
    /// three scrolling columns, no fixed columns and no splitter painted: index 1 gets First, index
    /// 2 gets no position flag, and index 3 gets Last.
    /// </summary>
    internal static Xceed.UI.ColumnHeaderUIState GetCurrentState( bool printing, Rectangle bounds, Column parentColumn , ContentAlignment alignment, bool hotTracking, bool canBeDown, bool isMouseOver )
    {
     int state = 0;

     if( parentColumn != null )
     {
      int columnPaintIndex = parentColumn.PaintIndex + 1;
      var colGrid = parentColumn.ParentGrid;

      // At the first position, a single fixed column is Alone only when no scrolling columns
      // follow and no splitter is painted. A scrolling column behind a painted splitter is Last
      // when it is the only one.
      if( columnPaintIndex == 1 )
      {
       if( parentColumn.Fixed )
       {
        if( colGrid.Columns.PaintableFixedColumnCount == 1 )
        {
         if( ( colGrid.Columns.PaintableScrollingColumnCount == 0 ) && ( colGrid.FixedColumnSplitter.GetPaintableAssumingParentIsPaintable() == false ) )
          state |= Xceed.UI.ColumnHeaderUIState.Alone;
         else
          state |= Xceed.UI.ColumnHeaderUIState.First;
        }
        else
        {
         state |= Xceed.UI.ColumnHeaderUIState.First;
        }
       }
       else if( colGrid.FixedColumnSplitter.GetPaintableAssumingParentIsPaintable() == true )
       {
        if( colGrid.Columns.PaintableScrollingColumnCount == 1 )
        {
         state |= Xceed.UI.ColumnHeaderUIState.Last;
        }
       }
       else
       {
        if( colGrid.Columns.PaintableScrollingColumnCount == 1 )
        {
         state |= Xceed.UI.ColumnHeaderUIState.Alone;
        }
        else
        {
         state |= Xceed.UI.ColumnHeaderUIState.First;
        }
       }
      }
      else
      {
       // Later positions get Last at the end of their fixed or scrolling group (for fixed columns,
       // only when nothing follows them), and Alone when the index is past the group count.
       if( parentColumn.Fixed )
       {
        var paintableCount = colGrid.Columns.PaintableFixedColumnCount;

        if( columnPaintIndex == paintableCount )
        {
         if( ( colGrid.Columns.PaintableScrollingColumnCount == 0 ) && ( colGrid.FixedColumnSplitter.GetPaintableAssumingParentIsPaintable() == false ) )
          state |= Xceed.UI.ColumnHeaderUIState.Last;
        }
        else if( columnPaintIndex >= paintableCount )
        {
         state |= Xceed.UI.ColumnHeaderUIState.Alone;
        }
       }
       else
       {
        var paintableCount = colGrid.Columns.PaintableScrollingColumnCount;

        if( columnPaintIndex == paintableCount )
        {
         state |= Xceed.UI.ColumnHeaderUIState.Last;
        }
        else if( columnPaintIndex >= paintableCount )
        {
         state |= Xceed.UI.ColumnHeaderUIState.Alone;
        }
       }
      }


      SortDirection sortdir = parentColumn.SortDirection;

      switch( sortdir )
      {
       case SortDirection.Ascending:
        state |= Xceed.UI.ColumnHeaderUIState.SortAscending;
        break;

       case SortDirection.Descending:
        state |= Xceed.UI.ColumnHeaderUIState.SortDescending;
        break;
      }

      // The text side flag is set only when sorted: any right alignment gives TextRight, and every
      // other alignment gives TextLeft.
      if( sortdir != SortDirection.None )
      {
       if( ( alignment == ContentAlignment.BottomRight ) || alignment == ContentAlignment.MiddleRight || alignment == ContentAlignment.TopRight )
        state |= Xceed.UI.ColumnHeaderUIState.TextRight;
       else
        state |= Xceed.UI.ColumnHeaderUIState.TextLeft;
      }
     }

     // When printing, the header is never Down or Hot. Down needs only the left button held plus
     // canBeDown; Hot needs hot tracking, no buttons held and the pointer over the cell.
     if( !printing )
     {
      if( Control.MouseButtons == MouseButtons.Left && canBeDown )
      {
       state |= Xceed.UI.ColumnHeaderUIState.Down;
      }
      else if( hotTracking && Control.MouseButtons == MouseButtons.None && isMouseOver )
      {
       state |= Xceed.UI.ColumnHeaderUIState.Hot;
      }

     }

     Xceed.UI.ColumnHeaderUIState uiState = new Xceed.UI.ColumnHeaderUIState( state );

     return uiState;
    }


    // Sets the ColumnState to the column at the specified position
    // if the mouse is hovering the border of a column.
    private void SetColumnState( Point mousePoint )
    {
     ColumnManagerCellMouseState currentMouseState = this.MouseState;

     // An interaction in progress keeps its state, so hovering never interrupts a press, resize or
     // drag.
     if( ( currentMouseState == ColumnManagerCellMouseState.ResizingColumn ) ||
      ( currentMouseState == ColumnManagerCellMouseState.MovingColumn ) ||
      ( currentMouseState == ColumnManagerCellMouseState.ColumnPressed ) )
     {
      return;
     }

     GridControl grid = this.GridControl;
     DetailGrid detailGrid = this.ParentGrid;
     Column column = this.ParentColumn;
     ColumnManagerRow columnManagerRow = this.ParentRow as ColumnManagerRow;

     if( ( grid == null ) || ( column == null ) || ( columnManagerRow == null ) )
      return;

     if( columnManagerRow.AllowColumnResize )
     {
      Rectangle bounds = this.Bounds;
      // Example: a cell from 100 to 199 (Right 200) inside a wide body has clipRight 199, so x
      // from 197 to 199 is the right zone and x from 100 to 102 is the left zone.
      int clipRight = Math.Min( bounds.Right - 1, grid.PaintManager.GridBodyRectangle.Right - 1 );

      if( mousePoint.X > ( clipRight - m_resizeCursorBoundary ) )
      {
       // The mouse is near the right border of the column, so set it as the one to manipulate.
       m_columnToManipulate = column;

       // A column with MaxWidth equal to MinWidth cannot change width, so it does not arm a
       // resize.
       if( ( m_columnToManipulate != null )
        && ( m_columnToManipulate.MaxWidth != m_columnToManipulate.MinWidth ) )
       {
        this.SetMouseState( ColumnManagerCellMouseState.ResizerReady );
        Cursor.Current = Cursors.VSplit;
       }
      }
      else if( mousePoint.X < ( bounds.Left + m_resizeCursorBoundary ) )
      {
       // The mouse is near the left border of the column, so set the left column as the one to manipulate.
       m_columnToManipulate = column.GetPreviousPaintableColumn();

       PaintManager pm = this.GridControl.PaintManager;

       pm.FirstFixedColumnLeftPosition( this.ParentGrid );

       // The left edge arms a resize only for a resizable previous column, and not when this
       // column is the first visible scrolling column, unless this column is fixed.
       if( ( m_columnToManipulate != null )
        && ( m_columnToManipulate.MaxWidth != m_columnToManipulate.MinWidth )
        && ( ( column.Fixed == true )
        || ( column.PaintIndex != pm.GetFirstVisibleScrollingColumnPaintIndex( detailGrid ) ) ) )
       {
        this.SetMouseState( ColumnManagerCellMouseState.ResizerReady );
        Cursor.Current = Cursors.VSplit;
       }
      }
      else
      {
       // The mouse in not near a resize boundary so the detection column should be null and
       // the state should be over.
       m_columnToManipulate = null;
       // Away from both zones, nothing is to be resized and the cell is just hovered.
       this.SetMouseState( ColumnManagerCellMouseState.Over );
      }
     }
     else
     {
      this.m_columnToManipulate = null;
      this.SetMouseState( ColumnManagerCellMouseState.Over );
     }
    }

    private void ResetColumnState( bool resetDropTarget )
    {
     ColumnManagerCellMouseState columnState = this.MouseState;

     // A drag's drop target is cleared only when the caller asks for it.
     if( ( columnState == ColumnManagerCellMouseState.MovingColumn ) && ( resetDropTarget == true ) )
     {
      ColumnManagerRow columnManagerRow = this.ParentRow as ColumnManagerRow;
      if( columnManagerRow != null )
      {
       // Make sure the drop target preview (redrawn state) is cleared
       // Since the mouse rarely leave this cell during a drag, the state
       // is reset to Idle and the position is invalided to avoid flickering.
       columnManagerRow.ResetDropTarget();
      }
     }
     else if( columnState == ColumnManagerCellMouseState.ResizingColumn )
     {
      // Clears the resizing line
      this.PaintResizingLine( -1 );

      m_columnToManipulate = null;
     }

     m_beginDragPosition = Point.Empty;
     // Every path ends in Idle with the press point cleared.
     this.SetMouseState( ColumnManagerCellMouseState.Idle );
    }

    private void PaintResizingLine( int positionX )
    {
     GridControl grid = this.GridControl;

     // Does nothing when there is no grid or paint manager.
     if( grid == null )
      return;

     PaintManager paintManager = grid.PaintManager;

     if( paintManager == null )
      return;

     paintManager.PaintResizingLine( positionX, 1, false );
    }

    private void SetResizingColumnWidthToMousePosition( Point mousePoint )
    {
     // The width moves by however far the pointer's edge position has travelled from
     // m_startingLine. Example: width 80, start 199, offset 2, pointer at 227: difference 229
     // gives width 110.
     int difference = mousePoint.X + m_lineDifference;
     int width = m_columnToManipulate.Width + ( difference - m_startingLine );

     int maxWidth = m_columnToManipulate.MaxWidth;
     int minWidth = Math.Max( m_columnToManipulate.MinWidth, m_resizeColumnMinWidth );


     // Clamping also moves the line back onto the clamped edge. With MaxWidth 100, the width of
     // 110 becomes 100 and the line moves to 219; MaxWidth -1 means no limit.
     if( ( ( width ) > maxWidth ) && ( maxWidth != -1 ) )
     {
      //Column.MaxWidth reached, mouse must be moved back to 
      //correspond to the exact Column width.
      int delta = ( width ) - maxWidth;

      width = maxWidth;
      difference -= delta;
     }
     else if( width < minWidth )
     {
      //Column.MinWidth reached, mouse must be moved back to 
      //correspond to the exact Column width.
      int delta = minWidth - width;
      width = minWidth;
      difference += delta;
     }

     m_validResizedWidth = width;
     this.PaintResizingLine( difference );
    }
   }
}
