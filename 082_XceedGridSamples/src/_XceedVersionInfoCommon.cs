/*
 * Assembly attributes for the samples; the assembly version joins a fixed prefix with the build
 * suffix held in the internal constant below, forming a four-part version string.
 */
using System.Reflection;
using System.Resources;

[assembly: AssemblyTitle( "" )]
[assembly: AssemblyDescription( "" )]
[assembly: AssemblyConfiguration( "" )]
[assembly: AssemblyCompany( "Contoso Ltd." )]
[assembly: AssemblyProduct( "Xceed Grid Samples" )]
[assembly: AssemblyCopyright( ".NET component, Copyright © 2009 Contoso Ltd." )]
[assembly: AssemblyTrademark( "Copyright © 2009 Contoso Ltd." )]
[assembly: AssemblyCulture( "" )]

[assembly: AssemblyVersion( "3.8" + _XceedVersionInfoCommon.Build )]

internal static class _XceedVersionInfoCommon
{
  public const string Build = ".8516.10220";
}
