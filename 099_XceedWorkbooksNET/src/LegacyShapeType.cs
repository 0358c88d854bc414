/*
 * Writes the shared shapetype element, which LegacyDrawing.Write emits once before the shapes. Its
 * id matches the "#_x0000_t202" type attribute that each LegacyShape writes, linking every shape
 * to this one set of coordinate size, path, stroke and path settings. All values are fixed
 * constants.
 */
using System.Xml;

namespace Xceed.Workbooks.NET
{
  internal class LegacyShapeType
  {
    private const string Coordsize = "21600,21600";
    private const string Spt = "202";
    private const string Path = "m,l,21600r21600,l21600,xe";

    internal LegacyShapeType()
    {

    }

    /// <summary>
    /// Elements are in the v namespace, while the spt and connecttype attributes are in the o
    /// namespace.
    /// </summary>
    internal void Write( XmlWriter xmlWriter )
    {
      //Write the shapetype element
      xmlWriter.WriteStartElement( "shapetype", Workbook.v.NamespaceName );

      xmlWriter.WriteAttributeString( "id", "_x0000_t202" );
      xmlWriter.WriteAttributeString( "coordsize", Coordsize );
      xmlWriter.WriteAttributeString( "spt", Workbook.o.NamespaceName, Spt );
      xmlWriter.WriteAttributeString( "path", Path );

      xmlWriter.WriteStartElement( "stroke", Workbook.v.NamespaceName );
      xmlWriter.WriteAttributeString( "joinstyle", "miter" );
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement( "path", Workbook.v.NamespaceName );
      xmlWriter.WriteAttributeString( "gradientshapeok", "t" );
      xmlWriter.WriteAttributeString( "connecttype", Workbook.o.NamespaceName, "rect" );
      xmlWriter.WriteEndElement();

      xmlWriter.WriteEndElement();
    }
  }
}
