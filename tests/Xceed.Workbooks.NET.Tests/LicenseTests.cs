using System.ComponentModel;
using Xunit;
using Xceed.Workbooks.NET;

namespace Xceed.Workbooks.NET.Tests
{
  public class LicenseTests
  {
    [Fact]
    public void LicenseKey_IsRefused()
    {
      var exception = Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "WBN10-ABCDE-FGHIJ-KLMN" );
      Assert.Contains( "invalid", exception.Message );
      // The refused key is not kept: LicenseKey stays empty.
      Assert.Equal( string.Empty, Licenser.LicenseKey );
    }
  }
}
