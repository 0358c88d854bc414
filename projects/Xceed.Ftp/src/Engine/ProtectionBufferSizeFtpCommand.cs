using System;
using System.Globalization;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// PBSZ: required (with 0 for TLS) before the first PROT.
  /// </summary>
  internal class ProtectionBufferSizeFtpCommand : FtpCommand
  {
    public ProtectionBufferSizeFtpCommand( long bufferSize )
    {
      if( bufferSize < 0 )
        throw new ArgumentOutOfRangeException( "bufferSize", bufferSize, "The protection buffer size cannot be negative." );

      m_bufferSize = bufferSize;
    }

    /// <summary>
    /// PBSZ 0, the value used with TLS.
    /// </summary>
    public ProtectionBufferSizeFtpCommand()
      : this( 0 )
    {
    }

    protected ProtectionBufferSizeFtpCommand( ProtectionBufferSizeFtpCommand template )
      : base( template )
    {
      m_bufferSize = template.m_bufferSize;
    }

    public override BaseFtpCommand GetCopy()
    {
      return new ProtectionBufferSizeFtpCommand( this );
    }

    public override string ToString()
    {
      // Invariant culture keeps the number as plain digits whatever the current culture.
      return "PBSZ " + m_bufferSize.ToString( CultureInfo.InvariantCulture );
    }

    private long m_bufferSize;
  }
}
