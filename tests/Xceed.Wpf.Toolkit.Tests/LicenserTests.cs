using System;
using System.ComponentModel;
using Xunit;

namespace Xceed.Wpf.Toolkit.Tests
{
  /// <summary>
  /// Every control calls Licenser.VerifyLicense; the licence base accepts no key, so each check
  /// refuses until a designer unlocks (Chart's design-time path).
  /// </summary>
  public class LicenserTests
  {
    [Fact]
    public void EveryKeyAndTheMissingKeyAreRefused()
    {
      var refused = Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "XTK52-AAAAA-AAAAA-AAAA" );
      Assert.Equal( typeof( Licenser ), refused.LicensedType );
      Assert.Equal( string.Empty, Licenser.LicenseKey );

      Assert.Throws<LicenseException>( () => Licenser.VerifyLicense() );
      Assert.Throws<LicenseException>( () => Licenser.VerifyLicense() );
      Assert.Throws<ArgumentNullException>( () => Licenser.LicenseKey = null );
    }
  }
}
