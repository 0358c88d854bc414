/*
 * Renders a page break as an element whose size limits cannot be met. While it is measured, the
 * minimum size on its break axis is pushed one unit past the constraint's maximum. The axis is a
 * per-renderer override set when the axis expression is evaluated, or else the element's axis.
 * Failing both, it is found from the parent list, and the default is vertical. SetupRender allows
 * one break and ResetRender clears the count. Render, Export or EndRender then use up that one
 * break, so PrepareRender succeeds only until the break has been taken.
 */
using System;

namespace Xceed.Reporting.Paper.Render
{
	internal class PageBreakRenderer : ElementRenderer
	{
		#region ref Constructors

		public PageBreakRenderer( PageBreak pageBreak )
			: base( pageBreak )
		{
		}

		#endregion ref Constructors

		#region ref Methods

		public override void GetMinMax(
			MinMax sizeLimits,
			MinMax constraints,
			LayoutableCollection parentList,
			object context )
		{
			// The context must be an Environment; the cast throws for anything else.
			Environment environment = ( Environment ) context;

			base.GetMinMax( sizeLimits, constraints, parentList, context );

			this.AreaInternal.Weight = 0.0;

			Axis axis = this.Axis;
			// None means neither the override nor the element sets an axis. The primary axis of
			// the parent list is used, and vertical is the last fallback.
			if( axis == Axis.None )
			{
				int dummy;
				axis = Engine.FindPrimaryAxis( ( ILayoutable ) this, parentList, out dummy );

				if( axis == Axis.None )
				{
					axis = Axis.Vertical;
				}
			}

			bool infinitePage = environment.IsCurrentPageInfinite();

			// Axis is tested bit by bit, so a value with both bits set makes both axes fail.
			if( ( axis & Axis.Horizontal ) != 0 )
			{
				this.ForceHorizontalSizeLimitsFailure( sizeLimits, constraints, infinitePage );
			}

			if( ( axis & Axis.Vertical ) != 0 )
			{
				this.ForceVerticalSizeLimitsFailure( sizeLimits, constraints, infinitePage );
			}
		}

		protected void ForceHorizontalSizeLimitsFailure(
			MinMax sizeLimits,
			MinMax constraints,
			bool infinitePage )
		{
			// Nothing can exceed an infinite constraint or page, so the minimum is left as it is;
			// adding 0 changes nothing.
			if( Limits.IsInfinite(constraints.MaxSize.Width) || infinitePage )
			{
				sizeLimits.MinSize.Width += 0;
			}
			else
			{
				// Example: a maximum width constraint of 500 gives a minimum width of 501.
				sizeLimits.MinSize.Width = constraints.MaxSize.Width + 1;
			}

			// Adding positive infinity makes the maximum unbounded, whatever its finite value was.
			sizeLimits.MaxSize.Width += double.PositiveInfinity;

			// The other axis keeps its minimum, and its maximum becomes unbounded.
			sizeLimits.MinSize.Height += 0;
			sizeLimits.MaxSize.Height += double.PositiveInfinity;
		}

		protected void ForceVerticalSizeLimitsFailure(
			MinMax sizeLimits,
			MinMax constraints,
			bool infinitePage )
		{
			if( Limits.IsInfinite( constraints.MaxSize.Height ) || infinitePage )
			{
				sizeLimits.MinSize.Height += 0;
			}
			else
			{
				// This adds to the current minimum; for example, a minimum height of 20 and a
				// maximum of 700 give 721.
				sizeLimits.MinSize.Height += constraints.MaxSize.Height + 1;
			}

			sizeLimits.MaxSize.Height += double.PositiveInfinity;

			sizeLimits.MinSize.Width += 0;
			sizeLimits.MaxSize.Width += double.PositiveInfinity;
		}

		/// <summary>
		/// Accepts the limits that cannot be met and gives the break zero space along the primary
		/// axis of the parent list.
		/// </summary>
		protected override void OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
		{
			eventArgs.Fit = true;

			Engine.SetZeroSpaceOnPrimaryAxis( eventArgs.SizeLimits, eventArgs.ParentList );
		}

		public override bool SetupRender( Environment environment )
		{
			// Each setup allows exactly one break.
			this.MaxBreaksInternal = 1;

			return base.SetupRender( environment );
		}

		public override void ResetRender( Environment environment )
		{
			base.ResetRender( environment );

			this.BreakCountInternal = 0;
		}

		public override bool PrepareRender( Environment environment )
		{
			// Once the count reaches the maximum, PrepareRender returns false even if the base
			// succeeds.
			return ( base.PrepareRender( environment ) && ( this.BreakCountInternal < this.MaxBreaksInternal ) );
		}

		public override bool Render( Environment environment )
		{
			// Rendering takes the break and returns false.
			this.BreakCountInternal++;
			return false;
		}

		public override bool Export( Exporter exporter, Environment environment )
		{
			this.BreakCountInternal++;
			return false;
		}

		public override bool EndRender( Environment environment, ref bool inconclusive )
		{
			base.EndRender( environment, ref inconclusive );

			// When neither Render nor Export took the break, EndRender takes it and reports more
			// content. With a maximum of 1 and a count of 0, it returns true and the count becomes
			// 1. The next call returns false.
			bool hasMoreContent = ( this.BreakCountInternal < this.MaxBreaksInternal );

			if( hasMoreContent )
			{
				this.BreakCountInternal++;
			}

			return hasMoreContent;
		}

		public override void EvaluateExpressions( ExpressionSchedule currentTime, Environment environment )
		{
#pragma warning disable 612, 618
			ExpressionSchedule schedule;
			PageBreak pageBreak = this.PageBreak;
			base.EvaluateExpressions( currentTime, environment );

			AxisExpression axisExpression = pageBreak.AxisExpression;
			if( axisExpression != null )
			{
				schedule = axisExpression.EvaluationSchedule;
				// The expression's own schedule comes first; Unspecified falls back to the
				// element's AxisExpressionSchedule.
				if( schedule == ExpressionSchedule.Unspecified )
				{
					schedule = pageBreak.AxisExpressionSchedule;
				}

				// The axis is evaluated only at the matching schedule, and the result is stored as
				// this renderer's override.
				if( schedule == currentTime )
				{
					Axis axis = axisExpression.EvaluateAxis( this, environment );
					this.Axis = axis;
				}
			}
#pragma warning restore 612, 618
		}

		#endregion ref Methods

		#region ref Properties

		[ BindToElementExpression( "AxisExpression", "AxisExpressionSchedule" ) ]
		public Axis Axis
		{
			get
			{
				// An override set through the setter wins over the element's axis.
				if( this.PropertyTable.Contains( PageBreakRenderer.AxisPropertyKey ) )
					return ( Axis ) this.PropertyTable[ PageBreakRenderer.AxisPropertyKey ];

				return this.PageBreak.Axis;
			}
			set
			{
				this.PropertyTable[ PageBreakRenderer.AxisPropertyKey ] = value;
			}
		}

		public PageBreak PageBreak
		{
			get
			{
				return ( PageBreak ) this.ElementInternal;
			}
		}

		#endregion ref Properties

		#region ref Members

		protected int BreakCountInternal;
		protected int MaxBreaksInternal;

		#endregion ref Members

		/// <summary>
		/// A private object instance used as the key, so no other code can collide with this
		/// property-table entry.
		/// </summary>
		private static readonly object AxisPropertyKey = new object();
	}
}
