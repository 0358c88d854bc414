/*
 * Exposes an HMAC-SHA1 instance as the SSH integrity algorithm hmac-sha1, where the key length and
 * the digest length both equal the 20 bytes of a SHA-1 output.
 */
using System;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class HMacSha1DataIntegrityAlgorithm : ISSHDataIntegrityAlgorithm
  {
    protected HMACSHA1 HMACSHA1Internal;

    public HMacSha1DataIntegrityAlgorithm()
    {
      HMACSHA1Internal = new HMACSHA1();
    }

    ~HMacSha1DataIntegrityAlgorithm()
    {
      this.Dispose( false );
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// The finalizer and Dispose() both end here: the HMAC is cleared and the reference dropped, so
    /// DataIntegrityAlgorithm then returns null.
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
      get { return 20; }
    }

    public KeyedHashAlgorithm DataIntegrityAlgorithm
    {
      get { return HMACSHA1Internal; }
    }

    public override string ToString()
    {
      return "hmac-sha1";
    }
  }
}
