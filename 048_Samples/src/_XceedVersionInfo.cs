/// <summary>
/// Constants for the full version string and the base version it starts with.
/// </summary>
internal class _XceedVersionInfo
  {
    public const string BaseVersion = "4.3";
    public const string Version = "4.3.20076.12370";  
  }
