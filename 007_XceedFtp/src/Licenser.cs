using System;
using System.ComponentModel;
using System.Collections;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Ftp
{
	/// <summary>
	/// Defines the method that can be used to license the product.
	/// </summary>
	public static class Licenser
	{
		/// <summary>
		/// Gets or sets the license key for the product.
		/// </summary>
		public static string LicenseKey
		{
			get
			{
				return _licenseKey;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "LicenseKey" );
				}

				// we check if this key is valid before adding it to the license list
				CreateNewLicense( value );
				_licenseKey = value;

				// We need to license the FileSystem.dll assembly.
				Xceed.FileSystem.Licenser.LicenseKey = _licenseKey;

				// We need to license the Compression.dll and Compression.Formats.dll assembly.
				try
				{
					Xceed.Compression.Licenser.LicenseKey = _licenseKey;
					Xceed.Compression.Formats.Licenser.LicenseKey = _licenseKey;
				}
				catch( Exception )
				{
				}
			}
		}


		/// <summary>
		/// With no key set at runtime, an empty-key license is registered once so the feature
		/// checks have at least one entry; in design mode the list can stay empty.
		/// </summary>
		internal static void VerifyLicense()
		{
			if( LicenseList.Count == 0 )
			{
				if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
				{
					// We are in Runtime and the Add LicenseKey.
					CreateNewLicense( string.Empty );
				}
			}
		}


		/// <summary>
		/// Unknown feature IDs produce no message and therefore always pass.
		/// </summary>
		internal static void VerifyLicense( FeatureID featureId )
		{
			VerifyLicense();

			string message = null;

			switch( featureId )
			{
				case FeatureID.SSL:
				{
					if( !AllowSSL )
					{
						message = "SSL feature available in Xceed Ftp for .NET v2.0 or higher";
					}
					break;
				}
				case FeatureID.FileSystem:
				{
					if( !AllowFileSystem )
					{
						message = "FileSystem feature available in Xceed Ftp for .NET v2.1 or higher";
					}
					break;
				}
				case FeatureID.Async:
				{
					if( !AllowAsync )
					{
						message = "Asynchroneous features available in Xceed Ftp for .NET v2.0 or higher";
					}
					break;
				}
				case FeatureID.Proxies:
				{
					if( !AllowProxies )
					{
						message = "Proxy support available in Xceed Ftp for .NET v3.2 or higher";
					}
					break;
				}
				case FeatureID.QuickFtp:
				{
					if( !AllowQuickFtp )
					{
						message = "QuickFtp support available in Xceed Ftp for .NET v3.3 or higher";
					}
					break;
				}
				case FeatureID.ModeZ:
				{
					if( !AllowModeZ )
					{
						message = "Ftp Mode Z support available in Xceed Ftp for .NET v3.5 or higher";
					}
					break;
				}
			}

			if( message != null )
			{
				// The version in the message comes from the most recently added license, which is
				// not necessarily the one that was checked.
				XceedLicense license = LicenseList[ LicenseList.Count - 1 ] as XceedLicense;

				ThrowException.ThrowLicenseException( null, null, "You are using a v" + license.VersionMajor.ToString() + "." + license.VersionMinor.ToString() + " registered license key but are accessing the " + message + "." );
			}
		}

		/// <summary>
		/// Each Allow property returns true as soon as any registered license qualifies, so adding
		/// licenses can only widen access.
		/// </summary>
		internal static bool AllowFileSystem
		{
			get
			{
				// Check all the license received.
				foreach( FtpLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpXamarin:
						{
							// Allowed in v2.1+
							if( ( license.VersionMajor > 2 ) ||
								( ( license.VersionMajor == 2 ) && ( license.VersionMinor >= 1 ) ) )
							{
								return true;
							}

							break;
						}

						case LicenseProduct.XceedFtpNETCF:
						{
							// Allowed in v3.3+
							if( ( license.VersionMajor > 3 ) ||
								( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 3 ) ) )
							{
								return true;
							}

							break;
						}

						// V3.0+ of the following bundles products are allowed. 
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
						{
							if( license.VersionMajor >= 3 )
							{
								return true;
							}
							break;
						}
						// V1.0+ of the following bundles products are allowed. 
						case LicenseProduct.XceedWorkflowActivitiesNET:
						{
							if( license.VersionMajor >= 1 )
							{
								return true;
							}
							break;
						}
					}
				}

				return false;
			}
		}

		internal static bool AllowAsync
		{
			get
			{
				// Check all the license received.
				foreach( FtpLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpXamarin:
						{
							if( license.VersionMajor >= 2 )
							{
								return true;
							}
							break;
						}
						case LicenseProduct.XceedFtpNETCF:
						{
							// Allowed in v3.3+
							if( ( license.VersionMajor > 3 ) ||
								( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 3 ) ) )
							{
								return true;
							}

							break;
						}

						// V3.0+ of the following bundles products are allowed. 
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
						{
							if( license.VersionMajor >= 3 )
							{
								return true;
							}
							break;
						}
						// V1.0+ of the following bundles products are allowed. 
						case LicenseProduct.XceedWorkflowActivitiesNET:
						{
							if( license.VersionMajor >= 1 )
							{
								return true;
							}
							break;
						}
					}
				}

				return false;
			}
		}

		internal static bool AllowSSL
		{
			get
			{
				// Check all the license received.
				foreach( FtpLicense license in LicenseList )
				{
					switch( license.Product )
					{
						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpXamarin:
						{
							//available in v2.0+
							if( license.VersionMajor >= 2 )
							{
								return true;
							}
							break;
						}
						// V3.0+ of the following bundles products are allowed. 
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
						{
							if( license.VersionMajor >= 3 )
							{
								return true;
							}
							break;
						}
						// V1.0+ of the following bundles products are allowed. 
						case LicenseProduct.XceedWorkflowActivitiesNET:
						{
							if( license.VersionMajor >= 1 )
							{
								return true;
							}
							break;
						}
					}
				}

				return false;
			}
		}

		internal static bool AllowProxies
		{
			get
			{
				// Check all the license received.
				foreach( FtpLicense license in LicenseList )
				{
					switch( license.Product )
					{
						// Available since v3.2
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
						case LicenseProduct.XceedFtpXamarin:
						{
							if( ( license.VersionMajor > 3 ) ||
								( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 2 ) ) )
							{
								return true;
							}
							break;
						}
						case LicenseProduct.XceedFtpNETCF:
						{
							// Allowed in v3.3+
							if( ( license.VersionMajor > 3 ) ||
								( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 3 ) ) )
							{
								return true;
							}

							break;
						}

						// V1.0+ of the following bundles products are allowed. 
						case LicenseProduct.XceedWorkflowActivitiesNET:
						{
							if( license.VersionMajor >= 1 )
							{
								return true;
							}
							break;
						}
					}
				}

				return false;
			}
		}

		internal static bool AllowQuickFtp
		{
			get
			{
				// Check all the license received.
				foreach( FtpLicense license in LicenseList )
				{
					switch( license.Product )
					{
						// Available since v3.3
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpNETCF:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
						case LicenseProduct.XceedFtpXamarin:
						{
							if( ( license.VersionMajor > 3 ) ||
								( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 3 ) ) )
							{
								return true;
							}
							break;
						}

						// V1.0+ of the following bundles products are allowed. 
						case LicenseProduct.XceedWorkflowActivitiesNET:
						{
							if( license.VersionMajor >= 1 )
							{
								return true;
							}
							break;
						}
					}
				}

				return false;
			}
		}

		internal static bool AllowModeZ
		{
			get
			{
				// Check all the license received.
				foreach( FtpLicense license in LicenseList )
				{
					switch( license.Product )
					{
						// Available since v3.5
						case LicenseProduct.XceedZipNET:
						case LicenseProduct.XceedFtpNET:
						case LicenseProduct.XceedFtpNETCF:
						case LicenseProduct.XceedZipNETSfx:
						case LicenseProduct.XceedZipXamarin:
						case LicenseProduct.XceedFtpXamarin:
						{
							if( ( license.VersionMajor > 3 ) ||
								( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 5 ) ) )
							{
								return true;
							}
							break;
						}

						// Available since v1.1
						case LicenseProduct.XceedWorkflowActivitiesNET:
						{
							if( ( license.VersionMajor > 1 ) ||
								( ( license.VersionMajor == 1 ) && ( license.VersionMinor >= 1 ) ) )
							{
								return true;
							}
							break;
						}
					}
				}

				return false;
			}
		}


		/// <summary>
		/// CreateLicense runs before the lock, so an invalid key throws before the list or the
		/// stored key changes.
		/// </summary>
		private static void CreateNewLicense( string licenseKey )
		{
			XceedLicense license = FtpLicense.CreateLicense( licenseKey, typeof( Xceed.Ftp.Licenser ) );

			lock( LicenseList.SyncRoot )
			{
				foreach( FtpLicense existingLicense in LicenseList )
				{
					// A license with the same product and version replaces the earlier one instead
					// of being added twice.
					if( ( existingLicense.Product == license.Product ) &&
						( existingLicense.VersionMajor == license.VersionMajor ) &&
						( existingLicense.VersionMinor == license.VersionMinor ) )
					{
						// Remove the previous one first to avoid getting an exception if there is a
						// allowed license but this one has an invalid version.
						LicenseList.Remove( existingLicense );
						break;
					}
				}

				// Store the license in the list.
				LicenseList.Add( license );
			}
		}

		/// <summary>
		/// Every access to this shared list other than the add and remove here runs without the
		/// lock.
		/// </summary>
		private static ArrayList LicenseList = new ArrayList();
		private static string _licenseKey = string.Empty;
	}
}
