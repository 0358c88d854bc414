/*
 * Reads and writes exact byte counts over the sequential stream interfaces, looping over partial
 * transfers in chunks of at most kBlockSize and reporting results as MyWindows codes.
 */
using System;

namespace Xceed.Utils.Threading
{
  internal static class StreamUtils
  {
    private const uint kBlockSize = 1u << 31;
    public static UInt32 ReadStream(ISequentialReadStream stream, Byte[] data, int offset, ref UInt32 processedSize)
    {
      // processedSize enters as the requested count and leaves as the bytes read; a zero-byte read
      // ends the loop early, and every path returns 0, so short reads show only in processedSize.
      UInt32 size = processedSize;
      processedSize = 0;
      while (size != 0)
      {
        UInt32 curSize = ((size < kBlockSize) ? size: kBlockSize);
        UInt32 processedSizeTemp = (UInt32)stream.Read(data, offset, (int)curSize);
        
        processedSize += processedSizeTemp;
        offset += ( int )processedSizeTemp;
        size -= processedSizeTemp;
        if (processedSizeTemp == 0)
          return 0;
      }
      
      return 0;
    }

    public static UInt32 ReadStream_FALSE(ISequentialReadStream stream, byte[] data, int offset, UInt32 size)
    {
      UInt32 realProcessedSize = size;
      UInt32 res = ReadStream(stream, data, offset, ref realProcessedSize);
      
      if (res != MyWindows.S_OK)
        return res;
      
      // Example: 100 bytes asked, the stream gives 60 then 0, so this returns S_FALSE;
      // ReadStream_FAIL returns E_FAIL for the same case.
      if (size != realProcessedSize)
        return MyWindows.S_FALSE;
      
      return MyWindows.S_OK;
    }
    
    public static UInt32 ReadStream_FAIL(ISequentialReadStream stream, byte[] data, int offset, UInt32 size)
    {
      UInt32 realProcessedSize = size;
      UInt32 res = ReadStream(stream, data, offset, ref realProcessedSize);
      
      if (res != MyWindows.S_OK)
        return res;
      
      if (size != realProcessedSize)
        return (MyWindows.E_FAIL);
      
      return MyWindows.S_OK;
    }
    
    public static UInt32 WriteStream(ISequentialWriteStream stream, byte[] data, int offset, UInt32 size)
    {
      while (size != 0)
      {
        uint curSize = ((size < kBlockSize) ? size: kBlockSize);
        uint processedSizeTemp = (uint)stream.Write(data, offset, (int)curSize);

        offset += (int)processedSizeTemp;
        size -= processedSizeTemp;
        // A write that accepts no bytes would never finish, so it returns E_FAIL with the rest
        // unwritten.
        if (processedSizeTemp == 0)
          return (MyWindows.E_FAIL);
      }
      return 0;
    }
  }
}
