/*
 * Defines SizeD, a mutable double-precision width/height value used by MinMax and PointD. It has
 * implicit conversions to and from System.Drawing Size, SizeF, Point and PointF, component-wise +
 * and -, and exact equality. MinMax's fitting tests rely on SizeD subtraction, where a positive
 * component means a shortfall. SizeLimits derives from MinMax, repeats its constructors with
 * null-tolerant copying, and redeclares operator & so that merging two SizeLimits gives a
 * SizeLimits.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Globalization;

using Xceed.Reporting.Paper;

namespace Xceed.Reporting.Paper
{
  [StructLayout( LayoutKind.Sequential )]
  internal struct SizeD
  {
    /// <summary>
    /// Zero in both dimensions. MinMax.Clear and IsClear compare against this value.
    /// </summary>
    public static readonly SizeD Empty = new SizeD( 0.0, 0.0 );

    public double Width;
    public double Height;


    public SizeD( SizeD size )
      : this( size.Width, size.Height )
    {
    }

    public SizeD( double width, double height )
    {
      Width = width;
      Height = height;
    }

    public SizeD( System.Drawing.SizeF size )
      : this( size.Width, size.Height )
    {
    }

    /// <summary>
    /// Float and int inputs are widened to double, so nothing is lost on the way in.
    /// </summary>
    public SizeD( float width, float height )
    {
      Width = width;
      Height = height;
    }

    public SizeD( System.Drawing.Size size )
      : this( size.Width, size.Height )
    {
    }

    public SizeD( int width, int height )
    {
      Width = width;
      Height = height;
    }


    /// <summary>
    /// X maps to Width and Y maps to Height, so a point can be read as an extent from the origin.
    /// </summary>
    public SizeD( System.Drawing.PointF point )
      : this( point.X, point.Y )
    {
    }

    public SizeD( System.Drawing.Point point )
      : this( point.X, point.Y )
    {
    }


    public static implicit operator SizeD( System.Drawing.SizeF size )
    {
      return ( new SizeD( size ) );
    }

    public static implicit operator System.Drawing.SizeF( SizeD size )
    {
      return ( size.ToSizeF() );
    }

    public static implicit operator SizeD( System.Drawing.Size size )
    {
      return ( new SizeD( size ) );
    }

    /// <summary>
    /// The conversion is implicit but lossy. The int cast truncates toward zero, so 12.9 becomes 12
    /// and -1.5 becomes -1.
    /// </summary>
    public static implicit operator System.Drawing.Size( SizeD size )
    {
      return ( size.ToSize() );
    }


    public static implicit operator SizeD( System.Drawing.PointF point )
    {
      return ( new SizeD( point.X, point.Y ) );
    }

    /// <summary>
    /// Narrows to float, so an assignment to PointF can silently drop precision.
    /// </summary>
    public static implicit operator System.Drawing.PointF( SizeD size )
    {
      return ( size.ToPointF() );
    }

    public static implicit operator SizeD( System.Drawing.Point point )
    {
      return ( new SizeD( point.X, point.Y ) );
    }

    public static implicit operator System.Drawing.Point( SizeD size )
    {
      return ( size.ToPoint() );
    }


    public System.Drawing.SizeF ToSizeF()
    {
      return ( new System.Drawing.SizeF( ( float )Width, ( float )Height ) );
    }

    public System.Drawing.Size ToSize()
    {
      return ( new System.Drawing.Size( ( int )Width, ( int )Height ) );
    }

    public System.Drawing.PointF ToPointF()
    {
      return ( new System.Drawing.PointF( ( float )Width, ( float )Height ) );
    }

    public System.Drawing.Point ToPoint()
    {
      return ( new System.Drawing.Point( ( int )Width, ( int )Height ) );
    }


    /// <summary>
    /// Component-wise. The SizeF overloads allow a mix of System.Drawing and SizeD operands in
    /// either order.
    /// </summary>
    public static SizeD operator +( SizeD size1, SizeD size2 )
    {
      return ( new SizeD( size1.Width + size2.Width, size1.Height + size2.Height ) );
    }

    public static SizeD operator +( SizeD size1, System.Drawing.SizeF size2 )
    {
      return ( new SizeD( size1.Width + size2.Width, size1.Height + size2.Height ) );
    }

    public static SizeD operator +( System.Drawing.SizeF size1, SizeD size2 )
    {
      return ( new SizeD( size1.Width + size2.Width, size1.Height + size2.Height ) );
    }


    public static SizeD operator -( SizeD size1, SizeD size2 )
    {
      // Component-wise difference. For example, (120,40) - (100,50) = (20,-10), which
      // MinMax.FitsIn reads as a 20-unit width shortfall.
      return ( new SizeD( size1.Width - size2.Width, size1.Height - size2.Height ) );
    }

    public static SizeD operator -( SizeD size1, System.Drawing.SizeF size2 )
    {
      return ( new SizeD( size1.Width - size2.Width, size1.Height - size2.Height ) );
    }

    public static SizeD operator -( System.Drawing.SizeF size1, SizeD size2 )
    {
      return ( new SizeD( size1.Width - size2.Width, size1.Height - size2.Height ) );
    }


    /// <summary>
    /// Exact double comparison. A NaN component makes the sizes unequal, even to an identical copy.
    /// </summary>
    public static bool operator ==( SizeD size1, SizeD size2 )
    {
      return ( size1.Width == size2.Width && size1.Height == size2.Height );
    }

    public static bool operator !=( SizeD size1, SizeD size2 )
    {
      return ( size1.Width != size2.Width || ( size1.Height != size2.Height ) );
    }

    public override bool Equals( object obj )
    {
      if ( obj is SizeD )
      {
        SizeD size = ( SizeD )obj;

        return ( size.Width == Width && size.Height == Height );
      }

      return ( false );
    }

    public override int GetHashCode()
    {
      return ( base.GetHashCode() );
    }


    public bool IsEmpty()
    {
      // True only for exactly (0,0). NaN is not empty.
      return ( Width == 0.0 && Height == 0.0 );
    }


    public override string ToString()
    {
      // Invariant culture keeps the output independent of locale. "F" prints two decimals, for
      // example "(W=3.50, H=2.00)".
      return ( string.Format(
        CultureInfo.InvariantCulture,
        "(W={0:F}, H={1:F})",
        Width,
        Height ) );
    }
  }


  /// <summary>
  /// Reuses all MinMax state and behaviour. It adds only null-tolerant construction and an operator
  /// &amp; typed for SizeLimits.
  /// </summary>
  [StructLayout( LayoutKind.Sequential )]
  internal class SizeLimits : MinMax
  {
    public SizeLimits()
    {
      Clear();
    }

    public SizeLimits( SizeLimits sizeLimits )
    {
      // The casts route the null test through MinMax's operator ==, which handles null. A null
      // argument gives a cleared instance with zero sizes.
      if( ( MinMax )sizeLimits != ( MinMax )null )
        CopyFrom( ( MinMax )sizeLimits );
      else
        Clear();
    }

    public SizeLimits( MinMax minmax )
    {
      if( minmax != ( MinMax )null )
        CopyFrom( minmax );
      else
        Clear();
    }


    public SizeLimits( MinMax.Struct minmax )
    {
      CopyFrom( minmax );
    }

    public SizeLimits( SizeD minSize, SizeD maxSize, SizeD defaultSize )
    {
      CopyFrom( minSize, maxSize, defaultSize );
    }

    public SizeLimits( double minSize, double maxSize, double defaultSize )
    {
      CopyFrom( minSize, maxSize, defaultSize );
    }

    public SizeLimits( SizeD size )
    {
      CopyFrom( size, size, size );
    }

    public SizeLimits( double width, double height )
    {
      CopyFrom( new SizeD( width, height ) );
    }

    public SizeLimits( double minWidth, double minHeight, double maxWidth, double maxHeight, double defaultWidth, double defaultHeight )
    {
      CopyFrom( minWidth, minHeight, maxWidth, maxHeight, defaultWidth, defaultHeight );
    }

    public SizeLimits( double size )
    {
      SizeD newSize = new SizeD( size, size );

      // Assigns the square size directly. This matches CopyFrom(size, size, size) in effect.
      MinSize = newSize;
      MaxSize = newSize;
      DefaultSize = newSize;
    }


    /// <summary>
    /// Allocates a new SizeLimits for each conversion.
    /// </summary>
    public static implicit operator SizeLimits( MinMax.Struct minmax )
    {
      return ( new SizeLimits( minmax ) );
    }


    /// <summary>
    /// Applies the same validity-filtered overlay as MinMax's operator &amp;, so dest is modified
    /// in place and returned. The parameter types make a &amp; b between two SizeLimits resolve
    /// here and produce a SizeLimits.
    /// </summary>
    public static SizeLimits operator &( SizeLimits dest, SizeLimits source )
    {
      if ( ( object )dest != ( object )source )
      {
        if ( Limits.IsSizeValid( source.MinSize.Width ) )
          dest.MinSize.Width = source.MinSize.Width;
        if ( Limits.IsSizeValid( source.MinSize.Height ) )
          dest.MinSize.Height = source.MinSize.Height;
        if ( Limits.IsSizeValid( source.MaxSize.Width ) )
          dest.MaxSize.Width = source.MaxSize.Width;
        if ( Limits.IsSizeValid( source.MaxSize.Height ) )
          dest.MaxSize.Height = source.MaxSize.Height;
        if ( Limits.IsSizeValid( source.DefaultSize.Width ) )
          dest.DefaultSize.Width = source.DefaultSize.Width;
        if ( Limits.IsSizeValid( source.DefaultSize.Height ) )
          dest.DefaultSize.Height = source.DefaultSize.Height;
      }

      return ( dest );
    }
  }
}
