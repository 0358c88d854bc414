/*
 * Holds a password, its salt and the keys derived from them; the manager sorts records by Password
 * and Salt and zeroes EncryptionKey on Dispose.
 */
using System.Security.Cryptography;
using Xceed.Zip;

namespace Xceed.Utils.Encryption
{
    internal class Rfc2898DeriveBytesRecord
    {
        public string Password;
        public byte[] Salt;
        public byte[] EncryptionKey;
        public byte[] AuthenticationKey;
        public byte[] VerifierKey;

        public Rfc2898DeriveBytesRecord(string password)
        {
            Password = password;
        }

        /// <summary>
        /// The salt array starts zero-filled.
        /// </summary>
        public Rfc2898DeriveBytesRecord(string password, int saltLength)
        {
            Password = password;
            Salt = new byte[saltLength];
        }

        public Rfc2898DeriveBytesRecord(string password, byte[] salt)
        {
            Password = password;
            Salt = salt;
        }
    }
}
