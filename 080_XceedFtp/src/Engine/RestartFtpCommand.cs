/*
 * Represents the FTP REST command, which gives the byte offset where the next transfer should
 * resume. The offset is checked at construction and written into the command text.
 */
using System;
using System.Globalization;

namespace Xceed.Ftp.Engine
{
  internal class RestartFtpCommand : FtpCommand
  {
    public RestartFtpCommand( long offset )
    {
      // Zero is allowed and means the start of the file. Only negative offsets are refused.
      if( offset < 0 )
        throw new ArgumentException( "The offset cannot be negative.", "offset" );

      m_offset = offset;
    }

    protected RestartFtpCommand( RestartFtpCommand template )
      : base( template )
    {
      m_offset = template.m_offset;
    }

    #region Public Properties

    public long Offset
    {
      get
      {
        return m_offset;
      }
    }

    #endregion

    #region Public Methods

    public override BaseFtpCommand GetCopy()
    {
      return new RestartFtpCommand( this );
    }

    public override string ToString()
    {
      // Invariant culture keeps the number free of culture-specific formatting. For example, an
      // offset of 1048576 renders as "REST 1048576".
      return "REST " + m_offset.ToString( CultureInfo.InvariantCulture );
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// No reply-type check is added here, unlike RenameFromFtpCommand, which requires an
    /// intermediate reply.
    /// </summary>
    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
    }

    #endregion

    #region Private Members

    private long m_offset;

    #endregion
  }
}
