/*
 * Exposes an HMAC-SHA256 instance as the SSH integrity algorithm hmac-sha2-256-96, with a 32-byte
 * key and a 12-byte digest length, shorter than the 32 bytes that HMAC-SHA256 computes.
 */
using System;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class HMacSha225696DataIntegrityAlgorithm : ISSHDataIntegrityAlgorithm
  {
    protected HMACSHA256 HMACSHA256Internal;

    public HMacSha225696DataIntegrityAlgorithm()
    {
      HMACSHA256Internal = new HMACSHA256();
    }

    ~HMacSha225696DataIntegrityAlgorithm()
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
      if( HMACSHA256Internal != null )
      {
        HMACSHA256Internal.Clear();
      }

      HMACSHA256Internal = null;
    }

    public int KeyLength
    {
      get { return 32; }
    }

    public int DigestLength
    {
      get { return 12; }
    }

    public KeyedHashAlgorithm DataIntegrityAlgorithm
    {
      get { return HMACSHA256Internal; }
    }

    public override string ToString()
    {
      return "hmac-sha2-256-96";
    }
  }
}
