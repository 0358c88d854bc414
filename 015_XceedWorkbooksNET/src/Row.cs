/*
 * A worksheet row owns its cells, its height and its style, reads and writes the row element of
 * the sheet XML, and can fit its height to its cells. Each cell is held by both its row and its
 * column, so moving, removing or cloning cells updates both collections. When the last cell is
 * removed the row resets itself, and the reset also takes it out of the worksheet's row
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class Row : LinearWorksheetElement
  {
    /// <summary>
    /// Heights are in points, and a height equal to DefaultRowHeight is not written. MaxRowCount
    /// bounds zero-based row ids to 0 .. 1048575.
    /// </summary>
    internal static double DefaultRowHeight = 14.4;
    internal static int MaxRowCount = 1048576;
    internal static double MaxRowHeight = 409;

    private RowCellCollection m_cells;
    private double m_height;

    internal Row( Worksheet worksheet, int id ) : base( worksheet, id )
    {
      m_cells = new RowCellCollection( worksheet, this );

      m_height = DefaultRowHeight;
    }

    //********************************

    public RowCellCollection Cells => m_cells;

    public double Height
    {
      get => m_height;
      set
      {
        // The modify check runs before the range test. Any value in 0 .. 409 marks the height as
        // set, even the default.
        ValidateCanModify();

        if( ( value < 0 ) || ( value > MaxRowHeight ) )
          throw new InvalidDataException( "Row Height must be between 0 and " + MaxRowHeight.ToString() + "." );

        m_height = value;
        HeightIsSet = true;
      }
    }

    /// <summary>
    /// True once a height was given (in code or in the file), even the default one.
    /// </summary>
    internal bool HeightIsSet { get; private set; }

    //********************************

    /// <summary>
    /// The row takes the height of its tallest cell content among columns startColumnId to
    /// endColumnId, kept between minimumHeight and maximumHeight.
    /// </summary>
    public override void AutoFit( double minimumHeight = 0, double maximumHeight = 409, int startColumnId = 0, int endColumnId = 16384 )
    {
      if( minimumHeight < 0 || maximumHeight > MaxRowHeight || minimumHeight > maximumHeight )
        throw new InvalidDataException( "Row with id " + this.Id.ToString() + " can AutoFit with height values ranging between 0 and " + MaxRowHeight.ToString() + " points." );

      // Reversed column bounds are swapped rather than rejected.
      if( startColumnId > endColumnId )
      {
        int swapUtil = startColumnId;
        startColumnId = endColumnId;
        endColumnId = swapUtil;
      }

      bool hasCellContent = false;
      double sizeMax = minimumHeight;
      foreach( var cell in this.Cells )
      {
        if( ( cell.ColumnId >= startColumnId ) && ( cell.ColumnId <= endColumnId ) && ( cell.Value != null ) )
        {
          hasCellContent = true;
          sizeMax = Math.Max( sizeMax, cell.GetCharactersHeightFromContent() );
        }
      }

      // With no content in range and a zero minimum, the height is left as it was. Otherwise, for
      // example, a tallest content of 20.456 with limits 0 and 409 sets 20.46.
      if( hasCellContent || ( minimumHeight != 0.0 ) )
        this.Height = Math.Min( Math.Round( sizeMax, 2 ), maximumHeight );
    }

    /// <summary>
    /// Clamps a row id into 0 .. MaxRowCount - 1.
    /// </summary>
    internal static int GetRowId( int value )
    {
      // For example, -5 becomes 0 and 2000000 becomes 1048575.
      return Math.Max( 0, Math.Min( value, MaxRowCount - 1 ) );
    }

    protected internal override void ReadStyle( XmlReader xmlReader )
    {
      string styleId = xmlReader.GetAttribute( "s" );
      // A missing style is read as -1 and, like 0, is not applied. A non-numeric value makes
      // int.Parse throw.
      int id = !string.IsNullOrEmpty( styleId ) ? int.Parse( styleId ) : -1;
      if( id > 0 )
        UpdateStyle( id );
    }

    protected internal override void WriteStyle( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      // Style attributes are written only for a non-negative id from the style pool.
      var id = GetStyleIdForWritingXml();
      if( id >= 0 )
      {
        xmlWriter.WriteAttributeString( "s", id.ToString() );
        xmlWriter.WriteAttributeString( "customFormat", "1" );
      }
    }

    protected internal override IEnumerable<Cell> GetCells()
    {
      return this.Cells;
    }

    protected internal override void AddCell( Cell cell )
    {
      if( cell == null )
        return;

      m_cells.Add( cell.ColumnId, cell );
    }

    protected internal override void RemoveCell( Cell cell, bool resetCell = true )
    {
      // The row entry goes first. The column entry is removed only when resetCell is true, and an
      // emptied column or row then resets itself.
      m_cells.RemoveCell( cell.ColumnId );

      if( resetCell )
      {
        Column column = this.Worksheet.Columns[ cell.ColumnId ];
        column.Cells.RemoveCell( cell.RowId );

        if( column.Cells.Count == 0 )
          column.Reset();
      }

      if( m_cells.Count == 0 )
        this.Reset();
    }

    protected internal override void UpdateStyleBorders( BorderCollection borders )
    {
      if( ( borders == null ) || ( borders.Count == 0 ) )
        return;

      // For a row, Horizontal is dropped, and Vertical, when present, stands for both Left and
      // Right. Without Vertical, Left and Right are removed.
      borders.Remove( BorderType.Horizontal );
      if( borders.TryGetValue( BorderType.Vertical, out Border verticalBorder ) )
      {
        borders.Add( BorderType.Left, verticalBorder );
        borders.Add( BorderType.Right, verticalBorder );
      }
      else
      {
        borders.Remove( BorderType.Left );
        borders.Remove( BorderType.Right );
      }
    }

    protected internal override void Reset()
    {
      int rowId = this.Id;

      m_height = DefaultRowHeight;
      HeightIsSet = false;
      m_cells.Clear();

      base.Reset();

      // After its height, cells and base state are cleared, the row takes itself out of the
      // worksheet's rows by its id.
      this.Worksheet.Rows.Remove( rowId );
    }

    internal void ReadCells( XmlReader xmlReader )
    {
      // A self-closing row has no cells and no end tag to wait for.
      if( xmlReader.IsEmptyElement )
        return;

      while( xmlReader.Read() )
      {
        if( ( xmlReader.NodeType == XmlNodeType.Element ) &&
            ( xmlReader.Name == "c" ) )
          ReadCell( xmlReader );

        // Reading stops at the row's own end tag and leaves the reader there.
        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) &&
            ( xmlReader.Name == "row" ) )
          break;
      }
    }
    
    protected internal override void Read( XmlReader xmlReader )
    {
      base.Read( xmlReader );

      string heightValue = xmlReader.GetAttribute( "ht" );
      if( !string.IsNullOrEmpty( heightValue ) )
        Height = Math.Min( double.Parse( heightValue, CultureInfo.InvariantCulture ), MaxRowHeight );
      ReadStyle( xmlReader );
    }

    protected internal override void Write( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "row", Workbook.s_ns.NamespaceName );
      // The r attribute is 1-based.
      xmlWriter.WriteAttributeString( "r", ( Id + 1 ).ToString() );
      if( Height != DefaultRowHeight )
      {
        xmlWriter.WriteAttributeString( "ht", Height.ToString( CultureInfo.InvariantCulture ) );
        xmlWriter.WriteAttributeString( "customHeight", "1" );
      }

      // All attributes are written before the cells, because XmlWriter can't add attributes once
      // child elements have started.
      base.Write( xmlWriter );
      WriteStyle( xmlWriter );

      foreach( var cell in m_cells )
        cell.Write( xmlWriter );

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// A row is written if it holds any existing cell, has a custom height, is hidden or has a
    /// style; otherwise it is omitted.
    /// </summary>
    protected internal override bool CanWrite()
    {
      if( ( m_cells.Count > 0 )
       && m_cells.Any( cell => ( GetCellOrNull( cell.ColumnId ) != null ) ) )
        return true;

      return ( Height != DefaultRowHeight ) || base.CanWrite() || !this.IsUsingDefaultStyle();
    }

    internal Cell GetCellOrNull( int columnId )
    {
      return m_cells.GetCellOrNull( columnId );
    }

    internal void SetId( int newId )
    {
      // Each column is re-keyed while the cell still has its old row id, which SetCellRowId takes
      // as its key. The list snapshot keeps the loop stable while ids change.
      foreach( var cell in this.Cells.GetUnorderedCells().ToList() )
      {
        this.Worksheet.Columns[ cell.ColumnId ].Cells.SetCellRowId( cell.RowId, newId );
        cell.SetRowId( newId );
      }
      this.Id = newId;
    }

    internal Row Clone( Worksheet worksheet, int id )
    {
      Row row = new Row( worksheet, id );
      row.m_cells = this.Cells.Clone( worksheet, row );
      // Each cloned cell is also held by its column of the new worksheet.
      foreach( var cell in row.m_cells.GetUnorderedCells() )
        worksheet.Columns[ cell.ColumnId ].Cells.Add( cell.RowId, cell );
      row.SetStylePoolIndex( this.GetStylePoolIndex() );
      row.m_height = m_height;
      row.HeightIsSet = this.HeightIsSet;
      row.IsHidden = this.IsHidden;
      return row;
    }

    internal void CopyStyleFrom( Row sourceRow )
    {
      if( sourceRow == null )
        return;

      // The height is copied only when the source was given one explicitly, and only cells without
      // the default style pass on their style.
      this.SetStylePoolIndex( sourceRow.GetStylePoolIndex() );
      if( sourceRow.HeightIsSet )
        this.Height = sourceRow.Height;

      foreach( Cell sourceCell in sourceRow.Cells )
      {
        if( !sourceCell.IsUsingDefaultStyle() )
          this.Cells[ sourceCell.ColumnId ].CopyStyleFrom( sourceCell );
      }
    }

    private Cell ReadCell( XmlReader xmlReader )
    {
      string cellAddress = xmlReader.GetAttribute( "r" );
      // The cell is found in the row's collection by its r address, then fills itself from the
      // reader.
      Cell cell = m_cells.GetCell( cellAddress );
      cell.Read( xmlReader );
      return cell;
    }
  }
}
