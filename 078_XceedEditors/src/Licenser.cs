/*
 * Keeps one process-wide license object for the editors and checks it before licensed controls or
 * features are used. Setting LicenseKey builds the license from the given key. VerifyLicense
 * builds one from an empty string on first use, unless it is running at design time or inside
 * devenv. The per-feature overload then compares the license's product and version against each
 * feature's rule and throws a license exception naming the license version. Unlock sets a flag
 * that makes every check pass, and nothing here clears it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Permissions;

using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;



namespace Xceed.Editors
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
				// A null key is rejected, but an empty string is passed on to CreateLicense like
				// any other key.
				if( value == null )
					throw new ArgumentNullException( "LicenseKey" );

				// Once the current license reports IsFromRegistry, every later assignment throws,
				// so the key has to be assigned before anything creates that license; a license
				// built from an earlier key assignment can still be replaced.
				if(( _license != null ) && _license.IsFromRegistry )
					ThrowException.ThrowLicenseException( null, null, typeof( Licenser ).FullName + ".LicenseKey must be set to a valid trial or registered license key before InitializeComponent is called.  Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );

				// The license is built before the key is stored, so if CreateLicense throws, both
				// _license and the LicenseKey getter keep their previous values.
				_license = EditorsLicense.CreateLicense( value, typeof( Licenser ) );

				_licenseKey = value;
			}
		}

		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = @"00240000048000009400000006020000002400005253413100040000010001007" +
																			  @"1E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A7" +
																			  @"4B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB546755" +
																			  @"5F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB" +
																			  @"0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ) ]
		[StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = @"0024000004800000940000000602000000240000525341310004000001000100" +
																					  @"71E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770" +
																					  @"A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467" +
																					  @"555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4" +
																					  @"BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ) ]
		public static void Unlock()
		{
			// Every check in this class returns early on this flag; callers must satisfy the
			// strong-name link demand above.
			s_fullyUnlock = true;
		}

		static internal void VerifyLicense()
		{
			if( s_fullyUnlock )
				return;

			// A license is created only when none exists yet. At design time or in devenv it
			// returns with _license still null, and the feature overload then skips its checks.
			if( _license == null )
			{
				if( ( LicenseManager.UsageMode == LicenseUsageMode.Designtime ) ||
					( Process.GetCurrentProcess().ProcessName == "devenv" ) )
					return;

				_license = EditorsLicense.CreateLicense( String.Empty, typeof( Licenser ) );
			}
		}

		internal static void VerifyLicense( FeatureID featureId )
		{
			if( s_fullyUnlock )
				return;

			VerifyLicense();

			// Reached only when no license could be created at design time, so feature checks are
			// skipped there.
			if( _license == null )
				return;

			string error = null;

			switch( featureId )
			{
				case FeatureID.WinCalculator:
					if( AllowWinCalculator == false )
						error = "WinCalculator control available in Xceed Editors for WinForms v2.0 or higher";
					break;

				case FeatureID.WinNumericTextBox:
					if( AllowWinNumericTextBox == false )
						error = "WinNumericTextBox control available in Xceed Editors for WinForms v2.0 or higher";
					break;

				case FeatureID.WinComboBoxFullTextSearch:
					if( AllowWinComboBoxFullTextSearch == false )
						error = "WinComboBox FullText search mode available in Xceed Editors for WinForms v2.5 or higher";
					break;

				// Feature ids without a rule here pass without any check.
				default:
					return;
			}

			// The message names the license version, for example a major of 1 and a minor of 2
			// gives "v1.2".
			if( error != null )
				ThrowException.ThrowLicenseException( null, null, "You are using a v" + _license.VersionMajor + "." + _license.VersionMinor + " registered license key but are accessing the " + error + "." );
		}

		internal static XceedLicense License
		{
			get
			{
				return _license;
			}
		}

		internal static bool AllowWinNumericTextBox
		{
			get
			{
				if(s_fullyUnlock)
					return true;

				// IsLicenseValid only tests that a license exists, so the product and version
				// tests below decide the result.
				if(!IsLicenseValid())
					return false;

				// An Editors license needs major version 2 or higher and a Grid license needs 3 or
				// higher. For example, Grid 2.9 gives false and Editors 2.0 gives true; any other
				// product gives false.
				if(_license.Product == LicenseProduct.XceedEditorsNET )
					return ( _license.VersionMajor >= 2 );
				else if(_license.Product == LicenseProduct.XceedGridNET )
					return (_license.VersionMajor >= 3 );
				else
					return false;

			}
		}

		internal static bool AllowWinCalculator
		{
			get
			{
				// The calculator follows exactly the numeric text box rule.
				return AllowWinNumericTextBox;
			}
		}

		internal static bool AllowWinComboBoxFullTextSearch
		{
			get
			{
				if( s_fullyUnlock )
					return true;

				if( !IsLicenseValid() )
					return false;

				// Both major and minor versions are compared. For example, Grid 3.7 gives false,
				// Grid 3.8 and 4.0 give true, and Editors 2.4 gives false while 2.5 gives true.
				if(_license.Product == LicenseProduct.XceedGridNET )
					return (_license.VersionMajor > 3 || ( _license.VersionMajor == 3 && _license.VersionMinor >= 8 ) );
				else if( _license.Product == LicenseProduct.XceedEditorsNET )
					return (_license.VersionMajor > 2 || ( _license.VersionMajor == 2 && _license.VersionMinor >= 5 ) );
				else
					return false;

			}
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		static public void CheckWinComboBoxFullTextSearchMode()
		{
			VerifyLicense( FeatureID.WinComboBoxFullTextSearch );
		}



		#region Internal Methods

		/// <summary>
		/// Only checks that some license object exists, not which product or version it carries.
		/// </summary>
		static internal bool IsLicenseValid()
		{
			if( s_fullyUnlock )
				return true;

			return ( _license != null );
		}

		#endregion Internal Methods

		#region Private Fields

		static private bool s_fullyUnlock = false;

		static private XceedLicense _license = null;
		static private string _licenseKey = String.Empty;

		#endregion Private Fields
	}
} // namespace Xceed.Editors
