/*
 * Kinds of license notice, from no notification through trial states.
 */
namespace Xceed.Utils.Licensing
{
  enum LicenseInformationType
  {
    NoNotification,
    TrialWelcome,
    FirstTrial,
    Trial,
    TrialExpired,
    RegisteredOlderVersion,
    FeatureRequireUpgrade,
    AdvancedFeature
  }
}
