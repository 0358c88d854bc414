/*
 * Pairs a name with a WPF Brush; both properties stay settable after construction.
 */
using System.Windows.Media;

namespace Xceed.Wpf.AvalonDock.Themes
{
    public class ThemeBrush
    {

        public string Name
        {
            get;
            set;
        }

        public Brush Brush
        {
            get;
            set;
        }

        public ThemeBrush(string name, Brush brush)
        {
            Name = name;
            Brush = brush;
        }
        /// <summary>
        /// Text display of the object shows only Name, which is null if null was passed in.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
