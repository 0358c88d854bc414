/*
 * Holds the two clientData flags of a drawing anchor, both true by default: Read sets a flag only
 * when its attribute is present, and Write emits an attribute only for a flag that is false, so
 * the default state writes a bare clientData element.
 */
using System;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  // This class could be expended.

  // § MS-XLSX : Part 4 : 5.7 DrawingML - SpreadsheetDrawing : 5.7.3.1 
  // This <xdr:clientData> element specifies the anchoring properties for the drawing object on the sheet.
  public class DrawingClientData
  {
    internal DrawingClientData()
    {
      LocksWithSheet = true;
      PrintsWithSheet = true;
    }

    public bool LocksWithSheet
    {
      get;
      set;
    }

    public bool PrintsWithSheet
    {
      get;
      set;
    }

    internal bool IsEmpty()
    {
      // Returns false only when both flags keep their default true, that is when Write has no
      // attribute to emit.
      if( ( LocksWithSheet == true ) && ( PrintsWithSheet == true ) )
        return false;
      return true;
    }

    internal void Read( XmlReader xmlReader )
    {
      string locksAttribute = xmlReader.GetAttribute( "fLocksWithSheet" );
      if( string.IsNullOrEmpty( locksAttribute ) == false )
      {
        // Only the exact text "1" counts as true; any other non-empty value, such as "0" or
        // "true", sets the flag false.
        UInt16 value = ( locksAttribute == "1" ? UInt16.Parse( "1" ) : UInt16.Parse( "0" ) );
        LocksWithSheet = ( value == 0 ? false : true );
      }

      string printsAttribute = xmlReader.GetAttribute( "fPrintsWithSheet" );
      if( String.IsNullOrEmpty( printsAttribute ) == false )
      {
        UInt16 value = ( printsAttribute == "1" ? UInt16.Parse( "1" ) : UInt16.Parse( "0" ) );
        PrintsWithSheet = ( value == 0 ? false : true );
      }
    }

    internal void Write( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "clientData", Workbook.xdr.NamespaceName );

      if( IsEmpty() == true )
      {
        if( LocksWithSheet != true )
          xmlWriter.WriteAttributeString( "fLocksWithSheet", "0" );

        if( PrintsWithSheet != true )
          xmlWriter.WriteAttributeString( "fPrintsWithSheet", "0" );
      }

      xmlWriter.WriteEndElement();
    }

    internal DrawingClientData Clone()
    {
      // Both flags are bool values, so the copy shares nothing with the original.
      DrawingClientData copy = new DrawingClientData()
      {
        LocksWithSheet = this.LocksWithSheet,
        PrintsWithSheet = this.PrintsWithSheet
      };

      return copy;
    }
  }
}
