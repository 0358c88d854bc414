/// <summary>
/// Holds a build string constant that other code can embed at compile time.
/// </summary>
internal static class _XceedVersionInfoCommon
{
	public const string Build = ".8516.10220";
}
