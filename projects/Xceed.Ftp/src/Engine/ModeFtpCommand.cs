using System;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// MODE S or MODE Z; on success the channel's data format takes the mode, so the next data
  /// streams are (de)compressed with zlib or passed as is.
  /// </summary>
  internal class ModeFtpCommand : FtpCommand
  {
    public ModeFtpCommand( TransferMode transferMode )
    {
      if( !Enum.IsDefined( typeof( TransferMode ), transferMode ) )
        throw new ArgumentException( "Invalid enumeration value.", "transferMode" );

      if( transferMode == TransferMode.ZLibCompressed )
        Licenser.VerifyLicense( FeatureID.ModeZ );

      m_transferMode = transferMode;
    }

    protected ModeFtpCommand( ModeFtpCommand template )
      : base( template )
    {
      m_transferMode = template.m_transferMode;
    }

    public TransferMode TransferMode
    {
      get
      {
        return m_transferMode;
      }
    }

    public override BaseFtpCommand GetCopy()
    {
      return new ModeFtpCommand( this );
    }

    public override string ToString()
    {
      return ( m_transferMode == TransferMode.ZLibCompressed ) ? "MODE Z" : "MODE S";
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      base.ProcessSuccessReply( commandChannel, reply );

      commandChannel.DataFormat.TransferMode = m_transferMode;
    }

    private TransferMode m_transferMode;
  }
}
