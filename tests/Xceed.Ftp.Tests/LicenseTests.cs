using System;
using System.ComponentModel;
using Xunit;

namespace Xceed.Ftp.Tests
{
  public class LicenseTests
  {
    [Fact]
    public void LicenseKeyRefusesAKey()
    {
      // Any key set here is refused, the empty one too. Null is an argument error, and the stored
      // key stays empty afterwards.
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "FTN71-ABCDE-FGHIJ-KLMN" );
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = string.Empty );
      Assert.Throws<ArgumentNullException>( () => Licenser.LicenseKey = null );
      Assert.Equal( string.Empty, Licenser.LicenseKey );
    }

    [Fact]
    public void FeatureChecksRefuseWithoutALicence()
    {
      FtpTestServer.ClearFeatureLicense();
      // A fresh run-time context replaces the design-time one, so the licence checks behave as in
      // a deployed program.
      LicenseManager.CurrentContext = new LicenseContext();

      try
      {
        // At run time, with no key, the first check registers the empty key, which is refused.
        Assert.Throws<LicenseException>( () => new FtpClient().Proxy = new HttpProxyClient( "127.0.0.1", 8888 ) );
        Assert.Throws<LicenseException>( () => new FtpConnection( "127.0.0.1", 2121 ) );
      }
      finally
      {
        // Restores the design-time context and feature licence that the other tests depend on.
        Xceed.Tests.DesignTimeLicence.Enter();
        FtpTestServer.RegisterFeatureLicense();
      }
    }
  }
}
