/*
 * Weak event manager for the NotifiyCollectionChanged event of a ForeignKeyConfiguration, so
 * listeners can follow it without the configuration keeping them alive. The static AddListener and
 * RemoveListener check for null and forward to the manager found or created by CurrentManager; the
 * base class then hooks or unhooks the event in StartListening and StopListening, and DeliverEvent
 * hands each raised event to the registered IWeakEventListener instances.
 */
using System;
using System.Linq.Expressions;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class ForeignKeyConfigNotifyCollectionChangedEventManager : WeakEventManager
  {
    private ForeignKeyConfigNotifyCollectionChangedEventManager()
    {
    }

    private static ForeignKeyConfigNotifyCollectionChangedEventManager CurrentManager
    {
      get
      {
        Type managerType = typeof( ForeignKeyConfigNotifyCollectionChangedEventManager );
        ForeignKeyConfigNotifyCollectionChangedEventManager manager = ( ForeignKeyConfigNotifyCollectionChangedEventManager )GetCurrentManager( managerType );

        // A missing manager is created and registered once, so later calls reuse it.
        if( manager == null )
        {
          manager = new ForeignKeyConfigNotifyCollectionChangedEventManager();
          SetCurrentManager( managerType, manager );
        }

        return manager;
      }
    }

    internal static void AddListener( ForeignKeyConfiguration source, IWeakEventListener listener )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );
      if( listener == null )
        throw new ArgumentNullException( "listener" );

      CurrentManager.ProtectedAddListener( source, listener );
    }

    internal static void RemoveListener( ForeignKeyConfiguration source, IWeakEventListener listener )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );
      if( listener == null )
        throw new ArgumentNullException( "listener" );

      CurrentManager.ProtectedRemoveListener( source, listener );
    }

    /// <summary>
    /// The cast holds since AddListener only takes ForeignKeyConfiguration sources.
    /// </summary>
    protected override void StartListening( object source )
    {
      ( ( ForeignKeyConfiguration )source ).NotifiyCollectionChanged += this.DeliverEvent;
    }

    protected override void StopListening( object source )
    {
      ( ( ForeignKeyConfiguration )source ).NotifiyCollectionChanged -= this.DeliverEvent;
    }
  }
}
