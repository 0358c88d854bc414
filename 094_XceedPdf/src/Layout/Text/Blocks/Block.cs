/*
 * Holds the measured width, height and ascent of a piece of laid-out content, all starting at
 * zero. Derived types reach these fields directly.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  public class Block
  {
    internal Block()
    {
      _width  = 0;
      _height = 0;
      _ascent = 0;
    }

    public float Width
    {
      get { return _width; }
      set { _width = value; }
    }

    public float Height
    {
      get { return _height; }
      set { _height = value; }
    }

    internal float Ascent
    {
      get { return _ascent; }
      set { _ascent = value; }
    }

    protected float _width;
    protected float _height;
    protected float _ascent;
  }
} // namespace Xceed.Pdf.Layout.Text.Blocks
