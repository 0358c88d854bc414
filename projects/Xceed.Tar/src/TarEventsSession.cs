using System.Collections.Generic;
using Xceed.FileSystem;

namespace Xceed.Tar
{
  /// <summary>
  /// Events session of the tar operations: counts the items read from the tar file (TarAllItems)
  /// besides what every FileSystem session tracks.
  /// </summary>
  internal class TarEventsSession : FileSystemEventsSession
  {
    public TarEventsSession( FileSystemEvents events, object sender, object userData )
      : base( ( events == null ) ? FileSystemEvents.Empty : events, sender, userData, null )
    {
    }

    public ProgressionInfo TarAllItems
    {
      get
      {
        return m_tarAllItems;
      }
    }

    public void InitializeTotalItems( long total )
    {
      m_tarAllItems.Total = total;
      m_tarAllItems.Processed = 0;
    }

    /// <summary>
    /// A header is about to be read from the tar file. (No tar-specific events exist to raise.)
    /// </summary>
    public void OnReadingTarItemProgression( AbstractFile tarFile )
    {
      m_tarAllItems.Processed++;
    }

    /// <summary>
    /// Reading of the tar file ended; TarAllItems holds the final count.
    /// </summary>
    public void OnReadingTarItemCompletion()
    {
    }

    private ProgressionInfo m_tarAllItems = new ProgressionInfo();
  }
}

namespace Xceed.Tar.Streaming
{
  /// <summary>
  /// Session of a streaming extraction. The sender given to the events can be changed for a while
  /// (PushSender/PopSender), e.g. to the destination folder of a path exception.
  /// </summary>
  internal class StreamingTarEventsSession : TarEventsSession
  {
    public StreamingTarEventsSession( FileSystemEvents events, object sender, object userData )
      : base( events, sender, userData )
    {
    }

    public void PushSender( object sender )
    {
      m_senders.Push( m_sender );
      m_sender = sender;
    }

    public void PopSender()
    {
      m_sender = m_senders.Pop();
    }

    private Stack<object> m_senders = new Stack<object>();
  }
}
