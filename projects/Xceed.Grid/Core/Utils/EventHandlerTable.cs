// Ported from 009_XceedEditors/src/Collections/EventHandlerTable.cs (namespace Xceed.Grid.Collections).
using System;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Collections
{
  /// <summary>
  /// Maps event keys to multicast delegates.
  /// </summary>
  public class EventHandlerTable : System.ICloneable
  {
		#region Public Methods

    public EventHandlerTable()
    {
      m_events = new LightHashtable();
    }

    public EventHandlerTable( EventHandlerTable template )
    {
      if( template == null )
        throw new ArgumentNullException( "template" );

      m_events = new LightHashtable( template.m_events );
    }

    public virtual Delegate this[ object eventKey ]
    {
      get
      {
        return ( Delegate )m_events[ eventKey ];
      }
      set
      {
        m_events[ eventKey ] = value;
      }
    }

    public virtual void AddHandler( object eventKey, Delegate handler )
    {
      // Delegate.Combine treats a null first argument as empty, so a key's first handler is stored
      // as is.
      m_events[ eventKey ] = Delegate.Combine( ( Delegate )m_events[ eventKey ], handler );
    }

    public virtual void RemoveHandler( object eventKey, Delegate handler )
    {
      // Delegate.Remove returns null when the last handler goes; the key then stays with a null
      // value.
      m_events[ eventKey ] = Delegate.Remove( ( Delegate )m_events[ eventKey ], handler );
    }

    public object Clone()
    {
      return new EventHandlerTable( this );
    }

    /// <summary>
    /// Keys already present here win; handlers under a shared key are not merged.
    /// </summary>
    public virtual void Combine( EventHandlerTable eventHandlerTable )
    {
      if (eventHandlerTable.m_events != null)
      {
        foreach (object key in eventHandlerTable.m_events.Keys)
        {
          if (!m_events.Contains(key))
            this.m_events.Add(key, eventHandlerTable.m_events[key]);
        }
      }
    }

    #endregion // Public Methods

    #region Private Fields

    private LightHashtable m_events;

    #endregion // Private Fields
  }
}
