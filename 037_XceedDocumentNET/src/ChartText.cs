using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Abstract base class for chart text containers (title, data labels, etc.)
    /// </summary>
    public abstract class TextContainerBase
    {
        /// <summary>
        /// The underlying XElement
        /// </summary>
        internal XElement Xml { get; set; }

        /// <summary>
        /// Gets or sets the plain text content
        /// </summary>
        public abstract string Text { get; set; }

        /// <summary>
        /// Initializes a new instance of the TextContainerBase class
        /// </summary>
        protected TextContainerBase()
        {
        }

        /// <summary>
        /// Derived classes keep a reference to the given element, so changes to Text are written
        /// into that markup.
        /// </summary>
        protected TextContainerBase(XElement xml) => Xml = xml;

        /// <summary>
        /// Creates the XML structure for a chart text container
        /// </summary>
        protected abstract XElement CreateChartTextXml();
    }

    /// <summary>
    /// Represents an extension chart title using the cx namespace
    /// </summary>
    public class ExtensionChartTitle : TextContainerBase
    {
        /// <summary>
        /// Gets or sets the simple text content
        /// </summary>
        public override string Text
        {
            get
            {
                // Reading goes through cx:txData/cx:v. If any level is absent, the result is null.
                return Xml?.Element(Document.cx + "txData")?.Element(Document.cx + "v")?.Value;
            }
            set
            {
                // A null value on a title with no cx:txData leaves the markup untouched instead of
                // adding empty elements.
                var txDataElement = Xml.Element(Document.cx + "txData");
                if (txDataElement == null)
                {
                    if (value != null)
                    {
                        txDataElement = new XElement(Document.cx + "txData");
                        txDataElement.Add(new XElement(Document.cx + "v", value));
                        Xml.Add(txDataElement);
                    }
                    return;
                }
                var vElement = txDataElement.Element(Document.cx + "v");
                if (vElement == null)
                {
                    if (value != null)
                    {
                        txDataElement.Add(new XElement(Document.cx + "v", value));
                    }
                    return;
                }
                // Clearing the text removes cx:v, and also removes cx:txData once that leaves it
                // with no children.
                if (value == null)
                {
                    vElement.Remove();
                    if (!txDataElement.HasElements)
                        txDataElement.Remove();
                }
                else
                {
                    vElement.Value = value;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the ExtensionChartTitle class with default XML
        /// </summary>
        public ExtensionChartTitle()
        {
            Xml = CreateChartTextXml();
        }

        internal ExtensionChartTitle(XElement xml) : base(xml) => Xml = xml;

        protected override XElement CreateChartTextXml()
        {
            // The cx prefix is declared inline so that the parsed element is in the same namespace
            // as Document.cx.
            var xmlString = string.Format(@"<cx:tx xmlns:cx=""{0}"">
              <cx:txData>
                <cx:v>Chart Title</cx:v>
              </cx:txData>
            </cx:tx>", Document.cx.NamespaceName);

            return XElement.Parse(xmlString);
        }
    }

    /// <summary>
    /// Represents a chart title or other text container with basic text content
    /// Used for chartSpace/title elements and other simple text containers
    /// </summary>
    public class ChartText : TextContainerBase
    {
        /// <summary>
        /// Gets or sets the simple text content
        /// </summary>
        public override string Text
        {
            get
            {
                // Only the runs of the first a:p are read. They are joined in document order, and
                // a run with no a:t adds nothing.
                var runElements = Xml?.Element(Document.c + "rich")?.Element(Document.a + "p")?.Elements(Document.a + "r");
                return runElements == null ? null : string.Join("", runElements.Select(r => new FormattedTextRun(r).Text));
            }
            set
            {
                // Setting a value creates c:rich and a:p when they are missing. Setting null never
                // creates them.
                var richElement = Xml.Element(Document.c + "rich");
                if (richElement == null && value != null)
                {
                    richElement = new XElement(Document.c + "rich");
                    Xml.Add(richElement);
                }
                if (richElement != null)
                {
                    var pElement = richElement.Element(Document.a + "p");
                    if (pElement == null && value != null)
                    {
                        pElement = new XElement(Document.a + "p");
                        richElement.Add(pElement);
                    }
                    if (pElement != null)
                    {
                        // Clear existing run elements
                        pElement.Elements(Document.a + "r").Remove();
                        if (value != null)
                        {
                            // Set text by creating a FormattedTextRun and appending its XML
                            var run = new FormattedTextRun { Text = value };
                            pElement.Add(run.Xml);
                        }
                        // Text cleared: remove empty p and rich elements
                        else if (!pElement.HasElements)
                        {
                            pElement.Remove();
                            if (!richElement.HasElements)
                                richElement.Remove();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the text runs within this chart text
        /// </summary>
        public IList<FormattedTextRun> TextRuns { get { return _textRuns.AsReadOnly(); } }

        /// <summary>
        /// Internal list to track formatted text runs
        /// </summary>
        private readonly List<FormattedTextRun> _textRuns = new List<FormattedTextRun>();

        /// <summary>
        /// Initializes a new instance of the ChartText class with default XML
        /// </summary>
        public ChartText()
        {
            // The wrappers in TextRuns share elements with Xml, so formatting changes made through
            // them affect the markup.
            Xml = CreateChartTextXml();
            LoadTextRuns();
        }

        /// <summary>
        /// Constructor for wrapping existing chart text XML
        /// </summary>
        public ChartText(XElement xml) : base(xml)
        {
            Xml = xml;
            // Runs are collected only here. They reflect the a:r elements that exist when the
            // object is constructed.
            LoadTextRuns();
        }

        /// <summary>
        /// Loads all text runs from the XML
        /// </summary>
        private void LoadTextRuns()
        {
            // Clear existing text runs
            _textRuns.Clear();

            // Find all text run elements within the rich text structure
            var textRunElements = Xml?.Element(Document.c + "rich")?.Element(Document.a + "p")?.Elements(Document.a + "r");
            // When the c:rich/a:p path is missing, TextRuns stays empty instead of being null.
            if (textRunElements != null)
            {
                foreach (var runElement in textRunElements)
                {
                    _textRuns.Add(new FormattedTextRun(runElement));
                }
            }
        }

        protected override XElement CreateChartTextXml()
        {
            // Get current culture info for language attribute
            var currentCulture = System.Globalization.CultureInfo.CurrentCulture;
            // The run language is taken from the current culture at creation time, so the same
            // code can produce different lang values on different machines.
            var langCode = currentCulture != null ? currentCulture.Name : "en-US";

            // Both prefixes are declared inline so that parsing resolves them to Document.c and
            // Document.a. Paragraph defaults sit in a:defRPr, and the run itself carries only
            // lang.
            var xmlString = string.Format(@"<c:tx xmlns:c=""{0}"" xmlns:a=""{1}"">
              <c:rich>
                <a:bodyPr rot=""0"" spcFirstLastPara=""1"" vertOverflow=""ellipsis"" vert=""horz"" wrap=""square"" anchor=""ctr"" anchorCtr=""1""/>
                <a:lstStyle/>
                <a:p>
                  <a:pPr algn=""l"">
                    <a:defRPr sz=""1400"" b=""0"" i=""0"" u=""none"" strike=""noStrike"" kern=""1200"" spc=""0"" baseline=""0"">
                      <a:solidFill>
                        <a:schemeClr val=""tx1"">
                          <a:lumMod val=""65000""/>
                          <a:lumOff val=""35000""/>
                        </a:schemeClr>
                      </a:solidFill>
                      <a:latin typeface=""+mn-lt""/>
                      <a:ea typeface=""+mn-ea""/>
                      <a:cs typeface=""+mn-cs""/>
                    </a:defRPr>
                  </a:pPr>
                  <a:r>
                    <a:rPr lang=""{2}""/>
                    <a:t>Chart Title</a:t>
                  </a:r>
                </a:p>
              </c:rich>
            </c:tx>", Document.c.NamespaceName, Document.a.NamespaceName, langCode);

            return XElement.Parse(xmlString);
        }
    }
}
