using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Editors;

namespace Xceed.Grid
{
  /// <summary>
  /// Runs the in-place editing of a root grid: BeginEdit shows the editor control of a cell's
  /// CellEditorManager over the cell (in an EditorContainer) with the cell's value; EndEdit
  /// takes the value back into the cell (when committing and valid) and removes the editor.
  /// The static members pick the default editor of a data type.
  /// </summary>
  internal class CellEditorManagerCore
  {
    public CellEditorManagerCore( MasterGrid rootGrid )
    {
      if( rootGrid == null )
        throw new ArgumentNullException( "rootGrid" );

      m_rootGrid = rootGrid;
    }

    #region Defaults

    internal static readonly Type NullType = typeof( NullClass );

    internal class NullClass
    {
    }

    /// <summary>
    /// With no grid control to ask, the license setting decides.
    /// </summary>
    internal static bool SupportsCellEditorManager( GridControl gridControl )
    {
      if( gridControl != null )
        return gridControl.AllowCellEditorManager;

      return Licenser.AllowCellEditorManager;
    }

    private static bool IsNumeric( Type type )
    {
      return ( type == Xceed.Utils.SystemTypes.ByteType ) || ( type == Xceed.Utils.SystemTypes.DecimalType )
        || ( type == Xceed.Utils.SystemTypes.DoubleType ) || ( type == Xceed.Utils.SystemTypes.Int16Type )
        || ( type == Xceed.Utils.SystemTypes.Int32Type ) || ( type == Xceed.Utils.SystemTypes.Int64Type )
        || ( type == Xceed.Utils.SystemTypes.SByteType ) || ( type == Xceed.Utils.SystemTypes.SingleType )
        || ( type == Xceed.Utils.SystemTypes.UInt16Type ) || ( type == Xceed.Utils.SystemTypes.UInt32Type )
        || ( type == Xceed.Utils.SystemTypes.UInt64Type );
    }

    /// <summary>
    /// A Nullable type maps to its underlying type, so an int? column gets the same editor as an
    /// int column; null stays null.
    /// </summary>
    private static Type Unwrap( Type type )
    {
      if( type == null )
        return null;

      return Nullable.GetUnderlyingType( type ) ?? type;
    }

    /// <summary>
    /// The editor manager a data type gets by default: a check box for booleans, a numeric text
    /// box for numbers, nothing for images, a text box otherwise.
    /// </summary>
    internal static CellEditorManager CreateDefaultCellEditorManager( Type type, GridControl gridControl )
    {
      type = CellEditorManagerCore.Unwrap( type );

      if( type == Xceed.Utils.SystemTypes.BooleanType )
        return new CheckBoxEditor();

      if( CellEditorManagerCore.IsNumeric( type ) )
        return new NumericEditor();

      if( type == Xceed.Utils.SystemTypes.DateTimeType )
        return new DateEditor();

      // Type.IsAssignableFrom returns false for null, so a null type falls through to a text
      // editor, as it does in GetDefaultEditorManagerType.
      if( CellViewerManagerCore.ImageType.IsAssignableFrom( type ) || ( type == CellViewerManagerCore.ByteArrayType ) )
        return null;

      return new TextEditor();
    }

    /// <summary>
    /// Makes the same checks in the same order as CreateDefaultCellEditorManager, so both give the
    /// same editor for a type.
    /// </summary>
    internal static Type GetDefaultEditorManagerType( Type type )
    {
      type = CellEditorManagerCore.Unwrap( type );

      if( type == Xceed.Utils.SystemTypes.BooleanType )
        return typeof( CheckBoxEditor );

      if( CellEditorManagerCore.IsNumeric( type ) )
        return typeof( NumericEditor );

      if( type == Xceed.Utils.SystemTypes.DateTimeType )
        return typeof( DateEditor );

      if( ( type != null ) && ( CellViewerManagerCore.ImageType.IsAssignableFrom( type ) || ( type == CellViewerManagerCore.ByteArrayType ) ) )
        return null;

      return typeof( TextEditor );
    }

    /// <summary>
    /// The default editor built on an ICellEditor control (without the editor managers feature).
    /// </summary>
    internal static CellEditorManager CreateDefaultICellEditorManager( Type type )
    {
      type = CellEditorManagerCore.Unwrap( type );

      if( type == Xceed.Utils.SystemTypes.BooleanType )
        return new CellEditorManager( new GridCheckBox() );

      if( type == Xceed.Utils.SystemTypes.DateTimeType )
        return new DateEditor();

      if( CellViewerManagerCore.ImageType.IsAssignableFrom( type ) || ( type == CellViewerManagerCore.ByteArrayType ) )
        return null;

      return new CellEditorManager( new GridTextBox() );
    }

    internal static Type GetDefaultIEditorManagerType( Type type )
    {
      type = CellEditorManagerCore.Unwrap( type );

      if( ( type != null ) && ( CellViewerManagerCore.ImageType.IsAssignableFrom( type ) || ( type == CellViewerManagerCore.ByteArrayType ) ) )
        return null;

      return typeof( CellEditorManager );
    }

    #endregion

    #region Editing

    /// <summary>
    /// The editor being shown; null when no cell is edited.
    /// </summary>
    public EditorContainer FocusedEditor
    {
      get { return m_editor; }
    }

    /// <summary>
    /// Opens the editor of the cell (the row starts its edit): false when the cell has no editor
    /// or is read-only.
    /// </summary>
    public bool BeginEdit( Cell cell )
    {
      if( cell == null )
        throw new ArgumentNullException( "cell" );

      // Asking again for the cell already being edited returns true; a different cell's edit is
      // committed first.
      if( m_editor != null )
      {
        if( m_editor.Cell == cell )
          return true;

        this.EndEdit( true );
      }

      CellRow row = cell.ParentRow;
      GridControl gridControl = m_rootGrid.InternalGridControl;

      // This check comes after the previous edit is closed, so a refused cell still ends the
      // previous edit.
      if( ( row == null ) || cell.ReadOnly || row.ReadOnly || ( gridControl == null ) )
        return false;

      EnteringEditEventArgs entering = new EnteringEditEventArgs();
      cell.OnEnteringEdit( entering );

      if( entering.Cancel )
        return false;

      // An editor already shown over the cell (display conditions) becomes the edit's.
      EditorContainer displayed = this.GetDisplayedEditor( cell );

      // The shown editor leaves the displayed list and loses its Enter handler, so the next
      // refresh does not remove it. Its appearance is already set, so only its value is set again.
      if( displayed != null )
      {
        this.StopDisplaying( displayed );

        if( !row.IsBeingEdited )
          row.BeginEdit();

        m_editor = displayed;
        m_rootGrid.SetEditingCell( cell );
        displayed.CellEditorManager.SetControlValue( displayed.Control, cell );
        displayed.CellEditorManager.ActivateControl( displayed.Control, cell );

        // Focus is only forced when needed; coming from DisplayedControl_Enter, the control
        // already has it.
        if( !displayed.Control.Focused )
          displayed.Control.Focus();

        cell.Invalidate();
        cell.OnEditEntered( EventArgs.Empty );
        return true;
      }

      CellEditorManager manager = cell.CellEditorManager;

      if( manager == null )
        return false;

      Control control = manager.CreateControl();

      if( control == null )
        return false;

      // The row's edit starts only once a control exists, so a cell without an editor never opens
      // a row edit.
      if( !row.IsBeingEdited )
        row.BeginEdit();

      EditorContainer container = new EditorContainer( gridControl, manager, control, cell );
      // The editor is recorded before it is added and focused, so GetEditorFromControl finds it
      // during those steps.
      m_editor = container;
      m_rootGrid.SetEditingCell( cell );

      gridControl.Controls.Add( container );
      this.PositionEditor( container );

      manager.SetControlAppearance( control, cell );
      manager.SetControlValue( control, cell );
      // The container is shown only after its value is set, then raised above sibling controls
      // such as displayed editors.
      container.Visible = true;
      container.BringToFront();
      manager.ActivateControl( control, cell );
      control.Focus();

      cell.Invalidate();
      cell.OnEditEntered( EventArgs.Empty );
      return true;
    }

    /// <summary>
    /// Closes the editor: with commit, a valid value goes into the cell (an invalid one keeps the
    /// editor open and returns false).
    /// </summary>
    public bool EndEdit( bool commit )
    {
      EditorContainer container = m_editor;

      if( container == null )
        return true;

      Cell cell = container.Cell;
      CellEditorManager manager = container.CellEditorManager;
      Control control = container.Control;

      if( commit )
      {
        // An invalid value changes nothing: the editor stays open.
        if( !manager.Validate( control, cell ) )
          return false;

        object value;
        bool leave = true;

        try
        {
          // A row that does not enforce its columns' data types takes the editor's value as it is.
          CellRow row = cell.ParentRow;
          Type returnDataType = ( ( row == null ) || row.EnforceCellDataTypes ) ? cell.DataType : null;
          // A null type (no enforcement) asks for the value as an object.
          value = manager.GetControlValue( control, cell, returnDataType ?? typeof( object ) );

          LeavingEditEventArgs leaving = new LeavingEditEventArgs( value, true );
          cell.OnLeavingEdit( leaving );
          leave = !leaving.Cancel;

          // The cell is written only when the value differs; object.Equals also handles null on
          // either side.
          if( leave && !object.Equals( value, cell.Value ) )
            cell.Value = value;
        }
        catch( Exception exception )
        {
          // ValidationError decides: close the editor and throw (the default), or keep it open.
          CellValidationErrorEventArgs e = new CellValidationErrorEventArgs( exception );
          cell.OnValidationError( e );

          // With CancelEdit false, the exception is swallowed and the editor stays open.
          if( !e.CancelEdit )
            return false;

          // The editor is cancelled before rethrowing, so no editor is left open; "throw;" keeps
          // the stack trace.
          this.EndEdit( false );
          throw;
        }

        // A handler that cancelled LeavingEdit keeps the editor open, and the value was not
        // written.
        if( !leave )
          return false;
      }
      else
      {
        // On cancel, LeavingEdit carries the cell's current value, and its Cancel is ignored.
        LeavingEditEventArgs leaving = new LeavingEditEventArgs( cell.Value, false );
        cell.OnLeavingEdit( leaving );
      }

      // The editor is cleared before the control is deactivated and removed, so a nested EndEdit
      // during removal returns true at once.
      m_editor = null;
      m_rootGrid.SetEditingCell( null );
      manager.DeactivateControl( control, cell );
      this.RemoveEditor( container );

      GridControl gridControl = m_rootGrid.InternalGridControl;

      // Focus goes back to the grid instead of being lost with the removed control.
      if( ( gridControl != null ) && gridControl.CanFocus )
        gridControl.Focus();

      cell.Invalidate();
      cell.OnEditLeft( new EditLeftEventArgs( commit ) );
      return true;
    }

    private void RemoveEditor( EditorContainer container )
    {
      Control control = container.Control;
      container.Visible = false;

      // The template control serves every edit: it leaves the container before it goes.
      if( control.Parent == container )
        container.Controls.Remove( control );

      if( container.Parent != null )
        container.Parent.Controls.Remove( container );

      container.Dispose();
    }

    public void RemoveAllEditors()
    {
      if( m_editor != null )
        this.EndEdit( false );

      // The loop runs backwards because StopDisplaying removes entries from the list.
      for( int i = m_displayedEditors.Count - 1; i >= 0; i-- )
      {
        EditorContainer container = ( EditorContainer )m_displayedEditors[ i ];
        this.StopDisplaying( container );
        this.RemoveEditor( container );
      }
    }

    public EditorContainer GetEditorFromControl( Control control )
    {
      if( ( m_editor != null ) && ( ( control == m_editor ) || ( control == m_editor.Control ) ) )
        return m_editor;

      foreach( EditorContainer container in m_displayedEditors )
      {
        if( ( control == container ) || ( control == container.Control ) )
          return container;
      }

      return null;
    }

    /// <summary>
    /// Places the open editor over its cell again (after scrolling or a layout change).
    /// </summary>
    public void RefreshEditors( Graphics graphics )
    {
      if( m_editor != null )
        this.PositionEditor( m_editor );

      this.RefreshDisplayedEditors();
    }

    #region Display conditions

    /// <summary>
    /// Shows the editors of the cells that meet their column's CellEditorDisplayConditions
    /// (current cell or row, mouse over the cell or row, always) without editing them, and
    /// removes those of the cells that no longer do. Entering a shown editor edits its cell.
    /// </summary>
    private void RefreshDisplayedEditors()
    {
      GridControl gridControl = m_rootGrid.InternalGridControl;

      // Ignores a nested call while a refresh runs; the flag is cleared in finally, so an
      // exception cannot leave refreshing blocked.
      if( m_refreshingDisplayed || ( gridControl == null ) )
        return;

      m_refreshingDisplayed = true;

      try
      {
        ArrayList wanted = new ArrayList();

        // With display conditions disallowed, nothing is wanted and every displayed editor is
        // removed.
        if( gridControl.AllowCellEditorDisplayConditions )
          this.CollectDisplayedCells( m_rootGrid, gridControl, wanted );

        // The loop runs backwards because entries are removed while it goes.
        for( int i = m_displayedEditors.Count - 1; i >= 0; i-- )
        {
          EditorContainer container = ( EditorContainer )m_displayedEditors[ i ];

          if( !wanted.Contains( container.Cell ) )
          {
            this.StopDisplaying( container );
            this.RemoveEditor( container );
          }
        }

        foreach( Cell cell in wanted )
        {
          EditorContainer container = this.GetDisplayedEditor( cell );

          if( container != null )
          {
            this.PositionEditor( container );
            continue;
          }

          CellEditorManager manager = cell.CellEditorManager;
          Control control = ( manager == null ) ? null : manager.CreateControl();

          // A single-instance control already shown elsewhere serves only there.
          if( ( control == null ) || this.IsControlInUse( control ) )
            continue;

          container = new EditorContainer( gridControl, manager, control, cell );
          m_displayedEditors.Add( container );
          gridControl.Controls.Add( container );
          this.PositionEditor( container );
          manager.SetControlAppearance( control, cell );
          manager.SetControlValue( control, cell );
          // Entering a displayed control turns it into the cell's editor; StopDisplaying removes
          // this handler.
          control.Enter += new EventHandler( this.DisplayedControl_Enter );
        }
      }
      finally
      {
        m_refreshingDisplayed = false;
      }
    }

    private void CollectDisplayedCells( DetailGrid grid, GridControl gridControl, ArrayList cells )
    {
      Rectangle client = gridControl.ClientRectangle;

      foreach( DataRow row in grid.DataRows )
      {
        if( !row.Paintable )
          continue;

        Rectangle rowBounds = row.Bounds;

        // Rows that are not paintable or not on screen show no editors, but their detail grids are
        // still searched below.
        if( !rowBounds.IsEmpty && rowBounds.IntersectsWith( client ) )
        {
          bool rowIsCurrent = ( m_rootGrid.CurrentRow == row );
          bool mouseOverRow = row.IsMouseOver;

          // A row counts as under the mouse when any of its cells is.
          if( !mouseOverRow )
          {
            foreach( Cell cell in row.Cells )
            {
              if( cell.IsMouseOver )
              {
                mouseOverRow = true;
                break;
              }
            }
          }

          foreach( Cell cell in row.Cells )
          {
            Column column = cell.ParentColumn;

            // The editing cell is left out because its editor is m_editor, not a displayed one.
            if( ( column == null ) || !column.Visible || ( cell == m_rootGrid.EditingCell ) || cell.ReadOnly )
              continue;

            CellEditorDisplayConditions conditions = CellEditorManagerCore.GetDisplayConditions( cell );

            if( conditions == CellEditorDisplayConditions.None )
              continue;

            Rectangle bounds = cell.Bounds;

            if( bounds.IsEmpty || !bounds.IntersectsWith( client ) )
              continue;

            // The flags combine: any one satisfied condition is enough.
            if( ( ( conditions & CellEditorDisplayConditions.Always ) != 0 )
              || ( ( ( conditions & CellEditorDisplayConditions.WhenCellIsCurrent ) != 0 ) && ( m_rootGrid.CurrentCell == cell ) )
              || ( ( ( conditions & CellEditorDisplayConditions.WhenRowIsCurrent ) != 0 ) && rowIsCurrent )
              || ( ( ( conditions & CellEditorDisplayConditions.WhenRowIsBeingEdited ) != 0 ) && row.IsBeingEdited )
              || ( ( ( conditions & CellEditorDisplayConditions.WhenCellIsMouseOver ) != 0 ) && cell.IsMouseOver )
              || ( ( ( conditions & CellEditorDisplayConditions.WhenRowIsMouseOver ) != 0 ) && mouseOverRow ) )
            {
              cells.Add( cell );
            }
          }
        }

        if( row.HasDetailGridsCreated )
        {
          foreach( DetailGrid detailGrid in row.DetailGrids )
            this.CollectDisplayedCells( detailGrid, gridControl, cells );
        }
      }
    }

    /// <summary>
    /// The display conditions of a cell: those of its column and those of its grid.
    /// </summary>
    internal static CellEditorDisplayConditions GetDisplayConditions( Cell cell )
    {
      // The column's and the grid's conditions are ORed, so a grid can add conditions but never
      // remove a column's. Column WhenCellIsCurrent plus grid WhenRowIsMouseOver gives both.
      CellEditorDisplayConditions conditions = CellEditorDisplayConditions.None;
      Column column = cell.ParentColumn;

      if( column != null )
        conditions |= column.CellEditorDisplayConditions;

      CellRow row = cell.ParentRow;
      DetailGrid grid = ( row == null ) ? null : row.ParentGrid;

      if( grid != null )
        conditions |= grid.CellEditorDisplayConditions;

      return conditions;
    }

    /// <summary>
    /// There is at most one container per cell, since RefreshDisplayedEditors checks here before
    /// adding.
    /// </summary>
    internal EditorContainer GetDisplayedEditor( Cell cell )
    {
      foreach( EditorContainer container in m_displayedEditors )
      {
        if( container.Cell == cell )
          return container;
      }

      return null;
    }

    internal int DisplayedEditorCount
    {
      get { return m_displayedEditors.Count; }
    }

    private bool IsControlInUse( Control control )
    {
      if( ( m_editor != null ) && ( m_editor.Control == control ) )
        return true;

      foreach( EditorContainer container in m_displayedEditors )
      {
        if( container.Control == control )
          return true;
      }

      return false;
    }

    private void StopDisplaying( EditorContainer container )
    {
      // A new delegate on the same target and method equals the one added, so this removes it.
      container.Control.Enter -= new EventHandler( this.DisplayedControl_Enter );
      m_displayedEditors.Remove( container );
    }

    private void DisplayedControl_Enter( object sender, EventArgs e )
    {
      foreach( EditorContainer container in m_displayedEditors )
      {
        if( container.Control == sender )
        {
          Cell cell = container.Cell;
          // The cell becomes current before its edit begins.
          m_rootGrid.SetCurrentCell( cell, true );
          this.BeginEdit( cell );
          // BeginEdit removes this container from m_displayedEditors, so the loop must stop:
          // continuing over the changed ArrayList would throw.
          return;
        }
      }
    }

    private ArrayList m_displayedEditors = new ArrayList();
    private bool m_refreshingDisplayed; // = false

    #endregion

    private void PositionEditor( EditorContainer container )
    {
      Cell cell = container.Cell;
      Rectangle bounds = cell.Bounds;

      // With no cell bounds, as when the cell is scrolled out, the editor is hidden instead of
      // placed.
      if( bounds.IsEmpty )
      {
        container.Visible = false;
        return;
      }

      Borders borders = cell.Borders;
      // Inset by the borders, with at least 1 pixel each way. A cell 50 wide with borders of 1 on
      // the left and 2 on the right gives X+1 and width 47; width 2 gives 1.
      bounds = new Rectangle( bounds.X + borders.Left, bounds.Y + borders.Top,
        Math.Max( 1, bounds.Width - borders.Left - borders.Right ), Math.Max( 1, bounds.Height - borders.Top - borders.Bottom ) );

      container.Bounds = bounds;

      // Control bounds are relative to the container, starting at (0,0) with its full size.
      Rectangle controlBounds = new Rectangle( Point.Empty, bounds.Size );
      container.CellEditorManager.CalculateEditorBounds( container.Control, cell, ref controlBounds );
      container.Control.Bounds = controlBounds;
      container.Visible = true;
    }

    #endregion

    private MasterGrid m_rootGrid;
    private EditorContainer m_editor; // = null
  }
}
