/*
 * Describes a report element that repeats one child element, with the repetitions driven by a
 * ForExpression. Every constructor sends its arguments through Initialize. When no For is given,
 * it defaults to a CounterForExpression(1). When no layouter is given, it defaults to the vertical
 * layouter. When no limit is given, MaxRepetitions defaults to -1. MaxRepetitionsPerPage always
 * starts at -1. Each value can also come from an expression, and each expression has a schedule
 * that defaults to EveryPage. The class only stores these settings; the RepeatElementRenderer
 * named in its attribute acts on them.
 */
using System;
using System.ComponentModel;

using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	[ 
	  DefaultRenderer( typeof( RepeatElementRenderer ) ),
	]
	internal class RepeatElement : ElementContainer, IElementContainer
	{
		#region Variables --------------------------------------------------
		/// <summary>
		/// Starts at -1 in every constructor; none of them takes a per-page limit.
		/// </summary>
		protected int                    MaxRepetitionsPerPageInternal;
		protected Int32Expression        MaxRepetitionsPerPageExpressionInternal;
		protected ExpressionSchedule     MaxRepetitionsPerPageExpressionScheduleInternal;

		/// <summary>
		/// Private, unlike the other fields, so subclasses must go through the MaxRepetitions
		/// property.
		/// </summary>
		private   int                    MaxRepetitionsInternal;
		protected Int32Expression        MaxRepetitionsExpressionInternal;
		protected ExpressionSchedule     MaxRepetitionsExpressionScheduleInternal;
		
		protected Element                ElementInternal;
		protected ElementExpression      ElementExpressionInternal;
		protected ExpressionSchedule     ElementExpressionScheduleInternal;

		protected ForExpression          ForInternal;
		#endregion

		#region Constructors -----------------------------------------------
		public RepeatElement()
			: base()
		{
			// The default For is a CounterForExpression built with 1.
			Initialize( new CounterForExpression( 1 ) /* For */, null /* Element */, Layouters.VerticalLayouter /* Layouter */, -1 /* MaxRepetitions */ );
		}

		public RepeatElement( Element element )
			: base()
		{
			Initialize( new CounterForExpression( 1 ) /* For */, element /* Element */, Layouters.VerticalLayouter /* Layouter */, -1 /* MaxRepetitions */ );
		}

		public RepeatElement( ForExpression expression )
			: base()
		{
			Initialize( expression /* For */, null /* Element */, Layouters.VerticalLayouter /* Layouter */, -1 /* MaxRepetitions */ );
		}

		public RepeatElement( ForExpression expression, Element element )
			: base()
		{
			Initialize( expression /* For */, element /* Element */, Layouters.VerticalLayouter /* Layouter */, -1 /* MaxRepetitions */ );
		}

		public RepeatElement( int maxRepetitions, ForExpression expression, Element element )
			: base()
		{
			Initialize( expression /* For */, element /* Element */, Layouters.VerticalLayouter /* Layouter */, maxRepetitions /* MaxRepetitions */ );
			// Only the constructors that take an explicit maxRepetitions turn on KeepTogether.
			KeepTogether = true;
		}

		public RepeatElement( int maxRepetitions, ForExpression expression, Element element, params Border[] borders )
			: base( borders )
		{
			Initialize( expression /* For */, element /* Element */, Layouters.VerticalLayouter /* Layouter */, maxRepetitions /* MaxRepetitions */ );
			KeepTogether = true;
		}

		public RepeatElement( Element element, Layouter layouter )
			: base()
		{
			Initialize( new CounterForExpression( 1 ) /* For */, element /* Element */, layouter /* Layouter */, -1 /* MaxRepetitions */ );
		}
      	
		public RepeatElement( Element element, ForExpression expression, Layouter layouter )
			: base()
		{
			Initialize( expression /* For */, element /* Element */, layouter /* Layouter */, -1 /* MaxRepetitions */ );
		}

		private void Initialize( ForExpression expression, Element element, Layouter layouter, int maxRepetitions )
		{
			ForInternal = expression;
			// Assigned through the property rather than the field, so the self-repetition check
			// applies here too.
			this.Element = element;
			LayouterInternal = layouter;

			// -1 matches the DefaultValue attribute on MaxRepetitionsPerPage.
			MaxRepetitionsPerPageInternal = -1;

			MaxRepetitionsInternal = maxRepetitions;
			ElementExpressionInternal = null;
			// Each expression schedule starts at EveryPage, which matches its DefaultValue
			// attribute.
			ElementExpressionScheduleInternal = ExpressionSchedule.EveryPage;

			MaxRepetitionsExpressionInternal = null;
			MaxRepetitionsExpressionScheduleInternal = ExpressionSchedule.EveryPage;

			MaxRepetitionsPerPageExpressionInternal = null;
			MaxRepetitionsPerPageExpressionScheduleInternal = ExpressionSchedule.EveryPage;
		}
		#endregion

		#region Properties -------------------------------------------------
		#region MaxRepetitionsPerPage Property
		[DefaultValue( -1 )]
		public int MaxRepetitionsPerPage
		{
			get
			{
				return MaxRepetitionsPerPageInternal;
			}
			set
			{
				MaxRepetitionsPerPageInternal = value;
			}
		}
		#endregion

		#region MaxRepetitionsPerPageExpression Property
		[DefaultValue( (Int32Expression) null )]
		public Int32Expression MaxRepetitionsPerPageExpression
		{
			get
			{
				return MaxRepetitionsPerPageExpressionInternal;
			}
			set
			{
				MaxRepetitionsPerPageExpressionInternal = value;
			}
		}
		#endregion

		#region MaxRepetitionsPerPageExpressionSchedule Property
		[
		DefaultValue( ExpressionSchedule.EveryPage ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public ExpressionSchedule MaxRepetitionsPerPageExpressionSchedule
		{
			get
			{
				return MaxRepetitionsPerPageExpressionScheduleInternal;
			}
			set
			{
				MaxRepetitionsPerPageExpressionScheduleInternal = value;
			}
		}
		#endregion

		#region MaxRepetitions Property
		[DefaultValue( -1 )]
		public int MaxRepetitions
		{
			get
			{
				return MaxRepetitionsInternal;
			}
			set
			{
				MaxRepetitionsInternal = value;
			}
		}
		#endregion

		#region MaxRepetitionsExpression Property
		[DefaultValue( (Int32Expression) null )]
		public Int32Expression MaxRepetitionsExpression
		{
			get
			{
				return MaxRepetitionsExpressionInternal;
			}
			set
			{
				MaxRepetitionsExpressionInternal = value;
			}
		}
		#endregion

		#region MaxRepetitionsExpressionSchedule Property
		[
		DefaultValue( ExpressionSchedule.EveryPage ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public ExpressionSchedule MaxRepetitionsExpressionSchedule
		{
			get
			{
				return MaxRepetitionsExpressionScheduleInternal;
			}
			set
			{
				MaxRepetitionsExpressionScheduleInternal = value;
			}
		}
		#endregion

		#region Element Property
		[DefaultValue( (Element) null )]
		public Element Element
		{
			get
			{
				return ElementInternal;
			}
			set
			{
				// Only the element itself is rejected, with an ArgumentException. Null is
				// accepted, as are deeper cycles such as a container holding this repeat element.
				if( value == this )
					throw new System.ArgumentException( "The element cannot repeat itself." );

				ElementInternal = value;
			}
		}
		#endregion

		#region ElementExpression Property
		[DefaultValue( (ElementExpression) null )]
		public ElementExpression ElementExpression
		{
			get
			{
				return ElementExpressionInternal;
			}
			set
			{
				ElementExpressionInternal = value;
			}
		}
		#endregion

		#region ElementExpressionSchedule Property
		[
		DefaultValue( ExpressionSchedule.EveryPage ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public ExpressionSchedule ElementExpressionSchedule
		{
			get
			{
				return ElementExpressionScheduleInternal;
			}
			set
			{
				ElementExpressionScheduleInternal = value;
			}
		}
		#endregion

		#region For Property
		public ForExpression For
		{
			get
			{
				return ForInternal;
			}
			set
			{
				ForInternal = value;
			}
		}
		#endregion

		#region IElementContainer.Element Property
		/// <summary>
		/// The explicit interface view returns the same repeated element as the Element property,
		/// typed as object.
		/// </summary>
		object IElementContainer.Element
		{
			get
			{
				return ElementInternal;
			}
		}
		#endregion
		#endregion
	}
}
