/*
 * Codes start at 0x80040300 and each later member is one higher, so ReadRegistry is 0x8004030A.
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
        ReadRegistry
	}
}
