/*
 * Licensing failure codes stored as unsigned values, each one higher than the code listed before
 * it.
 */
namespace Xceed.Utils.Licensing
{
	internal enum LicenseErrorCode : uint
	{
		InvalidProductCode = 0x80040300,
		InvalidOriginCode,
		InvalidVersion,
		BufferTooSmall,
		UnsupportedKey,
		InvalidKeyLength,
		ChecksumFailed,
		ProductMismatch,
		VersionMismatch,
		WriteRegistry,
		ReadRegistry,
	};
}
