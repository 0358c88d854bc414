/*
 * Exposes an HMAC-MD5 instance as the SSH integrity algorithm hmac-md5-96, with a 16-byte key and
 * a 12-byte digest length, shorter than the 16 bytes that HMAC-MD5 computes.
 */
using System;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class HMacMD596DataIntegrityAlgorithm : ISSHDataIntegrityAlgorithm
  {
    protected HMACMD5 HMACMD5Internal;

    public HMacMD596DataIntegrityAlgorithm()
    {
      HMACMD5Internal = new HMACMD5();
    }

    ~HMacMD596DataIntegrityAlgorithm()
    {
      this.Dispose( false );
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// The finalizer and Dispose() both end here: the HMAC is cleared and dropped, after which
    /// DataIntegrityAlgorithm returns null.
    /// </summary>
    protected virtual void Dispose( bool explicitDispose )
    {
      if( HMACMD5Internal != null )
      {
        HMACMD5Internal.Clear();
      }

      HMACMD5Internal = null;
    }

    public int KeyLength
    {
      get { return 16; }
    }

    public int DigestLength
    {
      get { return 12; }
    }

    public KeyedHashAlgorithm DataIntegrityAlgorithm
    {
      get { return HMACMD5Internal; }
    }

    public override string ToString()
    {
      return "hmac-md5-96";
    }
  }
}
