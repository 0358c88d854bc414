/*
 * Exposes the full version string and the base version string as constants.
 */
using System;

internal class _XceedVersionInfo
{
  #region Public Constants

  public const string Version = "3.8.8516.10220";
  public const string BaseVersion = "3.8";

  #endregion Public Constants
}
