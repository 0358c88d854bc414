/*
 * Reads LicenseManager.UsageMode once, on first call to GetIsInDesignMode, and keeps that answer
 * for every later call.
 */
using System;
using System.ComponentModel;

namespace Xceed.Utils.Licensing
{
  internal static class DesignerProperties
  {
    /// <summary>
    /// The Lazy built from a delegate alone is thread-safe, so FindIfInDesignMode runs at most once
    /// even under concurrent first access.
    /// </summary>
    static readonly Lazy<bool> _isInDesigneMode = new Lazy<bool>( FindIfInDesignMode );

    private static bool IsInDesignMode
    {
      get
      {
        return _isInDesigneMode.Value;
      }
    }

    static bool FindIfInDesignMode()
    {
      return ( LicenseManager.UsageMode == LicenseUsageMode.Designtime );
    }

    public static bool GetIsInDesignMode()
    {
      return IsInDesignMode;
    }
  }
}
