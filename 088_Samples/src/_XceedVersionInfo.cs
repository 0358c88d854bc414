/*
 * Holds the short and full version strings as compile-time constants.
 */
using System;

internal class _XceedVersionInfo
{
	public const string BaseVersion =
	  "3.8";
	public const string Version =
	  "3.8.8516.10220";
}
