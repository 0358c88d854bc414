/*
 * Fixes the code-built Metro theme to Dark mode, with an optional accent brush that replaces the
 * one derived from the accent color.
 */
using System.Windows.Media;

namespace Xceed.Wpf.Themes.Metro
{
	public class MetroDarkThemeResourceDictionary : MetroThemeResourceDictionaryBase
	{
		public MetroDarkThemeResourceDictionary()
			: base( ColorModeEnum.Dark )
		{
		}

		public MetroDarkThemeResourceDictionary( Brush accentBrush )
			: base( accentBrush, ColorModeEnum.Dark )
		{
		}
	}
}
