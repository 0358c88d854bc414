using System;

// Information about the build VERSION has been stored in this separate source file
// to avoid the already existing assemblies to be recompiled
// if the VERSION is changed.


internal class _XceedVersionInfo
{
	public const string BaseVersion = "4.3";
	/// <summary>
	/// Version starts with BaseVersion; keep the two in step.
	/// </summary>
	public const string Version = "4.3.20076.12370";
}
