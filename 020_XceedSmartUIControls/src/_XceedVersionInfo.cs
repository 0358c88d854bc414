/// <summary>
/// Collects compile-time constants giving the assembly's version, its strong-name identity, the
/// design assembly's full name, and a resource file revision number.
/// </summary>
internal class _XceedVersionInfo
{
	public const string BaseVersion = "3.5";
	
	public const string Version = "3.5.13328.11100";
	public const string FullVersion = "3.5.13328.11100, Culture=neutral, PublicKeyToken=ba83ff368b7563c6";

    public const string DesignFullName = "Xceed.SmartUI.Design, Version=3.5.13328.11100, Culture=neutral, PublicKeyToken=ba83ff368b7563c6";
	
	public const int ResourceFileRevisionNumber = 0;
}
