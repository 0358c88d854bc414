/*
 * Holds a font's ascent, descent and height as plain floats, each zero until set. Nothing keeps
 * them consistent with one another or fixes their units or sign.
 */
namespace Xceed.Pdf.Utils
{
  public class FontMetrics
  {
    private float _ascent;
    private float _descent;
    private float _height;

    public FontMetrics()
    {
      _ascent = 0;
      _descent = 0;
      _height = 0;
    }

    public float Ascent
    {
      get
      {
        return( _ascent );
      }
      set
      {
        _ascent = value;
      }
    }

    public float Descent
    {
      get
      {
        return( _descent );
      }
      set
      {
        _descent = value;
      }
    }

    public float Height
    {
      get
      {
        return( _height );
      }
      set
      {
        _height = value;
      }
    }
  }
}
