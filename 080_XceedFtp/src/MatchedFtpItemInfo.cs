/*
 * Copies an FTP listing entry's date, name, size and type into a new item. The new item can also
 * carry the remote folder and the local file name that go with it. Both paths start as empty
 * strings, and setting either to null throws.
 */
using Xceed.FileSystem;
using Xceed.Ftp;

namespace Xceed.Ftp
{
  internal class MatchedFtpItemInfo : FtpItemInfo
  {
    public MatchedFtpItemInfo( FtpItemInfo item ) : base()
    {
      if( item == null )
        throw new System.ArgumentNullException( "item" );
      // An empty template is refused, so every copy carries real listing data.
      if( item.IsEmpty )
        throw new System.ArgumentException( "The template item cannot be empty.", "item" );

      this.DateTime = item.DateTime;
      this.Name = item.Name;
      this.Size = item.Size;
      this.Type = item.Type;
    }
    #region Properties

    public string RemoteFolder
    {
      set
      {
        if( value == null )
          throw new System.ArgumentNullException( "RemoteFolder" );

        this.m_remoteFolder = value;
      }
      get
      {
        return this.m_remoteFolder;
      }
    }

    public string LocalFilename
    {
      set
      {
        if( value == null )
          throw new System.ArgumentNullException( "LocalFilename" );

        this.m_localFilename = value;
      }
      get
      {
        return this.m_localFilename;
      }
    }

    #endregion Properties

    private string m_remoteFolder = string.Empty;
    private string m_localFilename = string.Empty;
  }
}
