using System;
using System.Reflection;
using System.Windows;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.

[assembly: AssemblyTitle(Consts.Title)]
[assembly: AssemblyDescription(Consts.Description)]
[assembly: AssemblyCompany(Consts.Company)]
[assembly: AssemblyProduct(Consts.Product)]
[assembly: AssemblyCopyright(Consts.Copyright)]

[assembly: CLSCompliant(true)]
[assembly: Guid("E7C97E32-B03E-4648-ADFE-90F120F535AA")]
[assembly: ComVisible(false)]

#region Version Attributes

[assembly: AssemblyConfiguration(Consts.Configuration)]
[assembly: AssemblyVersion(Consts.AssemblyVersion)]
[assembly: AssemblyFileVersion(Consts.FileVersion)]
[assembly: AssemblyInformationalVersion(Consts.ProductVersion)]

#endregion Version Attributes

/// <summary> 
/// Internal class for Const strings definition.
/// </summary>
static class Consts
{
    public const string Product = "Solribex Desktop View Library";
    public const string Description = "Provides predefined graphical views for WPF applications";
    public const string AssemblyVersion = "1.0.0.0";
    public const string FileVersion = "1.0.0.0";
    public const string ProductVersion = "1.0.0";
    public const string Copyright = "Copyright © Solribex 2017";
    public const string Company = "Solribex Ltda.";
    public const string Title = "Solribex Desktop View Library (Net 4.5)";
    public const string Configuration = "Retail";
}
