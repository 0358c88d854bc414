using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.UI;

namespace Xceed.Grid
{
  /// <summary>
  /// The GridControl members both halves (042, 091) use and neither declares: the
  /// property and event keys, the managers, mouse dispatch to the grid elements, drag and drop,
  /// error blinking and the row/column navigation the keyboard handlers call.
  /// </summary>
  public partial class GridControl
  {
    #region Keys

    /// <summary>
    /// Only object identity matters for these keys: each one names one event or property in the
    /// control's stores.
    /// </summary>
    internal static readonly object AddingDataRowEventKey = new object();
    internal static readonly object AllowCellNavigationChangedEventKey = new object();
    internal static readonly object AutoCreateColumnsChangedEventKey = new object();
    internal static readonly object BackgroundImageAlignmentChangedEventKey = new object();
    internal static readonly object BackgroundImageStyleChangedEventKey = new object();
    internal static readonly object BorderStyleChangedEventKey = new object();
    internal static readonly object BorderStylePropertyKey = new object();
    internal static readonly object CellEditorDisplayConditionsChangedEventKey = new object();
    internal static readonly object ClipCurrentCellSelectionChangedEventKey = new object();
    internal static readonly object ClipPartialLineChangedEventKey = new object();
    internal static readonly object ColumnAddedEventKey = new object();
    internal static readonly object ColumnRemovedEventKey = new object();
    internal static readonly object CurrentCellChangedEventKey = new object();
    internal static readonly object CurrentColumnChangedEventKey = new object();
    internal static readonly object CurrentRowChangedEventKey = new object();
    internal static readonly object DataBindingChangedEventKey = new object();
    internal static readonly object DataMemberChangedEventKey = new object();
    internal static readonly object DataRowsChangedEventKey = new object();
    internal static readonly object DataSourceChangedEventKey = new object();
    internal static readonly object ErrorBackColorChangedEventKey = new object();
    internal static readonly object ErrorBehaviorsChangedEventKey = new object();
    internal static readonly object ErrorBlinkRateChangedEventKey = new object();
    internal static readonly object ErrorBlinkStyleChangedEventKey = new object();
    internal static readonly object ErrorForeColorChangedEventKey = new object();
    internal static readonly object ErrorIconChangedEventKey = new object();
    internal static readonly object FirstVisibleColumnChangedEventKey = new object();
    internal static readonly object FirstVisibleRowChangedEventKey = new object();
    internal static readonly object GridLineBackColorChangedEventKey = new object();
    internal static readonly object GridLineColorChangedEventKey = new object();
    internal static readonly object GridLineStyleChangedEventKey = new object();
    internal static readonly object GripLocationChangedEventKey = new object();
    internal static readonly object GripLocationPropertyKey = new object();
    internal static readonly object GripRectanglePropertyKey = new object();
    internal static readonly object GroupAddedEventKey = new object();
    internal static readonly object GroupingUpdatedEventKey = new object();
    internal static readonly object HideSelectionChangedEventKey = new object();
    internal static readonly object HorizontalAlignmentChangedEventKey = new object();
    internal static readonly object InactiveSelectionBackColorChangedEventKey = new object();
    internal static readonly object InactiveSelectionForeColorChangedEventKey = new object();
    internal static readonly object InitializingDetailGridEventKey = new object();
    internal static readonly object InitializingNewDataRowEventKey = new object();
    internal static readonly object OverflowErrorTextChangedEventKey = new object();
    internal static readonly object OverflowErrorTextPropertyKey = new object();
    internal static readonly object OverrideUIStyleChangedEventKey = new object();
    internal static readonly object QueryGroupKeysEventKey = new object();
    internal static readonly object ReadOnlyChangedEventKey = new object();
    internal static readonly object ScrollBarsChangedEventKey = new object();
    internal static readonly object ScrollBarsPropertyKey = new object();
    internal static readonly object SelectedRowsChangedEventKey = new object();
    internal static readonly object SelectedValueChangedEventKey = new object();
    internal static readonly object SelectionBackColorChangedEventKey = new object();
    internal static readonly object SelectionForeColorChangedEventKey = new object();
    internal static readonly object SelectionModeChangedEventKey = new object();
    internal static readonly object ShowFocusRectangleChangedEventKey = new object();
    internal static readonly object ShowTreeLinesChangedEventKey = new object();
    internal static readonly object ShowUnlinkedColumnsChangedEventKey = new object();
    internal static readonly object SingleClickEditChangedEventKey = new object();
    internal static readonly object SortedColumnsChangedEventKey = new object();
    internal static readonly object SortedEventKey = new object();
    internal static readonly object SynchronizeDetailGridsChangedEventKey = new object();
    internal static readonly object TitleChangedEventKey = new object();
    internal static readonly object TreeLineColorChangedEventKey = new object();
    internal static readonly object TrimmingChangedEventKey = new object();
    internal static readonly object UIVirtualizationModeChangedEventKey = new object();
    internal static readonly object ValueMemberChangedEventKey = new object();
    internal static readonly object VerticalAlignmentChangedEventKey = new object();
    internal static readonly object WordWrapChangedEventKey = new object();

    #endregion

    #region Managers and state

    internal static readonly Type GridControlType = typeof( GridControl );

    internal static Theme NoUIStyleTheme; // = null

    private Icon m_defaultErrorIcon; // = null

    internal MasterGrid RootGrid
    {
      get { return m_rootGrid; }
    }

    internal PaintManager PaintManager
    {
      get { return m_paintManager; }
    }

    internal PrintManager PrintManager
    {
      get { return m_printManager; }
    }

    internal ScrollManager ScrollManager
    {
      get { return m_scrollManager; }
    }

    internal VisualGridElement CurrentCapture
    {
      get { return m_currentCapture; }
      set
      {
        // Setting a capture holder also captures the mouse for the whole control; null releases
        // it.
        m_currentCapture = value;
        this.Capture = ( value != null );
      }
    }

    internal bool MouseDownFocusSucceeded
    {
      get { return m_mouseDownFocusSucceeded; }
    }

    /// <summary>
    /// The keys that start editing the current cell (in a text editor, and in the grid when it is used as an editor).
    /// </summary>
    internal static readonly Keys[] ActivationKeys = new Keys[] { Keys.F2, Keys.Enter, Keys.Space };

    #endregion

    #region SelectedValue

    /// <summary>
    /// The ValueMember cell of the current data row; setting it makes current the first data row
    /// whose ValueMember cell holds the value (null clears the current row).
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public object SelectedValue
    {
      get
      {
        string valueMember = this.ValueMember;
        DataRow row = this.CurrentRow as DataRow;

        // Null when there is no current data row, no ValueMember, or no cell of that name.
        if( ( row == null ) || ( string.IsNullOrEmpty( valueMember ) ) )
          return null;

        Cell cell = row.Cells[ valueMember ];
        return ( cell == null ) ? null : cell.Value;
      }
      set
      {
        string valueMember = this.ValueMember;

        // The throw comes before anything changes.
        if( string.IsNullOrEmpty( valueMember ) )
          throw new InvalidOperationException( "An attempt was made to set the SelectedValue without a valid ValueMember." );

        // Read before the change, so the event fires only if the value really changes.
        object oldValue = this.SelectedValue;

        if( value == null )
        {
          this.CurrentRow = null;
        }
        else
        {
          // The first matching row in this order becomes current, so with duplicate values the
          // later rows can't be selected this way. If no row matches, the current row stays as it
          // was.
          foreach( DataRow row in m_rootGrid.GetSortedDataRows( true ) )
          {
            Cell cell = row.Cells[ valueMember ];

            if( ( cell != null ) && ( object.Equals( cell.Value, value ) ) )
            {
              this.CurrentRow = row;
              break;
            }
          }
        }

        // Compares against the value read back, not the one assigned. Setting a value no row
        // holds, or the value already selected, raises nothing.
        if( !object.Equals( oldValue, this.SelectedValue ) )
          this.RaiseEvent( GridControl.SelectedValueChangedEventKey, EventArgs.Empty );
      }
    }

    #endregion

    #region Mouse

    protected override void OnMouseDown( MouseEventArgs e )
    {
      // The grid elements handle the press before the control's own MouseDown subscribers are
      // raised; the other overrides below keep the same order.
      this.DoMouseDown( e );
      base.OnMouseDown( e );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      this.DoMouseMove( e );
      base.OnMouseMove( e );
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      this.DoMouseUp( e );
      base.OnMouseUp( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      this.DoMouseLeave( e, false );
      base.OnMouseLeave( e );
    }

    protected override void OnClick( EventArgs e )
    {
      this.DoClick( e );
      base.OnClick( e );
    }

    protected override void OnDoubleClick( EventArgs e )
    {
      this.DoDoubleClick( e );
      base.OnDoubleClick( e );
    }

    /// <summary>
    /// The element that receives the mouse: the one holding the capture, else the one under the
    /// point.
    /// </summary>
    private VisualGridElement GetMouseTarget( Point point )
    {
      // While an element holds the capture it gets every mouse event, even outside its bounds.
      if( m_currentCapture != null )
        return m_currentCapture;

      if( m_paintManager == null )
        return null;

      return m_paintManager.GetVisualGridElementAtPoint( point );
    }

    private static MouseEventArgs ToElement( VisualGridElement element, MouseEventArgs e )
    {
      Point clientPoint = element.GridPointToClient( new Point( e.X, e.Y ) );
      // Only the position is translated into element coordinates; button, click count and wheel
      // delta pass through unchanged.
      return new MouseEventArgs( e.Button, e.Clicks, clientPoint.X, clientPoint.Y, e.Delta );
    }

    internal void DoMouseDown( MouseEventArgs e )
    {
      m_lastMouseButtonDown = e.Button;
      // Focus is only attempted when the control is not already focused. The result is false when
      // the control can't take focus or Focus fails.
      m_mouseDownFocusSucceeded = this.Focused || ( this.CanFocus && this.Focus() );

      VisualGridElement element = this.GetMouseTarget( new Point( e.X, e.Y ) );
      // The pressed element is held weakly, so keeping it here does not keep it alive if it leaves
      // the grid. GetClickTarget uses it to match press and click.
      m_weakGridElementOnMouseDown = ( element == null ) ? null : new WeakReference( element );

      if( element != null )
        element.OnMouseDown( GridControl.ToElement( element, e ) );
    }

    internal void DoMouseMove( MouseEventArgs e )
    {
      VisualGridElement element = this.GetMouseTarget( new Point( e.X, e.Y ) );

      if( element != m_lastMouseMoveTarget )
      {
        // The target is updated before any handler runs, so a move raised from a handler compares
        // against the new target. The old element gets its leave before the new one gets its
        // enter.
        VisualGridElement previous = m_lastMouseMoveTarget;
        m_lastMouseMoveTarget = element;

        if( previous != null )
        {
          previous.SetIsMouseOver( false );
          previous.OnMouseLeave( EventArgs.Empty );
        }

        if( element != null )
        {
          element.SetIsMouseOver( true );
          element.OnMouseEnter( EventArgs.Empty );
        }
      }

      if( element != null )
        element.OnMouseMove( GridControl.ToElement( element, e ) );
    }

    internal void DoMouseUp( MouseEventArgs e )
    {
      VisualGridElement element = this.GetMouseTarget( new Point( e.X, e.Y ) );

      if( element != null )
        element.OnMouseUp( GridControl.ToElement( element, e ) );

      // Every mouse up ends the capture, after the element has handled the release.
      this.CurrentCapture = null;
    }

    internal void DoMouseLeave( EventArgs e, bool forwarded )
    {
      VisualGridElement previous = m_lastMouseMoveTarget;
      // Clears the hover target, so the next move into the control raises enter again.
      m_lastMouseMoveTarget = null;

      if( previous != null )
      {
        previous.SetIsMouseOver( false );
        previous.OnMouseLeave( e );
      }
    }

    /// <summary>
    /// Remembers the position and button of the last click, for DoClick and DoDoubleClick.
    /// </summary>
    internal void SetMouseClickEventArgs( MouseEventArgs e )
    {
      m_lastMouseClickEventArgs = e;
    }

    /// <summary>
    /// The click as the element sees it: the mouse position in the element's coordinates.
    /// </summary>
    private EventArgs ToElementClick( VisualGridElement element, EventArgs e )
    {
      // Click arguments that carry no mouse position fall back to the last remembered click. If
      // there is none, the element gets the arguments as they came.
      MouseEventArgs mouse = ( e as MouseEventArgs ) ?? m_lastMouseClickEventArgs;
      return ( mouse == null ) ? e : GridControl.ToElement( element, mouse );
    }

    private VisualGridElement GetClickTarget()
    {
      Point point;

      // Without a remembered click, the cursor's position at the time of the click is used.
      if( m_lastMouseClickEventArgs != null )
        point = new Point( m_lastMouseClickEventArgs.X, m_lastMouseClickEventArgs.Y );
      else
        point = this.PointToClient( Control.MousePosition );

      VisualGridElement element = ( m_paintManager == null ) ? null : m_paintManager.GetVisualGridElementAtPoint( point );

      // A click goes to the element that got the mouse down.
      VisualGridElement downElement = ( m_weakGridElementOnMouseDown == null ) ? null : m_weakGridElementOnMouseDown.Target as VisualGridElement;

      // A press on one element and a release on another give no click at all. Without a remembered
      // press, or once its element has been collected, the element under the point gets it.
      if( ( downElement != null ) && ( downElement != element ) )
        return null;

      return element;
    }

    internal void DoClick( EventArgs e )
    {
      VisualGridElement element = this.GetClickTarget();

      if( element != null )
        element.OnClick( this.ToElementClick( element, e ) );
    }

    internal void DoDoubleClick( EventArgs e )
    {
      VisualGridElement element = this.GetClickTarget();

      if( element != null )
        element.OnDoubleClick( this.ToElementClick( element, e ) );
    }

    internal DragDropEffects DoGridElementDragDrop( VisualGridElement element, object data, DragDropEffects allowedEffects )
    {
      // Kept for the duration of the drag so OnQueryContinueDrag can forward to the element that
      // started it.
      m_dragDropGridElement = element;

      try
      {
        // DoDragDrop returns only when the drag ends. The finally block resets the drag state even
        // when it throws.
        return this.DoDragDrop( data, allowedEffects );
      }
      finally
      {
        // The drag took the button release, so the capture the press gave the element ends here.
        this.CurrentCapture = null;
        m_dragDropGridElement = null;
        m_lastDragOverTarget = null;
      }
    }

    protected override void OnDragOver( DragEventArgs e )
    {
      base.OnDragOver( e );

      Point point = this.PointToClient( new Point( e.X, e.Y ) );
      VisualGridElement element = ( m_paintManager == null ) ? null : m_paintManager.GetVisualGridElementAtPoint( point );

      // Enter and leave are raised only when the target changes, with the old target's leave
      // first.
      if( element != m_lastDragOverTarget )
      {
        if( m_lastDragOverTarget != null )
          m_lastDragOverTarget.OnDragLeave( EventArgs.Empty );

        m_lastDragOverTarget = element;

        if( element != null )
          element.OnDragEnter( e );
      }

      if( element != null )
        element.OnDragOver( e );

      ColumnManagerCell header = element as ColumnManagerCell;

      // A drag over a column header also goes to its column manager row, after the header itself.
      if( ( header != null ) && ( header.ParentRow is ColumnManagerRow ) )
        ( ( ColumnManagerRow )header.ParentRow ).OnHeaderDragOver( header, e );
    }

    protected override void OnDragDrop( DragEventArgs e )
    {
      base.OnDragDrop( e );

      // Mono can deliver the drop after DoGridElementDragDrop has returned and cleared the drag-over target.
      Point point = this.PointToClient( new Point( e.X, e.Y ) );
      VisualGridElement element = m_lastDragOverTarget ?? ( ( m_paintManager == null ) ? null : m_paintManager.GetVisualGridElementAtPoint( point ) );
      // Cleared so a later DragLeave does not notify the element again.
      m_lastDragOverTarget = null;

      if( element != null )
        element.OnDragDrop( e );

      ColumnManagerCell header = element as ColumnManagerCell;

      if( ( header != null ) && ( header.ParentRow is ColumnManagerRow ) )
        ( ( ColumnManagerRow )header.ParentRow ).OnHeaderDragDrop( header, e );
    }

    protected override void OnDragLeave( EventArgs e )
    {
      base.OnDragLeave( e );

      if( m_lastDragOverTarget != null )
        m_lastDragOverTarget.OnDragLeave( e );

      m_lastDragOverTarget = null;
    }

    protected override void OnQueryContinueDrag( QueryContinueDragEventArgs e )
    {
      base.OnQueryContinueDrag( e );

      if( m_dragDropGridElement != null )
        m_dragDropGridElement.OnQueryContinueDrag( e );
    }

    internal void EndAutoScroll()
    {
      // Safe to call when no auto-scroll is running: it then only resets the direction.
      if( m_autoScrollTimer != null )
      {
        m_autoScrollTimer.Stop();
        m_autoScrollTimer.Dispose();
        m_autoScrollTimer = null;
      }

      m_autoScrollDirection = ScrollDirection.Undetermined;
    }

    #endregion

    #region Parents

    /// <summary>
    /// Follows the chain of parents so the grid hears when one of them changes its binding
    /// context (a moved grid binds against its new form).
    /// </summary>
    internal void ParentsChanged()
    {
      // Unsubscribing first keeps handlers from piling up. A change anywhere in the chain rebuilds
      // the whole subscription list from the current parents.
      this.ReleaseParentEventSubscription();

      ArrayList parents = new ArrayList();

      for( Control parent = this.Parent; parent != null; parent = parent.Parent )
      {
        parent.ParentChanged += new EventHandler( this.Parent_ParentChanged );
        parents.Add( parent );
      }

      m_parents = ( Control[] )parents.ToArray( typeof( Control ) );
    }

    internal void ReleaseParentEventSubscription()
    {
      if( m_parents == null )
        return;

      foreach( Control parent in m_parents )
        parent.ParentChanged -= new EventHandler( this.Parent_ParentChanged );

      // An empty array, not null, marks "nothing subscribed" after a release.
      m_parents = new Control[ 0 ];
    }

    private void Parent_ParentChanged( object sender, EventArgs e )
    {
      this.ParentsChanged();
    }

    /// <summary>
    /// Clips the control to a rounded grip corner when the grip is not at its default place.
    /// </summary>
    internal void UpdateRegion( GripLocation gripLocation )
    {
      if( gripLocation == GripLocation.Near )
        this.Region = null;
    }

    #endregion

    #region Error tool tip

    /// <summary>
    /// Shows the error description of the element under the mouse (empty: hides it).
    /// </summary>
    internal void SetErrorToolTip( string text )
    {
      if( m_errorToolTip == null )
      {
        // No tooltip is created just to show nothing. Once one exists, empty or null text is set
        // as empty, which hides it.
        if( string.IsNullOrEmpty( text ) )
          return;

        m_errorToolTip = new ToolTip();
        m_errorToolTip.InitialDelay = GridControl.ErrorToolTipInitialDelay;
      }

      m_errorToolTip.SetToolTip( this, ( text == null ) ? string.Empty : text );
    }

    internal string ErrorToolTipText
    {
      get { return ( m_errorToolTip == null ) ? string.Empty : m_errorToolTip.GetToolTip( this ); }
    }

    private ToolTip m_errorToolTip; // = null

    #endregion

    #region Error blinking

    /// <summary>
    /// Number of timer ticks an element in error blinks for: it hides its error cue on even
    /// counts and shows it on odd ones, three times over.
    /// </summary>
    internal const int ErrorBlinkTicks = 7;

    /// <summary>
    /// Starts an element (cell, row selector or cell row) blinking its error cue. Entry 0 of the
    /// list is the timer, ticking at the root grid's ErrorBlinkRate (ErrorBlinkingElement_Tick).
    /// </summary>
    internal void AddBlinkingErrorElement( object element )
    {
      // Ignored once the control is disposed or before a root grid exists.
      if( this.IsDisposed || ( m_rootGrid == null ) )
        return;

      if( m_blinkingElement == null )
      {
        Timer timer = new Timer();
        timer.Tick += new EventHandler( this.ErrorBlinkingElement_Tick );
        m_blinkingElement = new ArrayList();
        // The list is made on first use with the timer at index 0; elements follow from index 1.
        m_blinkingElement.Add( timer );
      }

      Cell cell = element as Cell;
      RowSelector selector = element as RowSelector;
      CellRow cellRow = element as CellRow;

      // An element already blinking restarts from the full count. Types other than these three are
      // ignored and never enter the list.
      if( cell != null )
        cell.ErrorBlinkingRemaining = GridControl.ErrorBlinkTicks;
      else if( selector != null )
        selector.ErrorBlinkingRemaining = GridControl.ErrorBlinkTicks;
      else if( cellRow != null )
        cellRow.ErrorBlinkingRemaining = GridControl.ErrorBlinkTicks;
      else
        return;

      // An element appears at most once, however often it is restarted.
      if( !m_blinkingElement.Contains( element ) )
        m_blinkingElement.Add( element );

      Timer blinkTimer = ( Timer )m_blinkingElement[ 0 ];
      int rate = m_rootGrid.ErrorBlinkRate;
      // The interval is read again on every add, so a new ErrorBlinkRate takes effect at the next
      // add. Zero or negative rates fall back to 250 ms because a Windows Forms timer interval
      // must be positive.
      blinkTimer.Interval = ( rate > 0 ) ? rate : 250;
      blinkTimer.Start();
    }

    /// <summary>
    /// True while the element is in the hidden half of a blink.
    /// </summary>
    internal static bool IsErrorBlinkHidden( int errorBlinkingRemaining )
    {
      // 7 shown, 6 hidden, 5 shown ... 2 hidden, 1 shown; the tick that would reach 0 removes
      // the element, which stays at 1 (shown).
      return ( errorBlinkingRemaining > 0 ) && ( ( errorBlinkingRemaining % 2 ) == 0 );
    }

    internal int BlinkingErrorElementCount
    {
      // Minus one for the timer at index 0.
      get { return ( m_blinkingElement == null ) ? 0 : m_blinkingElement.Count - 1; }
    }

    internal void TickErrorBlinking()
    {
      // Runs one tick at once, outside the timer.
      this.ErrorBlinkingElement_Tick( this, EventArgs.Empty );
    }

    internal void RemoveBlinkingErrorElement( int index )
    {
      if( m_blinkingElement == null )
        return;

      // The index counts the timer at 0, so elements are at 1 and up.
      m_blinkingElement.RemoveAt( index );

      // Entry 0 is the timer: with no element left, it stops.
      if( m_blinkingElement.Count == 1 )
        ( ( Timer )m_blinkingElement[ 0 ] ).Stop();
    }

    #endregion

    #region Current row and cell

    /// <summary>
    /// Ends the edit of the current row (committing its values) before it stops being current.
    /// </summary>
    internal void CommitCurrentRowAndCell( Row currentRow )
    {
      CellRow cellRow = currentRow as CellRow;

      // Only a row that is being edited gets EndEdit; any other row is left as is.
      if( ( cellRow != null ) && ( cellRow.IsBeingEdited ) )
        cellRow.EndEdit();
    }

    /// <summary>
    /// The cell of the column in the row if it can be current; else the next (forward) or
    /// previous one that can; else the row's current cell.
    /// </summary>
    internal Cell GetCurrentableCell( Column column, CellRow row, bool forward )
    {
      Cell current = m_rootGrid.CurrentCell;

      if( ( column == null ) || ( row == null ) )
        return current;

      DetailGrid grid = row.ParentGrid;

      if( grid == null )
        return current;

      // Only paintable columns, in display order. A column that isn't paintable falls back to the
      // current cell.
      ArrayList columns = grid.Columns.GetPaintableColumnsInOrder();
      int start = columns.IndexOf( column );

      if( start < 0 )
        return current;

      // The search starts at the column itself and stops at either end of the list. Example:
      // forward from the last column checks only that column.
      for( int i = start; ( i >= 0 ) && ( i < columns.Count ); i += ( forward ? 1 : -1 ) )
      {
        Cell cell = row.Cells[ ( ( Column )columns[ i ] ).Index ];

        if( ( cell != null ) && ( cell.CanBeCurrent ) )
          return cell;
      }

      return current;
    }

    internal void ResetCurrentColumnToFirstPaintableColumn()
    {
      DetailGrid grid = m_rootGrid.CurrentGrid ?? m_rootGrid;
      ArrayList columns = grid.Columns.GetPaintableColumnsInOrder();
      m_rootGrid.SetCurrentColumn( ( columns.Count > 0 ) ? ( Column )columns[ 0 ] : null, true );
    }

    #endregion

    #region Notifications from the root grid

    internal void OnColumnAddedCore( Column column )
    {
      this.OnColumnAdded( new ColumnAddedEventArgs( column ) );
    }

    internal void OnColumnRemovedCore( Column column )
    {
      this.OnColumnRemoved( new ColumnRemovedEventArgs( column ) );
    }

    internal void OnAddingDataRowCore( DataRow row )
    {
      this.OnAddingDataRow( new AddingDataRowEventArgs( row ) );
    }

    internal void OnInitializingNewDataRowCore( DataRow row )
    {
      this.OnInitializingNewDataRow( new InitializingNewDataRowEventArgs( row ) );
    }

    internal void OnDataRowsChangedCore()
    {
      this.OnDataRowsChanged( EventArgs.Empty );
    }

    internal void OnSortedColumnsChangedCore()
    {
      this.OnSortedColumnsChanged( EventArgs.Empty );
      this.OnSorted( EventArgs.Empty );
    }

    internal void OnGroupAddedCore( Group group, DataRow dataRow )
    {
      this.OnGroupAdded( new GroupAddedEventArgs( group, dataRow ) );
    }

    /// <summary>
    /// The group keys of a data row, one per group template: the values of its GroupBy cells,
    /// which a QueryGroupKeys handler may replace.
    /// </summary>
    internal ArrayList OnQueryGroupKeysCore( DataRow row, Xceed.Grid.Collections.GroupList groupTemplates )
    {
      ArrayList keys = new ArrayList( groupTemplates.Count );

      foreach( Group template in groupTemplates )
      {
        Cell cell = row.Cells[ template.GroupBy ];
        object value = ( cell == null ) ? null : cell.Value;
        // DBNull becomes null, so rows holding DBNull and rows holding null share a group. A
        // missing cell also gives null.
        keys.Add( ( value == DBNull.Value ) ? null : value );
      }

      this.OnQueryGroupKeys( new QueryGroupKeysEventArgs( row, keys ) );
      // The same list the handler saw is returned, so any keys the handler replaced are the ones
      // used.
      return keys;
    }

    internal void OnInitializingDetailGridCore( DetailGrid detailGrid )
    {
      this.OnInitializingDetailGrid( new InitializingDetailGridEventArgs( detailGrid ) );
    }

    internal void OnSelectedRowsChangedCore()
    {
      this.OnSelectedRowsChanged( EventArgs.Empty );
    }

    #endregion

    #region Navigation

    private void MoveToRowOffset( int offset )
    {
      Row row = m_rootGrid.GetNavigableRow( m_rootGrid.CurrentRow, offset );

      // Nothing changes when no row is found or the row found is already current.
      if( ( row != null ) && ( row != m_rootGrid.CurrentRow ) )
        this.CurrentRow = row;
    }

    private int PageRowCount
    {
      get
      {
        int count = ( m_paintManager == null ) ? 0 : m_paintManager.GetVisibleBodyRowCount();
        // One row less than a screen, so a row from the previous page stays in view, and never
        // less than 1. Example: 20 visible rows move 19; with 0 or 1 visible rows, the move is 1.
        return Math.Max( 1, count - 1 );
      }
    }

    private void MoveToNextRow()
    {
      this.MoveToRowOffset( 1 );
    }

    private void MoveToPreviousRow()
    {
      this.MoveToRowOffset( -1 );
    }

    private void MoveToNextRowAndScroll()
    {
      this.MoveToNextRow();
      this.BringCurrentIntoView();
    }

    private void MoveToPreviousRowAndScroll()
    {
      this.MoveToPreviousRow();
      this.BringCurrentIntoView();
    }

    private void MoveToNextPage()
    {
      this.MoveToRowOffset( this.PageRowCount );
    }

    private void MoveToPreviousPage()
    {
      this.MoveToRowOffset( -this.PageRowCount );
    }

    private void MoveToNextPageAndScroll()
    {
      this.MoveToNextPage();
      this.BringCurrentIntoView();
    }

    private void MoveToPreviousPageAndScroll()
    {
      this.MoveToPreviousPage();
      this.BringCurrentIntoView();
    }

    private void MoveToFirstRow()
    {
      this.MoveToFirstRow( GridSection.Current );
    }

    private void MoveToLastRow()
    {
      this.MoveToLastRow( GridSection.Current );
    }

    private void MoveToFirstRow( GridSection gridSection )
    {
      Row row = m_rootGrid.GetNavigableRow( null, 1 );

      if( row != null )
        this.CurrentRow = row;
    }

    private void MoveToLastRow( GridSection gridSection )
    {
      Row row = m_rootGrid.GetNavigableRow( null, -1 );

      if( row != null )
        this.CurrentRow = row;
    }

    private void MoveToFirstRowAndScroll()
    {
      this.MoveToFirstRow( GridSection.Current );
      this.BringCurrentIntoView();
    }

    private void MoveToLastRowAndScroll()
    {
      this.MoveToLastRow( GridSection.Current );
      this.BringCurrentIntoView();
    }

    private void MoveToColumnOffset( int offset, bool scroll )
    {
      CellRow row = m_rootGrid.CurrentRow as CellRow;
      Cell current = m_rootGrid.CurrentCell;

      // Does nothing without a current cell, or when the row does not allow cell navigation.
      if( ( row == null ) || ( current == null ) || ( !row.AllowCellNavigation ) )
        return;

      ArrayList columns = row.ParentGrid.Columns.GetPaintableColumnsInOrder();
      int index = columns.IndexOf( current.ParentColumn );

      if( index < 0 )
        return;

      // int.MinValue and int.MaxValue stand for first and last, which also keeps index + offset
      // from overflowing. Other offsets are clamped. Example: 5 columns, index 3, offset 4 →
      // target 4. The search continues in the direction of the move when the target cell can't be
      // current.
      int target = ( offset == int.MinValue ) ? 0 : ( offset == int.MaxValue ) ? columns.Count - 1 : Math.Max( 0, Math.Min( columns.Count - 1, index + offset ) );
      Cell cell = this.GetCurrentableCell( ( Column )columns[ target ], row, ( target >= index ) );

      if( ( cell != null ) && ( cell != current ) )
        m_rootGrid.SetCurrentCell( cell, true );

      if( scroll )
        this.BringCurrentIntoView();
    }

    private void MoveToNextColumn()
    {
      this.MoveToColumnOffset( 1, false );
    }

    private void MoveToPreviousColumn()
    {
      this.MoveToColumnOffset( -1, false );
    }

    private void MoveToFirstColumn()
    {
      this.MoveToColumnOffset( int.MinValue, false );
    }

    private void MoveToLastColumn()
    {
      this.MoveToColumnOffset( int.MaxValue, false );
    }

    private void MoveToFirstColumnCellAndScroll()
    {
      this.MoveToColumnOffset( int.MinValue, true );
    }

    private void MoveToLastColumnCellAndScroll()
    {
      this.MoveToColumnOffset( int.MaxValue, true );
    }

    private void MoveToNextColumnSidePage()
    {
      // A side page is the visible scrolling columns minus one, at least 1. Example: 6 visible →
      // offset 5.
      this.MoveToColumnOffset( Math.Max( 1, ( m_paintManager == null ) ? 1 : m_paintManager.GetVisibleScrollingColumnCount() - 1 ), true );
    }

    private void MoveToPreviousColumnSidePage()
    {
      this.MoveToColumnOffset( -Math.Max( 1, ( m_paintManager == null ) ? 1 : m_paintManager.GetVisibleScrollingColumnCount() - 1 ), true );
    }

    /// <summary>
    /// Home/End with Control: the first (last) cell of the first (last) row.
    /// </summary>
    private void MoveToFirstCell()
    {
      // The row moves first, because the column move works on the row that is current.
      this.MoveToFirstRow( GridSection.Current );
      this.MoveToFirstColumn();
    }

    private void MoveToLastCell()
    {
      this.MoveToLastRow( GridSection.Current );
      this.MoveToLastColumn();
    }

    private void MoveToFirstCellAndScroll()
    {
      this.MoveToFirstCell();
      this.BringCurrentIntoView();
    }

    private void MoveToLastCellAndScroll()
    {
      this.MoveToLastCell();
      this.BringCurrentIntoView();
    }

    private void BringCurrentIntoView()
    {
      // The current cell is preferred; the row is used only when there is no current cell.
      if( m_rootGrid.CurrentCell != null )
        m_rootGrid.CurrentCell.BringIntoView();
      else if( m_rootGrid.CurrentRow != null )
        m_rootGrid.CurrentRow.BringIntoView();
    }

    #endregion
  }
}
