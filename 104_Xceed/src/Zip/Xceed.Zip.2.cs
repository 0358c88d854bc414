/*
 * Ties the shared license provider to the ZIP product, so keys must name ZIP.
 */
namespace Xceed.Zip
{
  internal class ZipLicenseProvider : Xceed.Utils.Licensing.XceedLicenseProvider
  {
    public override Xceed.Utils.Licensing.ProductType ProductId
    {
      get
      {
        return Xceed.Utils.Licensing.ProductType.ZIP;
      }
    }
    
    public override Xceed.Utils.Licensing.XceedLicense.LicenseVersion[] AllowedVersions
    {
      get
      {
        // Only version 1.0 keys pass, and each read builds a new array.
        return new Xceed.Utils.Licensing.XceedLicense.LicenseVersion[1] { new Xceed.Utils.Licensing.XceedLicense.LicenseVersion(1, 0)};
      }
    }
  }
}
