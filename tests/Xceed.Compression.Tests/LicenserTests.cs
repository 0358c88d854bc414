using System.ComponentModel;
using Xunit;

namespace Xceed.Compression.Tests
{
  public class LicenserTests
  {
    [Fact]
    public void LicenseKeyIsRefused()
    {
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "ZIN72-ABCDE-FGHIJ-KLMN" );
      // Null is refused as an argument error, not as an invalid key.
      Assert.Throws<System.ArgumentNullException>( () => Licenser.LicenseKey = null );
    }
  }
}
