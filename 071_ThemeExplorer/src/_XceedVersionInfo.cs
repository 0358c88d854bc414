/// <summary>
/// Holds compile-time string constants for a short base version and a full version number.
/// </summary>
internal static class _XceedVersionInfo {
	public const string BaseVersion = "3.0";
	public const string Version = "3.0.19073.19590";
}
