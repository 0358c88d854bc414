using System;
using System.Collections.Generic;

namespace Xceed.SSH.Core
{
  /// <summary>
  /// A pool of reusable objects held by weak references (the form of
  /// Xceed.Utils.Collections.ObjectCache, typed): AcquireObject reuses a released object after
  /// ResetObject, or creates one.
  /// </summary>
  internal abstract class ObjectCache<T> : IDisposable where T : class
  {
    private readonly object m_lock = new object();
    /// <summary>
    /// Weak references don't keep released objects alive; the collector may reclaim them, leaving
    /// dead entries.
    /// </summary>
    private readonly Stack<WeakReference> m_objects = new Stack<WeakReference>();

    protected abstract T CreateObject();

    protected virtual void ResetObject( T obj )
    {
    }

    protected virtual IDisposable ToIDisposable( T obj )
    {
      return obj as IDisposable;
    }

    public T AcquireObject()
    {
      T obj = null;

      lock( m_lock )
      {
        // Dead entries are popped and dropped until a live object is found or the stack is empty.
        while( ( obj == null ) && ( m_objects.Count > 0 ) )
          obj = m_objects.Pop().Target as T;
      }

      if( obj == null )
        return this.CreateObject();

      // Runs outside the lock; the object is already off the stack, so no other caller can get it.
      this.ResetObject( obj );
      return obj;
    }

    public void ReleaseObject( T obj )
    {
      if( obj == null )
        return;

      lock( m_lock )
      {
        // An object released twice is pushed twice and can be handed to two callers.
        m_objects.Push( new WeakReference( obj ) );
      }
    }

    public void Dispose()
    {
      lock( m_lock )
      {
        // Only released objects still alive are disposed; acquired ones are never touched.
        foreach( WeakReference reference in m_objects )
        {
          T obj = reference.Target as T;
          IDisposable disposable = ( obj != null ) ? this.ToIDisposable( obj ) : null;

          if( disposable != null )
            disposable.Dispose();
        }

        m_objects.Clear();
      }
    }
  }
}
