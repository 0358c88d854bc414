/*
 * Buffers writes to a seekable stream in a 4 MiB ring cache that holds one contiguous range of
 * bytes, so that scattered small writes reach the stream as larger runs. Allocate and Init must
 * both run before Write. Write, Seek and SetSize move only a virtual position and size. MyWrite
 * drains the front of the cached range to the stream, and Dispose(true) brings the stream in line
 * with the virtual state.
 */
using System;
using System.IO;
using Xceed.FileSystem;

namespace Xceed.Utils.Threading
{
  internal class CCacheOutStream : IWriteStream, ISequentialWriteStream, IDisposable, ISeekStream
  {
    public CCacheOutStream()
    {
      _cache = null;
    }

    public bool Allocate()
    {
      if (_cache == null)
        _cache = new byte[kCacheSize];
      return (_cache != null);
    }

    public UInt32 Init(IWriteStream stream)
    {
      _virtPos = _phyPos = 0;

      _stream = stream;
      _virtPos = (UInt64)_stream.Seek(0, SeekOrigin.Current);
      _virtSize = (UInt64)_stream.Seek(0, SeekOrigin.End);
      _virtPos = (UInt64)_stream.Seek((long)_virtPos, SeekOrigin.Begin);
      _phyPos = _virtPos;
      _phySize = _virtSize;
      _cachedPos = 0;
      _cachedSize = 0;

      return (0);
    }

    const UInt32 kCacheBlockSize = 1048576;
    const UInt32 kCacheSize = (4 * kCacheBlockSize);
    const UInt32 kCacheMask = (kCacheSize - 1);

    /// <summary>
    /// Drains up to size bytes from the front of the cached range in passes that stop at the ring
    /// end: with _cachedPos at 4194204, a pass writes at most 100 bytes and the next pass starts at
    /// ring index 0. A nonzero code stops the drain and leaves the rest cached.
    /// </summary>
    UInt32 MyWrite(UInt32 size)
    {
      while ((size != 0) && (_cachedSize != 0))
      {
        if (_phyPos != _cachedPos)
        {
          _phyPos = (UInt64)_stream.Seek((long)_cachedPos, SeekOrigin.Begin);
        }

        UInt32 error;
        UInt32 startPos = (UInt32)(_cachedPos) & kCacheMask;
        UInt32 count = Math.Min(kCacheSize - startPos, _cachedSize);
        count = Math.Min(count, size); ;
        if ((error = StreamUtils.WriteStream(_stream, _cache, (Int32)startPos, count)) != 0)
        {
          return error;
        }
        _phyPos += count;
        if (_phySize < _phyPos)
          _phySize = _phyPos;
        _cachedPos += count;
        _cachedSize -= count;
        size -= count;
      }

      return 0;
    }

    UInt32 FlushCache()
    {
      return MyWrite(_cachedSize);
    }

    /// <summary>
    /// Drains up to the next 1 MiB boundary: with _cachedPos at 1500000 the offset within the block
    /// is 451424, so 597152 bytes go out.
    /// </summary>
    private UInt32 MyWriteBlock()
    {
      return MyWrite(kCacheBlockSize - ((UInt32)_cachedPos & (kCacheBlockSize - 1)));
    }

    private static void CheckError(UInt32 error)
    {
      if (error != 0)
        throw new IOException("Writing to the underlying stream failed with code " + error + ".");
    }

    #region Dispose
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// On explicit disposal the cache is flushed, then the stream is trimmed or extended to the
    /// virtual size and left at the virtual position. A failed flush throws and keeps the cache.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (_cache != null)
      {
        if (disposing)
        {
          CheckError(FlushCache());

          if (_virtSize != _phySize)
          {
            _stream.SetSize((long)_virtSize);
          }

          if (_virtPos != _phyPos)
          {
            _stream.Seek((long)_virtPos, SeekOrigin.Begin);
          }
        }

        _cache = null;
      }
    }
    #endregion

    #region IWriteStream Members
    /// <summary>
    /// Takes at most one contiguous piece of data and returns its length, which may be less than
    /// size, so callers must loop. The piece stops at the ring end, at the end of the cached range
    /// when overwriting, or before the cache front when appending.
    /// </summary>
    public Int32 Write(Byte[] data, Int32 offset, Int32 size)
    {
      Int32 realProcessedSize = 0;
      if (size == 0)
      {
        return (realProcessedSize);
      }

      UInt64 beginVirtPos = _virtPos;

      if (_cachedSize != 0)
      {
        if (_virtPos < _cachedPos)
        {
          CheckError(FlushCache());
        }
        else
        {
          UInt64 virtOffset = _cachedPos + _cachedSize;
          if (virtOffset < _virtPos)
          {
            // A gap that starts inside the file must keep its bytes, so the cache is drained; a
            // gap past the physical end is zero-filled in the cache instead.
            if (virtOffset < _phySize)
            {
              CheckError(FlushCache());
            }
            else
              beginVirtPos = virtOffset;
          }
        }
      }

      // Writing past the physical end with nothing cached starts the cache there, so the bytes
      // before _virtPos are written as zeros.
      if ((_cachedSize == 0) && (_phySize < _virtPos))
        beginVirtPos = _cachedPos = _phySize;

      if (beginVirtPos != _virtPos)
      {
        for (; ; )
        {
          UInt64 virtOffset = _cachedPos + _cachedSize;
          UInt32 startPos = (UInt32)(virtOffset) & kCacheMask;
          UInt32 curSize = kCacheSize - startPos;
          if (curSize > (_virtPos - virtOffset))
            curSize = (UInt32)(_virtPos - virtOffset);
          if (curSize == 0) break;
          while (curSize > kCacheSize - _cachedSize)
            CheckError(MyWriteBlock());
          Array.Clear(_cache, (Int32)startPos, (Int32)curSize);
          _cachedSize += curSize;
        }
      }

      if (_cachedSize == 0)
        _cachedPos = _virtPos;
      UInt32 startPos1 = (UInt32)_virtPos & kCacheMask;
      size = (Int32)Math.Min((UInt32)size, kCacheSize - startPos1);
      UInt64 rem = _cachedPos + _cachedSize;
      if (_virtPos != rem)
      {
        size = (Int32)Math.Min((UInt32)size, (UInt32)(rem - _virtPos));
      }
      else
      {
        // A full ring drains one block first. For example, full at _cachedPos 0 with _virtPos 4
        // MiB, _cachedPos becomes 1 MiB and the append is capped at 1048576 bytes so it cannot
        // overrun the cached front.
        if (_cachedSize == kCacheSize)
          CheckError(MyWriteBlock());

        UInt32 startPos = (UInt32)(_cachedPos) & kCacheMask;
        if (startPos > startPos1)
        {
          size = (Int32)Math.Min((UInt32)size, startPos - startPos1);
        }

        _cachedSize += (UInt32)size;
      }

      Buffer.BlockCopy(data, offset, _cache, (Int32)startPos1, size);

      realProcessedSize = size;
      _virtPos += (UInt32)size;
      if (_virtSize < _virtPos)
        _virtSize = _virtPos;
      return (realProcessedSize);
    }
    #endregion

    #region ISeekStream Members
    /// <summary>
    /// Moves only the virtual position, without touching the stream; a negative result throws.
    /// </summary>
    public Int64 Seek(Int64 offset, SeekOrigin seekOrigin)
    {
      switch (seekOrigin)
      {
        case SeekOrigin.Current:
          offset += (Int64)_virtPos;
          goto case SeekOrigin.Begin;
        case SeekOrigin.End:
          offset += (Int64)_virtSize;
          goto case SeekOrigin.Begin;
        case SeekOrigin.Begin:
          {
            if (offset < 0)
              throw new ArgumentOutOfRangeException("offset");
            _virtPos = (UInt64)offset;
            return offset;
          }
        default:
          {
            break;
          }
      }
      throw new InvalidOperationException();
    }

    /// <summary>
    /// The stream shrinks at once only when the new size is below the physical size; growth waits
    /// for Dispose. Cached bytes from the new size on are dropped: with 50 bytes cached at 100,
    /// size 120 keeps 20 and size 80 empties the cache at 80.
    /// </summary>
    public void SetSize(Int64 _newSize)
    {
      UInt64 newSize = (UInt64)_newSize;
      _virtSize = newSize;
      if (newSize < _phySize)
      {
        _stream.SetSize((Int64)newSize);
        _phySize = newSize;
      }
      if (newSize <= _cachedPos)
      {
        _cachedSize = 0;
        _cachedPos = newSize;
      }

      if (newSize < (_cachedPos + _cachedSize))
        _cachedSize = (UInt32)(newSize - _cachedPos);
    }

    private IWriteStream _stream;
    Byte[] _cache;

    UInt64 _virtPos;
    UInt64 _virtSize;

    UInt64 _phyPos;
    UInt64 _phySize;

    UInt64 _cachedPos;
    UInt32 _cachedSize;
    #endregion
  }
}
