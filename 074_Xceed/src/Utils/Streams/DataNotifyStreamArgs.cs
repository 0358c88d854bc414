namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Arguments of the reading and writing notifications: the bytes read or written, in place in
  /// the caller's buffer.
  /// </summary>
  internal class DataNotifyStreamArgs : NotifyStreamArgs
  {
    public DataNotifyStreamArgs( object userData, byte[] buffer, int offset, int count )
      : base( userData )
    {
      m_buffer = buffer;
      m_offset = offset;
      m_count = count;
    }

    public byte[] Buffer
    {
      get { return m_buffer; }
    }

    public int Offset
    {
      get { return m_offset; }
    }

    public int Count
    {
      get { return m_count; }
    }

    private byte[] m_buffer;
    private int m_offset;
    private int m_count;
  }
}
