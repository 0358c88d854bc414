/*
 * Sets the assembly's informational version attribute and exposes matching version strings as
 * compile-time constants.
 */
using System;
using System.Reflection;
using System.Security;

[assembly:AssemblyInformationalVersion( "3.8.8516.10220, Sample Vendor Corp." )]

internal class _XceedVersionInfo
{
  public const string BaseVersion          = "3.8";
  public const string Version              = BaseVersion + ".8516.10220";
}
