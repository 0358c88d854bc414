/*
 * Supplies a Theme with the location of a XAML resource in the Metro themes assembly.
 */
using System;

namespace Xceed.Wpf.AvalonDock.Themes
{
    public class MetroTheme : Theme
    {
        public override Uri GetResourceUri()
        {
            // WPF component syntax: the assembly name goes before ";component", then the path
            // inside that assembly.
            return new Uri("/Xceed.Wpf.AvalonDock.Themes.Metro;component/Theme.xaml", UriKind.Relative);
        }
    }
}
