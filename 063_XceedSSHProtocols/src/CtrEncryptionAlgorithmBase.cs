/*
 * Builds counter-mode ciphers on top of the pad base. A supplied block cipher in ECB mode encrypts
 * successive counter blocks, and those bytes become the keystream that the base XORs with data.
 * GenerateKeystream checks the key and IV sizes, then creates an encryptor and a
 * CtrEncryptionKeystream that refills one block at a time. The pad base decrypts through the
 * encryptor, so both directions take this path.
 */
using System;
using System.Security.Cryptography;
namespace Xceed.SSH.Protocols
{
  public abstract class CtrEncryptionAlgorithmBase : PadSymetricEncryptionAlgorithmBase
  {
    private SymmetricAlgorithm m_counterEncryptionAlgorithm;

    protected CtrEncryptionAlgorithmBase( SymmetricAlgorithm counterEncryptionAlgorithm, int keySize, int blockSize ) : base( keySize, blockSize )
    {
      if( counterEncryptionAlgorithm == null )
        throw new System.ArgumentNullException( "counterEncryptionAlgorithm" );

      // From this point the class owns the algorithm, and an explicit Dispose clears and disposes
      // it.
      m_counterEncryptionAlgorithm = counterEncryptionAlgorithm;
      m_counterEncryptionAlgorithm.Mode = CipherMode.ECB; //Secsh spec is weird, it wants CTR mode to actually be managed into ECB mode externally
      m_counterEncryptionAlgorithm.Padding = PaddingMode.None;
      m_counterEncryptionAlgorithm.KeySize = keySize;
      m_counterEncryptionAlgorithm.BlockSize = blockSize;
    }
    
    protected override PadKeystream GenerateKeystream( byte[] key, byte[] iv )
    {
      int keySizeInBytes = SymmetricAlgorithmInternal.KeySize / 8;
      if( key.Length != keySizeInBytes )
      {
        throw new System.ArgumentException( string.Format( "Expecting key length to be {0} bytes", keySizeInBytes ) );
      }

      // The IV must be exactly one counter block, which is 16 bytes for the AES subclasses.
      if( iv.Length != this.CipherBlockSize )
      {
        throw new System.ArgumentException( string.Format( "Expecting IV length to be {0} bytes", this.CipherBlockSize ) );
      }

      ICryptoTransform transform = m_counterEncryptionAlgorithm.CreateEncryptor( key, iv );
      return new CtrEncryptionKeystream( transform, iv );
    }

    protected override void Dispose( bool explicitDispose )
    {
      base.Dispose( explicitDispose );
      if( explicitDispose && m_counterEncryptionAlgorithm != null )
      {
        m_counterEncryptionAlgorithm.Clear();
        m_counterEncryptionAlgorithm.Dispose();
        m_counterEncryptionAlgorithm = null;
      }
    }

    private class CtrEncryptionKeystream : PadKeystream
    {
      private ICryptoTransform m_transform;
      private byte[] m_counter;
      private byte[] m_currentBlockBytes;
      internal int m_currentByte;

      public CtrEncryptionKeystream( ICryptoTransform transform, byte[] iv )
      {
        m_transform = transform;
        // The IV array itself becomes the counter and is incremented in place. As a result, the
        // array passed to CreateEncryptor advances as data flows and is zeroed on Dispose.
        m_counter = iv;
        m_currentBlockBytes = new byte[iv.Length];
        m_currentByte = m_currentBlockBytes.Length;
      }

      public override byte NextByte()
      {
        // With 16-byte blocks, call 1 moves the index to 17, encrypts the counter and returns byte
        // 0. Calls 2 to 16 return bytes 1 to 15, and call 17 encrypts the next counter.
        this.m_currentByte++;
        if( m_currentByte >= m_currentBlockBytes.Length )
        {
          // The counter is encrypted before it is incremented, so the IV value itself yields the
          // first keystream block.
          m_transform.TransformBlock( m_counter, 0, m_counter.Length, m_currentBlockBytes, 0 );
          Increment( m_counter );
          m_currentByte = 0;
        }

        return m_currentBlockBytes[m_currentByte];
      }

      private void Increment( byte[] bytes )
      {
        // Increments big-endian with carry: ...00 FF becomes ...01 00, and all FF bytes wrap to
        // all zero.
        for( int i = bytes.Length - 1; i >= 0; i-- )
        {
          bytes[i]++;
          if( bytes[i] != 0 )
            break;
        }
      }

      public override void Dispose()
      {
        if( m_transform != null )
        {
          m_transform.Dispose();
          m_transform = null;
          System.Array.Clear( m_counter, 0, m_counter.Length );
          System.Array.Clear( m_currentBlockBytes, 0, m_currentBlockBytes.Length );
          m_currentByte = 0;
        }
      }
    }
  }
}
