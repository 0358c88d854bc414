/*
 * Holds a DrawingML cell marker: a non-negative column and row id plus an offset inside that cell
 * for each. Offsets are stored as they are set, in EMU when read from a file, and the offset
 * getters convert them into DistanceMesureUnit. Write emits the col, colOff, row and rowOff
 * children in that order, and Read fills them back from a from or to element.
 */
using System;
using System.Xml;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  // § MS-XLSX : Part 4 : 5.7 DrawingML - SpreadsheetDrawing : 5.7.2.26 (CT_Marker)
  internal class DrawingPosition
  {
    /// <summary>
    /// Raw offsets as given to the setters; Write rounds them to whole numbers.
    /// </summary>
    private float m_rowOffSet;
    private float m_colOffSet;

    private int m_rowId;
    private int m_columnId;

    //Constructors
    /// <summary> Initializes a new instance of the DrawingPosition class from a RowId and a ColumnId. </summary>
    internal DrawingPosition( int rowId, int columnId )
    {
      ColumnId = columnId;
      RowId = rowId;
      ColumnOffSet = 0;
      RowOffSet = 0;
      DistanceMesureUnit = Units.Inch;
    }

    /// <summary> Initializes a new instance of the DrawingPosition class from a cellAddress. Row and column offset will be equal to 0. </summary>
    internal DrawingPosition( string cellAddress )
    {
      // A null result means the address could not be parsed, and that is turned into an exception
      // here.
      CellAddressObject cellAddressDecodage = CellAddressObject.Create( cellAddress );

      if( cellAddressDecodage == null )
        throw new Exception( "The cell address you gave is invalid." );

      ColumnId = cellAddressDecodage.ColumnId;
      RowId = cellAddressDecodage.RowId;
      ColumnOffSet = 0;
      RowOffSet = 0;
      DistanceMesureUnit = Units.Inch;
    }

    /// <summary> Initializes a new instance of the DrawingPosition default class from </summary>
    internal DrawingPosition()
    {
      // Ids and offsets keep their default 0; Read fills them in afterwards.
      DistanceMesureUnit = Units.Inch;
    }

    internal int RowId
    {
      get
      {
        return m_rowId;
      }

      set
      {

        // Zero is accepted; only negative ids throw, whether set directly, by a constructor or by
        // Read.
        if( value >= 0 )
        {
          m_rowId = value;
        }
        else
        {
          throw new Exception( "Value cannot be negative." );
        }
      }
    }

    internal int ColumnId
    {
      get
      {
        return m_columnId;
      }

      set
      {
        if( value >= 0 )
          m_columnId = value;
        else
          throw new Exception( "Value cannot be negative." );
      }
    }

    internal float ColumnOffSet
    {
      get
      {
        // The setter stores the value unchanged while this getter passes it through
        // ConvertToMesure, so a value set in EMU reads back in DistanceMesureUnit.
        return HelperFunctions.ConvertToMesure( m_colOffSet, this.DistanceMesureUnit );
      }
      set
      {
        this.m_colOffSet = value;
      }
    }

    internal float RowOffSet
    {
      get
      {
        return HelperFunctions.ConvertToMesure( m_rowOffSet, this.DistanceMesureUnit );
      }
      set
      {
        this.m_rowOffSet = value;
      }
    }

    internal Units DistanceMesureUnit
    {
      get;
      set;
    }

    internal void Write( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "col", Workbook.xdr.NamespaceName );
      xmlWriter.WriteString( this.ColumnId.ToString() );
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement( "colOff", Workbook.xdr.NamespaceName );
      // Offsets are rounded to the nearest whole number, so 1270.6 is written as 1271.
      xmlWriter.WriteString( Math.Round( this.m_colOffSet ).ToString() );
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement( "row", Workbook.xdr.NamespaceName );
      xmlWriter.WriteString( this.RowId.ToString() );
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement( "rowOff", Workbook.xdr.NamespaceName );
      xmlWriter.WriteString( Math.Round( this.m_rowOffSet ).ToString() );
      xmlWriter.WriteEndElement();
    }

    internal void Read( XmlReader reader )
    {
      // Called with the reader on a from or to start tag; it reads each child's text and stops at
      // the matching end tag, leaving the reader there for the caller.
      while( ( reader.Read() ) )
      {
        if( reader.LocalName == "col" )
          ColumnId = Convert.ToInt32( reader.ReadString() );

        if( reader.LocalName == "colOff" )
          ColumnOffSet = Convert.ToInt32( reader.ReadString() );

        if( reader.LocalName == "row" )
          this.RowId = Convert.ToInt32( reader.ReadString() );

        if( reader.LocalName == "rowOff" )
          this.RowOffSet = Convert.ToInt32( reader.ReadString() );

        if( ( ( reader.NodeType == XmlNodeType.EndElement ) && ( reader.LocalName == "from" || reader.LocalName == "to" ) ) )
          break;
      }
    }

    internal DrawingPosition Clone()
    {
      // Because ColumnOffSet and RowOffSet return converted values, the clone copies the raw EMU
      // fields directly.
      DrawingPosition copy = new DrawingPosition()
      {
        ColumnId = this.ColumnId,
        m_colOffSet = this.m_colOffSet,
        DistanceMesureUnit = this.DistanceMesureUnit,
        RowId = this.RowId,
        m_rowOffSet = this.m_rowOffSet
      };

      return copy;
    }
  }
}
