/*
 * Turns the text of a SyndicationRight element into one of four enum values and back into a
 * lowercase string. Matching ignores case, and unrecognized or missing text falls back to open.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace OpenSearch.Osdd
{
    public class SyndicationRights
    {
        /// <summary>
        /// open is both the field default and the value used when no SyndicationRight element is
        /// present.
        /// </summary>
        private EnumSyndicationRight right = EnumSyndicationRight.open;

        internal SyndicationRights()
        {
            right = EnumSyndicationRight.open;
        }

        internal SyndicationRights(XmlReader reader)
        {
            // ReadString consumes the element text. Empty text reaches the default branch and
            // becomes open.
            string right = reader.ReadString();
            // Upper-casing makes "Private", "PRIVATE" and "private" all map to privte.
            switch (right.ToUpperInvariant())
            {
                case "OPEN":
                    this.right = EnumSyndicationRight.open;
                    break;
                case "LIMITED":
                    this.right = EnumSyndicationRight.limited;
                    break;
                case "PRIVATE":
                    this.right = EnumSyndicationRight.privte;
                    break;
                case "CLOSED":
                    this.right = EnumSyndicationRight.closed;
                    break;
                default:
                    this.right = EnumSyndicationRight.open;
                    break;
            }
        }

        /// <summary>
        /// Gives the lowercase word for each of the four values, so parsing "LIMITED" and printing
        /// yields "limited". Other values produce "unknown".
        /// </summary>
        public override string ToString()
        {
            switch (right)
            {
                case EnumSyndicationRight.open:
                    return "open";
                case EnumSyndicationRight.limited:
                    return "limited";
                case EnumSyndicationRight.privte:
                    return "private";
                case EnumSyndicationRight.closed:
                    return "closed";
                default:
                    return "unknown";
            }
        }
    }
}
