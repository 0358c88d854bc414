/*
 * Holds the settings of an area that lays out a list of child layoutables, with an optional header
 * and footer, using a layouter that defaults to Layouters.VerticalLayouter. Boolean options and
 * two 2-bit size-limit interpretation fields are packed into the Flags integer inherited from
 * Area, in bits 13 to 24. Spacing between items is kept per axis, and write-only properties such
 * as Spacing, HeaderSpacing and SizeLimitsInterpretation set both axes at once. Every constructor
 * applies the same defaults through Initialize, and the static IsGroup helpers tell whether a
 * layoutable's area is a GroupArea.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Reporting.Paper
{
  internal class GroupArea : Area
  {
    #region Definitions

    /// <summary>
    /// Masks for the flags this class adds to Area.Flags; the two interpretation masks span two
    /// bits each (21 and 22, 23 and 24), and the rest are single bits.
    /// </summary>
    [Flags]
    private enum FlagMasks
    {
      MinMaxIsBox                     = 0x00002000,
      ZeroMinMaxIsBox                 = 0x00004000,
      RightToLeft                     = 0x00008000,
      BottomToTop                     = 0x00010000,
      KeepTogether                    = 0x00020000,
      SameWidth                       = 0x00040000,
      SameHeight                      = 0x00080000,
      UseRemovedChildrenSizeLimits    = 0x00100000,
      HorizontalSizeLimitsInterpretation = 0x00600000,
      VerticalSizeLimitsInterpretation   = 0x01800000,
    }

    /// <summary>
    /// Shift amounts matching FlagMasks; within this class only the two interpretation entries are
    /// used for shifting, since the booleans test their masks directly.
    /// </summary>
    private enum FlagBits
    {
      MinMaxIsBox   = 13,
      ZeroMinMaxIsBox = 14,
      RightToLeft    = 15,
      BottomToTop    = 16,
      KeepTogether   = 17,
      SameWidth      = 18,
      SameHeight     = 19,
      UseRemovedChildrenSizeLimits= 20,
      HorizontalSizeLimitsInterpretation = 21,
      VerticalSizeLimitsInterpretation   = 23,
    }

    /// <summary>
    /// Bits 13 to 24 are taken here, so a derived class starts its own flags at bit 25.
    /// </summary>
    protected const int FirstUnusedFlagBit = 25;
    #endregion Definitions

    #region Layout

    /// <summary>
    /// Children to lay out; null when built without a list, and the params constructors store the
    /// array itself as the list.
    /// </summary>
    public System.Collections.IList Layoutables;

    protected SpacingList m_horizontalSpacing;
    protected SpacingList m_verticalSpacing;
    public float HeaderHorizontalSpacing;
    public float HeaderVerticalSpacing;
    public float FooterHorizontalSpacing;
    public float FooterVerticalSpacing;

    public ILayoutable Header; //may be null
    public ILayoutable Footer; //may be null

    public MaxItemsList MaxPrimaryAxisItemsList;
    public IListPosition MaxPrimaryAxisItemsPosition;
    public int MaxPrimaryAxisItems;
    public int MaxSecondaryAxisItems;
    public Axis PreferedAspectAxisOnConflict;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructors without a layouter argument use Layouters.VerticalLayouter.
    /// </summary>
    public GroupArea()
      : base( Layouters.VerticalLayouter )
    {
      this.Initialize( null );
    }

    public GroupArea( Layouter layouter )
      : base( layouter )
    {
      this.Initialize( null );
    }

    public GroupArea( System.Collections.IList layoutables )
      : base( Layouters.VerticalLayouter )
    {
      this.Initialize( layoutables );
    }

    public GroupArea( Layouter layouter , System.Collections.IList layoutables )
      : base( layouter )
    {
      this.Initialize( layoutables );
    }

    /// <summary>
    /// The array is passed as the IList, so later changes to the caller's array elements show up in
    /// Layoutables.
    /// </summary>
    public GroupArea( params ILayoutable[] layoutables )
      : base( Layouters.VerticalLayouter )
    {
      this.Initialize( layoutables );
    }

    public GroupArea( Layouter layouter , params ILayoutable[] layoutables )
      : base( layouter )
    {
      this.Initialize( layoutables );
    }

    private void Initialize( System.Collections.IList layoutables )
    {
      this.Layoutables = layoutables;
      // The explicit cast turns the float into a SpacingList, the per-axis type; header and footer
      // spacing stay plain floats with the same 8 and 4 values.
      this.HorizontalSpacing = ( SpacingList )8f;
      this.VerticalSpacing = ( SpacingList )4f;
      this.HeaderHorizontalSpacing = 8f;
      this.HeaderVerticalSpacing = 4f;
      this.FooterHorizontalSpacing = 8f;
      this.FooterVerticalSpacing = 4f;
      // Sets both 2-bit interpretation fields through the combined write-only property.
      this.SizeLimitsInterpretation = SizeLimitsInterpretation.Content;
      // Only these two boolean flags are switched on here; the other GroupArea flag bits are not
      // touched by Initialize.
      this.MinMaxIsBox = true;
      this.KeepTogether = true;
      this.Header = null;
      this.Footer = null;
      this.MaxPrimaryAxisItems = -1;
      this.MaxSecondaryAxisItems = -1;
      this.PreferedAspectAxisOnConflict = Axis.Vertical;
    }

    /// <summary>
    /// Relies on Area.Clone returning a GroupArea for a GroupArea instance; otherwise the explicit
    /// cast throws InvalidCastException.
    /// </summary>
    public GroupArea Clone()
    {
      return ( GroupArea )( ( Area )this ).Clone();
    }

    /// <summary>
    /// Decides by the runtime type of layoutable.Area, so subclasses of GroupArea also count; a
    /// null layoutable throws NullReferenceException.
    /// </summary>
    public static bool IsGroup( ILayoutable layoutable )
    {
      return ( layoutable.Area is GroupArea );
    }

    /// <summary>
    /// groupArea is null whenever the result is false.
    /// </summary>
    public static bool IsGroup( ILayoutable layoutable , out GroupArea groupArea )
    {
      groupArea = layoutable.Area as GroupArea;
      return ( groupArea != null );
    }

    #endregion

    #region Properties

    /// <summary>
    /// Write-only: both axes receive the same value (the same instance if SpacingList is a
    /// reference type), so changing that object in place affects both axes.
    /// </summary>
    public SpacingList Spacing
    {
      set
      {
        this.HorizontalSpacing = value;
        this.VerticalSpacing = value;
      }
    }

    public SpacingList HorizontalSpacing
    {
      get
      {
        return this.m_horizontalSpacing;
      }
      set
      {
        if( !object.ReferenceEquals( value , this.m_horizontalSpacing ) )
          this.m_horizontalSpacing = value;
      }
    }

    public SpacingList VerticalSpacing
    {
      get
      {
        return this.m_verticalSpacing;
      }
      set
      {
        if( !object.ReferenceEquals( value , this.m_verticalSpacing ) )
          this.m_verticalSpacing = value;
      }
    }

    public float HeaderSpacing
    {
      set
      {
        this.HeaderHorizontalSpacing = value;
        this.HeaderVerticalSpacing = value;
      }
    }

    public float FooterSpacing
    {
      set
      {
        this.FooterHorizontalSpacing = value;
        this.FooterVerticalSpacing = value;
      }
    }

    /// <summary>
    /// Reads the two-bit field at bits 21 and 22 by masking and then shifting right by 21. Example:
    /// a field holding 0x00400000 yields the interpretation whose numeric value is 2.
    /// </summary>
    public SizeLimitsInterpretation HorizontalSizeLimitsInterpretation
    {
      get
      {
        return ( SizeLimitsInterpretation )( ( this.Flags & ( int )FlagMasks.HorizontalSizeLimitsInterpretation ) >> ( int )FlagBits.HorizontalSizeLimitsInterpretation );
      }
      set
      {
        this.Flags &= ~( ( int )FlagMasks.HorizontalSizeLimitsInterpretation );
        // Clearing first drops the old value; masking after the shift keeps a value above 3 from
        // leaking into the vertical field at bit 23.
        this.Flags |= ( ( int )value << ( int )FlagBits.HorizontalSizeLimitsInterpretation ) & ( int )FlagMasks.HorizontalSizeLimitsInterpretation;
      }
    }

    public SizeLimitsInterpretation VerticalSizeLimitsInterpretation
    {
      get
      {
        // Same scheme as the horizontal field, at bits 23 and 24 with a shift of 23.
        return ( SizeLimitsInterpretation )( ( this.Flags & ( int )FlagMasks.VerticalSizeLimitsInterpretation ) >> ( int )FlagBits.VerticalSizeLimitsInterpretation );
      }
      set
      {
        this.Flags &= ~( ( int )FlagMasks.VerticalSizeLimitsInterpretation );
        this.Flags |= ( ( int )value << ( int )FlagBits.VerticalSizeLimitsInterpretation ) & ( int )FlagMasks.VerticalSizeLimitsInterpretation;
      }
    }

    /// <summary>
    /// Write-only because the two axes can differ; callers read the axis properties or use
    /// IsSizeLimitsInterpretation.
    /// </summary>
    public SizeLimitsInterpretation SizeLimitsInterpretation
    {
      set
      {
        this.HorizontalSizeLimitsInterpretation = value;
        this.VerticalSizeLimitsInterpretation = value;
      }
    }

    /// <summary>
    /// True when either axis uses the given interpretation, not necessarily both.
    /// </summary>
    public bool IsSizeLimitsInterpretation( SizeLimitsInterpretation interpretation )
    {
      SizeLimitsInterpretation axes2 = this.HorizontalSizeLimitsInterpretation;
      SizeLimitsInterpretation axes1 = this.VerticalSizeLimitsInterpretation;

      return interpretation == axes2 || interpretation == axes1;
    }

    /// <summary>
    /// Each boolean below toggles one bit of Flags through its mask and leaves every other bit,
    /// including those used by Area, unchanged.
    /// </summary>
    public bool MinMaxIsBox
    {
      get
      {
        return ( this.Flags & ( int )FlagMasks.MinMaxIsBox ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= ( int )FlagMasks.MinMaxIsBox;
        else
          this.Flags &= ~( int )FlagMasks.MinMaxIsBox;
      }
    }

    public bool ZeroMinMaxIsBox
    {
      get
      {
        return( this.Flags & ( int )FlagMasks.ZeroMinMaxIsBox ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= ( int )FlagMasks.ZeroMinMaxIsBox;
        else
          this.Flags &= ~( int )FlagMasks.ZeroMinMaxIsBox;
      }
    }

    public bool RightToLeft
    {
      get
      {
        return ( this.Flags & ( int )FlagMasks.RightToLeft ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= ( int )FlagMasks.RightToLeft;
        else
          this.Flags &= ~( int )FlagMasks.RightToLeft;
      }
    }

    public bool BottomToTop
    {
      get
      {
        return ( this.Flags & ( int )FlagMasks.BottomToTop ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= ( int )FlagMasks.BottomToTop;
        else
          this.Flags &= ~( int )FlagMasks.BottomToTop;
      }
    }

    public bool KeepTogether
    {
      get
      {
        return ( this.Flags & ( int )FlagMasks.KeepTogether ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= ( int )FlagMasks.KeepTogether;
        else
          this.Flags &= ~( int )FlagMasks.KeepTogether;
      }
    }

    public bool SameWidth
    {
      get
      {
        return( this.Flags & ( int )FlagMasks.SameWidth ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= ( int )FlagMasks.SameWidth;
        else
          this.Flags &= ~( int )FlagMasks.SameWidth;
      }
    }

    public bool SameHeight
    {
      get
      {
        return( this.Flags & ( int )FlagMasks.SameHeight ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= ( int )FlagMasks.SameHeight;
        else
          this.Flags &= ~( int )FlagMasks.SameHeight;
      }
    }

    public bool UseRemovedChildrenSizeLimits
    {
      get
      {
        return( this.Flags & ( int )FlagMasks.UseRemovedChildrenSizeLimits ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= ( int )FlagMasks.UseRemovedChildrenSizeLimits;
        else
          this.Flags &= ~( int )FlagMasks.UseRemovedChildrenSizeLimits;
      }
    }

    #endregion
  }
}
