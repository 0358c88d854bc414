using System;
using System.IO;
using System.Text;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// A public key blob (RFC 4253 section 6.6): the key format name, then its fields.
  /// </summary>
  public abstract class SshPublicKeyPayload : IDisposable
  {
    public abstract string KeyFormat { get; }

    public void ReadPayload( byte[] blob )
    {
      // count is passed by ref through every read of this blob.
      MemoryStream stream = new MemoryStream( blob, false );
      int count = 0;
      string format = SSHString.Read( stream, Encoding.ASCII, ref count );

      // Ordinal, case-sensitive comparison; on a mismatch it throws before any field is read, so
      // the fields keep their earlier values.
      if( format != this.KeyFormat )
        throw new SSHPublicKeyAlgorithmException( "The key blob is a {0} key, not a {1} key.", format, this.KeyFormat );

      // Bytes left after the last field are not checked.
      this.ReadFields( stream, ref count );
    }

    public byte[] GetPayload()
    {
      MemoryStream stream = new MemoryStream();
      SSHString.Write( this.KeyFormat, Encoding.ASCII, stream );
      // WriteFields must emit the fields in the same order ReadFields reads them.
      this.WriteFields( stream );
      return stream.ToArray();
    }

    protected abstract void ReadFields( Stream stream, ref int count );

    protected abstract void WriteFields( Stream stream );

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// The magnitude of an mpint, without the sign byte.
    /// </summary>
    public static byte[] Unsigned( byte[] value )
    {
      int start = 0;

      // Drops leading zero bytes but keeps at least one: {0,0} gives {0}, {0,0x80,1} gives
      // {0x80,1}. An empty array gives an empty result.
      while( ( start < value.Length - 1 ) && ( value[ start ] == 0 ) )
        start++;

      byte[] result = new byte[ value.Length - start ];
      Buffer.BlockCopy( value, start, result, 0, result.Length );
      return result;
    }

    /// <summary>
    /// The magnitude on exactly length bytes, zeros in front.
    /// </summary>
    public static byte[] Pad( byte[] value, int length )
    {
      byte[] magnitude = SshPublicKeyPayload.Unsigned( value );

      // A longer magnitude comes back unpadded and is never truncated. Pad({0,0xFF}, 3) gives
      // {0,0,0xFF}.
      if( magnitude.Length >= length )
        return magnitude;

      byte[] result = new byte[ length ];
      Buffer.BlockCopy( magnitude, 0, result, length - magnitude.Length, magnitude.Length );
      return result;
    }
  }

  public class SshRsaPublicKeyPayload : SshPublicKeyPayload
  {
    public byte[] E;
    public byte[] N;

    public override string KeyFormat { get { return "ssh-rsa"; } }

    protected override void ReadFields( Stream stream, ref int count )
    {
      // The order is e then n, the order of the ssh-rsa blob; writing follows it.
      this.E = SSHMPInt.Read( stream, ref count );
      this.N = SSHMPInt.Read( stream, ref count );
    }

    protected override void WriteFields( Stream stream )
    {
      SSHMPInt.Write( this.E, stream );
      SSHMPInt.Write( this.N, stream );
    }
  }

  public class SshDssPublicKeyPayload : SshPublicKeyPayload
  {
    public byte[] P;
    public byte[] Q;
    public byte[] G;
    public byte[] Y;

    public override string KeyFormat { get { return "ssh-dss"; } }

    protected override void ReadFields( Stream stream, ref int count )
    {
      // The order is p, q, g, y, the order of the ssh-dss blob.
      this.P = SSHMPInt.Read( stream, ref count );
      this.Q = SSHMPInt.Read( stream, ref count );
      this.G = SSHMPInt.Read( stream, ref count );
      this.Y = SSHMPInt.Read( stream, ref count );
    }

    protected override void WriteFields( Stream stream )
    {
      SSHMPInt.Write( this.P, stream );
      SSHMPInt.Write( this.Q, stream );
      SSHMPInt.Write( this.G, stream );
      SSHMPInt.Write( this.Y, stream );
    }
  }

  /// <summary>
  /// The private part of a user key, as a PuTTY key file holds it (mpints, no format name).
  /// </summary>
  public abstract class SshPrivateKeyPayload : IDisposable
  {
    public void ReadPayload( byte[] blob )
    {
      int count = 0;
      // No format name precedes the fields; the blob starts with the first mpint.
      this.ReadFields( new MemoryStream( blob, false ), ref count );
    }

    protected abstract void ReadFields( Stream stream, ref int count );

    public abstract void Dispose();

    /// <summary>
    /// Zeroes the array in place, so every holder of the same reference sees zeros.
    /// </summary>
    protected static void Clear( byte[] value )
    {
      if( value != null )
        Array.Clear( value, 0, value.Length );
    }
  }

  public class SshRsaPrivateKeyPayload : SshPrivateKeyPayload
  {
    public byte[] PrivateExponent;
    public byte[] P;
    public byte[] Q;
    public byte[] InverseQModP;

    public SshRsaPrivateKeyPayload()
    {
    }

    public SshRsaPrivateKeyPayload( byte[] blob )
    {
      this.ReadPayload( blob );
    }

    protected override void ReadFields( Stream stream, ref int count )
    {
      this.PrivateExponent = SSHMPInt.Read( stream, ref count );
      this.P = SSHMPInt.Read( stream, ref count );
      this.Q = SSHMPInt.Read( stream, ref count );
      this.InverseQModP = SSHMPInt.Read( stream, ref count );
    }

    /// <summary>
    /// The arrays stay in place but are zeroed; null fields are skipped.
    /// </summary>
    public override void Dispose()
    {
      Clear( this.PrivateExponent );
      Clear( this.P );
      Clear( this.Q );
      Clear( this.InverseQModP );
    }
  }

  public class SshDssPrivateKeyPayload : SshPrivateKeyPayload
  {
    public byte[] X;

    public SshDssPrivateKeyPayload()
    {
    }

    public SshDssPrivateKeyPayload( byte[] blob )
    {
      this.ReadPayload( blob );
    }

    protected override void ReadFields( Stream stream, ref int count )
    {
      this.X = SSHMPInt.Read( stream, ref count );
    }

    public override void Dispose()
    {
      Clear( this.X );
    }
  }

  /// <summary>
  /// A signature blob: the algorithm name, then the signature bytes.
  /// </summary>
  public class SshSignaturePayload : IDisposable
  {
    private readonly ISSHPublicKeyAlgorithm m_algorithm;

    public SshSignaturePayload( ISSHPublicKeyAlgorithm algorithm )
    {
      m_algorithm = algorithm;
    }

    public byte[] Signature;

    public string AlgorithmName
    {
      // The name comes from the algorithm's ToString, which must therefore give the wire name.
      get { return m_algorithm.ToString(); }
    }

    public void ReadPayload( byte[] blob )
    {
      MemoryStream stream = new MemoryStream( blob, false );
      int count = 0;
      string name = SSHString.Read( stream, Encoding.ASCII, ref count );

      if( name != this.AlgorithmName )
        throw new SSHInvalidSignatureException( string.Format( "The signature is a {0} signature, not a {1} one.", name, this.AlgorithmName ) );

      // Raw string bytes, not an mpint, so leading zeros are kept.
      this.Signature = SSHString.Read( stream, ref count );
    }

    public byte[] GetPayload()
    {
      MemoryStream stream = new MemoryStream();
      SSHString.Write( this.AlgorithmName, Encoding.ASCII, stream );
      SSHString.Write( this.Signature, stream );
      return stream.ToArray();
    }

    public void Dispose()
    {
      // Only drops the reference; unlike the private key payloads, the bytes are not zeroed.
      this.Signature = null;
    }
  }

  public class SshRsaSignaturePayload : SshSignaturePayload
  {
    public SshRsaSignaturePayload( SshRsaPublicKeyAlgorithm algorithm )
      : base( algorithm )
    {
    }
  }
}
