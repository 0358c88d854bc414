using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// The combo box's "Set items..." dialog (WinComboBoxDesigner's verb, ItemsUIEditor): the combo's items in a grid
  /// with one column per combo column, edited and added through the grid's insertion row. GetChoices writes the rows
  /// back as the combo's items once the dialog is accepted.
  /// </summary>
  internal class ItemsSelector : Form
  {
    public ItemsSelector( ComponentDesigner designer, WinComboBox combo )
    {
      this.Text = "Items";
      this.StartPosition = FormStartPosition.CenterParent;
      this.ShowInTaskbar = false;
      this.MinimizeBox = false;
      this.MaximizeBox = false;
      this.ClientSize = new Size( 400, 300 );

      m_grid = new ItemsSelectorGridControl();
      m_grid.Location = new Point( 8, 8 );
      m_grid.Size = new Size( 384, 246 );
      m_grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

      m_grid.BeginInit();
      foreach( ColumnInfo columnInfo in combo.Columns )
        m_grid.Columns.Add( new Column( columnInfo.Name, columnInfo.DataType ) );

      m_grid.FixedHeaderRows.Add( new ColumnManagerRow() );
      m_grid.FixedHeaderRows.Add( new InsertionRow() );

      foreach( ComboBoxItem item in combo.Items )
      {
        Xceed.Grid.DataRow row = m_grid.DataRows.AddNew();
        for( int i = 0; i < item.ValueCount && i < row.Cells.Count; i++ )
          row.Cells[ i ].Value = item[ i ];
        row.EndEdit();
      }
      m_grid.EndInit();

      Button ok = new Button();
      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      ok.Location = new Point( 236, 264 );
      ok.Size = new Size( 75, 24 );
      ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

      Button cancel = new Button();
      cancel.Text = "Cancel";
      cancel.DialogResult = DialogResult.Cancel;
      cancel.Location = new Point( 317, 264 );
      cancel.Size = new Size( 75, 24 );
      cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

      this.Controls.Add( m_grid );
      this.Controls.Add( ok );
      this.Controls.Add( cancel );
      this.CancelButton = cancel;
    }

    /// <summary>
    /// The grid holding the items, one data row per item.
    /// </summary>
    public GridControl Grid
    {
      get { return m_grid; }
    }

    /// <summary>
    /// Replaces the combo's items with the grid's data rows (a row being edited is ended first).
    /// </summary>
    public void GetChoices( WinComboBox combo )
    {
      CellRow current = m_grid.CurrentRow as CellRow;
      if( ( current != null ) && current.IsBeingEdited )
        current.EndEdit();

      combo.Items.Clear();
      foreach( Xceed.Grid.DataRow row in m_grid.DataRows )
      {
        object[] values = new object[ row.Cells.Count ];
        for( int i = 0; i < values.Length; i++ )
          values[ i ] = row.Cells[ i ].Value;
        combo.Items.Add( values );
      }
    }

    private ItemsSelectorGridControl m_grid;
  }
}
