using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  public class CustomGroupManagerRow : GroupManagerRow
  {
    private CustomUI m_customUI = null;

    public CustomGroupManagerRow( CustomUI customUI )
    {
      m_customUI = customUI;
    }

    public CustomGroupManagerRow()
    {
    }

    public CustomGroupManagerRow( RowSelector rowSelector )
        : base ( rowSelector )
    {
    }

    /// <summary>
    /// Only a CustomGroupManagerRow template passes on its CustomUI; other templates leave it
    /// unset.
    /// </summary>
    protected CustomGroupManagerRow( GroupManagerRow template )
      : base ( template )
    {
      CustomGroupManagerRow CustomGroupManagerRow = template as CustomGroupManagerRow;

      if( CustomGroupManagerRow != null )
      {
        m_customUI = CustomGroupManagerRow.m_customUI;
      }
    }

    protected override Row CreateInstance()
    {
      return new CustomGroupManagerRow( this );
    }

    protected override void PaintBackground( GridPaintEventArgs e )
    {
      // The hatch is drawn only while the option is checked and the row is neither current nor
      // selected. Otherwise the base background keeps the normal highlight.
      if( m_customUI.CheckGroupManagerRow.Checked && !IsCurrent && ( !IsSelected ) )
      {
        Rectangle paintRect = e.DisplayRectangle;

        // The state is saved rather than a container begun: libgdiplus (Mono) paints nothing in a
        // container begun on an already clipped graphics, as the grid's cells are.
        GraphicsState graphicsState = e.Graphics.Save();

        e.Graphics.SetClip( paintRect );

        // Inflate the width so that nothing is painted on the right side.
        paintRect.Width += 5;

        e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
        e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;

        e.Graphics.FillRectangle( new HatchBrush( HatchStyle.DottedDiamond, Color.FromArgb( 231, 247, 246 ), Color.FromArgb( 211, 227, 226 ) ), paintRect );

        e.Graphics.Restore( graphicsState );
      }
      else
        base.PaintBackground( e );
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      // Call the base class first to paint the GroupActivationIndicator
      base.PaintForeground( e );

      // This drawing must follow the base call so the custom icon covers the default one.
      if( m_customUI.CheckExpandGroupButton.Checked )
      {
        // Paint the expand/collapse image over the existing one to hide it.
        if( ParentGroup.Collapsed )
        {
          // A collapsed group shows the expand image and an expanded one shows the collapse image.
          // The 16x16 box is fixed at (1, 0) in the current graphics coordinates, not taken from
          // the display rectangle.
          e.Graphics.DrawImage( StaticImages.ExpandImage, new Rectangle( 1, 0, 16, 16 ) );
        }
        else
        {
          e.Graphics.DrawImage( StaticImages.CollapseImage, new Rectangle( 1, 0, 16, 16 ) );
        }
      }
    }
  }
}
