namespace Xceed.Tools.ResourceCenter
{
  /// <summary>
  /// Upgrade the view proposes for the best key (SetupInspector.UpgradeAvailable).
  /// </summary>
  public enum UpgradeType
  {
    NoUpgradeAvailable,
    Professional,
    LatestVersion
  }
}
