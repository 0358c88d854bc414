/*
 * Exception thrown by ZCrypt when header validation or key initialization fails.
 */
using System;

namespace Xceed.Compression
{
	public class ZCryptException:System.Exception
	{
		public ZCryptException( string message )
			: base( message )
		{
		}

		public ZCryptException( string message, Exception innerException )
			: base( message, innerException )
		{
		}
	}
}
