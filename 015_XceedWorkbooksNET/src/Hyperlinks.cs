/*
 * Keeps a worksheet's hyperlinks in insertion order and moves them into and out of the sheet's
 * XML. The three Add overloads funnel into the one taking two cell addresses. A row and column
 * pair becomes an address, and an address plus lengths yields a bottom-right address. Read builds
 * each hyperlink from its element and resolves its relationship id against the worksheet package
 * part's hyperlink relationships to get the destination. Write emits the collection back, and
 * Clone copies every hyperlink onto another worksheet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Drawing;

namespace Xceed.Workbooks.NET
{

  public class HyperlinkCollection : WorksheetElement, IEnumerable<Hyperlink>
  {
    private readonly List<Hyperlink> m_hyperlinks = new List<Hyperlink>();

    internal HyperlinkCollection( Worksheet worksheet )
      : base( worksheet )
    {

    }

    public int Count
    {
      get
      {
        return m_hyperlinks.Count;
      }
    }

    public Hyperlink this[int hyperlinkId]
    {
      get
      {
        // The index is a position in insertion order; an out-of-range position throws from
        // ElementAt.
        return m_hyperlinks.ElementAt( hyperlinkId );
      }
    }

    public Hyperlink Add( string destinationLocation, string cellAdress, int hyperlinkRowLength = 1, int hyperlinkColumnLength = 1, string textToDisplay = null, string tooltip = null )
    {
      CellAddressObject cellAddressObject = CellAddressObject.Create( cellAdress );

      if( cellAddressObject != null )
      {
        // The far corner is the start plus the length minus one on each axis. With the default
        // lengths of 1 it equals the start cell, and lengths of 2 rows and 3 columns give RowId +
        // 1 and ColumnId + 2. A zero or negative length throws.
        if( hyperlinkRowLength > 0 && hyperlinkColumnLength > 0 )
          return Add( destinationLocation, cellAdress, HelperFunctions.CreateCellAddress( cellAddressObject.RowId + hyperlinkRowLength - 1, cellAddressObject.ColumnId + hyperlinkColumnLength - 1 ), textToDisplay, tooltip );
        else
          throw new Exception( "The hyperlink length is invalid." );
      }
      else
        throw new Exception( "The cell address you have entered is invalid." );
    }

    public Hyperlink Add( string destinationLocation, int topLeftRowId, int topLeffColumnId, int hyperlinkRowLength = 1, int hyperlinkColumnLength = 1, string textToDisplay = null, string tooltip = null )
    {
      string cellAddress = HelperFunctions.CreateCellAddress( topLeftRowId, topLeffColumnId );
      // A null address from HelperFunctions.CreateCellAddress is reported as an invalid cell index
      // and throws.
      if( cellAddress != null )
        return Add( destinationLocation, cellAddress, hyperlinkRowLength, hyperlinkColumnLength, textToDisplay, tooltip );
      else
        throw new Exception( "The cell index you have entered is invalid." );
    }

    public Hyperlink Add( string destinationLocation, string topLeftCellAddress, string bottomRightCellAddress, string textToDisplay = null, string tooltip = null )
    {
      CellAddressObject topLeftCellAddressObject = CellAddressObject.Create( topLeftCellAddress );
      CellAddressObject bottomRightCellAddressObject = CellAddressObject.Create( bottomRightCellAddress );

      // Both addresses must parse; otherwise nothing is added and an exception is thrown.
      if( topLeftCellAddressObject != null && bottomRightCellAddressObject != null )
      {
        //Check the order of the Top Left and Bottom Right of the cell range, we must make sure it always goes Left to Right and Down, or it will mess with the excel file.       
        if( topLeftCellAddressObject.ColumnId >= bottomRightCellAddressObject.ColumnId || topLeftCellAddressObject.RowId >= bottomRightCellAddressObject.RowId )
        {
          CellAddressObject cellAddressObject = topLeftCellAddressObject;
          topLeftCellAddressObject = bottomRightCellAddressObject;
          bottomRightCellAddressObject = cellAddressObject;
        }

        Hyperlink hyperlink = new Hyperlink( Worksheet, destinationLocation, topLeftCellAddress, bottomRightCellAddress, textToDisplay, tooltip );
        m_hyperlinks.Add( hyperlink );

        return hyperlink;
      }
      else
        throw new Exception( "One of your cell address is invalid." );
    }

    internal void Read( System.Xml.XmlReader xmlReader, PackagePart worksheetPackagePart )
    {
      while( xmlReader.Read() )
      {
        if( xmlReader.NodeType == System.Xml.XmlNodeType.Element && xmlReader.Name == "hyperlink" )
        {
          Hyperlink hyperlink = new Hyperlink( Worksheet );
          // Hyperlink.Read returns the relationship id, or null or empty when the element has
          // none, in which case no destination is looked up here.
          string hyperlinkId = hyperlink.Read( xmlReader );

          if( hyperlinkId != "" && hyperlinkId != null )
          {
            // First throws when no hyperlink relationship on the worksheet part carries this id,
            // which aborts the whole read.
            PackageRelationship hyperlinkRelationship = worksheetPackagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink" ).Where( id => id.Id == hyperlinkId ).First();
            hyperlink.DestinationAddress = hyperlinkRelationship.TargetUri.OriginalString;
          }

          if( hyperlink != null )
            m_hyperlinks.Add( hyperlink );
        }

        // Reading stops at the closing hyperlinks tag; if none comes, the loop runs to the end of
        // the reader.
        if( xmlReader.NodeType == System.Xml.XmlNodeType.EndElement && xmlReader.Name == "hyperlinks" )
          break;
      }
    }

    internal void Write( System.Xml.XmlWriter xmlWriter, PackagePart packagePart )
    {
      // The wrapper element is written even when the collection is empty.
      xmlWriter.WriteStartElement( "hyperlinks" );

      foreach( Hyperlink hyperlink in m_hyperlinks )
      {
        hyperlink.Write( xmlWriter, packagePart );
      }

      xmlWriter.WriteEndElement();
    }

    internal HyperlinkCollection Clone( Worksheet worksheet )
    {
      HyperlinkCollection newHyperlinkCollection = new HyperlinkCollection( worksheet );

      foreach( Hyperlink hyperlink in m_hyperlinks )
      {
        newHyperlinkCollection.m_hyperlinks.Add( hyperlink.Clone( worksheet ) );
      }

      return newHyperlinkCollection;
    }

    public IEnumerator<Hyperlink> GetEnumerator()
    {
      return m_hyperlinks.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
