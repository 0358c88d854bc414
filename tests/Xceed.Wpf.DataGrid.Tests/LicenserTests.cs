using System.ComponentModel;
using Xunit;

namespace Xceed.Wpf.DataGrid.Tests
{
  /// <summary>
  /// Licenser.LicenseKey (set by the programs and the designer table) and Licenser.VerifyLicense (called by the
  /// grid's constructor) go through DataGridLicense.CreateLicense; the licence base accepts no key, so both refuse.
  /// VerifyLicense first asks WPF's DesignerProperties, which Mono lacks: its empty-key path is called directly.
  /// </summary>
  public class LicenserTests
  {
    [Fact]
    public void EveryKeyAndTheMissingKeyAreRefused()
    {
      var refused = Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "DGP67-AAAAA-AAAAA-AAAA" );
      Assert.Equal( typeof( DataGridLicense ), refused.LicensedType );
      Assert.Equal( string.Empty, Licenser.LicenseKey );

      Assert.Throws<LicenseException>( () => DataGridLicense.CreateLicense( string.Empty, typeof( Licenser ) ) );
    }
  }
}
