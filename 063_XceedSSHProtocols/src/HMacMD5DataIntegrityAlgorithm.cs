/*
 * Exposes an HMAC-MD5 instance as the SSH integrity algorithm hmac-md5, where the key length and
 * the digest length both equal the 16 bytes of an MD5 output.
 */
using System;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class HMacMD5DataIntegrityAlgorithm : ISSHDataIntegrityAlgorithm
  {
    protected HMACMD5 HMACMD5Internal;

    public HMacMD5DataIntegrityAlgorithm()
    {
      HMACMD5Internal = new HMACMD5();
    }

    ~HMacMD5DataIntegrityAlgorithm()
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
      get { return 16; }
    }

    public KeyedHashAlgorithm DataIntegrityAlgorithm
    {
      get { return HMACMD5Internal; }
    }
    
    public override string ToString()
    {
      return "hmac-md5";
    }
  }
}
