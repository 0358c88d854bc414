internal class _XceedVersionInfo
{
    /// <summary>
    /// The version number reported by the SSH Library (like 2.1.)
    /// </summary>
    public const string BaseVersion = "7.0";

    /// <summary>
    /// The full version number (like 2.1.123.45678).
    /// </summary>
    public const string Version = "7.0.21365.13460";

    /// <summary>
    /// readonly stops reassignment only; any code in the assembly can still change the array
    /// elements.
    /// </summary>
    public static readonly byte[] DMSMinVersion = new byte[] { 7, 0 };
    public static readonly byte[] UploadLatestVersion = new byte[] { 3, 1 };
    public static readonly byte[] UploadMinVersion = new byte[] { 3, 1 };
}
