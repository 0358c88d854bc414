/*
 * Hosts one Bubble as the only visual child of an adorner. The adorner sizes itself to whatever
 * the bubble measures to, and arranges the bubble over the full space it is given.
 */
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Provide the bubble to its decendant
    /// </summary>
    public class BubbleAdorner : Adorner
    {
        private Bubble _bubble;

        public BubbleAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            Licenser.VerifyLicense();
        }

        #region Bubble Property

        public Bubble Bubble
        {
            get
            {
                return _bubble;
            }
            set
            {
                // The old bubble is detached before the new one is attached, so the setter never
                // leaves two bubbles as visual children.
                if (_bubble != null)
                    RemoveVisualChild(_bubble);

                _bubble = value;

                if (_bubble != null)
                    AddVisualChild(_bubble);
            }
        }

        #endregion //Bubble Property

        /// <summary>
        /// Reports one child even when no bubble is set, so Bubble must be assigned before the
        /// adorner is measured or rendered.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _bubble;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _bubble.Measure(constraint);
            return _bubble.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _bubble.Arrange(new Rect(new Point(0.0d, 0.0d), finalSize));
            // Returns the bubble's actual size rather than finalSize; that size follows the
            // bubble's animated MaxWidth and MaxHeight.
            return new Size(_bubble.ActualWidth, _bubble.ActualHeight);
        }
    }
}
