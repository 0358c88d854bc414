using System;
using Microsoft.Win32;
using XceedLicenseProductVersion = Xceed.Utils.Licensing.XceedLicense.ProductVersion;

namespace Xceed.Editors
{
    internal abstract class LicenseAnalyserLauncher
    {
        public static void AnalyseLicenses()
        {
            // The flag is static and is never set back to false, so only the first call in a
            // process reaches the registry and the tool.
            if( LicenseBeingAnalysed )
                return;

            try
            {
                LicenseBeingAnalysed = true;

                //First try local machine.
                RegistryKey registry = Registry.LocalMachine.OpenSubKey( InstallDirPathKey );

                //Try In HKEY current user if nothing found in local machine.
                if( registry == null )
                    registry = Registry.CurrentUser.OpenSubKey( InstallDirPathKey );

                //if no registry key, just give up.
                if( registry == null )
                    return;

                string licenseAnalyserPath = registry.GetValue( InstallDirValueKey ) as string;

                // A key with no usable value would otherwise produce a path rooted at
                // "\LicenseAnalyser".
                if( ( licenseAnalyserPath == null ) || ( licenseAnalyserPath == string.Empty ) )
                    return;

                //If path is not empty, append the exec path
                licenseAnalyserPath += "\\LicenseAnalyser\\LicenseAnalyser.exe";

                XceedLicenseProductVersion currentPVersion = EditorsLicense.LatestVersionStatic;
                // The tool gets three space-separated integers: product id, major, minor. For
                // example, product 2 at version 4.1 gives "2 4 1".
                string arguments = ( ( int )currentPVersion.Product ).ToString() + " " + currentPVersion.Major + " " + currentPVersion.Minor;

                //try to start executable.
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo( licenseAnalyserPath, arguments );
                // With no error dialog, a missing executable only throws, and the catch below
                // swallows it silently.
                info.ErrorDialog = false;

                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo = info;
                p.Start();
            }
            catch( System.Exception )
            {
                //don't do anything if no license file found.
            }
            finally
            {
                // Keeping the flag true even after a failure or early return means a missing
                // install is not retried on later calls.
                LicenseBeingAnalysed = true;
            }
        }

        protected LicenseAnalyserLauncher()
        {
        }

        private static bool LicenseBeingAnalysed = false;
        private static readonly string InstallDirPathKey = "Software\\Xceed Software";
        private static readonly string InstallDirValueKey = "InstallDirectory";
    }
}
