/*
 * Groups renderers that lie in different places on a page so that they share size limits. Elements
 * are registered with AddElement, and each renderer later created for them is collected
 * automatically into the layoutables list. That list is the group's layout area, so asking the
 * layouter for min/max measures all collected renderers together. SetElementSizeLimits then pushes
 * the group's resulting limits, masked to height or width depending on Horizontal, onto each
 * element. It also recurses into nested groups. Reset drops the collected renderers but keeps
 * nested groups.
 */
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	internal class SynchronizedGroup : GenericReportingGroupLayoutable
	{
		#region Variables --------------------------------------------------
		private		bool		m_horizontal = false;
		protected	ElementCollection	Elements;
		/// <summary>
		/// This same instance is assigned to GroupArea.Layoutables, so adding to it changes what
		/// the layouter measures.
		/// </summary>
		protected	LayoutableCollection m_layoutables;
		#endregion

		#region Constructors -----------------------------------------------
		public SynchronizedGroup()
			: base(new GroupAreaResultsNonCopying())
		{
			Initialize( true, new ElementCollection() );
		}

		public SynchronizedGroup(bool horizontal)
			: base(new GroupAreaResultsNonCopying())
		{
			Initialize( horizontal, new ElementCollection() );
		}

		private void Initialize( bool horizontal, ElementCollection elements )
		{
			// The Horizontal setter writes this.Area.Layouter, so the base constructor must
			// already have created the area.
			this.Horizontal = horizontal;
			this.Elements = elements;		
			m_layoutables = new LayoutableCollection();
			GroupArea.Layoutables = this.m_layoutables;
		}
		#endregion

		#region Methods ----------------------------------------------------
		public void Reset()
		{
			// Walks backwards so that RemoveAt does not shift entries that have not been visited
			// yet.
			for(int i=m_layoutables.Count-1; i >= 0; i--)
			{
				SynchronizedGroup group = m_layoutables[i] as SynchronizedGroup;
				if(group != null)
				{
					group.Reset();
				}
				else
				{
					m_layoutables.RemoveAt(i);
				}
			}
		}

		public int AddElement( Element element)
		{
			int		returnVal = -1;
			if(element != null)
			{
				returnVal = Elements.Add( element );
				// From now on, each renderer created for this element is added to the group
				// through NewElementRendererCreated.
				element.ElementRendererCreated += new ElementRendererEventHandler( NewElementRendererCreated );
			}

			return returnVal;
		}

		public void RemoveElement(Element element)
		{
			if(element != null)
			{
				// Removing a newly created delegate works because delegates compare equal when
				// they share target and method.
				element.ElementRendererCreated -= new ElementRendererEventHandler( NewElementRendererCreated );
				Elements.Remove( element );
			}
		}

		public void RemoveElementAt(int index)
		{
			// The index must be valid in Elements; the event is detached before the element is
			// removed.
			Element element = Elements[index];
			if(element != null)
			{
				element.ElementRendererCreated -= new ElementRendererEventHandler( NewElementRendererCreated );
				Elements.RemoveAt( index );
			}
		}

		public int AddSynchronizedGroup(SynchronizedGroup group)
		{
			int returnVal = -1;
			if(group != null)
			{
				returnVal = m_layoutables.Add(group);
			}

			return returnVal;
		}

		public int AddElementRenderer(ElementRenderer elementRenderer)
		{
			int returnVal = -1;
			if(elementRenderer != null)
			{
				returnVal = m_layoutables.Add(elementRenderer);
			}

			return returnVal;
		}

		public void SetElementSizeLimits()
		{
			// Needs Results to be filled by a prior AskMinMax on this group, as
			// Synchronizer.Synchronize does.
			SizeLimits groupResults = this.GetEffectiveSizeLimits();
			foreach(ILayoutable layout in m_layoutables)
			{
				SynchronizedGroup group = layout as SynchronizedGroup;
				if(group != null)
				{
					group.SetElementSizeLimits();
				}
				else
				{
					ElementRenderer renderer = layout as ElementRenderer;
					if(renderer != null)
					{
						// Each renderer directly in this group combines its element's overrides
						// with the group's masked limits. Nested groups apply their own limits
						// instead.
						renderer.Element.SizeLimitOverrides &= groupResults;
					}
				}
			}

		}

		protected virtual SizeLimits GetEffectiveSizeLimits()
		{
			SizeLimits returnVal = this.Results.SizeLimits;
			if( this.Horizontal )
			{
				// A horizontal group masks to the height components only, and a vertical group
				// masks to the width components only.
				returnVal.Mask( MinMax.Components.AllHeight );
			}
			else
			{
				returnVal.Mask( MinMax.Components.AllWidth );
			}

			return returnVal;
		}

		private void NewElementRendererCreated(object sender, ElementRendererEventArgs eventArgs)
		{
			this.AddElementRenderer(eventArgs.ElementRenderer);
		}
		#endregion	

		#region Properties -------------------------------------------------
		public bool Horizontal
		{
			get
			{
				return m_horizontal;
			}
			set
			{
				m_horizontal = value;
				if( value )
				{
					// A true value selects the vertical layouter, and a false value selects the
					// horizontal one.
					this.Area.Layouter = Layouters.VerticalLayouter;
				}
				else
				{
					this.Area.Layouter = Layouters.HorizontalLayouter;
				}
			}
		}
		#endregion

	}
}
