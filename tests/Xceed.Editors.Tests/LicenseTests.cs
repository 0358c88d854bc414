using System.ComponentModel;
using Xunit;

namespace Xceed.Editors.Tests
{
  public class LicenseTests
  {
    [Fact]
    public void LicenseKey_RefusesAKey()
    {
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "EDN26-ABCDE-FGHIJ-KLMN" );
      Assert.Throws<System.ArgumentNullException>( () => Licenser.LicenseKey = null );
    }
  }
}
