using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Xceed.Utils
{
  // A flag raised for the life of the IDisposable that Set returns (re-entrance guards).
  public sealed class AutoResetFlag
  {
    internal AutoResetFlag( bool singleInstance )
    {
      m_singleInstance = singleInstance;
    }

    public bool IsSet
    {
      get
      {
        return m_count > 0;
      }
    }

    public IDisposable Set()
    {
      // A single-instance flag rejects nesting; otherwise nested Sets are counted and IsSet holds
      // until each returned object is disposed.
      if( m_singleInstance && m_count > 0 )
        throw new InvalidOperationException( "The flag is already set." );

      m_count++;
      return new Xceed.Utils.Wpf.ActionDisposable( () => m_count-- );
    }

    private readonly bool m_singleInstance;
    private int m_count;
  }

  public static class AutoResetFlagFactory
  {
    public static AutoResetFlag Create( bool singleInstance )
    {
      return new AutoResetFlag( singleInstance );
    }
  }

  public static class PropertyHelper
  {
    // The name of the property an expression reads (s => s.ContentTemplate gives "ContentTemplate").
    public static string GetPropertyName<TOwner, TValue>( Expression<Func<TOwner, TValue>> expression )
    {
      var body = expression.Body;
      var unary = body as UnaryExpression;
      // A property whose value is boxed or converted to TValue arrives wrapped in a Convert node.
      if( unary != null )
        body = unary.Operand;

      var member = body as MemberExpression;
      if( member == null )
        throw new ArgumentException( "The expression must read a property.", "expression" );

      // Field reads pass as well, and s => s.A.B gives only the last name, B.
      return member.Member.Name;
    }
  }
}

namespace Xceed.Utils.Math
{
  public static class DoubleUtil
  {
    // Equal within a relative epsilon (layout values that went through arithmetic).
    public static bool AreClose( double value1, double value2 )
    {
      if( value1 == value2 )
        return true;

      // The tolerance grows with the magnitudes, and the 10 keeps it above zero near zero; for
      // values near 100 it is about 4.7e-14.
      double epsilon = ( System.Math.Abs( value1 ) + System.Math.Abs( value2 ) + 10d ) * 2.2204460492503131e-016;
      double delta = value1 - value2;
      return ( -epsilon < delta ) && ( epsilon > delta );
    }
  }
}

namespace Xceed.Utils.Wpf
{
  // Visual tree walks.
  public static class TreeHelper
  {
    public static DependencyObject GetParent( DependencyObject element )
    {
      if( element == null )
        return null;

      if( element is Visual || element is System.Windows.Media.Media3D.Visual3D )
        return VisualTreeHelper.GetParent( element ) ?? LogicalTreeHelper.GetParent( element );

      return LogicalTreeHelper.GetParent( element );
    }

    public static int GetChildrenCount( DependencyObject element )
    {
      // Non-Visual elements, Visual3D included, report no children, so walks stop there.
      return ( element is Visual ) ? VisualTreeHelper.GetChildrenCount( element ) : 0;
    }

    public static DependencyObject GetChild( DependencyObject element, int index )
    {
      return VisualTreeHelper.GetChild( element, index );
    }

    public static T FindParent<T>( DependencyObject element ) where T : class
    {
      // Starts at the parent, so element itself never matches.
      for( var parent = GetParent( element ); parent != null; parent = GetParent( parent ) )
      {
        var match = parent as T;
        if( match != null )
          return match;
      }

      return null;
    }

    public static T FindChild<T>( DependencyObject element ) where T : class
    {
      // The root itself is never returned, only the first match below it in depth-first order.
      return GetDescendants<T>( new DepthFirstSearchTreeTraversalStrategy(), element, null, null ).FirstOrDefault();
    }

    public static bool IsDescendantOf( DependencyObject element, DependencyObject ancestor )
    {
      // Starts at element, so an element counts as its own descendant.
      for( var current = element; current != null; current = GetParent( current ) )
      {
        if( current == ancestor )
          return true;
      }

      return false;
    }

    // The descendants of root of type T passing filter, in the strategy's order; expand tells whether to go below
    // an element.
    public static IEnumerable<T> GetDescendants<T>( ITreeTraversalStrategy strategy, DependencyObject root, Func<T, bool> filter, Func<DependencyObject, bool> expand ) where T : class
    {
      foreach( var element in strategy.Traverse( root, expand ) )
      {
        var match = element as T;
        if( match != null && ( filter == null || filter( match ) ) )
          yield return match;
      }
    }
  }

  public interface ITreeTraversalStrategy
  {
    IEnumerable<DependencyObject> Traverse( DependencyObject root, Func<DependencyObject, bool> expand );
  }

  public sealed class DepthFirstSearchTreeTraversalStrategy : ITreeTraversalStrategy
  {
    public IEnumerable<DependencyObject> Traverse( DependencyObject root, Func<DependencyObject, bool> expand )
    {
      var stack = new Stack<DependencyObject>();
      // Children are pushed last to first so that the first child pops first; the root itself is
      // not yielded.
      for( int i = TreeHelper.GetChildrenCount( root ) - 1; i >= 0; i-- )
        stack.Push( TreeHelper.GetChild( root, i ) );

      while( stack.Count > 0 )
      {
        var element = stack.Pop();
        yield return element;

        // An element refused by expand is still yielded; only its children are skipped.
        if( expand != null && !expand( element ) )
          continue;

        for( int i = TreeHelper.GetChildrenCount( element ) - 1; i >= 0; i-- )
          stack.Push( TreeHelper.GetChild( element, i ) );
      }
    }
  }

  // Pumps the dispatcher: until a priority's work is done, or until an exit action runs or a timeout passes.
  public static class DispatcherHelper
  {
    public static void DoEvents( DispatcherPriority priority )
    {
      var frame = new DispatcherFrame();
      // The frame ends when this item runs, after the work queued ahead of it at this priority or
      // higher.
      Dispatcher.CurrentDispatcher.BeginInvoke( priority, new Action( () => frame.Continue = false ) );
      Dispatcher.PushFrame( frame );
    }

    // An action that, when run, ends the DoEvents waiting on it.
    public static Action RegisterExitAction()
    {
      var state = new ExitState();
      Action action = () =>
      {
        state.Exited = true;
        if( state.Frame != null )
          state.Frame.Continue = false;
      };

      // Keyed weakly by the delegate, so the state lives as long as the caller keeps the action.
      s_states.Add( action, state );
      return action;
    }

    // True when the exit action ran; false when the timeout passed first.
    public static bool DoEvents( Action exitAction, TimeSpan timeout )
    {
      ExitState state;
      if( exitAction == null || !s_states.TryGetValue( exitAction, out state ) )
        return false;

      // An exit action that already ran returns at once, without pumping.
      if( state.Exited )
        return true;

      state.Frame = new DispatcherFrame();
      // A zero or negative timeout means 30 seconds.
      var timer = new DispatcherTimer { Interval = ( timeout > TimeSpan.Zero ) ? timeout : TimeSpan.FromSeconds( 30 ) };
      timer.Tick += ( s, e ) =>
      {
        timer.Stop();
        state.Frame.Continue = false;
      };

      timer.Start();
      Dispatcher.PushFrame( state.Frame );
      // Stopped here as well, since the exit action may end the frame before the timer fires.
      timer.Stop();
      return state.Exited;
    }

    private sealed class ExitState
    {
      internal bool Exited;
      internal DispatcherFrame Frame;
    }

    private static readonly ConditionalWeakTable<Action, ExitState> s_states = new ConditionalWeakTable<Action, ExitState>();
  }

  // A dispatcher timer that holds its Tick handlers' targets weakly, so a running timer keeps no control alive.
  public sealed class WeakTimer
  {
    public WeakTimer()
      : this( TimeSpan.Zero )
    {
    }

    public WeakTimer( TimeSpan interval )
    {
      m_timer = new DispatcherTimer { Interval = interval };
      m_timer.Tick += this.OnTick;
    }

    public TimeSpan Interval
    {
      get { return m_timer.Interval; }
      set { m_timer.Interval = value; }
    }

    public bool IsEnabled { get { return m_timer.IsEnabled; } }

    public event EventHandler Tick
    {
      // The delegate itself is held weakly: a handler nothing else references, such as a lambda,
      // may be collected and stop firing.
      add { m_handlers.Add( new WeakReference<EventHandler>( value ) ); }
      // Removal also drops handlers that were already collected.
      remove { m_handlers.RemoveAll( r => { EventHandler h; return !r.TryGetTarget( out h ) || h == value; } ); }
    }

    public void Start() { m_timer.Start(); }
    public void Stop() { m_timer.Stop(); }

    private void OnTick( object sender, EventArgs e )
    {
      // A copy is walked so that handlers may subscribe or unsubscribe during a tick.
      foreach( var reference in m_handlers.ToList() )
      {
        EventHandler handler;
        if( reference.TryGetTarget( out handler ) )
          handler( this, e );
        else
          m_handlers.Remove( reference );
      }
    }

    private readonly DispatcherTimer m_timer;
    private readonly List<WeakReference<EventHandler>> m_handlers = new List<WeakReference<EventHandler>>();
  }
}

namespace Xceed.Wpf.DataGrid
{
  internal static class CollectionExtensions
  {
    // What changed from source to target, compared with comparer: items only in target are added, only in source
    // removed.
    internal static void Diff<T>( this IList<T> source, IList<T> target, IEqualityComparer<T> comparer, ICollection<T> added, ICollection<T> removed )
    {
      // Set membership decides: source a,b and target b,c give added c and removed a.
      var sourceSet = new HashSet<T>( source, comparer ?? EqualityComparer<T>.Default );
      var targetSet = new HashSet<T>( target, comparer ?? EqualityComparer<T>.Default );

      // A target item present twice is added twice; a null collection is skipped.
      foreach( var item in target.Where( item => !sourceSet.Contains( item ) ) )
        added?.Add( item );

      foreach( var item in source.Where( item => !targetSet.Contains( item ) ) )
        removed?.Add( item );
    }

    // Same, and items in both whose position changed are moved.
    internal static void Diff<T>( this IEnumerable<T> source, IEnumerable<T> target, ICollection<T> added, ICollection<T> removed, ICollection<T> moved )
    {
      var sourceList = source.ToList();
      var targetList = target.ToList();
      sourceList.Diff( targetList, null, added, removed );

      // Shared items are compared by relative position: a,b,c against c,a,b puts all three in
      // moved.
      var kept = sourceList.Where( targetList.Contains ).ToList();
      var keptInTarget = targetList.Where( sourceList.Contains ).ToList();
      for( int i = 0; i < kept.Count; i++ )
      {
        if( !EqualityComparer<T>.Default.Equals( kept[ i ], keptInTarget[ i ] ) )
          moved?.Add( kept[ i ] );
      }
    }

    // One change standing for both: two replacements of neighbouring ranges join; anything else is a reset.
    internal static NotifyCollectionChangedEventArgs MergeWith( this NotifyCollectionChangedEventArgs first, NotifyCollectionChangedEventArgs second )
    {
      if( first == null )
        return second;

      if( second == null )
        return first;

      // Joins only when the second range starts right after the first's new items: first at 2 with
      // 3 items, second at 5.
      if( first.Action == NotifyCollectionChangedAction.Replace && second.Action == NotifyCollectionChangedAction.Replace
        && second.NewStartingIndex == first.NewStartingIndex + first.NewItems.Count )
      {
        var newItems = first.NewItems.Cast<object>().Concat( second.NewItems.Cast<object>() ).ToList();
        var oldItems = first.OldItems.Cast<object>().Concat( second.OldItems.Cast<object>() ).ToList();
        return new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, newItems, oldItems, first.NewStartingIndex );
      }

      return new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );
    }
  }
}
