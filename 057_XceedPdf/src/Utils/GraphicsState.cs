/*
 * Records the current drawing settings as plain settable fields with no logic or validation: font,
 * brush, pen, character and word spacing, stroke and non-stroke opacity, and a fill flag.
 */
namespace Xceed.Pdf.Utils
{
	public class GraphicsState
	{
    		private System.Drawing.Font _font = null;
    		private System.Drawing.Brush _brush = null;
    		private System.Drawing.Pen _pen = null;

    		private float _charSpacing = 0;
    		private float _wordSpacing = 0;
    		private float _strokeOpacity = 0;
    		private float _nonstrokeOpacity = 0;
    		private bool _alternateFill = false;

    		/// <summary>
    		/// Both opacities start at 0, not 1, and nothing here clamps or checks any value set
    		/// later.
    		/// </summary>
    		internal GraphicsState( ) : base( )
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

    	/// <summary>
    	/// Font, brush and pen are kept as references, not copies, so changes to those objects show
    	/// through here; this class never disposes them.
    	/// </summary>
    	internal System.Drawing.Font Font
    	{
      		get
      		{
        			return _font;
      		}
      		set
      		{
        			_font = value;
      		}
    	}

    	internal System.Drawing.Brush Brush
    	{
      		get
      		{
        			return _brush;
      		}
      		set
      		{
        			_brush = value;
      		}
    	}

    	internal System.Drawing.Pen Pen
    	{
      		get
      		{
        			return _pen;
      		}
      		set
      		{
        			_pen = value;
      		}
    	}

    	/// <summary>
    	/// Spacing values are stored exactly as given; any unit or scale is decided by the code
    	/// that reads them.
    	/// </summary>
    	internal float CharSpacing
    	{
      		get
      		{
        			return _charSpacing;
      		}
      		set
      		{
        			_charSpacing = value;
      		}
    	}

    	internal float WordSpacing
    	{
      		get
      		{
        			return _wordSpacing;
      		}
      		set
      		{
        			_wordSpacing = value;
      		}
    	}

    	internal float StrokeOpacity
    	{
      		get
      		{
        			return _strokeOpacity;
      		}
      		set
      		{
        			_strokeOpacity = value;
      		}
    	}

    	internal float NonstrokeOpacity
    	{
      		get
      		{
        			return _nonstrokeOpacity;
      		}
      		set
      		{
        			_nonstrokeOpacity = value;
      		}
    	}

    	internal bool AlternateFill
    	{
      		get
      		{
        			return _alternateFill;
      		}
      		set
      		{
        			_alternateFill = value;
      		}
    	}
  	}
}
