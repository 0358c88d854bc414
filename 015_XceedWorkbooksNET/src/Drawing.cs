/*
 * Builds and parses one drawing part of a worksheet: the constructor numbers the part from the
 * workbook's shared counter and derives its URI, Write emits the wsDr root with its namespace
 * declarations and then each of the worksheet's pictures, and Read turns each anchor of an
 * existing part into a Picture, adding it only when it embeds an image.
 */
using System;
using System.Xml;
using System.IO.Packaging;
using System.Linq;
using Xceed.Document.NET;

namespace Xceed.Workbooks.NET
{
  internal class Drawing : WorksheetElement
  {
    internal Drawing( Worksheet worksheet )
      : base( worksheet )
    {
      // Pre-increment: the counter is advanced first, so a counter at 0 gives id 1 and the URI
      // /xl/drawings/drawing1.xml.
      this.Id = ++Workbook.DrawingCounter;
      this.UriString = "/xl/drawings/drawing" + this.Id + ".xml";
    }

    internal string UriString
    {
      get;
      set;
    }

    private int Id
    {
      get;
      set;
    }

    internal void Write( Package package, PackagePart drawingPackagePart )
    {
      using( XmlWriter xmlWriter = System.Xml.XmlWriter.Create( new PackagePartStream( drawingPackagePart.GetStream( System.IO.FileMode.Create, System.IO.FileAccess.Write ) ), new XmlWriterSettings { Indent = true, IndentChars = " " } ) )
      {
        xmlWriter.WriteProcessingInstruction( "xml", "version = \"1.0\" encoding = \"UTF-8\" standalone = \"yes\"" );

        xmlWriter.WriteStartElement( "xdr", "wsDr", Workbook.xdr.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "xdr", null, Workbook.xdr.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "r", null, Workbook.r.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "a", null, Workbook.a.NamespaceName );

        foreach( Picture picture in Worksheet.Pictures )
        {
          picture.Write( xmlWriter, package, drawingPackagePart );
        }

        xmlWriter.WriteFullEndElement();
      }
    }

    internal void Read( XmlReader xmlReader, PackagePart drawingPackagePart )
    {
      string imageId = "";

      while( xmlReader.Read() )
      {
        if( ( ( xmlReader.LocalName == "absoluteAnchor" ) || ( xmlReader.LocalName == "oneCellAnchor" ) || ( xmlReader.LocalName == "twoCellAnchor" ) ) )
        {
          Picture picture = new Picture( Worksheet, null, false );
          // Picture.Read consumes the anchor up to its end tag and returns the blip's embed id, or
          // an empty string when the anchor embeds no image.
          imageId = picture.Read( xmlReader );

          if( imageId != "" )
          {
            var imagePart = drawingPackagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image" ).Where( ( PackageRelationship id ) => id.Id == imageId ).First();
            // The relationship target is relative to the drawing part; its first two characters
            // are dropped, so a target of ../media/image1.png becomes /xl/media/image1.png.
            picture.Uri = "/xl" + imagePart.TargetUri.OriginalString.Substring( 2 );
            Worksheet.Pictures.Add( picture );
          }
        }
      }
    }
  }
}
