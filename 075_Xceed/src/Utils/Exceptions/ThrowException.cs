using System;

namespace Xceed.Utils.Exceptions
{
	/// <summary>
	/// Each method always throws; the compiler cannot tell, so code after a call still compiles as
	/// if it could run.
	/// </summary>
	internal class ThrowException
	{
		/// <summary>
		/// The private constructor blocks instances; only the static methods are meant to be used.
		/// </summary>
		private ThrowException()
		{
		}


		/// <summary>
		/// Throw the ArgumentException with the message, paramName and inner exception.
		/// </summary>
		/// <param name="message">The exception message</param>
		/// <param name="paramName">The name of arguement which cause the exception.</param>
		/// <param name="innerExcept">The inner exception</param>
		public static void ThrowArgumentException( string message, string paramName, System.Exception innerExcept )
		{
			throw new System.ArgumentException( message, paramName, innerExcept );
		}


		/// <summary>
		/// Throw the ArgumentOutOfRange exception.
		/// </summary>
		/// <param name="paramName">The name of parameter which out of the range.</param>
		/// <param name="value">The value of parameter which out of the range.</param>
		/// <param name="message">The message of exception.</param>
		public static void ThrowArgumentOutOfRangeException( string paramName, object value, string message )
		{
			throw new System.ArgumentOutOfRangeException( paramName, value, message );
		}


		/// <summary>
		/// Throw LicenseException.
		/// </summary>
		/// <param name="type">The type of class which cause the exception.</param>
		/// <param name="instance">The instance class which cause the exception.</param>
		/// <param name="message">The message of the exception.</param>
		public static void ThrowLicenseException( Type type, object instance, string message )
		{
			throw new System.ComponentModel.LicenseException( type, instance, message );
		}
	}
}
