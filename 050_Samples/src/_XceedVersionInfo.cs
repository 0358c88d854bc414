/*
 * Holds the base and full version strings as compile-time constants.
 */
using System;
using System.Runtime.CompilerServices;

internal class _XceedVersionInfo
{
  public const string BaseVersion = "4.3";
  public const string Version = "4.3.20076.12370";
}
