/*
 * A container element that holds an ElementCollection and arranges it with a Layouter, vertical
 * unless a constructor or ElementsLayouting picks another. Each constructor sets the layouter and
 * the collection, then calls Group's own Initialize. ElementContainer's Initialize has already run
 * in the base constructor, so values set here, such as Spacing and KeepTogether, replace its
 * defaults. The group enumerates its elements directly and exposes the same collection through
 * IGroup.Items.
 */
using System.Collections;
using System.ComponentModel;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	[DefaultRenderer( typeof( GroupRenderer ) )]
	internal class Group : ElementContainer, IGroup, IEnumerable
	{
		ElementsLayouting m_elementsLayouting;
		protected ElementCollection ElementsInternal;
		protected ElementCollectionExpression ElementsExpressionInternal;
		protected ExpressionSchedule ElementsExpressionScheduleInternal;

		public Group()
		{
			this.Layouter = Layouters.VerticalLayouter;
			this.ElementsInternal = new ElementCollection();

			this.Initialize();
		}

		public Group( Layouter layouter )
		{
			this.Layouter = layouter;
			this.ElementsInternal = new ElementCollection();

			this.Initialize();
		}

		public Group( params Element[] elements )
		{
			this.Layouter = Layouters.VerticalLayouter;
			this.ElementsInternal = new ElementCollection();
			this.ElementsInternal.AddRange( elements );

			this.Initialize();
		}

		public Group( Layouter layouter, params Element[] elements )
		{
			this.Layouter = layouter;
			this.ElementsInternal = new ElementCollection();
			this.ElementsInternal.AddRange( elements );

			this.Initialize();
		}

		public Group( Layouter layouter, SpacingList spacing, params Element[] elements )
		{
			this.Layouter = layouter;
			this.ElementsInternal = new ElementCollection();
			this.ElementsInternal.AddRange( elements );
			// Assigned after the base defaults of 8 and 4, so the given spacing wins on both axes.
			this.Spacing = spacing;

			this.Initialize();
		}

		public Group( Layouter layouter, Element element, BorderCollection borders )
			: base( layouter, borders )
		{
			// Wraps the single element in a new one-item collection; the layouter and borders come
			// from the base constructor.
			this.ElementsInternal = new ElementCollection( new Element[] { element } );

			this.Initialize();
		}

		public Group( bool keepTogether, params Element[] elements )
		{
			this.Layouter = Layouters.VerticalLayouter;
			this.KeepTogether = keepTogether;
			this.ElementsInternal = new ElementCollection();
			this.ElementsInternal.AddRange( elements );

			this.Initialize();
		}

		public Group( ElementCollection elements )
		{
			this.Layouter = Layouters.VerticalLayouter;

			// A null collection becomes an empty one. A non-null collection is used as it is, not
			// copied, so later changes to it show up in the group.
			if( elements == null )
			{
				elements = new ElementCollection();
			}

			this.ElementsInternal = elements;

			this.Initialize();
		}

		private void Initialize()
		{
			this.ElementsExpressionInternal = null;
			this.ElementsExpressionScheduleInternal = ExpressionSchedule.OnSetup;
		}

		[DefaultValue( ElementsLayouting.Vertical )]
        public ElementsLayouting ElementsLayouting
		{
			get { return this.m_elementsLayouting; }
			set
			{
				// The layouter is replaced only when the value differs from the stored one.
				// Constructors set Layouter without updating this field, so assigning the value
				// the field already holds leaves a layouter chosen by a constructor in place.
				if( this.m_elementsLayouting != value )
				{
					this.m_elementsLayouting = value;

					switch( value )
					{
						case ElementsLayouting.Horizontal:
							this.Layouter = Layouters.HorizontalLayouter;
							break;

						case ElementsLayouting.Vertical:
							this.Layouter = Layouters.VerticalLayouter;
							break;

						case ElementsLayouting.Layered:
							this.Layouter = Layouters.LayeredLayouter;
							break;

						// Any other value is stored but leaves Layouter unchanged.
						default:
							break;
					}
				}
			}
		}

		#region GetEnumerator

		public IEnumerator GetEnumerator()
		{
			return this.ElementsInternal.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Exposes the same ElementCollection instance through the interface; CollectionBase
		/// supplies the IList implementation.
		/// </summary>
		IList IGroup.Items
		{
			get
			{
				return this.ElementsInternal;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public ElementCollection Elements
		{
			get
			{
				return this.ElementsInternal;
			}
		}

		[DefaultValue( null )]
		public ElementCollectionExpression ElementsExpression
		{
			get
			{
				return this.ElementsExpressionInternal;
			}
			set
			{
				this.ElementsExpressionInternal = value;
			}
		}

		[DefaultValue( ExpressionSchedule.OnSetup )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExpressionSchedule ElementsExpressionSchedule
		{
			get
			{
				return this.ElementsExpressionScheduleInternal;
			}
			set
			{
				this.ElementsExpressionScheduleInternal = value;
			}
		}
	}
}
