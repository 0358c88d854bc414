/*
 * Derives key bytes from a password and salt by PBKDF2 with HMAC-SHA1. Each 20-byte block is the
 * XOR of an iterated HMAC chain that starts from the salt and a big-endian block index. The
 * constructor fixes the HMAC key, salt and count. GetBytes hands out bytes from the buffered block
 * and calls UpdateBuffer whenever the buffer runs dry, so successive calls continue one output
 * stream rather than restarting it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Xceed.Compression
{
    // This class implements a Rfc2898DeriveBytes class directly compatible with the WinZip 11 specifications.
    public class DeriveBytesRfc2898
    {
        #region Constructors

        /// <summary>
        /// Uses 1000 iterations when none is given.
        /// </summary>
        public DeriveBytesRfc2898( string password, byte[] salt )
            : this( password, salt, 1000 )
        {
        }

        public DeriveBytesRfc2898( string password, byte[] salt, int iterations )
        {
            if( password == null )
                throw new ArgumentNullException( "password" );

            if( password.Length == 0 )
                throw new ArgumentException( "The password cannot be empty." );

            if( salt == null )
                throw new ArgumentNullException( "salt" );

            if( salt.Length == 0 )
                throw new ArgumentException( "The salt cannot be empty." );

            if( iterations < 10 )
                throw new ArgumentOutOfRangeException( "Iterations must be greater than 9." );

            // The UTF-8 password bytes become the HMAC key, and the salt is cloned so later
            // changes to the caller's array do not alter the derived bytes.
            var passwordBytes = Encoding.UTF8.GetBytes( password );
            m_hmacSha1 = IncrementalHash.CreateHMAC( HashAlgorithmName.SHA1, passwordBytes );
            m_salt = salt.Clone() as byte[];
            m_iterations = iterations;
            m_startIndex = m_endIndex = 0;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Trace for count 32 on a fresh object: the buffer is empty, so one block is made and 20
        /// bytes copied, then a second block supplies 12; its other 8 bytes stay buffered and open
        /// the next call's result.
        /// </summary>
        public byte[] GetBytes( int count )
        {
            if( count <= 0 )
                throw new ArgumentOutOfRangeException( "count" );

            byte[] result = new byte[ count ];
            int resultOffset = 0;

            while( resultOffset < count )
            {
                int toCopy = count - resultOffset;

                // Shrinks the copy to what is buffered; when that is zero a new block is made and
                // the full remainder is tried again, which also covers the null buffer before the
                // first block.
                while( toCopy > ( m_endIndex - m_startIndex ) )
                {
                    toCopy = ( m_endIndex - m_startIndex );

                    if( toCopy == 0 )
                    {
                        UpdateBuffer();
                        toCopy = count - resultOffset;
                    }
                }

                Buffer.BlockCopy( m_buffer, m_startIndex, result, resultOffset, toCopy );
                m_startIndex += toCopy;
                resultOffset += toCopy;
            }

            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// PBKDF2 block index, starting at 1 and advanced once per generated block.
        /// </summary>
        private int m_block = 1;

        private void UpdateBuffer()
        {
            byte[] block = IntToBigEndianArray( m_block++ );

            m_hmacSha1.AppendData( m_salt, 0, m_salt.Length );
            m_hmacSha1.AppendData( block );

            // GetHashAndReset leaves the HMAC ready for the next message; the first result is
            // cloned because temp is replaced each round while m_buffer keeps the running XOR.
            var temp = m_hmacSha1.GetHashAndReset();

            m_buffer = temp.Clone() as byte[];
            m_startIndex = 0;
            m_endIndex = DeriveBytesRfc2898.BlockSize;

            for( int i = 2; i <= m_iterations; i++ )
            {
                m_hmacSha1.AppendData( temp );

                temp = m_hmacSha1.GetHashAndReset();

                for( int j = 0; j < DeriveBytesRfc2898.BlockSize; j++ )
                {
                    m_buffer[ j ] = (byte)( m_buffer[ j ] ^ temp[ j ] );
                }
            }
        }

        /// <summary>
        /// Returns the four bytes most significant first on either byte order, e.g. 1 becomes 00 00
        /// 00 01.
        /// </summary>
        internal static byte[] IntToBigEndianArray( int value )
        {
            byte[] result = BitConverter.GetBytes( value );

            // Inverting the 4 bytes to obtain the same results as WinZip.
            if( BitConverter.IsLittleEndian == true )
            {
                byte swap = result[ 3 ];
                result[ 3 ] = result[ 0 ];
                result[ 0 ] = swap;

                swap = result[ 2 ];
                result[ 2 ] = result[ 1 ];
                result[ 1 ] = swap;
            }

            return result;
        }

        private const int BlockSize = 20;
        private IncrementalHash m_hmacSha1 = null;
        private byte[] m_salt = null;
        private int m_iterations = 0;
        private byte[] m_buffer = null;
        private int m_endIndex = 0;
        private int m_startIndex = 0;

        #endregion
    }
}
