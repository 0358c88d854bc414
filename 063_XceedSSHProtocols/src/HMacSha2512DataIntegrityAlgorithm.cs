/*
 * Exposes an HMAC-SHA512 instance as the SSH integrity algorithm hmac-sha2-512, where the key
 * length and the digest length both equal the 64 bytes of a SHA-512 output.
 */
using System;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class HMacSha2512DataIntegrityAlgorithm : ISSHDataIntegrityAlgorithm
  {
    protected HMACSHA512 HMACSHA512Internal;

    public HMacSha2512DataIntegrityAlgorithm()
    {
      HMACSHA512Internal = new HMACSHA512();
    }

    ~HMacSha2512DataIntegrityAlgorithm()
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
      if( HMACSHA512Internal != null )
      {
        HMACSHA512Internal.Clear();
      }

      HMACSHA512Internal = null;
    }

    public int KeyLength
    {
      get { return 64; }
    }

    public int DigestLength
    {
      get { return 64; }
    }

    public KeyedHashAlgorithm DataIntegrityAlgorithm
    {
      get { return HMACSHA512Internal; }
    }

    public override string ToString()
    {
      return "hmac-sha2-512";
    }
  }
}
