/*
 * Builds license objects for the compression library. CreateLicense constructs an instance through
 * the private constructor and initializes it from the key and licenser type. It returns null when
 * the resulting LicenseKey is null or empty. The overridden properties give the base class the
 * product and version ranges this license accepts, and the Licenser type it expects as licensee.
 */
using System;
using Xceed.Utils.Licensing;



namespace Xceed.Compression
{
	internal class CompressionLicense : XceedLicense
	{
		public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
		{
			XceedLicense license = new CompressionLicense();
			license.Initialize( licenseKey, licenserType );

			// Don't return the license if the "no-license" string is used
			if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
				return null;

			return license;
		}

		private CompressionLicense()
			: base()
		{
		}

		/// <summary>
		/// A new array is built on each read. Each of the five entries pairs a product with two
		/// version bounds: one fixed, and one taken from _XceedVersionInfo.
		/// </summary>
		override protected ProductVersion[] AllowedVersions
		{
			get
			{
				return new ProductVersion[] {
					new ProductVersion( LicenseProduct.XceedZipNET, new VersionNumber( "7.1" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
					new ProductVersion( LicenseProduct.XceedFtpNET, new VersionNumber( "7.1" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
					new ProductVersion( LicenseProduct.XceedSFtpNET, new VersionNumber( "7.1" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
					new ProductVersion( LicenseProduct.XceedZipNETSfx, new VersionNumber( "7.1" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) ),
					new ProductVersion( LicenseProduct.XceedRealTimeZipNET, new VersionNumber( "7.1" ), new VersionNumber( _XceedVersionInfo.DMSMinVersion ) )
				};
			}
		}

		override protected Type LicenseeType
		{
			get { return typeof( Licenser ); }
		}
	}
}
