/*
 * Holds one worksheet's drawing part and moves its pictures and charts between the package and the
 * worksheet's Pictures list. Write rebuilds the whole part from the current Pictures list. Each
 * picture writes its own anchor inside one root element. The stored relationships are written only
 * after all pictures are done. Read walks an existing part and creates a picture for each anchor.
 * It keeps a picture only when the image or chart relationship it names exists on that part.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using Xceed.Document.NET;

namespace Xceed.Workbooks.NET
{
  internal class Drawing : WorksheetElement
  {
    public Drawing( Worksheet worksheet )
      : base( worksheet )
    {
      // Pre-incrementing the workbook counter makes ids start at 1 and differ between drawings of
      // the same workbook: the first drawing created gets 1 and /xl/drawings/drawing1.xml, the
      // next gets drawing2.xml.
      this.Id = ++this.Workbook.DrawingCounter;
      this.UriString = "/xl/drawings/drawing" + this.Id + ".xml";
      m_relationshipsData = new List<DrawingRelationshipData>();
    }

    internal List<DrawingRelationshipData> RelationshipsData
    {
      get
      {
        return m_relationshipsData;
      }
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
      // FileMode.Create replaces whatever the part held before, so the output reflects only the
      // pictures written below.
      PackagePartStream writeStream = new PackagePartStream( drawingPackagePart.GetStream( FileMode.Create, FileAccess.Write ) );

      XmlWriterSettings xmlSettings = new XmlWriterSettings();
      xmlSettings.Indent = true;
      xmlSettings.IndentChars = " ";

      using( XmlWriter xmlWriter = XmlWriter.Create( writeStream, xmlSettings ) )
      {
        xmlWriter.WriteProcessingInstruction( "xml", "version = \"1.0\" encoding = \"UTF-8\" standalone = \"yes\"" );
        // The explicit xmlns attributes declare the xdr, r and a prefixes on the root, so the
        // anchors that pictures write inside it can use those prefixes.
        xmlWriter.WriteStartElement( "xdr", "wsDr", Workbook.xdr.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "xdr", null, Workbook.xdr.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "r", null, Workbook.r.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "a", null, Workbook.a.NamespaceName );

        foreach( Picture picture in this.Worksheet.Pictures )
        {
          picture.Write( xmlWriter, package, drawingPackagePart );
        }

        // WriteFullEndElement closes the root after every anchor and keeps an explicit end tag
        // even when there are no pictures.
        xmlWriter.WriteFullEndElement();

        // The relationship helper is called only when at least one relationship entry was
        // collected.
        if( this.Worksheet.Drawing.RelationshipsData.Count() > 0 )
        {
          HelperFunctions.WriteRelationships( this.Workbook, drawingPackagePart, this.RelationshipsData );
        }
      }
    }

    /// <summary>
    /// Reads every node to the end of the reader and hands each anchor of any of the three kinds to
    /// a new Picture. The Picture reports the image relationship id it found, or an empty string
    /// when it found none.
    /// </summary>
    internal void Read( XmlReader xmlReader, PackagePart drawingPackagePart )
    {
      string id = "";
      // create a dictionary of image part relationships so we can find them more quickly. 
      Dictionary<string, System.IO.Packaging.PackageRelationship> imagePartLookup = null;
      // Both lookups are built on first need and reused for later anchors, so a part without image
      // anchors never queries its image relationships.
      Dictionary<string, System.IO.Packaging.PackageRelationship> chartPartLookup = null;

      // read the document.
      while( xmlReader.Read() )
      {
        if( ( xmlReader.LocalName == "absoluteAnchor" ) || ( xmlReader.LocalName == "oneCellAnchor" ) || ( xmlReader.LocalName == "twoCellAnchor" ) )
        {
          Picture newPicture = new Picture( this.Worksheet, null, false );
          id = newPicture.Read( xmlReader );
          // A non-empty id marks an image anchor. An id that is not among the part's image
          // relationships leaves the picture out of the worksheet.
          if( id != "" )
          {
            if( imagePartLookup == null )
            {
              imagePartLookup = drawingPackagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image" ).ToDictionary( x => x.Id );
            }

            // We found an image
            System.IO.Packaging.PackageRelationship currentRelationship;
            if( imagePartLookup.TryGetValue( id, out currentRelationship ) )
            {
              newPicture.UriString = currentRelationship.TargetUri.OriginalString;
              // The picture format is derived from the text of the relationship's target URI.
              newPicture.Format = Picture.FormatForString( currentRelationship.TargetUri.OriginalString );
              this.Worksheet.Pictures.Add( newPicture );
            }
          }
          else if( newPicture.HasGraphicFrame )
          {
            if( chartPartLookup == null )
            {
              chartPartLookup = drawingPackagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart" ).ToDictionary( x => x.Id );
            }

            // Only the chart relationship that the anchor's own frame refers to is taken; a frame
            // that refers to no chart of the part is dropped.
            System.IO.Packaging.PackageRelationship currentRelationship;
            if( ( newPicture.ChartRelationshipId != null ) && chartPartLookup.TryGetValue( newPicture.ChartRelationshipId, out currentRelationship ) )
            {
              newPicture.UriString = currentRelationship.TargetUri.OriginalString;
              newPicture.SetNameAndId();
              this.Worksheet.Pictures.Add( newPicture );
            }
          }
        }
      }
    }

    private List<DrawingRelationshipData> m_relationshipsData;
  }
}
