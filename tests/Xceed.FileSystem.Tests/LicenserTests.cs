using System;
using System.ComponentModel;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.FileSystem.Tests
{
  public class LicenserTests
  {
    [Fact]
    public void LicenseKeyIsRefusedAndThePreviousKeyKept()
    {
      // The key in place before is captured to show that refusals leave it unchanged.
      string before = Licenser.LicenseKey;

      LicenseException refused = Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "not a licence key" );
      // The exception names Licenser as the licensed type.
      Assert.Equal( typeof( Licenser ), refused.LicensedType );
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = string.Empty );
      Assert.Throws<ArgumentNullException>( () => Licenser.LicenseKey = null );

      Assert.Equal( before, Licenser.LicenseKey );
    }
  }
}
