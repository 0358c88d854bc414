/*
 * Grid control that reports a transparent back colour and draws its parent RoundedPanel's
 * background behind itself before normal grid painting. After the handle exists, every resize
 * stretches the last visible column to fill whatever width the other columns leave. When the
 * current row changes and no cell ends up current, it makes the first cell of that row that can be
 * current the current cell.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Samples;

namespace Xceed.Grid.Samples
{
  public class TOCGridControl : Xceed.Grid.GridControl
  {
    public TOCGridControl()
    {
    }

    /// <summary>
    /// The getter always returns Transparent whatever was set; the setter still stores the value in
    /// the base, and designer serialization is hidden so the stored value is not written out.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public override Color BackColor 
    {
      get 
      {
        return Color.Transparent;
      }
      set 
      {
        base.BackColor = value;
      }
    }

    protected override void OnHandleCreated( EventArgs e ) 
    {
      // Runs before the base handler so column widths are already fitted when the handle is first
      // created.
      this.AdjustColumnWidth();
      base.OnHandleCreated( e );
    }

    protected override void OnResize( EventArgs e ) 
    {
      base.OnResize( e );

      // Resize can fire before a handle exists; the first fit is then left to OnHandleCreated.
      if( this.IsHandleCreated )
        this.AdjustColumnWidth();
    }

    protected override void OnPaint( PaintEventArgs e ) 
    {
      RoundedPanel panel = this.Parent as RoundedPanel;

      if( panel != null )
      {
        // The container isolates the clip and transform changed below, so base.OnPaint draws with
        // the original graphics state.
        System.Drawing.Drawing2D.GraphicsContainer container = e.Graphics.BeginContainer();

        try
        {
          Point location = this.Location;

          e.Graphics.SetClip( e.ClipRectangle, System.Drawing.Drawing2D.CombineMode.Intersect );
          // Shifts drawing into the parent's coordinates: with this control at (10, 20), panel
          // point (10, 20) lands at (0, 0) here, so the panel's background lines up beneath the
          // grid.
          e.Graphics.TranslateTransform( -location.X, -location.Y );
          
          panel.PaintControl( e );
        }
        finally
        {
          e.Graphics.EndContainer( container );
        }
      }

      base.OnPaint( e );
    }

    protected override void OnCurrentCellChanged( EventArgs e ) 
    {
      base.OnCurrentCellChanged( e );

      // If the row holds no cell that can be current, CurrentCell stays null.
      if( base.CurrentCell == null )
      {
        CellRow cellRow = base.CurrentRow as CellRow;

        if( cellRow != null )
        {
          foreach( Cell cell in cellRow.Cells )
          {
            if( cell.CanBeCurrent )
            {
              this.CurrentCell = cell;
              break;
            }
          }
        }
      }
    }

    private void AdjustColumnWidth()
    {
      int count = base.Columns.Count;
      
      if( count == 0 )
        return;

      int width = 0;
      // The last column is found by visible index, while the loop sums the widths of the other
      // columns by collection index.
      Column lastColumn = base.Columns.GetColumnAtVisibleIndex( count - 1 );

      for( int i = 0; i < count; ++i )
      {
        Column column = base.Columns[ i ];

        if( column == lastColumn )
          continue;

        width += column.Width;
      }

      // Example: display width 300 and other columns of 80 and 100 give the last column 120; if
      // the others exceed 300 it is clamped to 0.
      lastColumn.Width = Math.Max( 0, this.DisplayRectangle.Width - width );
    }
  }
}
