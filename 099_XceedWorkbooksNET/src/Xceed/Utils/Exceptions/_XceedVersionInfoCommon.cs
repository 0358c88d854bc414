/*
 * Static helpers each throw one standard exception built directly from their arguments, and a
 * separate class outside any namespace holds constant build, revision and public key strings.
 */
namespace Xceed.Utils.Exceptions
{
  internal class ThrowException
  {
    /// <summary>
    /// The private constructor keeps this class from being instantiated; every member is static.
    /// </summary>
    private ThrowException()
    {
    }

    /// <summary>
    /// Each helper always throws, so control never returns to the caller, though the language still
    /// treats the call as an ordinary method call.
    /// </summary>
    public static void ThrowArgumentException( string message, string paramName, System.Exception innerExcept )
    {
      throw new System.ArgumentException( message, paramName, innerExcept );
    }

      public static void ThrowArgumentOutOfRangeException( string paramName, object value, string message )
    {
      throw new System.ArgumentOutOfRangeException( paramName, value, message );
    }

    public static void ThrowLicenseException( System.Type type, object instance, string message )
    {
      throw new System.ComponentModel.LicenseException( type, instance, message );
    }
  }
}


internal static class _XceedVersionInfoCommon
{
  public const string Build = "25103";
  public const string Revision = "5784";
  /// <summary>
  /// BuildRevision repeats Build and Revision behind dots, so changing either one means changing
  /// this value too.
  /// </summary>
  public const string BuildRevision = ".25103.5784";

  public const string PublicKey = ( "002400000480000094000000060200000024000052534131000400000100010" +
    "071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D05652545477" +
    "0A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB54" +
    "67555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F23" +
    "2CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" );
}
