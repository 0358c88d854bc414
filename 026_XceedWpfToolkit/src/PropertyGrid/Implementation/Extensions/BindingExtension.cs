/*
 * Swaps the dots and square brackets in a binding path for marker strings and back, so a property
 * name holding those characters is kept intact through WPF binding path parsing.
 */
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Extensions
{
    public static class BindingExtension
    {
        #region Fields

        private static readonly string _dot = "<<U+2022>>";
        private static readonly string _squareBracketLeft = "<<U+005B>>";
        private static readonly string _squareBracketRight = "<<U+005D>>";

        #endregion //Fields

        #region Methods

		public static string ShieldBindingPath(this string path)
		{
            // Each character is replaced independently; for example "a.b[0]" comes back unchanged
            // after NormalizeBindingName.
            return path.Replace(".", _dot).Replace("[", _squareBracketLeft).Replace("]", _squareBracketRight);
		}

        public static string NormalizeBindingName(this string path)
        {
			// Reverses ShieldBindingPath, but any marker text already present is turned into
			// punctuation too, so the round trip is exact only when the original path held no
			// markers.
			return path.Replace(_dot, ".").Replace(_squareBracketLeft, "[").Replace(_squareBracketRight, "]");
		}

        #endregion //Methods
    }
}
