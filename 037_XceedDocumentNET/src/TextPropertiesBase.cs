/*
 * Exposes drawing-text settings as nullable properties that read and write attributes on the
 * element held in Xml. Body settings live on its bodyPr child, character settings and the fill
 * colour on p/pPr/defRPr, and the language on p/endParaRPr. Getters walk to their element without
 * creating anything and return null when an element, an attribute or a recognized value is
 * missing. Setters first create any missing element on the path, then write the attribute, or
 * remove it when given null. Derived types supply the root, either by wrapping existing XML or
 * through CreateTextPropertiesXml, and every setter needs Xml to be assigned.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Holds no state besides Xml; each property works directly on that element, so a change
    /// applies in place to it and to any tree that contains it.
    /// </summary>
    public abstract class TextPropertiesBase
    {
        #region Body Properties

        /// <summary>
        /// rot holds an integer count of 1/60000 degree, so rot="5400000" reads as 90.0 and setting
        /// 45.5 writes 2730000. The int cast truncates toward zero, so 0.00001 writes 0. A
        /// non-integer rot reads as null.
        /// </summary>
        public double? Rotation
        {
            get
            {
                var bodyPr = this.GetBodyPrElement();
                if(bodyPr?.Attribute( "rot" ) is XAttribute rotAttr && int.TryParse( rotAttr.Value, out int rot ) )
                    return rot / 60000.0;

                return null;
            }
            set
            {
                // Called before the null check, so even clearing the value creates an empty bodyPr
                // when none exists.
                var bodyPr = this.GetOrCreateBodyPrElement();
                if( value.HasValue )
                {
                    int rotValue = ( int )( value.Value * 60000.0 );
                    bodyPr.SetAttributeValue( "rot", rotValue.ToString() );
                }
                else
                {
                    bodyPr.Attribute( "rot" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Only the exact text "1" reads as true; any other present value, including "true", reads
        /// as false. The setter writes only "1" or "0".
        /// </summary>
        public bool? SpaceFirstLastParagraph
        {
            get
            {
                var bodyPr = this.GetBodyPrElement();
                if( bodyPr?.Attribute( "spcFirstLastPara" ) is XAttribute attr )
                    return attr.Value == "1";

                return null;
            }
            set
            {
                var bodyPr = this.GetOrCreateBodyPrElement();
                if( value.HasValue )
                {
                    bodyPr.SetAttributeValue( "spcFirstLastPara", value.Value ? "1" : "0" );
                }
                else
                {
                    bodyPr.Attribute( "spcFirstLastPara" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Attribute text outside the three handled codes reads as null, the same as a missing
        /// attribute, so null from the getter does not prove the attribute is absent.
        /// </summary>
        public VerticalOverflowType? VerticalOverflow
        {
            get
            {
                var bodyPr = this.GetBodyPrElement();
                if( bodyPr?.Attribute( "vertOverflow" ) is XAttribute attr )
                {
                    switch( attr.Value )
                    {
                        case "overflow": return VerticalOverflowType.Overflow;
                        case "clip": return VerticalOverflowType.Clip;
                        case "ellipsis": return VerticalOverflowType.Ellipsis;
                    }
                }

                return null;
            }
            set
            {
                var bodyPr = this.GetOrCreateBodyPrElement();
                if( value.HasValue )
                {
                    string valStr;
                    switch( value.Value )
                    {
                        case VerticalOverflowType.Overflow: valStr = "overflow"; break;
                        case VerticalOverflowType.Clip: valStr = "clip"; break;
                        case VerticalOverflowType.Ellipsis: valStr = "ellipsis"; break;
                        // Any value not matched above, such as an integer cast to the enum, is
                        // written as overflow.
                        default: valStr = "overflow"; break;
                    }
                    bodyPr.SetAttributeValue( "vertOverflow", valStr );
                }
                else
                {
                    bodyPr.Attribute( "vertOverflow" )?.Remove();
                }
            }
        }

        /// <summary>
        /// The six handled codes are text orientations (horizontal, rotated, stacked and
        /// script-specific vertical forms); top, center or bottom placement is read and written by
        /// Anchor instead.
        /// </summary>
        public TextVerticalType? VerticalAlignment
        {
            get
            {
                var bodyPr = this.GetBodyPrElement();
                if( bodyPr?.Attribute( "vert" ) is XAttribute attr )
                {
                    switch( attr.Value )
                    {
                        case "horz": return TextVerticalType.Horizontal;
                        case "vert": return TextVerticalType.Vertical;
                        case "vert270": return TextVerticalType.Vertical270;
                        case "wordArtVert": return TextVerticalType.WordArtVertical;
                        case "eaVert": return TextVerticalType.EastAsianVertical;
                        case "mongolianVert": return TextVerticalType.MongolianVertical;
                    }
                }

                return null;
            }
            set
            {
                var bodyPr = this.GetOrCreateBodyPrElement();
                if( value.HasValue )
                {
                    string valStr;
                    switch( value.Value )
                    {
                        case TextVerticalType.Horizontal: valStr = "horz"; break;
                        case TextVerticalType.Vertical: valStr = "vert"; break;
                        case TextVerticalType.Vertical270: valStr = "vert270"; break;
                        case TextVerticalType.WordArtVertical: valStr = "wordArtVert"; break;
                        case TextVerticalType.EastAsianVertical: valStr = "eaVert"; break;
                        case TextVerticalType.MongolianVertical: valStr = "mongolianVert"; break;
                        // Unmatched enum values fall back to horz rather than clearing the
                        // attribute; pass null to clear.
                        default: valStr = "horz"; break;
                    }
                    bodyPr.SetAttributeValue( "vert", valStr );
                }
                else
                {
                    bodyPr.Attribute( "vert" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Only none and square are recognized on read; the setter uses square as its fallback for
        /// unmatched enum values.
        /// </summary>
        public TextWrapType? Wrap
        {
            get
            {
                var bodyPr = this.GetBodyPrElement();
                if( bodyPr?.Attribute( "wrap" ) is XAttribute attr )
                {
                    switch( attr.Value )
                    {
                        case "none": return TextWrapType.None;
                        case "square": return TextWrapType.Square;
                    }
                }

                return null;
            }
            set
            {
                var bodyPr = this.GetOrCreateBodyPrElement();
                if( value.HasValue )
                {
                    string valStr;
                    switch( value.Value )
                    {
                        case TextWrapType.None: valStr = "none"; break;
                        case TextWrapType.Square: valStr = "square"; break;
                        default: valStr = "square"; break;
                    }
                    bodyPr.SetAttributeValue( "wrap", valStr );
                }
                else
                {
                    bodyPr.Attribute( "wrap" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Reads the one- to four-letter anchor codes; unmatched enum values are written as ctr,
        /// the same anchor ExtTextProperties puts in its default template.
        /// </summary>
        public TextAnchorType? Anchor
        {
            get
            {
                var bodyPr = this.GetBodyPrElement();
                if( bodyPr?.Attribute( "anchor" ) is XAttribute attr )
                {
                    switch( attr.Value )
                    {
                        case "t": return TextAnchorType.Top;
                        case "ctr": return TextAnchorType.Center;
                        case "b": return TextAnchorType.Bottom;
                        case "just": return TextAnchorType.Justified;
                        case "dist": return TextAnchorType.Distributed;
                    }
                }

                return null;
            }
            set
            {
                var bodyPr = this.GetOrCreateBodyPrElement();
                if( value.HasValue )
                {
                    string valStr;
                    switch( value.Value )
                    {
                        case TextAnchorType.Top: valStr = "t"; break;
                        case TextAnchorType.Center: valStr = "ctr"; break;
                        case TextAnchorType.Bottom: valStr = "b"; break;
                        case TextAnchorType.Justified: valStr = "just"; break;
                        case TextAnchorType.Distributed: valStr = "dist"; break;
                        default: valStr = "ctr"; break;
                    }
                    bodyPr.SetAttributeValue( "anchor", valStr );
                }
                else
                {
                    bodyPr.Attribute( "anchor" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Uses the same "1"/"0" encoding as SpaceFirstLastParagraph, so values such as "true" read
        /// as false.
        /// </summary>
        public bool? AnchorCenter
        {
            get
            {
                var bodyPr = this.GetBodyPrElement();
                if( bodyPr?.Attribute( "anchorCtr" ) is XAttribute attr )
                    return attr.Value == "1";

                return null;
            }
            set
            {
                var bodyPr = this.GetOrCreateBodyPrElement();
                if( value.HasValue )
                {
                    bodyPr.SetAttributeValue( "anchorCtr", value.Value ? "1" : "0" );
                }
                else
                {
                    bodyPr.Attribute( "anchorCtr" )?.Remove();
                }
            }
        }

        #endregion Body Properties

        #region Run Properties (from defRPr)

        /// <summary>
        /// sz holds hundredths of a point, so sz="1050" reads as 10.5. The setter multiplies by 100
        /// and truncates, so 10.257 writes 1025; a non-integer sz reads as null.
        /// </summary>
        public double? FontSize
        {
            get
            {
                var defRPr = this.GetDefRPrElement();
                if( defRPr?.Attribute( "sz" ) is XAttribute attr && int.TryParse( attr.Value, out int sz ) )
                    return sz / 100.0;

                return null;
            }
            set
            {
                // defRPr sits three levels under the root; the helper creates p, pPr and defRPr as
                // needed, even when the value is null.
                var defRPr = this.GetOrCreateDefRPrElement();
                if( value.HasValue )
                {
                    int szValue = ( int )( value.Value * 100.0 );
                    defRPr.SetAttributeValue( "sz", szValue.ToString() );
                }
                else
                {
                    defRPr.Attribute( "sz" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Same "1"/"0" encoding as the body flags; the attribute sits on defRPr, so it applies to
        /// the paragraph's default run properties only.
        /// </summary>
        public bool? Bold
        {
            get
            {
                var defRPr = this.GetDefRPrElement();
                if( defRPr?.Attribute( "b" ) is XAttribute attr )
                    return attr.Value == "1";

                return null;
            }
            set
            {
                var defRPr = this.GetOrCreateDefRPrElement();
                if( value.HasValue )
                {
                    defRPr.SetAttributeValue( "b", value.Value ? "1" : "0" );
                }
                else
                {
                    defRPr.Attribute( "b" )?.Remove();
                }
            }
        }

        public bool? Italic
        {
            get
            {
                var defRPr = this.GetDefRPrElement();
                if( defRPr?.Attribute( "i" ) is XAttribute attr )
                    return attr.Value == "1";

                return null;
            }
            set
            {
                var defRPr = this.GetOrCreateDefRPrElement();
                if( value.HasValue )
                {
                    defRPr.SetAttributeValue( "i", value.Value ? "1" : "0" );
                }
                else
                {
                    defRPr.Attribute( "i" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Both "dash" and "dashed" read as Dashed, but the setter writes "dash" for Dashed, so
        /// reading then writing back can change the stored text.
        /// </summary>
        public UnderlineType? Underline
        {
            get
            {
                var defRPr = this.GetDefRPrElement();
                if( defRPr?.Attribute( "u" ) is XAttribute attr )
                {
                    switch( attr.Value )
                    {
                        case "none": return UnderlineType.None;
                        case "sng": return UnderlineType.Single;
                        case "dbl": return UnderlineType.Double;
                        case "heavy": return UnderlineType.Heavy;
                        case "dotted": return UnderlineType.Dotted;
                        case "dash": return UnderlineType.Dashed;
                        case "dashed": return UnderlineType.Dashed;
                        case "dotDash": return UnderlineType.DotDash;
                        case "dotDotDash": return UnderlineType.DotDotDash;
                        case "wavy": return UnderlineType.Wavy;
                    }
                }

                return null;
            }
            set
            {
                var defRPr = this.GetOrCreateDefRPrElement();
                if( value.HasValue )
                {
                    string valStr;
                    switch( value.Value )
                    {
                        case UnderlineType.None: valStr = "none"; break;
                        case UnderlineType.Single: valStr = "sng"; break;
                        case UnderlineType.Double: valStr = "dbl"; break;
                        case UnderlineType.Heavy: valStr = "heavy"; break;
                        case UnderlineType.Dotted: valStr = "dotted"; break;
                        case UnderlineType.Dashed: valStr = "dash"; break;
                        case UnderlineType.DotDash: valStr = "dotDash"; break;
                        case UnderlineType.DotDotDash: valStr = "dotDotDash"; break;
                        case UnderlineType.Wavy: valStr = "wavy"; break;
                        // Unmatched enum values write none, which turns underlining off explicitly
                        // rather than removing the attribute; only null removes it.
                        default: valStr = "none"; break;
                    }
                    defRPr.SetAttributeValue( "u", valStr );
                }
                else
                {
                    defRPr.Attribute( "u" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Recognizes three strike codes; any other text reads as null, and unmatched enum values
        /// are written as noStrike.
        /// </summary>
        public StrikeThroughType? StrikeThrough
        {
            get
            {
                var defRPr = this.GetDefRPrElement();
                if( defRPr?.Attribute( "strike" ) is XAttribute attr )
                {
                    switch( attr.Value )
                    {
                        case "noStrike": return StrikeThroughType.NoStrike;
                        case "sngStrike": return StrikeThroughType.SingleStrike;
                        case "dblStrike": return StrikeThroughType.DoubleStrike;
                    }
                }

                return null;
            }
            set
            {
                var defRPr = this.GetOrCreateDefRPrElement();
                if( value.HasValue )
                {
                    string valStr;
                    switch( value.Value )
                    {
                        case StrikeThroughType.NoStrike: valStr = "noStrike"; break;
                        case StrikeThroughType.SingleStrike: valStr = "sngStrike"; break;
                        case StrikeThroughType.DoubleStrike: valStr = "dblStrike"; break;
                        default: valStr = "noStrike"; break;
                    }
                    defRPr.SetAttributeValue( "strike", valStr );
                }
                else
                {
                    defRPr.Attribute( "strike" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Uses the same hundredths scaling and truncation as FontSize: kern="1200" reads as 12.0
        /// and setting 12.345 writes 1234.
        /// </summary>
        public double? Kerning
        {
            get
            {
                var defRPr = this.GetDefRPrElement();
                if( defRPr?.Attribute( "kern" ) is XAttribute attr && int.TryParse( attr.Value, out int kern ) )
                    return kern / 100.0;

                return null;
            }
            set
            {
                var defRPr = this.GetOrCreateDefRPrElement();
                if( value.HasValue )
                {
                    int kernValue = ( int )( value.Value * 100.0 );
                    defRPr.SetAttributeValue( "kern", kernValue.ToString() );
                }
                else
                {
                    defRPr.Attribute( "kern" )?.Remove();
                }
            }
        }

        /// <summary>
        /// Unlike FontSize and Kerning, the integer is stored and returned unscaled, so callers
        /// must supply the value in the attribute's own units.
        /// </summary>
        public int? Baseline
        {
            get
            {
                var defRPr = this.GetDefRPrElement();
                if( defRPr?.Attribute( "baseline" ) is XAttribute attr && int.TryParse( attr.Value, out int baseline ) )
                    return baseline;

                return null;
            }
            set
            {
                var defRPr = this.GetOrCreateDefRPrElement();
                if( value.HasValue )
                {
                    defRPr.SetAttributeValue( "baseline", value.Value.ToString() );
                }
                else
                {
                    defRPr.Attribute( "baseline" )?.Remove();
                }
            }
        }

        #endregion Run Properties (from defRPr)

        #region Text Color (from defRPr)

        /// <summary>
        /// Reads only a solidFill holding an srgbClr; any other fill kind, or a solidFill with a
        /// different colour child, reads as null even though the text may still be coloured.
        /// </summary>
        public Xceed.Drawing.Color? TextColor
        {
            get
            {
                var defRPr = this.GetDefRPrElement();
                if( defRPr == null )
                    return null;

                // Try to find fill element
                var solidFill = defRPr.Element( XName.Get( "solidFill", Document.a.NamespaceName ) );
                if( solidFill != null )
                {
                    var srgbClr = solidFill.Element( XName.Get( "srgbClr", Document.a.NamespaceName ) );
                    if( srgbClr != null )
                    {
                        var val = srgbClr.Attribute( "val" )?.Value;
                        if( !string.IsNullOrEmpty( val ) )
                        {
                            // Any # characters are removed before the remaining hex text goes to
                            // Color.Parse.
                            return Xceed.Drawing.Color.Parse( val!.Replace( "#", "" ) );
                        }
                    }
                }

                return null;
            }
            set
            {
                var defRPr = this.GetOrCreateDefRPrElement();

                // A run's properties hold at most one fill, so every existing fill of any of these
                // kinds is removed first. Setting null therefore leaves defRPr with no fill
                // element at all, and still creates defRPr if it was missing.
                string[] fillNames = { "noFill", "solidFill", "gradFill", "blipFill", "pattFill", "grpFill" };
                foreach( var fillName in fillNames )
                {
                    defRPr.Elements( XName.Get( fillName, Document.a.NamespaceName ) ).Remove();
                }

                if( value.HasValue )
                {
                    var solidFill = new XElement(
                        XName.Get( "solidFill", Document.a.NamespaceName ),
                        new XElement(
                            XName.Get( "srgbClr", Document.a.NamespaceName ),
                            new XAttribute( "val", value.Value.ToHex() )
                        )
                    );
                    // Placed through InsertRunPropertyChild rather than Add, so solidFill lands
                    // after ln and before elements such as latin or ea that come later in schema
                    // order.
                    InsertRunPropertyChild( defRPr, solidFill );
                }
            }
        }

        #endregion Text Color (from defRPr)

        #region End Paragraph Run Properties

        /// <summary>
        /// Stored on endParaRPr rather than defRPr. The setter treats an empty string like null and
        /// removes lang, so after any set the attribute is either non-empty or absent.
        /// </summary>
        public string? Language
        {
            get
            {
                var endParaRPr = this.GetEndParaRPrElement();
                return endParaRPr?.Attribute( "lang" )?.Value;
            }
            set
            {
                var endParaRPr = this.GetOrCreateEndParaRPrElement();
                if( !string.IsNullOrEmpty( value ) )
                {
                    endParaRPr.SetAttributeValue( "lang", value );
                }
                else
                {
                    endParaRPr.Attribute( "lang" )?.Remove();
                }
            }
        }

        #endregion End Paragraph Run Properties

        /// <summary>
        /// Root element every helper navigates from. Getters tolerate null and return null, but
        /// setters dereference it with ! and so need it assigned first.
        /// </summary>
        internal XElement? Xml { get; set; }

        /// <summary>
        /// Protected constructor for derived classes.
        /// </summary>
        protected TextPropertiesBase() { }

        /// <summary>
        /// Constructor used when wrapping an existing text properties element.
        /// </summary>
        protected TextPropertiesBase( XElement xml )
        {
            this.Xml = xml;
        }

        /// <summary>
        /// Builds the default root element; each derived class chooses its element name and
        /// namespaces, and ExtTextProperties calls this from its parameterless constructor.
        /// </summary>
        protected abstract XElement CreateTextPropertiesXml();

        #region Helpers

        /// <summary>
        /// Looks only at direct children of the root, so a bodyPr nested deeper is not found and a
        /// setter would add a new one.
        /// </summary>
        private XElement? GetBodyPrElement()
        {
            return this.Xml?.Element( XName.Get( "bodyPr", Document.a.NamespaceName ) );
        }

        private XElement GetOrCreateBodyPrElement()
        {
            var bodyPr = this.GetBodyPrElement();
            if( bodyPr == null )
            {
                bodyPr = new XElement( XName.Get( "bodyPr", Document.a.NamespaceName ) );
                // Added as the first child, since bodyPr comes before lstStyle and p in a text
                // body.
                this.Xml!.AddFirst( bodyPr );
            }
            return bodyPr;
        }

        private XElement? GetDefRPrElement()
        {
            // Element returns the first match, so only the first paragraph's defaults are read; a
            // missing p, pPr or defRPr yields null.
            var pPr = this.Xml?.Element( XName.Get( "p", Document.a.NamespaceName ) )?.Element( XName.Get( "pPr", Document.a.NamespaceName ) );
            return pPr?.Element( XName.Get( "defRPr", Document.a.NamespaceName ) );
        }

        private XElement GetOrCreateDefRPrElement()
        {
            // Works on the first p, matching GetDefRPrElement, so getters and setters always
            // address the same paragraph.
            var pElement = this.Xml!.Element( XName.Get( "p", Document.a.NamespaceName ) );
            if( pElement == null )
            {
                pElement = new XElement( XName.Get( "p", Document.a.NamespaceName ) );
                // A new p is appended after whatever the root already holds, keeping it behind
                // bodyPr and lstStyle.
                this.Xml.Add( pElement );
            }

            var pPr = pElement.Element( XName.Get( "pPr", Document.a.NamespaceName ) );
            if( pPr == null )
            {
                pPr = new XElement( XName.Get( "pPr", Document.a.NamespaceName ) );
                // pPr goes first in p, ahead of any runs and endParaRPr.
                pElement.AddFirst( pPr );
            }

            var defRPr = pPr.Element( XName.Get( "defRPr", Document.a.NamespaceName ) );
            if( defRPr == null )
            {
                defRPr = new XElement( XName.Get( "defRPr", Document.a.NamespaceName ) );
                // Appended, so a new defRPr follows any children pPr already has.
                pPr.Add( defRPr );
            }
            return defRPr;
        }

        /// <summary>
        /// Looks for endParaRPr as a direct child of the first p and returns null if either is
        /// missing.
        /// </summary>
        private XElement? GetEndParaRPrElement()
        {
            return this.Xml?.Element( XName.Get( "p", Document.a.NamespaceName ) )?.Element( XName.Get( "endParaRPr", Document.a.NamespaceName ) );
        }

        private XElement GetOrCreateEndParaRPrElement()
        {
            var pElement = this.Xml!.Element( XName.Get( "p", Document.a.NamespaceName ) );
            if( pElement == null )
            {
                pElement = new XElement( XName.Get( "p", Document.a.NamespaceName ) );
                this.Xml.Add( pElement );
            }

            var endParaRPr = pElement.Element( XName.Get( "endParaRPr", Document.a.NamespaceName ) );
            if( endParaRPr == null )
            {
                endParaRPr = new XElement( XName.Get( "endParaRPr", Document.a.NamespaceName ) );
                // Appended at the end of p, the position endParaRPr takes after any runs.
                pElement.Add( endParaRPr );
            }
            return endParaRPr;
        }

        /// <summary>
        /// Schema order of the children a run property element may hold; InsertRunPropertyChild
        /// compares positions in this list to place a new child.
        /// </summary>
        private static readonly string[] RunPropertyOrder = new string[]
        {
            "ln", "noFill", "solidFill", "gradFill", "blipFill", "pattFill", "grpFill",
            "effectLst", "effectDag", "highlight", "uLnTx", "uLn", "uFillTx", "uFill",
            "latin", "ea", "cs", "sym", "hlinkClick", "hlinkMouseOver", "rtl", "extLst"
        };

        /// <summary>
        /// Inserts child before the first existing element whose listed position is greater than
        /// its own, otherwise appends. Example: with children ln and latin, inserting solidFill
        /// (position 2) stops at latin (position 14) and lands between them. A child whose name is
        /// not listed gets -1 and is appended, and unlisted existing elements, also -1, are never
        /// chosen as the insertion point.
        /// </summary>
        internal static void InsertRunPropertyChild( XElement rPr, XElement child )
        {
            int childOrderIndex = Array.IndexOf( RunPropertyOrder, child.Name.LocalName );

            XElement? insertBefore = null;
            foreach( var existing in rPr.Elements() )
            {
                int existingOrderIndex = Array.IndexOf( RunPropertyOrder, existing.Name.LocalName );
                // The childOrderIndex check keeps an unlisted child from stopping at the first
                // listed element it meets.
                if( childOrderIndex >= 0 && existingOrderIndex > childOrderIndex )
                {
                    insertBefore = existing;
                    break;
                }
            }

            // No later-ordered sibling was found, so appending keeps the order valid for listed
            // names.
            if( insertBefore != null )
            {
                insertBefore.AddBeforeSelf( child );
            }
            else
            {
                rPr.Add( child );
            }
        }

        #endregion Helpers
    }
}
