using System;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
    public class TitleFormatting
    {
        private XElement _rPr;
        private AxisTitleStrikeThrough? _strikethrough;
        private Color? _highlight;
        private double? _size;
        private Color? _fontColor;
        private AxisTitleUnderlineStyle? _underlineStyle;
        private Color? _underlineColor;
        private Font _fontFamily;
        private double? _characterSpacing;
        private AxisTitleCapitalization? _capitalization;
        private float? _script;

        /// <summary>
        /// Create a new instance of Formatting
        /// </summary>
        public TitleFormatting()
        {
            Licenser.VerifyLicense();

            _rPr = new XElement(XName.Get("rPr", Document.a.NamespaceName));
        }

        /// <summary>
        /// Get or set the value indicating font style: Bold.
        /// </summary>
        public bool? Bold { get; set; }

        /// <summary>
        /// Get or set the value indicating the font style: Italic.
        /// </summary>
        public bool? Italic { get; set; }

        /// <summary>
        /// Get or set the value indicating font style: StrikeThrough.
        /// </summary>
        public AxisTitleStrikeThrough? StrikeThrough
        {
            get { return _strikethrough; }
            set { _strikethrough = value; }
        }

        /// <summary>
        /// Get or set the value indicating font size.
        /// </summary>
        public double? Size
        {
            get { return _size; }
            set
            {
                // Values not on a half-point step are rounded to a whole number, so 10.5 is kept
                // while 10.3 becomes 10. A null value gets past this check and then fails the
                // range test below, so setting null throws.
                if (((value * 2) - (int)(value * 2)) != 0)
                {
                    if(value != null)
                        value = Math.Round((double)value);
                }

                // Zero is ignored without an error, and the size set before stays in place.
                if (value == 0)
                    return;

                // Only values above 0 and below 1639 are stored.
                if (value > 0 && value < 1639)
                    _size = value;
                else
                    throw new ArgumentException("Size", "Value must be in the range 0 - 1638");
            }
        }

        /// <summary>
        /// Get or set the value indicating font style: Script.
        /// </summary>
        public float? Script
        {
            get { return _script; }
            set { _script = value; }
        }

        /// <summary>
        /// Get or set the value indicating space between characters.
        /// </summary>
        public double? CharacterSpacing
        {
            get { return _characterSpacing; }
            set
            {
                // Only multiples of 0.05 pass, since value*20 must be whole. For example, 1.5
                // gives 30 and is accepted. A null value fails this test and throws the
                // decimal-precision message.
                if (((value*20) - (int) (value*20)) == 0)
                {
                    // Values must be above 0 and below 200, so 0 itself is rejected here.
                    if (value > 0 && value < 200)
                        _characterSpacing = value;
                    else
                        throw new ArgumentException("CharacterSpacing ", "Value must be in the range: 0 - 200");
                }else
                {
                    throw new ArgumentException("CharacterSpacing ", "Value must be either a whole or acurate to one decimal, examples: 32, 32.1, 32.2, 32.9");
                }
            }
        }

        /// <summary>
        /// Get or set the value of the font Color.
        /// </summary>
        public Color? FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }

        /// <summary>
        /// Get or set the value indicating highlight.
        /// </summary>
        public Color? Highlight
        {
            get { return _highlight; }
            set { _highlight = value; }
        }

        /// <summary>
        /// Get or set the value indicating underline style.
        /// </summary>
        public AxisTitleUnderlineStyle? UnderlineStyle
        {
            get { return _underlineStyle; }
            set { _underlineStyle = value; }
        }

        /// <summary>
        /// Get or set the value of the underline Color.
        /// </summary>
        public Color? UnderlineColor
        {
            get { return _underlineColor; }
            set { _underlineColor = value; }
        }

        /// <summary>
        /// Get or set the value of the capitalization style.
        /// </summary>
        public AxisTitleCapitalization? Capitalization
        {
            get { return _capitalization; }
            set { _capitalization = value; }
        }

        /// <summary>
        /// Get or set the value indicating whether the underline color matches the text color.
        /// </summary>
        public bool? SameUnderlineAndTextColor { get; set; }

        /// <summary>
        /// Get or set the value indicating whether the underline style matches the text style.
        /// </summary>
        public bool? SameUnderlineAndTextStyle { get; set; }

        /// <summary>
        /// Get or set the value of the FontFamily.
        /// </summary>
        public Font FontFamily
        {
            get { return _fontFamily; }
            set { _fontFamily = value; }
        }

        /// <summary>
        /// Gets the Xml representation for this TitleFormatting.
        /// </summary>
        internal XElement Xml
        {
            get
            {
                // The element is rebuilt on every read, so reading this property twice never piles
                // up duplicate attributes or children.
                _rPr = new XElement(XName.Get("rPr", Document.a.NamespaceName));

                if (_characterSpacing != null)
                {
                    // Spacing is written at 100 times the stored value, so 1.5 becomes 150.
                    _rPr.Add(new XAttribute(XName.Get("spc"), ((Double)_characterSpacing * 100)));
                }

                if (_capitalization != null)
                {
                    _rPr.Add(new XAttribute(XName.Get("cap"), _capitalization.ToString()));
                }

                if (_script != null)
                {
                    // The baseline is written as twice the Script value.
                    _rPr.Add(new XAttribute(XName.Get("baseline"), _script * 2));
                }
               
                if (_fontFamily != null)
                {
                    _rPr.Add(new XElement(XName.Get("latin", Document.a.NamespaceName), 
                        new XAttribute(XName.Get("typeface"), _fontFamily.Name)));
                    _rPr.Add(new XElement(XName.Get("cs", Document.a.NamespaceName), 
                        new XAttribute(XName.Get("typeface"), _fontFamily.Name)));
                }

                // A false Bold writes nothing, just as null does. The same is true of Italic
                // below.
                if (Bold != null)
                {
                    if (Bold.Value)
                    {
                        _rPr.Add(new XAttribute(XName.Get("b"), Bold.Value));
                    }
                }

                if (Italic != null)
                {
                    if (Italic.Value)
                    {
                        _rPr.Add(new XAttribute(XName.Get("i"), Italic.Value));
                    }
                }

                // This block changes the object itself: it drops any underline colour and turns a
                // missing or none underline into sng. Those changes remain for later reads and
                // later property gets.
                if (SameUnderlineAndTextColor != null)
                {
                    if (SameUnderlineAndTextColor.Value)
                    {
                        if(_underlineColor != null)
                            _underlineColor = null;
                        if (_underlineStyle ==null ||_underlineStyle == AxisTitleUnderlineStyle.none)
                        {
                            _underlineStyle = AxisTitleUnderlineStyle.sng;
                            _rPr.SetAttributeValue(XName.Get("u"), _underlineStyle.ToString());
                        }

                        // Elements are placed with AddFirst, so whichever is added last comes
                        // first in the output, except uFill, which goes after uLnTx. The final order
                        // is solidFill, highlight, uLnTx, uFill or uFillTx, then latin and cs. Changing the order of these blocks
                        // changes the order of the child elements.
                        _rPr.AddFirst(new XElement(XName.Get("uFillTx", Document.a.NamespaceName)));
                    }
                }

                if (SameUnderlineAndTextStyle != null)
                {
                    if (SameUnderlineAndTextStyle.Value)
                    {
                        // As with the colour flag, this sets the stored underline style to sng
                        // when it is missing or none.
                        if (_underlineStyle ==null || _underlineStyle == AxisTitleUnderlineStyle.none)
                        {
                            _underlineStyle = AxisTitleUnderlineStyle.sng;
                            _rPr.SetAttributeValue(XName.Get("u"), _underlineStyle.ToString());
                        }

                        _rPr.AddFirst(new XElement(XName.Get("uLnTx", Document.a.NamespaceName)));
                    }
                }

                // This is written again after the flag blocks, so the attribute carries any style
                // they changed.
                if (_underlineStyle != null)
                {
                    _rPr.SetAttributeValue(XName.Get("u"), _underlineStyle.ToString());
                }

                // Because SameUnderlineAndTextColor cleared _underlineColor earlier, uFill is only
                // written when that flag is not true.
                if (_underlineColor != null)
                {
                    // An underline colour needs a visible underline, so a missing or none style is
                    // turned into sng and stored on the object.
                    if (_underlineStyle ==null || _underlineStyle == AxisTitleUnderlineStyle.none)
                    {
                        _underlineStyle = AxisTitleUnderlineStyle.sng;
                        _rPr.SetAttributeValue(XName.Get("u"), _underlineStyle.ToString());
                    }

                    var uFill = new XElement(XName.Get("uFill", Document.a.NamespaceName),
                        new XElement(XName.Get("solidFill", Document.a.NamespaceName),
                            new XElement(XName.Get("srgbClr", Document.a.NamespaceName),
                                new XAttribute(XName.Get("val"), ((Color)_underlineColor).ToHex()))));
                    var uLnTx = _rPr.Element(XName.Get("uLnTx", Document.a.NamespaceName));
                    if (uLnTx != null)
                        uLnTx.AddAfterSelf(uFill);
                    else
                        _rPr.AddFirst(uFill);
                }

                if (_strikethrough != null)
                {
                    _rPr.Add(new XAttribute(XName.Get("strike"), _strikethrough.ToString()));
                }

                if (_size != null)
                {
                    // The size is written at 100 times the stored value, so 12 becomes "1200" and
                    // 10.5 becomes "1050".
                    _rPr.Add(new XAttribute(XName.Get("sz"), (_size * 100).ToString()));
                }

                if (_highlight != null)
                {
                    _rPr.AddFirst(new XElement(XName.Get("highlight", Document.a.NamespaceName),
                        new XElement(XName.Get("srgbClr", Document.a.NamespaceName), 
                            new XAttribute(XName.Get("val"), _highlight.Value.ToHex()))));
                }

                if (_fontColor != null)
                {
                    _rPr.AddFirst(new XElement(XName.Get("solidFill", Document.a.NamespaceName),
                        new XElement(XName.Get("srgbClr", Document.a.NamespaceName),
                            new XAttribute(XName.Get("val"), _fontColor.Value.ToHex()))));
                }
                return _rPr;
            }
        }
    }
}
