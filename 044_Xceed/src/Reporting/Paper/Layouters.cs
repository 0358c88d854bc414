/*
 * Area holds the layout settings of one layoutable: axis weights, step rules, size-limit
 * overrides, fixed bounds and a packed integer of flags. AreaLayouter uses those settings in two
 * looping passes. AskMinMax computes and posts the size limits, and Layout places the item into a
 * physical rectangle. Each pass repeats until the AreaResults object's Post method returns false.
 * An area counts as automatically laid out unless it has fixed bounds and is not flagged to stay
 * under auto-layout control. When some fixed-bounds components are set, they override the computed
 * position or size one component at a time.
 */
using System;

namespace Xceed.Reporting.Paper
{
  internal class Area: ICloneable
  {
    public Area()
    {
      this.Initialize( null );
    }

    public Area( Layouter layouter )
    {
      this.Initialize( layouter );
    }

    /// <summary>
    /// A null layouter falls back to Layouters.AreaLayouter. After this runs, Flags holds only the
    /// UseStepRuleOnSecondaryAxis bit (bit 4) and the Visible bit (bit 9), which is 0x210. Both
    /// weights are 100.
    /// </summary>
    private void Initialize( Layouter layouter )
    {
      if( layouter == null )
        layouter = Layouters.AreaLayouter;

      this.Flags = 0;
      this.Layouter = layouter;
      this.m_horizontalWeight = 100.0;
      this.m_verticalWeight = 100.0;
      this.HorizontalStepRules = new StepRuleCollection();
      this.VerticalStepRules = new StepRuleCollection();
      this.UseStepRuleOnSecondaryAxis = true;
      this.m_sizeLimitOverrides = (SizeLimits)Limits.InvalidMinMax;
      this.FixedBounds = Limits.InvalidBounds;
      this.Visible = true;
    }


    #region ICloneable Members

    /// <summary>
    /// MemberwiseClone makes a shallow copy. Value fields such as Flags, the weights and
    /// FixedBounds are copied, while fields of reference type are shared with the original.
    /// </summary>
    object System.ICloneable.Clone()
    {
      return this.MemberwiseClone();
    }

    public Area Clone()
    {
      return (Area)((ICloneable)( this )).Clone();
    }
    #endregion


    public double HorizontalWeight
    {
      get
      {
        return this.m_horizontalWeight;
      }
      // An invalid value throws and leaves the weight unchanged.
      set
      {
        if( Limits.IsWeightValid( value ) )
        {
          this.m_horizontalWeight = value;
        }
        else
          throw new ArgumentException( "HorizontalWeight must be greater or equal to 0." );
      }
    }

    public double VerticalWeight
    {
      get
      {
        return this.m_verticalWeight;
      }
      set
      {
        if( Limits.IsWeightValid( value ) )
        {
          this.m_verticalWeight = value;
        }
        else
          throw new ArgumentException( "VerticalWeight must be greater or equal to 0." );
      }
    }

    /// <summary>
    /// Write-only; it sets both axes at once, or neither if the value is rejected.
    /// </summary>
    public double Weight
    {
      set
      {
        if( Limits.IsWeightValid( value ) )
        {
          this.m_horizontalWeight = value;
          this.m_verticalWeight = value;
        }
        else
          throw new ArgumentException( "Weight must be greater or equal to 0." );
      }
    }

    public System.Boolean UseDefaultWidth
    {
      get
      {
        return ( ( this.Flags & (int)FlagMasks.UseDefaultWidth ) != 0 );
      }
      set
      {
        if( value )
          this.Flags |= (int)FlagMasks.UseDefaultWidth;
        else
          this.Flags &= ~(int)FlagMasks.UseDefaultWidth;
      }
    }

    public System.Boolean UseDefaultHeight
    {
      get
      {
        return ( ( this.Flags & (int)FlagMasks.UseDefaultHeight ) != 0 );
      }
      set
      {
        if( value )
          this.Flags |= (int)FlagMasks.UseDefaultHeight;
        else
          this.Flags &= ~(int)FlagMasks.UseDefaultHeight;
      }
    }

    public System.Boolean UseDefaultSize
    {
      set
      {
        this.UseDefaultWidth = value;
        this.UseDefaultHeight = value;
      }
    }

    /// <summary>
    /// Write-only; both axes receive the same value.
    /// </summary>
    public StepRuleCollection StepRules
    {
      set
      {
        this.HorizontalStepRules = value;
        this.VerticalStepRules = value;
      }
    }

    public System.Boolean UseStepRuleOnSecondaryAxis
    {
      get
      {
        return ( ( this.Flags & (int)FlagMasks.UseStepRuleOnSecondaryAxis ) != 0 );
      }
      set
      {
        if( value )
          this.Flags |= (int)FlagMasks.UseStepRuleOnSecondaryAxis;
        else
          this.Flags &= ~(int)FlagMasks.UseStepRuleOnSecondaryAxis;
      }
    }

    public MarginFrame MarginFrame
    {
      get
      {
        return this.m_marginFrame;
      }
      set
      {
        this.m_marginFrame = value;
      }
    }

    public SizeLimits SizeLimitOverrides
    {
      get
      {
        return this.m_sizeLimitOverrides;
      }
      set
      {
        this.m_sizeLimitOverrides = value;
      }
    }

    public PointD FixedBoundsLocation
    {
      get
      {
        return this.FixedBounds.Location;
      }
      // Changes the Location of the FixedBounds field itself, so the change is kept in the area.
      set
      {
        this.FixedBounds.Location = value;
      }
    }

    public double FixedBoundsLocationX
    {
      get
      {
        return this.FixedBounds.X;
      }
      set
      {
        this.FixedBounds.X = value;
      }
    }

    public double FixedBoundsLocationY
    {
      get
      {
        return this.FixedBounds.Y;
      }
      set
      {
        this.FixedBounds.Y = value;
      }
    }

    /// <summary>
    /// A four-bit field at bits 5 to 8. For example, Flags bits 5 and 6 set give (0x60 &amp; 0x1E0)
    /// &gt;&gt; 5 = 3.
    /// </summary>
    public RectangleFlags RelativeBounds
    {
      get
      {
        return (RectangleFlags)( ( this.Flags & (int)FlagMasks.RelativeBounds ) >> (int)FlagBits.RelativeBounds );
      }
      set
      {
        // Clears the old four bits first, then shifts the new value into place; bits of value
        // beyond the low four are dropped by the mask.
        this.Flags &= ~(int)FlagMasks.RelativeBounds;
        this.Flags |= ( (int)value << (int)FlagBits.RelativeBounds ) & (int)FlagMasks.RelativeBounds;
      }
    }

    public System.Boolean KeepUnderAutoLayoutControl
    {
      get
      {
        return ( ( this.Flags & (int)FlagMasks.KeepUnderAutoLayoutControl ) != 0 );
      }
      set
      {
        if( value )
          this.Flags |= (int)FlagMasks.KeepUnderAutoLayoutControl;
        else
          this.Flags &= ~(int)FlagMasks.KeepUnderAutoLayoutControl;
      }
    }

    /// <summary>
    /// Stored in the low two bits of Flags without shifting; the setter keeps only the bits of
    /// value that fall inside mask 0x3.
    /// </summary>
    public Axis AspectAxis
    {
      get
      {
        return ( Axis )( this.Flags & (int)FlagMasks.AspectAxis );
      }
      set
      {
        this.Flags &= ~(int)FlagMasks.AspectAxis;
        this.Flags |= (int)value & (int)FlagMasks.AspectAxis;
      }
    }

    public System.Boolean Visible
    {
      get
      {
        return ( ( this.Flags & (int)FlagMasks.Visible ) != 0 );
      }
      set
      {
        if( value )
          this.Flags |= (int)FlagMasks.Visible;
        else
          this.Flags &= ~(int)FlagMasks.Visible;
      }
    }

    public System.Boolean FavorPhysicalWidth
    {
      get
      {
        return ( ( this.Flags & (int)FlagMasks.FavorPhysicalWidth ) != 0 );
      }
      set
      {
        if( value )
          this.Flags |= (int)FlagMasks.FavorPhysicalWidth;
        else
          this.Flags &= ~(int)FlagMasks.FavorPhysicalWidth;
      }
    }

    public System.Boolean FavorPhysicalHeight
    {
      get
      {
        return ( ( this.Flags & (int)FlagMasks.FavorPhysicalHeight ) != 0 );
      }
      set
      {
        if( value )
          this.Flags |= (int)FlagMasks.FavorPhysicalHeight;
        else
          this.Flags &= ~(int)FlagMasks.FavorPhysicalHeight;
      }
    }

    /// <summary>
    /// Write-only; it sets or clears both physical-size bits together.
    /// </summary>
    public System.Boolean FavorPhysicalSize
    {
      set
      {
        if( value )
        {
          this.Flags |= (int)FlagMasks.FavorPhysicalWidth;
          this.Flags |= (int)FlagMasks.FavorPhysicalHeight;
        }
        else
        {
          this.Flags &= ~( (int)FlagMasks.FavorPhysicalWidth | (int)FlagMasks.FavorPhysicalHeight );
        }
      }
    }

    /// <summary>
    /// Bit positions inside Flags. AspectAxis takes bits 0 and 1, UseDefaultWidth bit 2,
    /// UseDefaultHeight bit 3, UseStepRuleOnSecondaryAxis bit 4, RelativeBounds bits 5 to 8,
    /// Visible bit 9, FavorPhysicalWidth bit 10, FavorPhysicalHeight bit 11 and
    /// KeepUnderAutoLayoutControl bit 12.
    /// </summary>
    private enum FlagBits: int
    {
      AspectAxis = 0,
      UseDefaultWidth = AspectAxis + 2,
      UseDefaultHeight,
      UseStepRuleOnSecondaryAxis,
      RelativeBounds,
      Visible = RelativeBounds + 4,
      FavorPhysicalWidth,
      FavorPhysicalHeight,
      KeepUnderAutoLayoutControl,
    }

    [Flags]
    private enum FlagMasks: int
    {
      AspectAxis = 0x00000003,
      UseDefaultWidth = 1 << (int)FlagBits.UseDefaultWidth,
      UseDefaultHeight = 1 << (int)FlagBits.UseDefaultHeight,
      UseStepRuleOnSecondaryAxis = 1 << (int)FlagBits.UseStepRuleOnSecondaryAxis,
      RelativeBounds = 0x0000000F << (int)FlagBits.RelativeBounds,
      Visible = 1 << (int)FlagBits.Visible,
      FavorPhysicalWidth = 1 << (int)FlagBits.FavorPhysicalWidth,
      FavorPhysicalHeight = 1 << (int)FlagBits.FavorPhysicalHeight,
      KeepUnderAutoLayoutControl = 1 << (int)FlagBits.KeepUnderAutoLayoutControl,
    }

    protected double m_horizontalWeight;
    protected double m_verticalWeight;
    public StepRuleCollection HorizontalStepRules;
    public StepRuleCollection VerticalStepRules;
    protected SizeLimits m_sizeLimitOverrides;
    protected MarginFrame m_marginFrame = new MarginFrame();
    public RectangleD FixedBounds;
    public Layouter Layouter;
    protected int Flags;
    /// <summary>
    /// Evaluates to 13, the first bit free for flags added by derived classes.
    /// </summary>
    protected const int FirstUnusedFlagBit = (int)FlagBits.KeepUnderAutoLayoutControl + 1;
  }

  internal class AreaLayouter: Layouter
  {
    public override Axis ToAxis()
    {
      return Axis.None;
    }

    /// <summary>
    /// Repeats until results.PostSizeLimitsResults returns false, yielding the thread on each pass.
    /// The returned fit and neededSpace come from results, not from the last local computation.
    /// </summary>
    protected override System.Boolean AskMinMax( object context, ILayoutable layoutable, SizeLimits sizeLimits, SizeLimits constraints, LayoutableCollection parentList, out SizeD neededSpace )
    {
      System.Boolean fit;
      AreaResults results;
      System.Boolean autoLayout;
      SizeLimits constrainedSizeLimits = new SizeLimits();
      Axis aspectAxis;

      do
      {
        System.Threading.Thread.Sleep( 0 );
        results = layoutable.Results;
        aspectAxis = results.AspectAxis;
        autoLayout = AreaLayouter.IsAutoLayout( layoutable );

        // With fixed constraints and no aspect axis, the cached limits are tried first. If they
        // fit with no positive shortfall, the continue jumps straight to the while condition, so
        // the cached limits are posted again without calling GetMinMax.
        if( constraints.IsFixed() && aspectAxis == 0 )
        {
          sizeLimits = results.SizeLimits;
          fit = sizeLimits.DoesFit( constraints, out neededSpace );
          if( fit && neededSpace.Width <= 0.0 && neededSpace.Height <= 0.0 )
            continue;
        }

        sizeLimits.Clear();

        // constrainedSizeLimits is a fresh empty SizeLimits created once per call and reused on
        // every pass.
        fit = AskMinMaxCore( context, layoutable, sizeLimits, constrainedSizeLimits, constraints, parentList, out aspectAxis, out neededSpace );
      }
      while( results.PostSizeLimitsResults( layoutable, sizeLimits, fit, constraints, aspectAxis, neededSpace, autoLayout, parentList, context ) );

      fit = results.Fit;
      neededSpace = results.NeededSpace;
      return fit;
    }

    /// <summary>
    /// The layoutable reports its own limits through GetMinMax. The area overrides are then applied
    /// to them, and fit is tested against the constraints. The aspect axis is trimmed both before
    /// and after the overrides, because an override can fix a dimension.
    /// </summary>
    protected virtual System.Boolean AskMinMaxCore( object context, ILayoutable layoutable, SizeLimits minmax, SizeLimits effectiveMinmax, SizeLimits constraints, LayoutableCollection parentList, out Axis aspectAxis, out SizeD neededSpace )
    {
      Area area = layoutable.Area;

      minmax.Clone();
      layoutable.GetMinMax( minmax, constraints, parentList, context );

      aspectAxis = this.ApplySizeLimitsToAspectAxis( area.AspectAxis, minmax );
      this.ApplyAreaConstraintsOnMinMax( layoutable, area, minmax, effectiveMinmax, constraints );
      System.Boolean fit = minmax.DoesFit( constraints, out neededSpace );
      aspectAxis = this.ApplySizeLimitsToAspectAxis( aspectAxis, minmax );
      return fit;
    }

    /// <summary>
    /// An aspect axis can only adjust a dimension that is still free. Horizontal is dropped when
    /// the height is fixed, and Vertical is dropped when the width is fixed.
    /// </summary>
    protected Axis ApplySizeLimitsToAspectAxis( Axis aspectAxis, MinMax sizeLimits )
    {
      if( ( aspectAxis & Axis.Horizontal ) != 0
          && sizeLimits.IsHeightFixed() )
      {
        aspectAxis &= ~Axis.Horizontal;
      }

      if( ( aspectAxis & Axis.Vertical ) != 0
          && sizeLimits.IsWidthFixed() )
      {
        aspectAxis &= ~Axis.Vertical;
      }

      return aspectAxis;
    }

    protected void ApplyAreaConstraintsOnMinMax( ILayoutable layoutable, Area area, MinMax areaMinmax, MinMax effectiveMinmax, MinMax constraints )
    {
      // Invalid entries become infinite limits before the overrides are applied, so any component
      // with no override ends up unbounded. ValidateIntegrity then runs on the combined result.
      areaMinmax.ReplaceInvalidData( (MinMax)Limits.InfiniteSizeLimits );

      SizeLimits SizeLimitOverrides = area.SizeLimitOverrides;
      this.ApplySizeLimitsOverrides( layoutable, areaMinmax, SizeLimitOverrides );

      areaMinmax.ValidateIntegrity();
    }

    /// <summary>
    /// Each valid override component replaces the computed one. If only a maximum is overridden and
    /// it is below the computed minimum, the minimum is lowered to it. For example, a computed
    /// minimum width of 200 with an override maximum of 150 gives a minimum width of 150.
    /// </summary>
    protected virtual void ApplySizeLimitsOverrides( ILayoutable layoutable, MinMax minmax, SizeLimits overrides )
    {
      minmax.MinSize = this.ApplySizeLimitsOverrides( minmax.MinSize, overrides.MinSize );
      minmax.MaxSize = this.ApplySizeLimitsOverrides( minmax.MaxSize, overrides.MaxSize );
      minmax.DefaultSize = this.ApplySizeLimitsOverrides( minmax.DefaultSize, overrides.DefaultSize );

      if( Limits.IsSizeValid( overrides.MaxSize.Width )
          && Limits.IsSizeInvalid( overrides.MinSize.Width )
          && ( overrides.MaxSize.Width < minmax.MinSize.Width ) )
      {
        minmax.MinSize.Width = overrides.MaxSize.Width;
      }

      if( Limits.IsSizeValid( overrides.MaxSize.Height )
          && Limits.IsSizeInvalid( overrides.MinSize.Height )
          && ( overrides.MaxSize.Height < minmax.MinSize.Height ) )
      {
        minmax.MinSize.Height = overrides.MaxSize.Height;
      }
    }

    /// <summary>
    /// Works on a copy of size and returns it; the caller must assign the result back.
    /// </summary>
    protected SizeD ApplySizeLimitsOverrides( SizeD size, SizeD overrides )
    {
      if( Limits.IsSizeValid( overrides.Width ) )
        size.Width = overrides.Width;

      if( Limits.IsSizeValid( overrides.Height ) )
        size.Height = overrides.Height;

      return size;
    }

    /// <summary>
    /// physicalBounds is passed by ref, so when fixed bounds are used it is replaced and the next
    /// pass starts from the replaced rectangle. The favor flags are read again on each pass.
    /// </summary>
    public override System.Boolean Layout( object context, ILayoutable layoutable, Area area, MinMax minmax, LayoutableCollection parentList, RectangleD physicalBounds, out RectangleD bounds )
    {
      System.Boolean fit;
      SizeD neededSpace;
      AreaResults results = layoutable.Results;
      Axis aspectAxis = layoutable.Area.AspectAxis;

      do
      {
        System.Threading.Thread.Sleep( 0 );

        System.Boolean favorPhysicalWidth = area.FavorPhysicalWidth;
        System.Boolean favorPhysicalHeight = area.FavorPhysicalHeight;

        fit = LayoutIntoArea( area, results, minmax, favorPhysicalWidth, favorPhysicalHeight, ref physicalBounds, out bounds, out neededSpace );
      }
      while( results.PostLayoutResults( layoutable, bounds, fit, neededSpace, parentList, context ) );

      fit = results.Fit;
      return fit;
    }

    /// <summary>
    /// Returns whether the item fits. bounds receives the placement, and neededSpace receives the
    /// minimum size minus the available size.
    /// </summary>
    protected System.Boolean LayoutIntoArea( Area area, AreaResults results, MinMax minmax, System.Boolean favorPhysicalWidth, System.Boolean favorPhysicalHeight, ref RectangleD layoutArea, out RectangleD bounds, out SizeD neededSpace )
    {
      System.Boolean fit = true;
      PointD location = layoutArea.Location;
      SizeD size;
      System.Boolean keepUnderAutoLayoutControl;

      // The out value is true when any FixedBounds component is valid; it is stored in
      // keepUnderAutoLayoutControl and later decides whether those components override the
      // computed bounds.
      if( !AreaLayouter.IsAutoLayout( area, results, out keepUnderAutoLayoutControl ) )
      {
        // Fixed placement. Each invalid component falls back to the layout area position or to the
        // default size. A relative component is added to the layout area value, so X = 10 with
        // layoutArea.X = 50 gives 60.
        bounds = area.FixedBounds;
        RectangleFlags relativeBounds = area.RelativeBounds;

        if( Limits.IsPositionInvalid( bounds.X ) )
          bounds.X = layoutArea.X;
        else if( ( relativeBounds & RectangleFlags.X ) != 0 )
          bounds.X = layoutArea.X + bounds.X;

        if( Limits.IsPositionInvalid( bounds.Y ) )
          bounds.Y = layoutArea.Y;
        else if( ( relativeBounds & RectangleFlags.Y ) != 0 )
          bounds.Y = layoutArea.Y + bounds.Y;

        if( Limits.IsSizeInvalid( bounds.Width ) )
          bounds.Width = minmax.DefaultSize.Width;
        else if( ( relativeBounds & RectangleFlags.Width ) != 0 )
          bounds.Width = layoutArea.Width + bounds.Width;

        if( Limits.IsSizeInvalid( bounds.Height ) )
          bounds.Height = minmax.DefaultSize.Height;
        else if( ( relativeBounds & RectangleFlags.Height ) != 0 )
          bounds.Height = layoutArea.Height + bounds.Height;

        // Under fixed placement the layout area becomes the chosen bounds, the needed space is
        // zero and the item always counts as fitting.
        layoutArea = bounds;
        neededSpace = System.Drawing.SizeF.Empty;
        return true;
      }

      size = System.Drawing.SizeF.Empty;

      // If the area is below the minimum on either axis, the item takes the whole area and fit is
      // false.
      if( layoutArea.Width < minmax.MinSize.Width
          || layoutArea.Height < minmax.MinSize.Height )
      {
        size = layoutArea.Size;
        fit = false;
      }
      else
      {
        // For each axis, the default size is used when it is requested and fits. Otherwise the
        // item takes the whole available span if physical size is favored, or else the smaller of
        // the available span and the maximum.
        if( area.UseDefaultWidth
            && minmax.DefaultSize.Width <= layoutArea.Width )
          size.Width = minmax.DefaultSize.Width;
        else if( favorPhysicalWidth )
          size.Width = layoutArea.Width;
        else
          size.Width = Math.Min( layoutArea.Width, minmax.MaxSize.Width );

        if( area.UseDefaultHeight
            && minmax.DefaultSize.Height <= layoutArea.Height )
          size.Height = minmax.DefaultSize.Height;
        else if( favorPhysicalHeight )
          size.Height = layoutArea.Height;
        else
          size.Height = Math.Min( layoutArea.Height, minmax.MaxSize.Height );
      }

      bounds = new RectangleD( location, size );
      // A positive component is a shortfall. For example, a minimum height of 300 in an area 250
      // high gives 50.
      neededSpace = minmax.MinSize - layoutArea.Size;

      // Each valid fixed component replaces the automatically computed one, and relative
      // components are offset by the layout area. For example, a stored width of 30 with the Width
      // flag set and an area 400 wide gives 430.
      if( keepUnderAutoLayoutControl )
      {
        RectangleFlags relativeBounds = area.RelativeBounds;
        RectangleD areaBounds = area.FixedBounds;

        if( Limits.IsPositionValid( areaBounds.X ) )
        {
          bounds.X = areaBounds.X;
          if( ( relativeBounds & RectangleFlags.X ) != 0 )
            bounds.X += layoutArea.X;
        }

        if( Limits.IsPositionValid( areaBounds.Y ) )
        {
          bounds.Y = areaBounds.Y;
          if( ( relativeBounds & RectangleFlags.Y ) != 0 )
            bounds.Y += layoutArea.Y;
        }

        if( Limits.IsSizeValid( areaBounds.Width ) )
        {
          bounds.Width = areaBounds.Width;
          if( ( relativeBounds & RectangleFlags.Width ) != 0 )
            bounds.Width += layoutArea.Width;
        }

        if( Limits.IsSizeValid( areaBounds.Height ) )
        {
          bounds.Height = areaBounds.Height;
          if( ( relativeBounds & RectangleFlags.Height ) != 0 )
            bounds.Height += layoutArea.Height;
        }
      }

      return fit;
    }

    public static System.Boolean IsAutoLayout( ILayoutable layoutable )
    {
      return AreaLayouter.IsAutoLayout( layoutable.Area );
    }

    /// <summary>
    /// True if the area is flagged to stay under auto-layout control, or if all four FixedBounds
    /// components are invalid.
    /// </summary>
    public static System.Boolean IsAutoLayout( Area area )
    {
      RectangleD areaBounds = area.FixedBounds;

      return ( area.KeepUnderAutoLayoutControl
               || ( Limits.IsPositionInvalid( areaBounds.X )
                    && Limits.IsPositionInvalid( areaBounds.Y )
                    && Limits.IsSizeInvalid( areaBounds.Width )
                    && Limits.IsSizeInvalid( areaBounds.Height ) ) );
    }

    /// <summary>
    /// The out value is true when any fixed component is set; the result is the same as the
    /// overload above.
    /// </summary>
    public static System.Boolean IsAutoLayout( Area area, out System.Boolean boundsOutsideAutoLayoutControl )
    {
      RectangleD areaBounds = area.FixedBounds;

      boundsOutsideAutoLayoutControl = ( !Limits.IsPositionInvalid( areaBounds.X )
                                         || !Limits.IsPositionInvalid( areaBounds.Y )
                                         || !Limits.IsSizeInvalid( areaBounds.Width )
                                         || !Limits.IsSizeInvalid( areaBounds.Height ) );

      return ( area.KeepUnderAutoLayoutControl || !boundsOutsideAutoLayoutControl );
    }

    /// <summary>
    /// Like the overload above, but it also requires results.IsUnderAutoLayoutControl, so the
    /// results object can force fixed placement.
    /// </summary>
    public static System.Boolean IsAutoLayout( Area area, AreaResults results, out System.Boolean boundsOutsideAutoLayoutControl )
    {
      RectangleD areaBounds = area.FixedBounds;

      boundsOutsideAutoLayoutControl = ( !Limits.IsPositionInvalid( areaBounds.X )
                                         || !Limits.IsPositionInvalid( areaBounds.Y )
                                         || !Limits.IsSizeInvalid( areaBounds.Width )
                                         || !Limits.IsSizeInvalid( areaBounds.Height ) );

      return ( results.IsUnderAutoLayoutControl && ( area.KeepUnderAutoLayoutControl || !boundsOutsideAutoLayoutControl ) );
    }
  }
}
