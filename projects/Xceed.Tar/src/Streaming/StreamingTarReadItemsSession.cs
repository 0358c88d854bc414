using Xceed.Utils.Storage;

namespace Xceed.Tar.Streaming
{
  /// <summary>
  /// What StreamingTarStorage needs while it reads: the events session, the handler and the
  /// separator the item names use.
  /// </summary>
  internal class StreamingTarReadItemsSession : ReadItemsSession
  {
    public StreamingTarReadItemsSession( StreamingTarEventsSession eventsSession, StreamingTarStorageHandler handler )
    {
      m_eventsSession = eventsSession;
      m_handler = handler;
    }

    public StreamingTarEventsSession EventsSession
    {
      get
      {
        return m_eventsSession;
      }
    }

    public StreamingTarStorageHandler Handler
    {
      get
      {
        return m_handler;
      }
    }

    public string DirectorySeparator
    {
      get
      {
        return Xceed.Utils.Paths.Path.DirectorySeparatorString;
      }
    }

    private StreamingTarEventsSession m_eventsSession;
    private StreamingTarStorageHandler m_handler;
  }
}
