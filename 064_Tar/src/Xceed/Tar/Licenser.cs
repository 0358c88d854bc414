/*
 * Keeps a process-wide list of license objects built from keys and answers feature questions from
 * that list. Setting LicenseKey builds a license before storing the key and handing it to the GZip
 * licenser. CreateLicense replaces any entry with the same product and version. VerifyLicense adds
 * a license from an empty key when the list is empty outside design time. The feature overload
 * then throws a license exception when QuickTar is not allowed. IsTrial and AllowQuickTar scan
 * every license in the list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Xceed.GZip;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Tar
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
                if( value == null )
                    throw new ArgumentNullException( "LicenseKey" );

                // The license is built before the field is assigned, so if building it throws,
                // neither the stored key nor the GZip key changes.
                CreateLicense( value );

                _licenseKey = value;
                // The same key goes to the GZip licenser, so both licensers use the key given
                // here.
                Xceed.GZip.Licenser.LicenseKey = _licenseKey;
            }
        }

        internal static void VerifyLicense()
        {
            // The fallback empty-key license is added only while no license exists, and never at
            // design time.
            if( ( LicenseList.Count == 0 ) && ( LicenseManager.UsageMode != LicenseUsageMode.Designtime ) )
            {
                CreateLicense( string.Empty );
            }
        }

        internal static void VerifyLicense( FeatureID featureId )
        {
            VerifyLicense();

            string exceptionString = null;

            // Only QuickTar is checked; any other feature ID passes without an exception.
            switch( featureId )
            {
                case FeatureID.QuickTar:
                    {
                        if( !Licenser.AllowQuickTar )
                        {
                            exceptionString = "QuickTar feature available in Xceed Zip for .NET v3.3 or higher";
                        }
                    }
                    break;
            }

            if( exceptionString != null )
            {
                // The version shown in the message comes from the most recently added license.
                XceedLicense license = LicenseList[ LicenseList.Count - 1 ] as XceedLicense;

                ThrowException.ThrowLicenseException(
                    null,
                    null,
                    "You are using a v" + license.VersionMajor + "." + license.VersionMinor + " registered license key but are accessing the " + exceptionString + "." );
            }
        }

        internal static bool IsTrial
        {
            get
            {
                // The result is true only when every license is a trial; an empty list also yields
                // true.
                foreach( TarLicense license in LicenseList )
                {
                    if( !license.IsTrial )
                        return false;
                }

                return true;
            }
        }

        internal static bool AllowQuickTar
        {
            get
            {
                // For the first three product cases, version 3.3 or 4.0 returns true and 3.2 does
                // not. For the fourth case any major version of 1 or more returns true. Each break
                // leaves only the switch, so the scan moves on to the next license. An empty list
                // yields false.
                foreach( TarLicense license in LicenseList )
                {
                    switch( license.Product )
                    {
                        case LicenseProduct.XceedZipNET:
                        case LicenseProduct.XceedFtpNET:
                        case LicenseProduct.XceedZipNETSfx:
                            {
                                if( ( license.VersionMajor > 3 )
                                || ( ( license.VersionMajor == 3 ) && ( license.VersionMinor >= 3 ) ) )
                                    return true;
                                else
                                    break;
                            }
                        case LicenseProduct.XceedWorkflowActivitiesNET:
                            {
                                if( ( license.VersionMajor >= 1 ) )
                                    return true;
                                else
                                    break;
                            }
                    }
                }

                return false;
            }
        }

        private static void CreateLicense( string licenseKey )
        {
            XceedLicense newLicense = TarLicense.CreateLicense( licenseKey, typeof( Licenser ) );

            // The list is changed only inside this lock on its SyncRoot.
            lock( LicenseList.SyncRoot )
            {
                // If a license for the same product and version already exists, remove it from the list
                // to prevent duplicates.
                foreach( TarLicense license in LicenseList )
                {
                    if( ( license.Product == newLicense.Product )
                        && ( license.VersionMajor == newLicense.VersionMajor )
                        && ( license.VersionMinor == newLicense.VersionMinor ) )
                    {
                        // The break is needed because removing from an ArrayList during foreach
                        // would make the enumerator throw on its next step.
                        LicenseList.Remove( license );
                        break;
                    }
                }

                LicenseList.Add( newLicense );
            }
        }

        private static ArrayList LicenseList = new ArrayList();

        private static string _licenseKey = string.Empty;
    }
}
