/*
 * Checks licenses for a component model by turning a key string into a license. At design time the
 * key comes from the registry under the product's name and is saved into the license context. At
 * runtime the saved key is read back and validated first. Validation decrypts the key and requires
 * the matching product, a major/minor version from AllowedVersions, and no expiry for originator
 * codes 0 to 9. Subclasses supply ProductId and AllowedVersions, which drive both the registry
 * lookup and validation. Failures are thrown only when allowExceptions is true; otherwise null is
 * returned.
 */
namespace Xceed.Utils.Licensing
{
  internal abstract class XceedLicenseProvider : System.ComponentModel.LicenseProvider
  {
    /// <summary>
    /// Path under HKEY_CLASSES_ROOT; it ends in a backslash so the product name can be appended
    /// directly.
    /// </summary>
    private const string LicensesRegistryLocation = "Licenses\\4507C5F2-9077-40DE-A621-64EC59BF6829\\";
    public abstract Xceed.Utils.Licensing.ProductType ProductId { get; }
    public abstract Xceed.Utils.Licensing.XceedLicense.LicenseVersion[] AllowedVersions { get; }
    
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
    {
      System.Exception lException = null;
      System.ComponentModel.License lLicense = null;
      // With a null context, neither branch runs and null is returned, even when allowExceptions
      // is true.
      if (context != null)
      {
        if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
        {
          string lLicenseKey = string.Empty;
          try
          {
            lLicenseKey = GetLicenseKeyFromRegistry();
            // Saving the key lets the runtime branch read it back through GetSavedLicenseKey; the
            // design-time branch itself does no validation.
            context.SetSavedLicenseKey(type, lLicenseKey);
            lLicense = new Xceed.Utils.Licensing.XceedLicense(lLicenseKey);
          }
          catch (System.Exception lException1)
          {
            lException = lException1;
          }
        }
        else
        {
          // GetSavedLicenseKey returns null when nothing was saved; the overload then returns null
          // without raising anything.
          lLicense = GetLicense(context.GetSavedLicenseKey(type, null), type, allowExceptions);
        }
      }
      if ((allowExceptions) && (lException != null))
      {
        throw lException;
      }
      return lLicense;
    }

    public System.ComponentModel.License GetLicense(string licenseKey, System.Type type, bool allowExceptions)
    {
      System.ComponentModel.License lLicense = null;
      System.Exception lException = null;
      if (licenseKey != null)
      {
        try
        {
          ValidateLicenseKey(type, licenseKey);
          lLicense = new Xceed.Utils.Licensing.XceedLicense(licenseKey);
        }
        catch (System.ComponentModel.LicenseException lException1)
        {
          lException = lException1;
        }
        catch (System.Exception lException2)
        {
          // Other errors, such as a failing decryption, are wrapped as a LicenseException with the
          // original as the inner exception.
          lException = new System.ComponentModel.LicenseException(type, null, "This Xceed product has not been licensed for runtime use. Please make sure that you are correctly licensing the product as described in the documentation and then recompile in order to avoid this exception.", lException2);
        }
      }
      if ((allowExceptions) && (lException != null))
      {
        throw lException;
      }
      return lLicense;
    }

    private string GetLicenseKeyFromRegistry()
    {
      Microsoft.Win32.RegistryKey lRegistryKey = null;
      string lLicenseKey = null;
      // OpenSubKey returns null when the subkey is absent, which leaves the key null and empty
      // after the check below.
      lRegistryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey((LicensesRegistryLocation + Xceed.Utils.Licensing.LicenseKey.GetProductName(this.ProductId)));
      if (lRegistryKey != null)
      {
        // Versions are tried in AllowedVersions order, using each version's ToString as the value
        // name, and the first value found wins.
        foreach (Xceed.Utils.Licensing.XceedLicense.LicenseVersion lVersion in this.AllowedVersions)
        {
          lLicenseKey = ((string)(lRegistryKey.GetValue(lVersion.ToString())));
          if (lLicenseKey != null)
          {
            break;
          }
        }
      }
      // A missing key becomes an empty string, so the design-time branch saves a non-null key.
      if (lLicenseKey == null)
      {
        lLicenseKey = string.Empty;
      }
      return lLicenseKey;
    }

    private void ValidateLicenseKey(System.Type type, string licenseKey)
    {
      Xceed.Utils.Licensing.LicenseKey lDecryptedLicenseKey = new Xceed.Utils.Licensing.LicenseKey();
      lDecryptedLicenseKey.Decrypt(licenseKey);
      if (lDecryptedLicenseKey.Product != this.ProductId)
      {
        throw new System.ComponentModel.LicenseException(type, null, "The license key used to license this Xceed product does not match the current product. Please make sure that you are correctly licensing the product as described in the documentation and then recompile in order to avoid this exception.");
      }
      bool lTargetVersionsFound = false;
      foreach (Xceed.Utils.Licensing.XceedLicense.LicenseVersion lVersion in this.AllowedVersions)
      {
        // Only major and minor are compared. For example, with AllowedVersions {1.0}, a key for
        // 1.0 passes and a key for 1.1 throws.
        if (((lVersion.Major == lDecryptedLicenseKey.VerMajor) && (lVersion.Minor == lDecryptedLicenseKey.VerMinor)))
        {
          lTargetVersionsFound = true;
          break;
        }
      }
      if (!lTargetVersionsFound)
      {
        throw new System.ComponentModel.LicenseException(type, null, "The license key used to license this Xceed product does not match the current product\'s version. Please make sure that you are correctly licensing the product as described in the documentation and then recompile in order to avoid this exception.");
      }
      // Only keys with originator codes 0 to 9 carry an expiry.
      if ((((int)(lDecryptedLicenseKey.Originator) >= 0) && ((int)(lDecryptedLicenseKey.Originator) <= 9)))
      {
        // A key counts as expired when its date is before tomorrow. For example, a date equal to
        // today is less than Today plus one day, so it throws.
        if ((lDecryptedLicenseKey.Date < (System.DateTime.Today + new System.TimeSpan(1, 0, 0, 0))))
        {
          throw new System.ComponentModel.LicenseException(type, null, "The license key used to license this Xceed product has expired. Please contact Xceed Software if you need additional time to evaluate the library, or if you wish to purchase a registered license.");
        }
      }
    }
  }
}
