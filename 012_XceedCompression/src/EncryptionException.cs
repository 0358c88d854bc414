/*
 * Defines an IOException for encryption failures whose constructors can build the message with
 * string.Format from a format string and arguments.
 */
using System;
using System.IO;

namespace Xceed.Compression
{
    public class EncryptionException : IOException
    {
        #region Constructors

        public EncryptionException( string format, params object[] arg0 )
        : base( string.Format( format, arg0 ) )
        {
        }

        public EncryptionException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        /// <summary>
        /// Formats the message, then keeps the inner cause.
        /// </summary>
        public EncryptionException( string format, Exception innerException, params object[] arg0 )
            : base( string.Format( format, arg0 ), innerException )
        {
        }

        #endregion
    }
}
