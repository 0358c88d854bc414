using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xceed.Tools.ResourceCenter;
using Xceed.Wpf.Themes;
using Xunit;

namespace Xceed.Wpf.Themes.ResourceCenter.Tests
{
  /// <summary>
  /// Mono keeps its registry in files; MONO_REGISTRY_PATH (read on first use) moves HKCR/HKLM to a
  /// temp folder made for this class, so the tests seed the keys the Resource Center reads.
  /// </summary>
  public class RegistryFixture : IDisposable
  {
    public RegistryFixture()
    {
      Folder = Path.Combine( Path.GetTempPath(), "rc-registry-" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( Folder );
      Environment.SetEnvironmentVariable( "MONO_REGISTRY_PATH", Folder );
    }

    public string Folder { get; private set; }

    public void Dispose()
    {
      Directory.Delete( Folder, true );
    }
  }

  public class ResourceCenterTests : IClassFixture<RegistryFixture>
  {
    private const string LicensesLocation = @"Licenses\4507C5F2-9077-40DE-A621-64EC59BF6829\";

    public ResourceCenterTests( RegistryFixture fixture )
    {
      m_fixture = fixture;
    }

    private static void SetValues( RegistryKey root, string path, params string[] nameValues )
    {
      using( RegistryKey key = root.CreateSubKey( path ) )
      {
        for( int i = 0; i < nameValues.Length; i += 2 )
          key.SetValue( nameValues[ i ], nameValues[ i + 1 ] );
      }
    }

    // Job "list installed licence keys": every stored key of the allowed products is inspected; the
    // licence base refuses each, so each shows as an erroneous (invalid, "trial") key.
    [Fact]
    public void ListsInstalledKeysAllRefused()
    {
      SetValues( Registry.ClassesRoot, LicensesLocation + "XceedProThemesForWPF", "3.0", "XPTAAAAAAAAAAAAAAAAA", "2.0", "XPTBBBBBBBBBBBBBBBBB", "1.0", "" );
      SetValues( Registry.ClassesRoot, LicensesLocation + "XceedToolkitWPF", "3.0", "XTKCCCCCCCCCCCCCCCCC" );
      // Keys of a product the themes licence does not allow are not read.
      SetValues( Registry.ClassesRoot, LicensesLocation + "XceedDataGridProWPFNET", "6.7", "DGPDDDDDDDDDDDDDDDDD" );

      var inspector = new SetupInspector( ProductSessionData.DefaultSessionData );
      inspector.FetchLicenses( ProductSessionData.DefaultSessionData );

      Assert.False( inspector.HasError );
      // The empty value is skipped.
      Assert.Equal( 3, inspector.ProductLicenses.Count );
      foreach( LicenseInspector key in inspector.ProductLicenses )
      {
        Assert.True( key.HasError );
        Assert.Equal( LicenseType.Invalid, key.LicenseType );
        Assert.True( key.IsTrial );
        Assert.Equal( -1.0, key.LicenseVersion );
        Assert.Equal( string.Empty, key.LicenseKey );
      }

      // Refused keys all rank as trials: the first is the best key, nothing is proposed.
      Assert.Null( inspector.LatestRegisteredLicense );
      Assert.Same( inspector.ProductLicenses[ 0 ], inspector.BestKey );
      Assert.Null( inspector.ProposedProLicense );
      Assert.Null( inspector.ProposedStandardLicense );
      Assert.Equal( LicensingLink.LicensingInfo, inspector.LicenseLink );
      Assert.Equal( UpgradeType.NoUpgradeAvailable, inspector.UpgradeAvailable );
    }

    // Job "add a key", first step: the licence the Resource Center creates by name refuses every key,
    // the empty one included, so StoreLicense never reaches the registry write.
    [Fact]
    public void ThemesLicenseRefusesEveryKey()
    {
      Type licenseType = ProductSessionData.DefaultSessionData.XceedLicenseType;
      Assert.Equal( typeof( ThemesLicense ), licenseType );

      foreach( string candidate in new[] { "XPTAAAAAAAAAAAAAAAAA", "", null } )
      {
        var license = ( ThemesLicense )licenseType.GetConstructor( Type.EmptyTypes ).Invoke( new object[ 0 ] );
        string key = candidate;
        Assert.Throws<LicenseException>( () => license.Analyse( ref key ) );
        Assert.Null( license.LicenseKey );
      }

      // The registry codes come from the allowed versions, as FetchLicenses reads them.
      Assert.Equal( new[] { "XceedProThemesForWPF", "XceedToolkitWPF" },
        ThemesLicense.GetAllowedVersions().Select( v => Xceed.Utils.Licensing.XceedLicenseManager.GetProductCodeName( v.Product ) ) );
    }

    // Jobs "samples" and "theme explorer" start from the install folders in HKLM; without them the
    // pages show their not-found text (null here).
    [Fact]
    public void InstallFoldersComeFromTheProductKey()
    {
      var inspector = new SetupInspector( ProductSessionData.DefaultSessionData );
      string productKey = ProductSessionData.DefaultSessionData.ProductRegistryLocation + "3.0";

      Registry.LocalMachine.DeleteSubKeyTree( productKey, false );
      Assert.Null( inspector.SamplesInstallDir );
      Assert.Null( inspector.InstallDir );
      Assert.Null( inspector.DocumentationDir );

      SetValues( Registry.LocalMachine, productKey, "SamplesInstallDir", "/opt/samples", "InstallDir", "/opt/xpt" );

      Assert.Equal( Path.Combine( "/opt/samples", "Xceed Professional Themes for WPF v3.0" ), inspector.SamplesInstallDir );
      Assert.Equal( Path.Combine( "/opt/xpt", "Xceed Professional Themes for WPF v3.0" ), inspector.InstallDir );
      Assert.Equal( Path.Combine( inspector.InstallDir, "Documentation\\" ), inspector.DocumentationDir );
    }

    private RegistryFixture m_fixture;
  }
}
