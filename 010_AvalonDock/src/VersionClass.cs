/// <summary>
/// Holds compile-time constants for product identity, contact details and version parts. It also
/// exposes build-kind flags that return fixed literals, and an integer form of the version.
/// </summary>
internal static class VersionClass
{
	public const string Company = "Example Engineering Limited";
	public const string ShortCompany = "Example";
	public const string AddressLine1 = "1 Sample Business Park";
	public const string AddressLine2 = "Sampleton";
	public const string AddressLine3 = "Sample City, Sampleland";
	public const string Address = "1 Sample Business Park, Sampleton, Sample City, Sampleland";
	public const string URL = "https://www.company.example";
	public const string ProductURL = "https://www.company.example/flexcom";
	public const string Email = "support@company.example";
	public const string SupportEmail = "support@company.example";
	public const string Phone = "+1 555 0100";
	public const string Fax = "+1 555 0101";
	
  public const string Product = "Flexcom";
  public const string Copyright = "Copyright © 2021, Example Engineering Limited";
  public const string Trademark = "Flexcom ™";
  
  public const string Major = "8";
  public const string Minor = "13";
  public const string Build = "3";
  public const string Revision = "21313";
  public const string Configuration = "Release";
  /// <summary>
  /// A const may refer to one declared below it, so Version equals FullVersion.
  /// </summary>
  [System.Obsolete("Use FullVersion instead")]
  public const string Version = FullVersion;
  /// <summary>
  /// Const string concatenation is folded at compile time, giving "8.13.3.21313"; ShortVersion
  /// drops the revision.
  /// </summary>
  public const string FullVersion = Major + "." + Minor + "." + Build + "." + Revision;
  public const string ShortVersion = Major + "." + Minor + "." + Build;

  /// <summary>
  /// Each build-kind property returns a literal, so its answer is fixed when this class is
  /// compiled.
  /// </summary>
  public static bool IsReleaseBuild
  {
    get
    {
      return true;
    }
  }

  public static bool IsDevelopmentBuild
  {
    get
    {
      return false;
    }
  }
  
  public static bool IsUntestedBuild
  {
    get
    {
      return false;
    }
  }

  public static bool IsDemoVersion
  {
    get
    {
      return false;
    }
  }
    
  /// <summary>
  /// 8133
  /// </summary>
  public static int AsInt
  {
    get
    {
      int _temp = 0;
      // The parts are joined without separators, so "8"+"13"+"3" parses to 8133; on failure
      // TryParse sets _temp to 0.
      int.TryParse(Major + Minor + Build, out _temp);
      return _temp;
    }
  }
}
