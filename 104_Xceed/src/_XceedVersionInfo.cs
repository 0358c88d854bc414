/*
 * Holds version constants: a dotted version string and two-byte version arrays.
 */
using System;
using Xceed.Compression;


internal class _XceedVersionInfo
{
  public const string BaseVersion = "7.2";
  /// <summary>
  /// Constant concatenation at compile time gives "7.2.25228.6156".
  /// </summary>
  public const string Version = BaseVersion + ".25228.6156";

  /// <summary>
  /// Its bytes 7 and 2 match BaseVersion.
  /// </summary>
  public static readonly byte[] DMSMinVersion =
    new byte[] { (byte)7, (byte)2 };

  public static readonly byte[] UploadLatestVersion =
    new byte[] { (byte)3, (byte)1 };

  public static readonly byte[] UploadMinVersion =
    new byte[] { (byte)3, (byte)1 };
}
