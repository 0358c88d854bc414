namespace Xceed.Tools.ResourceCenter
{
  /// <summary>
  /// Edition of a license key. Compared as ints when ranking keys (LicenseInspector.CompareTo):
  /// a higher value is a better key. ToString() is shown as "&lt;name&gt; Edition".
  /// </summary>
  public enum LicenseType
  {
    Invalid,
    Other,
    Undetermined,
    Standard,
    Professional
  }
}
