/*
 * Item properties numbered from 0, covering compression, comment, and encryption and decryption
 * settings.
 */
namespace Xceed.Zip
{
	internal enum PropertyNames : int
	{
		CompressionMethod = 0,
		CompressionLevel,
		Comment,
		EncryptionMethod,
		EncryptionPassword,
		DecryptionPassword
	}
}
