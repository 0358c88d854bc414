/*
 * Adapts a Stream for sequential reads. Read returns the Stream's count, which may be short or 0
 * at the end, and Dispose closes the Stream.
 */
using System;
using System.IO;

namespace Xceed.Utils.Threading
{
  internal class GenericSequentialReadStream : ISequentialReadStream, IDisposable
  {
    public GenericSequentialReadStream(Stream stream)
    {
      m_stream = stream;
    }

    public void Dispose()
    {
      if (m_stream != null)
        m_stream.Close();

      m_stream = null;
    }

    public int Read(byte[] buffer, int offset, int count)
    {
      return m_stream.Read(buffer, offset, count);
    }

    private Stream m_stream;
  }
}
