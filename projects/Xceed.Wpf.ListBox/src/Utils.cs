using System;
using System.Windows;

namespace Xceed.Wpf.Utils
{
  /// <summary>
  /// Typed base of the list box's weak event managers: a manager listens to one kind of source,
  /// and its listeners are held weakly (System.Windows.WeakEventManager), so a source does not
  /// keep them alive.
  /// </summary>
  internal abstract class WeakEventManager<T> : WeakEventManager where T : class
  {
    protected abstract void StartListening( T source );

    protected abstract void StopListening( T source );

    protected sealed override void StartListening( object source )
    {
      this.StartListening( ( T )source );
    }

    protected sealed override void StopListening( object source )
    {
      this.StopListening( ( T )source );
    }

    protected void AddListenerProtected( T source, IWeakEventListener listener )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );
      if( listener == null )
        throw new ArgumentNullException( "listener" );

      this.ProtectedAddListener( source, listener );
    }

    protected void RemoveListenerProtected( T source, IWeakEventListener listener )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );
      if( listener == null )
        throw new ArgumentNullException( "listener" );

      this.ProtectedRemoveListener( source, listener );
    }
  }

  /// <summary>Comparison of layout values with a tolerance.</summary>
  internal static class LayoutUtils
  {
    private const double Epsilon = 1.53E-06;

    internal static bool AreClose( double value1, double value2 )
    {
      if( value1 == value2 )
        return true;

      double delta = value1 - value2;
      return ( delta < Epsilon ) && ( delta > -Epsilon );
    }
  }
}
