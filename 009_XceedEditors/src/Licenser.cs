/*
 * Holds one process-wide key string in a static field, read and replaced through a static
 * property.
 */
using System;


namespace Xceed.Editors
{
  public class Licenser
  {
    #region LicenseKey Private Static Fields

    private static string _licenseKey = String.Empty;

    #endregion

    #region LicenseKey Property

    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }
      set
      {
        // Null is rejected here, so the getter never returns null.
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );

        _licenseKey = value;
      }
    }

    #endregion
  }
}
