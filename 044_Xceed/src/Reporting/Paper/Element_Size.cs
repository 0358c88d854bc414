using System;
using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets the optimal minimum width of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidWidth" />).
		/// </value>
		///	<remarks>
		///		Equivalent to:<br />
		///		<code lang="CS">element.MinSize.Width = value;</code>
		///		<code lang="VB">element.MinSize.Width = value</code>
		/// </remarks>
		[DefaultValue( double.NaN )]
		public double MinWidth
		{
			// Min, max, default and fixed sizes all live in SizeLimitOverridesInternal. Assigning
			// SizeLimitOverrides therefore replaces this value along with all the other size
			// properties.
			get { return this.SizeLimitOverridesInternal.MinSize.Width; }
			set { this.SizeLimitOverridesInternal.MinSize.Width = value; }
		}

		/// <summary>
		///   Gets or sets the optimal minimum width of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression MinWidthExpression
		{
			// Stored apart from MinWidth, so setting the expression leaves MinWidth unchanged.
			get { return this.MinWidthExpressionInternal; }
			set { this.MinWidthExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="MinWidthExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule MinWidthExpressionSchedule
		{
			get { return this.MinWidthExpressionScheduleInternal; }
			set { this.MinWidthExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal minimum height of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidHeight" />).
		/// </value>
		///	<remarks>
		///		Equivalent to:<br />
		///		<code lang="CS">element.MinSize.Height = value;</code>
		///		<code lang="VB">element.MinSize.Height = value</code>
		/// </remarks>
		[DefaultValue( double.NaN )]
		public double MinHeight
		{
			// Same storage as MinWidth, along the height.
			get { return this.SizeLimitOverridesInternal.MinSize.Height; }
			set { this.SizeLimitOverridesInternal.MinSize.Height = value; }
		}

		/// <summary>
		///   Gets or sets the optimal minimum height of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression MinHeightExpression
		{
			get { return this.MinHeightExpressionInternal; }
			set { this.MinHeightExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="MinHeightExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule MinHeightExpressionSchedule
		{
			get { return this.MinHeightExpressionScheduleInternal; }
			set { this.MinHeightExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal maximum width of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidWidth" />).
		/// </value>
		///	<remarks>
		///		Equivalent to:<br />
		///		<code lang="CS">element.MaxSize.Width = value;</code>
		///		<code lang="VB">element.MaxSize.Width = value</code>
		/// </remarks>
		[DefaultValue( double.NaN )]
		public double MaxWidth
		{
			// The setters never compare max with min, so the two may be assigned in any order.
			get { return this.SizeLimitOverridesInternal.MaxSize.Width; }
			set { this.SizeLimitOverridesInternal.MaxSize.Width = value; }
		}

		/// <summary>
		///   Gets or sets the optimal maximum width of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression MaxWidthExpression
		{
			get { return this.MaxWidthExpressionInternal; }
			set { this.MaxWidthExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="MaxWidthExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule MaxWidthExpressionSchedule
		{
			get { return this.MaxWidthExpressionScheduleInternal; }
			set { this.MaxWidthExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal maximum height of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidHeight" />).
		/// </value>
		///	<remarks>
		///		Equivalent to:<br />
		///		<code lang="CS">element.MaxSize.Height = value;</code>
		///		<code lang="VB">element.MaxSize.Height = value</code>
		/// </remarks>
		[DefaultValue( double.NaN )]
		public double MaxHeight
		{
			// Height counterpart of MaxWidth, in the same SizeLimitOverridesInternal storage.
			get { return this.SizeLimitOverridesInternal.MaxSize.Height; }
			set { this.SizeLimitOverridesInternal.MaxSize.Height = value; }
		}

		/// <summary>
		///   Gets or sets the optimal maximum height of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression MaxHeightExpression
		{
			get { return this.MaxHeightExpressionInternal; }
			set { this.MaxHeightExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="MaxHeightExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule MaxHeightExpressionSchedule
		{
			get { return this.MaxHeightExpressionScheduleInternal; }
			set { this.MaxHeightExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal width of this element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidWidth" />).
		/// </value>
		///	<remarks>
		///		Equivalent to:<br />
		///		<code lang="CS">element.DefaultSize.Width = value;</code>
		///		<code lang="VB">element.DefaultSize.Width = value</code>
		/// </remarks>
		[DefaultValue( double.NaN )]
		public double DefaultWidth
		{
			// Kept apart from Width. UseDefaultWidth only records which of the two is wanted;
			// neither value is copied into the other here.
			get { return this.SizeLimitOverridesInternal.DefaultSize.Width; }
			set { this.SizeLimitOverridesInternal.DefaultSize.Width = value; }
		}

		/// <summary>
		///   Gets or sets the optimal width of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression DefaultWidthExpression
		{
			get { return this.DefaultWidthExpressionInternal; }
			set { this.DefaultWidthExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="DefaultWidthExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule DefaultWidthExpressionSchedule
		{
			get { return this.DefaultWidthExpressionScheduleInternal; }
			set { this.DefaultWidthExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal height of this element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidHeight" />).
		/// </value>
		///	<remarks>
		///		Equivalent to:<br />
		///		<code lang="CS">element.DefaultSize.Height = value;</code>
		///		<code lang="VB">element.DefaultSize.Height = value</code>
		/// </remarks>
		[DefaultValue( double.NaN )]
		public double DefaultHeight
		{
			get { return this.SizeLimitOverridesInternal.DefaultSize.Height; }
			set { this.SizeLimitOverridesInternal.DefaultSize.Height = value; }
		}

		/// <summary>
		///   Gets or sets the optimal height of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression DefaultHeightExpression
		{
			get { return this.DefaultHeightExpressionInternal; }
			set { this.DefaultHeightExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="DefaultHeightExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule DefaultHeightExpressionSchedule
		{
			get { return this.DefaultHeightExpressionScheduleInternal; }
			set { this.DefaultHeightExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal width of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidWidth" />).
		/// </value>
		///	<remarks>
		///		<para>
		///		Equivalent to:<br />
		///		<code lang="CS">element.FixedSize.Width = value;</code>
		///		<code lang="VB">element.FixedSize.Width = value</code>
		///		</para>
		///		<para>
		///			This value overrides <see cref="DefaultWidth" /> and <see cref="MinWidth" />,<br />
		///			the size limits imposed by <see cref="Layouter" /> classes,<br />
		///			and the <see cref="FixedBounds" /> property value.
		///		</para>
		/// </remarks>
		[DefaultValue( double.NaN )]
		public double Width
		{
			// This is the fixed width inside SizeLimitOverrides, not the width of FixedBounds. The
			// two are stored separately.
			get { return this.SizeLimitOverridesInternal.FixedWidth; }
			set { this.SizeLimitOverridesInternal.FixedWidth = value; }
		}

		/// <summary>
		///   Gets or sets the optimal width of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression WidthExpression
		{
			get { return this.WidthExpressionInternal; }
			set { this.WidthExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="WidthExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule WidthExpressionSchedule
		{
			get { return this.WidthExpressionScheduleInternal; }
			set { this.WidthExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal height of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = NaN (<see cref="Limits.InvalidHeight" />).
		/// </value>
		///	<remarks>
		///		<para>
		///		Equivalent to:<br />
		///		<code lang="CS">element.FixedSize.Height = value;</code>
		///		<code lang="VB">element.FixedSize.Height = value</code>
		///		</para>
		///		<para>
		///			This value overrides <see cref="DefaultHeight" /> and <see cref="MinHeight" />,<br />
		///			the size limits imposed by <see cref="Layouter" /> classes,<br />
		///			and the <see cref="FixedBounds" /> property value.
		///		</para>
		/// </remarks>
		[DefaultValue( double.NaN )]
		public double Height
		{
			// Fixed height inside SizeLimitOverrides, separate from the height of FixedBounds.
			get { return this.SizeLimitOverridesInternal.FixedHeight; }
			set { this.SizeLimitOverridesInternal.FixedHeight = value; }
		}

		/// <summary>
		///   Gets or sets the optimal height of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression HeightExpression
		{
			get { return this.HeightExpressionInternal; }
			set { this.HeightExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="HeightExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule HeightExpressionSchedule
		{
			get { return this.HeightExpressionScheduleInternal; }
			set { this.HeightExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal size of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = <see cref="Limits.InvalidSize" />.
		/// </value>
		///	<remarks>
		///		<para>
		///		Equivalent to:<br />
		///		<code lang="CS">element.FixedSize = value;</code>
		///		<code lang="VB">element.FixedSize = value</code>
		///		</para>
		///		<para>
		///			These values override <see cref="DefaultWidth" />, <see cref="DefaultHeight" />,
		///			<see cref="MinWidth" />, <see cref="MinHeight" />,<br />
		///			the size limits imposed by <see cref="Layouter" /> classes,<br />
		///			and the <see cref="FixedBounds" /> property value.
		///		</para>
		/// </remarks>
		[DefaultValue( typeof( SizeD ), "Xceed.Reporting.Paper.Limits.InvalidSize" )]
		public SizeD Size
		{
			// Writes the fixed width and height together, the same values that Width and Height
			// read.
			get { return this.SizeLimitOverridesInternal.FixedSizeD; }
			set { this.SizeLimitOverridesInternal.FixedSizeD = value; }
		}

		/// <summary>
		///   Gets or sets the optimal size of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public SizeDExpression SizeExpression
		{
			get { return this.SizeExpressionInternal; }
			set { this.SizeExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="SizeExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule SizeExpressionSchedule
		{
			get { return this.SizeExpressionScheduleInternal; }
			set { this.SizeExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the size limits of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = <see cref="Limits.InvalidMinMax" />.
		/// </value>
		///	<remarks>
		///		<para>
		///		These values override <see cref="MinWidth" />, <see cref="MinHeight" />,
		///		<see cref="MaxWidth" />, <see cref="MaxHeight" />,
		///		<see cref="DefaultWidth" />, <see cref="DefaultHeight" />,
		///		<see cref="Width" />, and <see cref="Height" />.
		///		</para>
		/// </remarks>
		public SizeLimits SizeLimitOverrides
		{
			// Replaces the whole limits value at once. Initialize starts it from
			// Limits.InvalidMinMax.
			get { return this.SizeLimitOverridesInternal; }
			set { this.SizeLimitOverridesInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal size limits of this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public SizeLimitsExpression SizeLimitOverridesExpression
		{
			get { return this.SizeLimitOverridesExpressionInternal; }
			set { this.SizeLimitOverridesExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="SizeLimitOverridesExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule SizeLimitOverridesExpressionSchedule
		{
			get { return this.SizeLimitOverridesExpressionScheduleInternal; }
			set { this.SizeLimitOverridesExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the priority weight of the element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = 100.0.
		/// </value>
		[DefaultValue( 100.0 )]
		public double Weight
		{
			// Initialize sets 100.0 to match the DefaultValue attribute; keep the two equal.
			get { return this.WeightInternal; }
			set { this.WeightInternal = value; }
		}

		/// <summary>
		///   Gets or sets the priority weight of the element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public DoubleExpression WeightExpression
		{
			get { return this.WeightExpressionInternal; }
			set { this.WeightExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="WeightExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule WeightExpressionSchedule
		{
			get { return this.WeightExpressionScheduleInternal; }
			set { this.WeightExpressionScheduleInternal = value; }
		}

		/// <summary>
		/// Bit 0x10 of Flags. Starts false because Initialize leaves the bit clear.
		/// </summary>
		public bool UseDefaultWidth
		{
			get { return ( this.Flags & (int)FlagMasks.UseDefaultWidth ) != 0; }
			set
			{
				// Sets or clears only this bit; all other flags are kept.
				if( value )
					this.Flags |= (int)FlagMasks.UseDefaultWidth;
				else
					this.Flags &= ~(int)FlagMasks.UseDefaultWidth;
			}
		}

		/// <summary>
		///   Gets or sets the expression determining whether to use <see cref="DefaultWidth" /> instead
		///   of <see cref="Width" />.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public BooleanExpression UseDefaultWidthExpression
		{
			get { return this.UseDefaultWidthExpressionInternal; }
			set { this.UseDefaultWidthExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="UseDefaultWidthExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule UseDefaultWidthExpressionSchedule
		{
			get { return this.UseDefaultWidthExpressionScheduleInternal; }
			set { this.UseDefaultWidthExpressionScheduleInternal = value; }
		}

		/// <summary>
		/// Bit 0x20 of Flags. Starts false.
		/// </summary>
		public bool UseDefaultHeight
		{
			get { return ( this.Flags & (int)FlagMasks.UseDefaultHeight ) != 0; }
			set
			{
				if( value )
					this.Flags |= (int)FlagMasks.UseDefaultHeight;
				else
					this.Flags &= ~(int)FlagMasks.UseDefaultHeight;
			}
		}

		/// <summary>
		///   Gets or sets the expression determining whether to use <see cref="DefaultHeight" /> instead
		///   of <see cref="Height" />.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public BooleanExpression UseDefaultHeightExpression
		{
			get { return this.UseDefaultHeightExpressionInternal; }
			set { this.UseDefaultHeightExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="UseDefaultHeightExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule UseDefaultHeightExpressionSchedule
		{
			get { return this.UseDefaultHeightExpressionScheduleInternal; }
			set { this.UseDefaultHeightExpressionScheduleInternal = value; }
		}

		/// <summary>
		/// Write-only and sets both flags to the same value. To read them, use UseDefaultWidth and
		/// UseDefaultHeight separately.
		/// </summary>
		public bool UseDefaultSize
		{
			// The chained assignment sets UseDefaultHeight first, then gives the same value to
			// UseDefaultWidth.
			set { this.UseDefaultWidth = this.UseDefaultHeight = value; }
		}

		/// <summary>
		///   Gets or sets the expression determining whether to use <see cref="DefaultWidth" />
		///   and <see cref="DefaultHeight" />.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public BooleanExpression UseDefaultSizeExpression
		{
			// Stored apart from the width and height expressions, so setting it does not clear
			// them.
			get { return this.UseDefaultSizeExpressionInternal; }
			set { this.UseDefaultSizeExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="UseDefaultSizeExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule UseDefaultSizeExpressionSchedule
		{
			get { return this.UseDefaultSizeExpressionScheduleInternal; }
			set { this.UseDefaultSizeExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the collection of horizontal step sizes this element should snap to during layout.
		/// </summary>
		public StepRuleCollection HorizontalStepRules
		{
			// Initialize gives each element its own new collection. The setter stores any value,
			// including null.
			get { return this.HorizontalStepRulesInternal; }
			set { this.HorizontalStepRulesInternal = value; }
		}

		/// <summary>
		///   Gets or sets the horizontal step sizes this element should snap to during layout.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public StepRuleCollectionExpression HorizontalStepRulesExpression
		{
			get { return this.HorizontalStepRulesExpressionInternal; }
			set { this.HorizontalStepRulesExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="HorizontalStepRulesExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule HorizontalStepRulesExpressionSchedule
		{
			get { return this.HorizontalStepRulesExpressionScheduleInternal; }
			set { this.HorizontalStepRulesExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the collection of vertical step sizes this element should snap to during layout.
		/// </summary>
		public StepRuleCollection VerticalStepRules
		{
			// Initialized separately from HorizontalStepRules, so each element starts with two
			// distinct collections.
			get { return this.VerticalStepRulesInternal; }
			set { this.VerticalStepRulesInternal = value; }
		}

		/// <summary>
		///   Gets or sets the vertical step sizes this element should snap to during layout.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public StepRuleCollectionExpression VerticalStepRulesExpression
		{
			get { return this.VerticalStepRulesExpressionInternal; }
			set { this.VerticalStepRulesExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="VerticalStepRulesExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule VerticalStepRulesExpressionSchedule
		{
			get { return this.VerticalStepRulesExpressionScheduleInternal; }
			set { this.VerticalStepRulesExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the horizontal and vertical size lists this element should snap to during layout.
		/// </summary>
		public StepRuleCollection StepRules
		{
			// Write-only. Both directions receive the same value; assigning one direction
			// afterwards replaces only that one.
			set { this.HorizontalStepRulesInternal = this.VerticalStepRulesInternal = value; }
		}

		/// <summary>
		///   Gets or sets the horizontal and vertical size lists this element should snap to during layout.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public StepRuleCollectionExpression StepRulesExpression
		{
			get { return this.StepRulesExpressionInternal; }
			set { this.StepRulesExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="StepRulesExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule StepRulesExpressionSchedule
		{
			get { return this.StepRulesExpressionScheduleInternal; }
			set { this.StepRulesExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets the <see cref="Layouter" /> used to position/size this element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = <see cref="Layouters.AreaLayouter" />.
		/// </value>
		[DefaultValue( typeof( Layouter ), "Xceed.Reporting.Paper.Layouters.AreaLayouter" )]
		public Layouter Layouter
		{
			// Not null after construction, because Initialize substitutes AreaLayouter for null.
			// This setter does no such check.
			get { return this.LayouterInternal; }
			set { this.LayouterInternal = value; }
		}

		/// <summary>
		///   Gets or sets the optimal <see cref="Layouter" /> used to position/size this element.
		/// </summary>
		/// <value>
		///   Expression for the value of interest. Default = null.
		/// </value>
		[DefaultValue( null )]
		public LayouterExpression LayouterExpression
		{
			get { return this.LayouterExpressionInternal; }
			set { this.LayouterExpressionInternal = value; }
		}

		/// <summary>
		///   Gets or sets the recalculation schedule of the <see cref="LayouterExpression" />.
		/// </summary>
		/// <value>
		///   Schedule of interest. Default = <see cref="ExpressionSchedule.EveryPage" />.
		/// </value>
		[DefaultValue( ExpressionSchedule.EveryPage )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule LayouterExpressionSchedule
		{
			get { return this.LayouterExpressionScheduleInternal; }
			set { this.LayouterExpressionScheduleInternal = value; }
		}

		/// <summary>
		///   Gets or sets a user-defined immutable value associated with this object.
		/// </summary>
		/// <value>
		///   User-defined immutable value associated with the object.
		/// </value>
		[DefaultValue( null )]
		public object Tag;

		/// <summary>
		///   <i>This member supports the Xceed infrastructure and is not intended to be used directly from your code.</i>
		/// </summary>
		protected int Flags;

		/// <summary>
		///   <i>This member supports the Xceed infrastructure and is not intended to be used directly from your code.</i>
		/// </summary>
		protected const int FirstUnusedFlagBit = 9;

		#region Internals

		/// <summary>
		/// Holds min, max, default and fixed sizes together, so every size property above reads and
		/// writes it.
		/// </summary>
		protected SizeLimits           SizeLimitOverridesInternal;
		protected SizeLimitsExpression SizeLimitOverridesExpressionInternal;
		protected ExpressionSchedule   SizeLimitOverridesExpressionScheduleInternal;

		protected double               WeightInternal;
		protected DoubleExpression     WeightExpressionInternal;
		protected ExpressionSchedule   WeightExpressionScheduleInternal;

		protected DoubleExpression     MinWidthExpressionInternal;
		protected ExpressionSchedule   MinWidthExpressionScheduleInternal;

		protected DoubleExpression     MinHeightExpressionInternal;
		protected ExpressionSchedule   MinHeightExpressionScheduleInternal;

		protected DoubleExpression     MaxWidthExpressionInternal;
		protected ExpressionSchedule   MaxWidthExpressionScheduleInternal;

		protected DoubleExpression     MaxHeightExpressionInternal;
		protected ExpressionSchedule   MaxHeightExpressionScheduleInternal;

		protected DoubleExpression     DefaultWidthExpressionInternal;
		protected ExpressionSchedule   DefaultWidthExpressionScheduleInternal;

		protected DoubleExpression     DefaultHeightExpressionInternal;
		protected ExpressionSchedule   DefaultHeightExpressionScheduleInternal;

		protected DoubleExpression     WidthExpressionInternal;
		protected ExpressionSchedule   WidthExpressionScheduleInternal;

		protected DoubleExpression     HeightExpressionInternal;
		protected ExpressionSchedule   HeightExpressionScheduleInternal;

		protected SizeDExpression      SizeExpressionInternal;
		protected ExpressionSchedule   SizeExpressionScheduleInternal;

		protected BooleanExpression    UseDefaultWidthExpressionInternal;
		protected ExpressionSchedule   UseDefaultWidthExpressionScheduleInternal;

		protected BooleanExpression    UseDefaultHeightExpressionInternal;
		protected ExpressionSchedule   UseDefaultHeightExpressionScheduleInternal;

		protected BooleanExpression    UseDefaultSizeExpressionInternal;
		protected ExpressionSchedule   UseDefaultSizeExpressionScheduleInternal;

		protected StepRuleCollection           HorizontalStepRulesInternal;
		protected StepRuleCollectionExpression HorizontalStepRulesExpressionInternal;
		protected ExpressionSchedule           HorizontalStepRulesExpressionScheduleInternal;

		protected StepRuleCollection           VerticalStepRulesInternal;
		protected StepRuleCollectionExpression VerticalStepRulesExpressionInternal;
		protected ExpressionSchedule           VerticalStepRulesExpressionScheduleInternal;

		/// <summary>
		/// Kept apart from the horizontal and vertical step rule expressions; setting it does not
		/// clear them.
		/// </summary>
		protected StepRuleCollectionExpression StepRulesExpressionInternal;
		protected ExpressionSchedule           StepRulesExpressionScheduleInternal;

		protected Layouter            LayouterInternal;
		protected LayouterExpression  LayouterExpressionInternal;
		protected ExpressionSchedule  LayouterExpressionScheduleInternal;

		#endregion
	}
}
