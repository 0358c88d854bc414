/*
 * Names a XAML resource dictionary, held in a separate assembly's component resources, through a
 * relative URI.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.AvalonDock.Themes
{
    public class MetroThemeDark : Theme
    {
        public override Uri GetResourceUri()
        {
            return new Uri("/Xceed.Wpf.AvalonDock.Themes.Metro;component/DarkTheme.xaml", UriKind.Relative);
        }
    }
}
