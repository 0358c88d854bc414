/*
 * Holds version constants as strings; BuildVersion parses Version into a System.Version when the
 * type initializes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

internal static class _XceedVersionInfo
{
	public const string BaseVersion		= "2.0";
	public const string Version			= "2.0.12268.00000";
	public const string PublicKeyToken	= "ba83ff368b7563c6";
	public static Version BuildVersion	= new Version( Version );
}
