using System.ComponentModel;

namespace Xceed.Tests
{
  /// <summary>The design-time licence context the Ftp and SSH tests begin behind (linked into the SSH tests).</summary>
  internal static class DesignTimeLicence
  {
    /// <summary>
    /// Makes LicenseManager.UsageMode report Designtime: the engines' VerifyLicense() then skips
    /// the empty-key registration.
    /// </summary>
    public static void Enter()
    {
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
        LicenseManager.CurrentContext = new DesignTimeContext();
    }

    private class DesignTimeContext : LicenseContext
    {
      public override LicenseUsageMode UsageMode
      {
        get
        {
          return LicenseUsageMode.Designtime;
        }
      }
    }
  }
}
