/*
 * Wraps a chart text-properties element (cx:txPr) holding drawing-namespace body, list-style and
 * paragraph children. All reading and writing of settings is inherited; this class only supplies
 * the root element. The parameterless constructor builds a fresh default element, and the internal
 * constructor wraps an element parsed from an existing part.
 */
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
    public class ExtTextProperties : TextPropertiesBase
    {
        /// <summary>
        /// Creates a new ExtTextProperties object with default cx:txPr XML.
        /// </summary>
        public ExtTextProperties()
        {
            this.Xml = CreateTextPropertiesXml();
        }

        /// <summary>
        /// Internal constructor for parsing.
        /// </summary>
        internal ExtTextProperties( XElement xml ) : base( xml )
        {
            this.Xml = xml;
        }

        protected override XElement CreateTextPropertiesXml()
        {
            // The template preloads centered anchoring and alignment, ellipsis vertical overflow,
            // square wrap, zero insets and an empty defRPr, so inherited getters return values
            // before any setter runs.
            return XElement.Parse( string.Format( @"<cx:txPr xmlns:cx=""{0}"" xmlns:a=""{1}"">
            <a:bodyPr spcFirstLastPara=""1"" vertOverflow=""ellipsis"" horzOverflow=""overflow"" wrap=""square"" lIns=""0"" tIns=""0"" rIns=""0"" bIns=""0"" anchor=""ctr"" anchorCtr=""1""/>
            <a:lstStyle/>
            <a:p>
              <a:pPr algn=""ctr"" rtl=""0"">
              <a:defRPr/>
            </a:pPr>
            </a:p>
          </cx:txPr>", Document.cx.NamespaceName, Document.a.NamespaceName ) );
        }
    }
}
