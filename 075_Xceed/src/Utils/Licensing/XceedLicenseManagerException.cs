/*
 * Defines the library's licensing exception, derived from ApplicationException. Its constructors
 * take no argument for a fixed default message, a custom message, a message with an inner
 * exception, or an error code whose ToString result becomes the message.
 */
using System;

namespace Xceed.Utils.Licensing
{
	/// <summary>
	/// The class exception for any exception occured in the Xceed.Licensing package.
	/// </summary>
	#region XceedLicenseManagerException

	internal class XceedLicenseManagerException: ApplicationException
	{
		
		public XceedLicenseManagerException()
		
			: base( "Error reading the license key" )
		
		{}
		
		public XceedLicenseManagerException( string message )
		
			: base( message )
		
		{}


		public XceedLicenseManagerException( string message, Exception inner )
		
			: base( message, inner )
		
		{}

		/// <summary>
		/// The message is exactly errorCode.ToString(), with no other text added.
		/// </summary>
		public XceedLicenseManagerException( LicenseErrorCode errorCode )
		:base(  errorCode.ToString() )
		{
		}

	}
	#endregion XceedLicenseManagerException
}
