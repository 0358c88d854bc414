/*
 * Wraps another stream so that data written to it is encrypted, or data read from it is decrypted,
 * with a RijndaelCtrMode transform keyed from a password and a salt, plus an optional truncated
 * HMAC-SHA1 authentication code. The constructor fixes the direction. A writer keeps salt and
 * password verifier in m_header, and the first non-empty Write sends them to the inner stream
 * ahead of the ciphertext. A reader takes salt and verifier from the inner stream at once and
 * checks the verifier. Write and Read pass data through m_rijndael and, when authentication is on,
 * add the ciphertext to m_hmacSha1. Dispose then either appends the first ten HMAC bytes (writer)
 * or compares the HMAC against the footer bytes held back by m_footerStream (reader).
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Compression
{
    public class AesEncryptionStream : Stream, IPassThroughStream, ITransientStream
    {
        #region Private Members

        /// <summary>
        /// Guards Dispose so that its footer writing, verification and closing happen at most once.
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// Number of leading HMAC-SHA1 bytes stored after the ciphertext; the full SHA-1 hash is 20
        /// bytes, so the rest is dropped.
        /// </summary>
        public const int AuthenticationCodeLength = 10;
        private Stream m_innerStream;
        private bool m_transient;
        /// <summary>
        /// Stays null for a writing stream; CanRead, CanWrite, Flush and Read all choose their path
        /// by testing it.
        /// </summary>
        private HeaderFooterStream m_footerStream;
        private RijndaelCtrMode m_rijndael;
        /// <summary>
        /// Created only when computeAuthenticationCode is true; otherwise it stays null and no code
        /// is written or checked.
        /// </summary>
        private IncrementalHash m_hmacSha1;
        private bool m_computeAuthenticationCode;
        /// <summary>
        /// The constructor sets this to true, so disposing a reading stream verifies the code
        /// unless the caller turns it off.
        /// </summary>
        private bool m_autoVerifyAuthenticationValue = false;
        private byte[] m_authenticationKey;

        // Salt and verifier, written to the inner stream on the first write.
        private MemoryStream m_header;

        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Each shorter overload forwards to the full constructor, filling the arguments it lacks
        /// with null managers, a null encoding (which becomes UTF-8) and computeAuthenticationCode
        /// set to true.
        /// </summary>
        public AesEncryptionStream( Stream innerStream, string password, int strength, bool writing )
            : this( innerStream, null, null, password, strength, writing, true )
        {
        }

        public AesEncryptionStream( Stream innerStream, IAesAlgorithmManager aesAlgorithmManager, string password, int strength, bool writing )
            : this( innerStream, aesAlgorithmManager, null, password, strength, writing, true )
        {
        }

        public AesEncryptionStream( Stream innerStream, Rfc2898DeriveBytesManager rfc2898DeriveBytesManager, string password, int strength, bool writing )
            : this( innerStream, null, rfc2898DeriveBytesManager, password, strength, writing, true )
        {
        }

        public AesEncryptionStream( Stream innerStream, Rfc2898DeriveBytesManager rfc2898DeriveBytesManager, string password, Encoding passwordEncoding, int strength, bool writing )
            : this( innerStream, null, rfc2898DeriveBytesManager, password, passwordEncoding, strength, writing, true )
        {

        }

        public AesEncryptionStream( Stream innerStream, Rfc2898DeriveBytesManager rfc2898DeriveBytesManager, string password, Encoding passwordEncoding, int strength, bool writing, bool computeAuthenticationCode )
            : this( innerStream, null, rfc2898DeriveBytesManager, password, passwordEncoding, strength, writing, computeAuthenticationCode )
        {

        }

        public AesEncryptionStream( Stream innerStream, IAesAlgorithmManager aesAlgorithmManager, Rfc2898DeriveBytesManager rfc2898DeriveBytesManager, string password, int strength, bool writing )
            : this( innerStream, aesAlgorithmManager, rfc2898DeriveBytesManager, password, strength, writing, true )
        {
        }

        public AesEncryptionStream( Stream innerStream, IAesAlgorithmManager aesAlgorithmManager, Rfc2898DeriveBytesManager rfc2898DeriveBytesManager, string password, Encoding passwordEncoding, int strength, bool writing )
            : this( innerStream, aesAlgorithmManager, rfc2898DeriveBytesManager, password, passwordEncoding, strength, writing, true )
        {
        }

        public AesEncryptionStream( Stream innerStream, string password, int strength, bool writing, bool computeAuthenticationCode )
            : this( innerStream, null, null, password, strength, writing, computeAuthenticationCode )
        {
        }

        public AesEncryptionStream( Stream innerStream, Rfc2898DeriveBytesManager rfc2898DeriveBytesManager, string password, int strength, bool writing, bool computeAuthenticationCode )
            : this( innerStream, null, rfc2898DeriveBytesManager, password, strength, writing, computeAuthenticationCode )
        {
        }

        public AesEncryptionStream( Stream innerStream, IAesAlgorithmManager aesAlgorithmManager, Rfc2898DeriveBytesManager rfc2898DeriveBytesManager, string password, int strength, bool writing, bool computeAuthenticationCode )
            : this( innerStream, aesAlgorithmManager, rfc2898DeriveBytesManager, password, null, strength, writing, computeAuthenticationCode )
        {
        }

        // This class implements the AES encryption for WinZip 11. The specifications can be found here: http://www.winzip.com/win/en/aes_info.htm
        public AesEncryptionStream( Stream innerStream, IAesAlgorithmManager aesAlgorithmManager, Rfc2898DeriveBytesManager rfc2898DeriveBytesManager, string password, Encoding passwordEncoding, int strength, bool writing, bool computeAuthenticationCode )
        {
            // All argument checks run before any bytes are read from or buffered for the inner
            // stream.
            if( innerStream == null )
                throw new ArgumentException( "innerStream" );

            if( ( writing == true ) && ( innerStream.CanWrite == false ) )
                throw new ArgumentException( "The inner stream must be writable.", "innerStream" );

            if( ( writing == false ) && ( innerStream.CanRead == false ) )
                throw new ArgumentException( "The inner stream must be readable.", "innerStream" );

            if( password == null )
                throw new ArgumentNullException( "password" );

            if( password.Length == 0 )
                throw new ArgumentException( "The password cannot be empty.", "password" );

            // Only the three AES key sizes are accepted; any other value fails before any key
            // work.
            switch( strength )
            {
                case 128:
                case 192:
                case 256:
                    break;

                default:
                    throw new ArgumentException( "The strength must be 128, 192 or 256.", "strength" );
            }

            m_innerStream = innerStream;

            m_autoVerifyAuthenticationValue = true;

            // For 128, 192 and 256 bits this gives salts of 8, 12 and 16 bytes and keys of 16, 24
            // and 32 bytes.
            int saltLength = ( strength / 16 );

            int keyLength = ( strength / 8 );

            Rfc2898DeriveBytesRecord record = null;
            // On the write path this never becomes true, so a writer always gets fresh random salt
            // and newly derived keys.
            bool recordFound = false;
            if( passwordEncoding == null )
            passwordEncoding = Encoding.UTF8;
            byte[] passwordBytes = passwordEncoding.GetBytes( password );

            // If writing, compute a new random salt value.
            if( writing == true )
            {
                record = new Rfc2898DeriveBytesRecord( passwordBytes, saltLength );
            }

            // Write or read salt.
            if( writing == true )
            {
                // Fills the whole record.Salt array with random bytes, then only saltLength bytes
                // are copied into the header.
                if( recordFound == false )
                     RandomNumberGenerator.Create().GetBytes( record.Salt );

                m_header = new MemoryStream();
                m_header.Write( record.Salt, 0, saltLength );
            }
            else
            {
                byte[] salt = new byte[ saltLength ];
                int readSize = 0;

                // Loops because Read may return fewer bytes than asked; a zero return before the
                // salt is complete means the data is truncated.
                while( readSize < saltLength )
                {
                    int readReturn = innerStream.Read( salt, readSize, saltLength - readSize );

                    if( readReturn == 0 )
                        throw new IOException( "Unexpected end of stream while reading encrypted stream." );

                    readSize += readReturn;
                }

                // A manager may hand back a cached record for this password and salt; when it
                // reports a hit, the key derivation below is skipped.
                if( rfc2898DeriveBytesManager != null )
                    recordFound = rfc2898DeriveBytesManager.ObtainRfc2898DeriveBytesData( passwordBytes, salt, out record );
                else
                    record = new Rfc2898DeriveBytesRecord( passwordBytes, salt );
            }

            // Uses PBKDF2 with 1000 iterations. Successive GetBytes calls continue one output
            // sequence, so the order encryption key, authentication key, verifier must match on
            // both sides; for 256 bits that is 32 + 32 + 2 = 66 bytes.
            if( recordFound == false )
            {
                // Initialize keys from password and salt.
                var rfc2898 = new Rfc2898DeriveBytes( passwordBytes, record.Salt, 1000 );

                // Generate record values from the rfc2898 object.
                record.EncryptionKey = rfc2898.GetBytes( keyLength );
                record.AuthenticationKey = rfc2898.GetBytes( keyLength );
                record.VerifierKey = rfc2898.GetBytes( 2 );

                // Only a writer passes its freshly derived record to the manager's cache; a reader
                // that derived its own keys does not.
                if( writing == true && rfc2898DeriveBytesManager != null )
                    rfc2898DeriveBytesManager.CacheRfc2898DeriveBytesData( record );
            }

            var encryptionKey = record.EncryptionKey;
            var authenticationKey = record.AuthenticationKey;
            var verifierKey = record.VerifierKey;

            if( writing == true )
            {
                // The two verifier bytes follow the salt, so a 192-bit header is 12 + 2 = 14
                // bytes.
                m_header.Write( verifierKey, 0, verifierKey.Length );
            }
            else
            {
                byte[] readVerifier = new byte[ 2 ];
                int readReturn = innerStream.Read( readVerifier, 0, 2 );

                // Read may return fewer bytes than requested without being at the end of the stream.
                if( readReturn == 1 )
                    readReturn = innerStream.Read( readVerifier, 1, 1 );

                if( readReturn == 0 )
                    throw new IOException( "Unexpected end of stream while reading encrypted stream." );

                // The password is checked against the stored verifier before any data is
                // decrypted, so a wrong password fails here.
                if( ( verifierKey[ 0 ] != readVerifier[ 0 ] ) || ( verifierKey[ 1 ] != readVerifier[ 1 ] ) )
                    throw new EncryptionException( "The provided password does not match the verifier key." );
            }

            SymmetricAlgorithm aesAlgorithm = null;

            // With no manager, aesAlgorithm stays null and RijndaelCtrMode receives null.
            if( aesAlgorithmManager != null )
            {
                aesAlgorithm = aesAlgorithmManager.CreateAesAlgorithm();
            }

            m_rijndael = new RijndaelCtrMode( aesAlgorithm, encryptionKey, 16 );

            // For a reading stream with authentication, the footer stream is given
            // AuthenticationCodeLength; VerifyAuthenticationValue later sizes its buffer from
            // ReservedFooter and fetches those bytes with GetFooter.
            if( ( writing == false ) && ( computeAuthenticationCode == true ) )
                m_footerStream = new HeaderFooterStream( m_innerStream, AesEncryptionStream.AuthenticationCodeLength, true );
            else if( writing == false )
                m_footerStream = new HeaderFooterStream( m_innerStream );
            // NOTE THAT WHEN WRITING, m_footerStream IS FORCED TO NULL VALUE

            if( computeAuthenticationCode == true )
                m_hmacSha1 = IncrementalHash.CreateHMAC( HashAlgorithmName.SHA1, authenticationKey );

            m_computeAuthenticationCode = computeAuthenticationCode;
            m_authenticationKey = authenticationKey;
        }

        #endregion

        #region Public Properties

        public Stream InnerStream
        {
            get { return m_innerStream; }
        }

        public bool Transient
        {
            // When true, Dispose leaves the inner stream open for the caller to keep using.
            get { return m_transient; }
            set { m_transient = value; }
        }

        public byte[] AuthenticationKey
        {
            get { return m_authenticationKey; }
        }

        #endregion

        #region Stream Members

        public override bool CanRead
        {
            // A stream built for reading has a footer stream and a writer never does, so CanRead
            // and CanWrite are always opposite.
            get { return ( m_footerStream != null ); }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return ( m_footerStream == null ); }
        }

        public override long Length
        {
            get { throw new NotSupportedException( "Cannot return the length of an AesEncryptionStream." ); }
        }

        public override long Position
        {
            get { throw new NotSupportedException( "Cannot return the position of an AesEncryptionStream." ); }
            set { throw new NotSupportedException( "Cannot seek in an AesEncryptionStream." ); }
        }

        #endregion

        /// <summary>
        /// When true, Dispose on a reading stream with authentication compares the codes and throws
        /// an EncryptionException on mismatch.
        /// </summary>
        public bool AutoVerifyAuthenticationValue
        {
            get
            {
                return m_autoVerifyAuthenticationValue;
            }

            set
            {
                m_autoVerifyAuthenticationValue = value;
            }
        }

        #region Stream Methods

        public override void Flush()
        {
            // A writer flushes the inner stream directly; a reader flushes through the footer
            // stream that wraps it.
            if( m_footerStream == null )
                m_innerStream.Flush();
            else
                m_footerStream.Flush();
        }

        public override int Read( byte[] buffer, int offset, int count )
        {
            int bytesRead;
            // With authentication, reads go through m_footerStream so that the trailing code is
            // not returned as data; without it, reads go straight to the inner stream.
            if( m_computeAuthenticationCode == true )
            {
                if( m_footerStream == null )
                    throw new NotSupportedException( "Cannot read from this stream. The footer stream has not been initialized." );

                bytesRead = m_footerStream.Read( buffer, offset, count );
            }
            else
                bytesRead = m_innerStream.Read( buffer, offset, count );

            if( bytesRead > 0 )
            {
                // The HMAC takes the bytes before m_rijndael changes them, so it covers the
                // ciphertext, the same data Write hashes.
                if( m_computeAuthenticationCode == true )
                    m_hmacSha1.AppendData( buffer, offset, bytesRead );

                // Transforms the caller's buffer in place, turning the ciphertext just read into
                // plaintext.
                m_rijndael.Encrypt( buffer, offset, bytesRead );
            }

            return bytesRead;
        }

        public override long Seek( long offset, SeekOrigin origin )
        {
            throw new NotSupportedException( "Cannot seek in an AesEncryptionStream." );
        }

        public override void SetLength( long value )
        {
            throw new NotSupportedException( "Cannot set the length of an AesEncryptionStream." );
        }

        public override void Write( byte[] buffer, int offset, int count )
        {
            // A reading stream with authentication rejects writes.
            if( ( m_computeAuthenticationCode == true ) && ( m_footerStream != null ) )
                throw new NotSupportedException( "Cannot write in this stream. It is open for reading." );

            if( buffer == null )
                throw new ArgumentNullException( "buffer" );

            if( offset < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset cannot be less than zero." );

            if( count < 0 )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count cannot be less than zero." );

            if( count > ( buffer.Length - offset ) )
                ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count exceeds the buffer's remaining length after offset." );

            if( count > 0 )
            {
                // IMPORTANT--this code will write the header (salt and verifier) if this is the first write
                if( m_header != null )
                {
                    m_header.Close();
                    byte[] headerAsArray = m_header.ToArray();
                    m_innerStream.Write( headerAsArray, 0, headerAsArray.Length );
                    m_header = null;
                }

                // Encryption runs on a copy, so the caller's buffer keeps its data.
                byte[] cipher = new byte[ count ];
                Buffer.BlockCopy( buffer, offset, cipher, 0, count );
                buffer = cipher;
                offset = 0;
                // Encrypts the copy, so the caller's array and offset are left as they were.
                m_rijndael.Encrypt( buffer, offset, count );

                // The HMAC takes the bytes after encryption, so the code covers exactly the
                // ciphertext sent to the inner stream.
                if( m_computeAuthenticationCode == true )
                    m_hmacSha1.AppendData( buffer, offset, count );
            }

            // When count is zero this forwards an empty write with the caller's buffer and sends
            // no header.
            m_innerStream.Write( buffer, offset, count );
        }

        /// <summary>
        /// Returns false on a mismatch instead of throwing.
        /// </summary>
        public bool VerifyAuthenticationValue()
        {
            Exception ex;
            return VerifyAuthenticationValue( false, out ex );
        }

        public bool VerifyAuthenticationValue( bool throwException )
        {
            Exception ex;
            return VerifyAuthenticationValue( throwException, out ex );
        }

        public bool VerifyAuthenticationValue( out Exception exception )
        {
            return VerifyAuthenticationValue( false, out exception );
        }

        /// <summary>
        /// Needs a reading stream built with authentication on, since it uses m_footerStream and
        /// m_hmacSha1. It returns false and sets exception on the first differing byte, or throws
        /// it when throwException is true.
        /// </summary>
        protected bool VerifyAuthenticationValue( bool throwException, out Exception exception )
        {
            bool result;

            var authenticationValue = new byte[ m_footerStream.ReservedFooter ];
            m_footerStream.GetFooter( authenticationValue, 0 );

            // GetHashAndReset returns the HMAC of every byte appended so far and then empties the
            // hash.
            var hmacSha1Value = m_hmacSha1.GetHashAndReset();

            // WinZip specification: compare HMACSHA1 value (first 10 bytes of hash value) with read authentication value.
            if( hmacSha1Value.Length < authenticationValue.Length )
                throw new EncryptionException( "Unexpected HMACSHA1 authentication value length." );

            result = true;
            exception = null;

            // Only the first authenticationValue.Length bytes are compared, e.g. the first 10 of
            // the 20-byte SHA-1 result.
            for( int b = 0; b < authenticationValue.Length; b++ )
            {
                if( hmacSha1Value[ b ] != authenticationValue[ b ] )
                {
                    exception = new EncryptionException( "The calculated authentication value does not match the reported value." );

                    if( throwException == true )
                        throw exception;

                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Finalization calls Dispose(false), which writes no code, verifies nothing and closes
        /// nothing; it only clears the fields.
        /// </summary>
        ~AesEncryptionStream()
        {
            Dispose( false );
        }

        /// <summary>
        /// Footer work, verification and closing run only on an explicit Dispose. Any verification
        /// failure is saved and thrown after the fields are cleared and the stream is marked
        /// disposed.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( m_disposed == false )
            {
                Exception exception = null;

                if( disposing == true )
                {
                    if( m_computeAuthenticationCode == true )
                    {
                        if( m_footerStream == null )
                        {
                            // If m_header is still set, nothing was ever written, so no code is
                            // written and the inner stream gets neither header nor code.
                            if( m_header == null )
                            {
                                // WinZip specification: compute and store HMACSHA1 value (first 10 bytes of hash value).
                                byte[] hmacSha1Value = m_hmacSha1.GetHashAndReset();

                                if( hmacSha1Value.Length < AesEncryptionStream.AuthenticationCodeLength )
                                    throw new EncryptionException( "Unexpected HMACSHA1 authentication value length." );

                                // Writes only the first AuthenticationCodeLength bytes of the hash
                                // after the last ciphertext byte.
                                m_innerStream.Write( hmacSha1Value, 0, AesEncryptionStream.AuthenticationCodeLength );
                            }
                        }
                        else
                        {
                            if( m_autoVerifyAuthenticationValue == true )
                            {
                                // Called without throwing, so the inner stream and transform are
                                // still released before the saved exception is thrown at the end.
                                VerifyAuthenticationValue( out exception );
                            }
                        }

                        m_hmacSha1.Dispose();
                    }

                    // A transient stream leaves the inner stream open; the transform is disposed
                    // either way.
                    if( m_transient == false )
                        m_innerStream.Close();
                    m_rijndael.Dispose();
                }

                // Cleared on both explicit disposal and finalization, so any later use of these
                // fields fails.
                m_innerStream = null;
                m_rijndael = null;
                m_hmacSha1 = null;
                m_disposed = true;

                if( exception != null )
                    throw exception;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Throws ObjectDisposedException once Dispose has set m_disposed.
        /// </summary>
        private void CheckIfDisposed()
        {
            if( m_disposed == true )
                throw new ObjectDisposedException( "ChecksumStream", "Cannot access a stream once it has been closed." );
        }

        #endregion
    }
}
