using System;

namespace Xceed.Utils.Licensing
{
  /// <summary>
  /// Names under which a product's keys are grouped in the registry
  /// (HKCR\Licenses\4507C5F2-9077-40DE-A621-64EC59BF6829\&lt;code&gt;, one value per "major.minor").
  /// Inspection only: nothing here reads, decodes or accepts a key.
  /// </summary>
  internal static class XceedLicenseManager
  {
    /// <summary>
    /// The registry code of a product is its LicenseProduct name, e.g. "XceedProThemesForWPF".
    /// </summary>
    public static string GetProductCodeName( LicenseProduct product )
    {
      return product.ToString();
    }
  }
}
