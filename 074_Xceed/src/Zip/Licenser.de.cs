/*
 * Keeps a process-wide list of parsed license keys and answers, feature by feature, whether any of
 * them unlocks that feature. Setting LicenseKey parses the key into a license and replaces any
 * stored license with the same product and version. It then passes the same key to the compression
 * and file-system licensers. Each Allow property walks the list and returns true at the first
 * license whose product and version meet that feature's minimum. VerifyLicense(FeatureID) maps a
 * feature to its Allow property and raises a license exception when that property is false.
 */
using System;
using System.Collections.Generic;
using Xceed.Utils.Licensing;

namespace Xceed.Zip
{
	public static class Licenser
	{
		public static string LicenseKey
		{
			get
			{
				return _licenseKey;
			}

			// CreateLicense runs before _licenseKey is assigned, so if it throws, the stored key
			// and the two other licensers keep their previous value.
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "LicenseKey" );
				}

				CreateLicense( value );

				_licenseKey = value;

				Xceed.Compression.Licenser.LicenseKey = _licenseKey;
				Xceed.FileSystem.Licenser.LicenseKey = _licenseKey;
			}
		}

		internal static void VerifyLicense()
		{
		}

		internal static void VerifyLicense( FeatureID featureId )
		{
			VerifyLicense();

			// With no license registered the check returns at once; every Allow property would
			// report true in that case anyway.
			if( LicenseList.Count == 0 )
				return;

			string error = null;

			// A feature not listed here leaves error null and passes the check.
			switch( featureId )
			{
				case FeatureID.Deflate64:
					if( !AllowDeflate64 )
						error = "Deflate64 feature available in Xceed Zip v2.0 or higher";
					break;

				case FeatureID.BZip2_BWT:
					if( !AllowBZip2_BWT )
						error = "BZip2 and BWT feature available in Xceed Zip v3.4 or higher";
					break;

				case FeatureID.ExtraHeaders:
					if( !AllowExtraHeaders )
						error = "Extra Headers feature available in Xceed Zip v2.2 or higher";
					break;

				case FeatureID.PPMd:
					if( !AllowPPMd )
						error = "PPMd feature available in Xceed Zip v3.5 or higher";
					break;

				case FeatureID.Sfx:
					if( !AllowSFX )
						error = "Self-Extracting feature available in Xceed Zip v2.0 or higher";
					break;

				case FeatureID.Spanning:
					if( !AllowSpanning )
						error = "Splitting and Spanning features available in Xceed Zip v2.0 or higher";
					break;

				case FeatureID.Zip64:
					if( !AllowZip64 )
						error = "Zip64 format feature available in Xceed Zip v2.3 or higher";
					break;

				case FeatureID.WinZipAes:
					if( !AllowWinZipAes )
						error = "AES encryption feature available in Xceed Zip v3.1 or higher.";
					break;
			}

			if( error != null )
			{
				// The last element is the license most recently added by CreateLicense. For
				// example, a 2.2 key used for PPMd yields "You are using a v2.2 registered license
				// key but are accessing the PPMd feature available in Xceed Zip v3.5 or higher."
				XceedLicense license = LicenseList[ LicenseList.Count - 1 ];
				Xceed.Utils.Exceptions.ThrowException.ThrowLicenseException( null, null, "You are using a v" + license.VersionMajor.ToString() + "." + license.VersionMinor.ToString() + " registered license key but are accessing the " + error + "." );
			}
		}

		/// <summary>
		/// True only when every license is a trial; an empty list also yields true, since the loop
		/// never runs.
		/// </summary>
		internal static bool IsTrial
		{
			get
			{
				foreach( ZipLicense license in LicenseList )
				{
					if( !license.IsTrial )
						return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Zip64 needs a Zip product at 2.3 or above, an Ftp product at major 3, or the workflow
		/// product at major 1. Products not listed here add nothing.
		/// </summary>
		internal static bool AllowZip64
		{
			get
			{
				foreach( ZipLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETCF:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
							// For the Zip products, version 2.3 or 3.0 passes, while 2.2 fails
							// because its major is 2 and its minor is below 3.
							if( ( license.VersionMajor > 2 )
								|| ( ( license.VersionMajor == 2 )
									&& ( license.VersionMinor >= 3 ) ) )
								return true;
							break;

						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpXamarin:
							if( license.VersionMajor >= 3 )
								return true;
							break;

						case LicenseProduct.XceedWorkflowActivitiesNET:
							if( license.VersionMajor >= 1 )
								return true;
							break;
					}
				}

				// Reached only when no license qualified, so this is true only for an empty list;
				// a non-empty list with no qualifying license gives false.
				return ( LicenseList.Count == 0 );
			}
		}

		/// <summary>
		/// Same rules as AllowZip64, except that the Zip products need only 2.2.
		/// </summary>
		internal static bool AllowExtraHeaders
		{
			get
			{
				foreach( ZipLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETCF:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
							if( ( license.VersionMajor > 2 )
								|| ( ( license.VersionMajor == 2 )
									&& ( license.VersionMinor >= 2 ) ) )
								return true;
							break;

						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpXamarin:
							if( license.VersionMajor >= 3 )
								return true;
							break;

						case LicenseProduct.XceedWorkflowActivitiesNET:
							if( license.VersionMajor >= 1 )
								return true;
							break;
					}
				}

				return ( LicenseList.Count == 0 );
			}
		}

		/// <summary>
		/// Zip products need major 2 and Ftp products major 3. The workflow product needs 1.1, so a
		/// 1.0 workflow key fails.
		/// </summary>
		internal static bool AllowSFX
		{
			get
			{
				foreach( ZipLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETCF:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
							if( license.VersionMajor >= 2 )
								return true;
							break;

						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpXamarin:
							if( license.VersionMajor >= 3 )
								return true;
							break;

						case LicenseProduct.XceedWorkflowActivitiesNET:
							if( ( license.VersionMajor > 1 )
								|| ( ( license.VersionMajor == 1 )
									&& ( license.VersionMinor >= 1 ) ) )
								return true;
							break;
					}
				}

				return ( LicenseList.Count == 0 );
			}
		}

		/// <summary>
		/// Zip products need major 2, Ftp products major 3 and the workflow product major 1.
		/// </summary>
		internal static bool AllowSpanning
		{
			get
			{
				foreach( ZipLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETCF:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
							if( license.VersionMajor >= 2 )
								return true;
							break;

						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpXamarin:
							if( license.VersionMajor >= 3 )
								return true;
							break;

						case LicenseProduct.XceedWorkflowActivitiesNET:
							if( license.VersionMajor >= 1 )
								return true;
							break;
					}
				}

				return ( LicenseList.Count == 0 );
			}
		}

		/// <summary>
		/// Same thresholds as AllowSpanning.
		/// </summary>
		internal static bool AllowDeflate64
		{
			get
			{
				foreach( ZipLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETCF:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
							if( license.VersionMajor >= 2 )
								return true;
							break;

						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpXamarin:
							if( license.VersionMajor >= 3 )
								return true;
							break;

						case LicenseProduct.XceedWorkflowActivitiesNET:
							if( license.VersionMajor >= 1 )
								return true;
							break;
					}
				}

				return ( LicenseList.Count == 0 );
			}
		}

		/// <summary>
		/// Here the Ftp products share the Zip threshold of 3.1 instead of needing major 3.
		/// </summary>
		internal static bool AllowWinZipAes
		{
			get
			{
				foreach( ZipLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETCF:
						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
						case LicenseProduct.XceedFtpXamarin:
							if( ( license.VersionMajor > 3 )
								|| ( ( license.VersionMajor == 3 )
									&& ( license.VersionMinor >= 1 ) ) )
								return true;
							break;

						case LicenseProduct.XceedWorkflowActivitiesNET:
							if( license.VersionMajor >= 1 )
								return true;
							break;
					}
				}

				return ( LicenseList.Count == 0 );
			}
		}

		/// <summary>
		/// Zip and Ftp products need 3.4; for example, 3.3 fails and 4.0 passes.
		/// </summary>
		internal static bool AllowBZip2_BWT
		{
			get
			{
				foreach( ZipLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETCF:
						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
						case LicenseProduct.XceedFtpXamarin:
							if( ( license.VersionMajor > 3 )
								|| ( ( license.VersionMajor == 3 )
									&& ( license.VersionMinor >= 4 ) ) )
								return true;
							break;

						case LicenseProduct.XceedWorkflowActivitiesNET:
							if( license.VersionMajor >= 1 )
								return true;
							break;
					}
				}

				return ( LicenseList.Count == 0 );
			}
		}

		/// <summary>
		/// Zip and Ftp products need 3.5; the workflow product needs 1.1.
		/// </summary>
		internal static bool AllowPPMd
		{
			get
			{
				foreach( ZipLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETCF:
						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
						case LicenseProduct.XceedFtpXamarin:
							if( ( license.VersionMajor > 3 )
								|| ( ( license.VersionMajor == 3 )
									&& ( license.VersionMinor >= 5 ) ) )
								return true;
							break;

						case LicenseProduct.XceedWorkflowActivitiesNET:
							if( ( license.VersionMajor > 1 )
								|| ( ( license.VersionMajor == 1 )
									&& ( license.VersionMinor >= 1 ) ) )
								return true;
							break;
					}
				}

				return ( LicenseList.Count == 0 );
			}
		}

		/// <summary>
		/// Parses the key first, then swaps it into the shared list under the list's SyncRoot lock,
		/// so two setters cannot interleave the remove and the add.
		/// </summary>
		private static void CreateLicense( string licenseKey )
		{
			XceedLicense license = ZipLicense.CreateLicense( licenseKey, typeof( Licenser ) );

			lock( ( ( System.Collections.ICollection )LicenseList ).SyncRoot )
			{
				// Find if we already have a license with the same product id and product version, and remove it.
				foreach( ZipLicense foundLicense in LicenseList )
				{
					// A match on product, major and minor means the same license version is
					// registered again; the older entry is dropped so each such triple appears at
					// most once.
					if( ( foundLicense.Product == license.Product )
						&& ( foundLicense.VersionMajor == license.VersionMajor )
						&& ( foundLicense.VersionMinor == license.VersionMinor ) )
					{
						// The break is required, because the enumeration cannot continue after
						// removing an item from the list; at most one entry is removed.
						LicenseList.Remove( foundLicense );
						break;
					}
				}

				// Add the newly create license.
				LicenseList.Add( license );
			}
		}

		/// <summary>
		/// Entries stay in insertion order, so the last element is the newest key, which
		/// VerifyLicense uses in its message.
		/// </summary>
		private static List<XceedLicense> LicenseList = new List<XceedLicense>();
		/// <summary>
		/// Returned by the getter until a key has been set.
		/// </summary>
		private static string _licenseKey = string.Empty;
	}
}
