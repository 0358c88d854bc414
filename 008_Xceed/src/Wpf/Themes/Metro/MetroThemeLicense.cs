/*
 * Supplies the Metro theme's license type to the shared license base. Licenser passes a key to
 * CreateLicense, and the license base's Initialize processes it. The overridden hooks give
 * Metro-specific exception messages that point users to a Metro dictionary's LicenseKey property.
 * AllowedVersions lists the products and versions this license accepts.
 */
using System;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Wpf.Themes.Metro
{
	internal class MetroThemeLicense : XceedLicense
	{
		private MetroThemeLicense()
		{
		}

		public static XceedLicense CreateLicense( string licenseKey, Type licenserType )
		{
			XceedLicense license = new MetroThemeLicense();
			license.Initialize( licenseKey, licenserType );

			// A license whose key is still null or empty after Initialize is discarded. Licenser's
			// _license then stays null, and VerifyLicense will build another license with an empty
			// key.
			if( license.LicenseKey == null || license.LicenseKey.Length == 0 )
				return null;

			return license;
		}

		/// <summary>
		/// Each throw hook passes Licenser as the licensee type and no inner exception; only the
		/// message differs.
		/// </summary>
		protected override void ThrowNoKeyInCodeAndRegistry()
		{
			ThrowException.ThrowLicenseException( LicenseeType, null, "The LicenseKey property of a Metro ResourceDictionary must be set to a valid license key. Please refer to the Licensing topic in the documentation for more information on this exception." );
		}

		protected override void ThrowKeyInvalid()
		{
			ThrowException.ThrowLicenseException( LicenseeType, null, "The license key used to license this Xceed product is invalid. The LicenseKey property of a Metro ResourceDictionary must be set to a valid license key before using this product. Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
		}

		protected override void ThrowKeyInvalidProductVersion()
		{
			ThrowException.ThrowLicenseException( LicenseeType, null, "The license key used to license this Xceed product does not match the current product. Please make sure that you are using a valid license key and are correctly licensing the product (as described in the Licensing topic of the documentation) and then recompile in order to avoid this exception." );
		}

		protected override void ThrowTrialKeyExpired()
		{
			ThrowException.ThrowLicenseException( LicenseeType, null, "You did not unlock this control with a license key; therefore you have been using Xceed Pro Themes for WPF in trial mode, which has now expired. You must set the LicenseKey property of a Metro ResourceDictionary with a valid license key. Please refer to the Licensing topic in the documentation for more information on this exception." );
		}

		protected override XceedLicense.ProductVersion[] AllowedVersions
		{
			get
			{
				// Two products are accepted. The toolkit is tied to this build's base version, and
				// Pro Themes is given 2.0 in both version slots.
				var baseVersion = new XceedLicense.VersionNumber( _XceedVersionInfo.BaseVersion );

				return new XceedLicense.ProductVersion[] {
					new XceedLicense.ProductVersion( LicenseProduct.XceedToolkitWPF, baseVersion, baseVersion ),
					new XceedLicense.ProductVersion( LicenseProduct.XceedProThemesForWPF, new XceedLicense.VersionNumber( 2, 0 ), new XceedLicense.VersionNumber( 2, 0 ) )
				};
			}
		}

		/// <summary>
		/// Licenser is the public entry point that callers set the key on, so it is reported as the
		/// licensed type.
		/// </summary>
		protected override Type LicenseeType
		{
			get
			{
				return typeof( Licenser );
			}
		}
	}
}
