/// <summary>
/// Holds compile-time version strings that other code can reference.
/// </summary>
internal class _XceedVersionInfo
{
  public const string Version = "3.3.0";
  /// <summary>
  /// Full assembly-qualified name, whose version part repeats the Version constant.
  /// </summary>
  public const string DesignFullName = "Xceed.Validation.Design,Version=3.3.0,Culture=neutral,PublicKeyToken=ba83ff368b7563c6";
}
