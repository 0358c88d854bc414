using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Data cell with a hatched background while the data-row option is checked.
  /// </summary>
  public class CustomDataCell : DataCell
  {
    private CustomUI m_customUI;

    public CustomDataCell( CustomUI customUI )
    {
      m_customUI = customUI;
    }

    public CustomDataCell()
    {
    }

    protected internal CustomDataCell( CustomUI customUI, Column parentColumn )
      : base ( parentColumn )
    {
      m_customUI = customUI;
    }

    /// <summary>
    /// The template may be a plain DataCell; then no CustomUI is copied.
    /// </summary>
    protected internal CustomDataCell( DataCell template )
      : base ( template )
    {
      CustomDataCell customDataCell = template as CustomDataCell;

      if( customDataCell != null )
      {
        m_customUI = customDataCell.m_customUI;
      }
    }

    protected override Cell CreateInstance()
    {
      return new CustomDataCell( this );
    }

    protected override void PaintBackground( GridPaintEventArgs e )
    {
      // A current cell or a cell in a selected row keeps the base painting, so its highlight still
      // shows.
      if( m_customUI.CheckDataRows.Checked && !IsCurrent && !ParentRow.IsSelected )
      {
        Rectangle cellPaintRect = e.DisplayRectangle;

        // The state is saved rather than a container begun: libgdiplus (Mono) paints nothing in a
        // container begun on an already clipped graphics, as the grid's cells are.
        GraphicsState graphicsState = e.Graphics.Save();

        e.Graphics.SetClip( cellPaintRect );

        // Inflate the width so that nothing is painted on the right side.
        cellPaintRect.Width += 5;

        e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
        e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;

        // The hatch foreground is a partly transparent gray (alpha 180) over the cell's own
        // BackColor.
        e.Graphics.FillRectangle( new HatchBrush( HatchStyle.DottedDiamond, Color.FromArgb( 180, 132, 132, 132 ), this.BackColor ), cellPaintRect );

        e.Graphics.Restore( graphicsState );
      }
      else
      {
        base.PaintBackground( e );
      }
    }
  }
}
