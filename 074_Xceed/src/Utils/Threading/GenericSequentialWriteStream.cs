/*
 * Adapts a Stream for sequential writes. Write reports the full count because Stream.Write either
 * takes every byte or throws, and Dispose closes the Stream.
 */
using System;
using System.IO;

namespace Xceed.Utils.Threading
{
  internal class GenericSequentialWriteStream : ISequentialWriteStream, IDisposable
  {
    public GenericSequentialWriteStream(Stream stream)
    {
      m_stream = stream;
    }

    public void Dispose()
    {
      if (m_stream != null)
        m_stream.Close();

      m_stream = null;
    }

    public Int32 Write(Byte[] buffer, Int32 offset, Int32 count)
    {
      m_stream.Write(buffer, offset, count);
      return count;
    }

    private Stream m_stream;
  }
}
