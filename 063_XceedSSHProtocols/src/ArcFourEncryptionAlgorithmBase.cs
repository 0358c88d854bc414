/*
 * Implements ARCFOUR as a keystream source for the pad-based cipher base, which XORs each data
 * byte with NextByte output. The constructor fixes the key size, sets a 64-bit block size and
 * records whether early output is dropped. GenerateKeystream checks the key length and ignores the
 * IV. It then builds a new ArcFourKeystream from the key and, if asked, skips 1536 bytes before
 * returning the keystream.
 */
using System;

namespace Xceed.SSH.Protocols
{
  public abstract class ArcFourEncryptionAlgorithmBase : PadSymetricEncryptionAlgorithmBase
  {
    private bool m_dropFirstBytes;

    protected ArcFourEncryptionAlgorithmBase( int keySize, bool dropFirstBytes ) : base( keySize, 64 )
    {
      m_dropFirstBytes = dropFirstBytes;
    }
    
    protected override PadKeystream GenerateKeystream( byte[] key, byte[] iv )
    {
      // KeySize is in bits, so a size of 128 needs a 16-byte key and a size of 256 needs a 32-byte
      // key.
      int keySizeInBytes = SymmetricAlgorithmInternal.KeySize / 8;
      if( key.Length != keySizeInBytes )
      {
        throw new System.ArgumentException( string.Format( "Expecting key length to be {0} bytes", keySizeInBytes ) );
      }

      PadKeystream keystream = new ArcFourKeystream( key );

      if( m_dropFirstBytes )
      {
        for( int i = 0; i < 1536; i++ )
        {
          keystream.NextByte();
        }
      }

      return keystream;
    }

    private class ArcFourKeystream : PadKeystream
    {
      private int i;
      private int j;
      private byte[] S;

      public ArcFourKeystream( byte[] key )
      {
        if( S != null )
          throw new System.InvalidOperationException( "SetKeyIV should be called only once" );

        this.S = new byte[256];

        for( this.i = 0; this.i < 256; this.i++ )
        {
          this.S[this.i] = (byte)this.i;
        }

        this.j = 0;
        for( this.i = 0; this.i < 256; this.i++ )
        {
          // In the key schedule, j adds up S[i] and a key byte, and i % key.Length repeats a
          // 16-byte key 16 times across the 256 swaps.
          j = ( j + this.S[this.i] + key[this.i % key.Length] ) % 256;
          Swap( this.S, this.i, this.j );
        }

        // Both counters restart at zero, so the first NextByte works from i = 1.
        this.i = 0;
        this.j = 0;
      }

      public override byte NextByte()
      {
        this.i = ( this.i + 1 ) % 256;
        this.j = ( this.j + this.S[this.i] ) % 256;

        this.Swap( this.S, this.i, this.j );        

        byte C = this.S[( this.S[this.i] + S[this.j] ) % 256];
        return C;
      }

      private void Swap( byte[] array, int index1, int index2 )
      {
        byte swap = array[index1];
        array[index1] = array[index2];
        array[index2] = swap;
      }

      public override void Dispose()
      {
        i = j = 0;
        System.Array.Clear( S, 0, S.Length );
      }
    }
  }
}
