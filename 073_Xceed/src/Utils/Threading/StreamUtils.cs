/*
 * Loops over sequential streams until a requested byte count has been read or written, and returns
 * status codes instead of throwing. ReadStream stops quietly on a zero-length read; the _FALSE and
 * _FAIL variants turn a short read into S_FALSE or E_FAIL. WriteStream returns E_FAIL when a write
 * makes no progress.
 */
using System;

namespace Xceed.Utils.Threading
{
  internal static class StreamUtils
  {
    private const UInt32 kBlockSize = ( 1u << 31 );

    public static uint ReadStream( ISequentialReadStream stream, byte[] data, int offset, ref uint processedSize )
    {
      // processedSize carries the requested count in and the count read out; for example, a
      // request of 100 with reads of 60 and then 0 leaves 60 and still returns 0.
      uint remaining = processedSize;
      processedSize = 0;

      while( remaining != 0 )
      {
        uint sizeTry = ( uint )( remaining < kBlockSize ? ( int )remaining : int.MinValue );
        uint processedLoc = ( uint )stream.Read( data, offset, ( int )sizeTry );

        processedSize += processedLoc;

        offset += ( int )processedLoc;
        remaining -= processedLoc;

        if( processedLoc == 0 )
          return 0;//S_OK
      }

      return 0;//S_OK
    }

    public static uint ReadStream_FALSE( ISequentialReadStream stream, byte[] data, int offset, uint size )
    {
      uint processedSize = size;

      uint result = StreamUtils.ReadStream( stream, data, offset, ref processedSize );
      if( result != 0 )
        return result;

      // A short read is S_FALSE here rather than an error.
      if( size != processedSize )
        return 1; // S_FALSE;

      return 0;//S_OK;
    }

    public static uint ReadStream_FAIL( ISequentialReadStream stream, byte[] data, int offset, uint size )
    {
      uint processedSize = size;

      uint result = StreamUtils.ReadStream( stream, data, offset, ref processedSize );
      if( result != 0 )
        return result;

      if( size != processedSize )
        return MyWindows.E_FAIL;

      return 0;//S_OK;
    }

    public static uint WriteStream( ISequentialWriteStream stream, byte[] data, int offset, uint size )
    {
      while( size != 0 )
      {
        uint sizeTry = ( uint )( size < kBlockSize ? ( int )size : int.MinValue );
        uint processedSizeLocal = ( uint )stream.Write( data, offset, ( int )sizeTry );

        offset += ( int )processedSizeLocal;
        size -= processedSizeLocal;

        // A zero-length write would otherwise loop forever on the same remaining size.
        if( processedSizeLocal == 0 )
          return MyWindows.E_FAIL; //it should have progresssed so we should not return S_OK
      }

      return 0;//S_OK;
    }
  }
}
