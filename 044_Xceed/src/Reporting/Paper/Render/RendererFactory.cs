/*
 * Creates report, page, element and generic renderers for one Environment. An element's renderer
 * comes from the creating event first, then the element's RendererType, then a
 * DefaultRendererAttribute lookup. Pages skip the event, and reports and generic sources use only
 * the attribute lookup. The attribute lookup walks base types and caches what it finds per type.
 * Element renderers are stored in the environment's renderer dictionary and have their OnCreation
 * expressions evaluated. Renderers with borders are wrapped by the border compiler, so the root
 * returned is a BorderRootRenderer while the out parameter still gives the element's own renderer.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Xceed.Reporting.Paper.Render
{
	internal class RendererFactory
	{
		#region ref Constructors

		public RendererFactory( Environment environment )
		{
			this.m_environment = environment;
			// The border compiler gets this factory.
			this.BorderCompiler = new BorderCompiler( this );
			this.Dictionary = new TypeToTypeDictionary();
		}

		#endregion ref Constructors

		public void Clear()
		{
			// Only the type cache is cleared; the environment and border compiler stay.
			this.Dictionary.Clear();
		}

		public ReportRenderer CreateReportRenderer( Report report )
		{
			ReportRenderer reportRenderer = null;

			if( report != null )
			{
				reportRenderer = this.CreateObject( report, new object[] { report } ) as ReportRenderer;
			}

			return reportRenderer;
		}

		public PageRenderer CreatePageRenderer( Page page )
		{
			PageRenderer pageRenderer = null;

			if( page != null )
			{
				object[] args = new object[] { page };

				Type rendererType = page.RendererType;
				if( rendererType != null )
				{
					// The type needs a constructor that takes the page. A type that is not a
					// PageRenderer yields null through the as-cast.
					pageRenderer = Activator.CreateInstance( rendererType, args ) as PageRenderer;
				}
				else
				{
					pageRenderer = this.CreateObject( page, args ) as PageRenderer;
				}
			}

			return pageRenderer;
		}

		public ILayoutableRenderer CreateElementRenderer( Element element )
		{
			ElementRenderer temp;
			return this.CreateElementRenderer( element, out temp );
		}

		public ILayoutableRenderer CreateElementRenderer( Element element, out ElementRenderer mainElementRenderer )
		{
			ILayoutableRenderer root;
			if( element != null )
			{
				ElementRenderer renderer;
				Environment environment = this.Environment;
				BorderCollection borders;
				RendererDictionary rendererDictionary = this.Environment.RendererDictionary;

				// A handler may supply a renderer here, which skips the type lookup altogether.
				renderer = element.TriggerCreatingElementRenderer( environment );

				if( renderer == null )
				{
					object[] args = new object[] { element };

					Type rendererType = element.RendererType;
					if( rendererType != null )
					{
						renderer = Activator.CreateInstance( rendererType, args ) as ElementRenderer;
					}
					else
					{
						renderer = this.CreateObject( element, args ) as ElementRenderer;
					}
				}

				// The created trigger may replace the renderer or return null. Its result is
				// stored in the dictionary either way.
				renderer = element.TriggerElementRendererCreated( renderer, environment );
				rendererDictionary[ element ] = renderer;

				// note: in case a property of the element used to initialiaze the
				// renderer is bound to an expression, it must be evaluated to get
				// its value, thus it's actually updated in OnCreation schedule.
				if( renderer != null )
					Engine.EvaluateRendererExpressions( ExpressionSchedule.OnCreation, renderer, environment );

				// Renderer may be null here, so its borders are read only when it exists.
				borders = ( renderer != null ) ? renderer.Borders : null;
				if( renderer != null && borders != null && borders.Count > 0 )
				{
					// The border trigger may replace the border list. Its created trigger must
					// return a BorderRootRenderer, or the cast throws.
					borders = element.TriggerCreatingBorderRenderers( renderer, environment );
					root = this.BorderCompiler.CompileBorders( borders, renderer, this.Environment );

					root = renderer.BorderRootRenderer = ( BorderRootRenderer ) element.TriggerBorderRenderersCreated( renderer, root, environment );
				}
				else
				{
					root = renderer;
				}


				mainElementRenderer = renderer;
			}
			else
			{
				root = null;
				mainElementRenderer = null;
			}

			return root;
		}

		public IRenderer CreateRenderer( object source )
		{
			IRenderer renderer = null;

			if( source != null )
			{
				renderer = this.CreateObject( source, new object[] { source } ) as IRenderer;
			}

			return renderer;
		}

		public ILayoutableRenderer CreateBorderRenderers( System.Collections.IList borders, IRepeatWithRenderer mainElementRenderer )
		{
			return this.BorderCompiler.CompileBorders( borders, mainElementRenderer, this.Environment );
		}

		protected object CreateObject( object source )
		{
			object rendererObject = null;

			if( source != null )
			{
				rendererObject = this.CreateObject( source, new object[] { source } );
			}

			return rendererObject;
		}

		protected object CreateObject( object source, object[] ctorArgs )
		{
			object rendererObject = null;

			if( source != null )
			{
				rendererObject = this.CreateObject( source.GetType(), ctorArgs );
			}


			return rendererObject;
		}

		protected object CreateObject( Type sourceType, object[] ctorArgs )
		{
			object rendererObject = null;

			if( sourceType != null )
			{
				// The cache is checked first, so repeat lookups for a cached type skip reflection.
				Type rendererType = this.Dictionary[ sourceType ];
				if( rendererType == null )
				{
					do
					{
						// Inherited attributes are included, and the first attribute found is
						// used.
						object[] rendererAttribs = sourceType.GetCustomAttributes( typeof( DefaultRendererAttribute ), true );
						if( rendererAttribs.Length > 0 )
						{
							rendererType = ( ( DefaultRendererAttribute ) rendererAttribs[ 0 ] ).RendererType;
						}
						else
						{
							// Moves to the base type only when no attribute is found. The loop
							// ends at the first renderer type or after Object, whose base is null.
							sourceType = sourceType.BaseType;
						}
					} while( ( rendererType == null ) && ( sourceType != null ) );

					if( rendererType != null )
					{
						// Cached under the type where the walk stopped.
						this.Dictionary[ sourceType ] = rendererType;
					}
					else
					{
						// When no type along the hierarchy names a renderer, the result is null
						// and nothing is cached.
						return rendererObject;
					}
				}

				// With no arguments the parameterless constructor is used; otherwise one that
				// matches ctorArgs.
				if( ctorArgs != null )
				{
					rendererObject = Activator.CreateInstance( rendererType, ctorArgs );
				}
				else
				{
					rendererObject = Activator.CreateInstance( rendererType );
				}
			}

			return rendererObject;
		}

		public Environment Environment
		{
			get
			{
				return this.m_environment;
			}
		}

		private Environment m_environment;

		#region ref Members

		protected BorderCompiler BorderCompiler;
		protected TypeToTypeDictionary Dictionary;

		protected class TypeToTypeDictionary : System.Collections.DictionaryBase
		{
			#region ref Methods

			public System.Type this[ System.Type type ]
			{
				get
				{
					// A type that is not present reads as null, which tells CreateObject to do the
					// attribute walk.
					System.Type value = ( System.Type ) this.Dictionary[ type ];

					return value;
				}
				set
				{
					this.Dictionary[ type ] = value;
				}
			}

			#endregion ref Methods
		}

		#endregion ref Members
	}
}
