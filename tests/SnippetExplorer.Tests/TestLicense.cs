using System;
using System.Collections;
using System.Reflection;

namespace SnippetExplorer.Tests
{
  /// <summary>
  /// Begins a snippet behind a library's licence check, from test code only: builds the library's
  /// licence through its private constructor, fills the base licence's private fields and puts it in
  /// the library Licenser's private LicenseList (by reflection); Dispose takes it out again.
  /// </summary>
  internal sealed class TestLicense : IDisposable
  {
    public TestLicense( string assemblyName, string licenseType, int major, int minor )
    {
      Assembly assembly = Assembly.Load( assemblyName );
      Type baseType = assembly.GetType( "Xceed.Utils.Licensing.XceedLicense", true );
      Type productType = assembly.GetType( "Xceed.Utils.Licensing.LicenseProduct", true );
      Type versionType = baseType.GetNestedType( "VersionNumber", BindingFlags.Public | BindingFlags.NonPublic );

      m_license = Activator.CreateInstance( assembly.GetType( licenseType, true ), true );
      baseType.GetField( "m_product", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( m_license, Enum.Parse( productType, "XceedZipNET" ) );
      baseType.GetField( "m_version", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( m_license, Activator.CreateInstance( versionType, major, minor ) );
      baseType.GetField( "m_licenseKey", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( m_license, "test" );

      m_list = ( IList )assembly.GetType( assemblyName + ".Licenser", true ).GetField( "LicenseList", BindingFlags.Static | BindingFlags.NonPublic ).GetValue( null );
      m_list.Add( m_license );
    }

    public void Dispose()
    {
      m_list.Remove( m_license );
    }

    private readonly object m_license;
    private readonly IList m_list;
  }
}
