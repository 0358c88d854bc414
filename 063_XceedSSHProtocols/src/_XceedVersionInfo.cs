/// <summary>
/// Holds the version strings and byte-pair versions; DMSMinVersion repeats BaseVersion, 6.8, as
/// bytes.
/// </summary>
class _XceedVersionInfo {
  public const string BaseVersion = "6.8";
  public const string Version = "6.8.20078.14200";

  public static readonly byte[] DMSMinVersion = { 6, 8 };
  public static readonly byte[] UploadLatestVersion = { 3, 1 };
  public static readonly byte[] UploadMinVersion = { 3, 1 };
}
