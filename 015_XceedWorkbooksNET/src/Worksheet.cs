using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// A sheet of a workbook; it owns its rows, columns, cells, sheet view and tables, and it reads
  /// and writes the worksheet XML part.
  /// </summary>
  public class Worksheet : WorkbookElement
  {
    internal Worksheet( Workbook workbook, string worksheetName, int id ) 
      : base( workbook )
    {
      // The collections are built before Name is set, because the Name setter consults the
      // workbook's worksheet collection.
      m_rows = new RowCollection( this );
      m_columns = new ColumnCollection( this );
      m_cells = new CellCollection( this );
      m_sheetView = new SheetView( this );
      m_tables = new TableCollection( this );

      // Name is validated here, so a bad or duplicate name makes the constructor throw before the
      // sheet is added to any collection.
      this.Name = worksheetName;
      this.Id = id;
    }

    public CellCollection Cells => m_cells;
    public ColumnCollection Columns => m_columns;
    public int Id { get; private set; }

    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        // Definition of sheetname:
        // 1. value is not null, value.length between 0 and 31, value doesn't have characters: []*\/?, value must be with no dup within all worksheet
        // 2. if null or not meet condition, throw exception.
        if( ( value.Length  <= 0 ) || ( value.Length  > MaxSheetNameCharacters ) )
        {
          throw new InvalidDataException( "The worksheet name must be between 1 and " + MaxSheetNameCharacters + " characters." );
        }
        if( ( value.IndexOfAny( new char[] { '\\', '/', '?', '*', '[', ']' } ) ) != -1 )
        {
          throw new InvalidDataException( "The worksheet name nust not contains the following characters: \\ / ? * [ or ]." );
        }

        // Setting a sheet to its own current name also throws here, because the collection already
        // holds that name.
        if( this.Workbook.Worksheets.Contains( value ) )
        {
          throw new InvalidDataException( "worksheet name " + value + " already exists. Try a different one." );
        }

        string oldName = m_name;
        m_name = value;
        // On the first assignment oldName is null, so the dictionary is left unchanged; the
        // collection adds the entry itself after construction.
        this.Workbook.Worksheets.UpdateDictionary( oldName, m_name, this );
      }
    } //Name

    public RowCollection Rows => m_rows;

    public SheetView SheetView => m_sheetView;
    public Color TabColor { get; set; }

    public TableCollection Tables => m_tables;

    /// <summary>
    /// r:id in workbook.xml.rels
    /// </summary>
    internal int InternalSheetId { get; set; }
    internal string UriString { get; set; }

    /// <summary>
    /// Evaluates every formula cell in enumeration order and stores the result as the cell value.
    /// The first failure stops the loop, so cells after it keep their old values.
    /// </summary>
    public void CalculateFormulas()
    {
      foreach( Cell cell in this.Cells )
      {
        if( cell.IsFormula() )
        {
          try
          {
            double? result = this.Workbook.FormulaEngine.Evaluate( this, cell.Formula );
            // A null result counts as a failure and is rethrown with the cell address through the
            // catch below.
            if( !result.HasValue )
              throw new InvalidDataException( "The formula contains unrecognized text." );

            cell.Value = result;
          }
          catch( Exception exc )
          {
            throw new InvalidDataException( exc.Message + " Formula in cell " + cell.Address + " can't be evaluated either because syntax is wrong or function is not supported. Please refer to documentation for supported formula functions." );
          }
        }
      }
    }

    #region Internal Methods

    /// <summary>
    /// Dispatches on element names over the whole rest of the reader. Each sub-reader consumes
    /// nodes up to its own end tag, so elements nested inside those sections never reach this
    /// switch.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        switch( xmlReader.Name )
        {
          case "sheetPr":
            ReadSheetProperties( xmlReader );
            break;
          case "sheetView":
            this.SheetView.Read( xmlReader );
            break;
          case "cols":
            ReadColumns( xmlReader );
            break;
          case "sheetData":
            ReadSheetData( xmlReader );
            break;
          case "tableParts":
            ReadTableParts( xmlReader );
            break;
        }
      } //while( xmlReader.Read() )
    } //Read

    /// <summary>
    /// Child order is sheetPr, sheetViews, cols, sheetData, tableParts, which is the sequence the
    /// worksheet schema requires; reordering these calls produces a file that spreadsheet
    /// applications can reject.
    /// </summary>
    internal void Write( Stream destinationStream )
    {
      // [Test Case] Worksheet Write
      //
      // (1) destinationStream is null
      {
        if( destinationStream == null )
          return;
      }

      // Disposing the writer at the end of the using block flushes the output into
      // destinationStream.
      XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = " " };
      using( XmlWriter xmlWriter = XmlWriter.Create( destinationStream, settings ) )
      {
        xmlWriter.WriteProcessingInstruction( "xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"" );
        xmlWriter.WriteStartElement( "worksheet", Workbook.d.NamespaceName );

        WriteSheetProperties( xmlWriter );
        WriteSheetViews( xmlWriter );
        WriteSheetData( xmlWriter );
        WriteTableParts( xmlWriter );

        xmlWriter.WriteFullEndElement();
      }
    } //Write

    #endregion

    #region Private Methods

    /// <summary>
    /// 31 is the sheet name length limit that spreadsheet applications enforce.
    /// </summary>
    private static int MaxSheetNameCharacters = 31;
    /// <summary>
    /// 16384 columns, so valid zero-based column ids are 0 to 16383.
    /// </summary>
    private const int MaxColumnCount = 16384;

    private void ReadColumns( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "col" )
          ReadColumn( xmlReader );

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "cols" ) )
          break;
      } //while( xmlReader.Read() )
    } //ReadColumns

    private void ReadSheetData( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        // Each row reads its own cells before the loop goes on to the next row.
        if( xmlReader.Name == "row" )
          ReadRow( xmlReader ).ReadCells( xmlReader );

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "sheetData" ) )
          break;
      }
    } //ReadSheetData

    private void ReadTableParts( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "tablePart" )
        {
          string rId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );
          // The sheet part is looked up through UriString, so UriString must be set before
          // reading; it is needed to resolve the r:id into a table part.
          PackagePart sheetPart = this.Workbook.Package.GetPart( new Uri( this.UriString, UriKind.Relative ) );
          if( sheetPart != null )
          {
            foreach( PackageRelationship relationship in sheetPart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/table" ) )
            {
              if( relationship.Id == rId )
              {
                // Only the file name of the relationship target is kept and rebased under
                // /xl/tables; for example ../tables/table1.xml becomes /xl/tables/table1.xml.
                string uriString = @"/xl/tables" + relationship.TargetUri.OriginalString.Substring( relationship.TargetUri.OriginalString.LastIndexOf( '/' ) );

                PackagePart tablePart = this.Workbook.Package.GetPart( new Uri( uriString, UriKind.Relative ) );
                // A missing table part skips that tablePart without adding an empty table.
                if( tablePart == null )
                  break;

                Table table = this.Tables.Add();
                using( Stream stream = tablePart.GetStream() )
                {
                  XmlReader tableXmlReader = XmlReader.Create( stream );
                  table.Read( tableXmlReader );
                }
                break;
              } //if( relationship.Id == rId )
            } //foreach( PackageRelationship relationship in sheetPart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/table" ) )
          } //if( sheetPart != null )
        } //if( xmlReader.Name == "tablePart" )

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "tableParts" ) )
          break;
      }
    } //ReadTableParts

    private void ReadSheetProperties( XmlReader xmlReader )
    {
      // [Test Case] Read worksheetDefinition Tab color setting
      //
      // (1) the tab color element doesn't exist in the input document
      // (2) the input document uses rgb color setting for the tab
      // (3) the input document uses theme color setting for the tab
      {
        if( xmlReader.IsEmptyElement )
          return;

        while( xmlReader.Read() )
        {
          if( xmlReader.Name == "tabColor" )
          {
            string colorRgb = xmlReader.GetAttribute( "rgb" );
            if( !string.IsNullOrEmpty( colorRgb ) )
            {
              // rgb is ARGB hex, so for example "FF00B050" parses to 0xFF00B050 with alpha 0xFF. A
              // malformed value throws FormatException.
              this.TabColor = Color.FromArgb( int.Parse( colorRgb, NumberStyles.HexNumber ) );
            }
            else
            {
              string theme = xmlReader.GetAttribute( "theme" );
              if( !string.IsNullOrEmpty( theme ) )
                this.TabColor = HelperFunctions.GetThemeColor( this.Workbook.Package, int.Parse( theme ) );
            }
          }

          if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "sheetPr" ) )
            break;
        } //while( xmlReader.Read() )
      }
    } //ReadSheetProperties

    private Row ReadRow( XmlReader xmlReader )
    {
      int rowId;
      // A missing or unparsable r attribute parses as 0, becomes -1 after the decrement, and
      // throws.
      int.TryParse( xmlReader.GetAttribute( "r" ), out rowId );
      rowId--; //xlsx format count from 1.
      if( rowId < 0 ) //we count 0
        throw new InvalidDataException( "row id should not be a negative value." );

      // The row indexer is used to get or create the row at this zero-based index.
      Row row = this.Rows[ rowId ];
      row.Read( xmlReader );
      return row;
    }

    private void ReadColumn( XmlReader xmlReader )
    {
      // [Test Case] Read worksheetDefinition Column setting
      //
      // (1) only one column property defined in cols
      // (2) more than one column property defined in cols

      {
        string minString = xmlReader.GetAttribute( "min" );
        string maxString = xmlReader.GetAttribute( "max" );
        // min and max are 1-based and inclusive in the file; for example min=2 max=4 applies the
        // same settings to columns 1, 2 and 3. Missing attributes throw from int.Parse.
        int min = int.Parse( minString ) - 1;
        int max = int.Parse( maxString ) - 1;
        if( ( min < 0 ) || ( max < 0 ) ) //we count 0
          throw new InvalidDataException( "column id should not be a negative value." );
        if( ( min >= MaxColumnCount ) || ( max >= MaxColumnCount ) )
          throw new InvalidDataException( "column id should not be greater than " + MaxColumnCount + "." );

        for( int columnId = min; columnId <= max; columnId++ )
        {
          this.Columns[ columnId ].Read( xmlReader );
        }
      }
    } //ReadColumn

    private void WriteSheetProperties( XmlWriter xmlWriter )
    {
      // [Test Case] Write worksheetDefinition Tab color setting, only write the sheet properties if user set them
      //
      // (1) no worksheetdefinition property was set by user before the writing
      // (2) the worksheetDefinition has its tab color set by the user.
      {
        if( xmlWriter == null )
          return;

        // An empty Color means the tab color was never set, so sheetPr is left out entirely.
        if( !this.TabColor.IsEmpty ) //as we support rgb color alone, we will not write the theme element during ouput.
        {
          xmlWriter.WriteStartElement( "sheetPr", Workbook.d.NamespaceName );

          xmlWriter.WriteStartElement( "tabColor", Workbook.d.NamespaceName );
          // The alpha byte is always written as FF, so any alpha held in TabColor is dropped.
          xmlWriter.WriteAttributeString( "rgb", "FF" + HelperFunctions.ToHex( this.TabColor ) );
          xmlWriter.WriteEndElement();

          xmlWriter.WriteEndElement(); //sheetPr
        }
      }
    } //WriteSheetProperties

    /// <summary>
    /// Writes cols as well as sheetViews, because cols must follow sheetViews and come before
    /// sheetData.
    /// </summary>
    private void WriteSheetViews( XmlWriter xmlWriter )
    {
      // [Test Case] Worksheet Write, sheetViews exists
      //
      // (1) worksheet write, sheetviews exists 
      {
        if( xmlWriter == null )
          return;

        xmlWriter.WriteStartElement( "sheetViews", Workbook.d.NamespaceName );
        {
          this.SheetView.Write( xmlWriter );
        }
        xmlWriter.WriteEndElement();

        // [Test Case] Columns Write, some column has its custom width specified - column won't show scrollbar
        //
        // (1) worksheet written, column region written since some column has its custom width specified
        // (2) worksheet written, column region written since some column has its flag customWidth = true
        bool needWriteColumns = m_columns.Any( ( column ) => column.CanWrite() );
        // cols is written only if some column has data to write, because an empty cols element is
        // not valid.
        if( needWriteColumns )
        {
          xmlWriter.WriteStartElement( "cols", Workbook.d.NamespaceName );
          foreach( Column column in m_columns )
          {
            if( column.CanWrite() )
              column.Write( xmlWriter );
          }
          xmlWriter.WriteEndElement();
        }
      }
    }

    private void WriteSheetData( XmlWriter xmlWriter )
    {
      // [Test Case] Worksheet Write, sheetData
      //
      // (1) worksheet write, sheetData exists 
      // (2) worksheet write, sheetData contains rows
      {
        if( xmlWriter == null )
          return;

        xmlWriter.WriteStartElement( "sheetData", Workbook.d.NamespaceName );
        {
          //only write down those rows having cells;
          foreach( Row row in m_rows )
          {
            if( row.CanWrite() )
              row.Write( xmlWriter );
          }
        }
        xmlWriter.WriteEndElement();
      }
    } //WriteSheetData

    private void WriteTableParts( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      // tableParts is omitted when there are no tables.
      if( this.Tables.Count > 0 )
      {
        xmlWriter.WriteStartElement( "tableParts", Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "count", this.Tables.Count.ToString() ); // This is necessary.

        foreach( Table table in this.Tables )
        {
          PackagePart sheetPart = this.Workbook.Package.GetPart( new Uri( this.UriString, UriKind.Relative ) );
          if( sheetPart != null )
          {
            // Adds a table part and a relationship on each write, and returns the r:id that the
            // tablePart element refers to.
            string tableRelationshipId = HelperFunctions.AddTablePart( this.Workbook.Package, sheetPart, table );

            xmlWriter.WriteStartElement( "tablePart", Workbook.d.NamespaceName );
            xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, tableRelationshipId );
            xmlWriter.WriteEndElement();

          }
        } //foreach( Table table in this.Tables )

        xmlWriter.WriteEndElement();
      }
    } //WriteTableParts

    private readonly CellCollection m_cells;
    private readonly ColumnCollection m_columns;
    private string m_name;
    private readonly RowCollection m_rows;
    private readonly SheetView m_sheetView;
    private readonly TableCollection m_tables;
    #endregion
  }
}
