/*
 * Names the SSH compression methods and a default list per direction; both defaults hold only
 * "none", so "zlib" appears in neither.
 */
namespace Xceed.SSH.Core
{
  public static class SSHCompressionMethods
  {
    // Constants
    public const string NoCompression = "none";
    public const string ZLibCompression = "zlib";

    // Static fields
    public static readonly string[] DefaultCompressionMethodsClientToServer = new string[]
      {
        NoCompression
      };
    public static readonly string[] DefaultCompressionMethodsServerToClient = new string[]
      {
        NoCompression
      };
  }
}
