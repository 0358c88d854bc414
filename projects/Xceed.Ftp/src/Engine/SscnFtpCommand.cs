namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// SSCN ON/OFF (secure FXP): ON makes the server act as the TLS client of the next data
  /// connection; with no value, asks the current setting.
  /// </summary>
  internal class SscnFtpCommand : FtpCommand
  {
    public SscnFtpCommand( bool? enable )
    {
      m_enable = enable;
    }

    protected SscnFtpCommand( SscnFtpCommand template )
      : base( template )
    {
      m_enable = template.m_enable;
    }

    /// <summary>
    /// After a success, true when the server's reply says client mode is on.
    /// </summary>
    public bool ClientMode
    {
      get
      {
        return m_clientMode;
      }
    }

    public override BaseFtpCommand GetCopy()
    {
      return new SscnFtpCommand( this );
    }

    public override string ToString()
    {
      if( m_enable == null )
        return "SSCN";

      return m_enable.Value ? "SSCN ON" : "SSCN OFF";
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      base.ProcessSuccessReply( commandChannel, reply );

      m_clientMode = reply.Message.ToUpperInvariant().Contains( "CLIENT" );
    }

    private bool? m_enable;
    private bool m_clientMode;
  }
}
