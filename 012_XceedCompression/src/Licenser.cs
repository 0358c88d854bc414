/*
 * Keeps a process-wide list of compression licenses and answers whether a feature is allowed.
 * Setting LicenseKey runs CreateLicense before storing the key, and CreateLicense replaces any
 * listed license with the same product and version. VerifyLicense calls CreateLicense with an
 * empty key when the list is empty. The feature overload maps a FeatureID to one of the Allow
 * properties, each of which scans the list for a license whose product and version qualify. A
 * denied feature raises a license exception that quotes the version of the last listed license.
 */
using System;
using System.Collections.Generic;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Compression
{
  public static class Licenser
  {
		public static string LicenseKey
		{
			get
			{
				return _licenseKey;
			}

			set
			{
				// If CreateLicense throws, _licenseKey keeps its previous value, because the
				// assignment comes after it.
				if( value == null )
					throw new ArgumentNullException( "LicenseKey" );

				CreateLicense( value );
				_licenseKey = value;
			}
		}

		internal static void VerifyLicense()
		{
			// Does work only while the list is empty; once a CreateLicense call succeeds, later
			// calls return immediately.
			if( LicenseList.Count == 0 )
				CreateLicense( string.Empty );
		}

		internal static void VerifyLicense( FeatureID featureId )
		{
			// This is required when Licenser.LicenseKey has not been set.
			Licenser.VerifyLicense();

			if( LicenseList.Count == 0 )
				return;

			string product = null;

			// Each known feature consults its Allow property and, when denied, sets product to the
			// message text; any other FeatureID returns without a check.
			switch( featureId )
			{
				case FeatureID.BZip2_BWT:
				{
					if( !AllowBZip2_BWT )
						product = "BZip2 and BWT feature available in Xceed Zip for .NET v3.4 or higher";

					break;
				}
				case FeatureID.Deflate64:
				{
					if( !AllowDeflate64 )
						product = "Deflate64 feature available in Xceed Zip for .NET v2.0 or higher";

					break;
				}
				case FeatureID.PPMd:
				{
					if( !AllowPPMd )
						product = "PPMd feature available in Xceed Zip for .NET v3.5 or higher";

					break;
				}
				case FeatureID.LZMA:
				{
					if( !AllowLZMA )
						product = "LZMA compression is available in Xceed Zip for .NET v4.1 or higher";

					break;
				}
				default:
				{
					return;
				}
			}

			if( product != null )
			{
				// Quotes the version of the most recently added license, since CreateLicense
				// appends to the end of the list.
				XceedLicense lastLicense = LicenseList[ LicenseList.Count - 1 ];
				ThrowException.ThrowLicenseException( null, null, "You are using a v" + lastLicense.VersionMajor.ToString() + "." + lastLicense.VersionMinor.ToString() + " registered license key but are accessing the " + product + "." );
			}
		}


		internal static bool AllowDeflate64
		{
			get
			{
				// Returns true at the first qualifying license, so one sufficient license is
				// enough regardless of list order, and unlisted products are skipped. For example,
				// a first-group license at major version 2 qualifies, while version 1 does not;
				// the last case qualifies at any version.
				foreach( CompressionLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case ( LicenseProduct.XceedZipNET ):
						case ( LicenseProduct.XceedZipNETCF ):
						case ( LicenseProduct.XceedZipNETSfx ):
						case ( LicenseProduct.XceedZipXamarin ):
						{
							if( license.VersionMajor >= 2 )
								return true;

							break;
						}
						case ( LicenseProduct.XceedRealTimeZipNET ):
						case ( LicenseProduct.XceedRealTimeZipNETCF ):
						case ( LicenseProduct.XceedRealTimeZipSilverlight ):
						case ( LicenseProduct.XceedRealTimeZipPhone ):
						case ( LicenseProduct.XceedRealTimeZipXamarin ):
						{
							if( license.VersionMajor >= 1 )
								return true;

							break;
						}
						case ( LicenseProduct.XceedFtpNET ):
						case ( LicenseProduct.XceedFtpXamarin ):
						{
							if( license.VersionMajor >= 3 )
								return true;

							break;
						}
						case ( LicenseProduct.XceedFtpNETCF ):
						{
							// Requires 3.5 or later: 4.0 qualifies through the major test, 3.5
							// through the minor test, and 3.4 fails.
							if( ( license.VersionMajor > 3 )
							 || ( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 5 ) ) )
								return true;

							break;
						}
						case ( LicenseProduct.XceedWorkflowActivitiesNET ):
						{
							if( license.VersionMajor >= 1 )
								return true;

							break;
						}
            case ( LicenseProduct.XceedCompressNET ):
            {
              return true;
            }
					}
				}

				return false;
			}
		}


		internal static bool AllowBZip2_BWT
		{
			get
			{
				foreach( CompressionLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case ( LicenseProduct.XceedZipNET ):
						case ( LicenseProduct.XceedZipNETCF ):
						case ( LicenseProduct.XceedFtpNET ):
						case ( LicenseProduct.XceedZipNETSfx ):
						case ( LicenseProduct.XceedZipXamarin ):
						case ( LicenseProduct.XceedFtpXamarin ):
						{
							// Requires 3.4 or later: 4.0 and 3.4 qualify, while 3.3 does not.
							if( ( license.VersionMajor > 3 ) || ( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 4 ) ) )
								return true;

							break;
						}
						case ( LicenseProduct.XceedRealTimeZipNET ):
						case ( LicenseProduct.XceedRealTimeZipNETCF ):
						case ( LicenseProduct.XceedRealTimeZipSilverlight ):
						case ( LicenseProduct.XceedRealTimeZipPhone ):
						case ( LicenseProduct.XceedRealTimeZipXamarin ):
						{
							if( license.VersionMajor >= 1 )
								return true;

							break;
						}
						case ( LicenseProduct.XceedWorkflowActivitiesNET ):
						{
							if( license.VersionMajor >= 1 )
								return true;

							break;
						}
					}
				}

				return false;
			}
		}


		internal static bool AllowPPMd
		{
			get
			{
				foreach( CompressionLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case ( LicenseProduct.XceedZipNET ):
						case ( LicenseProduct.XceedFtpNET ):
						case ( LicenseProduct.XceedZipNETSfx ):
						case ( LicenseProduct.XceedZipXamarin ):
						case ( LicenseProduct.XceedFtpXamarin ):
						{
							// Requires 3.5 or later: 3.5 qualifies, while 3.4 does not.
							if( ( license.VersionMajor > 3 ) || ( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 5 ) ) )
								return true;

							break;
						}
						case ( LicenseProduct.XceedRealTimeZipNET ):
						case ( LicenseProduct.XceedRealTimeZipNETCF ):
						case ( LicenseProduct.XceedRealTimeZipSilverlight ):
						case ( LicenseProduct.XceedRealTimeZipPhone ):
						case ( LicenseProduct.XceedRealTimeZipXamarin ):
						{
							if( license.VersionMajor >= 1 )
								return true;

							break;
						}
						case ( LicenseProduct.XceedWorkflowActivitiesNET ):
						{
							if( ( license.VersionMajor > 1 ) || ( ( license.VersionMajor == 1 ) && ( license.VersionMinor >= 1 ) ) )
								return true;

							break;
						}
					}
				}

				return false;
			}
		}

    /// <summary>
    ///   Gets a boolean value indicating whether LZMA is allowed by the currently registered License.
    /// </summary>
		internal static bool AllowLZMA
		{
			get
			{
				foreach( CompressionLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case ( LicenseProduct.XceedZipNET ):
						case ( LicenseProduct.XceedZipNETCF ):
						case ( LicenseProduct.XceedFtpNET ):
						case ( LicenseProduct.XceedZipNETSfx ):
						case ( LicenseProduct.XceedZipXamarin ):
						case ( LicenseProduct.XceedFtpXamarin ):
						{
							// Requires 4.1 or later: 5.0 and 4.1 qualify, while 4.0 does not.
							if( ( license.VersionMajor > 4 ) || ( ( license.VersionMajor == 4 ) && ( license.VersionMinor >= 1 ) ) )
								return true;

							break;
						}
						case ( LicenseProduct.XceedRealTimeZipNET ):
						case ( LicenseProduct.XceedRealTimeZipNETCF ):
						case ( LicenseProduct.XceedRealTimeZipSilverlight ):
						case ( LicenseProduct.XceedRealTimeZipPhone ):
						case ( LicenseProduct.XceedRealTimeZipXamarin ):
						{
							if( license.VersionMajor >= 1 )
								return true;

							break;
						}
						case ( LicenseProduct.XceedWorkflowActivitiesNET ):
						{
							if( license.VersionMajor >= 1 )
								return true;

							break;
						}
					}
				}

				return false;
			}
		}

		private static void CreateLicense( string licenseKey )
		{
			XceedLicense license = CompressionLicense.CreateLicense( licenseKey, typeof( Licenser ) );

			// Locks the list's SyncRoot so that the remove-then-add replacement is not interleaved
			// with another CreateLicense call.
			lock( ( (System.Collections.ICollection)LicenseList ).SyncRoot )
			{
				// A license with the same product, major and minor version replaces the old entry
				// rather than being added twice. The break is required because the list was
				// modified during enumeration.
				foreach( CompressionLicense existingLicense in LicenseList )
				{
					if( ( existingLicense.Product == license.Product )
						&& ( existingLicense.VersionMajor == license.VersionMajor )
						&& ( existingLicense.VersionMinor == license.VersionMinor ) )
					{
							LicenseList.Remove( existingLicense );
							break;
					}
				}

				LicenseList.Add( license );
			}
		}


    static private List<XceedLicense> LicenseList = new List<XceedLicense>();

		private static string _licenseKey = string.Empty;
	}
}
