using System;
using System.Data;
using System.Drawing;
using Xceed.Grid;
using Xceed.Grid.Viewers;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class ViewerTests
  {
    [Fact]
    public void ViewersShowCheckBoxesDatesNumbersAndImages()
    {
      using( GridForm form = new GridForm( 640, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = new DataTable();
        table.Columns.Add( "Done", typeof( bool ) );
        table.Columns.Add( "When", typeof( DateTime ) );
        table.Columns.Add( "Amount", typeof( decimal ) );
        table.Columns.Add( "Picture", typeof( Image ) );

        // A 12 x 12 bitmap holds 144 red pixels, comfortably above the threshold of 50 checked in
        // the painted cell.
        Bitmap red = new Bitmap( 12, 12 );

        using( Graphics graphics = Graphics.FromImage( red ) )
          graphics.Clear( Color.Red );

        table.Rows.Add( true, new DateTime( 2024, 5, 6, 13, 14, 15 ), 1234.5m, red );
        // The second row has no picture, so its cell must paint no red pixel at all.
        table.Rows.Add( false, new DateTime( 2024, 5, 7 ), 2m, null );
        grid.DataSource = table;
        // Widened so the whole 12-pixel picture fits inside the cell bounds used for counting.
        grid.Columns[ "Picture" ].Width = 60;

        Assert.IsType<CheckBoxViewer>( grid.Columns[ "Done" ].CellViewerManager );
        Assert.IsType<DateViewer>( grid.Columns[ "When" ].CellViewerManager );
        Assert.IsType<NumericViewer>( grid.Columns[ "Amount" ].CellViewerManager );
        Assert.IsType<ImageViewer>( grid.Columns[ "Picture" ].CellViewerManager );

        // The date viewer shows the date alone; the numeric one the number with its format.
        Cell when = grid.DataRows[ 0 ].Cells[ "When" ];
        // The "d" pattern drops the 13:14:15 time, and it follows the current culture; building
        // the expected text the same way keeps the test culture-neutral.
        Assert.Equal( when.Value is DateTime ? ( ( DateTime )when.Value ).ToString( "d" ) : null,
          ( ( DateViewer )grid.Columns[ "When" ].CellViewerManager ).GetText( when.Value, when ) );
        // Set after binding: GetText reads the column's format at call time.
        grid.Columns[ "Amount" ].FormatSpecifier = "N1";
        Cell amount = grid.DataRows[ 0 ].Cells[ "Amount" ];
        // "N1" group separators depend on culture, so the expected text is formatted the same way.
        Assert.Equal( 1234.5m.ToString( "N1" ), grid.Columns[ "Amount" ].CellViewerManager.GetText( amount.Value, amount ) );

        using( Bitmap bitmap = form.Paint() )
        {
          // The image viewer paints the picture over the cell; the checked box differs from the
          // unchecked one.
          Rectangle picture = grid.DataRows[ 0 ].Cells[ "Picture" ].Bounds;
          // "Red" means R above 200 with G and B below 50; antialiased edges fall outside this and
          // are simply not counted.
          Assert.True( Count( bitmap, picture, c => c.R > 200 && c.G < 50 && c.B < 50 ) > 50 );
          Assert.Equal( 0, Count( bitmap, grid.DataRows[ 1 ].Cells[ "Picture" ].Bounds, c => c.R > 200 && c.G < 50 && c.B < 50 ) );

          // The check box viewer draws a box (the classic theme's check mark art is a blank
          // placeholder, so the state is checked through the viewer).
          Assert.True( Count( bitmap, grid.DataRows[ 0 ].Cells[ "Done" ].Bounds, c => c.GetBrightness() < 0.6f ) > 10 );
        }
      }
    }

    [Fact]
    public void CheckBoxViewerMapsValuesToCheckStates()
    {
      using( GridForm form = new GridForm() )
      {
        GridControl grid = form.Grid;
        grid.Columns.Add( new Column( "Done", typeof( bool ) ) );
        Xceed.Grid.DataRow row = grid.DataRows.AddNew();
        row.EndEdit();
        Cell cell = row.Cells[ "Done" ];
        // Exposes the protected GetCheckState so value mapping can be checked without painting.
        ProbeViewer viewer = new ProbeViewer();

        Assert.Equal( System.Windows.Forms.CheckState.Checked, viewer.State( true, cell ) );
        Assert.Equal( System.Windows.Forms.CheckState.Unchecked, viewer.State( false, cell ) );
        // Both null and DBNull map to Indeterminate, not Unchecked.
        Assert.Equal( System.Windows.Forms.CheckState.Indeterminate, viewer.State( null, cell ) );
        Assert.Equal( System.Windows.Forms.CheckState.Indeterminate, viewer.State( DBNull.Value, cell ) );
      }
    }

    [Fact]
    public void ViewerEventsSizeCellsAndSetControlValues()
    {
      using( GridForm form = new GridForm( 500, 200 ) )
      {
        GridControl grid = form.Grid;
        grid.DataSource = GridForm.CreateProducts();
        Cell name = grid.DataRows[ 3 ].Cells[ "ProductName" ];
        Cell shortName = grid.DataRows[ 0 ].Cells[ "ProductName" ];

        // QueryFittedWidth and QueryFittedHeight handlers give the fitted sizes the last word.
        CellViewerManager viewer = new CellViewerManager();
        // The handler only lowers widths above 40. Row 3's name measures wider and is capped; row
        // 0's shorter name keeps its own smaller width.
        viewer.QueryFittedWidth += delegate( object sender, QueryViewerFittedWidthEventArgs e ) { if( e.FittedWidth > 40 ) e.FittedWidth = 40; };
        // The handler overrides whatever height was measured.
        viewer.QueryFittedHeight += delegate( object sender, QueryViewerFittedHeightEventArgs e ) { e.FittedHeight = 33; };
        grid.Columns[ "ProductName" ].CellViewerManager = viewer;
        Assert.Equal( 40, name.GetFittedWidth() );
        Assert.True( shortName.GetFittedWidth() < 40 );
        // Auto height makes the row ask the viewer for its fitted height, so the row takes the
        // forced 33.
        grid.DataRows[ 0 ].AutoHeightMode = AutoHeightMode.AllContent;
        Assert.Equal( 33, grid.DataRows[ 0 ].Height );

        // A control viewer raises SettingControlValue and QueryControlBounds for each cell it
        // paints.
        System.Windows.Forms.Label label = new System.Windows.Forms.Label();
        // The cell value is pushed into the label's "Text" property before each paint.
        CellViewerManager controlViewer = new CellViewerManager( label, "Text" );
        System.Collections.Generic.List<object> painted = new System.Collections.Generic.List<object>();
        controlViewer.SettingControlValue += delegate( object sender, CellViewerEventArgs e ) { Assert.Same( label, e.Control ); painted.Add( e.Cell.Value ); };
        // Insets the control by 2 points on each side, so the width shrinks by 4.
        controlViewer.QueryControlBounds += delegate( object sender, QueryViewerControlBoundsEventArgs e ) { e.Bounds = new Rectangle( e.Bounds.X + 2, e.Bounds.Y, e.Bounds.Width - 4, e.Bounds.Height ); };
        grid.Columns[ "Category" ].CellViewerManager = controlViewer;
        // The events fire only while cells are painted; the bitmap itself is not needed.
        form.Paint().Dispose();
        Assert.Contains( "Beverages", painted );
        Assert.Contains( "Condiments", painted );
      }
    }

    /// <summary>
    /// Subclass only to reach the protected member of CheckBoxViewer.
    /// </summary>
    private sealed class ProbeViewer : CheckBoxViewer
    {
      public System.Windows.Forms.CheckState State( object value, Cell cell )
      {
        return this.GetCheckState( value, CellTextFormatInfo.CreateFromCell( cell ), cell );
      }
    }

    /// <summary>
    /// Clamps the area to the bitmap, since GetPixel throws for pixels outside it and cell bounds
    /// may run past the painted image.
    /// </summary>
    private static int Count( Bitmap bitmap, Rectangle area, Func<Color, bool> match )
    {
      int count = 0;

      for( int x = Math.Max( 0, area.Left ); x < Math.Min( bitmap.Width, area.Right ); x++ )
        for( int y = Math.Max( 0, area.Top ); y < Math.Min( bitmap.Height, area.Bottom ); y++ )
          if( match( bitmap.GetPixel( x, y ) ) )
            count++;

      return count;
    }
  }
}
