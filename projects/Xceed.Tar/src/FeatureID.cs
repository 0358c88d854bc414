namespace Xceed.Tar
{
  /// <summary>
  /// The features Licenser.VerifyLicense( FeatureID ) checks.
  /// </summary>
  internal enum FeatureID
  {
    QuickTar
  }
}
