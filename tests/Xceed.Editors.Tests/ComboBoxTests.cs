using System;
using System.Windows.Forms;
using Xunit;

namespace Xceed.Editors.Tests
{
  public class ComboBoxTests
  {
    // The combo box drops down a GridControl: it builds against the reference-only grid bootstrap
    // and runs with the real Xceed.Grid.
    [Fact]
    public void E7_ComboBoxFindsAndSelectsItemsByColumn()
    {
      Harness.Unlock();
      WinComboBox combo = new WinComboBox();
      combo.Width = 200;
      combo.Columns.Add( new ColumnInfo( "Name", typeof( string ) ) );
      combo.Columns.Add( new ColumnInfo( "Code", typeof( int ) ) );
      combo.Items.Add( new ComboBoxItem( new object[] { "Apple", 1 } ) );
      combo.Items.Add( new ComboBoxItem( new object[] { "Banana", 2 } ) );

      using( Form form = Harness.Show( combo ) )
      {
        // Find returns the item index: Code 2 is item 1.
        Assert.Equal( 1, combo.Find( 2, "Code" ) );
        combo.SelectedIndex = 1;
        Assert.Equal( "Banana", combo.SelectedItem[ "Name" ] );
      }
    }

    [Fact]
    public void E7_BoundComboBoxSearchesAndDropsDownItsGrid()
    {
      Harness.Unlock();
      System.Data.DataTable table = new System.Data.DataTable( "Fruits" );
      table.Columns.Add( "Name", typeof( string ) );
      table.Columns.Add( "Code", typeof( int ) );
      table.Rows.Add( "Apple", 1 );
      table.Rows.Add( "Banana", 2 );
      table.Rows.Add( "Cherry", 3 );

      WinComboBox combo = new WinComboBox();
      combo.Width = 200;
      combo.DataSource = table;
      combo.ValueMember = "Code";

      using( Form form = Harness.Show( combo ) )
      {
        Assert.Equal( 3, combo.Items.Count );
        // Contains with a case-insensitive compare finds "ANA" inside Banana, searching from item
        // 0.
        Assert.Equal( 1, combo.Find( "ANA", 0, "Name", WinComboBox.SearchPattern.Contains, CompareType.CaseInsensitive ) );

        combo.SelectedIndex = 2;
        // SelectedValue reads the ValueMember column: Code of item 2, Cherry, is 3.
        Assert.Equal( 3, combo.SelectedValue );

        combo.DroppedDown = true;
        // DoEvents lets the drop-down show before its visibility is read.
        Application.DoEvents();
        Assert.True( combo.DropDownControl.Visible );
        combo.DroppedDown = false;

        // A click on a row of the drop-down grid selects it and closes the list.
        combo.DroppedDown = true;
        Harness.Pump();
        Xceed.Grid.GridControl grid = combo.DropDownControl;
        int x = grid.ClientSize.Width / 2;
        // Scans down one pixel at a time for the first point inside a cell of data row 0; the rows
        // above it are passed over.
        int y = 0;
        while( y < grid.ClientSize.Height )
        {
          Xceed.Grid.DataCell cell = grid.GetVisualGridElementAtPoint( x, y ) as Xceed.Grid.DataCell;
          if( ( cell != null ) && ( ( ( Xceed.Grid.DataRow )cell.ParentRow ).Index == 0 ) )
            break;
          y++;
        }
        // 3 pixels below the first pixel of the cell, so the click lands inside it rather than on
        // its top edge.
        System.Drawing.Point point = grid.PointToScreen( new System.Drawing.Point( x, y + 3 ) );
        Harness.Mouse( "mousemove", point.X, point.Y, "click", 1 );
        Assert.False( combo.DroppedDown );
        // Apple, row 0, has Code 1.
        Assert.Equal( 1, combo.SelectedValue );
      }
    }

    [Fact]
    public void E7_ComboBoxFindSkipsItemsWithNoValueAndSortsColumnsBySortIndex()
    {
      Harness.Unlock();
      WinComboBox combo = new WinComboBox();
      combo.Width = 200;
      ( ( System.ComponentModel.ISupportInitialize )combo ).BeginInit();
      combo.Columns.Add( new ColumnInfo( "Name", typeof( string ), 100, 1, ColumnSortDirection.Ascending ) );
      combo.Columns.Add( new ColumnInfo( "Code", typeof( int ), 100, 0, ColumnSortDirection.Descending ) );
      combo.Items.Add( new ComboBoxItem( new object[] { "Apple", null } ) );
      combo.Items.Add( new ComboBoxItem( new object[] { "Banana", 2 } ) );
      ( ( System.ComponentModel.ISupportInitialize )combo ).EndInit();

      using( Form form = Harness.Show( combo ) )
      {
        // Code (sort index 0) sorts first, then Name.
        Assert.Equal( "Code", combo.DropDownControl.SortedColumns[ 0 ].FieldName );

        // Apple's Code is null, so finding the value 2 must skip it and land on Banana at whatever
        // index sorting gave it.
        int banana = combo.Find( "Banana", 0, "Name", WinComboBox.SearchPattern.StartsWith, CompareType.ExactMatch );
        Assert.Equal( banana, combo.Find( 2, "Code" ) );
        Assert.Equal( banana, combo.Find( 2, 0, "Code" ) );
      }
    }
  }
}
