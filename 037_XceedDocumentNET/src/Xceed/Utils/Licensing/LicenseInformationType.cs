/*
 * Eight internal licensing notification states; NoNotification is 0, the default value.
 */
using System.Security;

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
