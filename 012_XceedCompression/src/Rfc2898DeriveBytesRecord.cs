/*
 * Holds one password and salt together with the keys derived from them; Password and Salt are what
 * the cache sorts and searches by.
 */
namespace Xceed.Compression
{
    public class Rfc2898DeriveBytesRecord
    {
        #region Public Members

        public byte[] Password;
        public byte[] Salt;
        public byte[] EncryptionKey;
        public byte[] AuthenticationKey;
        public byte[] VerifierKey;

        #endregion

        #region Constructors

        public Rfc2898DeriveBytesRecord( byte[] password )
        {
            this.Password = password;
        }

        /// <summary>
        /// The salt is a zero-filled array of the given length.
        /// </summary>
        public Rfc2898DeriveBytesRecord( byte[] password, int saltLength )
        {
            this.Password = password;
            this.Salt = new byte[ saltLength ];
        }

        public Rfc2898DeriveBytesRecord( byte[] password, byte[] salt )
        {
            this.Password = password;
            this.Salt = salt;
        }

        #endregion
    }
}
