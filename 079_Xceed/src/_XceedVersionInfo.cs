/// <summary>
/// Holds fixed version constants as static byte arrays and strings, exposed for use elsewhere in
/// the program.
/// </summary>
internal class _XceedVersionInfo
{
    public static readonly byte[] UploadLatestVersion = new byte[] { 3, 1 };
    public static readonly byte[] UploadMinVersion = new byte[] { 3, 1 };
    public static readonly byte[] DMSMinVersion = new byte[] { 7, 2 };
    public const string BaseVersion = "7.2";
    public const string Version = "7.2.25228.6156";
}
