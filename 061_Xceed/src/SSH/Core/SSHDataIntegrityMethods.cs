/*
 * Names the SSH message authentication algorithms and gives a default list for each direction;
 * both lists hold the same seven names in the same order, every constant except "none", from
 * hmac-sha1 through the two MD5 names.
 */
namespace Xceed.SSH.Core
{
  public static class SSHDataIntegrityMethods
  {
    // Constants
    public const string HmacSHA1DataIntegrity = "hmac-sha1";
    public const string HmacSHA196DataIntegrity = "hmac-sha1-96";
    public const string HmacSHA2256DataIntegrity = "hmac-sha2-256";
    public const string HmacSHA225696DataIntegrity = "hmac-sha2-256-96";
    public const string HmacSHA2512DataIntegrity = "hmac-sha2-512";
    public const string HmacMD5DataIntegrity = "hmac-md5";
    public const string HmacMD596DataIntegrity = "hmac-md5-96";
    public const string NoDataIntegrity = "none";

    // Static fields
    public static readonly string[] DefaultDataIntegrityMethodsClientToServer = new string[]
      {
        SSHDataIntegrityMethods.HmacSHA1DataIntegrity,
        SSHDataIntegrityMethods.HmacSHA196DataIntegrity,
        SSHDataIntegrityMethods.HmacSHA2256DataIntegrity,
        SSHDataIntegrityMethods.HmacSHA225696DataIntegrity,
        SSHDataIntegrityMethods.HmacSHA2512DataIntegrity,
        SSHDataIntegrityMethods.HmacMD5DataIntegrity,
        SSHDataIntegrityMethods.HmacMD596DataIntegrity
      };
    /// <summary>
    /// A separate array with the same contents as the client-to-server list: readonly fixes only
    /// the reference, so writing to an element changes this direction for every user of the field,
    /// and a change meant for both directions must be made in both arrays.
    /// </summary>
    public static readonly string[] DefaultDataIntegrityMethodsServerToClient = new string[]
      {
        SSHDataIntegrityMethods.HmacSHA1DataIntegrity,
        SSHDataIntegrityMethods.HmacSHA196DataIntegrity,
        SSHDataIntegrityMethods.HmacSHA2256DataIntegrity,
        SSHDataIntegrityMethods.HmacSHA225696DataIntegrity,
        SSHDataIntegrityMethods.HmacSHA2512DataIntegrity,
        SSHDataIntegrityMethods.HmacMD5DataIntegrity,
        SSHDataIntegrityMethods.HmacMD596DataIntegrity
      };
  }
}
