/*
 * Defines an attached boolean property whose only behavior is to run the license check. Changing
 * its value on any DependencyObject calls Licenser.VerifyLicense.
 */
using System.Windows;
using System.Security;

namespace Xceed.Wpf.Themes.Office2007
{
  internal class LicenseChecker : DependencyObject
  {
    internal static bool GetCheck( DependencyObject obj )
    {
      return ( bool )obj.GetValue( CheckProperty );
    }

    internal static void SetCheck( DependencyObject obj, bool value )
    {
      obj.SetValue( CheckProperty, value );
    }

    internal static readonly DependencyProperty CheckProperty =
            DependencyProperty.RegisterAttached( "Check", typeof( bool ), typeof( LicenseChecker ), new FrameworkPropertyMetadata( false, new PropertyChangedCallback( OnCheckChanged ) ) );

    /// <summary>
    /// WPF invokes this only when the effective value changes, so assigning false over the default
    /// false never triggers verification.
    /// </summary>
    static void OnCheckChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
    {
      Licenser.VerifyLicense();
    }
  }
}
