/*
 * Error codes for license handling, stored as unsigned 32-bit values in one consecutive run from
 * 0x800B0100 to 0x800B010A. They cover product, origin, version, key, buffer, checksum and
 * registry failures.
 */
namespace Xceed.Utils.Licensing
{
	#region LicenseReadResult COMPATIBLE ENUM

	internal enum LicenseErrorCode : uint
	{
		InvalidProductCode             = 0x800B0100,
		InvalidOriginCode              = 0x800B0101,
		InvalidVersion                 = 0x800B0102,
		BufferTooSmall                 = 0x800B0103,
		UnsupportedKey                 = 0x800B0104,
		InvalidKeyLength               = 0x800B0105,
		ChecksumFailed                 = 0x800B0106,
		ProductMismatch                = 0x800B0107,
		VersionMismatch                = 0x800B0108,
		WriteRegistry                  = 0x800B0109,
		ReadRegistry                   = 0x800B010A,
	}

	#endregion
}
