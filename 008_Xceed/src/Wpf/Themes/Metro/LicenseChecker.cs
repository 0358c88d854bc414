using System.Windows;

namespace Xceed.Wpf.Themes.Metro
{
	// This class is used to verify the license when the attached property is used in XAML.
	internal class LicenseChecker : DependencyObject
	{
		/// <summary>
		/// Attached property whose only job is to run the licence check whenever a style sets it;
		/// the stored value itself is never read here.
		/// </summary>
		internal static readonly DependencyProperty CheckProperty =
			DependencyProperty.RegisterAttached( "Check", typeof( bool ), typeof( LicenseChecker ),
				new FrameworkPropertyMetadata( false, new PropertyChangedCallback( OnCheckChanged ) ) );

		internal static bool GetCheck( DependencyObject obj )
		{
			return (bool)obj.GetValue( CheckProperty );
		}

		internal static void SetCheck( DependencyObject obj, bool value )
		{
			obj.SetValue( CheckProperty, value );
		}

		/// <summary>
		/// Runs on any change of the value, including false, because any change means a styled
		/// element was created.
		/// </summary>
		private static void OnCheckChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
		{
			Licenser.VerifyLicense();
		}
	}
}
