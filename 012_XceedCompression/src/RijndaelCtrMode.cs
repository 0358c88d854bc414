using System;
using System.Security.Cryptography;

namespace Xceed.Compression
{
    // This class implements a Rijndael CTR mode directly compatible with the WinZip 11 specifications.
    internal class RijndaelCtrMode : IDisposable
    {
        #region Constructors

        public RijndaelCtrMode( byte[] key, int blockSize )
            : this( null, key, blockSize )
        {
        }

        public RijndaelCtrMode( SymmetricAlgorithm algorithm, byte[] key, int blockSize )
        {
            if( key == null )
                throw new ArgumentNullException( "key" );

            m_blockSize = 16;

            // If algorithm is null, use default System.Security.Cryptography implementation
            if( algorithm == null )
            {
                algorithm = Aes.Create();
            }

            m_rijndael = algorithm;
            m_rijndael.BlockSize = ( blockSize * 8 ); // byte * 8 = bit
            // ECB applied to one block at a time serves as the raw block cipher; the counter mode
            // itself is built in Encrypt.
            m_rijndael.Mode = CipherMode.ECB;

            m_rijndaelTransform = m_rijndael.CreateEncryptor( key, null );

            m_blockSize = blockSize;
            m_encryptionBlock = new byte[ m_blockSize ];
            m_nonce = new byte[ m_blockSize ];
            m_position = blockSize; // Force new nonce generation on first call to Encrypt.
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Encrypting and decrypting are the same operation. The keystream position carries over
        /// between calls, so splitting data into any chunk sizes gives the same output.
        /// </summary>
        public void Encrypt( byte[] data, int offset, int count )
        {
            count += offset;

            for( int i = offset; i < count; i++ )
            {
                if( m_position == m_blockSize )
                {
                    UpdateNonce();
                    m_position = 0;
                }

                data[ i ] ^= m_encryptionBlock[ m_position++ ];
            }
        }

        #endregion

        /// <summary>
        /// The nonce is incremented before its first use, so the first block uses counter 1. Only
        /// the first 8 bytes count, little-endian. For example, FF 00 is followed by 00 01.
        /// </summary>
        private void UpdateNonce()
        {
            // Little endian counter increment over the first 8 bytes.
            for( int i = 0; i < 8; i++ )
            {
                if( m_nonce[ i ] < 255 )
                {
                    m_nonce[ i ]++;
                    break;
                }

                m_nonce[ i ] = 0;
            }

            // Encrypt nonce.
            m_rijndaelTransform.TransformBlock( m_nonce, 0, m_nonce.Length, m_encryptionBlock, 0 );
        }

        ~RijndaelCtrMode()
        {
            Dispose( false );
        }

        public void Dispose()
        {
            Dispose( true );

            // Take object off the finalization queue to prevent finalization code
            // for this object from executing a second time.
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool explicitDispose )
        {
            if( m_rijndaelTransform != null )
            {
                m_rijndaelTransform.Dispose();
                m_rijndaelTransform = null;
            }

            if( m_rijndael != null )
            {
                m_rijndael.Dispose();
                m_rijndael = null;
            }
        }

        private int m_blockSize = 0;
        private byte[] m_nonce = null;
        private byte[] m_encryptionBlock = null;
        private int m_position = 0;
        private SymmetricAlgorithm m_rijndael = null;
        private ICryptoTransform m_rijndaelTransform = null;
    }
}
