/*
 * Wraps one DrawingML text run element (a:r) and reads and writes its text and run properties
 * directly on that XML, so there is no separate state to keep in sync. Each formatting property
 * follows the same pattern. The getter reads one attribute of a:rPr and returns null when it is
 * absent or unparseable. The setter creates a:rPr, placed before a:t, only when a value is given,
 * and otherwise updates the attribute. Setting null removes the attribute and drops a:rPr once it
 * has no attributes or children left. The public constructor builds a detached run with default
 * formatting, and the internal one wraps an element already in a tree, which is how ChartText
 * reads its runs.
 */
using System.Xml.Linq;
using System;
using System.Collections.Generic;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Represents a text run with formatting within chart text
    /// </summary>
    public class FormattedTextRun
    {
        /// <summary>
        /// The underlying XElement
        /// </summary>
        internal XElement Xml { get; set; }

        /// <summary>
        /// Gets or sets the text content of this run
        /// </summary>
        public string Text
        {
            // Returns null when Xml is null or the run has no a:t child, and an empty string when
            // a:t exists but is empty.
            get => Xml?.Element(Document.a + "t")?.Value;
            set
            {
                // Unlike the getter, the setter dereferences Xml without a null check, so it needs
                // a wrapped element.
                var tElement = Xml.Element(Document.a + "t");
                // Setting null on a run without a:t changes nothing, and a non-null value appends
                // a:t at the end, after any existing a:rPr.
                if (tElement == null && value != null)
                {
                    tElement = new XElement(Document.a + "t", value);
                    Xml.Add(tElement);
                }
                else if (tElement != null)
                {
                    // Clearing the text deletes the a:t element itself rather than leaving an
                    // empty one, so the getter then returns null, not an empty string.
                    if (value == null)
                    {
                        tElement.Remove();
                    }
                    else
                    {
                        tElement.Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the language of the text
        /// </summary>
        public string Language
        {
            // Reads the lang attribute of a:rPr and returns null if either the element or the
            // attribute is missing.
            get => Xml?.Element(Document.a + "rPr")?.Attribute("lang")?.Value;
            set
            {
                var rPrElement = Xml.Element(Document.a + "rPr");
                // Null and the empty string are treated alike: neither creates a:rPr, and both
                // remove an existing lang attribute.
                if (rPrElement == null && !string.IsNullOrEmpty(value))
                {
                    rPrElement = new XElement(Document.a + "rPr");
                    rPrElement.SetAttributeValue("lang", value);
                    // Insert before a:t if it exists, otherwise add at the end
                    var tElement = Xml.Element(Document.a + "t");
                    // In a DrawingML run, a:rPr must come before a:t, so a new properties element
                    // is placed in front of the text.
                    if (tElement != null)
                    {
                        tElement.AddBeforeSelf(rPrElement);
                    }
                    else
                    {
                        Xml.Add(rPrElement);
                    }
                }
                else if (rPrElement != null)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        // Only the lang attribute goes, and a:rPr is kept while any other
                        // formatting attribute or child remains.
                        rPrElement.Attribute("lang")?.Remove();
                        // If no attributes left, remove rPr entirely
                        if (!rPrElement.HasAttributes && !rPrElement.HasElements)
                        {
                            rPrElement.Remove();
                        }
                    }
                    else
                    {
                        rPrElement.SetAttributeValue("lang", value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the font size in points
        /// </summary>
        public double? FontSize
        {
            get
            {
                // The sz attribute holds hundredths of a point, so "1400" reads as 14.0. A
                // non-integer value such as "14.5" fails int.TryParse, and the getter returns
                // null.
                var rPrElement = Xml?.Element(Document.a + "rPr");
                var sz = rPrElement?.Attribute("sz")?.Value;
                if (sz != null && int.TryParse(sz, out int szValue))
                {
                    return szValue / 100.0;
                }
                return null;
            }
            set
            {
                var rPrElement = Xml.Element(Document.a + "rPr");
                if (rPrElement == null && value.HasValue)
                {
                    rPrElement = new XElement(Document.a + "rPr");
                    // Convert points to 1/100th of a point
                    var sz = (int)(value.Value * 100);
                    rPrElement.SetAttributeValue("sz", sz.ToString());
                    // Insert before a:t if exists
                    var tElement = Xml.Element(Document.a + "t");
                    if (tElement != null)
                    {
                        tElement.AddBeforeSelf(rPrElement);
                    }
                    else
                    {
                        Xml.Add(rPrElement);
                    }
                }
                else if (rPrElement != null)
                {
                    if (value.HasValue)
                    {
                        // Uses the same point-to-hundredths conversion as when a:rPr is first
                        // created, so 12 pt is written as "1200".
                        var sz = (int)(value.Value * 100);
                        rPrElement.SetAttributeValue("sz", sz.ToString());
                    }
                    else
                    {
                        // Removing sz leaves a:rPr in place while other attributes such as lang or
                        // b remain, so clearing the size keeps the rest of the formatting.
                        rPrElement.Attribute("sz")?.Remove();
                        if (!rPrElement.HasAttributes && !rPrElement.HasElements)
                            rPrElement.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the text is bold
        /// </summary>
        public bool? Bold
        {
            get
            {
                var rPrElement = Xml?.Element(Document.a + "rPr");
                var b = rPrElement?.Attribute("b")?.Value;
                // Only the exact value "1" reads as true, and any other present value, such as
                // "0", reads as false. A missing attribute gives null, meaning inherited rather
                // than explicitly off.
                return b == null ? (bool?)null : b == "1";
            }
            set
            {
                var rPrElement = Xml.Element(Document.a + "rPr");
                if (rPrElement == null && value.HasValue)
                {
                    rPrElement = new XElement(Document.a + "rPr");
                    // Writes "1" or "0", the two values the getter distinguishes, so a value
                    // round-trips unchanged.
                    rPrElement.SetAttributeValue("b", value.Value ? "1" : "0");
                    var tElement = Xml.Element(Document.a + "t");
                    if (tElement != null)
                    {
                        tElement.AddBeforeSelf(rPrElement);
                    }
                    else
                    {
                        Xml.Add(rPrElement);
                    }
                }
                else if (rPrElement != null)
                {
                    if (value.HasValue)
                    {
                        rPrElement.SetAttributeValue("b", value.Value ? "1" : "0");
                    }
                    else
                    {
                        rPrElement.Attribute("b")?.Remove();
                        if (!rPrElement.HasAttributes && !rPrElement.HasElements)
                            rPrElement.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the text is italic
        /// </summary>
        public bool? Italic
        {
            get
            {
                var rPrElement = Xml?.Element(Document.a + "rPr");
                var i = rPrElement?.Attribute("i")?.Value;
                // Follows the Bold rule: "1" is true, any other present value is false, and a
                // missing attribute is null.
                return i == null ? (bool?)null : i == "1";
            }
            set
            {
                var rPrElement = Xml.Element(Document.a + "rPr");
                if (rPrElement == null && value.HasValue)
                {
                    rPrElement = new XElement(Document.a + "rPr");
                    rPrElement.SetAttributeValue("i", value.Value ? "1" : "0");
                    var tElement = Xml.Element(Document.a + "t");
                    if (tElement != null)
                    {
                        tElement.AddBeforeSelf(rPrElement);
                    }
                    else
                    {
                        Xml.Add(rPrElement);
                    }
                }
                else if (rPrElement != null)
                {
                    if (value.HasValue)
                    {
                        rPrElement.SetAttributeValue("i", value.Value ? "1" : "0");
                    }
                    else
                    {
                        rPrElement.Attribute("i")?.Remove();
                        if (!rPrElement.HasAttributes && !rPrElement.HasElements)
                            rPrElement.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the underline type
        /// </summary>
        public UnderlineType? Underline
        {
            get
            {
                var rPrElement = Xml?.Element(Document.a + "rPr");
                var u = rPrElement?.Attribute("u")?.Value;
                // Parses the attribute by enum member name, ignoring case. A value that matches no
                // UnderlineType member yields null rather than an exception.
                if (u != null && Enum.TryParse(u, true, out UnderlineType type))
                    return type;
                return null;
            }
            set
            {
                var rPrElement = Xml.Element(Document.a + "rPr");
                if (rPrElement == null && value.HasValue)
                {
                    rPrElement = new XElement(Document.a + "rPr");
                    // Calling ToString on the nullable writes the enum member name. Because the
                    // getter ignores case, the value reads back as the same member.
                    rPrElement.SetAttributeValue("u", value.ToString());
                    var tElement = Xml.Element(Document.a + "t");
                    if (tElement != null)
                    {
                        tElement.AddBeforeSelf(rPrElement);
                    }
                    else
                    {
                        Xml.Add(rPrElement);
                    }
                }
                else if (rPrElement != null)
                {
                    if (value.HasValue)
                    {
                        rPrElement.SetAttributeValue("u", value.ToString());
                    }
                    else
                    {
                        rPrElement.Attribute("u")?.Remove();
                        if (!rPrElement.HasAttributes && !rPrElement.HasElements)
                            rPrElement.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the strikethrough type
        /// </summary>
        public StrikeThroughType? StrikeThrough
        {
            get
            {
                var rPrElement = Xml?.Element(Document.a + "rPr");
                var strike = rPrElement?.Attribute("strike")?.Value;
                // Case-insensitive parse of the strike attribute against StrikeThroughType names,
                // with null for unknown values.
                if (strike != null && Enum.TryParse(strike, true, out StrikeThroughType type))
                    return type;
                return null;
            }
            set
            {
                var rPrElement = Xml.Element(Document.a + "rPr");
                if (rPrElement == null && value.HasValue)
                {
                    rPrElement = new XElement(Document.a + "rPr");
                    // Stores the enum member name, which the case-insensitive getter maps back to
                    // the same member.
                    rPrElement.SetAttributeValue("strike", value.ToString());
                    var tElement = Xml.Element(Document.a + "t");
                    if (tElement != null)
                    {
                        tElement.AddBeforeSelf(rPrElement);
                    }
                    else
                    {
                        Xml.Add(rPrElement);
                    }
                }
                else if (rPrElement != null)
                {
                    if (value.HasValue)
                    {
                        rPrElement.SetAttributeValue("strike", value.ToString());
                    }
                    else
                    {
                        rPrElement.Attribute("strike")?.Remove();
                        if (!rPrElement.HasAttributes && !rPrElement.HasElements)
                            rPrElement.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the baseline offset of the text
        /// </summary>
        public int? Baseline
        {
            get
            {
                var rPrElement = Xml?.Element(Document.a + "rPr");
                var baseline = rPrElement?.Attribute("baseline")?.Value;
                // Unlike FontSize, the baseline integer is returned exactly as stored, with no
                // scaling.
                if (baseline != null && int.TryParse(baseline, out int val))
                    return val;
                return null;
            }
            set
            {
                var rPrElement = Xml.Element(Document.a + "rPr");
                if (rPrElement == null && value.HasValue)
                {
                    rPrElement = new XElement(Document.a + "rPr");
                    // Writes the integer unchanged, so a value of 30 is stored as "30".
                    rPrElement.SetAttributeValue("baseline", value.Value.ToString());
                    var tElement = Xml.Element(Document.a + "t");
                    if (tElement != null)
                    {
                        tElement.AddBeforeSelf(rPrElement);
                    }
                    else
                    {
                        Xml.Add(rPrElement);
                    }
                }
                else if (rPrElement != null)
                {
                    if (value.HasValue)
                    {
                        rPrElement.SetAttributeValue("baseline", value.Value.ToString());
                    }
                    else
                    {
                        rPrElement.Attribute("baseline")?.Remove();
                        if (!rPrElement.HasAttributes && !rPrElement.HasElements)
                            rPrElement.Remove();
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the given element without copying it, so every property setter edits that element
        /// in place within its existing tree.
        /// </summary>
        internal FormattedTextRun(XElement xml)
        {
            Xml = xml;
        }

        /// <summary>
        /// Builds a detached a:r that belongs to no document until its Xml is added somewhere, as
        /// the ChartText.Text setter does with pElement.Add(run.Xml).
        /// </summary>
        public FormattedTextRun()
        {
            Xml = CreateFormattedTextRunXml();
        }

        private XElement GetRPrElement()
        {
            // Returns null when the run has no a:rPr, in the same way the property setters check
            // for it.
            return Xml.Element(Document.a + "rPr");
        }

        private XElement GetOrCreateRPrElement()
        {
            // Returns an existing a:rPr unchanged and creates one only when none exists, so
            // calling it repeatedly never duplicates the element.
            var rPrElement = GetRPrElement();
            if (rPrElement == null)
            {
                rPrElement = new XElement(Document.a + "rPr");
                // Insert before a:t if it exists, otherwise add at the end
                var tElement = Xml.Element(Document.a + "t");
                if (tElement != null)
                {
                    // Keeps a:rPr ahead of a:t, the same placement the property setters use.
                    tElement.AddBeforeSelf(rPrElement);
                }
                else
                {
                    Xml.Add(rPrElement);
                }
            }
            return rPrElement;
        }

        private static XElement CreateFormattedTextRunXml()
        {
            // Sets lang to "en-US", sz to "1400" (14 pt), b and i to "0", u to "none", strike to
            // "noStrike" and baseline to "0", with the text "Chart Title". The language is fixed
            // here rather than taken from the current culture as in ChartText's default XML.
            return new XElement(Document.a + "r",
                new XElement(Document.a + "rPr",
                    new XAttribute("lang", "en-US"),
                    new XAttribute("sz", "1400"),
                    new XAttribute("b", "0"),
                    new XAttribute("i", "0"),
                    new XAttribute("u", "none"),
                    new XAttribute("strike", "noStrike"),
                    new XAttribute("baseline", "0")
                ),
                new XElement(Document.a + "t", "Chart Title")
            );
        }
    }
}
