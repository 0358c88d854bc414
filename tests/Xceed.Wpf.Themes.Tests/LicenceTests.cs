using System;
using System.ComponentModel;
using Xunit;

namespace Xceed.Wpf.Themes.Tests
{
  /// <summary>
  /// A theme dictionary's LicenseKey setter and its styles' LicenseChecker go through the theme's
  /// licence class (the Licenser's design-mode probe needs WPF, so the class is called as the
  /// Licenser calls it): the licence base refuses every key, and the missing one.
  /// </summary>
  public class LicenceTests
  {
    [Fact]
    public void MetroRefusesEveryKeyAndTheMissingOne()
    {
      var licenser = typeof( Xceed.Wpf.Themes.Metro.Licenser );
      var refused = Assert.Throws<LicenseException>( () => Xceed.Wpf.Themes.Metro.MetroThemeLicense.CreateLicense( "XPT20-AAAAA-AAAAA-AAAA", licenser ) );
      Assert.Equal( licenser, refused.LicensedType );
      Assert.Throws<LicenseException>( () => Xceed.Wpf.Themes.Metro.MetroThemeLicense.CreateLicense( string.Empty, licenser ) );
    }

    [Fact]
    public void Office2007RefusesEveryKeyAndTheMissingOne()
    {
      var licenser = typeof( Xceed.Wpf.Themes.Office2007.Licenser );
      var refused = Assert.Throws<LicenseException>( () => Xceed.Wpf.Themes.Office2007.Office2007ThemeLicense.CreateLicense( "XPT20-AAAAA-AAAAA-AAAA", licenser ) );
      Assert.Equal( licenser, refused.LicensedType );
      Assert.Throws<LicenseException>( () => Xceed.Wpf.Themes.Office2007.Office2007ThemeLicense.CreateLicense( string.Empty, licenser ) );
    }
  }
}
