/*
 * Appends the Build constant to a fixed prefix to form the assembly version.
 */
using System.Reflection;

[assembly: AssemblyVersion( "3.8" + _XceedVersionInfoCommon.Build )]

internal static class _XceedVersionInfoCommon
{
  public const string Build = ".8516.10220";
} // class _XceedVersionInfoCommon
