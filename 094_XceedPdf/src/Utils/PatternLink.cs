/*
 * Pairs a Brush with a Pattern so that Equals(Brush) can match a brush against the stored pair.
 */
using Xceed.Drawing;

namespace Xceed.Pdf.Utils
{

    internal class PatternLink
    {
        private Brush _brush;
        private Pattern _pattern;

        internal PatternLink()
            : this(null, null)
        {
        }

        internal PatternLink(Brush brush, Pattern pattern)
        {
            _brush = brush;
            _pattern = pattern;
        }

        internal Brush Brush {
            get {
                return _brush;
            }
            set {
                _brush = value;
            }
        }

        internal Pattern Pattern {
            get {
                return _pattern;
            }
            set {
                _pattern = value;
            }
        }

        /// <summary>
        /// The match is by reference: it succeeds only for the very same Brush object and fails
        /// while no pattern is stored. The object casts keep any overloaded == on Brush out of the
        /// test.
        /// </summary>
        internal bool Equals(Brush brush)
        {
            if (_pattern == null) {
                return false;
            }
            if ((object)brush == null) {
                return false;
            }
            if ((object)brush != (object)_brush) {
                return false;
            }
            return true;
        }
    } //Class
}     //Namespace
