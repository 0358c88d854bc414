using System;
using System.IO;
using System.Security.Cryptography;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Hashes the bytes written through it with HMAC-SHA1 (keyed) or SHA1, passing them on to the
  /// inner stream when there is one.
  /// </summary>
  internal class SHA1Stream : Stream, IPassThroughStream, ITransientStream
  {
    public SHA1Stream( Stream inner )
      : this( inner, null )
    {
    }

    /// <summary>
    /// inner may be null, in which case the bytes are only hashed. A non-null key selects
    /// HMAC-SHA1; null selects plain SHA1.
    /// </summary>
    public SHA1Stream( Stream inner, byte[] key )
    {
      m_inner = inner;
      m_algorithm = ( key != null ) ? ( HashAlgorithm )new HMACSHA1( key ) : SHA1.Create();
    }

    public Stream InnerStream { get { return m_inner; } }
    public bool Transient { get; set; }

    public override bool CanRead { get { return false; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return true; } }
    /// <summary>
    /// Length and Position both count the bytes written so far.
    /// </summary>
    public override long Length { get { return m_length; } }

    public override long Position
    {
      get { return m_length; }
      set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Ends the hash; nothing more may be written.
    /// </summary>
    public byte[] ComputeFinalHash()
    {
      // Hash is only valid after the final transform; the empty block ends the hash without adding
      // data.
      m_algorithm.TransformFinalBlock( new byte[ 0 ], 0, 0 );
      return m_algorithm.Hash;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      // Bytes are hashed and counted before the inner write, so a failing inner write still leaves
      // them in the hash.
      m_algorithm.TransformBlock( buffer, offset, count, null, 0 );
      m_length += count;

      if( m_inner != null )
        m_inner.Write( buffer, offset, count );
    }

    public override void Flush()
    {
      if( m_inner != null )
        m_inner.Flush();
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException();
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException();
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        // Releases the algorithm's state; the hash cannot be computed after disposal.
        m_algorithm.Clear();

        if( ( m_inner != null ) && !this.Transient )
          m_inner.Close();
      }

      base.Dispose( disposing );
    }

    private Stream m_inner;
    private HashAlgorithm m_algorithm;
    private long m_length;
  }
}
