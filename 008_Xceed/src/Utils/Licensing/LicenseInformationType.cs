/*
 * Kinds of license notice, numbered upward from zero, where zero means no notification.
 */
namespace Xceed.Utils.Licensing
{
	internal enum LicenseInformationType : int
	{
		NoNotification = 0,
		TrialWelcome,
		FirstTrial,
		Trial,
		TrialExpired,
		RegisteredOlderVersion,
		FeatureRequireUpgrade,
		AdvancedFeature
	};
}
