/*
 * Flag values naming SSL and TLS protocol versions; each version takes its own two bits, so the
 * combined members are unions of the single ones.
 */
using System;

namespace Xceed.Ftp
{
  [Flags]
  public enum AuthenticationMethod
  {
    None = 0x00,
    Ssl2 = 0x0c,
    Ssl3 = 0x30,
    [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
    [Obsolete( "This value has been deprecated. Please use Ssl3 instead." )]
    Ssl = 0x30,
    SslAuto = 0x3c,
    Tls = 0xC0,
    Tls11 = 0x300, //Tls_1.1
    Tls12 = 0xC00, //Tls_1.2
    /// <summary>
    /// TlsAuto is 0xC0 | 0x300 | 0xC00; All (0xffc) equals SslAuto | TlsAuto, and Ssl shares Ssl3's
    /// value.
    /// </summary>
    TlsAuto = 0xFC0,

    [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
    SslAll = SslAuto,
    [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
    TlsAll = TlsAuto,
    [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
    All = 0xffc,
  }
}
