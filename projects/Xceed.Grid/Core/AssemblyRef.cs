namespace Xceed.Grid
{
  /// <summary>
  /// Names of the assemblies that design-time attributes refer to by string.
  /// </summary>
  internal static class AssemblyRef
  {
    public const string XceedGrid = "Xceed.Grid";
  }
}
