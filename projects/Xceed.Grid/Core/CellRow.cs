using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Collections;
using Xceed.Grid.Editors;

namespace Xceed.Grid
{
  /// <summary>
  /// A row made of cells, one per column of its grid. The cells are created on demand from the
  /// cells of the row's template (or by CreateCell). An edit (BeginEdit) keeps the new values in
  /// the cells until EndEdit commits them (to the data source for a bound row) or CancelEdit
  /// drops them.
  /// </summary>
  public abstract partial class CellRow : Row, System.ComponentModel.ISupportInitialize
  {
    protected CellRow()
      : base()
    {
    }

    protected CellRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected CellRow( CellRow template )
      : base( template )
    {
    }

    #region Cells

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public CellList Cells
    {
      get
      {
        // A list made before the row had a grid, still empty, is made again from the columns.
        if( ( m_cells != null ) && ( m_cells.Count == 0 ) && !m_cells.MatchWithColumn && ( this.ParentGrid != null ) )
          m_cells = null;

        if( m_cells == null )
        {
          DetailGrid grid = this.ParentGrid;

          if( grid != null )
          {
            int count = grid.Columns.Count;
            m_cells = new CellList( this, count, true );
            m_cells.MatchWithColumn = true;
            m_cells.FirstUnlinkedCellIndex = count;
          }
          else
          {
            m_cells = new CellList( this, 0 );
          }
        }

        return m_cells;
      }
    }

    internal bool HasCells
    {
      get { return m_cells != null; }
    }

    /// <summary>
    /// The type every cell of the row must have.
    /// </summary>
    protected internal virtual Type CellType
    {
      get { return typeof( Cell ); }
    }

    /// <summary>
    /// Creates the cell of a column when the row has no template cell for it.
    /// </summary>
    protected internal abstract Cell CreateCell( Column parentColumn );

    internal void OnColumnAdded( Column column )
    {
      if( m_cells == null )
        return;

      if( m_cells.MatchWithColumn )
      {
        int unlinked = m_cells.FindUnlinkedColumnIndex( column.FieldName );

        if( unlinked >= m_cells.FirstUnlinkedCellIndex )
        {
          // A cell added for this field before the column existed joins it.
          m_cells.Move( unlinked, column.Index );
          m_cells.FirstUnlinkedCellIndex++;
          Cell cell = m_cells.GetRawItem( column.Index ) as Cell;

          if( cell != null )
            cell.SetParentColumn( column );

          return;
        }

        m_cells.InsertPlaceHolder( column.Index );
      }
    }

    internal void OnColumnRemoved( Column column, int index )
    {
      if( ( m_cells == null ) || ( !m_cells.MatchWithColumn ) || ( index >= m_cells.Count ) )
        return;

      Cell cell = m_cells.GetRawItem( index ) as Cell;

      if( cell != null )
      {
        cell.SetParentColumn( null );
        cell.SetParentRow( null );
      }

      m_cells.InternalRemoveAt( index );

      if( index < m_cells.FirstUnlinkedCellIndex )
        m_cells.FirstUnlinkedCellIndex--;
    }

    #endregion

    internal override GridElementAccessibleObject CreateAccessibilityInstance()
    {
      return new CellRowAccessibleObject( this );
    }

    #region Batch initialization

    public void BeginInit()
    {
      m_batchInitialization++;
    }

    public void EndInit()
    {
      if( m_batchInitialization == 0 )
        throw new InvalidOperationException( "EndInit was called without a matching BeginInit." );

      m_batchInitialization--;
    }

    [Browsable( false )]
    public bool InBatchInitialization
    {
      get { return m_batchInitialization > 0; }
    }

    #endregion

    #region Edit

    [Browsable( false )]
    public bool IsBeingEdited
    {
      get { return m_isBeingEdited; }
    }

    /// <summary>
    /// Starts an edit: the values set from now on stay in the cells until EndEdit.
    /// </summary>
    public virtual void BeginEdit()
    {
      if( m_isBeingEdited )
        return;

      if( this.ReadOnly )
        throw new InvalidOperationException( "An attempt was made to edit a read-only row." );

      m_savedValues = new Hashtable();

      if( m_cells != null )
      {
        for( int i = 0; i < m_cells.Count; i++ )
        {
          Cell cell = m_cells[ i ];
          m_savedValues[ cell ] = new object[] { cell.HasOwnValue, cell.Value };
        }
      }

      m_isBeingEdited = true;
      this.RowSelector.Invalidate();
      this.OnEditBegun( EventArgs.Empty );
    }

    public void EndEdit()
    {
      this.EndEdit( false );
    }

    /// <summary>
    /// Ends the edit and commits the values of the row.
    /// </summary>
    public virtual void EndEdit( bool validateOnly )
    {
      if( !m_isBeingEdited )
        return;

      MasterGrid rootGrid = this.GetRootGrid();

      if( ( rootGrid != null ) && ( rootGrid.EditingCell != null ) && ( rootGrid.EditingCell.ParentRow == this ) )
        rootGrid.CellEditorManagerCore.EndEdit( true );

      // EndingEdit may keep the row in edit.
      CancelEventArgs ending = new CancelEventArgs();
      this.OnEndingEdit( ending );

      if( ending.Cancel )
        return;

      try
      {
        this.CommitEdit();
      }
      catch( Exception exception )
      {
        // ValidationError decides: cancel the edit and throw (the default), or keep editing.
        RowValidationErrorEventArgs e = new RowValidationErrorEventArgs( exception );
        this.OnValidationError( e );

        if( !e.CancelEdit )
          return;

        this.CancelEdit();
        throw;
      }

      m_isBeingEdited = false;
      m_savedValues = null;
      this.RowSelector.Invalidate();
      this.Invalidate();
      this.OnEditEnded( EventArgs.Empty );
    }

    /// <summary>
    /// Ends the edit and puts back the values the cells had when it began.
    /// </summary>
    public virtual void CancelEdit()
    {
      if( !m_isBeingEdited )
        return;

      MasterGrid rootGrid = this.GetRootGrid();

      if( ( rootGrid != null ) && ( rootGrid.EditingCell != null ) && ( rootGrid.EditingCell.ParentRow == this ) )
        rootGrid.CellEditorManagerCore.EndEdit( true );

      Hashtable saved = m_savedValues;
      m_isBeingEdited = false;
      m_savedValues = null;

      this.RestoreValues( saved );
      this.RowSelector.Invalidate();
      this.Invalidate();
      this.OnEditCanceled( EventArgs.Empty );
    }

    /// <summary>
    /// Writes the edited values where they belong; an unbound row keeps them in its cells.
    /// </summary>
    protected virtual void CommitEdit()
    {
    }

    protected virtual void RestoreValues( Hashtable saved )
    {
      if( saved == null )
        return;

      foreach( DictionaryEntry entry in saved )
      {
        Cell cell = ( Cell )entry.Key;
        object[] state = ( object[] )entry.Value;

        if( ( bool )state[ 0 ] )
          cell.Value = state[ 1 ];
        else
          cell.ResetValueToBound();

        cell.Invalidate();
      }
    }

    /// <summary>
    /// A value set outside an edit: a bound row writes it to the data source at once.
    /// </summary>
    internal virtual void CommitCellValue( Cell cell )
    {
    }

    #region Edit events

    public event EventHandler EditBegun
    {
      add { this.AddHandler( CellRow.EditBegunEventKey, value ); }
      remove { this.RemoveHandler( CellRow.EditBegunEventKey, value ); }
    }

    protected virtual void OnEditBegun( EventArgs e )
    {
      this.RaiseEvent( CellRow.EditBegunEventKey, e );
    }

    /// <summary>
    /// Raised by EndEdit before the values are committed; cancelling it keeps the row in edit.
    /// </summary>
    public event CancelEventHandler EndingEdit
    {
      add { this.AddHandler( CellRow.EndingEditEventKey, value ); }
      remove { this.RemoveHandler( CellRow.EndingEditEventKey, value ); }
    }

    protected virtual void OnEndingEdit( CancelEventArgs e )
    {
      this.RaiseEvent( CellRow.EndingEditEventKey, e );
    }

    private static readonly object EndingEditEventKey = new object();

    public event EventHandler EditEnded
    {
      add { this.AddHandler( CellRow.EditEndedEventKey, value ); }
      remove { this.RemoveHandler( CellRow.EditEndedEventKey, value ); }
    }

    protected virtual void OnEditEnded( EventArgs e )
    {
      this.RaiseEvent( CellRow.EditEndedEventKey, e );
    }

    public event EventHandler EditCanceled
    {
      add { this.AddHandler( CellRow.EditCanceledEventKey, value ); }
      remove { this.RemoveHandler( CellRow.EditCanceledEventKey, value ); }
    }

    protected virtual void OnEditCanceled( EventArgs e )
    {
      this.RaiseEvent( CellRow.EditCanceledEventKey, e );
    }

    public event RowValidationErrorEventHandler ValidationError
    {
      add { this.AddHandler( CellRow.ValidationErrorEventKey, value ); }
      remove { this.RemoveHandler( CellRow.ValidationErrorEventKey, value ); }
    }

    protected virtual void OnValidationError( RowValidationErrorEventArgs e )
    {
      this.RaiseEvent( CellRow.ValidationErrorEventKey, e );
    }

    /// <summary>
    /// Raised, with the cell as sender, when the value of one of the row's cells changes.
    /// </summary>
    public event EventHandler CellValueChanged
    {
      add { this.AddHandler( CellRow.CellValueChangedEventKey, value ); }
      remove { this.RemoveHandler( CellRow.CellValueChangedEventKey, value ); }
    }

    private static readonly object EditBegunEventKey = new object();
    private static readonly object EditEndedEventKey = new object();
    private static readonly object EditCanceledEventKey = new object();
    private static readonly object ValidationErrorEventKey = new object();
    private static readonly object CellValueChangedEventKey = new object();

    #endregion

    internal virtual void OnCellValueChanged( Cell cell )
    {
      EventHandler cellValueChanged = this.GetEventHandler( CellRow.CellValueChangedEventKey ) as EventHandler;

      if( cellValueChanged != null )
        cellValueChanged( cell, EventArgs.Empty );

      if( m_cells == null )
        return;

      for( int i = 0; i < m_cells.Count; i++ )
      {
        Cell sibling = m_cells.GetRawItem( i ) as Cell;

        if( ( sibling != null ) && ( sibling != cell ) )
          sibling.OnSiblingValueChanged( EventArgs.Empty );
      }
    }

    #endregion

    #region Behaviour

    [Category( "Behavior" )]
    [Description( "Indicates if the cells of the row can be navigated with the keyboard." )]
    public bool AllowCellNavigation
    {
      get
      {
        object value = this.GetPropertyValue( CellRow.AllowCellNavigationPropertyKey );

        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        MasterGrid rootGrid = this.GetRootGrid();
        return ( rootGrid == null ) || rootGrid.AllowCellNavigation;
      }
      set { this.SetPropertyValue( CellRow.AllowCellNavigationPropertyKey, value ); }
    }

    [Category( "Behavior" )]
    [Description( "Indicates if the values given to the cells are converted to the data type of their column." )]
    public bool EnforceCellDataTypes
    {
      get
      {
        object value = this.GetPropertyValue( CellRow.EnforceCellDataTypesPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( bool )value : true;
      }
      set { this.SetPropertyValue( CellRow.EnforceCellDataTypesPropertyKey, value ); }
    }

    internal int ErrorBlinkingRemaining
    {
      get { return m_errorBlinkingRemaining; }
      set { m_errorBlinkingRemaining = value; }
    }

    [Category( "Data" )]
    [Description( "The description of the error of the row; empty when it has none." )]
    public string ErrorDescription
    {
      get { return m_errorDescription; }
      set
      {
        bool hadError = m_errorDescription.Length > 0;
        m_errorDescription = ( value == null ) ? string.Empty : value;
        this.Invalidate();
        this.RowSelector.Invalidate();

        // A new error blinks the row (RowBlink) and its selector (RowSelectorBlink).
        if( !hadError && ( m_errorDescription.Length > 0 ) )
        {
          GridControl gridControl = this.GridControl;
          MasterGrid rootGrid = this.GetRootGrid();

          if( ( gridControl != null ) && ( rootGrid != null ) )
          {
            if( ( rootGrid.ErrorBehaviors & ErrorBehaviors.RowBlink ) != 0 )
              gridControl.AddBlinkingErrorElement( this );

            if( ( rootGrid.ErrorBehaviors & ErrorBehaviors.RowSelectorBlink ) != 0 )
              gridControl.AddBlinkingErrorElement( this.RowSelector );
          }
        }
      }
    }

    public void ResetErrorDescription()
    {
      this.ErrorDescription = string.Empty;
    }

    /// <summary>
    /// True when the row or one of its cells (already made) has an error description.
    /// </summary>
    internal bool HasError
    {
      get
      {
        if( m_errorDescription.Length > 0 )
          return true;

        return this.GetFirstCellError() != null;
      }
    }

    /// <summary>
    /// The row's error description, else that of its first cell in error; null when none.
    /// </summary>
    internal string GetErrorText()
    {
      if( m_errorDescription.Length > 0 )
        return m_errorDescription;

      Cell cell = this.GetFirstCellError();
      return ( cell == null ) ? null : cell.ErrorDescription;
    }

    private Cell GetFirstCellError()
    {
      if( m_cells == null )
        return null;

      for( int i = 0; i < m_cells.Count; i++ )
      {
        Cell cell = m_cells.GetRawItem( i ) as Cell;

        if( ( cell != null ) && cell.HasError )
          return cell;
      }

      return null;
    }

    /// <summary>
    /// The fitted height of the row: the tallest of its paintable cells.
    /// </summary>
    protected internal override int GetFittedDisplayHeight( AutoHeightMode mode, Graphics graphics, bool printing )
    {
      int height = base.GetFittedDisplayHeight( mode, graphics, printing );
      DetailGrid grid = this.ParentGrid;

      if( ( grid == null ) || ( graphics == null ) )
        return height;

      // VisibleAndInvisibleCells measures all the content of every cell, hidden columns included;
      // Editor fits the height to the cells' editor controls.
      bool allCells = ( mode == AutoHeightMode.VisibleAndInvisibleCells );
      bool allContent = ( mode == AutoHeightMode.AllContent ) || allCells;
      bool editorControls = ( mode == AutoHeightMode.Editor );
      bool fitEditors = this.FitHeightToEditors || editorControls;

      if( !allContent && !fitEditors )
        return height;

      mode = allContent ? AutoHeightMode.AllContent : AutoHeightMode.Minimum;

      foreach( Column column in allCells ? ( IEnumerable )grid.Columns : grid.Columns.GetPaintableColumnsInOrder() )
      {
        Cell cell = this.Cells[ column.Index ];

        if( allContent )
          height = Math.Max( height, cell.GetFittedDisplayHeight( mode, column.Width, graphics, printing ) );

        // The editors' fitted heights count too, so an editor shown over a cell fits in the row.
        CellEditorManager editor = fitEditors ? cell.CellEditorManager : null;

        if( ( editor != null ) && ( editor.TemplateControl != null || editor.CellEditor != null ) )
        {
          Control control = ( editor.CellEditor != null ) ? editor.CellEditor.Control : editor.TemplateControl;
          int editorHeight = editor.GetFittedHeight( control, cell, mode, column.Width, graphics, printing );

          // An editor that proposes no height: in Editor mode, its control's own height.
          if( ( editorHeight <= 0 ) && editorControls && ( control != null ) )
            editorHeight = control.Height;

          if( editorHeight > 0 )
            height = Math.Max( height, editorHeight + cell.Borders.Top + cell.Borders.Bottom );
        }
      }

      return height;
    }

    /// <summary>
    /// With FitHeightToEditors, the fitted height of the row also makes room for the cells'
    /// editors.
    /// </summary>
    [Category( "Layout" )]
    [Description( "Whether the fitted height of the row makes room for the cells' editors." )]
    public bool FitHeightToEditors
    {
      get
      {
        object value = this.GetPropertyValue( CellRow.FitHeightToEditorsPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) && ( bool )value;
      }
      set
      {
        this.SetPropertyValue( CellRow.FitHeightToEditorsPropertyKey, value );
        this.OnLayoutChanged();
      }
    }

    private static readonly object FitHeightToEditorsPropertyKey = new object();

    #endregion

    private static readonly object AllowCellNavigationPropertyKey = new object();
    private static readonly object EnforceCellDataTypesPropertyKey = new object();

    private CellList m_cells; // = null
    private int m_batchInitialization; // = 0
    private bool m_isBeingEdited; // = false
    private Hashtable m_savedValues; // = null
    private int m_errorBlinkingRemaining; // = 0
    private string m_errorDescription = string.Empty;
  }
}
