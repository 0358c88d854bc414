/*
 * Builds one image entry from a reader positioned on an Image element. The height and width
 * attributes are parsed as invariant integers, the type attribute becomes the MIME type, and the
 * element text becomes the image URI.
 */
using System;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace OpenSearch.Osdd
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="Instantiated via reflection when parsing an OSDD.")]
    public class Image
    {
        private int height;
        private int width;
        private string mimetype = "";
        private Uri uri;

        internal Image(XmlReader reader)
        {
            // When an attribute is absent its field stays 0. Int32.Parse throws FormatException on
            // non-numeric text.
            if (reader["height"] != null)
            {
                height = Int32.Parse(reader["height"], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
            }

            if (reader["width"] != null)
            {
                width = Int32.Parse(reader["width"], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
            }

            // Null when the element has no type attribute, replacing the "" default.
            mimetype = reader["type"];
            // ReadString consumes the element text. The Uri constructor throws on empty or
            // relative text.
            uri = new Uri(reader.ReadString());
        }

        public int Height { get { return height; } }
        public int Width { get { return width; } }
        public string MimeType { get { return mimetype; } }
        public Uri Uri { get { return uri; } }
    }
}
