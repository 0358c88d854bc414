using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace Xceed.Grid
{
  // This class is used internally by BaseCell and derived classes inside the package.
  internal class CellEditorManager
  {
    // 'cell' should never be null.
    // 'cellEditor' should never be null.
    public CellEditorManager( Cell cell, ICellEditor cellEditor )
    {
      if( cell == null )
        throw new System.ArgumentNullException( "cell" );

      if( cellEditor == null )
        throw new System.ArgumentNullException( "cellEditor" );

      m_cell = cell;
      m_cellEditor = cellEditor;
      m_gridControl = cell.GridControl;

      if( m_gridControl == null )
        throw new System.InvalidOperationException( "An attempt was made to edit a cell that does not belong to a grid." );

      // Make sure the cell is visible.
      // There must be a layout cycle between this statement and the next one.
      cell.BringIntoView();

      // Make sure the cell layout has been recalculated.
      if( cell.Bounds.IsEmpty )
        throw new System.InvalidOperationException( "An attempt was made to edit a cell that is not visible." );

      Control editorControl = cellEditor.Control;
      // The editor is taken out of the grid's unused pool while this manager owns it; every
      // failure path and DeactivateControl hands it back.
      m_gridControl.UnregisterUnusedCellEditor( editorControl );

      // Since the editor may get the focus, the user should be able to tab out without pressing the escape key.
      editorControl.TabStop = true;

      // The event is used by derived classes to manipulate their edit mode. It should not occur 
      // when the focus is removed from the editor.
      editorControl.CausesValidation = false;

      // Reparenting a visible, enabled control could show or focus it before it is positioned, so
      // it is hidden and disabled first.
      if( editorControl.Parent != m_gridControl )
      {
        editorControl.Visible = false;
        editorControl.Enabled = false;
        editorControl.Parent = m_gridControl;
      }

      try
      {
        // This method can throw exceptions.
        this.AdjustBounds();

        editorControl.KeyDown += new KeyEventHandler( this.control_KeyDown );
        editorControl.MouseEnter += new EventHandler( this.control_MouseEnter );
        editorControl.MouseLeave +=new EventHandler( this.control_MouseLeave );

        if( editorControl is ComboBox )
          ( ( ComboBox )editorControl ).DropDown += new EventHandler( this.control_DropDown );

        cell.ErrorDescriptionChanged += new EventHandler( this.cell_ErrorDescriptionChanged );

        // This method can throw exceptions.
        cellEditor.ActivateControl( cell );

        // It is fine if the editor is disabled in the cell.
        editorControl.Enabled = true;

        // Make it visible here so that the cellEditor can test the visibility of its internal
        // control to validate that there are no more visible controls other than the active one.
        editorControl.Visible = true;

        // This method can throw exceptions.
        cellEditor.SetControlValue( cell.Value, cell.FormatProvider );

        //If the cell already had the focus, the focus will not have been removed. Ensure the
        //editor gets the focus.
        editorControl.Focus();
      }
      catch( Exception exception )
      {
        //clean up what we may have left hanging

        editorControl.KeyDown -= new KeyEventHandler( this.control_KeyDown );
        editorControl.MouseEnter -= new EventHandler( this.control_MouseEnter );
        editorControl.MouseLeave -= new EventHandler( this.control_MouseLeave );

        if( editorControl is ComboBox )
          ( ( ComboBox )editorControl ).DropDown -= new EventHandler( this.control_DropDown );

        cell.ErrorDescriptionChanged -= new EventHandler( this.cell_ErrorDescriptionChanged );

        editorControl.Visible = false;
        editorControl.Enabled = false;

        // The editor goes back to the pool hidden and disabled, matching its state before
        // activation, and the original exception is kept as the inner exception.
        m_gridControl.RegisterUnusedCellEditor( editorControl );

        throw new GridException( "The cell's editor could not be activated or the current value of the cell cannot be handled by the associated cell editor.", exception );
      }
    }

    public Cell Cell
    {
      get
      {
        return m_cell;
      }
    }

    public ICellEditor CellEditor
    {
      get
      {
        return m_cellEditor;
      }
    }

    public bool ValidateControl()
    {
      if( !this.IsEditing )
        throw new System.InvalidOperationException( "An attempt was made to validate the content of the editor of a cell which is not being edited." );

      bool validated = false;

      try
      {
        Control control = m_cellEditor.Control;

        CancelEventArgs e = new CancelEventArgs();
        // OnValidating is protected, so it is reached by reflection to raise Validating without
        // moving focus; CausesValidation is false on the editor, so focus loss never raises it.
        MethodInfo methodInfo = control.GetType().GetMethod( "OnValidating", BindingFlags.NonPublic | BindingFlags.Instance );
        methodInfo.Invoke( control, new object[] { e } );
        validated = !e.Cancel;
      }
      catch
      {
        // Any failure to reach or run OnValidating, including a null MethodInfo or an exception
        // thrown by a handler, counts as a valid value, so editing is never blocked by the call
        // itself.
        validated = true;
      }

      return validated;
    }

    public void DeactivateControl()
    {
      if( !this.IsEditing )
        throw new System.InvalidOperationException( "An attempt was made to deactivate the editor of a cell which is not being edited." );

      try
      {
        Control control = m_cellEditor.Control;

        // Since the editor control is removed from the focus, it should not be able to initiate a grid's edit mode switch.
        control.CausesValidation = false;

        // DO NOT USE control.Visible to put the Control away. Windows will select another control and the current one 
        // will comeback with the focus. Use Location to put the control away and delay the move of the focus until all
        // events are handled.
        control.Location = new Point( -control.Width - 20, -control.Height - 20 );

        control.TabStop = false;

        control.KeyDown -= new KeyEventHandler( this.control_KeyDown );
        control.MouseEnter -= new EventHandler( this.control_MouseEnter );
        control.MouseLeave -= new EventHandler( this.control_MouseLeave );

        if( control is ComboBox )
          ( ( ComboBox )control ).DropDown -= new EventHandler( this.control_DropDown );

        m_cell.ErrorDescriptionChanged -= new EventHandler( this.cell_ErrorDescriptionChanged );

        // Move the focus if the editor control has it now since the event may come from an in place editor.
        if( m_gridControl.ContainsFocus )
          m_gridControl.Focus();
      }
      finally
      {
        // Runs even if unhooking or moving focus throws, so the editor always returns to the
        // grid's pool and the manager always ends with IsEditing false.
        m_gridControl.RegisterUnusedCellEditor( m_cellEditor.Control );
        // Clearing these fields makes IsEditing false; ValidateControl, DeactivateControl and
        // AdjustBounds then throw, and the event handlers do nothing.
        m_cell = null;
        m_cellEditor = null;
        m_gridControl = null;
      }
    }

    public void AdjustBounds()
    {
      if( !this.IsEditing )
        throw new System.InvalidOperationException( "An attempt was made to adjust the bounds of a cell which is not being edited." );

      Rectangle cellRectangle = m_cell.ClientRectangleToGrid( m_cell.DisplayRectangle );
      Rectangle gridRectangle = m_gridControl.PaintManager.GetGridClientRectangle();

      // Move the editor away if the cell is not visible anymore.
      if( cellRectangle.IsEmpty )
      {
        // Places the editor just off the top-left corner, which keeps it out of sight without
        // hiding it.
        m_cellEditor.Control.Location = new Point( -m_cellEditor.Control.Width, -m_cellEditor.Control.Height );
      }
      else
      {
        // By default, set the position to fit the cell. If parts of the editor is outside the grid's
        // client rectangle, reposition the editor inside the boundaries of the grid.
        Rectangle editorRectangle;

        if( m_cellEditor.InPlace )
        {
          int editorWidth = Math.Max( m_cellEditor.GetFittedWidth(), cellRectangle.Width );
          int editorHeight = Math.Max( m_cellEditor.GetFittedHeight( AutoHeightMode.Minimum ), cellRectangle.Height );

          editorRectangle = new Rectangle( cellRectangle.X, cellRectangle.Y, editorWidth, editorHeight );

          // Right-aligns the editor with the cell. For example, a cell at X=300 with width 80 and
          // an editor 200 wide gives newLeft = 380 - 200 = 180.
          int newLeft = cellRectangle.Right - editorWidth;

          // The editor shifts left only when it overflows the grid's right edge and the shifted
          // position stays right of the grid's left edge; otherwise it keeps overflowing.
          if( ( editorRectangle.Right > gridRectangle.Right ) && ( newLeft > 0 ) )
            editorRectangle.X = newLeft;
        }
        else
        {
          // A non-in-place editor keeps its own size and opens below the cell, so only its
          // location changes.
          editorRectangle = m_cellEditor.Control.Bounds;

          editorRectangle.X = cellRectangle.X;
          editorRectangle.Y = cellRectangle.Y + cellRectangle.Height;

          int newLeft = cellRectangle.Right - editorRectangle.Width;

          if( ( editorRectangle.Right > gridRectangle.Right ) && ( newLeft > 0 ) )
            editorRectangle.X = newLeft;

          // Flips above the cell when the editor would pass the grid's bottom edge and there is
          // room above; for example, a cell top of 150 with an editor 100 high gives newTop 50.
          int newTop = cellRectangle.Top - editorRectangle.Height;

          if( ( editorRectangle.Bottom > gridRectangle.Bottom ) && ( newTop > 0 ) )
            editorRectangle.Y = newTop;
        }

        // Editors implementing ICellEditorPositioning get the final say over the computed
        // rectangle.
        ICellEditorPositioning positioning = m_cellEditor as ICellEditorPositioning;
        if( positioning != null )
          positioning.CalculateEditorBounds( m_cell, ref editorRectangle );

        m_cellEditor.Control.Bounds = editorRectangle;
      }
    }

    private bool IsEditing
    {
      get
      {
        // All three references are set by the constructor and cleared together by
        // DeactivateControl.
        return ( m_cell != null ) && ( m_cellEditor != null ) && ( m_gridControl != null );
      }
    }

    private void control_KeyDown( object sender, KeyEventArgs e )
    {
      // Leaves the key unhandled so the grid and editor still process it, while the cell is
      // scrolled back into view on each keystroke.
      e.Handled = false;
      m_cell.BringIntoView();
    }

    private void control_MouseEnter( object sender, EventArgs e )
    {
      // Error tooltips are driven from the editor only when it covers the cell; the null check
      // covers events that arrive after deactivation.
      if( ( m_cell != null ) && m_cellEditor.InPlace )
        m_cell.SetErrorToolTips( m_cell.ErrorDescription, false );
    }

    private void control_MouseLeave( object sender, EventArgs e )
    {
      if( ( m_cell != null ) && m_cellEditor.InPlace )
        m_cell.DelayedRemoveErrorToolTips();
    }

    private void control_DropDown( object sender, EventArgs e )
    {
      if( ( m_cell != null ) && m_cellEditor.InPlace )
        m_cell.DelayedRemoveErrorToolTips();
    }

    private void cell_ErrorDescriptionChanged( object sender, EventArgs e )
    {
      if( ( m_cell != null ) && ( m_cellEditor != null ) )
        m_cellEditor.ActivateControl( m_cell );
    }

    private Cell m_cell = null;
    private ICellEditor m_cellEditor = null;
    private GridControl m_gridControl = null;
  }
}
