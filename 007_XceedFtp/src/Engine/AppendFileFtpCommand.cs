/*
 * Represents the FTP APPE command, which appends local data to a remote file. The local source can
 * be an AbstractFile, a path or a readable stream. BaseStoreFileFtpCommand handles that source and
 * streams it over the data channel. This class only adds the remote target name, checked to be
 * non-null and non-empty, and the command text.
 */
using System;
using System.Security;

namespace Xceed.Ftp.Engine
{
  internal class AppendFileFtpCommand : BaseStoreFileFtpCommand
  {
    private string m_remoteFilename = String.Empty;

    #region Constructors

    public AppendFileFtpCommand( Xceed.FileSystem.AbstractFile localFile, string remoteFilename )
      : base( localFile )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );
      if( remoteFilename.Length == 0 )
        throw new ArgumentException( "The remote filename cannot be empty.", "remoteFilename" );

      m_remoteFilename = remoteFilename;
    }

    public AppendFileFtpCommand( string localFilename, string remoteFilename )
      : base( localFilename )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );
      if( remoteFilename.Length == 0 )
        throw new ArgumentException( "The remote filename cannot be empty.", "remoteFilename" );

      m_remoteFilename = remoteFilename;
    }

    public AppendFileFtpCommand( System.IO.Stream source, string remoteFilename )
      : base( source )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );
      if( remoteFilename.Length == 0 )
        throw new ArgumentException( "The remote filename cannot be empty.", "remoteFilename" );

      m_remoteFilename = remoteFilename;
    }

    /// <summary>
    /// Leaves the base without a local source, so the base ProcessData sends nothing and returns
    /// false for this command.
    /// </summary>
    public AppendFileFtpCommand( string remoteFilename )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );
      if( remoteFilename.Length == 0 )
        throw new ArgumentException( "The remote filename cannot be empty.", "remoteFilename" );

      m_remoteFilename = remoteFilename;
    }

    protected AppendFileFtpCommand( AppendFileFtpCommand template )
      : base( template )
    {
      m_remoteFilename = template.m_remoteFilename;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Overrides the base version, which returns an empty string, so callers see the actual target
    /// name.
    /// </summary>
    public override string RemoteFilename
    {
      get
      {
        return m_remoteFilename;
      }
    }

    #endregion

    public override BaseFtpCommand GetCopy()
    {
      return new AppendFileFtpCommand( this );
    }

    public override string ToString()
    {
      // The remote name is appended as is, with no quoting or escaping; "log.txt" gives "APPE
      // log.txt".
      return "APPE " + m_remoteFilename;
    }
  }
}
