/*
 * Defines license error codes and license notification kinds.
 */
namespace Xceed.Utils.Licensing
{
	/// <summary>
	/// The uint base lets the codes exceed int.MaxValue; only the first value is set, so each later
	/// member is the previous one plus one.
	/// </summary>
	internal enum LicenseErrorCode: uint
	{
		InvalidProductCode		= 0x80040300,
		InvalidOriginCode,		//= 0x80040301,
		InvalidVersion,			//= 0x80040302,
		BufferTooSmall,			//= 0x80040303,
		UnsupportedKey,			//= 0x80040304,
		InvalidKeyLength,		//= 0x80040305,
		ChecksumFailed,			//= 0x80040306,
		ProductMismatch,		//= 0x80040307,
		VersionMismatch,		//= 0x80040308,
		WriteRegistry,			//= 0x80040309,
		ReadRegistry,			//= 0x8004030A,
	};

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
	};

}
