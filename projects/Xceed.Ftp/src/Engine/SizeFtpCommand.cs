using System;
using System.Globalization;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// SIZE: the 213 reply holds the size in bytes of the file in the current representation.
  /// </summary>
  internal class SizeFtpCommand : FtpCommand
  {
    public SizeFtpCommand( string remoteFilename )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );

      if( remoteFilename.Length == 0 )
        throw new ArgumentException( "The remote filename cannot be empty.", "remoteFilename" );

      m_remoteFilename = remoteFilename;
    }

    protected SizeFtpCommand( SizeFtpCommand template )
      : base( template )
    {
      m_remoteFilename = template.m_remoteFilename;
    }

    public long Size
    {
      get
      {
        return m_size;
      }
    }

    public override BaseFtpCommand GetCopy()
    {
      return new SizeFtpCommand( this );
    }

    public override string ToString()
    {
      return "SIZE " + m_remoteFilename;
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      // The base handling runs first; a malformed size then throws on a reply that already counted
      // as a success.
      base.ProcessSuccessReply( commandChannel, reply );

      // NumberStyles.None accepts digits only, no sign or separators, after trimming, e.g. " 1024
      // " gives 1024.
      if( !long.TryParse( reply.Message.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out m_size ) )
        throw new FtpReplyException( reply, "Invalid reply format to SIZE command." );
    }

    private string m_remoteFilename;
    /// <summary>
    /// -1 until a successful reply has been parsed.
    /// </summary>
    private long m_size = -1;
  }
}
