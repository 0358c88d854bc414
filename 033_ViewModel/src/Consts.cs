using System.Windows;
using System.Windows.Controls;

internal static class Consts
{
    public const string Product = "Solribex Desktop View-Model Library";
    public const string Description = "Provides components to link a graphical view to a data model";
    public const string AssemblyVersion = "1.0.0.0";
    public const string FileVersion = "1.0.0.0";
    public const string ProductVersion = "1.0.0";
    public const string Copyright = "Copyright © Solribex 2017";
    public const string Company = "Example Company Inc.";
    /// <summary>
    /// Concatenated at compile time, so Title stays a const and changes whenever Product does.
    /// </summary>
    public const string Title = Product + " (Net 4.5)";
    public const string Configuration = "Retail";
}
