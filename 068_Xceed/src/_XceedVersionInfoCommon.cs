using System;
using System.Reflection;
using System.Runtime.InteropServices;

#if SILVERLIGHT
using System.Windows;
#else
using System.Resources;
#endif

#if XDG20
[assembly : System.CLSCompliant( false )]
#else
[assembly : CLSCompliant( false )]
#endif
[assembly : AssemblyVersion( "5.9" + _XceedVersionInfoCommon.BuildRevision )]
[assembly : AssemblyCompany( "Xceed Software Inc." )]
[assembly : AssemblyCopyright( "Copyright  Xceed Software Inc. 2002-2016" )]
[assembly : AssemblyProduct( _XceedVersionInfoCommon.Product )]
[assembly : AssemblyTrademark( "Xceed is a registered trademark of Xceed Software Inc." )]
[assembly : AssemblyCulture( "" )]
#if SILVERLIGHT
[assembly : ComVisible( false )]
#else
[assembly : ComVisible( false ), NeutralResourcesLanguage( "en-US", UltimateResourceFallbackLocation.MainAssembly )]
#endif

internal static partial class _XceedVersionInfoCommon
{
  public const string Build = "16204";
  public const string Revision = "1542";
  public const string BuildRevision = ".16204.15420";
  public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";
}
