/*
 * Cell editor that edits a cell's BlockInfo in a PropertyGrid, passing the cell value through the
 * grid's SelectedObject property. Typing never opens it, and it keeps the arrow keys for itself.
 * After each property change it finds the owning GridControl, repaints the current cell and writes
 * a new BlockInfo copy back as the cell's value.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Editors;

namespace Xceed.Grid.Samples
{
  public class BlockEditor : CellEditorManager
  {
    public BlockEditor()
      : this( new PropertyGrid() )
    {
    }

    public BlockEditor( PropertyGrid templateControl )
      : base( templateControl, "SelectedObject", false, false )
    {
      // The handler is attached to the template control passed in here.
      templateControl.PropertyValueChanged += new PropertyValueChangedEventHandler( templateControl_PropertyValueChanged );

    }

    protected override void ActivateControlCore( Control control, Cell cell )
    {
      // Sets colour and size on TemplateControl rather than on the control argument.
      PropertyGrid propertyGrid = this.TemplateControl as PropertyGrid;
      propertyGrid.BackColor = SystemColors.Control;
      propertyGrid.Height = 200;
      propertyGrid.Width = 250;
    }

    protected override void SetControlValueCore( Control control, Cell cell )
    {
      base.SetControlValueCore( control, cell );
    }

    protected override bool IsActivationCharCore( Cell cell, char charCode )
    {
      // Returning false means no typed character opens the editor.
      return false;
    }

    protected override bool IsActivationKeyCore( Cell cell, Keys keyData )
    {
      // Returning false means no key opens the editor.
      return false;
    }

    protected override bool IsInputKeyCore( Control control, Cell cell, Keys keyData )
    {
      // Arrow keys go to the PropertyGrid for navigation instead of moving the grid's current
      // cell.
      if( ( keyData == Keys.Up ) ||
          ( keyData == Keys.Left ) ||
          ( keyData == Keys.Down ) ||
          ( keyData == Keys.Right ) )
      {
        return true;
      }

      return base.IsInputKeyCore( control, cell, keyData );
    }

    private void templateControl_PropertyValueChanged( object s, PropertyValueChangedEventArgs e )
    {
      PropertyGrid propertyGrid = this.TemplateControl as PropertyGrid;

      // Gets the associated gridControl (down by using the parent property control) 
      Control CurrentControl = propertyGrid.Parent;
      GridControl GridCtrl = CurrentControl as GridControl;
      // Walks up the Parent chain because the PropertyGrid may be nested inside other controls of
      // the grid.
      while( ( CurrentControl != null ) && ( GridCtrl == null ) )
      {
        CurrentControl = CurrentControl.Parent;
        GridCtrl = CurrentControl as GridControl;
      }

      if( GridCtrl != null )
      {
        // Fix for the bug were the selection was not updated correctly.
        ( GridCtrl.CurrentCell as VisualGridElement ).Invalidate();
        GridCtrl.Update();
        // Make sure the new value is committed to the underlying data.
        GridCtrl.CurrentCell.Value = new BlockInfo( ( BlockInfo ) propertyGrid.SelectedObject );
      }
    }
  }
}
