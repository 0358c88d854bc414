/*
 * Declares the licensing enums: error codes stored as unsigned 32-bit values, the kinds of license
 * notification, and the trial stages.
 */
using Xceed.Zip;



namespace Xceed.Utils.Licensing
{
	internal enum LicenseErrorCode : uint
	{
		/// <summary>
		/// Codes rise by one from 0x80040200 (InvalidProductCode) to 0x8004020A (ReadRegistry); the
		/// uint base type lets these high-bit values be stored without casts.
		/// </summary>
		InvalidProductCode = ( 0x80040200u ),
		InvalidOriginCode = ( 0x80040201u ),
		InvalidVersion = ( 0x80040202u ),
		BufferTooSmall = ( 0x80040203u ),
		UnsupportedKey = ( 0x80040204u ),
		InvalidKeyLength = ( 0x80040205u ),
		ChecksumFailed = ( 0x80040206u ),
		ProductMismatch = ( 0x80040207u ),
		VersionMismatch = ( 0x80040208u ),

		WriteRegistry = ( 0x80040209u ),
		ReadRegistry = ( 0x8004020Au ),
	}

	internal enum LicenseInformationType
	{
		NoNotification,
		TrialWelcome,
		FirstTrial,
		Trial,
		TrialExpired,

		RegisteredOlderVersion,
		FeatureRequireUpgrade,
		AdvancedFeature,
	}

	internal enum TrialState
	{
		Welcome,
		FirstTrial,
		Trial,
	}






}
