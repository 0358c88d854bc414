/*
 * Paints a table cell, a group of content, in three separately called passes: background fill,
 * borders, then child content. Each pass saves the graphics state first and assigns it back at the
 * end. The background and border passes also clip drawing to the cell's box at its view position.
 */
using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Table
{
  public class Cell : Group
  {
    private Table _table;

    internal Cell()
    {
      _table = null;
    }



    #region Public Properties

    public Table Table
    {
      get
      {
        return _table;
      }
      set
      {
        _table = value;
      }
    }

    public int GridSpan
    {
      get;
      set;
    }

    public string VMerge
    {
      get;
      set;
    }

    #endregion

    #region Internal Methods

    internal void DrawBackground( Graphics graphics )
    {
      GraphicsState state = graphics.State;
      // The cell's local origin, converted to view coordinates, anchors both the clip box and the
      // drawing.
      PointF point = ClientToView( 0, 0 );
      float x = point.X;
      float y = point.Y;

      graphics.SaveClip( x, y, _width, _height );

      float nonstrokeOpacity = graphics.NonstrokeOpacity;
      float strokeOpacity = graphics.StrokeOpacity;

      // Turns the back color's alpha byte into a 0 to 1 opacity, so an alpha of 128 gives about
      // 0.5. The saved stroke and nonstroke opacities are put back right after the fill.
      graphics.Opacity( _backColor.A / (float) 0xFF );
      Block.DrawBackground( graphics, x, y, _width, _height, _backColor );
      graphics.Opacity( strokeOpacity, nonstrokeOpacity );

      graphics.RestoreClip();
      graphics.State = state;
    }

    internal void DrawBorders( Graphics graphics )
    {
      GraphicsState state = graphics.State;
      PointF point = ClientToView( 0, 0 );
      float x = point.X;
      float y = point.Y;

      graphics.SaveClip( x, y, _width, _height );

      Block.DrawBorders( graphics, x, y, _width, _height, _borders );

      graphics.RestoreClip();
      graphics.State = state;
    }

    internal void DrawContent( Graphics graphics )
    {
      GraphicsState state = graphics.State;
      int i = 0;
      int count = _content.Size;
      while( i < count )
      {
        _content[ i ].Draw( graphics );
        i++;
      }

      graphics.State = state;
    }

    #endregion
  }
}
