/// <summary>
/// Holds two constant strings: a two-part base number and a four-part full number.
/// </summary>
internal class _XceedVersionInfo
{
   public const string BaseVersion = "4.3";
   public const string Version = "4.3.20076.12370";
}
