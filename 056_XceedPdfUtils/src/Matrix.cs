/*
 * Stores six transform values in the order the constructor and Values take them: XScale, Rotate,
 * Skew, YScale, XPos, YPos. It does no arithmetic. Values overwrites all six at once, like the
 * six-argument constructor. The default constructor sets all six to zero, which is not the
 * identity; the identity needs XScale and YScale of 1.
 */
namespace Xceed.Pdf.Utils
{
	public class Matrix
	{
		private float _xScale;
		private float _rotate;
		private float _skew;
		private float _yScale;
		private float _xPos;
		private float _yPos;


	  public Matrix()
    {
	    _xScale = 0;
	    _rotate = 0;
	    _skew = 0;
	    _yScale = 0;
	    _xPos = 0;
	    _yPos = 0;
    }
    
    public Matrix( float xScale, float rotate, float skew, float yScale, float xPos, float yPos )
    {
      _xScale = xScale;
      _rotate = rotate;
      _skew = skew;
      _yScale = yScale;
      _xPos = xPos;
      _yPos = yPos;
    }

    public float XScale
    {
      get
      {
        return( _xScale );
      }
      set
      {
        _xScale = value;
      }
    }
    public float Rotate
    {
      get
      {
        return( _rotate );
      }
      set
      {
        _rotate = value;
      }
    }
    public float Skew
    {
      get
      {
        return( _skew );
      }
      set
      {
        _skew = value;
      }
    }
    public float YScale
    {
      get
      {
        return( _yScale );
      }
      set
      {
        _yScale = value;
      }
    }
    public float XPos
    {
      get
      {
        return( _xPos );
      }
      set
      {
        _xPos = value;
      }
    }
    public float YPos
    {
      get
      {
        return( _yPos );
      }
      set
      {
        _yPos = value;
      }
    }

    public void Values( float xScale, float rotate, float skew, float yScale, float xPos, float yPos )
    {
      _xScale = xScale;
      _rotate = rotate;
      _skew = skew;
      _yScale = yScale;
      _xPos = xPos;
      _yPos = yPos;
    }
	}
}
