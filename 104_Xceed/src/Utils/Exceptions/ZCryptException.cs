/*
 * An exception type that carries only a message.
 */
using System;

namespace Xceed.Utils.Exceptions
{
    internal class ZCryptException : Exception
    {
        public ZCryptException( string message )
            : base( message )
        {
        }
    }
}
