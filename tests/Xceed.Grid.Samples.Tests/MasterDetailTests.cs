extern alias MasterDetail;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class MasterDetailTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( MasterDetail::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void MasterDetail_SwitchesItsThreeModes()
    {
      Harness.Unlock();
      DataSet northwind = Harness.Northwind();
      Control demo = MasterDetail::Xceed.Grid.Samples.DemoStarter.GetDemoControl( northwind );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        WinComboBox style = Harness.Find<WinComboBox>( demo, "winComboBoxMasterDetailStyle" );

        // Synchronized: the three shippers, each with its orders, each order with its details.
        Assert.Equal( 3, style.Items.Count );
        // Synchronized is index 0 and is the mode picked at start.
        Assert.Equal( 0, style.SelectedIndex );
        Assert.Equal( 3, grid.DataRows.Count );
        Assert.False( grid.Columns[ "ShipperID" ].Visible );

        System.Data.DataRow shipper = northwind.Tables[ "Shippers" ].Rows[ 0 ];
        System.Data.DataRow[] orders = shipper.GetChildRows( "ShippersOrders" );
        // The first shipper's orders start expanded, while the second shipper's stay collapsed.
        DetailGrid shipperOrders = grid.DataRows[ 0 ].DetailGrids[ 0 ];
        Assert.False( shipperOrders.Collapsed );
        Assert.Equal( "Orders", shipperOrders.Title );
        // There is one detail row per child row through the ShippersOrders relation.
        Assert.Equal( orders.Length, shipperOrders.DataRows.Count );
        Assert.False( shipperOrders.Columns[ "EmployeeID" ].Visible );
        Assert.True( shipperOrders.Columns[ "CustomerID" ].Width > 0 );
        Assert.True( grid.DataRows[ 1 ].DetailGrids[ 0 ].Collapsed );

        // Only the second order's details start expanded; the third order's stay collapsed.
        DetailGrid details = shipperOrders.DataRows[ 1 ].DetailGrids[ 0 ];
        Assert.False( details.Collapsed );
        Assert.Equal( orders[ 1 ].GetChildRows( "OrdersOrderDetails" ).Length, details.DataRows.Count );
        // ProductID is moved to the first visible position.
        Assert.Equal( 0, details.Columns[ "ProductID" ].VisibleIndex );
        Assert.True( shipperOrders.DataRows[ 2 ].DetailGrids[ 0 ].Collapsed );

        // Independent: three tasks, each detail grid with its own columns and rows.
        style.SelectedIndex = 1;
        Harness.Pump();
        Assert.Equal( 3, grid.DataRows.Count );
        // The Independent mode has two fixed header rows and a single detail template shared by
        // the three tasks.
        Assert.Equal( 2, grid.FixedHeaderRows.Count );
        Assert.Single( grid.DetailGridTemplates );

        DetailGrid chores = grid.DataRows[ 0 ].DetailGrids[ 0 ];
        DetailGrid groceries = grid.DataRows[ 1 ].DetailGrids[ 0 ];
        DetailGrid contacts = grid.DataRows[ 2 ].DetailGrids[ 0 ];
        Assert.Equal( 8, chores.Columns.Count );
        Assert.Equal( 2, chores.DataRows.Count );
        Assert.Equal( "Oil change", chores.DataRows[ 0 ].Cells[ "Monday" ].Value );
        Assert.Equal( 3, groceries.Columns.Count );
        Assert.Equal( 3, groceries.DataRows.Count );
        Assert.Equal( 2, contacts.Columns.Count );
        // The column name contains a space, so the lookup needs the exact header text.
        Assert.Equal( "1-800-555-0199", contacts.DataRows[ 1 ].Cells[ "Phone Number" ].Value );

        // The chores rows fit the height of their cells' edit controls.
        DataRow chore = chores.DataRows[ 0 ];
        Assert.Equal( AutoHeightMode.Editor, chore.AutoHeightMode );
        Control editControl = chore.Cells[ "Monday" ].CellEditorManager.TemplateControl;
        Assert.True( chore.Height >= editControl.Height, chore.Height + " < " + editControl.Height );
        // The row height equals the editor fit and is taller than the minimum fit, so the edit
        // controls set it.
        Assert.Equal( chore.GetFittedHeight( AutoHeightMode.Editor ), chore.Height );
        Assert.True( chore.Height > chore.GetFittedHeight( AutoHeightMode.Minimum ) );

        // File system: one row per logical drive ("/" under Linux).
        style.SelectedIndex = 2;
        Harness.Pump();
        // GetLogicalDrives returns only "/" on Linux, so there is one root row there.
        string[] drives = Directory.GetLogicalDrives();
        Assert.Equal( drives.Length, grid.DataRows.Count );
        Assert.Equal( drives[ 0 ], grid.DataRows[ 0 ].Cells[ "Name" ].Value );
        // This mode has no fixed header rows. Detail template 0 lists the folders and template 1
        // lists the files.
        Assert.Empty( grid.FixedHeaderRows );
        Assert.Equal( 2, grid.DetailGridTemplates.Count );
        Assert.True( grid.Columns[ "Name" ].Width > 0 );
      }
    }

    [Fact]
    public void MasterDetail_TreeKeepsThePlusMinusOfAnExpandedFolderWithContents()
    {
      Harness.Unlock();
      Control demo = MasterDetail::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Harness.Find<WinComboBox>( demo, "winComboBoxMasterDetailStyle" ).SelectedIndex = 2;
        Harness.Pump();

        // If no drive matches the temp path's root, drive stays null and the expand below throws.
        string root = Path.GetPathRoot( Path.GetTempPath() );
        DataRow drive = null;

        foreach( DataRow row in grid.DataRows )
        {
          if( ( string )row.Cells[ "Name" ].Value == root )
            drive = row;
        }

        // The root holds folders, so once expanded it keeps its plus/minus to collapse again.
        drive.DetailGrids[ 0 ].Collapsed = false;
        Harness.Pump();
        Assert.True( drive.DetailGrids[ 0 ].DataRows.Count > 0 );
        // The plus/minus must stay True after expanding, so the folder can be collapsed again.
        Assert.Equal( ShowPlusMinus.True, drive.ShowPlusMinus );
      }
    }

    [Fact]
    public void MasterDetail_TreeBrowsesFoldersAndFiles()
    {
      // A unique name per run keeps parallel or repeated runs apart. The finally block removes the
      // folder.
      string folder = Path.Combine( Path.GetTempPath(), "MasterDetailTree" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( Path.Combine( folder, "Sub" ) );
      // File.WriteAllText writes UTF-8 without a BOM, so "12345" is 5 bytes and the FileSize is
      // 5L.
      File.WriteAllText( Path.Combine( folder, "a.txt" ), "12345" );
      File.WriteAllText( Path.Combine( folder, "b.txt" ), "1" );

      try
      {
        Harness.Unlock();
        Control demo = MasterDetail::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

        using( Form form = Harness.Show( demo ) )
        {
          GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
          Harness.Find<WinComboBox>( demo, "winComboBoxMasterDetailStyle" ).SelectedIndex = 2;
          Harness.Pump();

          // Down from the root, one folder level at a time, as the user expands the tree.
          string root = Path.GetPathRoot( folder );
          DataRow row = null;

          foreach( DataRow drive in grid.DataRows )
          {
            if( ( string )drive.Cells[ "Name" ].Value == root )
              row = drive;
          }

          Assert.NotNull( row );

          // The path below the root is split into folder names. Each step expands the current
          // row's folders grid and moves to the child with that name.
          foreach( string name in folder.Substring( root.Length ).Split( new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries ) )
          {
            DetailGrid folders = row.DetailGrids[ 0 ];
            folders.Collapsed = false;
            Harness.Pump();
            row = null;

            foreach( DataRow child in folders.DataRows )
            {
              if( ( string )child.Cells[ "Name" ].Value == name )
                row = child;
            }

            Assert.NotNull( row );
          }

          DetailGrid subFolders = row.DetailGrids[ 0 ];
          DetailGrid files = row.DetailGrids[ 1 ];
          subFolders.Collapsed = false;
          files.Collapsed = false;
          Harness.Pump();

          Assert.Single( subFolders.DataRows );
          Assert.Equal( "Sub", subFolders.DataRows[ 0 ].Cells[ "Name" ].Value );
          Assert.Equal( 2, files.DataRows.Count );
          // The file order is not assumed; a is the index of a.txt and 1 - a is the index of
          // b.txt.
          int a = ( ( string )files.DataRows[ 0 ].Cells[ "Name" ].Value == "a.txt" ) ? 0 : 1;
          Assert.Equal( "a.txt", files.DataRows[ a ].Cells[ "Name" ].Value );
          Assert.Equal( 5L, files.DataRows[ a ].Cells[ "FileSize" ].Value );
          Assert.Equal( "b.txt", files.DataRows[ 1 - a ].Cells[ "Name" ].Value );
          Assert.Equal( File.GetLastWriteTime( Path.Combine( folder, "b.txt" ) ), files.DataRows[ 1 - a ].Cells[ "FileDate" ].Value );

          // An empty folder hides its grids: "Sub" has neither sub-folders nor files.
          DataRow sub = subFolders.DataRows[ 0 ];
          sub.DetailGrids[ 0 ].Collapsed = false;
          sub.DetailGrids[ 1 ].Collapsed = false;
          Harness.Pump();
          Assert.False( sub.DetailGrids[ 0 ].Visible );
          Assert.False( sub.DetailGrids[ 1 ].Visible );
        }
      }
      finally
      {
        // The delete is recursive and runs even when an assert fails.
        Directory.Delete( folder, true );
      }
    }
  }
}
