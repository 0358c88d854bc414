using System;

namespace Xceed.Drawing
{
  /// <summary>
  /// A 32-bit ARGB bitmap to draw pixel by pixel; Image.FromBitmap turns it into an Image.
  /// </summary>
  public class Bitmap : IDisposable
  {
    public Bitmap( int width, int height )
    {
      m_bitmap = new System.Drawing.Bitmap( width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb );
    }

    public int Width { get { return m_bitmap.Width; } }
    public int Height { get { return m_bitmap.Height; } }

    internal System.Drawing.Bitmap InternalBitmap
    {
      get { return m_bitmap; }
    }

    public void SetPixel( int x, int y, Color color )
    {
      m_bitmap.SetPixel( x, y, color.ToSystemColor() );
    }

    public Color GetPixel( int x, int y )
    {
      return Color.FromSystemColor( m_bitmap.GetPixel( x, y ) );
    }

    public void Dispose()
    {
      m_bitmap.Dispose();
    }

    private System.Drawing.Bitmap m_bitmap;
  }
}
