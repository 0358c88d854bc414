using System;
using System.IO;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// STOR (or STOU, storing under a name the server chooses): uploads a local file, a stream, or,
  /// with no local source, what the caller writes to the data stream taken through
  /// AcquireDataStream.
  /// </summary>
  internal class StoreFileFtpCommand : BaseStoreFileFtpCommand
  {
    public StoreFileFtpCommand( Xceed.FileSystem.AbstractFile localFile, string remoteFilename )
      : base( localFile )
    {
      m_remoteFilename = StoreFileFtpCommand.CheckRemoteFilename( remoteFilename );
    }

    public StoreFileFtpCommand( string localFilename, string remoteFilename )
      : base( localFilename )
    {
      m_remoteFilename = StoreFileFtpCommand.CheckRemoteFilename( remoteFilename );
    }

    public StoreFileFtpCommand( Stream source, string remoteFilename )
      : base( source )
    {
      m_remoteFilename = StoreFileFtpCommand.CheckRemoteFilename( remoteFilename );
    }

    public StoreFileFtpCommand( string remoteFilename )
    {
      m_remoteFilename = StoreFileFtpCommand.CheckRemoteFilename( remoteFilename );
    }

    /// <summary>
    /// STOU: no remote name is sent; UniqueFilename holds the one the server reports.
    /// </summary>
    public StoreFileFtpCommand( Stream source )
      : base( source )
    {
      m_unique = true;
    }

    protected StoreFileFtpCommand( StoreFileFtpCommand template )
      : base( template )
    {
      m_remoteFilename = template.m_remoteFilename;
      m_unique = template.m_unique;
    }

    public override string RemoteFilename
    {
      get
      {
        return m_unique ? m_uniqueFilename : m_remoteFilename;
      }
    }

    public override BaseFtpCommand GetCopy()
    {
      return new StoreFileFtpCommand( this );
    }

    public override string ToString()
    {
      return m_unique ? "STOU" : "STOR " + m_remoteFilename;
    }

    /// <summary>
    /// The 150 reply of STOU names the file ("FILE: name" or the last word).
    /// </summary>
    protected override void ProcessPreliminaryReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      if( m_unique )
      {
        string message = reply.Message.Trim();
        int index = message.LastIndexOf( ' ' );
        m_uniqueFilename = ( index < 0 ) ? message : message.Substring( index + 1 );
      }

      base.ProcessPreliminaryReply( commandChannel, reply );
    }

    private static string CheckRemoteFilename( string remoteFilename )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );

      if( remoteFilename.Length == 0 )
        throw new ArgumentException( "The remote filename cannot be empty.", "remoteFilename" );

      return remoteFilename;
    }

    private string m_remoteFilename = string.Empty;
    private string m_uniqueFilename = string.Empty;
    private bool m_unique;
  }
}
