/*
 * Internal kinds of license notice, numbered from zero in the order they are declared.
 */
namespace Xceed.Utils.Licensing
{
    internal enum LicenseInformationType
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
