/// <summary>
/// Holds fixed version values as constants: a base and a full version string, plus three two-byte
/// arrays.
/// </summary>
internal class _XceedVersionInfo {
    public const string BaseVersion = "7.0";
    public const string Version = "7.0.21365.13460";
    public static readonly byte[] DMSMinVersion = new byte[] { 7, 0 };
    public static readonly byte[] UploadLatestVersion = new byte[] { 3, 1 };
    public static readonly byte[] UploadMinVersion = new byte[] { 3, 1 };
}
