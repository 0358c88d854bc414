/*
 * Internal license error codes. The first has an explicit uint value, and each later member is one
 * higher than the member before it.
 */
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
