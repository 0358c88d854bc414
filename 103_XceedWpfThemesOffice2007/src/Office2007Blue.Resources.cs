/*
 * Chooses the XAML behind the blue Office 2007 theme. Construction and UpdateResources point
 * Source at the implicit-styles file when StyleUsageMode is Implicit, and otherwise at the
 * explicit-styles file. LicenseKey is kept on Licenser.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Themes.Office2007
{
  public class Office2007BlueResourceDictionary : ThemeResourceDictionary
  {
    public Office2007BlueResourceDictionary()
    {
      this.AssignSource();
    }

    public override string LicenseKey
    {
      get
      {
        return Licenser.LicenseKey;
      }
      set
      {
        Licenser.LicenseKey = value;
        // Runs after the assignment, so verification checks the key just stored.
        Licenser.VerifyLicense();
      }
    }

    protected override void UpdateResources()
    {
      AssignSource();
    }

    private void AssignSource()
    {
			if( this.StyleUsageMode == StyleUsageMode.Implicit )
      {
        this.Source = new Uri( @"/Xceed.Wpf.Themes.Office2007.v2.0;component\Blue/ImplicitStyles.xaml", UriKind.RelativeOrAbsolute );
      }
			else
			{
        this.Source = new Uri( @"/Xceed.Wpf.Themes.Office2007.v2.0;component\Blue/ExplicitStyles.xaml", UriKind.RelativeOrAbsolute );
      }
    }
  }
}
