/*
 * Reuses the toolkit's ColorEditor for System.Drawing.Color properties by swapping in a converter
 * that translates to and from media colors.
 */
using Xceed.Wpf.Toolkit.PropertyGrid.Converters;
using Drawing = System.Drawing;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    public class ColorEditorDrawing : ColorEditor
    {
        protected override IValueConverter CreateValueConverter()
        {
            return new DrawingColorToMediaColorConverter();
        }
    }
}
