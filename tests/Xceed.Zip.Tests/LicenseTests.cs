using System;
using System.ComponentModel;
using Xunit;

namespace Xceed.Zip.Tests
{
  public class LicenseTests
  {
    /// <summary>
    /// The licence base accepts no key.
    /// </summary>
    [Fact]
    public void LicenseKeyIsRefused()
    {
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "ZIN72-ABCDE-FGHIJ-KLMN" );
      Assert.Throws<ArgumentNullException>( () => Licenser.LicenseKey = null );
    }
  }
}
