/*
 * Wraps a cx:layoutPr element that controls what a box-and-whisker series draws. Four visibility
 * flags are stored as "1" or "0" attributes on cx:visibility, and the quartile method is stored on
 * cx:statistics. The public constructor builds a standalone element with defaults, while the
 * internal one wraps an existing element so every setter edits it in place. Getters fall back to a
 * default when an element is missing, and setters then do nothing.
 */
namespace Xceed.Document.NET
{
    using System;
    using System.Xml.Linq;

    public class BoxWhiskerLayoutProperties
    {
        /// <summary>
        /// The wrapped element, which BoxWhiskerSeries.LayoutProperties appends to the series
        /// element.
        /// </summary>
        public XElement Xml { get; private set; }
        
        /// <summary>
        /// Determines whether to show mean line in box and whisker chart
        /// </summary>
        public bool ShowMeanLine
        {
            get
            {
                // Only the exact text "1" counts as true, so a missing attribute, a missing
                // visibility element or the text "true" all read as false.
                return GetVisibilityAttribute("meanLine") == "1";
            }
            set
            {
                SetVisibilityAttribute("meanLine", value);
            }
        }
        
        /// <summary>
        /// Determines whether to show mean marker in box and whisker chart
        /// </summary>
        public bool ShowMeanMarker
        {
            get
            {
                return GetVisibilityAttribute("meanMarker") == "1";
            }
            set
            {
                SetVisibilityAttribute("meanMarker", value);
            }
        }
        
        /// <summary>
        /// Determines whether to show nonoutliers in box and whisker chart
        /// </summary>
        public bool ShowNonOutliers
        {
            get
            {
                return GetVisibilityAttribute("nonoutliers") == "1";
            }
            set
            {
                SetVisibilityAttribute("nonoutliers", value);
            }
        }
        
        /// <summary>
        /// Determines whether to show outliers in box and whisker chart
        /// </summary>
        public bool ShowOutliers
        {
            get
            {
                return GetVisibilityAttribute("outliers") == "1";
            }
            set
            {
                SetVisibilityAttribute("outliers", value);
            }
        }
        
        /// <summary>
        /// Gets or sets the quartile method for calculations
        /// </summary>
        public string QuartileMethod
        {
            get
            {
                // Falls back to "exclusive", the same value the default constructor writes, when
                // statistics or its attribute is missing.
                return Xml.Element(Document.cx + "statistics")?.Attribute("quartileMethod")?.Value ?? "exclusive";
            }
            set
            {
                // Without a statistics element the value is discarded rather than creating one.
                var statisticsElement = Xml.Element(Document.cx + "statistics");
                if (statisticsElement != null)
                {
                    statisticsElement.SetAttributeValue("quartileMethod", value);
                }
            }
        }

        /// <summary>
        /// Defaults show the mean marker and outliers, hide the mean line and non-outliers, and use
        /// exclusive quartiles.
        /// </summary>
        public BoxWhiskerLayoutProperties()
        {
            Xml = new XElement(Document.cx + "layoutPr",
                new XElement(Document.cx + "visibility",
                    new XAttribute("meanLine", "0"),
                    new XAttribute("meanMarker", "1"),
                    new XAttribute("nonoutliers", "0"),
                    new XAttribute("outliers", "1")
                ),
                new XElement(Document.cx + "statistics",
                    new XAttribute("quartileMethod", "exclusive")
                )
            );
        }

        internal BoxWhiskerLayoutProperties(XElement xml)
        {
            // Keeps the given reference, so a null here makes every getter and setter throw
            // NullReferenceException.
            Xml = xml;
        }
        
        private string GetVisibilityAttribute(string attributeName)
        {
            return Xml.Element(Document.cx + "visibility")?.Attribute(attributeName)?.Value;
        }
        
        /// <summary>
        /// Writes "1" or "0"; SetAttributeValue adds or replaces the attribute, but a missing
        /// visibility element is not created.
        /// </summary>
        private void SetVisibilityAttribute(string attributeName, bool value)
        {
            var visibilityElement = Xml.Element(Document.cx + "visibility");
            if (visibilityElement != null)
            {
                visibilityElement.SetAttributeValue(attributeName, value ? "1" : "0");
            }
        }
    }
}
