using System;
using System.Drawing;
using Xceed.Grid;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class PaintingTests
  {
    [Fact]
    public void PaintsHeadersCellsGridLinesAndSelection()
    {
      using( GridForm form = new GridForm( 520, 260 ) )
      {
        GridControl grid = form.Grid;
        ColumnManagerRow headers = new ColumnManagerRow();
        grid.FixedHeaderRows.Add( headers );
        grid.DataSource = GridForm.CreateProducts();
        grid.SelectionBackColor = Color.FromArgb( 0, 0, 200 );
        grid.GridLineColor = Color.FromArgb( 200, 0, 0 );
        grid.DataRows[ 3 ].IsSelected = true;

        using( Bitmap bitmap = form.Paint() )
        {
          // The selected row is painted with the selection colour, the others with the grid's.
          Rectangle selected = grid.DataRows[ 3 ].Cells[ "Category" ].Bounds;
          Assert.Equal( Color.FromArgb( 0, 0, 200 ).ToArgb(), bitmap.GetPixel( selected.Right - 4, selected.Top + 2 ).ToArgb() );

          Rectangle other = grid.DataRows[ 2 ].Cells[ "Category" ].Bounds;
          Assert.Equal( grid.BackColor.ToArgb(), bitmap.GetPixel( other.Right - 4, other.Top + 2 ).ToArgb() );

          // Grid lines close each cell on its right and bottom.
          Assert.Equal( Color.FromArgb( 200, 0, 0 ).ToArgb(), bitmap.GetPixel( other.Right - 1, other.Top + 2 ).ToArgb() );
          Assert.Equal( Color.FromArgb( 200, 0, 0 ).ToArgb(), bitmap.GetPixel( other.Left + 2, other.Bottom - 1 ).ToArgb() );

          // The text of a cell and of a header leaves dark pixels in them.
          Assert.True( CountDark( bitmap, other ) > 10 );
          Assert.True( CountDark( bitmap, headers.Cells[ "Category" ].Bounds ) > 10 );

          // Below the last row, only the grid's background.
          Rectangle last = grid.DataRows[ 5 ].Bounds;
          Assert.Equal( 0, CountDark( bitmap, new Rectangle( last.Left, last.Bottom + 2, last.Width - 20, 20 ) ) );
        }
      }
    }

    internal static int CountDark( Bitmap bitmap, Rectangle area )
    {
      int count = 0;

      for( int x = Math.Max( 0, area.Left ); x < Math.Min( bitmap.Width, area.Right ); x++ )
      {
        for( int y = Math.Max( 0, area.Top ); y < Math.Min( bitmap.Height, area.Bottom ); y++ )
        {
          if( bitmap.GetPixel( x, y ).GetBrightness() < 0.3f )
            count++;
        }
      }

      return count;
    }
  }
}
