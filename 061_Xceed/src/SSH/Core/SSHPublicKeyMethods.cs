/*
 * Names the SSH public key algorithms and gives two lists: a default list of all eight full names,
 * starting with rsa-sha2-256 and rsa-sha2-512, then ssh-rsa and ssh-dss, then the four ECDSA
 * curves, and a high-security subset.
 */
namespace Xceed.SSH.Core
{
  public static class SSHPublicKeyMethods
  {
    // Constants
    public const string SshDssPublicKeyAlgorithm = "ssh-dss";
    public const string SshRsaPublicKeyAlgorithm = "ssh-rsa";
    public const string SshRsaSha256PublicKeyAlgorithm = "rsa-sha2-256";
    public const string SshRsaSha512PublicKeyAlgorithm = "rsa-sha2-512";
    /// <summary>
    /// A prefix only: the four ECDSA constants append a curve suffix to it at compile time, and
    /// neither list contains it alone.
    /// </summary>
    public const string SshEcDsaPublicKeyAlgorithmBaseName = "ecdsa-sha2-";
    public const string SshEcDsaNistP256PublicKeyAlgorithm = SshEcDsaPublicKeyAlgorithmBaseName + "nistp256";
    public const string SshEcDsaNistP384PublicKeyAlgorithm = SshEcDsaPublicKeyAlgorithmBaseName + "nistp384";
    public const string SshEcDsaNistP521PublicKeyAlgorithm = SshEcDsaPublicKeyAlgorithmBaseName + "nistp521";
    public const string SshEcDsaSecP256K1PublicKeyAlgorithm = SshEcDsaPublicKeyAlgorithmBaseName + "1.3.132.0.10";

    // Static fields
    public static readonly string[] DefaultPublicKeyAlgorithms = new string[]
      {
				// Preferred order of public key algorithms.
				SshRsaSha256PublicKeyAlgorithm,
				SshRsaSha512PublicKeyAlgorithm,
				SshRsaPublicKeyAlgorithm,
				SshDssPublicKeyAlgorithm,
        SshEcDsaSecP256K1PublicKeyAlgorithm,
        SshEcDsaNistP256PublicKeyAlgorithm,
        SshEcDsaNistP384PublicKeyAlgorithm,
        SshEcDsaNistP521PublicKeyAlgorithm
      };
    /// <summary>
    /// Six names: it drops ssh-rsa and ssh-dss and puts the ECDSA curves ahead of the two rsa-sha2
    /// names, NistP521 first.
    /// </summary>
    public static readonly string[] HighSecurityPublicKeyAlgorithms = new string[]
      {
		// Only high security public key algorithms.
		SshEcDsaNistP521PublicKeyAlgorithm,
        SshEcDsaNistP384PublicKeyAlgorithm,
        SshEcDsaSecP256K1PublicKeyAlgorithm,
        SshEcDsaNistP256PublicKeyAlgorithm,
        SshRsaSha512PublicKeyAlgorithm,
        SshRsaSha256PublicKeyAlgorithm
      };
  }
}
