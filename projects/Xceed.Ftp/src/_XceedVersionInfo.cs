/// <summary>
/// Version of this assembly; the licence accepts keys from 7.0 up to DMSMinVersion.
/// </summary>
internal class _XceedVersionInfo
{
  public static readonly byte[] DMSMinVersion = new byte[] { 7, 1 };
  public const string BaseVersion = "7.1";
  public const string Version = BaseVersion + _XceedVersionInfoCommon.BuildRevision;
}
