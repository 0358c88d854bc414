/*
 * Fixes the code-built Metro theme to Light mode, with an optional accent brush that replaces the
 * one derived from the accent color.
 */
using System.Windows.Media;

namespace Xceed.Wpf.Themes.Metro
{
	public class MetroLightThemeResourceDictionary : MetroThemeResourceDictionaryBase
	{
		public MetroLightThemeResourceDictionary()
			: base( ColorModeEnum.Light )
		{
		}

		public MetroLightThemeResourceDictionary( Brush accentBrush )
			: base( accentBrush, ColorModeEnum.Light )
		{
		}
	}
}
