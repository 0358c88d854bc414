/*
 * Defines the exception type for license errors, with a default message and constructors that take
 * text, an inner exception or an error code.
 */
using System;

namespace Xceed.Utils.Licensing
{
	internal class XceedLicenseManagerException : Exception
	{
		public XceedLicenseManagerException()
			: base( "Error reading the license key" )
		{
		}

		public XceedLicenseManagerException( string message )
			: base( message )
		{
		}

		public XceedLicenseManagerException( string message, Exception inner )
			: base( message, inner )
		{
		}

		/// <summary>
		/// The message is the enum member name, such as ChecksumFailed.
		/// </summary>
		public XceedLicenseManagerException( LicenseErrorCode errorCode )
			: base( errorCode.ToString() )
		{
		}
	}
}
