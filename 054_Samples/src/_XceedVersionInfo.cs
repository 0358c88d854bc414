/*
 * Compile-time constants giving the short base version and the full four-part version.
 */
#region Class _XceedVersionInfo

internal class _XceedVersionInfo
{
  public const string BaseVersion = "4.3";
  public const string Version = "4.3.20076.12370";
}
#endregion
