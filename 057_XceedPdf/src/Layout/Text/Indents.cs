/*
 * Holds three indent amounts, first, left and right, as plain floats that start at zero and can
 * each be set freely.
 */
namespace Xceed.Pdf.Layout.Text
{
  public class Indents
  {
    internal Indents()
    {
      _first = 0;
      _left = 0;
      _right = 0;
    }

    public float First
    {
      get
      {
        return _first;
      }
      set
      {
        _first = value;
      }
    }

    public float Left
    {
      get
      {
        return _left;
      }
      set
      {
        _left = value;
      }
    }

    public float Right
    {
      get
      {
        return _right;
      }
      set
      {
        _right = value;
      }
    }

    /// <summary>
    /// The getter returns this same object rather than a copy; the setter copies all three amounts
    /// from the given object and leaves them unchanged when given null.
    /// </summary>
    internal Indents Value
    {
      get
      {
        return this;
      }
      set
      {
        if( value != null )
        {
          _first = value.First;
          _left = value.Left;
          _right = value.Right;
        }
      }
    }

    private float _first;
    private float _left;
    private float _right;
  } 
}
