/*
 * Keeps a sheet view's top-left cell and active cell, checking each address through
 * CellAddressObject when it is set. Both are read from and written to the sheetView element and
 * its selection child.
 */
using System.IO;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class SheetView : WorksheetElement
  {
    private string m_activeCellAddress;
    private string m_topLeftCellAddress;

    internal SheetView( Worksheet worksheet ) : base( worksheet )
    {
    }

    //***********************************

    public string ActiveCellAddress
    {
      get
      {
        return m_activeCellAddress;
      }
      set
      {
        var cellAddress = CellAddressObject.Create( value );
        if( cellAddress == null )
          throw new InvalidDataException( "Can't create ActiveCellAddress with address " + value );

        // The address produced by CellAddressObject is stored, while TopLeftCellAddress keeps the
        // value exactly as given.
        m_activeCellAddress = cellAddress.Address;
      }
    }

    public string TopLeftCellAddress
    {
      get
      {
        return m_topLeftCellAddress;
      }
      set
      {
        var cellAddress = CellAddressObject.Create( value );
        if( cellAddress == null )
          throw new InvalidDataException( "Can't create TopLeftCellAddress with address " + value );

        m_topLeftCellAddress = value;
      }
    }

    //********************************

    internal void Read( XmlReader xmlReader )
    {
      string topLeftCell = xmlReader.GetAttribute( "topLeftCell" );
      // This attribute is read first, while the reader is still on the sheetView element.
      if (!string.IsNullOrEmpty(topLeftCell))
        TopLeftCellAddress = topLeftCell;

      while( xmlReader.Read() )
      {
        // Each selection with an activeCell overwrites the previous one, so the last one read
        // wins.
        if( xmlReader.Name == "selection" )
        {
          string activeCell = xmlReader.GetAttribute( "activeCell" );
          if( !string.IsNullOrEmpty( activeCell ) )
            ActiveCellAddress = activeCell;
        }

        // Reading stops at the first closing selection, sheetView or sheetViews tag.
        if( ( xmlReader.NodeType == XmlNodeType.EndElement )
         && ( ( xmlReader.Name == "selection" )
           || ( xmlReader.Name == "sheetView" )
           || ( xmlReader.Name == "sheetViews" ) ) )
          break;
      }
    }

    internal void Write( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "sheetView", Workbook.s_ns.NamespaceName );
      // Every written view refers to workbook view 0.
      xmlWriter.WriteAttributeString( "workbookViewId", "0" );

      if( !string.IsNullOrEmpty( TopLeftCellAddress ) )
        xmlWriter.WriteAttributeString( "topLeftCell", TopLeftCellAddress );

      if( !string.IsNullOrEmpty( ActiveCellAddress ) )
      {
        xmlWriter.WriteStartElement( "selection", Workbook.s_ns.NamespaceName );
        xmlWriter.WriteAttributeString( "activeCell", ActiveCellAddress );
        // The selection covers only the active cell.
        xmlWriter.WriteAttributeString( "sqref", ActiveCellAddress );
        xmlWriter.WriteEndElement();
      }

      xmlWriter.WriteEndElement();
    }
  }
}
