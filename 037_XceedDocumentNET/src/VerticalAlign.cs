using System.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Members match the CSS vertical-align keywords in camel case, such as textTop for text-top.
    /// baseline is 0 and therefore also the default value. initial and inherit are keywords, not
    /// positions.
    /// </summary>
    public enum VerticalAlign
    {
        /// <summary>
        /// Align vertically to baseline (default)
        /// </summary>
        baseline,
        /// <summary>
        /// Set property to default value
        /// </summary>
        initial,
        /// <summary>
        /// Inherits property from parent element
        /// </summary>
        inherit,
        /// <summary>
        /// Align as subscript
        /// </summary>
        sub,
        /// <summary>
        /// Align as superscript
        /// </summary>
        super,
        /// <summary>
        /// Align with top
        /// </summary>
        top,
        /// <summary>
        /// Align with font top
        /// </summary>
        textTop,
        /// <summary>
        /// Align in middle with baseline
        /// </summary>
        middle,
        /// <summary>
        /// Align with bottom
        /// </summary>
        bottom,
        /// <summary>
        /// Align with font bottom
        /// </summary>
        textBottom,
    }
}
