/*
 * Holds a minimum, maximum and default SizeD for one element and provides the range arithmetic and
 * tests that layout code runs on them. MinMax is a mutable reference type. CopyFrom, Add, Mask,
 * ReplaceValue, ReplaceInvalidData, ForceFit and operator & all change the instance they act on,
 * while operator + and Clone return new instances. Mask blanks fields with NaN, and ReplaceValue
 * can match NaN exactly. ReplaceInvalidData and operator & check each field through Limits before
 * filling or copying it. MinMax.Struct is a value-type carrier that converts implicitly to a new
 * MinMax, and PointD is a double-precision point that works with SizeD and System.Drawing.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Six independent numbers: width and height for each of MinSize, MaxSize and DefaultSize. Each
  /// can be set, compared, masked or merged on its own.
  /// </summary>
  internal class MinMax : ICloneable
  {
    /// <summary>
    /// A plain value copy of the three sizes. It converts to a MinMax through ToMinMax or the
    /// implicit operator, which builds a separate object.
    /// </summary>
    public struct Struct
    {
      public Struct( SizeD size )
      {
        MinSize = size;
        MaxSize = size;
        DefaultSize = size;
      }

      public Struct( SizeD minSize, SizeD maxSize, SizeD defaultSize )
      {
        MinSize     = minSize;
        MaxSize     = maxSize;
        DefaultSize = defaultSize;
      }

      /// <summary>
      /// Each scalar becomes a square size. For example, (0, 100, 50) gives Min (0,0), Max
      /// (100,100) and Default (50,50).
      /// </summary>
      public Struct( double minSize, double maxSize, double defaultSize )
      {
        MinSize     = new SizeD( minSize, minSize );
        MaxSize     = new SizeD( maxSize, maxSize );
        DefaultSize = new SizeD( defaultSize, defaultSize );
      }

      public Struct( double size )
      {
        SizeD newSize = new SizeD( size, size );

        MinSize     = newSize;
        MaxSize     = newSize;
        DefaultSize = newSize;
      }

      public MinMax ToMinMax()
      {
        // The new MinMax copies the three SizeD values, so later changes to either side do not
        // affect the other.
        return( new MinMax( this ) );
      }

      /// <summary>
      /// All three sizes are (0,0), the same state that MinMax.Clear produces.
      /// </summary>
      public static Struct Empty = new Struct( 0.0 );

      public SizeD MinSize;
      public SizeD MaxSize;
      public SizeD DefaultSize;
    }


    /// <summary>
    /// The field initializers already give zero sizes, and Clear sets the same state explicitly.
    /// </summary>
    public MinMax()
    {
      Clear();
    }

    public MinMax( MinMax minmax )
    {
      CopyFrom( minmax );
    }

    public MinMax( MinMax.Struct minmax )
    {
      CopyFrom( minmax );
    }

    public MinMax( SizeD minSize, SizeD maxSize, SizeD defaultSize )
    {
      CopyFrom( minSize, maxSize, defaultSize );
    }

    public MinMax( double minSize, double maxSize, double defaultSize )
    {
      CopyFrom( minSize, maxSize, defaultSize );
    }

    public MinMax( SizeD size )
    {
      CopyFrom( size, size, size );
    }

    /// <summary>
    /// Min, max and default all become the same (width, height) pair, so both dimensions start
    /// fixed at that size.
    /// </summary>
    public MinMax( double width, double height )
    {
      CopyFrom( new SizeD( width, height ) );
    }

    /// <summary>
    /// The arguments are width/height pairs in min, max, default order, not grouped by dimension.
    /// </summary>
    public MinMax( double minWidth, double minHeight, double maxWidth, double maxHeight, double defaultWidth, double defaultHeight )
    {
      CopyFrom( minWidth, minHeight, maxWidth, maxHeight, defaultWidth, defaultHeight );
    }

    public MinMax( double size )
    {
      SizeD newSize = new SizeD( size, size );

      MinSize    = newSize;
      MaxSize    = newSize;
      DefaultSize = newSize;
    }


    /// <summary>
    /// Every conversion allocates a fresh MinMax, so mutating the result never writes back into the
    /// struct.
    /// </summary>
    public static implicit operator MinMax( MinMax.Struct minmax )
    {
      return( new MinMax( minmax ) );
    }

    /// <summary>
    /// Falls through to the value comparison in operator ==, not reference identity.
    /// </summary>
    public override bool Equals( object o )
    {
      return( this == ( MinMax )o );
    }

    public override int GetHashCode()
    {
      return( base.GetHashCode() );
    }

    /// <summary>
    /// Two nulls are equal, and a null and a non-null are unequal. Otherwise the check is either
    /// the same reference, or exact SizeD equality of all three sizes.
    /// </summary>
    public static bool operator ==( MinMax minmax1, MinMax minmax2 )
    {
      if( ( ( object )minmax1 == null ) != ( ( object )minmax2 == null ) )
        return( false );

      // SizeD == uses double ==, so a field holding NaN never matches. Two distinct instances that
      // both contain NaN therefore compare unequal, and only the same reference compares equal.
      bool equal = ( ( object )minmax1 == ( object )minmax2 ) || ( minmax1.MinSize == minmax2.MinSize && minmax1.MaxSize == minmax2.MaxSize && minmax1.DefaultSize == minmax2.DefaultSize );

      return( equal );
    }

    public static bool operator !=( MinMax minmax1, MinMax minmax2 )
    {
      return( !( minmax1 == minmax2 ) );
    }

    /// <summary>
    /// Overlays source onto dest field by field, copying only the values that Limits.IsSizeValid
    /// accepts, then returns dest itself. For example, if dest.MinSize is (10,10) and only
    /// source.MinSize.Width (20) is accepted, dest.MinSize becomes (20,10). The expression a &amp;
    /// b therefore modifies a. When both operands are the same object nothing changes.
    /// </summary>
    public static MinMax operator &( MinMax dest, MinMax source )
    {
      if( ( object )dest != ( object )source )
      {
        if( Limits.IsSizeValid( source.MinSize.Width ) )
          dest.MinSize.Width = source.MinSize.Width;
        if( Limits.IsSizeValid( source.MinSize.Height ) )
          dest.MinSize.Height = source.MinSize.Height;
        if( Limits.IsSizeValid( source.MaxSize.Width ) )
          dest.MaxSize.Width = source.MaxSize.Width;
        if( Limits.IsSizeValid( source.MaxSize.Height ) )
          dest.MaxSize.Height = source.MaxSize.Height;
        if( Limits.IsSizeValid( source.DefaultSize.Width ) )
          dest.DefaultSize.Width = source.DefaultSize.Width;
        if( Limits.IsSizeValid( source.DefaultSize.Height ) )
          dest.DefaultSize.Height = source.DefaultSize.Height;
      }

      return( dest );
    }

    /// <summary>
    /// The getter gives MinSize.Width only when IsWidthFixed holds, otherwise NaN. The setter pins
    /// min, max and default width to one value. Heights are untouched.
    /// </summary>
    public double FixedWidth
    {
      get
      {
        if( IsWidthFixed() )
          return( MinSize.Width );
        else
          return( double.NaN );
      }

      set
      {
        MinSize.Width     = value;
        MaxSize.Width     = value;
        DefaultSize.Width = value;
      }
    }

    public double FixedHeight
    {
      get
      {
        if( IsHeightFixed() )
          return( MinSize.Height );
        else
          return( double.NaN );
      }

      set
      {
        MinSize.Height     = value;
        MaxSize.Height     = value;
        DefaultSize.Height = value;
      }
    }

    /// <summary>
    /// The float casts keep NaN as NaN, so a dimension that is not fixed still reads as NaN here.
    /// </summary>
    public System.Drawing.SizeF FixedSizeF
    {
      get{ return( new System.Drawing.SizeF( ( float )FixedWidth, ( float )FixedHeight ) ); }
      set
      {
        FixedWidth  = value.Width;
        FixedHeight = value.Height;
      }
    }

    public SizeD FixedSizeD
    {
      get{ return( new SizeD( FixedWidth, FixedHeight ) ); }
      set
      {
        FixedWidth  = value.Width;
        FixedHeight = value.Height;
      }
    }

    /// <summary>
    /// Same behaviour as FixedSizeD. The name pairs with ShouldSerializeFixedSize and
    /// ResetFixedSize.
    /// </summary>
    public SizeD FixedSize
    {
      get{ return( new SizeD( FixedWidth, FixedHeight ) ); }
      set
      {
        FixedWidth = value.Width;
        FixedHeight = value.Height;
      }
    }

    /// <summary>
    /// Follows the ShouldSerialize/Reset naming pattern that System.ComponentModel finds by
    /// reflection. FixedSize is written out only when at least one dimension is fixed.
    /// </summary>
    private bool ShouldSerializeFixedSize()
    {
      return( IsWidthFixed() || IsHeightFixed() );
    }

    public void ResetFixedSize()
    {
      // Sets all six fields to NaN, so neither dimension reports as fixed afterwards if Limits
      // rejects NaN.
      CopyFrom( double.NaN );
    }

    public override string ToString()
    {
      // Invariant culture with "F" prints two decimals whatever the machine locale, for example
      // "(m=10.00/5.00, M=...)".
      return( string.Format(
        CultureInfo.InvariantCulture,
        "(m={0:F}/{1:F}, M={2:F}/{3:F}, D={4:F}/{5:F})", 
        MinSize.Width, 
        MinSize.Height,
        MaxSize.Width, 
        MaxSize.Height, 
        DefaultSize.Width, 
        DefaultSize.Height ) );
    }


    /// <summary>
    /// IsInfinity is true for both positive and negative infinity.
    /// </summary>
    public bool IsWidthInfinite()
    {
      return( double.IsInfinity( MaxSize.Width ) );
    }

    public bool IsHeightInfinite()
    {
      return( double.IsInfinity( MaxSize.Height ) );
    }

    /// <summary>
    /// Fixed means the min width passes Limits and equals the max width. DefaultSize is not
    /// consulted.
    /// </summary>
    public bool IsWidthFixed()
    {
      return( !( Limits.IsSizeInvalid( MinSize.Width ) ) && MinSize.Width == MaxSize.Width );
    }

    public bool IsHeightFixed()
    {
      return( !( Limits.IsSizeInvalid( MinSize.Height ) ) && MinSize.Height == MaxSize.Height );
    }

    /// <summary>
    /// Variable if either bound fails Limits.IsSizeValid or the two bounds differ.
    /// </summary>
    public bool IsWidthVariable()
    {
      return( !( Limits.IsSizeValid( MinSize.Width ) ) || !( Limits.IsSizeValid( MaxSize.Width ) ) || !( MinSize.Width == MaxSize.Width ) );
    }

    public bool IsHeightVariable()
    {
      return( !( Limits.IsSizeValid( MinSize.Height ) ) || !( Limits.IsSizeValid( MaxSize.Height ) ) || !( MinSize.Height == MaxSize.Height ) );
    }

    /// <summary>
    /// Every requested axis must be fixed. With no axis bits set the loop checks nothing and the
    /// result is true.
    /// </summary>
    public bool IsFixed( Axis axes )
    {
      bool isFixed = true;

      if( ( axes & Axis.Horizontal ) != 0 )
        isFixed = isFixed && IsWidthFixed();

      if( ( axes & Axis.Vertical ) != 0 )
        isFixed = isFixed && IsHeightFixed();

      return( isFixed );
    }

    public bool IsFixed()
    {
      return( IsWidthFixed() && IsHeightFixed() );
    }

    /// <summary>
    /// Every requested axis must be variable, so Horizontal|Vertical matches IsVariable(). An empty
    /// mask returns true.
    /// </summary>
    public bool IsVariable( Axis axes )
    {
      bool isVariable = true;

      if( ( axes & Axis.Horizontal ) != 0 )
        isVariable = isVariable && IsWidthVariable();

      if( ( axes & Axis.Vertical ) != 0 )
        isVariable = isVariable && IsHeightVariable();

      return( isVariable );
    }

    public bool IsVariable()
    {
      return( IsWidthVariable() && IsHeightVariable() );
    }

    /// <summary>
    /// Zero, not NaN, so a cleared instance is a fixed 0x0 size as far as IsWidthFixed and
    /// IsHeightFixed can tell.
    /// </summary>
    public void Clear()
    {
      MinSize   = SizeD.Empty;
      DefaultSize = SizeD.Empty;
      MaxSize   = SizeD.Empty;
    }

    public bool IsClear()
    {
      // Exact comparison with (0,0). A tiny nonzero value or NaN counts as not clear.
      return( MinSize.Equals( SizeD.Empty ) && MaxSize.Equals( SizeD.Empty ) && DefaultSize.Equals( SizeD.Empty ) );
    }

    object ICloneable.Clone()
    {
      // MemberwiseClone keeps the runtime type, so cloning a SizeLimits yields a SizeLimits. The
      // three SizeD fields are structs, so the clone's sizes are independent copies.
      return( this.MemberwiseClone() );
    }

    public MinMax Clone()
    {
      return( ( MinMax )( ( ICloneable )this ).Clone() );
    }


    /// <summary>
    /// The guard uses the value operator !=. When the contents are already equal, skipping the copy
    /// changes nothing. Every CopyFrom returns this so calls can be chained.
    /// </summary>
    public MinMax CopyFrom( MinMax minmax )
    {
      if( minmax != this )
      {
        MinSize   = minmax.MinSize;
        MaxSize   = minmax.MaxSize;
        DefaultSize = minmax.DefaultSize;
      }

      return( this );
    }

    public MinMax CopyFrom( MinMax.Struct minmax )
    {
      MinSize   = minmax.MinSize;
      MaxSize   = minmax.MaxSize;
      DefaultSize = minmax.DefaultSize;

      return( this );
    }

    public MinMax CopyFrom( SizeD size )
    {
      MinSize   = size;
      MaxSize   = size;
      DefaultSize = size;

      return( this );
    }

    public MinMax CopyFrom( SizeD minSize, SizeD maxSize, SizeD defaultSize )
    {
      MinSize   = minSize;
      MaxSize   = maxSize;
      DefaultSize = defaultSize;

      return( this );
    }

    public MinMax CopyFrom( double minSize, double maxSize, double defaultSize )
    {
      // Each scalar is written to both width and height, which gives square sizes.
      MinSize.Width = minSize;
      MinSize.Height = minSize;

      MaxSize.Width = maxSize;
      MaxSize.Height = maxSize;

      DefaultSize.Width = defaultSize;
      DefaultSize.Height = defaultSize;

      return( this );
    }

    public MinMax CopyFrom( double avalue )
    {
      // All six fields receive avalue. ResetFixedSize uses this with NaN.
      return( CopyFrom( avalue, avalue, avalue ) );
    }

    public MinMax CopyFrom( double minWidth, double minHeight, double maxWidth, double maxHeight, double defaultWidth, double defaultHeight )
    {
      MinSize.Width = minWidth;
      MinSize.Height = minHeight;

      MaxSize.Width = maxWidth;
      MaxSize.Height = maxHeight;

      DefaultSize.Width = defaultWidth;
      DefaultSize.Height = defaultHeight;

      return( this );
    }

    /// <summary>
    /// Copies only widths. The three heights of this instance stay as they were.
    /// </summary>
    public MinMax CopyWidthFrom( MinMax minmax )
    {
      if( minmax != this )
      {
        MinSize.Width     = minmax.MinSize.Width;
        MaxSize.Width     = minmax.MaxSize.Width;
        DefaultSize.Width = minmax.DefaultSize.Width;
      }

      return( this );
    }

    /// <summary>
    /// The height counterpart of CopyWidthFrom. Widths stay unchanged.
    /// </summary>
    public MinMax CopyHeightFrom( MinMax minmax )
    {
      if( minmax != this )
      {
        MinSize.Height     = minmax.MinSize.Height;
        MaxSize.Height     = minmax.MaxSize.Height;
        DefaultSize.Height = minmax.DefaultSize.Height;
      }

      return( this );
    }

    // Adds 2 MinMax
    // Constant + Variable = Variable
    // Variable + Variable = Variable
    // Constant + Constant = Constant
    
    public MinMax Add( MinMax minmax )
    {
      // Adds field by field into this instance. For example, Min (10,5) + (2,3) gives (12,8). NaN
      // in either operand yields NaN, and an infinite max stays infinite when a finite value is
      // added.
      MinSize.Width     += minmax.MinSize.Width;
      MinSize.Height    += minmax.MinSize.Height;
      MaxSize.Width     += minmax.MaxSize.Width;
      MaxSize.Height    += minmax.MaxSize.Height;
      DefaultSize.Width += minmax.DefaultSize.Width;
      DefaultSize.Height += minmax.DefaultSize.Height;

      return( this );
    }

    public MinMax Add( SizeD size )
    {
      // Shifts the whole range by one offset. For example, Min (10,20) and Max (30,40) plus (5,5)
      // become (15,25) and (35,45).
      MinSize.Width += size.Width;
      MinSize.Height += size.Height;

      MaxSize.Width += size.Width;
      MaxSize.Height += size.Height;

      DefaultSize.Width  += size.Width;
      DefaultSize.Height += size.Height;

      return( this );
    }

    public MinMax Add( double width, double height )
    {
      return( Add( new SizeD( width, height ) ) );
    }

    /// <summary>
    /// The same field-by-field sum, with each of the six deltas given separately.
    /// </summary>
    public MinMax Add( double minWidth, double minHeight, double maxWidth, double maxHeight, double defaultWidth, double defaultHeight )
    {
      MinSize.Width += minWidth;
      MinSize.Height += minHeight;

      MaxSize.Width += maxWidth;
      MaxSize.Height += maxHeight;

      DefaultSize.Width += defaultWidth;
      DefaultSize.Height += defaultHeight;

      return( this );
    }

    public static MinMax operator +( MinMax a, MinMax b )
    {
      // Copies a first so neither operand is modified. The result is a plain MinMax even when a is
      // a SizeLimits.
      MinMax result = new MinMax( a );

      return( result.Add( b ) );
    }


    /// <summary>
    /// Flags that select which fields Mask blanks. MinSize, MaxSize and DefaultSize each pick both
    /// dimensions of one size. AllWidth and AllHeight each pick one dimension across all three
    /// sizes. All (AllWidth|AllHeight) therefore covers every field.
    /// </summary>
    [Flags]
    public enum Components
    {
      MinSize     = 0x0001,
      MaxSize     = 0x0002,
      DefaultSize = 0x0004,
      AllWidth    = 0x0008,
      AllHeight   = 0x0010,

      None        = 0x0000,
      All         = AllWidth | AllHeight,
    };


    /// <summary>
    /// The steps run in a fixed order. First max is raised to min. Then default is raised to min.
    /// Then default is lowered to max. For example, width min 10, max 5, default 20 becomes max 10,
    /// then default 20 clamped to 10. Comparisons with NaN are false, so NaN fields are left as
    /// they are.
    /// </summary>
    public void ValidateIntegrity()
    {
      // MinSize < (MaxSize,DefaultSize)
      if( this.MinSize.Width > this.MaxSize.Width )
        this.MaxSize.Width = this.MinSize.Width;
      if( this.MinSize.Height > this.MaxSize.Height )
        this.MaxSize.Height = this.MinSize.Height;

      // DefaultSize > (MinSize,MaxSize)
      if( this.DefaultSize.Width < this.MinSize.Width )
        this.DefaultSize.Width = this.MinSize.Width;
      if( this.DefaultSize.Height < this.MinSize.Height )
        this.DefaultSize.Height = this.MinSize.Height;

      // DefaultSize < (MinSize,MaxSize)
      if( this.DefaultSize.Width > this.MaxSize.Width )
        this.DefaultSize.Width = this.MaxSize.Width;
      if( this.DefaultSize.Height > this.MaxSize.Height )
        this.DefaultSize.Height = this.MaxSize.Height;
    }
    

    public void ReplaceInvalidData( MinMax replacementValues )
    {
      // Each field that Limits.IsSizeInvalid flags takes the matching field of replacementValues,
      // which is not itself checked. Valid fields are kept.
      if (Limits.IsSizeInvalid(MinSize.Width))
        MinSize.Width = replacementValues.MinSize.Width;

      if (Limits.IsSizeInvalid(MinSize.Height))
        MinSize.Height = replacementValues.MinSize.Height;

      if (Limits.IsSizeInvalid(MaxSize.Width))
        MaxSize.Width = replacementValues.MaxSize.Width;

      if (Limits.IsSizeInvalid(MaxSize.Height))
        MaxSize.Height = replacementValues.MaxSize.Height;

      if (Limits.IsSizeInvalid(DefaultSize.Width))
        DefaultSize.Width = replacementValues.DefaultSize.Width;

      if (Limits.IsSizeInvalid(DefaultSize.Height))
        DefaultSize.Height = replacementValues.DefaultSize.Height;
    }

    /// <summary>
    /// The static form works on a copy of size and returns it. The argument is not changed.
    /// </summary>
    public static SizeD ReplaceInvalidData( SizeD size, SizeD replacementValues )
    {
      SizeD result = size;

      if( Limits.IsSizeInvalid( result.Width ) )
        result.Width = replacementValues.Width;

      if( Limits.IsSizeInvalid( result.Height ) )
        result.Height = replacementValues.Height;

      return( result );
    }
    

    public bool FitsIn( SizeD area, out SizeD neededSpace )
    {
      // Only MinSize is compared. A positive component of neededSpace is the shortfall. For
      // example, Min (120,40) in area (100,50) gives (20,-10), so the result is false.
      neededSpace = MinSize - area;

      return( neededSpace.Width <= 0.0 && neededSpace.Height <= 0.0 );
    }

    public bool DoesFit( MinMax constraints )
    {
      SizeD neededSpace;

      return( DoesFit( constraints, out neededSpace ) );
    }

    /// <summary>
    /// The NaN max is treated as unbounded and a negative max is treated as zero. For example, Max
    /// (NaN,-5) becomes (inf,0), so MinSize (30,10) gives neededSpace (-inf,10) and the result is
    /// false.
    /// </summary>
    public bool DoesFit( MinMax constraints, out SizeD neededSpace )
    {
      // Make sure that the constraint's max is valid.
      SizeD constraintsMax = ReplaceValue( constraints.MaxSize, double.NaN, double.PositiveInfinity );

      // Make sure there isn't a negative size left for the constraints.
      if( constraintsMax.Width < 0.0 )
        constraintsMax.Width = 0.0;

      if( constraintsMax.Height < 0.0 )
        constraintsMax.Height = 0.0;

      // Subtracting the cleaned max makes a non-positive component mean MinSize fits on that axis.
      neededSpace = MinSize - constraintsMax;

      return( neededSpace.Width <= 0.0 && neededSpace.Height <= 0.0 );
    }

    public SizeD ForceFit( MinMax constraints )
    {
      SizeD neededSpace;

      // Only neededSpace is used here. The bool result of DoesFit is ignored.
      DoesFit( constraints, out neededSpace );

      // On each axis that overflows, MinSize is copied from constraints.MaxSize. The returned
      // neededSpace gives the amount removed. For example, Min (120,40) against Max (100,50) sets
      // min width to 100 and returns (20,-10).
      if( neededSpace.Width > 0.0 )
        MinSize.Width = constraints.MaxSize.Width;

      if( neededSpace.Height > 0.0 )
        MinSize.Height = constraints.MaxSize.Height;

      return( neededSpace );
    }

    public SizeD ForceFit( MinMax constraints, Axis axes )
    {
      SizeD neededSpace;

      DoesFit( constraints, out neededSpace );

      if( ( axes & Axis.Horizontal ) != 0 )
      {
        if( neededSpace.Width > 0.0 )
          MinSize.Width = constraints.MaxSize.Width;
      }
      else
        neededSpace.Width = 0.0;

      if( ( axes & Axis.Vertical ) != 0 )
      {
        if( neededSpace.Height > 0.0 )
          MinSize.Height = constraints.MaxSize.Height;
      }
      else
        neededSpace.Height = 0.0;

      return( neededSpace );
    }


    public void ReplaceValue( double value, double newValue )
    {
      // A square MinMax of newValue means every matched field receives newValue.
      MinMax newminmax = new MinMax( newValue );

      ReplaceValue( value, newminmax );
    }

    public void ReplaceValue( double value, MinMax newValue )
    {
      // double.Equals treats NaN as equal to NaN, unlike ==. That lets ReplaceValue(double.NaN,
      // 0.0) turn every NaN field into 0.
      if( this.MinSize.Width.Equals( value ) )
        this.MinSize.Width = newValue.MinSize.Width;

      if( this.MinSize.Height.Equals( value ) )
        this.MinSize.Height = newValue.MinSize.Height;

      if( this.MaxSize.Width.Equals( value ) )
        this.MaxSize.Width = newValue.MaxSize.Width;

      if( this.MaxSize.Height.Equals( value ) )
        this.MaxSize.Height = newValue.MaxSize.Height;

      if( this.DefaultSize.Width.Equals( value ) )
        this.DefaultSize.Width = newValue.DefaultSize.Width;

      if( this.DefaultSize.Height.Equals( value ) )
        this.DefaultSize.Height = newValue.DefaultSize.Height;
    }

    /// <summary>
    /// Both dimensions use the same replacement. DoesFit relies on this to map a NaN max to
    /// positive infinity.
    /// </summary>
    public static SizeD ReplaceValue( SizeD size, double value, double newValue )
    {
      SizeD newSizeD = new SizeD( newValue, newValue );

      return( ReplaceValue( size, value, newSizeD ) );
    }

    public static SizeD ReplaceValue( SizeD size, double value, SizeD newValue )
    {
      SizeD result = size;

      if( size.Width.Equals( value ) )
        result.Width = newValue.Width;

      if( size.Height.Equals( value ) )
        result.Height = newValue.Height;

      return( result );
    }


    public void Mask( Components components )
    {
      // The flag checks are independent, so combined or overlapping flags simply blank the union
      // of the selected fields.
      if( ( components & Components.MinSize ) != 0 )
      {
        MinSize.Width = double.NaN;
        MinSize.Height = double.NaN;
      }

      if( ( components & Components.MaxSize ) != 0 )
      {
        MaxSize.Width = double.NaN;
        MaxSize.Height = double.NaN;
      }

      if( ( components & Components.DefaultSize ) != 0 )
      {
        DefaultSize.Width = double.NaN;
        DefaultSize.Height = double.NaN;
      }

      if( ( components & Components.AllWidth ) != 0 )
      {
        MinSize.Width = double.NaN;
        MaxSize.Width = double.NaN;
        DefaultSize.Width = double.NaN;
      }

      if( ( components & Components.AllHeight ) != 0 )
      {
        MinSize.Height = double.NaN;
        MaxSize.Height = double.NaN;
        DefaultSize.Height = double.NaN;
      }
    }

    /// <summary>
    /// Has the same effect as Components.AllWidth and AllHeight, selected by layout axis.
    /// </summary>
    public void Mask( Axis axis )
    {
      if( ( axis & Axis.Horizontal ) != 0 )
      {
        MinSize.Width = double.NaN;
        MaxSize.Width = double.NaN;
        DefaultSize.Width = double.NaN;
      }

      if( ( axis & Axis.Vertical ) != 0 )
      {
        MinSize.Height = double.NaN;
        MaxSize.Height = double.NaN;
        DefaultSize.Height = double.NaN;
      }
    }

    /// <summary>
    /// These are public fields, not properties, so statements such as MinSize.Width = x change the
    /// stored struct in place. Turning them into properties would break those component
    /// assignments.
    /// </summary>
    public SizeD MinSize = SizeD.Empty;
    public SizeD MaxSize = SizeD.Empty;
    public SizeD DefaultSize = SizeD.Empty;
  }


  /// <summary>
  /// A mutable double-precision point. Its constructors, conversions and arithmetic mirror SizeD.
  /// </summary>
  [StructLayout( LayoutKind.Sequential )]
  internal struct PointD
  {
    public PointD( PointD point ) : this( point.X, point.Y )
    {
    }

    public PointD( double x, double y )
    {
      X = x;
      Y = y;
    }

    public PointD( System.Drawing.PointF point ) : this( point.X, point.Y )
    {
    }

    /// <summary>
    /// Float and int overloads widen to double. The PointF and Point constructors chain here by
    /// argument type.
    /// </summary>
    public PointD( float x, float y )
    {
      X = x;
      Y = y;
    }

    public PointD( System.Drawing.Point point ) : this( point.X, point.Y )
    {
    }

    public PointD( int x, int y )
    {
      X = x;
      Y = y;
    }

    /// <summary>
    /// Width maps to X and Height maps to Y.
    /// </summary>
    public PointD( SizeD size ) : this( size.Width, size.Height )
    {
    }

    public PointD( System.Drawing.SizeF size ) : this( size.Width, size.Height )
    {
    }

    public PointD( System.Drawing.Size size ) : this( size.Width, size.Height )
    {
    }


    public static implicit operator PointD( System.Drawing.PointF point )
    {
      return( new PointD( point.X, point.Y ) );
    }

    /// <summary>
    /// Narrows each coordinate to float, which may lose precision.
    /// </summary>
    public static implicit operator System.Drawing.PointF( PointD point )
    {
      return( point.ToPointF() );
    }

    public static implicit operator PointD( System.Drawing.Point point )
    {
      return( new PointD( point.X, point.Y ) );
    }

    /// <summary>
    /// The int cast truncates toward zero. For example, (2.7,-2.7) becomes (2,-2).
    /// </summary>
    public static implicit operator System.Drawing.Point( PointD point )
    {
      return( point.ToPoint() );
    }


    public SizeD ToSizeD()
    {
      return( new SizeD( X, Y ) );
    }

    public System.Drawing.SizeF ToSizeF()
    {
      return( new System.Drawing.SizeF( ( float )X, ( float )Y ) );
    }

    public System.Drawing.Size ToSize()
    {
      return( new System.Drawing.Size( ( int )X, ( int )Y ) );
    }


    public System.Drawing.PointF ToPointF()
    {
      return( new System.Drawing.PointF( ( float )X, ( float )Y ) );
    }

    public System.Drawing.Point ToPoint()
    {
      return( new System.Drawing.Point( ( int )X, ( int )Y ) );
    }


    /// <summary>
    /// Treats the size as an offset and moves the point by Width and Height.
    /// </summary>
    public static PointD operator +( PointD point1, SizeD size )
    {
      return( new PointD( point1.X + size.Width, point1.Y + size.Height ) );
    }

    public static PointD operator -( PointD point1, SizeD size )
    {
      return( new PointD( point1.X - size.Width, point1.Y - size.Height ) );
    }

    /// <summary>
    /// Compares coordinates exactly with double ==, with no tolerance.
    /// </summary>
    public static bool operator ==( PointD point1, PointD point2 )
    {
      return( point1.X == point2.X && point1.Y == point2.Y );
    }

    public static bool operator !=( PointD point1, PointD point2 )
    {
      return( point1.X != point2.X || ( point1.Y != point2.Y ) );
    }

    public override bool Equals( object obj )
    {
      if( obj is PointD )
      {
        PointD point = ( PointD )obj;

        return( point.X == X && point.Y == Y );
      }

      return( false );
    }

    public override int GetHashCode()
    {
      return( base.GetHashCode() );
    }

    public bool IsEmpty()
    {
      return( X == 0.0 && Y == 0.0 );
    }


    public override string ToString()
    {
      return( string.Format( 
        CultureInfo.InvariantCulture, 
        "(X={0:F}, Y={1:F})", 
        X, 
        Y ) );
    }

    public static readonly PointD Empty = new PointD( 0.0, 0.0 );

    public double X;
    public double Y;
  }
}
