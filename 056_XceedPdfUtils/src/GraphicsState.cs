/*
 * Holds a set of drawing settings: font, brush, pen, character and word spacing, stroke and
 * non-stroke opacity, and an alternate-fill flag. It only stores values. Setters keep references
 * to the objects they are given, and nothing here checks ranges or applies the settings.
 */
using System.Drawing;

namespace Xceed.Pdf.Utils
{
	public class GraphicsState
	{
    private System.Drawing.Font _font;
    private Brush _brush;
	  private	Pen _pen;
	  private	float _charSpacing;
	  private	float _wordSpacing;
	  private	float _strokeOpacity;
	  private	float _nonstrokeOpacity;
	  private	bool _alternateFill;


	  /// <summary>
	  /// Every field starts empty: objects are null, spacing is zero, the flag is false and both
	  /// opacities are 0.
	  /// </summary>
	  public GraphicsState()
    {
      _font = null;
      _brush = null;
      _pen = null;
      _charSpacing = 0;
      _wordSpacing = 0;
      _strokeOpacity = 0;
      _nonstrokeOpacity = 0;
	    _alternateFill = false;
    }

    public System.Drawing.Font Font
    {
      get
      {
        return( _font );
      }
      set
      {
        _font = value;
      }
    }

		public Brush Brush
    {
      get
      {
        return( _brush );
      }
      set
      {
        _brush = value;
      }
    }

    public Pen Pen
    {
      get
      {
        return( _pen );
      }
      set
      {
        _pen = value;
      }
    }

    public float CharSpacing
    {
      get
      {
        return( _charSpacing );
      }
      set
      {
        _charSpacing = value;
      }
    }

    public float WordSpacing
    {
      get
      {
        return( _wordSpacing );
      }
      set
      {
        _wordSpacing = value;
      }
    }

    public float StrokeOpacity
    {
      get
      {
        return( _strokeOpacity );
      }
      set
      {
        _strokeOpacity = value;
      }
    }

    public float NonstrokeOpacity
    {
      get
      {
        return( _nonstrokeOpacity );
      }
      set
      {
        _nonstrokeOpacity = value;
      }
    }

    public bool AlternateFill
    {
      get
      {
        return( _alternateFill );
      }
      set
      {
        _alternateFill = value;
      }
    }
	}
}
