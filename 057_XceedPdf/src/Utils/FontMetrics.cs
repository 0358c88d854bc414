/*
 * Holds three font measurements, ascent, descent and height, as plain floats with no logic. All
 * three start at 0, and only code in this assembly can create an instance or read Descent.
 */
namespace Xceed.Pdf.Utils
{
  	public class FontMetrics
  	{
        	private float _ascent = 0;
        	private float _descent = 0;
        	private float _height = 0;

    		internal FontMetrics( ) : base( )
    		{
      			_ascent = 0;
      			_descent = 0;
      			_height = 0;
    		}

    	public float Ascent
    	{
      		get
      		{
        			return _ascent;
      		}
      		set
      		{
        			_ascent = value;
      		}
    	}

    	internal float Descent
    	{
      		get
      		{
        			return _descent;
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
        			return _height;
      		}
      		set
      		{
        			_height = value;
      		}
    	}
  }
}
