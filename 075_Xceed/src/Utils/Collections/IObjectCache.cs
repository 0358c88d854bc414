using System;

namespace Xceed.Compression
{
  /// <summary>
  /// A cache of reusable objects: AcquireObject returns a cached object the predicate accepts (null if
  /// none), ReleaseObject gives one back.
  /// </summary>
  public interface IObjectCache<T>
  {
    T AcquireObject( Predicate<T> match );

    void ReleaseObject( T obj );
  }
}
