/*
 * Holds the product license key and the license object built from it. Setting LicenseKey builds a
 * license through WorkbooksLicense.CreateLicense. VerifyLicense builds one from an empty key if
 * none exists yet. Unlock sets a flag that makes both VerifyLicense overloads return at once. The
 * design-mode variants call VerifyLicense and discard any exception.
 */
using System;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Workbooks.NET
{
    public static class Licenser
    {
        private static string _licenseKey = string.Empty;
        private static XceedLicense _license;
        private static bool m_fullyUnlock = false;

        public static string LicenseKey
        {
            get
            {
                return _licenseKey;
            }
            set
            {
                // A null key throws; an empty string is passed on to CreateLicense.
                if(value == null)
                    throw new ArgumentNullException("LicenseKey");

                if(_license != null)
                {
                    // If the current license came from the registry, ThrowLicenseException is
                    // called with a message asking for the key to be set in code.
                    if(_license.IsFromRegistry)
                        ThrowException.ThrowLicenseException( null, null, typeof(Licenser).FullName + ".LicenseKey must be set to a valid license key in your code before the product is used.  Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
                }

                _license = WorkbooksLicense.CreateLicense( value, typeof( Licenser ) );
                // The key is stored only after CreateLicense returns, so a key that fails leaves
                // the previous one in place.
                _licenseKey = value;
            }
        }

        internal static void Unlock()
        {
            m_fullyUnlock = true;
        }

        internal static void VerifyLicense()
        {
            if(m_fullyUnlock)
                return;
            if( _license == null)
                _license = WorkbooksLicense.CreateLicense( string.Empty, typeof( Licenser ) );
        }

        /// <summary>
        /// featureId itself is not checked; this behaves the same as the parameterless overload.
        /// </summary>
        internal static void VerifyLicense( FeatureID featureId )
        {
            if(m_fullyUnlock)
                return;
            VerifyLicense();
        }

        internal static void VerifyLicenseDesignMode()
        {
            if( _license == null )
            {
                try
                {
                    VerifyLicense();
                }
                catch
                {
                    //do nothing
                }
            }
        }

        internal static void VerifyLicenseDesignMode( FeatureID featureID )
        {
            try
            {
                VerifyLicense( featureID );
            }
            catch
            {
                //do nothing
            }
        }

        internal static XceedLicense License
        {
            get
            {
                return _license;
            }
        }
    }
}
