/*
 * Defines protocol layers that connect and disconnect once, a manager that stacks those layers and
 * finds them by type, and a list of algorithm names that copies its changes into linked lists.
 * SSHProtocolManager creates layers through its provider in LayerProtocol and keeps them lowest
 * first. It disconnects them in reverse order in DoDisconnect. GetProtocol can connect a layer
 * with the connection manager stored by DoConnect, so a layer connected before DoConnect has run
 * gets a null manager. All access to the manager's layer list happens under one lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.SSH.Core
{
  /// <summary>
  /// A layer of the SSH protocol stack (transport, authentication, connection), connected once
  /// on a connection manager.
  /// </summary>
  public abstract class SSHProtocol : ISSHProtocol
  {
    protected SSHConnectionManager ConnectionManagerInternal;
    private ISSHProtocol m_lowerProtocol;
    private bool m_connected;

    public SSHConnectionManager ConnectionManager
    {
      get { return this.ConnectionManagerInternal; }
    }

    public ISSHProtocol LowerProtocol
    {
      get { return m_lowerProtocol; }
      set { m_lowerProtocol = value; }
    }

    public bool IsConnected
    {
      get { return m_connected; }
    }

    public void Connect( SSHConnectionManager connectionManager )
    {
      // A second Connect while connected does nothing, even when it is given a different
      // connection manager.
      if( m_connected )
        return;

      // The manager is stored before DoConnect so that an override can read ConnectionManager. The
      // flag is set only after DoConnect returns, so if DoConnect throws, the layer stays
      // unconnected and a later Connect tries again.
      this.ConnectionManagerInternal = connectionManager;
      this.DoConnect( connectionManager );
      m_connected = true;
    }

    public void Disconnect()
    {
      if( !m_connected )
        return;

      // The flag is cleared before DoDisconnect, so if DoDisconnect throws, the layer still counts
      // as disconnected and a second Disconnect does not run it again.
      m_connected = false;
      this.DoDisconnect();
    }

    protected virtual void DoConnect( SSHConnectionManager connectionManager )
    {
    }

    protected virtual void DoDisconnect()
    {
    }
  }

  /// <summary>
  /// Holds the protocol layers of a connection, lowest first. The provider creates them.
  /// </summary>
  public class SSHProtocolManager
  {
    private readonly ISSHProtocolProvider m_provider;
    private readonly List<SSHProtocol> m_protocols = new List<SSHProtocol>();
    private readonly object m_lock = new object();
    private SSHConnectionManager m_connectionManager;

    public SSHProtocolManager( ISSHProtocolProvider protocolProvider )
    {
      m_provider = protocolProvider;
    }

    public void DoConnect( SSHConnectionManager connectionManager )
    {
      m_connectionManager = connectionManager;
    }

    /// <summary>
    /// Disconnects the layers from the top down and drops them.
    /// </summary>
    public void DoDisconnect()
    {
      SSHProtocol[] protocols;

      lock( m_lock )
      {
        // The layers' Disconnect calls run on this copy, outside the lock.
        protocols = m_protocols.ToArray();
      }

      // The top layer goes first: with transport, authentication and connection stacked in that
      // order, connection disconnects first.
      for( int i = protocols.Length - 1; i >= 0; i-- )
      {
        try
        {
          protocols[ i ].Disconnect();
        }
        catch( Exception ex )
        {
          // A layer that throws is traced and the remaining layers still disconnect. Without a
          // connection manager, the exception is dropped without being traced.
          if( m_connectionManager != null )
            m_connectionManager.TraceWriter.WriteLine( "SSHProtocolManager.DoDisconnect(): {0} threw {1}: {2}", protocols[ i ].GetType().Name, ex.GetType().Name, ex.Message );
        }
      }
    }

    /// <summary>
    /// The first layer that is a T; with mustExist, its absence throws. With connect, a layer
    /// not connected yet is connected first.
    /// </summary>
    public T GetProtocol<T>( bool mustExist ) where T : class
    {
      return this.GetProtocol<T>( mustExist, false );
    }

    public T GetProtocol<T>( bool mustExist, bool connect ) where T : class
    {
      T protocol = null;

      lock( m_lock )
      {
        // The search follows stack order, so the lowest layer that is a T wins.
        foreach( SSHProtocol candidate in m_protocols )
        {
          protocol = candidate as T;

          if( protocol != null )
            break;
        }
      }

      if( protocol == null )
      {
        if( mustExist )
          throw new SSHException( "The {0} protocol layer is not available.", typeof( T ).Name );

        return null;
      }

      if( connect )
      {
        // Every entry of m_protocols is an SSHProtocol, so this cast through object succeeds even
        // though T is only constrained to class.
        SSHProtocol layer = (SSHProtocol)(object)protocol;

        if( !layer.IsConnected )
          layer.Connect( m_connectionManager );
      }

      return protocol;
    }

    /// <summary>
    /// Puts a layer of type T over the lower one. With reuse, a T already stacked is returned;
    /// else a new one replaces it.
    /// </summary>
    public T LayerProtocol<T>( ISSHProtocol lowerProtocol, bool reuse ) where T : SSHProtocol
    {
      lock( m_lock )
      {
        // The match uses "is T", so a layer of a type derived from T also counts as one.
        int index = m_protocols.FindIndex( delegate( SSHProtocol p ) { return p is T; } );

        if( ( index >= 0 ) && reuse )
          return (T)m_protocols[ index ];

        T protocol = (T)m_provider.CreateProtocol( typeof( T ) );
        protocol.LowerProtocol = lowerProtocol;

        // The replacement takes the old layer's position in the stack. The old layer is not
        // disconnected here.
        if( index >= 0 )
          m_protocols[ index ] = protocol;
        else
          m_protocols.Add( protocol );

        return protocol;
      }
    }
  }

  /// <summary>
  /// An ordered list of algorithm names, in order of preference. Changes made through a list
  /// built over linked lists are made to each of them as well.
  /// </summary>
  public class SSHAlgorithmList : IEnumerable<string>
  {
    private readonly List<string> m_names;
    private readonly SSHAlgorithmList[] m_linkedLists;

    public SSHAlgorithmList()
      : this( new string[ 0 ] )
    {
    }

    public SSHAlgorithmList( IEnumerable<string> names )
    {
      m_names = new List<string>( names );
      m_linkedLists = new SSHAlgorithmList[ 0 ];
    }

    public SSHAlgorithmList( IEnumerable<string> names, IEnumerable<string> defaultNames, SSHAlgorithmList[] linkedLists )
    {
      // A null names falls back to defaultNames. Either sequence is copied into a new list.
      m_names = new List<string>( names ?? defaultNames );
      m_linkedLists = linkedLists ?? new SSHAlgorithmList[ 0 ];
    }

    public int Count
    {
      get { return m_names.Count; }
    }

    public string this[ int index ]
    {
      get { return m_names[ index ]; }
    }

    public void Add( string name )
    {
      this.Change( delegate( List<string> list ) { list.Add( name ); } );
    }

    public void Insert( int index, string name )
    {
      // The index is clamped to the count: inserting at 10 into a list of 3 names appends the
      // name. A negative index still throws.
      this.Change( delegate( List<string> list ) { list.Insert( Math.Min( index, list.Count ), name ); } );
    }

    public bool Remove( string name )
    {
      // The result reflects only this list; the linked lists are changed either way.
      bool removed = m_names.Contains( name );
      this.Change( delegate( List<string> list ) { list.Remove( name ); } );
      return removed;
    }

    public void Clear()
    {
      this.Change( delegate( List<string> list ) { list.Clear(); } );
    }

    public bool Contains( string name )
    {
      return m_names.Contains( name );
    }

    public string[] ToArray()
    {
      return m_names.ToArray();
    }

    public IEnumerator<string> GetEnumerator()
    {
      // Enumeration runs over a copy, so changing the list during a foreach does not throw.
      return ( (IEnumerable<string>)m_names.ToArray() ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    public override string ToString()
    {
      return string.Join( ",", m_names );
    }

    private void Change( Action<List<string>> change )
    {
      // Each list is locked on its own; no lock is held across two lists.
      lock( m_names )
      {
        change( m_names );
      }

      foreach( SSHAlgorithmList linked in m_linkedLists )
      {
        // This list is skipped, along with any linked list that shares its name list, so a change
        // is never applied twice to the same List.
        if( !object.ReferenceEquals( linked, this ) && !object.ReferenceEquals( linked.m_names, m_names ) )
        {
          lock( linked.m_names )
          {
            change( linked.m_names );
          }
        }
      }
    }
  }
}
