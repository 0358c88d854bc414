/*
 * Points a theme dictionary at the Black theme's implicit or explicit style file, picking by the
 * base StyleUsageMode both at construction and in UpdateResources. Its license key lives in the
 * static Licenser, so it is shared with every other Office2007 dictionary.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.Themes.Office2007
{
  /// <summary>
  /// Represents the main Office2007 ResourceDictionary that contains all the Office2007 Black theme/style.
  /// </summary>
  public class Office2007BlackResourceDictionary : ThemeResourceDictionary
  {
    #region Constructor

    public Office2007BlackResourceDictionary()
    {
      AssignSource();
    }
    #endregion

    #region Properties

    /// <summary>
    /// Property to define LicenseKey for Pro/Trial
    /// </summary>
    public override string LicenseKey
    {
      get
      {
        return Licenser.LicenseKey;
      }
      set
      {
        // Verification runs after the assignment, so a newly set key already has its license when
        // checked; a null value makes Licenser throw before verification.
        Licenser.LicenseKey = value;

        Licenser.VerifyLicense();
      }
    }
    #endregion

    #region overrides

    protected override void UpdateResources()
    {
      AssignSource();
    }

    void AssignSource()
    {
      // Any mode other than Implicit, including values added later to the enumeration, selects
      // ExplicitStyles.xaml.
      if( base.StyleUsageMode == Wpf.Themes.StyleUsageMode.Implicit )
      {
        base.Source = new Uri( "/Xceed.Wpf.Themes.Office2007.v2.0;component\\Black/ImplicitStyles.xaml", UriKind.RelativeOrAbsolute );
      }
      else
      {
        base.Source = new Uri( "/Xceed.Wpf.Themes.Office2007.v2.0;component\\Black/ExplicitStyles.xaml", UriKind.RelativeOrAbsolute );
      }
    }
    #endregion overrides
  }
}
