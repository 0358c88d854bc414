/*
 * Internal error codes. The first value is set explicitly and exceeds Int32.MaxValue, which needs
 * the uint base; each later member adds one.
 */
using System.Security;

namespace Xceed.Utils.Licensing
{
	internal enum LicenseErrorCode : uint
	{
		InvalidProductCode = 2147746560u,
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
