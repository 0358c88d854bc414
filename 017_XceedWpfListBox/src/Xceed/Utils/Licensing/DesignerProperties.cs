/*
 * Reports whether code runs at design time, checking LicenseManager.UsageMode once and caching the
 * result.
 */
using System;
using System.ComponentModel;

namespace Xceed.Utils.Licensing
{
  internal static class DesignerProperties
  {
    /// <summary>
    /// Evaluated on first read only, so later changes to the usage mode are not seen.
    /// </summary>
    private static readonly Lazy<bool> _isInDesigneMode = new Lazy<bool>( FindIfInDesignMode );

    private static Boolean IsInDesignMode
    {
      get
      {
        return ( _isInDesigneMode.Value );
      }
    }

    private static Boolean FindIfInDesignMode()
    {
      return ( LicenseManager.UsageMode == LicenseUsageMode.Designtime );
    }

    public static Boolean GetIsInDesignMode()
    {
      return IsInDesignMode;
    }
  }
}
