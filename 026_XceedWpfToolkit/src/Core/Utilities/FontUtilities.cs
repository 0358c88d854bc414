/*
 * Supplies the values a font picker can offer: the installed system font families, filtered to
 * those whose names can be read, plus fixed sets of weights, styles and stretches. Each property
 * is a lazy iterator, so no work happens until a caller walks it, and every walk runs the getter
 * body again from the start.
 */
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.Core.Utilities
{
    /// <summary>
    /// Lists the fonts, weights, styles and stretches available for selection.
    /// </summary>
    internal class FontUtilities
    {
        internal static System.Collections.Generic.IEnumerable<System.Windows.Media.FontFamily> Families
        {
            get
            {
                foreach (System.Windows.Media.FontFamily fontFamily in System.Windows.Media.Fonts.SystemFontFamilies)
                {
                    try
                    {
                        // Reading FamilyNames works only as a probe. A family whose names throw on
                        // access is skipped by the catch instead of ending the whole enumeration,
                        // so callers see only families whose names can be read.
                        _ = fontFamily.FamilyNames;
                    }
                    catch
                    {
                        continue;
                    }
                    yield return fontFamily;
                }
                yield break;
            }
        }
        internal static System.Collections.Generic.IEnumerable<System.Windows.FontWeight> Weights
        {
            get
            {
                // Weights are yielded in alphabetical order of their names, not by thickness; for
                // example, Thin comes last. A caller that needs lightest-to-heaviest order must
                // sort them.
                yield return System.Windows.FontWeights.Black;
                yield return System.Windows.FontWeights.Bold;
                yield return System.Windows.FontWeights.ExtraBlack;
                yield return System.Windows.FontWeights.ExtraBold;
                yield return System.Windows.FontWeights.ExtraLight;
                yield return System.Windows.FontWeights.Light;
                yield return System.Windows.FontWeights.Medium;
                yield return System.Windows.FontWeights.Normal;
                yield return System.Windows.FontWeights.SemiBold;
                yield return System.Windows.FontWeights.Thin;
                yield break;
            }
        }
        internal static System.Collections.Generic.IEnumerable<System.Windows.FontStyle> Styles
        {
            get
            {
                // Only these two styles are offered; Oblique is not among them.
                yield return System.Windows.FontStyles.Italic;
                yield return System.Windows.FontStyles.Normal;
                yield break;
            }
        }
        internal static System.Collections.Generic.IEnumerable<System.Windows.FontStretch> Stretches
        {
            get
            {
                // As with Weights, stretches come in alphabetical order of their names, not from
                // narrowest to widest.
                yield return System.Windows.FontStretches.Condensed;
                yield return System.Windows.FontStretches.Expanded;
                yield return System.Windows.FontStretches.ExtraCondensed;
                yield return System.Windows.FontStretches.ExtraExpanded;
                yield return System.Windows.FontStretches.Normal;
                yield return System.Windows.FontStretches.SemiCondensed;
                yield return System.Windows.FontStretches.SemiExpanded;
                yield return System.Windows.FontStretches.UltraCondensed;
                yield return System.Windows.FontStretches.UltraExpanded;
                yield break;
            }
        }
    }
}
