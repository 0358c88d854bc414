/*
 * Turns a byte keystream into a SymmetricAlgorithm that the SSH code can use like any block
 * cipher. Subclasses supply GenerateKeystream. The constructor installs a PadSymetricManaged whose
 * CreateEncryptor and CreateDecryptor both call that method and wrap the result in a
 * PadCryptoTransform. That transform XORs each input byte with the next keystream byte, so
 * encrypting and decrypting are the same operation and the keystream position carries over between
 * calls.
 */
using System;

namespace Xceed.SSH.Protocols
{
  public abstract class PadSymetricEncryptionAlgorithmBase : SymmetricEncryptionAlgorithm
  {
    protected abstract PadKeystream GenerateKeystream( byte[] key, byte[] iv );

    protected PadSymetricEncryptionAlgorithmBase( int keySize, int blockSize )
    {
      // Sizes are given in bits, and passing this lets the nested algorithm call back into the
      // subclass's GenerateKeystream.
      SymmetricAlgorithmInternal = new PadSymetricManaged( this, keySize, blockSize );
      CipherBlockSizeInternal = SymmetricAlgorithmInternal.BlockSize / 8;
    }

    protected abstract class PadKeystream : IDisposable
    {
      public abstract byte NextByte();
      public abstract void Dispose();
    }

    private class PadSymetricManaged : System.Security.Cryptography.SymmetricAlgorithm
    {
      private PadSymetricEncryptionAlgorithmBase m_parent;

      public PadSymetricManaged( PadSymetricEncryptionAlgorithmBase parent, int keySize, int blockSize )
      {
        m_parent = parent;
        // Writing the backing fields directly skips the legal-size checks that the KeySize and
        // BlockSize setters run.
        this.KeySizeValue = keySize;
        this.BlockSizeValue = blockSize;
      }

      public override System.Security.Cryptography.ICryptoTransform CreateDecryptor( byte[] rgbKey, byte[] rgbIV )
      {
        // XOR with the same keystream undoes itself, so decryption reuses the encryptor.
        return this.CreateEncryptor( rgbKey, rgbIV );
      }

      public override System.Security.Cryptography.ICryptoTransform CreateEncryptor( byte[] rgbKey, byte[] rgbIV )
      {
        PadKeystream keystream = m_parent.GenerateKeystream( rgbKey, rgbIV );
        // Each call builds a new keystream from the key and IV, and the block size is passed on in
        // bytes.
        return new PadCryptoTransform( keystream, this.BlockSize / 8 );
      }

      public override void GenerateIV()
      {
        throw new System.InvalidOperationException( "GenerateIV(): Unsupported call." );
      }

      public override void GenerateKey()
      {
        throw new System.InvalidOperationException( "GenerateKey(): Unsupported call." );
      }
    }

    private class PadCryptoTransform : System.Security.Cryptography.ICryptoTransform
    {
      PadKeystream m_keystream;

      public PadCryptoTransform( PadKeystream keyStream, int blockSizeInBytes )
      {
        this.InputBlockSize = blockSizeInBytes;
        m_keystream = keyStream;
      }

      public bool CanReuseTransform
      {
        get { return false; }
      }

      public bool CanTransformMultipleBlocks
      {
        get { return true; }
      }

      public int InputBlockSize { get; private set; }

      public int OutputBlockSize
      {
        get { return this.InputBlockSize; }
      }

      public int TransformBlock( byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset )
      {
        for( int i = 0; i < inputCount; i++ )
        {
          // No block alignment is needed: a 5-byte call followed by a 3-byte call consumes
          // keystream bytes 0 to 4 and then 5 to 7.
          outputBuffer[outputOffset + i] = (byte)( inputBuffer[inputOffset + i] ^ m_keystream.NextByte() );
        }
        return inputCount;
      }

      public byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount )
      {
        byte[] outputBuffer = new byte[inputCount];
        this.TransformBlock( inputBuffer, inputOffset, inputCount, outputBuffer, 0 );
        return outputBuffer;
      }

      public void Dispose()
      {
        if( m_keystream != null )
        {
          m_keystream.Dispose();
          m_keystream = null;
        }
      }
    }
  }
}
