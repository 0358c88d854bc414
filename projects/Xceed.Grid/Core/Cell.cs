using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Xceed.Grid.Collections;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;

namespace Xceed.Grid
{
  /// <summary>
  /// The intersection of a cell row and a column. Its value is its own in an unbound row; in a
  /// bound data row it is read from the data source until the cell is given a value, and written
  /// back when the row's edit ends. The display follows the cell, its column and its row.
  /// </summary>
  public abstract partial class Cell : VisualGridElement
  {
    protected Cell()
    {
    }

    /// <summary>
    /// Copies the field name, the initialized flag and an own value if there is one; the copy has
    /// no parent row or column and no error.
    /// </summary>
    protected Cell( Cell template )
      : base( template )
    {
      m_fieldName = template.m_fieldName;
      m_initialized = template.m_initialized;

      if( template.m_valueDefined )
      {
        m_value = template.m_value;
        m_valueDefined = true;
      }
    }

    protected Cell( Column parentColumn )
    {
      if( parentColumn == null )
        throw new ArgumentNullException( "parentColumn" );

      m_parentColumn = parentColumn;
      m_fieldName = parentColumn.FieldName;
      m_initialized = true;
    }

    protected internal abstract Cell CreateInstance();

    #region Initialization

    /// <summary>
    /// Gives the cell the field name of its column; a cell added to a row before this waits in
    /// FuturContainingList.
    /// </summary>
    protected void Initialize( string fieldName )
    {
      // A cell is initialized only once, and only with a non-empty field name.
      if( m_initialized )
        throw new InvalidOperationException( "An attempt was made to call Initialize on an already initialized cell." );

      if( string.IsNullOrEmpty( fieldName ) )
        throw new ArgumentException( "A cell cannot be initialized unless it has a field name.", "fieldName" );

      m_fieldName = fieldName;
      m_initialized = true;

      // The pending list is cleared before Add, so the cell never points to a list that already
      // holds it.
      if( m_futurContainingList != null )
      {
        CellList list = m_futurContainingList;
        m_futurContainingList = null;
        list.Add( this );
      }
    }

    internal bool Initialized
    {
      get { return m_initialized; }
    }

    internal CellList FuturContainingList
    {
      get { return m_futurContainingList; }
      set { m_futurContainingList = value; }
    }

    #endregion

    #region Parents

    [Browsable( false )]
    public CellRow ParentRow
    {
      get { return m_parentRow; }
    }

    [Browsable( false )]
    public Column ParentColumn
    {
      get { return m_parentColumn; }
    }

    internal void SetParentRow( CellRow row )
    {
      m_parentRow = row;
    }

    internal void SetParentColumn( Column column )
    {
      m_parentColumn = column;

      // A null column leaves the field name as it was.
      if( column != null )
        m_fieldName = column.FieldName;
    }

    public override DetailGrid ParentGrid
    {
      get { return ( m_parentRow == null ) ? null : m_parentRow.ParentGrid; }
    }

    public override GridElement AmbientParent
    {
      get { return m_parentRow; }
    }

    public override void BringIntoView()
    {
      GridControl grid = this.GridControl;

      if( grid != null )
        grid.PaintManager.BringCellIntoView( this );
    }

    internal override bool GetPaintableAssumingParentIsPaintable()
    {
      // Only a cell whose column has a paint index (a displayed column) can paint.
      return ( m_parentColumn != null ) && ( m_parentColumn.PaintIndex >= 0 ) && base.GetPaintableAssumingParentIsPaintable();
    }

    /// <summary>
    /// A cell is read-only when its column or its row is.
    /// </summary>
    protected override bool AmbientReadOnly
    {
      get
      {
        if( ( m_parentColumn != null ) && m_parentColumn.ReadOnly )
          return true;

        return base.AmbientReadOnly;
      }
    }

    [Browsable( false )]
    public string FieldName
    {
      get { return m_fieldName; }
    }

    [Browsable( false )]
    public Type DataType
    {
      get { return ( m_parentColumn == null ) ? typeof( object ) : m_parentColumn.DataType; }
    }

    #endregion

    #region Value

    [Category( "Data" )]
    [Description( "The value of the cell." )]
    public object Value
    {
      get { return this.GetValue(); }
      set { this.SetValue( value ); }
    }

    /// <summary>
    /// The cell's own value if it has one, else the bound field of its data row.
    /// </summary>
    protected virtual object GetValue()
    {
      if( m_valueDefined )
        return m_value;

      object boundValue;

      if( this.TryGetBoundValue( out boundValue ) )
        return boundValue;

      // Here m_value is null: every path that clears m_valueDefined also clears it.
      return m_value;
    }

    protected virtual void SetValue( object value )
    {
      if( value == DBNull.Value )
        value = null;

      Type dataType = this.DataType;
      CellRow row = m_parentRow;

      if( ( value != null ) && ( dataType != null ) && ( dataType != typeof( object ) ) && ( !dataType.IsInstanceOfType( value ) ) )
      {
        // A row that does not enforce data types keeps the value in its given type.
        if( ( row == null ) || row.EnforceCellDataTypes )
        {
          // Convert.ChangeType cannot target Nullable<T>, so an int? column converts to int; "12"
          // becomes 12. A failed conversion throws before anything is stored.
          Type targetType = Nullable.GetUnderlyingType( dataType ) ?? dataType;
          value = Convert.ChangeType( value, targetType, this.FormatProvider ?? CultureInfo.CurrentCulture );
        }
      }

      // The old value is read before storing, so a bound field counts in the comparison.
      object oldValue = this.GetValue();
      m_value = value;
      m_valueDefined = true;
      this.KeepAlive();

      // An equal value is still kept as the cell's own, but nothing is committed and ValueChanged
      // is not raised.
      if( object.Equals( oldValue, value ) )
        return;

      // Outside an edit, a bound row writes the value through at once.
      if( ( row != null ) && ( !row.IsBeingEdited ) )
        row.CommitCellValue( this );

      this.InvokeOnValueChanged( true );
    }

    private bool TryGetBoundValue( out object value )
    {
      value = null;
      DataRow row = m_parentRow as DataRow;

      // A value is bound only for a data row and a data-bound column, both with a data index, in a
      // grid whose data manager is bound.
      if( ( row == null ) || ( row.DataIndex < 0 ) || !( m_parentColumn is DataBoundColumn ) || ( m_parentColumn.DataIndex < 0 ) )
        return false;

      DetailGrid grid = row.ParentGrid;

      if( ( grid == null ) || ( !grid.DataManager.Bound ) )
        return false;

      value = grid.DataManager.GetFieldValue( row.DataIndex, m_parentColumn.DataIndex );
      return true;
    }

    /// <summary>
    /// Forgets the cell's own value so it reads the bound field again.
    /// </summary>
    internal void ResetValueToBound()
    {
      DataRow row = m_parentRow as DataRow;

      // An unbound cell keeps its value, since it has no field to fall back on.
      if( ( row != null ) && ( row.DataIndex >= 0 ) && ( m_parentColumn is DataBoundColumn ) && ( m_parentColumn.DataIndex >= 0 ) )
      {
        m_value = null;
        m_valueDefined = false;
      }
    }

    /// <summary>
    /// A cell that holds something of its own (a value, a setting, an error) is kept: with cell
    /// virtualization, the cells of a row are otherwise held weakly and made again when needed.
    /// </summary>
    internal override void OnPropertyValueSet()
    {
      this.KeepAlive();
    }

    private void KeepAlive()
    {
      // Nothing to do before the row has created its cells or when the cell is not in them.
      if( ( m_parentRow == null ) || !m_parentRow.HasCells )
        return;

      CellList cells = m_parentRow.Cells;
      int index = cells.IndexOf( this );

      if( index >= 0 )
        cells.PromoteToStrongRef( index );
    }

    /// <summary>
    /// Drops the cell's own value without raising ValueChanged.
    /// </summary>
    internal void SetValueSilently( object value )
    {
      m_value = value;
      // Setting null marks the cell as having no own value, so a bound cell reads its field again;
      // nothing is committed and no cell is kept alive.
      m_valueDefined = ( value != null );
    }

    internal bool HasOwnValue
    {
      get { return m_valueDefined; }
    }

    public event EventHandler ValueChanged
    {
      add { this.AddHandler( Cell.ValueChangedEventKey, value ); }
      remove { this.RemoveHandler( Cell.ValueChangedEventKey, value ); }
    }

    protected virtual void OnValueChanged( EventArgs e )
    {
      this.RaiseEvent( Cell.ValueChangedEventKey, e );
    }

    #region Edit events

    public event EnteringEditEventHandler EnteringEdit
    {
      add { this.AddHandler( Cell.EnteringEditEventKey, value ); }
      remove { this.RemoveHandler( Cell.EnteringEditEventKey, value ); }
    }

    protected internal virtual void OnEnteringEdit( EnteringEditEventArgs e )
    {
      this.RaiseEvent( Cell.EnteringEditEventKey, e );
    }

    public event EventHandler EditEntered
    {
      add { this.AddHandler( Cell.EditEnteredEventKey, value ); }
      remove { this.RemoveHandler( Cell.EditEnteredEventKey, value ); }
    }

    protected internal virtual void OnEditEntered( EventArgs e )
    {
      this.RaiseEvent( Cell.EditEnteredEventKey, e );
    }

    public event LeavingEditEventHandler LeavingEdit
    {
      add { this.AddHandler( Cell.LeavingEditEventKey, value ); }
      remove { this.RemoveHandler( Cell.LeavingEditEventKey, value ); }
    }

    protected internal virtual void OnLeavingEdit( LeavingEditEventArgs e )
    {
      this.RaiseEvent( Cell.LeavingEditEventKey, e );
    }

    public event EditLeftEventHandler EditLeft
    {
      add { this.AddHandler( Cell.EditLeftEventKey, value ); }
      remove { this.RemoveHandler( Cell.EditLeftEventKey, value ); }
    }

    protected internal virtual void OnEditLeft( EditLeftEventArgs e )
    {
      this.RaiseEvent( Cell.EditLeftEventKey, e );
    }

    public event CellValidationErrorEventHandler ValidationError
    {
      add { this.AddHandler( Cell.ValidationErrorEventKey, value ); }
      remove { this.RemoveHandler( Cell.ValidationErrorEventKey, value ); }
    }

    protected internal virtual void OnValidationError( CellValidationErrorEventArgs e )
    {
      this.RaiseEvent( Cell.ValidationErrorEventKey, e );
    }

    /// <summary>
    /// The control of the cell's editor while it is shown (edited or by display conditions);
    /// null otherwise.
    /// </summary>
    [Browsable( false )]
    public Control CellEditorControl
    {
      get
      {
        MasterGrid rootGrid = this.GetRootGrid();

        if( rootGrid == null )
          return null;

        CellEditorManagerCore core = rootGrid.CellEditorManagerCore;
        EditorContainer container = ( ( core.FocusedEditor != null ) && ( core.FocusedEditor.Cell == this ) ) ? core.FocusedEditor : core.GetDisplayedEditor( this );
        return ( container == null ) ? null : container.Control;
      }
    }

    public void ResetErrorDescription()
    {
      this.ErrorDescription = string.Empty;
    }

    private static readonly object EnteringEditEventKey = new object();
    private static readonly object EditEnteredEventKey = new object();
    private static readonly object LeavingEditEventKey = new object();
    private static readonly object EditLeftEventKey = new object();
    private static readonly object ValidationErrorEventKey = new object();

    #endregion

    internal void InvokeOnValueChanged( bool notifySiblings )
    {
      this.OnValueChanged( EventArgs.Empty );

      if( notifySiblings && ( m_parentRow != null ) )
        m_parentRow.OnCellValueChanged( this );

      this.Invalidate();
    }

    /// <summary>
    /// Called when another cell of the row changed its value.
    /// </summary>
    protected internal virtual void OnSiblingValueChanged( EventArgs e )
    {
    }

    #endregion

    #region Format

    [Category( "Data" )]
    public IFormatProvider FormatProvider
    {
      get
      {
        object value = this.GetPropertyValue( Cell.FormatProviderPropertyKey );

        // The sentinel tells "never set" apart from a null that was set; only the former falls
        // back to the column.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( IFormatProvider )value;

        return ( m_parentColumn == null ) ? null : m_parentColumn.FormatProvider;
      }
      set { this.SetPropertyValue( Cell.FormatProviderPropertyKey, value ); this.Invalidate(); }
    }

    [Category( "Data" )]
    public string FormatSpecifier
    {
      get
      {
        object value = this.GetPropertyValue( Cell.FormatSpecifierPropertyKey );

        if( value != GridElementBase.PropertyNotSetObject )
          return ( string )value;

        return ( m_parentColumn == null ) ? string.Empty : m_parentColumn.FormatSpecifier;
      }
      set { this.SetPropertyValue( Cell.FormatSpecifierPropertyKey, value ?? string.Empty ); this.Invalidate(); }
    }

    [Category( "Data" )]
    public string NullText
    {
      get
      {
        object value = this.GetPropertyValue( Cell.NullTextPropertyKey );

        if( value != GridElementBase.PropertyNotSetObject )
          return ( string )value;

        return ( m_parentColumn == null ) ? string.Empty : m_parentColumn.NullText;
      }
      set { this.SetPropertyValue( Cell.NullTextPropertyKey, value ?? string.Empty ); this.Invalidate(); }
    }

    [Category( "Data" )]
    public object NullValue
    {
      get
      {
        object value = this.GetPropertyValue( Cell.NullValuePropertyKey );

        if( value != GridElementBase.PropertyNotSetObject )
          return value;

        return ( m_parentColumn == null ) ? null : m_parentColumn.NullValue;
      }
      set { this.SetPropertyValue( Cell.NullValuePropertyKey, value ); this.Invalidate(); }
    }

    /// <summary>
    /// The text the cell shows: its value formatted with its format specifier and provider, the
    /// null text for a null value.
    /// </summary>
    protected internal virtual string GetDisplayTextCore()
    {
      // A viewer shows the value its own way (a combo viewer: the text of the matching item).
      CellViewerManager viewer = this.CellViewerManager;

      if( viewer != null )
        return viewer.GetText( this.Value, this );

      return VisualGridElement.FormatValue( this.Value, CellTextFormatInfo.CreateFromCell( this ) );
    }

    [Browsable( false )]
    public string GetDisplayText()
    {
      return this.GetDisplayTextCore();
    }

    #endregion

    #region Viewers and editors

    [Category( "Behavior" )]
    public CellViewerManager CellViewerManager
    {
      get
      {
        object value = this.GetPropertyValue( Cell.CellViewerManagerPropertyKey );

        if( value != GridElementBase.PropertyNotSetObject )
          return ( CellViewerManager )value;

        // A type that reports the manager as not ambient gets null instead of its column's
        // manager.
        if( !this.IsCellViewerManagerAmbient )
          return null;

        return ( m_parentColumn == null ) ? null : m_parentColumn.CellViewerManager;
      }
      set { this.SetPropertyValue( Cell.CellViewerManagerPropertyKey, value ); this.Invalidate(); }
    }

    public virtual bool IsCellViewerManagerAmbient
    {
      get { return !this.IsPropertyDefined( Cell.CellViewerManagerPropertyKey ); }
    }

    [Browsable( false )]
    public ICellViewer CellViewer
    {
      get
      {
        // A cell whose viewer is not ambient always uses its default viewer.
        if( !this.IsCellViewerAmbient )
          return this.DefaultCellViewer;

        CellViewerManager manager = this.CellViewerManager;
        return ( manager == null ) ? this.DefaultCellViewer : manager.CellViewer;
      }
    }

    protected virtual ICellViewer DefaultCellViewer
    {
      get { return null; }
    }

    public virtual bool IsCellViewerAmbient
    {
      get { return true; }
    }

    [Category( "Behavior" )]
    public CellEditorManager CellEditorManager
    {
      get
      {
        object value = this.GetPropertyValue( Cell.CellEditorManagerPropertyKey );

        if( value != GridElementBase.PropertyNotSetObject )
          return ( CellEditorManager )value;

        return ( m_parentColumn == null ) ? null : m_parentColumn.CellEditorManager;
      }
      set { this.SetPropertyValue( Cell.CellEditorManagerPropertyKey, value ); }
    }

    #endregion

    #region State

    [Category( "Behavior" )]
    public bool CanBeCurrent
    {
      get
      {
        object value = this.GetPropertyValue( Cell.CanBeCurrentPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( bool )value : this.DefaultCanBeCurrent;
      }
      set { this.SetPropertyValue( Cell.CanBeCurrentPropertyKey, value ); }
    }

    protected virtual bool DefaultCanBeCurrent
    {
      get { return true; }
    }

    [Browsable( false )]
    public bool IsCurrent
    {
      get
      {
        MasterGrid rootGrid = this.GetRootGrid();
        return ( rootGrid != null ) && ( rootGrid.CurrentCell == this );
      }
    }

    [Browsable( false )]
    public bool IsBeingEdited
    {
      get
      {
        MasterGrid rootGrid = this.GetRootGrid();
        return ( rootGrid != null ) && ( rootGrid.EditingCell == this );
      }
    }

    internal int ErrorBlinkingRemaining
    {
      get { return m_errorBlinkingRemaining; }
      set { m_errorBlinkingRemaining = value; }
    }

    [Category( "Data" )]
    [Description( "The description of the error of the cell; empty when it has none." )]
    public string ErrorDescription
    {
      get { return m_errorDescription; }
      set
      {
        bool hadError = this.HasError;
        m_errorDescription = ( value == null ) ? string.Empty : value;
        this.KeepAlive();
        this.Invalidate();

        if( m_parentRow != null )
          m_parentRow.RowSelector.Invalidate();

        // A new error blinks the cell (CellBlink) and the row selector (RowSelectorBlink).
        if( !hadError && this.HasError )
        {
          GridControl gridControl = this.GridControl;
          MasterGrid rootGrid = this.GetRootGrid();

          if( ( gridControl != null ) && ( rootGrid != null ) )
          {
            if( ( rootGrid.ErrorBehaviors & ErrorBehaviors.CellBlink ) != 0 )
              gridControl.AddBlinkingErrorElement( this );

            if( ( m_parentRow != null ) && ( ( rootGrid.ErrorBehaviors & ErrorBehaviors.RowSelectorBlink ) != 0 ) )
              gridControl.AddBlinkingErrorElement( m_parentRow.RowSelector );
          }
        }
      }
    }

    internal bool HasError
    {
      get { return m_errorDescription.Length > 0; }
    }

    /// <summary>
    /// The style the cell paints with: its own, turned to the selection or error colours of its
    /// grid when its row is selected or the cell is in error.
    /// </summary>
    internal StatelessVisualGridElementStyle GetMergedDisplayVisualStyle()
    {
      return PaintManager.GetMergedDisplayVisualStyle( this, this.GetCurrentVisualState() );
    }

    internal VisualGridElementState GetCurrentVisualState()
    {
      MasterGrid errorGrid = this.GetRootGrid();
      // Without a root grid, an error colours only the cell.
      ErrorBehaviors behaviors = ( errorGrid == null ) ? ErrorBehaviors.CellColor : errorGrid.ErrorBehaviors;

      // An error colours the cell (CellColor) or its whole row (RowColor); while blinking, the
      // colour is off every other tick.
      if( this.HasError && ( ( behaviors & ErrorBehaviors.CellColor ) != 0 ) && !GridControl.IsErrorBlinkHidden( m_errorBlinkingRemaining ) )
        return VisualGridElementState.Error;

      if( ( m_parentRow != null ) && m_parentRow.HasError && ( ( behaviors & ErrorBehaviors.RowColor ) != 0 )
        && !GridControl.IsErrorBlinkHidden( m_parentRow.ErrorBlinkingRemaining ) )
        return VisualGridElementState.Error;

      Row row = m_parentRow;

      if( ( row != null ) && row.IsSelected )
      {
        MasterGrid rootGrid = this.GetRootGrid();
        GridControl gridControl = this.GridControl;

        // In an unfocused grid a selected row shows the inactive selection, or nothing when
        // HideSelection is set.
        if( ( gridControl != null ) && ( !gridControl.ContainsFocus ) )
        {
          if( ( rootGrid != null ) && rootGrid.HideSelection )
            return VisualGridElementState.None;

          return VisualGridElementState.InactiveSelection;
        }

        return VisualGridElementState.Selection;
      }

      return VisualGridElementState.None;
    }

    #endregion

    #region Fitting

    protected internal virtual int GetFittedDisplayWidth( AutoWidthMode mode, Graphics graphics, bool printing )
    {
      string text = this.GetDisplayTextCore() ?? string.Empty;
      // Empty text is measured as a space, so the width still has a height-bearing base; 37.2 px
      // of text gives 38 plus both margins.
      SizeF size = graphics.MeasureString( text.Length == 0 ? " " : text, this.Font );
      int width = ( int )Math.Ceiling( size.Width ) + 2 * GridControl.CellTextMargin;

      // The viewer's QueryFittedWidth handlers have the last word.
      CellViewerManager viewer = this.CellViewerManager;
      return ( viewer == null ) ? width : viewer.GetFittedWidth( this, mode, graphics, printing, width );
    }

    protected internal virtual int GetFittedDisplayHeight( AutoHeightMode mode, int cellDisplayWidth, Graphics graphics, bool printing )
    {
      string text = this.GetDisplayTextCore() ?? string.Empty;
      int height;

      // Wrapped text is measured only for AllContent with word wrap and a known width; otherwise
      // one line of the font, plus 4 px in both cases.
      if( ( mode == AutoHeightMode.AllContent ) && this.WordWrap && ( cellDisplayWidth > 0 ) )
        height = ( int )Math.Ceiling( graphics.MeasureString( text.Length == 0 ? " " : text, this.Font, cellDisplayWidth ).Height ) + 4;
      else
        height = ( int )Math.Ceiling( this.Font.GetHeight( graphics ) ) + 4;

      CellViewerManager viewer = this.CellViewerManager;
      return ( viewer == null ) ? height : viewer.GetFittedHeight( this, mode, cellDisplayWidth, graphics, printing, height );
    }

    public int GetFittedWidth()
    {
      // A 1x1 bitmap supplies a Graphics for measuring outside painting.
      using( Bitmap bitmap = new Bitmap( 1, 1 ) )
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        return this.GetFittedDisplayWidth( AutoWidthMode.AllContent, graphics, false );
      }
    }

    public int GetFittedHeight( AutoHeightMode mode )
    {
      using( Bitmap bitmap = new Bitmap( 1, 1 ) )
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        return this.GetFittedDisplayHeight( mode, ( this.ParentColumn == null ) ? 0 : this.ParentColumn.Width, graphics, false );
      }
    }

    #endregion

    #region Editing

    /// <summary>
    /// Makes the cell current and opens its editor (its row starts its edit).
    /// </summary>
    public void EnterEdit()
    {
      MasterGrid rootGrid = this.GetRootGrid();

      if( rootGrid == null )
        throw new InvalidOperationException( "An attempt was made to edit a cell that does not belong to a grid." );

      // Editing the same cell again is a no-op; otherwise the cell becomes current first, and a
      // refused BeginEdit throws.
      if( rootGrid.EditingCell == this )
        return;

      if( rootGrid.CurrentCell != this )
        rootGrid.SetCurrentCell( this, true );

      if( !rootGrid.CellEditorManagerCore.BeginEdit( this ) )
        throw new InvalidOperationException( "The cell cannot be edited: it is read-only or has no cell editor." );
    }

    /// <summary>
    /// Closes the cell's editor: with commit, its value goes into the cell.
    /// </summary>
    public void LeaveEdit( bool commit )
    {
      MasterGrid rootGrid = this.GetRootGrid();

      // Does nothing unless this cell is the one being edited; a failed EndEdit throws.
      if( ( rootGrid == null ) || ( rootGrid.EditingCell != this ) )
        return;

      if( !rootGrid.CellEditorManagerCore.EndEdit( commit ) )
        throw new GridValidationException( "The value of the cell editor is not valid." );
    }

    /// <summary>
    /// An activation key of the cell's editor (F2, Enter...) opens it.
    /// </summary>
    protected internal override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );

      if( e.Handled || this.IsBeingEdited )
        return;

      CellEditorManager manager = this.CellEditorManager;

      if( ( manager != null ) && !this.ReadOnly && manager.IsActivationKey( this, e.KeyData ) )
      {
        this.EnterEdit();
        e.Handled = true;
      }
    }

    /// <summary>
    /// A character that activates the cell's editor opens it and is typed into it.
    /// </summary>
    protected internal override void OnKeyPress( KeyPressEventArgs e )
    {
      base.OnKeyPress( e );

      // Control characters (Backspace, Enter) never open the editor.
      if( e.Handled || this.IsBeingEdited || char.IsControl( e.KeyChar ) )
        return;

      CellEditorManager manager = this.CellEditorManager;

      if( ( manager == null ) || this.ReadOnly || !manager.IsActivationChar( this, e.KeyChar ) )
        return;

      this.EnterEdit();
      e.Handled = true;

      MasterGrid rootGrid = this.GetRootGrid();
      EditorContainer editor = ( rootGrid == null ) ? null : rootGrid.CellEditorManagerCore.FocusedEditor;
      // The text box is either the editor control itself or the text area inside a WinTextBoxBase.
      TextBoxBase textBox = ( editor == null ) ? null : ( editor.Control as TextBoxBase ) ?? ( ( editor.Control is Xceed.Editors.WinTextBoxBase ) ? ( ( Xceed.Editors.WinTextBoxBase )editor.Control ).TextBoxArea : null );

      if( textBox != null )
      {
        // The character is typed over the editor's text, so that its own key handling (a combo's search) sees it.
        textBox.SelectAll();
        Message message = Message.Create( textBox.Handle, 0x0102 /* WM_CHAR */, ( IntPtr )e.KeyChar, IntPtr.Zero );
        textBox.WindowTarget.OnMessage( ref message );
      }
    }

    /// <summary>
    /// A double click opens the editor (a single click when the grid edits on single click).
    /// </summary>
    protected internal override void OnDoubleClick( EventArgs e )
    {
      base.OnDoubleClick( e );

      if( !this.IsBeingEdited && !this.ReadOnly && ( this.CellEditorManager != null ) && this.CanBeCurrent )
        this.EnterEdit();
    }

    protected internal override void OnClick( EventArgs e )
    {
      base.OnClick( e );

      MasterGrid rootGrid = this.GetRootGrid();

      // A single click edits only when the grid edits on single click or the editor shows on mouse
      // click.
      if( ( rootGrid != null ) && ( rootGrid.SingleClickEdit || ( ( CellEditorManagerCore.GetDisplayConditions( this ) & CellEditorDisplayConditions.MouseClick ) != 0 ) ) && !this.IsBeingEdited && !this.ReadOnly && ( this.CellEditorManager != null ) && this.CanBeCurrent )
        this.EnterEdit();
    }

    #endregion

    #region Painting and mouse

    /// <summary>
    /// The viewer paints the value when there is one; else the display text is drawn.
    /// </summary>
    protected internal override void PaintForeground( GridPaintEventArgs e )
    {
      ICellViewer viewer = this.CellViewer;

      // A viewer that returns true has painted the value, and no text is drawn.
      if( ( viewer != null ) && viewer.PaintCellValue( e, this ) )
        return;

      string text = this.GetDisplayTextCore();

      if( string.IsNullOrEmpty( text ) )
        return;

      StatelessVisualGridElementStyle style = e.DisplayVisualStyle;
      HorizontalAlignment hAlign = style.HorizontalAlignment;

      if( ( hAlign == HorizontalAlignment.Default ) || ( hAlign == HorizontalAlignment.Inherit ) )
        hAlign = this.GetDefaultHorizontalAlignment();

      Rectangle rect = e.DisplayRectangle;
      // Margins apply only horizontally.
      rect.Inflate( -GridControl.CellTextMargin, 0 );

      using( Brush brush = new SolidBrush( style.ForeColor ) )
      using( StringFormat format = this.GetStringFormat( hAlign, style.VerticalAlignment, style.WordWrap, style.ClipPartialLine, style.Trimming ) )
      {
        e.Graphics.DrawString( text, style.Font, brush, rect, format );
      }
    }

    /// <summary>
    /// Over a cell in error, the grid shows its description (CellToolTip).
    /// </summary>
    protected internal override void OnMouseEnter( EventArgs e )
    {
      base.OnMouseEnter( e );

      GridControl grid = this.GridControl;
      MasterGrid rootGrid = this.GetRootGrid();

      if( ( grid != null ) && ( rootGrid != null ) && this.HasError && ( ( rootGrid.ErrorBehaviors & ErrorBehaviors.CellToolTip ) != 0 ) )
        grid.SetErrorToolTip( this.ErrorDescription );
    }

    protected internal override void OnMouseLeave( EventArgs e )
    {
      base.OnMouseLeave( e );

      GridControl grid = this.GridControl;

      // The tooltip is cleared on leaving, whether or not the cell had an error.
      if( grid != null )
        grid.SetErrorToolTip( string.Empty );
    }

    /// <summary>
    /// A click makes the cell current (with its row).
    /// </summary>
    protected internal override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      MasterGrid rootGrid = this.GetRootGrid();

      if( ( rootGrid == null ) || ( e.Button != MouseButtons.Left ) )
        return;

      // The current row is read before the move, so the selection can be updated from where it
      // was.
      Row oldCurrentRow = rootGrid.CurrentRow;

      if( this.CanBeCurrent && ( m_parentRow != null ) && m_parentRow.CanBeCurrent )
      {
        rootGrid.SetCurrentCell( this, true );
        rootGrid.RefreshSelectionAfterMove( Control.ModifierKeys, Keys.None, oldCurrentRow );
      }
      else if( ( m_parentRow != null ) && m_parentRow.CanBeCurrent )
      {
        m_parentRow.OnMouseDown( e );
      }
    }

    #endregion

    #region Accessibility

    protected virtual string DefaultAccessibleDefaultActionDescription
    {
      get { return string.Empty; }
    }

    protected virtual string DefaultAccessibleDescription
    {
      get { return string.Empty; }
    }

    internal string AccessibleDefaultActionDescription
    {
      get { return this.DefaultAccessibleDefaultActionDescription; }
    }

    internal string AccessibleDescription
    {
      get { return this.DefaultAccessibleDescription; }
    }

    internal override GridElementAccessibleObject CreateAccessibilityInstance()
    {
      return new CellAccessibleObject( this );
    }

    #endregion

    private static readonly object ValueChangedEventKey = new object();
    private static readonly object FormatProviderPropertyKey = new object();
    private static readonly object FormatSpecifierPropertyKey = new object();
    private static readonly object NullTextPropertyKey = new object();
    private static readonly object NullValuePropertyKey = new object();
    private static readonly object CellViewerManagerPropertyKey = new object();
    private static readonly object CellEditorManagerPropertyKey = new object();
    private static readonly object CanBeCurrentPropertyKey = new object();

    private CellRow m_parentRow; // = null
    private Column m_parentColumn; // = null
    private string m_fieldName = string.Empty;
    private bool m_initialized; // = false
    private CellList m_futurContainingList; // = null
    private object m_value; // = null
    private bool m_valueDefined; // = false
    private int m_errorBlinkingRemaining; // = 0
    private string m_errorDescription = string.Empty;
  }
}
