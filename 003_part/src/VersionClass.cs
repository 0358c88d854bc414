/// <summary>
/// Holds fixed product, contact and version details as compile-time string constants plus
/// properties that return fixed values, so callers read them without any setup or run-time state.
/// </summary>
internal static class VersionClass
{
    public const string Company = "Example Engineering Limited";
    public const string ShortCompany = "Example";
    public const string AddressLine1 = "1 Example Park";
    public const string AddressLine2 = "Example Road";
    public const string AddressLine3 = "Example City, Example Country";
    public const string Address = "1 Example Park, Example Road, Example City, Example Country";
    public const string URL = "https://www.company.example";
    public const string ProductURL = "http://www.company.example/product";
    public const string Email = "support@company.example";
    public const string SupportEmail = "support@company.example";
    public const string Phone = "+000 00 000000";
    public const string Fax = "+000 00 000001";
    public const string Product = "Sample Product";
    public const string Copyright = "Copyright © 2019, Example Engineering Limited";
    public const string Trademark = "Sample Product ™";
    public const string Major = "8";
    public const string Minor = "10";
    public const string Build = "4";
    public const string Revision = "19211";
    public const string Configuration = "Release";

    /// <summary>
    /// Callers still compile against this constant but get a warning steering them to FullVersion,
    /// which holds the same string.
    /// </summary>
    [System.Obsolete("Use FullVersion instead")]
    public const string Version = "8.10.4.19211";

    /// <summary>
    /// Written out by hand rather than joined from Major, Minor, Build and Revision, so it must be
    /// edited whenever those change.
    /// </summary>
    public const string FullVersion = "8.10.4.19211";
    public const string ShortVersion = "8.10.4";

    public static bool IsReleaseBuild
    {
        // Fixed to match the Release value in Configuration; nothing reads the configuration at
        // run time.
        get { return true; }
    }

    public static bool IsDevelopmentBuild
    {
        get { return false; }
    }

    public static bool IsUntestedBuild
    {
        get { return false; }
    }

    public static bool IsDemoVersion
    {
        get { return false; }
    }

    public static int AsInt
    {
        get
        {
            int value = 0;
            // The literal matches Major, Minor and Build joined without dots, so this returns
            // 8104; a value that failed to parse would leave zero.
            int.TryParse("8104", out value);
            return value;
        }
    }
}
