/*
 * Holds compile-time constants for vendor contact details, product naming and a four-part version
 * number, plus fixed build-kind flags and an integer form of the version. The version strings are
 * concatenated from the part constants, so editing one part updates every derived string.
 */
namespace System
{
    internal static class VersionClass
    {
        public const string Company = "Sample Engineering Limited";
        public const string ShortCompany = "Sample Engineering";
        public const string AddressLine1 = "1 Example Business Park";
        public const string AddressLine2 = "Example Road";
        public const string AddressLine3 = "Example Town, Example Country";
        public const string Address = AddressLine1 + ", " + AddressLine2 + ", " + AddressLine3;
        public const string URL = "https://www.sampleengineering.example";
        public const string ProductURL = @"http://www.sampleengineering.example/flexcom";
        public const string Email = "sw.support@sampleengineering.example";
        public const string SupportEmail = "sw.support@sampleengineering.example";
        public const string Phone = "+1 555 0100";
        public const string Fax = "+1 555 0101";
        public const string Product = "Flexcom";
        public const string Copyright = "Copyright © 2018, Sample Engineering Limited";
        public const string Trademark = "Flexcom ™";

        public const string Major = "8";
        public const string Minor = "6";
        public const string Build = "4";
        public const string Revision = "4686";
        public const string Configuration = "";

        [Obsolete("Use FullVersion instead")]
        public const string Version = Major + "." + Minor + "." + Build + "." + Revision;
        public const string FullVersion = Major + "." + Minor + "." + Build + "." + Revision;
        /// <summary>
        /// Drops Revision, leaving three dotted parts.
        /// </summary>
        public const string ShortVersion = Major + "." + Minor + "." + Build;

        /// <summary>
        /// Fixed answers: a release build that is not development, untested or demo.
        /// </summary>
        public static bool IsReleaseBuild { get { return true; } }
        public static bool IsDevelopmentBuild { get { return false; } }
        public static bool IsUntestedBuild { get { return false; } }
        public static bool IsDemoVersion { get { return false; } }


        public static int AsInt
        {
            get
            {
                int value = 0;
                // Joins Major, Minor and Build without separators before parsing, so parts 8, 6
                // and 4 give 864; Revision is excluded.
                int.TryParse(Major + Minor + Build, out value);
                // A failed parse leaves value at 0, so this returns 0 instead of throwing.
                return value;
            }
        }
    }
}
