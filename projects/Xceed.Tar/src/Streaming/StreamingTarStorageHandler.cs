using Xceed.FileSystem;
using Xceed.Utils.Storage;

namespace Xceed.Tar.Streaming
{
  /// <summary>
  /// Handler of a tar file read once, front to back: its storage (StreamingTarStorage) extracts
  /// each item into DestinationFolder as soon as its header is read.
  /// </summary>
  internal class StreamingTarStorageHandler : TarStorageHandler
  {
    public StreamingTarStorageHandler( AbstractFile tarFile, AbstractFolder destinationFolder, bool replaceExistingFiles, Filter[] filters )
      : base( tarFile )
    {
      m_destinationFolder = destinationFolder;
      m_replaceExistingFiles = replaceExistingFiles;
      m_filters = ( filters == null ) ? new Filter[ 0 ] : filters;
    }

    public AbstractFolder DestinationFolder
    {
      get
      {
        return m_destinationFolder;
      }
    }

    public bool ReplaceExistingFiles
    {
      get
      {
        return m_replaceExistingFiles;
      }
    }

    public Filter[] Filters
    {
      get
      {
        return m_filters;
      }
    }

    protected override Storage CreateStorage( AbstractFile file )
    {
      return new StreamingTarStorage( this, file );
    }

    private AbstractFolder m_destinationFolder;
    private bool m_replaceExistingFiles;
    private Filter[] m_filters;
  }
}
