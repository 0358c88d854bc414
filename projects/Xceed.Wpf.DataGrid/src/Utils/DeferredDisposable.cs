using System;

namespace Xceed.Utils.Wpf
{
  // A defer counted by its owner (VirtualPage locks, VirtualPageManager's deferred queries): starting one
  // increments the owner's count, OnDeferStarted runs for the first; disposing decrements it, and when no defer
  // is left OnDeferEnding then OnDeferEnded run. All under the owner's SyncRoot.
  public abstract class DeferredDisposableState
  {
    // What the counting locks; a state of its own by default.
    protected virtual object SyncRoot
    {
      get
      {
        return this;
      }
    }

    protected abstract bool IsDeferred { get; }

    protected abstract void Increment();

    protected abstract void Decrement();

    protected virtual void OnDeferStarted()
    {
    }

    protected virtual void OnDeferEnding( bool disposing )
    {
    }

    protected virtual void OnDeferEnded( bool disposing )
    {
    }

    internal void Start()
    {
      lock( this.SyncRoot )
      {
        bool wasDeferred = this.IsDeferred;
        this.Increment();

        if( !wasDeferred )
          this.OnDeferStarted();
      }
    }

    internal void End( bool disposing )
    {
      lock( this.SyncRoot )
      {
        this.Decrement();

        if( this.IsDeferred )
          return;

        this.OnDeferEnding( disposing );
        this.OnDeferEnded( disposing );
      }
    }
  }

  // The handle of one defer: disposing it (once) ends the defer.
  public sealed class DeferredDisposable : IDisposable
  {
    public DeferredDisposable( DeferredDisposableState state )
    {
      if( state == null )
        throw new ArgumentNullException( "state" );

      m_state = state;
      state.Start();
    }

    public void Dispose()
    {
      var state = m_state;
      m_state = null;

      if( state != null )
        state.End( true );
    }

    private DeferredDisposableState m_state;
  }

  // Runs an action when disposed (once).
  internal sealed class ActionDisposable : IDisposable
  {
    internal ActionDisposable( Action action )
    {
      m_action = action;
    }

    public void Dispose()
    {
      var action = m_action;
      m_action = null;
      action?.Invoke();
    }

    private Action m_action;
  }
}
