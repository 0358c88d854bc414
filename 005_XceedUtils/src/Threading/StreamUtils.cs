/*
 * Loops over sequential streams until a whole count is read or written, and turns the outcome into
 * HRESULT-style codes from MyWindows. ReadStream does the looping; ReadStream_FALSE and
 * ReadStream_FAIL call it and differ only in the code they return for a short read.
 */
using System;

using Xceed.FileSystem.Threading;
using Xceed.Utils.Exceptions;


namespace Xceed.Utils.Threading
{
  internal static class StreamUtils
  {
    const uint kBlockSize = ( ( UInt32 )1 << 31 );

    /// <summary>
    /// Returns the HRESULT of the operation; the number of bytes read is returned in processedSize.
    /// </summary>
    public static UInt32 ReadStream( ISequentialReadStream stream, Byte[] data, Int32 offset, ref UInt32 processedSize )
    {
      UInt32 size = processedSize;
      processedSize = 0;
      // A read that returns 0 counts as end of stream and stops early, still with S_OK. Example:
      // asking for 100 bytes from a stream that yields 60 and then 0 leaves processedSize at 60.
      while( size != 0 )
      {
        UInt32 curSize = ( size < kBlockSize ? ( UInt32 )size : kBlockSize );
        UInt32 processedSizeLocal = checked( ( UInt32 )stream.Read( data, offset, (Int32)curSize ) );
        processedSize = checked( processedSize + processedSizeLocal );
        offset = checked( offset + (Int32)processedSizeLocal );
        size = checked( size - processedSizeLocal );
        if( processedSizeLocal == 0 )
        {
          return MyWindows.S_OK;
        }
      }

      return MyWindows.S_OK;
    }

    public static UInt32 ReadStream_FALSE( ISequentialReadStream stream, Byte[] data, Int32 offset, UInt32 size )
    {
      UInt32 processedSizeLoc = size;
      UInt32 res = StreamUtils.ReadStream( stream, data, offset, ref processedSizeLoc );
      if( res != MyWindows.S_OK )
      {
        return res;
      }

      // A short read is reported as S_FALSE, not as an error.
      if( size != processedSizeLoc )
      {
        return MyWindows.S_FALSE;
      }

      return MyWindows.S_OK;
    }

    public static UInt32 ReadStream_FAIL( ISequentialReadStream stream, Byte[] data, Int32 offset, UInt32 size )
    {
      UInt32 processedSizeLoc = size;
      UInt32 res = StreamUtils.ReadStream( stream, data, offset, ref processedSizeLoc );
      if( res != MyWindows.S_OK )
      {
        return res;
      }

      // Here a short read is an error.
      if( size != processedSizeLoc )
      {
        return MyWindows.E_FAIL;
      }

      return MyWindows.S_OK;
    }

    /// <summary>
    /// Returns the HRESULT of the error.
    /// </summary>
    public static UInt32 WriteStream( ISequentialWriteStream stream, Byte[] data, Int32 offset, UInt32 size )
    {
      // A write that accepts 0 bytes ends the loop with E_FAIL; a partial write continues from the
      // new offset. Exceptions from the stream propagate unchanged.
      while( size != 0 )
      {
        UInt32 curSize = ( size < kBlockSize ? ( UInt32 )size : kBlockSize );
        UInt32 processedSizeLocal = checked( ( UInt32 )stream.Write( data, offset, (Int32)curSize ) );
        offset = checked( offset + (Int32)processedSizeLocal );
        size = checked( size - processedSizeLocal );
        if( processedSizeLocal == 0 )
        {
          return MyWindows.E_FAIL;
        }
      }

      return MyWindows.S_OK;
    }
  }
}
