extern alias Extensibility;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class ExtensibilityTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( Extensibility::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void Extensibility_FilterRowHidesTheRowsOfOtherValues()
    {
      Harness.Unlock();
      Control demo = Extensibility::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Extensibility::Xceed.Grid.Samples.FilterRow filterRow = null;

        foreach( Row row in grid.FixedHeaderRows )
          filterRow = filterRow ?? row as Extensibility::Xceed.Grid.Samples.FilterRow;

        Assert.NotNull( filterRow );
        int total = grid.DataRows.Count;
        // With no filter set, every data row is shown.
        Assert.Equal( total, Harness.VisibleDataRows( grid ) );

        filterRow.Cells[ "ShipVia" ].Value = new Extensibility::Xceed.Grid.Samples.FilterKey( Extensibility::Xceed.Grid.Samples.FilterKeyType.TrueValue, 1 );
        Harness.Pump();

        int visible = Harness.VisibleDataRows( grid );
        // The filter must keep at least one row and hide at least one, or it proves nothing.
        Assert.InRange( visible, 1, total - 1 );
        foreach( DataRow row in grid.DataRows )
          Assert.Equal( object.Equals( row.Cells[ "ShipVia" ].Value, 1 ), ( ( GridElement )row ).Visible );

        // AnyKey clears the filter. The count is read with no Pump in between.
        filterRow.Cells[ "ShipVia" ].Value = Extensibility::Xceed.Grid.Samples.FilterKey.AnyKey;
        Assert.Equal( total, Harness.VisibleDataRows( grid ) );
      }
    }

    // The filter row used as its user does: the shipper filter's combo opened on its cell, the
    // next entry picked with the arrow key; only that shipper's orders stay shown.
    [Fact]
    public void Extensibility_FilterComboPicksAShipper()
    {
      Harness.Unlock();
      Control demo = Extensibility::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Extensibility::Xceed.Grid.Samples.FilterRow filterRow = FilterRowOf( grid );
        Cell filter = filterRow.Cells[ "ShipVia" ];

        Rectangle bounds = filter.Bounds;
        Harness.MoveTo( grid, new Point( bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2 ) );
        Harness.Input( "click", 1 );
        // One click at the centre of the cell puts it in edit mode.
        Assert.True( filter.IsBeingEdited );

        // "( any )", then the shippers by name: the first one is Blue Line Express (3).
        WinComboBox combo = Assert.IsAssignableFrom<WinComboBox>( filter.CellEditorControl );
        Assert.Equal( new string[] { "( any )", "Blue Line Express", "Harbour Freight", "Swift Parcel" }, ItemTexts( combo ) );
        // Down moves from "( any )" to the first shipper. LeaveEdit(true) then commits the pick as
        // the cell's value.
        Harness.Input( "key", "Down" );
        filter.LeaveEdit( true );
        Harness.Pump();

        Extensibility::Xceed.Grid.Samples.FilterKey key = Assert.IsType<Extensibility::Xceed.Grid.Samples.FilterKey>( filter.Value );
        Assert.Equal( 3, key.Value );
        // Only the orders shipped by shipper 3 stay visible, 12 of them.
        Assert.Equal( 12, Harness.VisibleDataRows( grid ) );
      }
    }

    // Employees are shown with their photo; the "( any )" entry of the employee filter with the
    // user image, asked by the combo through QueryImage when it paints.
    [Fact]
    public void Extensibility_ShowsEmployeePhotosAndTheAnyImage()
    {
      Harness.Unlock();
      Control demo = Extensibility::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Column employee = grid.Columns[ "EmployeeID" ];
        Assert.Equal( ImageArea.Left, employee.CellViewerManager.ImageArea );
        // The photo is drawn to the left of the text and is looked up from the cell value.
        Assert.NotNull( employee.CellViewerManager.GetImage( grid.DataRows[ 0 ].Cells[ "EmployeeID" ].Value ) );

        Extensibility::Xceed.Grid.Samples.FilterCell filter = ( Extensibility::Xceed.Grid.Samples.FilterCell )FilterRowOf( grid ).Cells[ "EmployeeID" ];
        Assert.NotNull( filter.AnyImage );
        Assert.Same( filter.AnyImage, ( ( Cell )filter ).CellViewerManager.GetImage( Extensibility::Xceed.Grid.Samples.FilterKey.AnyKey ) );

        WinComboBox combo = ( WinComboBox )( ( Cell )filter ).CellEditorManager.TemplateControl;
        Image painted = null;
        // The handler keeps the last image the combo asked for. It stays null if QueryImage is
        // never raised.
        combo.QueryImage += delegate( object sender, QueryImageEventArgs e ) { painted = e.Image; };

        ( ( Cell )filter ).EnterEdit();
        Harness.Pump();
        // The frame is where the item image is drawn, so this paint is what raises QueryImage.
        PrintFrame( combo.TextBoxArea );
        Assert.Same( filter.AnyImage, painted );
        ( ( Cell )filter ).LeaveEdit( false );
      }
    }

    // A country typed in an order joins the country filter's list, and filtering on it shows
    // that order alone.
    [Fact]
    public void Extensibility_EditedValueJoinsTheFilterList()
    {
      Harness.Unlock();
      Control demo = Extensibility::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Extensibility::Xceed.Grid.Samples.FilterRow filterRow = FilterRowOf( grid );
        WinComboBox countries = ( WinComboBox )filterRow.Cells[ "ShipCountry" ].CellEditorManager.TemplateControl;
        // The list is read before the edit, so the later check shows the new value was added.
        Assert.DoesNotContain( "Iceland", ItemTexts( countries ) );

        DataRow order = ( DataRow )grid.DataRows[ 5 ];
        // The row edit is committed, and the filter list picks up the new value.
        order.BeginEdit();
        order.Cells[ "ShipCountry" ].Value = "Iceland";
        order.EndEdit();
        Harness.Pump();

        Assert.Contains( "Iceland", ItemTexts( countries ) );
        filterRow.Cells[ "ShipCountry" ].Value = new Extensibility::Xceed.Grid.Samples.FilterKey( Extensibility::Xceed.Grid.Samples.FilterKeyType.TrueValue, "Iceland" );
        // Row 5 is the only order set to Iceland, so exactly one row stays shown.
        Assert.Equal( 1, Harness.VisibleDataRows( grid ) );
        Assert.True( ( ( GridElement )order ).Visible );
      }
    }

    /// <summary>
    /// Returns the first filter row among the fixed header rows, and throws if there is none.
    /// </summary>
    private static Extensibility::Xceed.Grid.Samples.FilterRow FilterRowOf( GridControl grid )
    {
      foreach( Row row in grid.FixedHeaderRows )
      {
        Extensibility::Xceed.Grid.Samples.FilterRow filterRow = row as Extensibility::Xceed.Grid.Samples.FilterRow;

        if( filterRow != null )
          return filterRow;
      }

      throw new InvalidOperationException( "No filter row." );
    }

    /// <summary>
    /// Paints the control's frame (where the combo draws the item's image) into a bitmap, as
    /// WM_PRINT with PRF_NONCLIENT does: Mono sends no non-client paint.
    /// </summary>
    private static void PrintFrame( Control control )
    {
      // The bitmap matches the control's size, so the frame paint has a target the same size.
      using( Bitmap bitmap = new Bitmap( control.Width, control.Height ) )
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        IntPtr hdc = graphics.GetHdc();

        try
        {
          // The message carries the bitmap's device context and the PRF_NONCLIENT flag described
          // above.
          Message print = Message.Create( control.Handle, 0x0317, hdc, ( IntPtr )0x2 );
          // WndProc is protected, so it is called through reflection so the message is handled at
          // once.
          typeof( Control ).GetMethod( "WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).Invoke( control, new object[] { print } );
        }
        finally
        {
          // Released in finally: the Graphics cannot be used or disposed while its HDC is held.
          graphics.ReleaseHdc( hdc );
        }
      }
    }

    /// <summary>
    /// Reads each item's "Text" entry. An entry that is not a string makes the cast throw.
    /// </summary>
    private static string[] ItemTexts( WinComboBox combo )
    {
      string[] texts = new string[ combo.Items.Count ];

      for( int i = 0; i < texts.Length; i++ )
        texts[ i ] = ( string )combo.Items[ i ][ "Text" ];

      return texts;
    }
  }
}
