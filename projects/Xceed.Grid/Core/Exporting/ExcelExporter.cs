using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Xceed.Grid.Exporting
{
  /// <summary>
  /// What an exported cell holds: the text the grid shows, or the cell's value (typed: numbers,
  /// dates and booleans stay numbers, dates and booleans in the spreadsheet).
  /// </summary>
  public enum CellDataFormat
  {
    DisplayText = 0,
    CellValue,
  }

  /// <summary>
  /// Where the rows of detail grids go: Joined puts their columns right of their master's
  /// columns, Independent puts each detail grid under its master row, one column in, with its own
  /// column headers.
  /// </summary>
  public enum DetailGridsMode
  {
    Joined = 0,
    Independent,
  }

  /// <summary>
  /// Exports the data rows of a grid, in the order it shows them, to an XML Spreadsheet (the
  /// SpreadsheetML of the 2003 spreadsheet applications): one worksheet, one column per visible
  /// column, optional column headers, detail grids and the grid's cell styles.
  /// </summary>
  public class ExcelExporter
  {
    /// <summary>
    /// Both the default namespace of every element and the one bound to the ss prefix.
    /// </summary>
    public const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";

    public ExcelExporter()
    {
      m_customStyles = new CustomStyleList( this );
      m_gridStyles = new GridStyleDictionary( this );
    }

    #region Settings

    [DefaultValue( true )]
    public bool IncludeColumnHeaders
    {
      get { return m_includeColumnHeaders; }
      set { this.CheckNotExporting(); m_includeColumnHeaders = value; }
    }

    /// <summary>
    /// The style of the column headers; null: that of the grid's column manager row cells.
    /// </summary>
    public ExcelStyle ColumnHeaderStyle
    {
      get { return m_columnHeaderStyle; }
      set { this.CheckNotExporting(); m_columnHeaderStyle = value; }
    }

    /// <summary>
    /// The colour of the cells' borders; Empty: no borders.
    /// </summary>
    public Color GridLineColor
    {
      get { return m_gridLineColor; }
      set { this.CheckNotExporting(); m_gridLineColor = value; }
    }

    [DefaultValue( true )]
    public bool IncludeDetailGrids
    {
      get { return m_includeDetailGrids; }
      set { this.CheckNotExporting(); m_includeDetailGrids = value; }
    }

    /// <summary>
    /// Whether each cell keeps the colours, font and alignment it has in the grid.
    /// </summary>
    [DefaultValue( true )]
    public bool IncludeGridStyles
    {
      get { return m_includeGridStyles; }
      set { this.CheckNotExporting(); m_includeGridStyles = value; }
    }

    /// <summary>
    /// In Joined mode, whether each detail row repeats the values of its master row.
    /// </summary>
    [DefaultValue( false )]
    public bool RepeatParentData
    {
      get { return m_repeatParentData; }
      set { this.CheckNotExporting(); m_repeatParentData = value; }
    }

    [DefaultValue( CellDataFormat.CellValue )]
    public CellDataFormat CellDataFormat
    {
      get { return m_cellDataFormat; }
      set { this.CheckNotExporting(); m_cellDataFormat = value; }
    }

    [DefaultValue( DetailGridsMode.Joined )]
    public DetailGridsMode DetailGridsMode
    {
      get { return m_detailGridsMode; }
      set { this.CheckNotExporting(); m_detailGridsMode = value; }
    }

    /// <summary>
    /// Styles written in the workbook besides the grid's ("cs1", "cs2"...).
    /// </summary>
    public CustomStyleList CustomStyles
    {
      get { return m_customStyles; }
    }

    internal bool ExportInProgress
    {
      get { return m_exportInProgress; }
    }

    /// <summary>
    /// Every setter calls this, so the settings cannot change while Export is running.
    /// </summary>
    private void CheckNotExporting()
    {
      if( m_exportInProgress )
        throw new InvalidOperationException( "Impossible to change the export settings when export is in progress." );
    }

    #endregion

    #region Export

    public void Export( GridControl grid, string fileName )
    {
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );

      // FileMode.Create replaces an existing file. The stream is closed even when the export
      // throws.
      using( FileStream stream = new FileStream( fileName, FileMode.Create, FileAccess.Write ) )
        this.Export( grid, stream );
    }

    public void Export( GridControl grid, Stream stream )
    {
      if( grid == null )
        throw new ArgumentNullException( "grid" );

      if( stream == null )
        throw new ArgumentNullException( "stream" );

      // Rows, widths and styles live in fields, so one exporter runs a single export at a time.
      if( m_exportInProgress )
        throw new InvalidOperationException( "An export is already in progress." );

      // Set only after the argument checks; the finally block always clears it.
      m_exportInProgress = true;

      try
      {
        m_gridStyles.Clear();
        m_rows = new ArrayList();
        m_columnWidths = new ArrayList();

        MasterGrid rootGrid = grid.RootGrid;
        // Works on a copy, so the default built below never becomes the ColumnHeaderStyle setting.
        // It is rebuilt on each export.
        m_headerStyle = m_columnHeaderStyle;

        // Without headers and with no style set, m_headerStyle stays null and no "ch" style is
        // written.
        if( ( m_headerStyle == null ) && m_includeColumnHeaders )
          m_headerStyle = new ExcelStyle( Color.White, Color.Black, new Font( grid.Font, FontStyle.Bold ), ContentAlignment.BottomLeft );

        // With no root grid, the workbook is still written, with its styles and an empty table.
        if( rootGrid != null )
        {
          if( m_includeColumnHeaders )
            this.AddHeaderRow( rootGrid, 0 );

          this.AddGridRows( rootGrid, 0, null );
        }

        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        // false: no byte order mark before the XML declaration.
        settings.Encoding = new UTF8Encoding( false );

        using( XmlWriter writer = XmlWriter.Create( stream, settings ) )
          this.WriteWorkbook( writer );
      }
      finally
      {
        m_rows = null;
        m_exportInProgress = false;
      }
    }

    private class ExportedCell
    {
      public int Column;
      public object Value;
      public ExcelStyle Style;
    }

    /// <summary>
    /// The visible columns of a grid in the order it shows them.
    /// </summary>
    private static VisibleColumnList GetColumns( DetailGrid grid )
    {
      VisibleColumnList columns = new VisibleColumnList();

      foreach( Column column in grid.Columns.GetPaintableColumnsInOrder() )
        columns.Add( column );

      return columns;
    }

    /// <summary>
    /// Gaps are filled with 0. Each index keeps the widest pixel width seen, e.g. a master column
    /// of 80 and a detail column of 120 at the same index give 120.
    /// </summary>
    private void SetColumnWidth( int index, int pixels )
    {
      while( m_columnWidths.Count <= index )
        m_columnWidths.Add( 0 );

      m_columnWidths[ index ] = Math.Max( ( int )m_columnWidths[ index ], pixels );
    }

    private void AddHeaderRow( DetailGrid grid, int offset )
    {
      ArrayList row = new ArrayList();
      VisibleColumnList columns = ExcelExporter.GetColumns( grid );

      for( int i = 0; i < columns.Count; i++ )
      {
        ExportedCell cell = new ExportedCell();
        cell.Column = offset + i;
        cell.Value = columns[ i ].Title;
        cell.Style = m_headerStyle;
        row.Add( cell );
        this.SetColumnWidth( offset + i, columns[ i ].Width );
      }

      m_rows.Add( row );
    }

    /// <summary>
    /// The data rows of a grid (sorted and grouped as it shows them), each followed by its detail
    /// grids. parentCells are the master row's cells repeated on each row (Joined with
    /// RepeatParentData), or null.
    /// </summary>
    private void AddGridRows( DetailGrid grid, int offset, ArrayList parentCells )
    {
      VisibleColumnList columns = ExcelExporter.GetColumns( grid );
      VisibleDataRowList dataRows = new VisibleDataRowList();

      foreach( DataRow dataRow in grid.GetSortedDataRows( true ) )
      {
        if( dataRow.Visible )
          dataRows.Add( dataRow );
      }

      for( int r = 0; r < dataRows.Count; r++ )
      {
        DataRow dataRow = dataRows[ r ];
        ArrayList row = new ArrayList();

        // The master's own cell objects are added, with their columns unchanged, so they stay left
        // of this grid's cells.
        if( parentCells != null )
          row.AddRange( parentCells );

        for( int i = 0; i < columns.Count; i++ )
        {
          Cell gridCell = dataRow.Cells[ columns[ i ].Index ];

          // A skipped cell leaves a gap, and WriteRow gives the next cell an Index so it keeps its
          // column.
          if( gridCell == null )
            continue;

          ExportedCell cell = new ExportedCell();
          cell.Column = offset + i;
          cell.Value = ( m_cellDataFormat == CellDataFormat.DisplayText ) ? gridCell.GetDisplayText() : gridCell.Value;
          // With styles off, Style is null and the cell is written without a StyleID.
          cell.Style = m_includeGridStyles ? this.GetGridStyle( gridCell ) : null;
          row.Add( cell );
          this.SetColumnWidth( offset + i, columns[ i ].Width );
        }

        m_rows.Add( row );

        if( !m_includeDetailGrids )
          continue;

        VisibleDetailGridList detailGrids = new VisibleDetailGridList();

        foreach( DetailGrid detailGrid in dataRow.DetailGrids )
        {
          if( detailGrid.Visible )
            detailGrids.Add( detailGrid );
        }

        for( int d = 0; d < detailGrids.Count; d++ )
        {
          if( m_detailGridsMode == DetailGridsMode.Joined )
          {
            ArrayList repeated = null;

            if( m_repeatParentData )
            {
              // The copy includes the cells this row itself repeats, so every ancestor level
              // repeats. E.g. 3 master columns and 2 detail columns fill columns 0 to 4.
              repeated = new ArrayList( row );
            }

            // Without repeated data, the master's columns of each detail row stay empty.
            this.AddGridRows( detailGrids[ d ], offset + columns.Count, repeated );
          }
          else
          {
            // Each detail grid gets its own header row, one column right of its master.
            if( m_includeColumnHeaders )
              this.AddHeaderRow( detailGrids[ d ], offset + 1 );

            this.AddGridRows( detailGrids[ d ], offset + 1, null );
          }
        }
      }
    }

    private ExcelStyle GetGridStyle( Cell cell )
    {
      ExcelStyle style = new ExcelStyle( cell );
      // Cells whose styles the dictionary matches share one entry, so one Style element is written
      // per match.
      ExcelStyle existing = m_gridStyles[ style ];

      if( existing != null )
        return existing;

      m_gridStyles.Add( style );
      return style;
    }

    #endregion

    #region Writing

    private void WriteWorkbook( XmlWriter writer )
    {
      writer.WriteStartDocument();
      // Marks the XML as a spreadsheet document for the spreadsheet application.
      writer.WriteProcessingInstruction( "mso-application", "progid=\"Excel.Sheet\"" );
      writer.WriteStartElement( "Workbook", SpreadsheetNamespace );
      writer.WriteAttributeString( "xmlns", "o", null, "urn:schemas-microsoft-com:office:office" );
      writer.WriteAttributeString( "xmlns", "x", null, "urn:schemas-microsoft-com:office:excel" );
      writer.WriteAttributeString( "xmlns", "ss", null, SpreadsheetNamespace );
      writer.WriteAttributeString( "xmlns", "html", null, "http://www.w3.org/TR/REC-html40" );

      writer.WriteStartElement( "Styles", SpreadsheetNamespace );
      this.WriteDefaultStyle( writer );

      if( m_headerStyle != null )
      {
        // The header style gets its ID only here, at write time.
        m_headerStyle.SetID( "ch" );
        this.WriteStyle( writer, m_headerStyle );
      }

      // The grid's styles in the order they were met ("xs1", "xs2"...).
      ExcelStyle[] gridStyles = new ExcelStyle[ m_gridStyles.Count ];

      foreach( ExcelStyle style in m_gridStyles.Values )
        gridStyles[ int.Parse( style.ID.Substring( 2 ), CultureInfo.InvariantCulture ) - 1 ] = style;

      foreach( ExcelStyle style in gridStyles )
        this.WriteStyle( writer, style );

      // Custom styles follow the grid's, even when no cell refers to them.
      foreach( ExcelStyle style in m_customStyles )
        this.WriteStyle( writer, style );

      writer.WriteEndElement(); // Styles

      writer.WriteStartElement( "Worksheet", SpreadsheetNamespace );
      // Every export writes one worksheet named Sheet1.
      new XMLSSAttribute( "Name", "Sheet1" ).WriteWith( writer );
      writer.WriteStartElement( "Table", SpreadsheetNamespace );

      foreach( int width in m_columnWidths )
      {
        writer.WriteStartElement( "Column", SpreadsheetNamespace );
        // Points: 3/4 of a pixel at 96 dpi.
        new XMLSSAttribute( "Width", ( width * 0.75 ).ToString( CultureInfo.InvariantCulture ) ).WriteWith( writer );
        writer.WriteEndElement();
      }

      foreach( ArrayList row in m_rows )
        this.WriteRow( writer, row );

      writer.WriteEndElement(); // Table
      writer.WriteEndElement(); // Worksheet
      writer.WriteEndElement(); // Workbook
      writer.WriteEndDocument();
    }

    private void WriteDefaultStyle( XmlWriter writer )
    {
      writer.WriteStartElement( "Style", SpreadsheetNamespace );
      new XMLSSAttribute( "ID", "Default" ).WriteWith( writer );
      new XMLSSAttribute( "Name", "Normal" ).WriteWith( writer );
      writer.WriteStartElement( "Alignment", SpreadsheetNamespace );
      new XMLSSAttribute( "Vertical", "Bottom" ).WriteWith( writer );
      writer.WriteEndElement();
      // The default style also follows GridLineColor.
      this.WriteBorders( writer );
      writer.WriteEndElement();
    }

    private void WriteStyle( XmlWriter writer, ExcelStyle style )
    {
      writer.WriteStartElement( "Style", SpreadsheetNamespace );
      new XMLSSAttribute( "ID", style.ID ).WriteWith( writer );

      writer.WriteStartElement( "Alignment", SpreadsheetNamespace );
      new XMLSSAttribute( "Horizontal", ExcelExporter.GetHorizontal( style.ContentAlignment ) ).WriteWith( writer );
      new XMLSSAttribute( "Vertical", ExcelExporter.GetVertical( style.ContentAlignment ) ).WriteWith( writer );
      writer.WriteEndElement();

      this.WriteBorders( writer );

      writer.WriteStartElement( "Font", SpreadsheetNamespace );

      if( style.Font != null )
      {
        new XMLSSAttribute( "FontName", style.Font.Name ).WriteWith( writer );
        // SizeInPoints converts fonts sized in other units.
        new XMLSSAttribute( "Size", style.Font.SizeInPoints.ToString( CultureInfo.InvariantCulture ) ).WriteWith( writer );

        if( style.Font.Bold )
          new XMLSSAttribute( "Bold", "1" ).WriteWith( writer );

        if( style.Font.Italic )
          new XMLSSAttribute( "Italic", "1" ).WriteWith( writer );

        if( style.Font.Underline )
          new XMLSSAttribute( "Underline", "Single" ).WriteWith( writer );

        if( style.Font.Strikeout )
          new XMLSSAttribute( "StrikeThrough", "1" ).WriteWith( writer );
      }

      // With an empty fore colour no Color is written, and the colour of the Default style
      // applies.
      if( !style.ForeColor.IsEmpty )
        new XMLSSAttribute( "Color", ExcelExporter.ToHtml( style.ForeColor ) ).WriteWith( writer );

      writer.WriteEndElement();

      // Empty or fully transparent backs get no Interior. Any other alpha is dropped by ToHtml.
      if( !style.BackColor.IsEmpty && ( style.BackColor.A != 0 ) )
      {
        writer.WriteStartElement( "Interior", SpreadsheetNamespace );
        new XMLSSAttribute( "Color", ExcelExporter.ToHtml( style.BackColor ) ).WriteWith( writer );
        new XMLSSAttribute( "Pattern", "Solid" ).WriteWith( writer );
        writer.WriteEndElement();
      }

      writer.WriteEndElement();
    }

    private void WriteBorders( XmlWriter writer )
    {
      writer.WriteStartElement( "Borders", SpreadsheetNamespace );

      if( !m_gridLineColor.IsEmpty )
      {
        foreach( string position in new string[] { "Bottom", "Left", "Right", "Top" } )
        {
          writer.WriteStartElement( "Border", SpreadsheetNamespace );
          new XMLSSAttribute( "Position", position ).WriteWith( writer );
          new XMLSSAttribute( "LineStyle", "Continuous" ).WriteWith( writer );
          new XMLSSAttribute( "Weight", "1" ).WriteWith( writer );
          new XMLSSAttribute( "Color", ExcelExporter.ToHtml( m_gridLineColor ) ).WriteWith( writer );
          writer.WriteEndElement();
        }
      }

      writer.WriteEndElement();
    }

    private void WriteRow( XmlWriter writer, ArrayList row )
    {
      writer.WriteStartElement( "Row", SpreadsheetNamespace );
      int nextColumn = 0;

      foreach( ExportedCell cell in row )
      {
        writer.WriteStartElement( "Cell", SpreadsheetNamespace );

        // Cells skipped (a detail grid's offset) are given by the 1-based index of the next one.
        if( cell.Column != nextColumn )
          new XMLSSAttribute( "Index", ( cell.Column + 1 ).ToString( CultureInfo.InvariantCulture ) ).WriteWith( writer );

        nextColumn = cell.Column + 1;

        // A style without an ID writes no StyleID.
        if( ( cell.Style != null ) && ( cell.Style.ID.Length > 0 ) )
          new XMLSSAttribute( "StyleID", cell.Style.ID ).WriteWith( writer );

        string type;
        string text = ExcelExporter.GetData( cell.Value, out type );

        // A null or DBNull value still writes an empty Cell, which keeps its column.
        if( text != null )
        {
          writer.WriteStartElement( "Data", SpreadsheetNamespace );
          new XMLSSAttribute( "Type", type ).WriteWith( writer );
          writer.WriteString( text );
          writer.WriteEndElement();
        }

        writer.WriteEndElement();
      }

      writer.WriteEndElement();
    }

    /// <summary>
    /// The text and the ss:Type of a value (null for no value).
    /// </summary>
    private static string GetData( object value, out string type )
    {
      // String unless a case below applies.
      type = "String";

      if( ( value == null ) || ( value is DBNull ) )
        return null;

      if( value is bool )
      {
        type = "Boolean";
        return ( ( bool )value ) ? "1" : "0";
      }

      if( value is DateTime )
      {
        type = "DateTime";
        // The form of ss:DateTime, always with the invariant culture and milliseconds.
        return ( ( DateTime )value ).ToString( "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture );
      }

      if( ( value is byte ) || ( value is sbyte ) || ( value is short ) || ( value is ushort ) || ( value is int ) || ( value is uint ) ||
          ( value is long ) || ( value is ulong ) || ( value is float ) || ( value is double ) || ( value is decimal ) )
      {
        type = "Number";
        // Invariant culture, so the decimal separator is always '.', e.g. 1234.5 gives "1234.5" in
        // any culture.
        return Convert.ToString( value, CultureInfo.InvariantCulture );
      }

      // Strings, display text and any other type are written as String in the current culture.
      return Convert.ToString( value, CultureInfo.CurrentCulture );
    }

    private static string GetHorizontal( ContentAlignment alignment )
    {
      switch( alignment )
      {
        case ContentAlignment.TopCenter:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.BottomCenter:
          return "Center";
        case ContentAlignment.TopRight:
        case ContentAlignment.MiddleRight:
        case ContentAlignment.BottomRight:
          return "Right";
        // Left alignments, and any value not matched, give Left.
        default:
          return "Left";
      }
    }

    private static string GetVertical( ContentAlignment alignment )
    {
      switch( alignment )
      {
        case ContentAlignment.TopLeft:
        case ContentAlignment.TopCenter:
        case ContentAlignment.TopRight:
          return "Top";
        case ContentAlignment.MiddleLeft:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.MiddleRight:
          return "Center";
        // Bottom alignments, and any value not matched, give Bottom.
        default:
          return "Bottom";
      }
    }

    private static string ToHtml( Color color )
    {
      // Alpha is dropped, e.g. (128, 255, 0, 16) gives "#FF0010".
      return "#" + color.R.ToString( "X2" ) + color.G.ToString( "X2" ) + color.B.ToString( "X2" );
    }

    #endregion

    private bool m_exportInProgress; // = false
    private bool m_includeColumnHeaders = true;
    private ExcelStyle m_columnHeaderStyle; // = null
    private Color m_gridLineColor = Color.Empty;
    private bool m_includeDetailGrids = true;
    private bool m_includeGridStyles = true;
    private bool m_repeatParentData; // = false
    private CellDataFormat m_cellDataFormat = CellDataFormat.CellValue;
    private DetailGridsMode m_detailGridsMode = DetailGridsMode.Joined;
    private CustomStyleList m_customStyles;
    private GridStyleDictionary m_gridStyles;
    private ExcelStyle m_headerStyle;
    private ArrayList m_rows;
    private ArrayList m_columnWidths;
  }
}
