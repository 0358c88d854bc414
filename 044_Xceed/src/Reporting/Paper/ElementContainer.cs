/*
 * Holds the layout settings that containers share: size limits, horizontal and vertical spacing,
 * keep-together, an ElementContainerList and a cap on the number of elements along each axis. Each
 * setting has an optional expression and the ExpressionSchedule that controls when that expression
 * is evaluated. Boolean options and the two size-limit interpretations are packed into the
 * inherited Flags integer, from bit 9 upward, through the FlagBits positions and FlagMasks masks.
 * Every constructor runs Initialize after the base constructor, so a subclass constructor body
 * sees these defaults and can override them. The combined setters Spacing and
 * SizeLimitsInterpretation write both axes and have no getter.
 */
using System;
using System.ComponentModel;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	internal class ElementContainer : Element
	{
		#region FlagBits Enum

		/// <summary>
		/// Bit positions within Flags. Numbering starts at 9, and each name takes the next
		/// position. The two interpretation fields are two bits wide, so
		/// HorizontalSizeLimitsInterpretation covers bits 19 and 20.
		/// VerticalSizeLimitsInterpretation is therefore pinned to 21 rather than the implicit 20,
		/// which would overlap it.
		/// </summary>
		private enum FlagBits
		{
			KeepTogether = 9,
			Reflow,
			MinMaxIsBox,
			ZeroMinMaxIsBox,
			RightToLeft,
			BottomToTop,
			UseRemovedChildrenSizeLimits,
			SameWidth,
			SameHeight,
			RenderEvenWhenEmpty,
			HorizontalSizeLimitsInterpretation,
			VerticalSizeLimitsInterpretation = 21
		};

		#endregion FlagBits Enum

		#region Bit masks

		/// <summary>
		/// Each mask is built by shifting by its FlagBits position. Single options use one bit; the
		/// interpretation masks shift 0x3, which gives two-bit fields that hold the values 0 to 3.
		/// </summary>
		[Flags]
		private enum FlagMasks
		{
			KeepTogether = 1 << (int)FlagBits.KeepTogether,
			Reflow = 1 << (int)FlagBits.Reflow,
			MinMaxIsBox = 1 << (int)FlagBits.MinMaxIsBox,
			ZeroMinMaxIsBox = 1 << (int)FlagBits.ZeroMinMaxIsBox,
			RightToLeft = 1 << (int)FlagBits.RightToLeft,
			BottomToTop = 1 << (int)FlagBits.BottomToTop,
			UseRemovedChildrenSizeLimits = 1 << (int)FlagBits.UseRemovedChildrenSizeLimits,
			SameWidth = 1 << (int)FlagBits.SameWidth,
			SameHeight = 1 << (int)FlagBits.SameHeight,
			RenderEvenWhenEmpty = 1 << (int)FlagBits.RenderEvenWhenEmpty,
			HorizontalSizeLimitsInterpretation = 0x3 << (int)FlagBits.HorizontalSizeLimitsInterpretation,
			VerticalSizeLimitsInterpretation = 0x3 << (int)FlagBits.VerticalSizeLimitsInterpretation
		};

		#endregion Bit masks

		/// <summary>
		/// Each setting uses a triple of fields: the value, an optional expression and its
		/// schedule. They are protected so subclasses can write them directly; this matters for
		/// SizeLimitsInternal, because SizeLimits has no setter.
		/// </summary>
		protected SizeLimits SizeLimitsInternal;
		protected SizeLimitsExpression SizeLimitsExpressionInternal;
		protected ExpressionSchedule SizeLimitsExpressionScheduleInternal;
		protected SpacingList HorizontalSpacingInternal;
		protected SpacingListExpression HorizontalSpacingExpressionInternal;
		protected ExpressionSchedule HorizontalSpacingExpressionScheduleInternal;
		protected SpacingList VerticalSpacingInternal;
		protected SpacingListExpression VerticalSpacingExpressionInternal;
		protected ExpressionSchedule VerticalSpacingExpressionScheduleInternal;
		protected SpacingListExpression SpacingExpressionInternal;
		protected ExpressionSchedule SpacingExpressionScheduleInternal;
		protected BooleanExpression KeepTogetherExpressionInternal;
		protected ExpressionSchedule KeepTogetherExpressionScheduleInternal;
		protected ElementContainerList ElementContainerListInternal;
		protected ElementContainerListExpression ElementContainerListExpressionInternal;
		protected ExpressionSchedule ElementContainerListExpressionScheduleInternal;
		protected int MaxElementsOnPrimaryAxisInternal;
		protected Int32Expression MaxElementsOnPrimaryAxisExpressionInternal;
		protected ExpressionSchedule MaxElementsOnPrimaryAxisExpressionScheduleInternal;
		protected int MaxElementsOnSecondaryAxisInternal;
		protected Int32Expression MaxElementsOnSecondaryAxisExpressionInternal;
		protected ExpressionSchedule MaxElementsOnSecondaryAxisExpressionScheduleInternal;
		/// <summary>
		/// The vertical interpretation field occupies bits 21 and 22, so any flags a subclass adds
		/// must start at 23.
		/// </summary>
		protected const int FirstUnusedFlagBit = 23;

		public ElementContainer( params Border[] borders )
			: base( borders )
		{
			this.Initialize();
		}

		public ElementContainer( Layouter layouter, BorderCollection borders )
			: base( layouter, borders )
		{
			this.Initialize();
		}

		public ElementContainer( BorderCollection borders )
			: base( borders )
		{
			this.Initialize();
		}

		public ElementContainer()
		{
			this.Initialize();
		}

		/// <summary>
		/// Runs last in every constructor here. It overwrites whatever the base constructor left in
		/// these fields, and subclass constructor bodies run after it, so they can replace these
		/// defaults.
		/// </summary>
		private void Initialize()
		{
			this.SizeLimitsInternal = Limits.InfiniteSizeLimits;
			// Plain numbers are stored into SpacingList fields, so SpacingList accepts an implicit
			// conversion from a number. The defaults are 8 horizontally and 4 vertically.
			this.HorizontalSpacingInternal = 8;
			this.VerticalSpacingInternal = 4;
			this.Reflow = true;
			// Goes through the write-only combined setter, which fills both two-bit interpretation
			// fields with the same value.
			this.SizeLimitsInterpretation = SizeLimitsInterpretation.Constraints;
			this.MinMaxIsBox = true;
			// Goes through the property setter, leaving no list by default, which matches the
			// property's DefaultValue of null.
			this.ElementContainerList = null;

			this.MaxElementsOnPrimaryAxis = -1;
			this.MaxElementsOnSecondaryAxis = -1;

			// Size, spacing and keep-together expressions default to evaluation on every page; the
			// container list and the two element caps default to OnSetup.
			// SpacingExpressionScheduleInternal is not assigned here.
			this.SizeLimitsExpressionScheduleInternal = ExpressionSchedule.EveryPage;
			this.HorizontalSpacingExpressionScheduleInternal = ExpressionSchedule.EveryPage;
			this.VerticalSpacingExpressionScheduleInternal = ExpressionSchedule.EveryPage;
			this.KeepTogetherExpressionScheduleInternal = ExpressionSchedule.EveryPage;
			this.ElementContainerListExpressionSchedule = ExpressionSchedule.OnSetup;
			this.MaxElementsOnPrimaryAxisExpressionSchedule = ExpressionSchedule.OnSetup;
			this.MaxElementsOnSecondaryAxisExpressionSchedule = ExpressionSchedule.OnSetup;
		}

		public SizeLimits SizeLimits
		{
			get
			{
				return this.SizeLimitsInternal;
			}
		}

		[DefaultValue( null )]
		public SizeLimitsExpression SizeLimitsExpression
		{
			get
			{
				return this.SizeLimitsExpressionInternal;
			}
			set
			{
				this.SizeLimitsExpressionInternal = value;
			}
		}

		/// <summary>
		/// The DefaultValue attribute matches the EveryPage value that Initialize sets, so a
		/// designer comparing against the attribute sees the real default.
		/// </summary>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule SizeLimitsExpressionSchedule
		{
			get
			{
				return this.SizeLimitsExpressionScheduleInternal;
			}
			set
			{
				this.SizeLimitsExpressionScheduleInternal = value;
			}
		}

		public SpacingList HorizontalSpacing
		{
			get
			{
				return this.HorizontalSpacingInternal;
			}
			set
			{
				this.HorizontalSpacingInternal = value;
			}
		}

		[DefaultValue( null )]
		public SpacingListExpression HorizontalSpacingExpression
		{
			get
			{
				return this.HorizontalSpacingExpressionInternal;
			}
			set
			{
				this.HorizontalSpacingExpressionInternal = value;
			}
		}

		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule HorizontalSpacingExpressionSchedule
		{
			get
			{
				return this.HorizontalSpacingExpressionScheduleInternal;
			}
			set
			{
				this.HorizontalSpacingExpressionScheduleInternal = value;
			}
		}

		public SpacingList VerticalSpacing
		{
			get
			{
				return this.VerticalSpacingInternal;
			}
			set
			{
				this.VerticalSpacingInternal = value;
			}
		}

		[DefaultValue( null )]
		public SpacingListExpression VerticalSpacingExpression
		{
			get
			{
				return this.VerticalSpacingExpressionInternal;
			}
			set
			{
				this.VerticalSpacingExpressionInternal = value;
			}
		}

		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule VerticalSpacingExpressionSchedule
		{
			get
			{
				return this.VerticalSpacingExpressionScheduleInternal;
			}
			set
			{
				this.VerticalSpacingExpressionScheduleInternal = value;
			}
		}

		/// <summary>
		/// Write-only: stores the same SpacingList value into both axes. SpacingExpression and its
		/// schedule live in fields of their own, apart from the per-axis expressions.
		/// </summary>
		public SpacingList Spacing
		{
			set
			{
				this.HorizontalSpacingInternal = value;
				this.VerticalSpacingInternal = value;
			}
		}

		[DefaultValue( null )]
		public SpacingListExpression SpacingExpression
		{
			get
			{
				return this.SpacingExpressionInternal;
			}
			set
			{
				this.SpacingExpressionInternal = value;
			}
		}

		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule SpacingExpressionSchedule
		{
			get
			{
				return this.SpacingExpressionScheduleInternal;
			}
			set
			{
				this.SpacingExpressionScheduleInternal = value;
			}
		}

		/// <summary>
		/// Stored as one bit of Flags. Setting ORs the mask in and clearing ANDs with its
		/// complement, so no other bit changes. The same pattern backs Reflow, MinMaxIsBox,
		/// ZeroMinMaxIsBox, RightToLeft, BottomToTop, UseRemovedChildrenSizeLimits and
		/// RenderEvenWhenEmpty.
		/// </summary>
		[DefaultValue( false )]
		public bool KeepTogether
		{
			get
			{
				return ( ( this.Flags & (int)FlagMasks.KeepTogether ) != 0 );
			}
			set
			{
				if( value )
				{
					this.Flags |= (int)FlagMasks.KeepTogether;
				}
				else
				{
					this.Flags &= ~(int)FlagMasks.KeepTogether;
				}
			}
		}

		[DefaultValue( null )]
		public BooleanExpression KeepTogetherExpression
		{
			get
			{
				return this.KeepTogetherExpressionInternal;
			}
			set
			{
				this.KeepTogetherExpressionInternal = value;
			}
		}

		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule KeepTogetherExpressionSchedule
		{
			get
			{
				return this.KeepTogetherExpressionScheduleInternal;
			}
			set
			{
				this.KeepTogetherExpressionScheduleInternal = value;
			}
		}

		[DefaultValue( null )]
		public ElementContainerList ElementContainerList
		{
			get
			{
				return this.ElementContainerListInternal;
			}
			set
			{
				this.ElementContainerListInternal = value;
			}
		}

		[DefaultValue( null )]
		public ElementContainerListExpression ElementContainerListExpression
		{
			get
			{
				return this.ElementContainerListExpressionInternal;
			}
			set
			{
				this.ElementContainerListExpressionInternal = value;
			}
		}

		[DefaultValue( ExpressionSchedule.OnSetup )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule ElementContainerListExpressionSchedule
		{
			get
			{
				return this.ElementContainerListExpressionScheduleInternal;
			}
			set
			{
				this.ElementContainerListExpressionScheduleInternal = value;
			}
		}

		/// <summary>
		/// -1 is both the value Initialize stores and the value the DefaultValue attribute
		/// declares, so a designer treats an untouched cap as default.
		/// </summary>
		[DefaultValue( -1 )]
		public int MaxElementsOnPrimaryAxis
		{
			get
			{
				return this.MaxElementsOnPrimaryAxisInternal;
			}
			set
			{
				this.MaxElementsOnPrimaryAxisInternal = value;
			}
		}

		[DefaultValue( null )]
		public Int32Expression MaxElementsOnPrimaryAxisExpression
		{
			get
			{
				return this.MaxElementsOnPrimaryAxisExpressionInternal;
			}
			set
			{
				this.MaxElementsOnPrimaryAxisExpressionInternal = value;
			}
		}

		[DefaultValue( ExpressionSchedule.OnSetup )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule MaxElementsOnPrimaryAxisExpressionSchedule
		{
			get
			{
				return this.MaxElementsOnPrimaryAxisExpressionScheduleInternal;
			}
			set
			{
				this.MaxElementsOnPrimaryAxisExpressionScheduleInternal = value;
			}
		}

		[DefaultValue( -1 )]
		public int MaxElementsOnSecondaryAxis
		{
			get
			{
				return this.MaxElementsOnSecondaryAxisInternal;
			}
			set
			{
				this.MaxElementsOnSecondaryAxisInternal = value;
			}
		}

		[DefaultValue( null )]
		public Int32Expression MaxElementsOnSecondaryAxisExpression
		{
			get
			{
				return this.MaxElementsOnSecondaryAxisExpressionInternal;
			}
			set
			{
				this.MaxElementsOnSecondaryAxisExpressionInternal = value;
			}
		}

		[DefaultValue( ExpressionSchedule.OnSetup )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule MaxElementsOnSecondaryAxisExpressionSchedule
		{
			get
			{
				return this.MaxElementsOnSecondaryAxisExpressionScheduleInternal;
			}
			set
			{
				this.MaxElementsOnSecondaryAxisExpressionScheduleInternal = value;
			}
		}

		/// <summary>
		/// Has no DefaultValue attribute; Initialize turns this bit on.
		/// </summary>
		public bool Reflow
		{
			get
			{
				return ( ( this.Flags & (int)FlagMasks.Reflow ) != 0 );
			}
			set
			{
				if( value )
				{
					this.Flags |= (int)FlagMasks.Reflow;
				}
				else
				{
					this.Flags &= ~(int)FlagMasks.Reflow;
				}
			}
		}

		[DefaultValue( SizeLimitsInterpretation.Constraints )]
		public SizeLimitsInterpretation HorizontalSizeLimitsInterpretation
		{
			get
			{
				// Masks out the two bits and shifts them down to bit 0. For example, with bits 19
				// and 20 both set, the result is 3 cast to SizeLimitsInterpretation.
				return (SizeLimitsInterpretation)( ( this.Flags & (int)FlagMasks.HorizontalSizeLimitsInterpretation ) >> (int)FlagBits.HorizontalSizeLimitsInterpretation );
			}
			set
			{
				// Clears the old two bits first, so the OR below cannot merge the old value with
				// the new one.
				this.Flags &= ~(int)FlagMasks.HorizontalSizeLimitsInterpretation;
				// Shifts the value into place and masks it, so only its low two bits survive; a
				// value of 5 would be stored as 1.
				this.Flags |= ( (int)value << (int)FlagBits.HorizontalSizeLimitsInterpretation ) & (int)FlagMasks.HorizontalSizeLimitsInterpretation;
			}
		}

		[DefaultValue( SizeLimitsInterpretation.Constraints )]
		public SizeLimitsInterpretation VerticalSizeLimitsInterpretation
		{
			get
			{
				// Uses the same scheme as the horizontal field, but with a shift of 21 instead of
				// 19.
				return (SizeLimitsInterpretation)( ( this.Flags & (int)FlagMasks.VerticalSizeLimitsInterpretation ) >> (int)FlagBits.VerticalSizeLimitsInterpretation );
			}
			set
			{
				this.Flags &= ~(int)FlagMasks.VerticalSizeLimitsInterpretation;
				this.Flags |= ( (int)value << (int)FlagBits.VerticalSizeLimitsInterpretation ) & (int)FlagMasks.VerticalSizeLimitsInterpretation;
			}
		}

		/// <summary>
		/// Write-only. To read the value back, use the horizontal or vertical property; the two can
		/// differ after either one is set on its own.
		/// </summary>
		[DefaultValue( SizeLimitsInterpretation.Constraints )]
		public SizeLimitsInterpretation SizeLimitsInterpretation
		{
			set
			{
				this.HorizontalSizeLimitsInterpretation = value;
				this.VerticalSizeLimitsInterpretation = value;
			}
		}

		/// <summary>
		/// Initialize turns this bit on but never touches ZeroMinMaxIsBox, the separate bit below.
		/// </summary>
		public bool MinMaxIsBox
		{
			get
			{
				return ( ( this.Flags & (int)FlagMasks.MinMaxIsBox ) != 0 );
			}
			set
			{
				if( value )
				{
					this.Flags |= (int)FlagMasks.MinMaxIsBox;
				}
				else
				{
					this.Flags &= ~(int)FlagMasks.MinMaxIsBox;
				}
			}
		}

		public bool ZeroMinMaxIsBox
		{
			get
			{
				return ( ( this.Flags & (int)FlagMasks.ZeroMinMaxIsBox ) != 0 );
			}
			set
			{
				if( value )
				{
					this.Flags |= (int)FlagMasks.ZeroMinMaxIsBox;
				}
				else
				{
					this.Flags &= ~(int)FlagMasks.ZeroMinMaxIsBox;
				}
			}
		}

		/// <summary>
		/// RightToLeft and BottomToTop are independent bits, 13 and 14, so both can be set at once.
		/// </summary>
		public bool RightToLeft
		{
			get
			{
				return ( ( this.Flags & (int)FlagMasks.RightToLeft ) != 0 );
			}
			set
			{
				if( value )
				{
					this.Flags |= (int)FlagMasks.RightToLeft;
				}
				else
				{
					this.Flags &= ~(int)FlagMasks.RightToLeft;
				}
			}
		}

		public bool BottomToTop
		{
			get
			{
				return ( ( this.Flags & (int)FlagMasks.BottomToTop ) != 0 );
			}
			set
			{
				if( value )
				{
					this.Flags |= (int)FlagMasks.BottomToTop;
				}
				else
				{
					this.Flags &= ~(int)FlagMasks.BottomToTop;
				}
			}
		}

		public bool UseRemovedChildrenSizeLimits
		{
			get
			{
				return ( ( this.Flags & (int)FlagMasks.UseRemovedChildrenSizeLimits ) != 0 );
			}
			set
			{
				if( value )
				{
					this.Flags |= (int)FlagMasks.UseRemovedChildrenSizeLimits;
				}
				else
				{
					this.Flags &= ~(int)FlagMasks.UseRemovedChildrenSizeLimits;
				}
			}
		}

		public bool RenderEvenWhenEmpty
		{
			get
			{
				return ( ( this.Flags & (int)FlagMasks.RenderEvenWhenEmpty ) != 0 );
			}
			set
			{
				if( value )
				{
					this.Flags |= (int)FlagMasks.RenderEvenWhenEmpty;
				}
				else
				{
					this.Flags &= ~(int)FlagMasks.RenderEvenWhenEmpty;
				}
			}
		}
	}
}
