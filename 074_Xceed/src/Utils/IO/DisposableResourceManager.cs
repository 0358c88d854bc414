using System;
using System.Collections.Generic;

namespace Xceed.Utils.IO
{
  /// <summary>
  /// One instance per id of a disposable resource (created on first request), disposed by Reset
  /// and Dispose.
  /// </summary>
  internal class DisposableResourceManager : IDisposable
  {
    public DisposableResourceManager()
    {
    }

    public T ObtainResource<T>( int id ) where T : class, IDisposable, new()
    {
      lock( m_resources )
      {
        // Only Dispose blocks further requests. After Reset alone, the next request creates a
        // fresh resource.
        if( m_disposed )
          throw new ObjectDisposedException( "DisposableResourceManager" );

        IDisposable resource;

        if( m_resources.TryGetValue( id, out resource ) )
        {
          T typed = resource as T;

          // An id holding a resource of another type throws rather than being replaced: one id
          // keeps one type until Reset.
          if( typed == null )
            throw new InvalidOperationException( "The resource " + id.ToString() + " is not a " + typeof( T ).Name + "." );

          return typed;
        }

        T created = new T();
        m_resources.Add( id, created );
        return created;
      }
    }

    public void Reset()
    {
      List<IDisposable> resources;

      lock( m_resources )
      {
        // The resources are copied and cleared under the lock but disposed outside it, so a slow
        // Dispose does not block ObtainResource.
        resources = new List<IDisposable>( m_resources.Values );
        m_resources.Clear();
      }

      foreach( IDisposable resource in resources )
        resource.Dispose();
    }

    public void Dispose()
    {
      this.Reset();
      m_disposed = true;
    }

    private Dictionary<int, IDisposable> m_resources = new Dictionary<int, IDisposable>();
    private bool m_disposed;
  }
}
