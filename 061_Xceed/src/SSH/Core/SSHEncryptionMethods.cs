/*
 * Names the SSH cipher algorithms and gives a default list for each direction. Both lists hold the
 * same fifteen names in the same order, every constant here except "none": AES-CBC first, then
 * AES-CTR, then the GCM names with the "@openssh.com" forms ahead of the plain ones, then the two
 * triple DES names and the arcfour family last.
 */
namespace Xceed.SSH.Core
{
  public static class SSHEncryptionMethods
  {
    // Constants
    public const string TripleDesCbcEncryption = "3des-cbc"; /* required */
    public const string TripleDesCtrEncryption = "3des-ctr";
    public const string AES256CbcEncryption = "aes256-cbc";
    public const string AES192CbcEncryption = "aes192-cbc";
    public const string AES128CbcEncryption = "aes128-cbc";
    public const string AES256CtrEncryption = "aes256-ctr";
    public const string AES192CtrEncryption = "aes192-ctr";
    public const string AES128CtrEncryption = "aes128-ctr";
    public const string ArcFourEncryption = "arcfour";
    public const string ArcFour128Encryption = "arcfour128";
    public const string ArcFour256Encryption = "arcfour256";
    public const string AES128GcmEncryption = "aes128-gcm";
    public const string AES256GcmEncryption = "aes256-gcm";
    public const string AES128GcmEncryptionOpenSsh = "aes128-gcm@openssh.com";
    public const string AES256GcmEncryptionOpenSsh = "aes256-gcm@openssh.com";
    /// <summary>
    /// Neither default list contains this name.
    /// </summary>
    public const string NoEncryption = "none";

    // Static fields
    public static readonly string[] DefaultEncryptionMethodsClientToServer = new string[]
      {
        SSHEncryptionMethods.AES128CbcEncryption,
        SSHEncryptionMethods.AES256CbcEncryption,
        SSHEncryptionMethods.AES192CbcEncryption,
				SSHEncryptionMethods.AES128CtrEncryption,
				SSHEncryptionMethods.AES256CtrEncryption,
				SSHEncryptionMethods.AES192CtrEncryption,
        SSHEncryptionMethods.AES128GcmEncryptionOpenSsh,
        SSHEncryptionMethods.AES256GcmEncryptionOpenSsh,
        SSHEncryptionMethods.AES128GcmEncryption,
        SSHEncryptionMethods.AES256GcmEncryption,
        SSHEncryptionMethods.TripleDesCbcEncryption,
				SSHEncryptionMethods.TripleDesCtrEncryption,
				SSHEncryptionMethods.ArcFour256Encryption,
				SSHEncryptionMethods.ArcFour128Encryption,
				SSHEncryptionMethods.ArcFourEncryption
      };

    /// <summary>
    /// A separate array from the client-to-server list: readonly fixes only the reference, so
    /// writing to an element changes this direction for every user of the field and leaves the
    /// other alone, and a change meant for both must be made in both. Within each AES group the key
    /// sizes run 128, 256, 192.
    /// </summary>
    public static readonly string[] DefaultEncryptionMethodsServerToClient = new string[]
		{
        SSHEncryptionMethods.AES128CbcEncryption,
        SSHEncryptionMethods.AES256CbcEncryption,
        SSHEncryptionMethods.AES192CbcEncryption,
				SSHEncryptionMethods.AES128CtrEncryption,
				SSHEncryptionMethods.AES256CtrEncryption,
				SSHEncryptionMethods.AES192CtrEncryption,
        SSHEncryptionMethods.AES128GcmEncryptionOpenSsh,
        SSHEncryptionMethods.AES256GcmEncryptionOpenSsh,
        SSHEncryptionMethods.AES128GcmEncryption,
        SSHEncryptionMethods.AES256GcmEncryption,
        SSHEncryptionMethods.TripleDesCbcEncryption,
				SSHEncryptionMethods.TripleDesCtrEncryption,
				SSHEncryptionMethods.ArcFour256Encryption,
				SSHEncryptionMethods.ArcFour128Encryption,
				SSHEncryptionMethods.ArcFourEncryption
		};
	}
}
