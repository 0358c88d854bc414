/*
 * Weak event manager that lets listeners follow a column's NotifyFilteringDistinctValuesChanged
 * event without the column keeping them alive. Callers use the static AddListener and
 * RemoveListener, which reject null arguments and forward to the shared manager from
 * CurrentManager; the base WeakEventManager then calls StartListening and StopListening to hook or
 * unhook the column's event, and DeliverEvent passes each raised event on to the registered
 * IWeakEventListener instances.
 */
using System;
using System.Linq.Expressions;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class FilteringDistinctValuesNotifyCollectionChangedEventManager : WeakEventManager
  {
    private FilteringDistinctValuesNotifyCollectionChangedEventManager()
    {
    }

    private static FilteringDistinctValuesNotifyCollectionChangedEventManager CurrentManager
    {
      get
      {
        Type managerType = typeof( FilteringDistinctValuesNotifyCollectionChangedEventManager );
        // Creates and registers the manager on first use so later calls get the same instance.
        FilteringDistinctValuesNotifyCollectionChangedEventManager manager = ( FilteringDistinctValuesNotifyCollectionChangedEventManager )GetCurrentManager( managerType );

        if( manager == null )
        {
          manager = new FilteringDistinctValuesNotifyCollectionChangedEventManager();
          SetCurrentManager( managerType, manager );
        }

        return manager;
      }
    }

    internal static void AddListener( ColumnBase source, IWeakEventListener listener )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );
      if( listener == null )
        throw new ArgumentNullException( "listener" );

      CurrentManager.ProtectedAddListener( source, listener );
    }

    internal static void RemoveListener( ColumnBase source, IWeakEventListener listener )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );
      if( listener == null )
        throw new ArgumentNullException( "listener" );

      CurrentManager.ProtectedRemoveListener( source, listener );
    }

    /// <summary>
    /// The cast holds because AddListener only accepts ColumnBase sources.
    /// </summary>
    protected override void StartListening( object source )
    {
      ( ( ColumnBase )source ).NotifyFilteringDistinctValuesChanged += this.DeliverEvent;
    }

    protected override void StopListening( object source )
    {
      ( ( ColumnBase )source ).NotifyFilteringDistinctValuesChanged -= this.DeliverEvent;
    }
  }
}
