using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Markup;

// Information about this assembly is defined by the following attributes. 

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: AssemblyConfiguration("Retail")]
[assembly: AssemblyCopyright("Copyright © Solribex 2017")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: NeutralResourcesLanguage("en-US", UltimateResourceFallbackLocation.Satellite)]
