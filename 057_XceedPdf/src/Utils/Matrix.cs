/*
 * Holds six floats in the order xScale, rotate, skew, yScale, xPos, yPos, the same order the
 * constructor and Values take, with no arithmetic of its own.
 */
namespace Xceed.Pdf.Utils
{
  // ############################################################################
  // ############################################################################

  internal class Matrix
  {
    /// <summary>
    /// Values are stored exactly as passed; nothing here converts or normalizes them.
    /// </summary>
    private float _xScale = 0;
    private float _rotate = 0;
    private float _skew = 0;
    private float _yScale = 0;
    private float _xPos = 0;
    private float _yPos = 0;

    /// <summary>
    /// The default sets all six to 0, so both scale entries are 0 as well; a caller that needs unit
    /// scale must pass 1 for xScale and yScale.
    /// </summary>
    internal Matrix( ) : this( 0, 0, 0, 0, 0, 0 )
    {
    }

    internal Matrix( float xScale, float rotate, float skew, float yScale, float xPos, float yPos ) : base( )
    {
      _xScale = xScale;
      _rotate = rotate;
      _skew = skew;
      _yScale = yScale;
      _xPos = xPos;
      _yPos = yPos;
    }

    internal float XScale
    {
      get
      {
        return _xScale;
      }
      set
      {
        _xScale = value;
      }
    }

    internal float Rotate
    {
      get
      {
        return _rotate;
      }
      set
      {
        _rotate = value;
      }
    }

    internal float Skew
    {
      get
      {
        return _skew;
      }
      set
      {
        _skew = value;
      }
    }

    internal float YScale
    {
      get
      {
        return _yScale;
      }
      set
      {
        _yScale = value;
      }
    }

    internal float XPos
    {
      get
      {
        return _xPos;
      }
      set
      {
        _xPos = value;
      }
    }

    internal float YPos
    {
      get
      {
        return _yPos;
      }
      set
      {
        _yPos = value;
      }
    }

    /// <summary>
    /// Overwrites all six fields at once in the constructor's order, so an instance can be reused
    /// without allocating a new one.
    /// </summary>
    internal void Values( float xScale, float rotate, float skew, float yScale, float xPos, float yPos )
    {
      _xScale = xScale;
      _rotate = rotate;
      _skew = skew;
      _yScale = yScale;
      _xPos = xPos;
      _yPos = yPos;
    }
  }

  // ############################################################################
  // ############################################################################

}
