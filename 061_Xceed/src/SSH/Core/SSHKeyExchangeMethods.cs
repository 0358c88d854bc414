/*
 * Names the SSH key exchange methods and sorts them into lists: a default list holding all eleven
 * full method names, with the four elliptic-curve methods first and DiffieHellmanGroup1SHA1 last,
 * a high-security subset, and one list per hash family.
 */
namespace Xceed.SSH.Core
{
  public static class SSHKeyExchangeMethods
  {
    // Constants
    public const string DiffieHellmanGroup1SHA1 = "diffie-hellman-group1-sha1";
    public const string DiffieHellmanGroup14SHA1 = "diffie-hellman-group14-sha1";
    public const string DiffieHellmanGroup14SHA256 = "diffie-hellman-group14-sha256";
    public const string DiffieHellmanGroup15SHA512 = "diffie-hellman-group15-sha512";
    public const string DiffieHellmanGroup16SHA512 = "diffie-hellman-group16-sha512";
    public const string DiffieHellmanGroupExchangeSHA1 = "diffie-hellman-group-exchange-sha1";
    public const string DiffieHellmanGroupExchangeSHA256 = "diffie-hellman-group-exchange-sha256";
    /// <summary>
    /// A prefix, not a method name: the four elliptic-curve constants below append a curve suffix
    /// to it, and since all are const the joined strings are fixed at compile time; no list
    /// contains the prefix alone.
    /// </summary>
    public const string EllipticCurveDiffieHellmanKeyExchangeBaseName = "ecdh-sha2-";
    public const string EllipticCurveDiffieHellmanKeyExchangeNistP256 = EllipticCurveDiffieHellmanKeyExchangeBaseName + "nistp256";
    public const string EllipticCurveDiffieHellmanKeyExchangeNistP384 = EllipticCurveDiffieHellmanKeyExchangeBaseName + "nistp384";
    public const string EllipticCurveDiffieHellmanKeyExchangeNistP521 = EllipticCurveDiffieHellmanKeyExchangeBaseName + "nistp521";
    public const string EllipticCurveDiffieHellmanKeyExchangeSecP256K1 = EllipticCurveDiffieHellmanKeyExchangeBaseName + "1.3.132.0.10";

    // Static fields
    public static readonly string[] DefaultKeyExchangeMethods = new string[]
    {
			// Preferred order of key exchange methods.
      EllipticCurveDiffieHellmanKeyExchangeNistP256,
      EllipticCurveDiffieHellmanKeyExchangeNistP384,
      EllipticCurveDiffieHellmanKeyExchangeNistP521,
      EllipticCurveDiffieHellmanKeyExchangeSecP256K1,
			DiffieHellmanGroupExchangeSHA256,
			DiffieHellmanGroup16SHA512,
      DiffieHellmanGroup15SHA512,
      DiffieHellmanGroup14SHA256,
      DiffieHellmanGroupExchangeSHA1,
      DiffieHellmanGroup14SHA1,
			DiffieHellmanGroup1SHA1
		};

    /// <summary>
    /// Five names: NistP521, NistP384, SecP256K1 and groups 15 and 16; it leaves out NistP256,
    /// every SHA-1 method, DiffieHellmanGroup14SHA256 and DiffieHellmanGroupExchangeSHA256.
    /// </summary>
    public static readonly string[] HighSecurityKeyExchangeMethods = new string[]
    {
			// Only high security key exchange methods.
			EllipticCurveDiffieHellmanKeyExchangeNistP521,
			EllipticCurveDiffieHellmanKeyExchangeNistP384,
			EllipticCurveDiffieHellmanKeyExchangeSecP256K1,
			DiffieHellmanGroup15SHA512,
			DiffieHellmanGroup16SHA512
		};
    /// <summary>
    /// This list of three names and SHA2KeyExchangeMethods of eight share no entry and together
    /// hold exactly the eleven names of the default list; the elliptic-curve methods count as SHA-2
    /// because their prefix carries "sha2".
    /// </summary>
    public static readonly string[] SHA1KeyExchangeMethods = new string[]
    {
			// All SHA-1 key exchange methods.
			DiffieHellmanGroupExchangeSHA1,
			DiffieHellmanGroup1SHA1,
      DiffieHellmanGroup14SHA1
    };
    public static readonly string[] SHA2KeyExchangeMethods = new string[]
    {
			// All SHA-2 key exchange methods.
			DiffieHellmanGroupExchangeSHA256,
			DiffieHellmanGroup14SHA256,
			DiffieHellmanGroup15SHA512,
			DiffieHellmanGroup16SHA512,
			EllipticCurveDiffieHellmanKeyExchangeSecP256K1,
			EllipticCurveDiffieHellmanKeyExchangeNistP256,
			EllipticCurveDiffieHellmanKeyExchangeNistP384,
			EllipticCurveDiffieHellmanKeyExchangeNistP521
		};
	}
}
