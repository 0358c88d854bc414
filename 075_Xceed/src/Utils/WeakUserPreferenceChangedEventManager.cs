using System;
using System.Collections;
using Microsoft.Win32;

namespace Xceed.Utils
{
  /// <summary>
  /// Receives SystemEvents.UserPreferenceChanged through WeakUserPreferenceChangedEventManager.
  /// </summary>
  internal interface IWeakUserPreferenceChangedEventListener
  {
    void HandleUserPreferenceChanged( object sender, UserPreferenceChangedEventArgs e );
  }

  /// <summary>
  /// Forwards SystemEvents.UserPreferenceChanged to listeners held by weak references, so that a
  /// control that forgets to unsubscribe is not kept alive by the static system event.
  /// </summary>
  internal static class WeakUserPreferenceChangedEventManager
  {
    public static void Subscribe( IWeakUserPreferenceChangedEventListener listener )
    {
      if( listener == null )
        throw new ArgumentNullException( "listener" );

      lock( m_listeners )
      {
        WeakUserPreferenceChangedEventManager.Purge( null );
        m_listeners.Add( new WeakReference( listener ) );

        if( !m_subscribed )
        {
          SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler( WeakUserPreferenceChangedEventManager.OnUserPreferenceChanged );
          m_subscribed = true;
        }
      }
    }

    public static void Unsubscribe( IWeakUserPreferenceChangedEventListener listener )
    {
      lock( m_listeners )
      {
        WeakUserPreferenceChangedEventManager.Purge( listener );

        if( ( m_listeners.Count == 0 ) && ( m_subscribed ) )
        {
          SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler( WeakUserPreferenceChangedEventManager.OnUserPreferenceChanged );
          m_subscribed = false;
        }
      }
    }

    /// <summary>
    /// Drops the collected listeners and the one given.
    /// </summary>
    private static void Purge( IWeakUserPreferenceChangedEventListener removed )
    {
      for( int i = m_listeners.Count - 1; i >= 0; i-- )
      {
        object target = ( ( WeakReference )m_listeners[ i ] ).Target;

        if( ( target == null ) || ( object.ReferenceEquals( target, removed ) ) )
          m_listeners.RemoveAt( i );
      }
    }

    private static void OnUserPreferenceChanged( object sender, UserPreferenceChangedEventArgs e )
    {
      ArrayList listeners = new ArrayList();

      lock( m_listeners )
      {
        WeakUserPreferenceChangedEventManager.Purge( null );

        foreach( WeakReference reference in m_listeners )
        {
          object target = reference.Target;

          if( target != null )
            listeners.Add( target );
        }
      }

      // Called outside the lock: a listener may subscribe or unsubscribe from its handler.
      foreach( IWeakUserPreferenceChangedEventListener listener in listeners )
        listener.HandleUserPreferenceChanged( sender, e );
    }

    private static readonly ArrayList m_listeners = new ArrayList();
    private static bool m_subscribed;
  }
}
