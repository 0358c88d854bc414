using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// A worksheet table: a range whose first row holds the headers, one TableColumn per column, an
  /// AutoFilter covering the range, and style flags. It is written as its own table part.
  /// </summary>
  public class Table : WorksheetElement
  {
    internal const TableStyle DefaultTableStyle = TableStyle.TableStyleLight9;
    internal const bool DefaultShowHeaderRow = true;

    private string m_name;
    private bool _m_showTotalRow;
    private readonly TableColumnCollection m_columns; 

    //Constructor for the tables sheet
    internal Table(Worksheet worksheet, string tableName,
      string startCellAddress, string endCellAddress, TableStyle tableStyle, bool showHeaderRow )
      :this( worksheet, tableName, tableStyle, showHeaderRow )
    {
      Cell startCell = Worksheet.Cells[startCellAddress];
      Cell endCell = Worksheet.Cells[endCellAddress];

      InitTable( startCell.RowId, startCell.ColumnId, endCell.RowId, endCell.ColumnId );
    }

    internal Table( Worksheet worksheet, string tableName,
      int startRowId, int startColumnId, int endRowId, int endColumnId, TableStyle tableStyle, bool showHeaderRow)
      :this( worksheet, tableName, tableStyle, showHeaderRow )
    {
      InitTable( startRowId, startColumnId, endRowId, endColumnId );
    }

    internal Table( Worksheet worksheet, string tableName )
      :this( worksheet, tableName, TableStyle.TableStyleLight9, true )
    {
    }

    // Constructor for a table part read from the package
    internal Table( Worksheet worksheet, string tableName, string uriString )
      :this( worksheet, tableName )
    {
      UriString = uriString;
    }

    private Table( Worksheet worksheet, string tableName, TableStyle tableStyle, bool showHeaderRow )
      :base( worksheet )
    {
      Name = tableName;

      // Ids come from a counter shared across the workbook, so each table gets a distinct id.
      Id = Workbook.TableCounter++;
      Style = tableStyle;
      ShowHeaderRow = showHeaderRow;
      
      m_columns = new TableColumnCollection( worksheet );
    }

    public AutoFilter AutoFilter
    {
      get; private set;
    }

    public CellRange CellRange
    {
      get; private set;
    }

    public TableColumnCollection Columns
    {
      get
      {
        return m_columns;
      }
    }

    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        //The displayed name for the table must begin with a letter or underscore(_) character.
        if( value.Length == 0 || !char.IsLetter( value[ 0 ] ) && value[ 0 ] != '_' )
        {
          throw new InvalidDataException( "table name " + value + " should start with a letter or underscore (_)." );
        }
        if( value.Length > 255 )
        {
          throw new InvalidDataException( "table name " + value + " cannot exceed 255 characters."  );
        }
        //The displayed name for the table cannot contain a space or character that is not allowed.
        if( value.Any( c => ( !char.IsLetterOrDigit( c ) && c != '_' ) ) )
        {
          throw new InvalidDataException( "table name " + value + " cannot contain a space or character that isn't allowed." );
        }
        // Names are unique in the workbook, so they are checked against the tables of every
        // worksheet in it. A worksheet being copied is not in the workbook yet: its tables start with
        // their source's names until TableCollection.Add(Table) renames them.
        if( m_name != value )
        {
          if( Worksheet.Tables.Contains( value ) || Workbook.Worksheets.Contains( Worksheet.Name ) && Workbook.Worksheets.Any( worksheet => worksheet.Tables.Contains( value ) ) )
          {
            throw new InvalidDataException( "table name " + value + " already exists. Name should be unique." );
          }
          //Remove the previous key and add the new one
          string previousName = m_name;
          m_name = value;
          // The collection is keyed by name, so the entry must be moved under the new key.
          // previousName is null on first assignment.
          Worksheet.Tables.UpdateDictionary( previousName, m_name, this );

          //Update table formula in case table column has formula(subtotal)
          if( Columns != null )
          {
            foreach( TableColumn column in Columns )
            {
              if( !string.IsNullOrEmpty( column.EndCell.Formula ) )
              {
                // Total-row formulas refer to the table by name, so the old name is replaced with
                // the new one. This is a plain text replace and also hits other text that contains
                // the old name.
                column.EndCell.Formula = column.EndCell.Formula.Replace( previousName, value );
              }
            }
          }
        }
      }
    }

    public bool ShowBandedColumns
    {
      get; set;
    }

    public bool ShowBandedRows
    {
      get; set;
    }

    public bool ShowFirstColumnFormatting
    {
      get; set;
    }

    public bool ShowHeaderRow
    {
      get; set;
    }

    public bool ShowLastColumnFormatting
    {
      get; set;
    }

    public bool ShowTotalRow
    {
      get
      {
        return _m_showTotalRow;
      }
      set
      {
        if( value != _m_showTotalRow )
        {
          _m_showTotalRow = value;
          UpdateTotalRow();
        }
      }
    }

    public TableStyle Style
    {
      get; set;
    }

    /// <summary>
    /// The header row must stay where it is and the new column span must overlap the current one.
    /// Columns are rebuilt from the header cells of the new range. With a total row, each kept
    /// column whose name matches gets its function, formula and label back.
    /// </summary>
    public void Resize( int startRowId, int startColumnId, int endRowId, int endColumnId )
    {
      if( startRowId != CellRange.StartingElement.RowId )
      {
        throw new InvalidDataException( "This range won't work because it doesn't align with the existing table. "+
          "The table requires headers to remain in the same row and include at least one row of data, and the new range should overlap the existing table." );
      }

      if( !( endColumnId >= CellRange.StartingElement.ColumnId && startColumnId <= CellRange.EndingElement.ColumnId ) )
      {
        throw new InvalidDataException( "This specified range is invalid. The top of the table must remain in the same row, "+ 
          "and the resulting table must overlap the original table. Specify a valid range." );
      }

      // InitTable creates a new AutoFilter, so the filter button setting is saved here and
      // restored afterwards.
      bool? showFilterButton = ( AutoFilter != null ) ? AutoFilter.ShowFilterButton : (bool?)null;

      var tableColumns = new TableColumnCollection( Worksheet );
      if( ShowTotalRow )
      {
        foreach( var column in Columns )
        {
          tableColumns.Add( column );
          // The old total-row cells are cleared so that stale totals don't stay behind outside the
          // new range.
          column.ClearEndCellContent();
        }
      }
      Columns.Clear();

      InitTable( startRowId, startColumnId, endRowId, endColumnId );

      if( showFilterButton.HasValue )
      {
        AutoFilter.ShowFilterButton = showFilterButton.Value;
      }

      if( ShowTotalRow )
      {
        // Passing false means only moving the end row down by one when the total row is on. It
        // never shrinks the range.
        UpdateTotalRow( false );

        //We restore total row function and label
        foreach( var tableColumn in Columns )
        {
          var existingColumn = tableColumns.FirstOrDefault( column => column.Name == tableColumn.Name );
          if( existingColumn != null )
          {
            tableColumn.TotalRowFunction = existingColumn.TotalRowFunction;
            tableColumn.TotalRowFormula = existingColumn.TotalRowFormula;
            tableColumn.TotalRowLabel = existingColumn.TotalRowLabel;
          }
        }
      }
    }

    public void Resize( string startCellAddress, string endCellAddress )
    {
      Cell startCell = Worksheet.Cells[startCellAddress];
      Cell endCell = Worksheet.Cells[endCellAddress];
      Resize(startCell.RowId, startCell.ColumnId, endCell.RowId, endCell.ColumnId);
    }

    #region internal Properties
    internal int Id
    {
      get; private set;
    }

    /// <summary>
    /// The table part name; null until the table is read from or written to the package.
    /// </summary>
    internal string UriString
    {
      get; set;
    }

    #endregion

    #region internal Methods

    /// <summary>
    /// Reads to the end of the table part and dispatches on the element name. The table element
    /// must come before tableColumn, because columns are placed from CellRange.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        switch( xmlReader.Name )
        {
        case "table":
          ReadTableProperties( xmlReader );
          break;
        case "autoFilter":
          ReadAutoFilter( xmlReader );
          break;
        case "tableColumn":
          ReadTableColumn( xmlReader );
          break;
        case "tableStyleInfo":
          ReadTableStyleInfo( xmlReader );
          break;
        }
      }
    }

    /// <summary>
    /// The properties of a table are not tracked one by one, so its part is rewritten on every
    /// save.
    /// </summary>
    internal bool IsDirty()
    {
      return true;
    }

    /// <summary>
    /// The copy covers the same addresses in worksheet, whose cells already hold the headers.
    /// </summary>
    internal Table Clone( Worksheet worksheet )
    {
      var table = new Table( worksheet, Name, CellRange.StartingElement.Address, CellRange.EndingElement.Address, Style, ShowHeaderRow )
      {
        ShowBandedColumns = ShowBandedColumns,
        ShowBandedRows = ShowBandedRows,
        ShowFirstColumnFormatting = ShowFirstColumnFormatting,
        ShowLastColumnFormatting = ShowLastColumnFormatting,
        _m_showTotalRow = _m_showTotalRow
      };
      table.AutoFilter.ShowFilterButton = AutoFilter.ShowFilterButton;

      foreach( var tableColumn in table.Columns )
      {
        var sourceColumn = Columns[ tableColumn.Name ];
        if( sourceColumn != null )
        {
          tableColumn.TotalRowFunction = sourceColumn.TotalRowFunction;
          tableColumn.TotalRowFormula = sourceColumn.TotalRowFormula;
          tableColumn.TotalRowLabel = sourceColumn.TotalRowLabel;
        }
      }
      return table;
    }

    internal void Write( Stream destinationStream )
    {
      if( destinationStream == null )
        return;

      var writerSettings = new XmlWriterSettings()
      {
        Indent = true,
        IndentChars = " ",
      };
      using( XmlWriter xmlWriter = XmlWriter.Create( destinationStream, writerSettings ) )
      {
        // Declared by hand as a processing instruction, so the text matches this exact form.
        xmlWriter.WriteProcessingInstruction( "xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"" );

        xmlWriter.WriteStartElement( "table", Workbook.MainNS.NamespaceName );
        WriteTableProperties( xmlWriter );
        WriteAutoFilter( xmlWriter );
        WriteTableColumns( xmlWriter );
        WriteTableStyleInfo( xmlWriter );
        xmlWriter.WriteFullEndElement();
      }
    }
    #endregion

    #region private Methods

    private void ReadTableProperties( XmlReader xmlReader )
    {
      string name = xmlReader.GetAttribute( "name" );
      if( !string.IsNullOrEmpty( name ) )
      {
        Name = name;
      }

      //attribute ref
      string tableRange = xmlReader.GetAttribute( "ref" );
      if( !string.IsNullOrEmpty( tableRange ) )
      {
        CellRange = GetCellRange( tableRange );
        CellRange.ParentWorksheetElement = this;
        HelperFunctions.BindToCells( CellRange );
      }

      string headerRowCount = xmlReader.GetAttribute( "headerRowCount" );
      if( !string.IsNullOrEmpty( headerRowCount ) )
      {
        ShowHeaderRow = ( headerRowCount == "1" );
      }

      string totalRowsCount = xmlReader.GetAttribute( "totalsRowCount" );
      if( !string.IsNullOrEmpty( totalRowsCount ) )
      {
        ShowTotalRow = ( totalRowsCount == "1" );
      }
    }

    private void ReadAutoFilter( XmlReader xmlReader )
    {
      string autoFilterRange = xmlReader.GetAttribute( "ref" );
      if( !string.IsNullOrEmpty( autoFilterRange ) )
      {
        AutoFilter = new AutoFilter( GetCellRange( autoFilterRange ) );

        if( !xmlReader.IsEmptyElement )
        {
          AutoFilter.Read( xmlReader );
        }
      }
    }

    /// <summary>
    /// Columns are placed left to right in the order they are read: column n goes at the first
    /// column plus n. The index attribute is not used for placement.
    /// </summary>
    private void ReadTableColumn( XmlReader xmlReader )
    {
      //i.e. It means that we found a new column because attribute index is required.
      int tableTopRowId = CellRange.StartingElement.RowId;
      int tableFirstColumnId = CellRange.StartingElement.ColumnId;
      int tableBottomRowId = CellRange.EndingElement.RowId;

      int currentColumnId = tableFirstColumnId + Columns.Count;
      Cell startColumnCell = Worksheet.Cells[ tableTopRowId, currentColumnId ];
      Cell endColumnCell = Worksheet.Cells[ tableBottomRowId, currentColumnId ];
      var tableColumn = Columns.Add( this, xmlReader.GetAttribute( "name" ), startColumnCell, endColumnCell );
      tableColumn.Read( xmlReader );
    }

    private void ReadTableStyleInfo( XmlReader xmlReader )
    {
      string name = xmlReader.GetAttribute( "name" );
      if( !string.IsNullOrEmpty( name ) )
      {
        TableStyle style;
        Style = Enum.TryParse( name, out style ) ? style : DefaultTableStyle;
      }

      string highlightFirstColumn = xmlReader.GetAttribute( "showFirstColumn" );
      if( !string.IsNullOrEmpty( highlightFirstColumn ) )
      {
        ShowFirstColumnFormatting = ( highlightFirstColumn == "1" );
      }

      string highlightLastColumn = xmlReader.GetAttribute( "showLastColumn" );
      if( !string.IsNullOrEmpty( highlightLastColumn ) )
      {
        ShowLastColumnFormatting = ( highlightLastColumn == "1" );
      }

      string bandedRows = xmlReader.GetAttribute( "showRowStripes" );
      if( !string.IsNullOrEmpty( bandedRows ) )
      {
        ShowBandedRows = ( bandedRows == "1" );
      }

      string bandedColumns = xmlReader.GetAttribute( "showColumnStripes" );
      if( !string.IsNullOrEmpty( bandedColumns ) )
      {
        ShowBandedColumns = ( bandedColumns == "1" );
      }
    }

    private void WriteTableProperties( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteAttributeString( "id", Id.ToString() );

      if( !string.IsNullOrEmpty( Name ) )
      {
        xmlWriter.WriteAttributeString( "name", Name );
        // name and displayName are always written with the same value.
        xmlWriter.WriteAttributeString( "displayName", Name );
      }

      if( CellRange != null )
      {
        xmlWriter.WriteAttributeString( "ref", CellRange.StartingElement.Address + ":" + CellRange.EndingElement.Address );
      }

      xmlWriter.WriteAttributeString( "headerRowCount", ( ShowHeaderRow ? "1" : "0" ) );
      xmlWriter.WriteAttributeString( "totalsRowCount", ( ShowTotalRow ? "1" : "0" ) );
    }

    private void WriteAutoFilter( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( AutoFilter != null )
      {
        AutoFilter.Write( xmlWriter, Columns.Count );
      }        
    }

    private void WriteTableStyleInfo( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      //If there is an empty tag there is a compatibility issue 
      xmlWriter.WriteStartElement( "tableStyleInfo", Workbook.MainNS.NamespaceName );
      if( Style != TableStyle.None )
      {
        xmlWriter.WriteAttributeString( "name", Style.ToString() );
      }      
      xmlWriter.WriteAttributeString( "showFirstColumn", ( ShowFirstColumnFormatting ? "1" : "0" ) );
      xmlWriter.WriteAttributeString( "showLastColumn", ( ShowLastColumnFormatting ? "1" : "0" ) );
      xmlWriter.WriteAttributeString( "showRowStripes", ( ShowBandedRows ? "1" : "0" ) );
      xmlWriter.WriteAttributeString( "showColumnStripes", ( ShowBandedColumns ? "1" : "0" ) );
      xmlWriter.WriteEndElement();
    }

    private void WriteTableColumns( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      int columnsCount = Columns.Count;
      if( columnsCount > 0 )
      {
        xmlWriter.WriteStartElement( "tableColumns", Workbook.MainNS.NamespaceName );
        xmlWriter.WriteAttributeString( "count", columnsCount.ToString() );

        for( int columnId = 0; columnId < columnsCount; columnId++ )
        {
          // Column ids in the file are 1-based.
          Columns[ columnId ].Write( xmlWriter, columnId + 1 );
        }
        xmlWriter.WriteEndElement();
      }
    }

    private CellRange GetCellRange( string address )
    {
      if( string.IsNullOrEmpty( address ) )
        return null;

      // The address must contain ":". A single-cell ref gives an IndexOf of -1, and Substring then
      // throws.
      int indexOf = address.IndexOf( ":" );
      string firstCell = address.Substring( 0, indexOf );
      string secondCell = address.Substring( indexOf + 1, address.Length - indexOf - 1 );
      return new CellRange( Worksheet, firstCell, secondCell );
    }

    /// <summary>
    /// The first row becomes the header. An empty header cell gets the name "ColumnN", and that
    /// name is also written into the cell. N counts only the generated names, so headers A, empty,
    /// empty produce Column1 and Column2.
    /// </summary>
    private void InitTable( int firstRowId, int firstColumnId, int secondRowId, int secondColumnId )
    {
      // A range of one row would have a header and no data, so it is refused.
      if( firstRowId == secondRowId )
      {
        throw new InvalidDataException( "The table must include at least one row of data" );
      }

      // A resized table leaves its old range, so no cell still counts as part of it.
      if( CellRange != null )
      {
        CellRange.ParentWorksheetElement = null;
        foreach( Cell cell in CellRange.Elements )
          cell.ParentRanges.RemoveAll( range => object.ReferenceEquals( range, CellRange ) );
      }

      CellRange = new CellRange( Worksheet, firstRowId, firstColumnId, secondRowId, secondColumnId );
      CellRange.ParentWorksheetElement = this;
      HelperFunctions.BindToCells( CellRange );

      int startColumnId = CellRange.StartingElement.ColumnId;
      int endColumnId = CellRange.EndingElement.ColumnId;

      int startRowId = CellRange.StartingElement.RowId;
      int endRowId = CellRange.EndingElement.RowId;

      int columnId = 0;
      for( int dataColumnId = startColumnId; dataColumnId <= endColumnId; dataColumnId++ )
      {
        //The first row should be used for header. From actual implementation don't care about hidden cells.
        Cell startCell = Worksheet.Cells[ startRowId, dataColumnId ];
        Cell endCell = Worksheet.Cells[ endRowId, dataColumnId ];
        // The column's name setter writes the name into the empty header cell.
        string columnName = ( startCell.Value != null ) ? startCell.Value.ToString() : "Column" + ++columnId;
        Columns.Add( this, columnName, startCell, endCell );
      }

      // The filter gets its own CellRange copy, so that changing the table's range later does not
      // change the filter's range.
      AutoFilter = new AutoFilter( new CellRange( Worksheet, CellRange.StartingElement.RowId, CellRange.StartingElement.ColumnId, CellRange.EndingElement.RowId, CellRange.EndingElement.ColumnId ) );     
    }

    /// <summary>
    /// When the total row is shown, the range is extended by one row. When it is hidden, the range
    /// is shrunk by one row, but only if canRemoveTotalRow is true. Each column's end cell then
    /// moves to the new last row. Tables with no columns are left unchanged.
    /// </summary>
    private void UpdateTotalRow( bool canRemoveTotalRow = true )
    {
      if( Columns.Count > 0 )
      {
        int row = CellRange.EndingElement.RowId;
        if( ShowTotalRow )
        {
          row++;
        }
        else if( canRemoveTotalRow )
        {
          row--;
        }

        CellRange.EndingElement = Worksheet.Cells[ row, CellRange.EndingElement.ColumnId ];
        foreach( TableColumn column in Columns )
        {
          column.EndCell = Worksheet.Cells[ CellRange.EndingElement.RowId, column.EndCell.ColumnId ];
        }
      }
    }
    #endregion
  }
}
