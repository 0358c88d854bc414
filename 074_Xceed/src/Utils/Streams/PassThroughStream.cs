using System.IO;

namespace Xceed.Utils.Streams
{
  internal static class PassThroughStream
  {
    /// <summary>
    /// Returns the first stream of type T found by following IPassThroughStream.InnerStream from
    /// the given stream (the stream itself included), or null.
    /// </summary>
    public static T Find<T>( Stream stream ) where T : class
    {
      object current = stream;

      while( current != null )
      {
        T found = current as T;

        if( found != null )
          return found;

        IPassThroughStream passThrough = current as IPassThroughStream;

        if( passThrough == null )
          break;

        current = passThrough.InnerStream;
      }

      return null;
    }
  }
}
