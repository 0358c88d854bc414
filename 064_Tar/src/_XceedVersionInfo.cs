/// <summary>
/// Version constants kept both as strings and as major/minor byte pairs for version checks.
/// </summary>
internal class _XceedVersionInfo
{
  public const string BaseVersion = "6.7";
  public const string Version = "6.7.19076.18060";

  public static readonly byte[] DMSMinVersion = new byte[] { 6, 7 };
  public static readonly byte[] UploadLatestVersion = new byte[] { 3, 1 };
  public static readonly byte[] UploadMinVersion = new byte[] { 3, 1 };
}
