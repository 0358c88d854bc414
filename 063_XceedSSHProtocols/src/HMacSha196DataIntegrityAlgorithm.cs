/*
 * Exposes an HMAC-SHA1 instance as the SSH integrity algorithm hmac-sha1-96, with a 20-byte key
 * and a 12-byte digest length, shorter than the 20 bytes that HMAC-SHA1 computes.
 */
using System;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class HMacSha196DataIntegrityAlgorithm : ISSHDataIntegrityAlgorithm
  {
    protected HMACSHA1 HMACSHA1Internal;

    public HMacSha196DataIntegrityAlgorithm()
    {
      HMACSHA1Internal = new HMACSHA1();
    }

    ~HMacSha196DataIntegrityAlgorithm()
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
      if( HMACSHA1Internal != null )
      {
        HMACSHA1Internal.Clear();
      }

      HMACSHA1Internal = null;
    }

    public int KeyLength
    {
      get { return 20; }
    }

    public int DigestLength
    {
      get { return 12; }
    }

    public KeyedHashAlgorithm DataIntegrityAlgorithm
    {
      get { return HMACSHA1Internal; }
    }

    public override string ToString()
    {
      return "hmac-sha1-96";
    }
  }
}
