/*
 * Holds four integer margins and applies them to rectangles. RemoveFrom shrinks a Rectangle inward
 * by the margins, RotateFlip and Mirror move values between sides, and the operators combine and
 * compare the margins field by field. The struct is mutable, so Add, Subtract, RotateFlip, Mirror
 * and the setters change the variable they are called on.
 */
using System;
using System.Drawing;

namespace Xceed.UI
{
  public struct Margins
  {
    private int m_marginsLeft;
    private int m_marginsRight;
    private int m_marginsTop;
    private int m_marginsBottom;

    /// <summary>
    /// Stores the values without the range check that the setters make, so negative margins can be
    /// built here and by operator -.
    /// </summary>
    public Margins(  int left, int right, int top, int bottom )
    {
      m_marginsLeft = left;
      m_marginsRight = right;
      m_marginsTop = top;
      m_marginsBottom = bottom;
    }

    public Margins( int all ) : this( all, all, all, all )
    {
    }

    /// <summary>
    /// A new value is built on each read, and it equals default(Margins), whose fields are also
    /// zero.
    /// </summary>
    public static Margins Empty
    {
      get
      {
        return new Margins( 0, 0, 0, 0 );
      }
    }

    public int Left
    {
      get
      {
        return m_marginsLeft;
      }
      set
      {
        if( value < 0 )
        {
          throw new ArgumentOutOfRangeException( "Left", value, "The left margin must be greater than or equal to zero." );
        }

        m_marginsLeft = value;
      }
    }

    public int Right
    {
      get
      {
        return m_marginsRight;
      }
      set
      {
        if( value < 0 )
        {
          throw new ArgumentOutOfRangeException( "Right", value, "The right margin must be greater than or equal to zero." );
        }

        m_marginsRight = value;
      }
    }

    public int Top
    {
      get
      {
        return m_marginsTop;
      }
      set
      {
        if( value < 0 )
        {
          throw new ArgumentOutOfRangeException( "Top", value, "The top margin must be greater than or equal to zero." );
        }

        m_marginsTop = value;
      }
    }
    public int Bottom
    {
      get
      {
        return m_marginsBottom;
      }
      set
      {
        if( value < 0 )
        {
          throw new ArgumentOutOfRangeException( "Bottom", value, "The bottom margin must be greater than or equal to zero." );
        }

        m_marginsBottom = value;
      }
    }

    /// <summary>
    /// Only Top, Left and Bottom are saved, because every case reads Right before overwriting it.
    /// With Left 1, Right 2, Top 3, Bottom 4, Rotate270FlipNone gives Top 1, Left 4, Bottom 2,
    /// Right 3, and Rotate90FlipX gives Top 1, Left 3, Bottom 2, Right 4.
    /// </summary>
    public void RotateFlip( RotateFlipType rotateFlipType )
    {
      int originMarginsTop = m_marginsTop;
      int originMarginsLeft = m_marginsLeft;
      int originMarginsBottom = m_marginsBottom;

      // RotateFlipType gives each of its eight distinct values two names, so these eight cases
      // reach every defined value and default is reached only for undefined ones.
      switch( rotateFlipType )
      {
        case RotateFlipType.RotateNoneFlipXY:
          m_marginsLeft = m_marginsRight;
          m_marginsTop = m_marginsBottom;
          m_marginsRight = originMarginsLeft;
          m_marginsBottom = originMarginsTop;
          break;

        case RotateFlipType.RotateNoneFlipY:
          m_marginsLeft = m_marginsRight;
          m_marginsRight = originMarginsLeft;
          break;

        case RotateFlipType.RotateNoneFlipX:
          m_marginsTop = m_marginsBottom;
          m_marginsBottom = originMarginsTop;
          break;

        case RotateFlipType.Rotate270FlipNone:
          m_marginsTop = m_marginsLeft;
          m_marginsLeft = m_marginsBottom;
          m_marginsBottom = m_marginsRight;
          m_marginsRight = originMarginsTop;
          break;

        case RotateFlipType.Rotate270FlipX:
          m_marginsTop = m_marginsRight;
          m_marginsBottom = m_marginsLeft;
          m_marginsLeft = originMarginsBottom;
          m_marginsRight = originMarginsTop;
          break;

        case RotateFlipType.Rotate270FlipXY:
          m_marginsTop = m_marginsRight;
          m_marginsBottom = m_marginsLeft;
          m_marginsLeft = originMarginsTop;
          m_marginsRight = originMarginsBottom;
          break;

        case RotateFlipType.RotateNoneFlipNone:
          break;

        case RotateFlipType.Rotate90FlipX:
          m_marginsTop = m_marginsLeft;
          m_marginsLeft = originMarginsTop;
          m_marginsBottom = m_marginsRight;
          m_marginsRight = originMarginsBottom;
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// Moves the origin in by Left and Top and shrinks the size by both sums. Rectangle (10, 20,
    /// 100, 50) with Left 1, Right 2, Top 3, Bottom 4 becomes (11, 23, 97, 43). Nothing clamps the
    /// size, so margins larger than the rectangle give a negative width or height.
    /// </summary>
    public Rectangle RemoveFrom( Rectangle originRectangle )
    {
      Rectangle newRectangle = originRectangle;

      newRectangle.Y += this.Top;
      newRectangle.Height -= this.TopPlusBottom;
      newRectangle.X += this.Left;
      newRectangle.Width -= this.LeftPlusRight;

      return newRectangle;
    }

    public bool IsEmpty
    {
      get
      {
        return m_marginsLeft == 0 && m_marginsRight == 0 && m_marginsTop == 0 && m_marginsBottom == 0;
      }
    }

    public void Add( Margins margins )
    {
      // Assigning to this replaces the whole value in the caller's variable; called on a copy,
      // such as a value returned from a property, the change is lost.
      this = this + margins;
    }

    public void Subtract( Margins margins )
    {
      this = this - margins;
    }

    public static Margins operator +( Margins margins1, Margins margins2 )
    {
      return new Margins( margins1.Left + margins2.Left,
        margins1.Right + margins2.Right, margins1.Top + margins2.Top, margins1.Bottom + margins2.Bottom );
    }

    public static Margins operator -( Margins margins1, Margins margins2 )
    {
      return new Margins( margins1.Left - margins2.Left,
        margins1.Right - margins2.Right, margins1.Top - margins2.Top, margins1.Bottom - margins2.Bottom );
    }

    public static bool operator ==( Margins margins1, Margins margins2 )
    {
      return ( margins1.Left == margins2.Left ) && ( margins1.Right == margins2.Right ) &&
        ( margins1.Top == margins2.Top ) && ( margins1.Bottom == margins2.Bottom );
    }

    public static bool operator !=( Margins margins1, Margins margins2 )
    {
      return ( margins1.Left != margins2.Left ) || ( margins1.Right != margins2.Right ) ||
        ( margins1.Top != margins2.Top ) || ( margins1.Bottom != margins2.Bottom );
    }

    public override bool Equals( object obj )
    {
      return ( obj is Margins ) && ( (Margins)obj == this );
    }

    public override int GetHashCode()
    {
      // Shifts each side into its own byte, so that values swapped between sides usually hash
      // apart; Left 1 and Right 1 with the rest zero give 1 ^ 256 = 257.
      return ( this.m_marginsLeft ^ ( this.m_marginsRight << 8 ) ^ ( this.m_marginsTop << 16 ) ^ ( this.m_marginsBottom << 24 ) );
    }

    internal int TopPlusBottom
    {
      get
      {
        return this.m_marginsTop + this.m_marginsBottom;
      }
    }

    internal int LeftPlusRight
    {
      get
      {
        return this.m_marginsLeft + this.m_marginsRight;
      }
    }

    /// <summary>
    /// Swaps only Left and Right, the same move RotateFlip makes for RotateNoneFlipY.
    /// </summary>
    internal void Mirror()
    {
      int originMarginsLeft = this.m_marginsLeft;
      this.m_marginsLeft = this.m_marginsRight;
      this.m_marginsRight = originMarginsLeft;
    }
  }
}
