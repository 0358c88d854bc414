/*
 * Licenses components by one of two paths, chosen from the context's usage mode. At design time,
 * the key is read from a registry subkey named by the decoded product id, saved into the context
 * and wrapped in a license. At run time, the saved key is read back and checked for product,
 * version and expiry before a license is made. Derived classes supply the product id and the
 * allowed version tags. Failures are thrown only when allowExceptions is true; otherwise the
 * caller gets a null license.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;

namespace Xceed.Utils.Licensing
{
	internal abstract class XceedLicenseProvider : LicenseProvider
	{
		private const string LicensesRegistryLocation
			= @"Licenses\4507C5F2-9077-40DE-A621-64EC59BF6829\";

		public abstract ProductId ProductId { get; }

		public abstract XceedLicense.VersionTag[] AllowedVersions { get; }

		/// <summary>
		/// With a null context neither branch runs, so null is returned and nothing is thrown.
		/// </summary>
		public override License GetLicense( LicenseContext context, Type type,
			object instance, bool allowExceptions )
		{
			Exception licensingException = null;
			License license = null;

			if (context != null)
			{
				if (context.UsageMode == LicenseUsageMode.Designtime)
				{
					// The effect of allowExceptions here is exactly as documented at
					// http://msdn.microsoft.com/en-us/library/system.componentmodel.licenseprovider(v=vs.110).aspx,
					// except that no exception is thrown by them.

					string licenseKey = string.Empty;

					try
					{
						// No validation happens on this path; the key, which may be empty, is
						// saved so that the run-time path can read it back.
						licenseKey = GetLicenseKeyFromRegistry();
						context.SetSavedLicenseKey( type, licenseKey );

						license = new XceedLicense( licenseKey );
					}
					catch( Exception ex )
					{
						licensingException = ex;
					}
				}
				else // RunTime
				{
					// allowExceptions is passed on, so run-time failures are thrown or swallowed
					// inside the overload, and licensingException stays null here.
					license = GetLicense( context.GetSavedLicenseKey( type, null ), type, allowExceptions );
				}
			}

			if( allowExceptions && licensingException != null )
				throw licensingException;

			return license;
		}

		public License GetLicense( string licenseKey, Type type, bool allowExceptions )
		{
			// For licenseKey = null, nothing is done further.

			License license = null;
			Exception licensingException = null;

			// A null key, as when nothing was saved for the type, yields a null license and no
			// exception, even when allowExceptions is true.
			if (licenseKey != null)
			{
				try
				{
					ValidateLicenseKey( type, licenseKey );

					license = new XceedLicense( licenseKey );
				}
				catch( LicenseException lex )
				{
					licensingException = lex;
				}
				catch( Exception ex )
				{
					// Errors other than license errors, such as those from parsing, are wrapped so
					// that callers only ever see LicenseException.
					licensingException = new LicenseException( type, null,
						"This Xceed product has not been licensed for runtime use. " +
						"Please make sure that you are correctly licensing the product as described " +
						"in the documentation and then recompile in order to avoid this exception.",
						ex );
				}
			}

			if( allowExceptions && licensingException != null )
				throw licensingException;

			return license;
		}

		private string GetLicenseKeyFromRegistry()
		{
			RegistryKey licensesKey = null;
			string licenseKey = null;

			// If the subkey is missing, licenseKey stays null and ends up as an empty string.
			licensesKey = Registry.ClassesRoot.OpenSubKey( LicensesRegistryLocation
				+ LicenseKey.DecodeProductId( ProductId ) );

			if (licensesKey != null)
			{
				// Tags are tried in array order and the first one with a value wins; each value is
				// named by the tag's ToString().
				foreach (XceedLicense.VersionTag v in AllowedVersions)
				{
					licenseKey = (string)licensesKey.GetValue( v.ToString() );

					if (licenseKey != null)
						break;
				}
			}

			// Callers get an empty string rather than null when no key exists.
			if (licenseKey == null)
				licenseKey = string.Empty;

			return licenseKey;
		}

		private void ValidateLicenseKey( Type type, string licenseKey )
		{
			// Important note: exceptions thrown by the parsing step mean a parsing
			// error rather than a bad key; callers wrap them in a suitable message.

			LicenseKey key = new LicenseKey();
			key.Parse( licenseKey );

			// The checks run in order (product, then version, then expiry), and the first one that
			// fails throws.
			if (key.Product != ProductId)
			{
				throw new LicenseException( type, null,
					"The license key used to license this Xceed product does not match the current product. " +
					"Please make sure that you are correctly licensing the product as described " +
					"in the documentation and then recompile in order to avoid this exception.");
			}

			bool productVersionAllowed = false;

			// A key passes only if some allowed tag's M and N equal its VerMajor and VerMinor; an
			// empty AllowedVersions rejects every key.
			foreach (XceedLicense.VersionTag v in AllowedVersions)
			{
				if (v.M == key.VerMajor && v.N == key.VerMinor)
				{
					productVersionAllowed = true;
					break;
				}
			}

			if (!productVersionAllowed)
			{
				throw new LicenseException( type, null,
					"The license key used to license this Xceed product does not match the current product's version. " +
					"Please make sure that you are correctly licensing the product as described " +
					"in the documentation and then recompile in order to avoid this exception.");
			}

			// Only originators 0 through 9 can expire. The cutoff is midnight tomorrow, so a key
			// dated any time today is rejected, while one dated tomorrow still passes today.
			if ((int)key.Originator >= 0 && (int)key.Originator <= 9
				&& key.Date < DateTime.Today + new TimeSpan( 1, 0, 0, 0 ))
			{
				throw new LicenseException( type, null,
					"The license key used to license this Xceed product has expired. " +
					"Please contact Xceed Software if you need additional time to evaluate the library, " +
					"or if you wish to purchase a registered license.");
			}
		}
	}
}
