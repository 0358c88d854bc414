namespace Xceed.Tools.ResourceCenter
{
  /// <summary>
  /// Which licensing link the view offers, from the proposed keys (SetupInspector.LicenseLink).
  /// </summary>
  public enum LicensingLink
  {
    LicensingInfo,
    TrialKeys,
    StandardTrialKey,
    ProTrialKey
  }
}
