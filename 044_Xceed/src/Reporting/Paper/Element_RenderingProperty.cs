using System;
using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets the description of an object of the underlying <see cref="Render.ElementRenderer" />
		///   type used to create <see cref="Render.ElementRenderer" /> instances for rendering this element.
		/// </summary>
		/// <value>
		///   Value of interest. Default = null.
		///   Doing this indicates whatever type is set on this class should be used.
		/// </value>
		/// <remarks>
		///   <para>
		///     Stores the value internally (<see cref="PropertyTable" />).
		///   </para>
		///	</remarks>
		[DefaultValue( null )]
		public Type RendererType
		{
			// Initialize never stores this, so it returns null until set. Storing null also reads
			// back as null.
			get
			{
				// Contains is checked because the key may be absent. The cast cannot fail, since
				// only this setter writes under this private key, and it takes a Type.
				if( this.PropertyTable.Contains( RendererTypePropertyKey ) )
					return (Type)this.PropertyTable[ RendererTypePropertyKey ];

				return null;
			}
			set
			{
				// The IDictionary indexer adds the entry or replaces an existing one.
				this.PropertyTable[ RendererTypePropertyKey ] = value;
			}
		}

		/// <summary>
		///   Gets or sets an arbitrary (but unique in this paginated working area) string that identifies
		///   this element.
		/// </summary>
		/// <value>
		///   Value of interest.
		/// </value>
		/// <remarks>
		///   <para>
		///     Stores the value internally (<see cref="PropertyTable" />).
		///   </para>
		///	</remarks>
		[DefaultValue( null )]
		public String Name
		{
			get
			{
				// Initialize always stores an entry. After construction this returns the stored
				// value, which is null only if null was assigned.
				if( this.PropertyTable.Contains( NamePropertyKey ) )
					return (String)this.PropertyTable[ NamePropertyKey ];

				return null;
			}
			set
			{
				this.PropertyTable[ NamePropertyKey ] = value;
			}
		}

		/// <summary>
		///   Raises the <see cref="Element.CreatingElementRenderer" /> event for an element.
		/// </summary>
		/// <param name="environment">
		///   The rendering environment passed in the event data.
		/// </param>
		/// <returns>
		///   The <see cref="Render.ElementRenderer" /> to be used for rendering the element.
		/// </returns>
		public Render.ElementRenderer TriggerCreatingElementRenderer( Render.Environment environment )
		{
			// Built from the environment alone. Handlers supply the renderer by setting it on
			// these args.
			ElementRendererEventArgs eventArgs = new ElementRendererEventArgs( environment );

			this.OnCreatingElementRenderer( eventArgs );

			// Returns the renderer left on the args after all handlers ran. With no handlers, it
			// is whatever the args held from construction.
			return eventArgs.ElementRenderer;
		}

		/// <summary>
		///   Occurs when an <see cref="ElementRenderer" /> object is about to be used to render an element.
		/// </summary>
		public event ElementRendererEventHandler CreatingElementRenderer;

		/// <summary>
		///   Raises the <see cref="Element.CreatingElementRenderer" /> event.
		/// </summary>
		/// <param name="eventArgs">A <see cref="ElementRendererEventArgs" /> that contains the event data.</param>
		protected virtual void OnCreatingElementRenderer( ElementRendererEventArgs eventArgs )
		{
			// Overrides must call the base method, or subscribed handlers will not run.
			if( this.CreatingElementRenderer != null )
			{
				// Handlers run in subscription order on the same args, so a later handler sees,
				// and may replace, an earlier one's result. An exception stops the chain and
				// propagates out of the Trigger method.
				this.CreatingElementRenderer( this, eventArgs );
			}
		}

		/// <summary>
		///   Raises the <see cref="Element.ElementRendererCreated" /> event for an element.
		/// </summary>
		public Render.ElementRenderer TriggerElementRendererCreated( Render.ElementRenderer elementRenderer, Render.Environment environment )
		{
			// Carries the created renderer. A handler can swap it for another before it is
			// returned.
			ElementRendererEventArgs eventArgs = new ElementRendererEventArgs( elementRenderer, environment );

			this.OnElementRendererCreated( eventArgs );

			return eventArgs.ElementRenderer;
		}

		/// <summary>
		///   Occurs when an <see cref="ElementRenderer" /> object has been created to render an element.
		/// </summary>
		public event ElementRendererEventHandler ElementRendererCreated;

		/// <summary>
		///   Raises the <see cref="Element.ElementRendererCreated" /> event.
		/// </summary>
		/// <param name="eventArgs">A <see cref="ElementRendererEventArgs" /> that contains the event data.</param>
		protected virtual void OnElementRendererCreated( ElementRendererEventArgs eventArgs )
		{
			if( this.ElementRendererCreated != null )
			{
				this.ElementRendererCreated( this, eventArgs );
			}
		}

		/// <summary>
		///   Raises the <see cref="Element.CreatingBorderRenderers" /> event for an element.
		/// </summary>
		/// <returns>
		///   The <see cref="Xceed.Reporting.Paper.BorderCollection" /> to be used for rendering the borders.
		/// </returns>
		public BorderCollection TriggerCreatingBorderRenderers( Render.ElementRenderer elementRenderer, Render.Environment environment )
		{
			// Handlers supply or change the border collection on these args.
			BorderRenderersEventArgs eventArgs = new BorderRenderersEventArgs( elementRenderer, environment );

			this.OnCreatingBorderRenderers( eventArgs );

			// Returns the collection from the args, not this element's Borders property.
			return eventArgs.Borders;
		}

		/// <summary>
		///   Occurs when the border renderers of an element are about to be created.
		/// </summary>
		public event BorderRenderersEventHandler CreatingBorderRenderers;

		/// <summary>
		///   Raises the <see cref="Element.CreatingBorderRenderers" /> event.
		/// </summary>
		/// <param name="eventArgs">A <see cref="BorderRenderersEventArgs" /> that contains the event data.</param>
		protected virtual void OnCreatingBorderRenderers( BorderRenderersEventArgs eventArgs )
		{
			if( this.CreatingBorderRenderers != null )
			{
				this.CreatingBorderRenderers( this, eventArgs );
			}
		}

		/// <summary>
		///   Raises the <see cref="Element.BorderRenderersCreated" /> event for an element.
		/// </summary>
		/// <returns>
		///   The <see cref="Render.ILayoutableRenderer" /> to be used for rendering the borders.
		/// </returns>
		public Render.ILayoutableRenderer TriggerBorderRenderersCreated( Render.ElementRenderer elementRenderer, Render.ILayoutableRenderer rootRenderer, Render.Environment environment )
		{
			// Carries the root renderer built for the borders. Handlers may wrap or replace it.
			BorderRenderersEventArgs eventArgs = new BorderRenderersEventArgs( elementRenderer, rootRenderer, environment );

			this.OnBorderRenderersCreated( eventArgs );

			// Returns the root renderer as the handlers left it.
			return eventArgs.RootRenderer;
		}

		/// <summary>
		///   Occurs when the border renderers of an element have been created.
		/// </summary>
		public event BorderRenderersEventHandler BorderRenderersCreated;

		/// <summary>
		///   Raises the <see cref="Element.BorderRenderersCreated" /> event.
		/// </summary>
		/// <param name="eventArgs">A <see cref="BorderRenderersEventArgs" /> that contains the event data.</param>
		protected virtual void OnBorderRenderersCreated( BorderRenderersEventArgs eventArgs )
		{
			if( this.BorderRenderersCreated != null )
			{
				this.BorderRenderersCreated( this, eventArgs );
			}
		}

		/// <summary>
		/// Fresh object instances compare by reference, so no other key can collide with them.
		/// Being private, only this class can reach these entries.
		/// </summary>
		private static readonly object RendererTypePropertyKey       = new object();
		private static readonly object NamePropertyKey               = new object();

		/// <summary>
		/// Created first in Initialize. Holds Name and RendererType, which have no fields of their
		/// own.
		/// </summary>
		protected System.Collections.IDictionary   PropertyTable;
	}
}
