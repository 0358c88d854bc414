/*
 * Adapts a Stream to the seekable write interface, so it can serve as the stream under
 * CCacheOutStream. Write reports the full count since Stream.Write takes every byte or throws.
 * Seek passes straight through, SetSize maps to SetLength, and Dispose closes the Stream.
 */
using System;
using System.IO;

namespace Xceed.Utils.Threading
{
	internal class GenericWriteStream : IWriteStream, ISequentialWriteStream, IDisposable, ISeekStream
	{
    public GenericWriteStream( Stream stream )
		{
      m_stream = stream;
		}

    public void Dispose()
    {
      if (m_stream != null)
        m_stream.Close();

      m_stream = null;
    }

    #region ISequentialWriteStream Members

    public Int32 Write(Byte[] buffer, Int32 offset, Int32 count)
    {
      m_stream.Write(buffer, offset, count);
      return count;
    }

    #endregion

    #region ISeekStream Members

    public Int64 Seek(Int64 offset, SeekOrigin seekOrigin)
    {
      return m_stream.Seek( offset, seekOrigin );
    }

    public void SetSize(Int64 newSize)
    {
      m_stream.SetLength( newSize );
    }

    #endregion

    private Stream m_stream;
  }
}
