using System;
using System.Collections;
using System.ComponentModel;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// Root of the grid elements: a property bag and an event table keyed by static objects, both
  /// looked up through the template the element was created from. A value set on the element
  /// hides the template's; a handler added to the template also runs for its instances.
  /// DetachFromTemplate copies the template's entries and handlers so the element stands alone.
  /// </summary>
  public abstract class GridElementBase
  {
    /// <summary>
    /// Returned by GetPropertyValue when neither the element nor its template holds a value.
    /// </summary>
    public static readonly object PropertyNotSetObject = new object();

    protected GridElementBase()
    {
    }

    protected GridElementBase( GridElementBase template )
    {
      m_template = template;
    }

    #region Template

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public GridElementBase Template
    {
      get { return m_template; }
    }

    internal void SetTemplate( GridElementBase template )
    {
      m_template = template;
    }

    /// <summary>
    /// Copies the template's entries (those not set here) and handlers into this element, then
    /// forgets the template.
    /// </summary>
    internal virtual void DetachFromTemplate()
    {
      if( m_template == null )
        return;

      this.CopyEntriesFrom( m_template, true );
      m_template = null;
    }

    /// <summary>
    /// Detaches the element from the template it was cloned from; detachedObjects records the
    /// elements already detached, so an element shared by several paths is detached once.
    /// </summary>
    internal void DetachFromTemplate( GridElementBase template, bool deep, Hashtable detachedObjects, bool force )
    {
      if( ( detachedObjects != null ) && detachedObjects.Contains( this ) )
        return;

      if( ( m_template == null ) && ( template != null ) )
        m_template = template;

      this.DetachFromTemplate();

      if( detachedObjects != null )
        detachedObjects[ this ] = true;
    }

    /// <summary>
    /// Copies the entries of source (its own and those it gets from its template). With
    /// keepExisting, a value already set here wins.
    /// </summary>
    internal void CopyEntriesFrom( GridElementBase source, bool keepExisting )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      ArrayList chain = new ArrayList();

      for( GridElementBase element = source; element != null; element = element.m_template )
        chain.Insert( 0, element );

      foreach( GridElementBase element in chain )
      {
        if( element.m_properties != null )
        {
          foreach( DictionaryEntry entry in element.m_properties )
          {
            if( keepExisting && this.Properties.Contains( entry.Key ) )
              continue;

            this.Properties[ entry.Key ] = entry.Value;
          }
        }

        if( ( element.m_events != null ) && ( !object.ReferenceEquals( element, this ) ) )
        {
          foreach( DictionaryEntry entry in element.m_events )
            this.EventTable[ entry.Key ] = Delegate.Combine( ( Delegate )this.EventTable[ entry.Key ], ( Delegate )entry.Value );
        }
      }
    }

    #endregion

    #region Property bag

    /// <summary>
    /// The values set on this element itself.
    /// </summary>
    internal Hashtable Properties
    {
      get
      {
        if( m_properties == null )
          m_properties = new Hashtable();

        return m_properties;
      }
    }

    /// <summary>
    /// The element's value, else its template's, else PropertyNotSetObject.
    /// </summary>
    protected internal object GetPropertyValue( object key )
    {
      if( ( m_properties != null ) && ( m_properties.Contains( key ) ) )
        return m_properties[ key ];

      if( m_template != null )
        return m_template.GetPropertyValue( key );

      return GridElementBase.PropertyNotSetObject;
    }

    protected internal void SetPropertyValue( object key, object value )
    {
      this.Properties[ key ] = value;
      this.OnPropertyValueSet();
    }

    /// <summary>
    /// Called when a value is set on the element itself.
    /// </summary>
    internal virtual void OnPropertyValueSet()
    {
    }

    /// <summary>
    /// True when the element or its template holds a value.
    /// </summary>
    protected internal bool IsPropertyDefined( object key )
    {
      if( ( m_properties != null ) && ( m_properties.Contains( key ) ) )
        return true;

      return this.IsTemplatePropertyDefined( key );
    }

    protected internal bool IsTemplatePropertyDefined( object key )
    {
      return ( m_template != null ) && ( m_template.IsPropertyDefined( key ) );
    }

    protected internal void RemovePropertyValue( object key )
    {
      if( m_properties != null )
        m_properties.Remove( key );
    }

    /// <summary>
    /// The element's own value, or null: the template is not consulted.
    /// </summary>
    protected internal object GetEntryValue( object key )
    {
      if( m_properties == null )
        return null;

      return m_properties[ key ];
    }

    #endregion

    #region Events

    private Hashtable EventTable
    {
      get
      {
        if( m_events == null )
          m_events = new Hashtable();

        return m_events;
      }
    }

    protected internal void AddHandler( object key, Delegate handler )
    {
      this.EventTable[ key ] = Delegate.Combine( ( Delegate )this.EventTable[ key ], handler );
    }

    protected internal void RemoveHandler( object key, Delegate handler )
    {
      Delegate remaining = Delegate.Remove( ( Delegate )this.EventTable[ key ], handler );

      if( remaining == null )
        m_events.Remove( key );
      else
        m_events[ key ] = remaining;
    }

    /// <summary>
    /// The handlers of the element followed by those of its template chain.
    /// </summary>
    protected internal Delegate GetEventHandler( object key )
    {
      Delegate handler = ( m_events == null ) ? null : ( Delegate )m_events[ key ];

      if( m_template != null )
        handler = Delegate.Combine( handler, m_template.GetEventHandler( key ) );

      return handler;
    }

    /// <summary>
    /// Calls the handlers of the key with this element as sender.
    /// </summary>
    protected internal void RaiseEvent( object key, EventArgs e )
    {
      Delegate handler = this.GetEventHandler( key );

      if( handler != null )
        handler.DynamicInvoke( new object[] { this, e } );
    }

    #endregion

    private GridElementBase m_template; // = null
    private Hashtable m_properties; // = null
    private Hashtable m_events; // = null
  }
}
