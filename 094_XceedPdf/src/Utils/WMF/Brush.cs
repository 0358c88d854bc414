/*
 * Wraps a brush record. Load reads a style and then, depending on it, a colour or an embedded
 * bitmap, and InternalBrush turns the result into an Xceed.Drawing brush for drawing.
 */
using System;
using Xceed.Drawing;

namespace Xceed.Pdf.Utils.WMF
{
  internal class Brush : Object
  {
    int _style;
    Xceed.Drawing.Color _color;
    Xceed.Drawing.Bitmap _bitmap;

    internal Brush()
    {
      _type = ObjectType.Brush;
      _style = 0;
      _color = Xceed.Drawing.Color.Black;
      _bitmap = null;
    }

    internal int Style
    {
      get
      {
        return _style;
      }
      set
      {
        _style = value;
      }
    }

    internal Xceed.Drawing.Color Color
    {
      get
      {
        return _color;
      }
      set
      {
        _color = value;
      }
    }

    internal Xceed.Drawing.Bitmap Bitmap
    {
      get
      {
        return _bitmap;
      }
      set
      {
        _bitmap = value;
      }
    }

    /// <summary>
    /// A solid style reads its colour; null, hatched, indexed and unknown styles return right after
    /// the style; the pattern styles go on to read a bitmap.
    /// </summary>
    internal override void Load( InputStream stream )
    {
      _style = stream.ReadShort();

      switch( _style )
      {
        case 0: // solid
          {
            _color = stream.ReadColor();
            return;
          }

        case 1: // null
          {
            return;
          }

        case 2: // hatched
          {
            return;
          }

        case 3: // pattern
          {
            break;
          }

        case 4: // indexed
          {
            return;
          }

        case 5: // DIB pattern
          {
            break;
          }

        default:
          {
            return;
          }
      }

      // Two bytes between the style and the bitmap header are skipped before Bitmap.Load reads the
      // header.
      stream.Position += 2;

      Bitmap bitmap = new Bitmap();
      bitmap.Load( stream );
      // If Bitmap.Load found too few bytes for the pixel data, InternalBitmap is still null, and
      // that null is stored here.
      _bitmap = bitmap.InternalBitmap;
      bitmap = null;
    }

    internal Xceed.Drawing.Brush InternalBrush( State state )
    {
      // Only the solid style produces a brush. Null, hatched, pattern and all other styles return
      // null, and a pattern's loaded bitmap is not used here.
      if( _style == Defs.BrushStyle.Null )
      {
        return null;
      }

      Xceed.Drawing.Brush brush = null;

      if( _style == Defs.BrushStyle.Solid )
      {
        brush = new Xceed.Drawing.SolidBrush( _color );
      }

      return brush;
    }

   }
}
