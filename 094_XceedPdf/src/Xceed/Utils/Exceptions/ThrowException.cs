/*
 * Wraps exception construction in static helpers, each of which always throws.
 */
using System;
using System.Runtime.CompilerServices;

namespace Xceed.Utils.Exceptions
{
	internal class ThrowException
	{
		/// <summary>
		/// The private constructor keeps the class from being instantiated.
		/// </summary>
		private ThrowException()
		{

		}

		public static void ThrowArgumentException( string message, string paramName, Exception innerExcept )
		{
			throw new ArgumentException( message, paramName, innerExcept );
		}

		public static void ThrowArgumentOutOfRangeException( string paramName, object value, string message )
		{
			throw new ArgumentOutOfRangeException( paramName, value, message );
		}

		/// <summary>
		/// Throws a plain System.Exception that carries only the message text.
		/// </summary>
		public static void ThrowLicenseException( Type type, Object instance, string message )
		{
			throw new Exception( message );
		}
	}
}
