/*
 * Encrypts and decrypts with the traditional PKWARE zip stream cipher, which is driven by three
 * 32-bit keys. A constructor either reads a 12-byte header from a stream or builds one. In both
 * cases it seeds the keys from the password and runs the header through the cipher, leaving the
 * keys in the state the following data must continue from. Crypt and Decrypt then advance that
 * same state byte by byte, so calls must process data in stream order.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xceed.Utils.Streams;

namespace Xceed.Compression
{
    internal class ZCrypt
    {
        #region Private Members

        private zcryptStructure m_zcrypt;
        private Encoding m_passwordEncoding;
        private const ushort HeaderLength = 12;

        private struct zcryptStructure
        {
            public UInt32[] Keys;
            public byte[] Header;
            public string Password;
            public long UserSeed;
        }

        private static byte[] m_zcryptFast = new byte[] {
            201, 247,  24, 143, 138,  30,  93,  42, 246,  12, 105,  25,
             62,  11,  47, 219, 218, 143,  42, 248, 141,  29, 106,  41,
            225,  11,  96,  32,  71,  78,  42, 231, 230, 250,  95, 230,
            188,  27,  92,  44, 224,  12, 105,  35,  62,  53,  43, 159,
            237, 204,  45, 251, 255,  30,  93,  94, 235,  55,  92,  94,
            118,  11,  25, 216, 217, 143,  21, 244, 143, 111, 101,  29,
            224,   8, 110,  46, 125,  11,  25, 161, 157, 212,  43, 143,
            132,  26,  27, 123, 238,  63, 112,  44,  69,  55,  38, 235,
            157, 183,  26, 180, 255,  93,  43, 110, 172,  79,  36,  94,
            118,  11,  25, 216, 217, 143,  10, 254, 185,  27, 114,  29,
            237,   8,  27,   5,  64,  11,  96
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Reads and checks the header at once, so the stream must be positioned at it; a wrong
        /// password raises ZCryptException.
        /// </summary>
        public ZCrypt( Stream stream, string password, Encoding passwordEncoding, long userSeed )
        {
            m_zcrypt.Password = password;
            m_zcrypt.UserSeed = userSeed;
            m_zcrypt.Header = new byte[ ZCrypt.HeaderLength ];
            m_passwordEncoding = passwordEncoding;

            ReadHeader( stream );
        }

        /// <summary>
        /// Builds and encrypts a new header; header is the same array the object holds, to be
        /// written ahead of the data.
        /// </summary>
        public ZCrypt( string password, Encoding passwordEncoding, long userSeed, out byte[] header )
        {
            m_zcrypt.Password = password;
            m_zcrypt.UserSeed = userSeed;
            m_zcrypt.Header = new byte[ ZCrypt.HeaderLength ];
            m_passwordEncoding = passwordEncoding;

            WriteHeader();

            header = m_zcrypt.Header;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each key stream byte is taken before the keys advance, and the keys take the plaintext
        /// byte, so Decrypt, which advances on the plaintext it produces, inverts this.
        /// </summary>
        public void Crypt( byte[] buffer, int offset, int count )
        {
            for( int i = offset; i < count + offset; i++ )
            {
                var decryptedByte = DecryptByte();
                UpdateKeys( buffer[ i ] );
                // WinZip implementation.
                buffer[ i ] = (byte)( decryptedByte ^ buffer[ i ] );
            }
        }

        public void Decrypt( byte[] buffer, int offset, int count )
        {
            for( int i = offset; i < count + offset; i++ )
            {
                buffer[ i ] = (byte)( buffer[ i ] ^ DecryptByte() );
                UpdateKeys( buffer[ i ] );
            }
        }

        #endregion

        #region Private Methods

        private void ReadHeader( Stream stream )
        {
            // Repeats reads until 12 bytes arrive or the stream returns 0; a short stream leaves
            // the rest of the header zero.
            int readBytes, toRead = ZCrypt.HeaderLength, offset = 0;
            do
            {
                readBytes = stream.Read( m_zcrypt.Header, offset, toRead );
                offset += readBytes;
                toRead -= readBytes;
            } while( readBytes > 0 && toRead > 0 );

            InitializeKeys();
            Decrypt( m_zcrypt.Header, 0, HeaderLength );
            // Only the last header byte is checked, against bits 8 to 15 of the user seed: a seed
            // of 0x1234ABCD expects 0xAB.
            if( m_zcrypt.Header[ 11 ] != ( ( m_zcrypt.UserSeed >> 8 ) & 0xff ) )
            {
                throw new ZCryptException( "Invalid decryption Password" );
            }
        }

        private void WriteHeader()
        {
            RandomizeHeader();
            InitializeKeys();
            Crypt( m_zcrypt.Header, 0, HeaderLength );
        }

        /// <summary>
        /// Uses the low 16 bits of key 2 with bit 1 forced on: for low bits 0x0000, temp is 2, 2 *
        /// 3 = 6, and 6 &gt;&gt; 8 gives byte 0.
        /// </summary>
        private byte DecryptByte()
        {
            var temp = (ushort)( m_zcrypt.Keys[ 2 ] | 2 );
            return (byte)( ( temp * ( ( temp ^ 1 ) ) ) >> 8 );
        }

        private void RandomizeHeader()
        {
            // Random leading bytes, followed by the two check bytes taken from the user seed.
            var random = new byte[ ZCrypt.HeaderLength - 2 ];
            using( var generator = RandomNumberGenerator.Create() )
                generator.GetBytes( random );

            for( int i = 0; i < ZCrypt.HeaderLength - 2; i++ )
            {
                m_zcrypt.Header[ i ] = random[ i ];
            }

            // Byte 10 takes the seed's low byte and byte 11 the next one, which ReadHeader checks.
            m_zcrypt.Header[ ZCrypt.HeaderLength - 2 ] = (byte)( ( m_zcrypt.UserSeed ) & 0xff );
            m_zcrypt.Header[ ZCrypt.HeaderLength - 1 ] = (byte)( ( m_zcrypt.UserSeed >> 8 ) & 0xff );
        }

        /// <summary>
        /// Resets the keys to their fixed start values on every call, then feeds each password byte
        /// through UpdateKeys; a null encoding falls back to ASCII.
        /// </summary>
        private void InitializeKeys()
        {
            var encoding = m_passwordEncoding;

            if( encoding == null )
                encoding = Encoding.ASCII;

            var passwordBytes = encoding.GetBytes( m_zcrypt.Password );
            m_zcrypt.Keys = new uint[ 3 ];
            m_zcrypt.Keys[ 0 ] = 0x12345678;
            m_zcrypt.Keys[ 1 ] = 0x23456789;
            m_zcrypt.Keys[ 2 ] = 0x34567890;
            if( ZCrypt.m_zcryptFast[ m_zcrypt.Keys[ 1 ] % 16 ] == '\0' )
            {
                throw new ZCryptException( "Cannot initialize random encryption header" );
            }

            for( int i = 0; i < passwordBytes.Length; i++ )
            {
                UpdateKeys( passwordBytes[ i ] );
            }
        }

        private void UpdateKeys( byte b )
        {
            // WinZip implementation.
            m_zcrypt.Keys[ 0 ] = ChecksumStream.UniqueCrc32( m_zcrypt.Keys[ 0 ], b );
            // Key 1 adds the low byte of key 0, then multiplies by 0x08088405 and adds 1, wrapping
            // modulo 2^32; key 2 is then updated from the top byte of the new key 1.
            m_zcrypt.Keys[ 1 ] = m_zcrypt.Keys[ 1 ] + ( m_zcrypt.Keys[ 0 ] & 0xff );
            m_zcrypt.Keys[ 1 ] = m_zcrypt.Keys[ 1 ] * 0x08088405 + 1;
            // WinZip implementation.
            m_zcrypt.Keys[ 2 ] = ChecksumStream.UniqueCrc32( m_zcrypt.Keys[ 2 ], m_zcrypt.Keys[ 1 ] >> 24 );
        }

        #endregion
    }

    #region ZCryptException Class

    /// <summary>
    /// Raised by ZCrypt when the decrypted header does not match the user seed, or when key setup
    /// throws.
    /// </summary>
    public class ZCryptException : Exception
    {
        #region Constructors

        public ZCryptException( string message )
            : base( message )
        {
        }

        public ZCryptException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        #endregion
    }

    #endregion
}
