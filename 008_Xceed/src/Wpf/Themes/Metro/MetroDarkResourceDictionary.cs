/*
 * Loads the Dark Metro styles from packaged XAML instead of building them in code. Source points
 * at the implicit or explicit style file according to StyleUsageMode, and it is recomputed on
 * every resource update.
 */
using System;

namespace Xceed.Wpf.Themes.Metro
{
	public class MetroDarkResourceDictionary : ThemeResourceDictionary
	{
		public MetroDarkResourceDictionary()
			: base()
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
				// The key is stored on the static Licenser, which the other Metro dictionaries
				// share, and is checked at once; a null key throws in Licenser.
				Licenser.VerifyLicense();
			}
		}

		protected override void UpdateResources()
		{
			this.AssignSource();
		}

		private void AssignSource()
		{
			var assemblyName = "Xceed.Wpf.Themes.Metro";

			if( this.StyleUsageMode == StyleUsageMode.Implicit )
			{
				this.Source = new Uri( @"/" + assemblyName + ";component\\Dark/ImplicitStyles.xaml", UriKind.RelativeOrAbsolute );
			}
			else
			{
				this.Source = new Uri( @"/" + assemblyName + ";component\\Dark/ExplicitStyles.xaml", UriKind.RelativeOrAbsolute );
			}
		}
	}
}
