using System;
using System.ComponentModel;
using System.Windows;
using Xceed.Utils.Licensing;

namespace Xceed.Wpf.Themes.Metro
{
	/// <summary>
	/// Process-wide licence state shared by every theme dictionary, so one key set anywhere
	/// licenses all of them.
	/// </summary>
	public static class Licenser
	{
		// To be able to test if we are in Design mode
		private static DependencyObject DesignModeReferenceObject = new DependencyObject();

		/// <summary>
		/// In the designer the check is switched off, so an unlicensed project still renders at
		/// design time.
		/// </summary>
		static Licenser()
		{
			_licenseKey = String.Empty;

			if( DesignerProperties.GetIsInDesignMode( DesignModeReferenceObject ) )
			{
				Unlock();
			}
		}

		public static string LicenseKey
		{
			get
			{
				return _licenseKey;
			}

			set
			{
				// Null is rejected before a licence object is built; an empty string is still
				// passed on to CreateLicense.
				if( value == null )
					throw new ArgumentNullException( "LicenseKey" );

				// The licence is built first, so if CreateLicense throws, the previous key and
				// licence are both kept.
				_license = MetroThemeLicense.CreateLicense( value, typeof( Licenser ) );
				_licenseKey = value;
			}
		}

		internal static XceedLicense License
		{
			get
			{
				return _license;
			}
		}

		internal static void Unlock()
		{
			m_fullyUnlock = true;
		}

		/// <summary>
		/// Returns quietly when unlocked or when a licence already exists; only a missing licence
		/// triggers the failing check.
		/// </summary>
		internal static void VerifyLicense()
		{
			if( m_fullyUnlock )
				return;

			if( _license == null )
			{
				// This will cause an exception to be thrown.
				_license = MetroThemeLicense.CreateLicense( String.Empty, typeof( Licenser ) );
			}
		}

		/// <summary>
		/// Swallows any licence exception, so design-time hosts keep working without a key.
		/// </summary>
		internal static void VerifyLicenseDesignMode()
		{
			//Do not balk at missing key in Design Mode at design time.

			if( _license == null )
			{
				try
				{
					VerifyLicense();
				}
				catch
				{
				}
			}
		}

		private static XceedLicense _license;
		private static bool m_fullyUnlock;
		private static string _licenseKey;
	}
}
