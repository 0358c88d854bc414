/*
 * Supplies the palettes a colour picker shows, kept as fixed hex strings and turned into ColorItem
 * lists on demand. Each public property passes its array to ParseHexColours, which parses every
 * string with System.Drawing's ColorTranslator and copies the channels into a WPF Color through
 * ConvertColorToColorItem. No state changes after type initialization, so the properties can be
 * read in any order.
 */
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xceed.Wpf.Toolkit
{
    public static class ColorPickerColors
    {   
        /// <summary>
        /// Eight base colours, whose order is the order the resulting collection keeps.
        /// </summary>
        private static readonly IReadOnlyCollection<string> STANDARD_COLOURS = new[]
                                                                               {
                                                                                   "#D90000" /* red */, "#FF8000" /* orange */,
                                                                                   "#FDE84F" /* yellow */, "#80FF00" /* chart-reuse */,
                                                                                   "#4DD2FF" /* sky blue */, "#4D7AFF" /* blue */,
                                                                                   "#A64DFF" /* violet */, "#FF4DFF" /* fuchsia */
                                                                               };

        /// <summary>
        /// Thirty-two entries laid out as eight rows of four, parsed row by row in reading order.
        /// </summary>
        private static readonly IReadOnlyCollection<string> AVAILABLE_COLOURS = new[]
                                                                               {
                                                                                   "#FF9999", "#FF4D4D", "#8C0000", "#400000",
                                                                                   "#FFCC99", "#FFA64D", "#B25900", "#663300",
                                                                                   "#FFFFBF", "#FFFF4D", "#D9A300", "#8C6900",
                                                                                   "#DFFFBF", "#A6FF4D", "#59B200", "#336600",
                                                                                   "#DFF7FF", "#99E5FF", "#00A3D9", "#004C66",
                                                                                   "#DFE7FF", "#7396FF", "#0040FF", "#00238C",
                                                                                   "#DFBFFF", "#B973FF", "#8000FF", "#330066",
                                                                                   "#FFDFFF", "#FF99FF", "#B200B2", "#660066"
                                                                               };

        public static ObservableCollection<ColorItem> StandardColours
        {
            // Each read parses the array again and returns a new collection, so changes a caller
            // makes to one result never reach another result or later reads.
            get
            {
                return ParseHexColours(STANDARD_COLOURS);
            }
        }
        
        public static ObservableCollection<ColorItem> AvailableColours
        {
            get
            {
                return ParseHexColours(AVAILABLE_COLOURS);
            }
        }
        
        private static ObservableCollection<ColorItem> ParseHexColours(IEnumerable<string> hexColours)
        {
            var result = new ObservableCollection<ColorItem>();
            foreach (var hex in hexColours)
            {
                // FromHtml reads a six-digit "#RRGGBB" string as fully opaque; for example
                // "#FF8000" yields A=255, R=255, G=128, B=0, and the hex text itself becomes the
                // item's name.
                result.Add(ConvertColorToColorItem(System.Drawing.ColorTranslator.FromHtml(hex), hex));
            }

            return result;
        }

        private static ColorItem ConvertColorToColorItem(System.Drawing.Color color, string name)
        {
            // System.Drawing.Color and the WPF Color are separate types, so the four byte channels
            // are copied one by one into a new WPF value.
            return new ColorItem(
                new Color
                {
                    A = color.A,
                    R = color.R,
                    G = color.G,
                    B = color.B,
                },
                name);
        }
    }
}
