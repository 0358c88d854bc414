using System.ComponentModel;
using Xunit;

namespace Xceed.Wpf.DataGrid.Tests
{
  /// <summary>
  /// Licenser.LicenseKey and Licenser.VerifyLicense (called by the grid's constructor) go through
  /// DataGridLicense.CreateLicense; the licence base accepts no key, so both refuse. (Licenser itself
  /// asks WPF's DesignerProperties at type initialization, which Mono lacks, so the licence is called here.)
  /// </summary>
  public class LicenserTests
  {
    [Fact]
    public void EveryKeyAndTheMissingKeyAreRefused()
    {
      Assert.Throws<LicenseException>( () => DataGridLicense.CreateLicense( "DGP67-AAAAA-AAAAA-AAAA", typeof( Licenser ) ) );
      Assert.Throws<LicenseException>( () => DataGridLicense.CreateLicense( string.Empty, typeof( Licenser ) ) );
    }
  }
}
