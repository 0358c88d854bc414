using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xceed.Grid;
using Xceed.Grid.Reporting;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class ErrorAndStyleTests
  {
    [Fact]
    public void ShowsCellAndRowErrorsWithTheirCuesAndDescription()
    {
      using( GridForm form = new GridForm( 520, 260 ) )
      {
        GridControl grid = form.Grid;
        grid.DataSource = GridForm.CreateProducts();
        grid.ErrorBackColor = Color.FromArgb( 250, 10, 10 );
        // The blinking is driven by hand below (TickErrorBlinking), not by its timer.
        grid.ErrorBlinkRate = 600000;

        Cell cell = grid.DataRows[ 1 ].Cells[ "UnitPrice" ];
        cell.ErrorDescription = "The price is too low.";

        using( Bitmap bitmap = form.Paint() )
        {
          Rectangle bounds = cell.Bounds;
          // Two pixels in from the cell's top-left corner lie on the background, clear of the
          // text.
          Assert.Equal( Color.FromArgb( 250, 10, 10 ).ToArgb(), bitmap.GetPixel( bounds.Left + 3, bounds.Top + 2 ).ToArgb() );

          // The row selector of the row in error shows the error icon (a red mark).
          Rectangle selector = grid.DataRows[ 1 ].RowSelector.Bounds;
          Assert.True( CountRed( bitmap, selector ) > 20 );
          Assert.Equal( 0, CountRed( bitmap, grid.DataRows[ 2 ].RowSelector.Bounds ) );
        }

        // Over the cell, the grid shows the description; away from it, nothing.
        Rectangle cellBounds = cell.Bounds;
        grid.DoMouseMove( new MouseEventArgs( MouseButtons.None, 0, cellBounds.Left + 5, cellBounds.Top + 5, 0 ) );
        Assert.Equal( "The price is too low.", grid.ErrorToolTipText );
        Rectangle other = grid.DataRows[ 3 ].Cells[ "ProductName" ].Bounds;
        grid.DoMouseMove( new MouseEventArgs( MouseButtons.None, 0, other.Left + 5, other.Top + 5, 0 ) );
        Assert.Equal( string.Empty, grid.ErrorToolTipText );

        // A new error blinks (CellBlink, RowSelectorBlink by default): the colour and the icon
        // go off and on with the ticks, then stay on.
        Assert.Equal( 2, grid.BlinkingErrorElementCount );
        // The first tick switches both cues off.
        grid.TickErrorBlinking();

        using( Bitmap bitmap = form.Paint() )
        {
          Assert.NotEqual( Color.FromArgb( 250, 10, 10 ).ToArgb(), bitmap.GetPixel( cellBounds.Left + 3, cellBounds.Top + 2 ).ToArgb() );
          Assert.Equal( 0, CountRed( bitmap, grid.DataRows[ 1 ].RowSelector.Bounds ) );
        }

        // Six more ticks, seven in all, end the blinking with both cues left on.
        for( int i = 0; i < 6; i++ )
          grid.TickErrorBlinking();

        Assert.Equal( 0, grid.BlinkingErrorElementCount );

        using( Bitmap bitmap = form.Paint() )
        {
          Assert.Equal( Color.FromArgb( 250, 10, 10 ).ToArgb(), bitmap.GetPixel( cellBounds.Left + 3, cellBounds.Top + 2 ).ToArgb() );
          Assert.True( CountRed( bitmap, grid.DataRows[ 1 ].RowSelector.Bounds ) > 20 );
        }

        // Without CellColor among the error behaviours, only the icon remains.
        grid.ErrorBehaviors = ErrorBehaviors.RowSelectorIcon;

        // Without CellColor, the cell falls back to the grid's BackColor.
        using( Bitmap bitmap = form.Paint() )
          Assert.Equal( grid.BackColor.ToArgb(), bitmap.GetPixel( cellBounds.Left + 3, cellBounds.Top + 2 ).ToArgb() );
      }
    }

    [Fact]
    public void StyleSheetChangesThePaintedColours()
    {
      using( GridForm form = new GridForm( 520, 260 ) )
      {
        GridControl grid = form.Grid;
        ColumnManagerRow headers = new ColumnManagerRow();
        grid.FixedHeaderRows.Add( headers );
        grid.DataSource = GridForm.CreateProducts();

        Rectangle oddRow;
        Color before;

        using( Bitmap bitmap = form.Paint() )
        {
          oddRow = grid.DataRows[ 1 ].Cells[ "Category" ].Bounds;
          // Sampled near the right edge of the cell to stay clear of its text.
          before = bitmap.GetPixel( oddRow.Right - 4, oddRow.Top + 2 );
        }

        grid.ApplyStyleSheet( StyleSheet.Office2007Blue );

        using( Bitmap bitmap = form.Paint() )
        {
          // Alternating data rows, light blue headers and row selector pane.
          Color even = bitmap.GetPixel( grid.DataRows[ 0 ].Cells[ "Category" ].Bounds.Right - 4, oddRow.Top - oddRow.Height + 2 );
          Color odd = bitmap.GetPixel( oddRow.Right - 4, oddRow.Top + 2 );
          Assert.NotEqual( before.ToArgb(), odd.ToArgb() );
          Assert.Equal( Color.FromArgb( 241, 247, 255 ).ToArgb(), odd.ToArgb() );
          Assert.Equal( Color.White.ToArgb(), even.ToArgb() );

          Rectangle selector = grid.DataRows[ 0 ].RowSelector.Bounds;
          // Sampled near the bottom of the selector to stay clear of anything drawn in its middle.
          Assert.Equal( Color.FromArgb( 227, 239, 255 ).ToArgb(), bitmap.GetPixel( selector.Left + 2, selector.Bottom - 3 ).ToArgb() );
        }
      }
    }

    [Fact]
    public void GridStyleSavedToXmlKeepsUnsetSettingsUnset()
    {
      GridStyle style = new GridStyle();
      style.BorderStyle = BorderStyle.FixedSingle;

      XmlSerializer serializer = new XmlSerializer( typeof( GridStyle ) );
      StringWriter writer = new StringWriter();
      serializer.Serialize( writer, style );
      GridStyle loaded = ( GridStyle )serializer.Deserialize( new StringReader( writer.ToString() ) );

      Assert.Equal( BorderStyle.FixedSingle, loaded.BorderStyle );
      Assert.False( loaded.IsClipCurrentCellSelectionDefined );
      Assert.False( loaded.IsShowFocusRectangleDefined );
      Assert.False( loaded.IsOverrideUIStyleDefined );

      // Setting a property to false still marks it as defined, and that survives the round trip.
      style.ShowFocusRectangle = false;
      writer = new StringWriter();
      serializer.Serialize( writer, style );
      loaded = ( GridStyle )serializer.Deserialize( new StringReader( writer.ToString() ) );

      Assert.True( loaded.IsShowFocusRectangleDefined );
      Assert.False( loaded.ShowFocusRectangle );
      Assert.False( loaded.IsClipCurrentCellSelectionDefined );
    }

    [Fact]
    public void ClonedReportStyleKeepsItsOwnRowStyles()
    {
      GridReportStyle style = new GridReportStyle();
      style.DataRows.Add( new RowReportStyle() );

      // The clone gets its own row style collection: adding to it leaves the original at one.
      GridReportStyle clone = ( GridReportStyle )style.Clone();
      clone.DataRows.Add( new RowReportStyle() );

      Assert.Equal( 1, style.DataRowCount );
      Assert.Equal( 2, clone.DataRowCount );
    }

    /// <summary>
    /// The thresholds are looser than a pure red so that shaded pixels of the error icon still
    /// count. The area is clipped to the bitmap.
    /// </summary>
    private static int CountRed( Bitmap bitmap, Rectangle area )
    {
      int count = 0;

      for( int x = Math.Max( 0, area.Left ); x < Math.Min( bitmap.Width, area.Right ); x++ )
        for( int y = Math.Max( 0, area.Top ); y < Math.Min( bitmap.Height, area.Bottom ); y++ )
        {
          Color c = bitmap.GetPixel( x, y );

          if( ( c.R > 150 ) && ( c.G < 80 ) && ( c.B < 80 ) )
            count++;
        }

      return count;
    }
  }
}
