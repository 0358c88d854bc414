/*
 * Models one sheet of a workbook and converts it to and from the sheet's XML part in the package.
 * It owns its row, column, cell, layout, view, table, validation, picture and hyperlink
 * collections; merged cells and annotations stay null until first needed. Read walks the sheet XML
 * and passes each recognised element to a dedicated reader or to the collection that owns it.
 * Write emits the child elements in a fixed order and then writes the part's relationships. Most
 * editing methods call ValidateCanModify first, and Read and Write raise
 * IgnoreValidationProtections so that loading and saving skip those protection checks.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using Xceed.Document.NET;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Derives from WorkbookElement, so the worksheet itself can be passed to ValidateCanModify as
  /// the element being changed; its own row and column edits identify themselves that way, with an
  /// action name.
  /// </summary>
  public class Worksheet : WorkbookElement
  {
    /// <summary>
    /// Creates every collection eagerly except annotations and merged cells, which stay null until
    /// first touched. Name, Id and Visibility go through their setters. Assigning Name therefore
    /// runs the same length, character and uniqueness checks as a rename, and UpdateDictionary
    /// receives a null previous name.
    /// </summary>
    internal Worksheet( Workbook workbook, string worksheetName, int id, WorksheetVisibility visibility )
      : base( workbook )
    {
      m_rows = new RowCollection( this );
      m_columns = new ColumnCollection( this );
      m_cells = new CellCollection( this );
      m_pageLayout = new PageLayout( this );
      m_sheetView = new SheetView( this );
      m_tables = new TableCollection( this );
      m_dataValidations = new DataValidationCollection( this );
      m_pictures = new PictureCollection( this );
      m_hyperlinks = new HyperlinkCollection( this );
      m_relationshipsData = new List<WorksheetRelationshipData>();
      m_tempConditionnalFormatting = new List<string>();
      m_tempExtLst = new List<string>();

      this.Name = worksheetName;
      this.Id = id;
      this.Visibility = visibility;
    }

    /// <summary>
    /// Lazily creates the collection on first read. Clone, WriteAnnotations and WriteThreadComments
    /// test m_annotations directly, so an untouched sheet never gets an empty collection just from
    /// being saved or copied.
    /// </summary>
    public AnnotationCollection Annotations
    {
      get
      {
        if( m_annotations == null )
        {
          m_annotations = new AnnotationCollection( this );
        }

        return m_annotations;
      }
    }

    /// <summary>
    /// An RGB tab color and a theme tab color are mutually exclusive. Assigning a different value
    /// here nulls TabThemeColor. Assigning the value already held changes nothing, so the other
    /// color survives.
    /// </summary>
    public Xceed.Drawing.Color? TabColor
    {
      get
      {
        return m_tabColor;
      }
      set
      {
        this.Workbook.ValidateCanModify();
        if( m_tabColor != value )
        {
          m_tabColor = value;
          m_tabThemeColor = null;
        }
      }
    }

    /// <summary>
    /// Mirror of TabColor: a changed theme color nulls the RGB color, so WriteSheetProperties never
    /// sees both set.
    /// </summary>
    public ThemeColor TabThemeColor
    {
      get
      {
        return m_tabThemeColor;
      }
      set
      {
        this.Workbook.ValidateCanModify();
        if( m_tabThemeColor != value )
        {
          m_tabThemeColor = value;
          m_tabColor = null;
        }
      }
    }

    /// <summary>
    /// Only the constructor and ReplaceId assign this. ReplaceId also rebuilds UriString from the
    /// new value, keeping the two in step.
    /// </summary>
    public int Id
    {
      get;
      private set;
    }

    public CellCollection Cells
    {
      get
      {
        return m_cells;
      }
    }

    public ColumnCollection Columns
    {
      get
      {
        return m_columns;
      }
    }

    public RowCollection Rows
    {
      get
      {
        return m_rows;
      }
    }

    /// <summary>
    /// Null means the sheet is unprotected. Protect and ReadSheetProtection assign a
    /// WorksheetProtection instance, and Unprotect sets it back to null.
    /// </summary>
    public IReadonlyWorksheetProtection Protection
    {
      get;
      private set;
    }

    public PageLayout PageLayout
    {
      get
      {
        return m_pageLayout;
      }
    }

    public SheetView SheetView
    {
      get
      {
        return m_sheetView;
      }
    }

    /// <summary>
    /// Guarded only by the workbook-level check; sheet protection does not block changing
    /// visibility.
    /// </summary>
    public WorksheetVisibility Visibility
    {
      get
      {
        return m_worksheetVisibility;
      }
      set
      {
        this.Workbook.ValidateCanModify();

        m_worksheetVisibility = value;
      }
    }

    public TableCollection Tables
    {
      get
      {
        return m_tables;
      }
    }

    public DataValidationCollection DataValidations
    {
      get
      {
        return m_dataValidations;
      }
    }

    public PictureCollection Pictures
    {
      get
      {
        return m_pictures;
      }
    }

    public HyperlinkCollection Hyperlinks
    {
      get
      {
        return m_hyperlinks;
      }
    }

    public MergedCellCollection MergedCells
    {
      get
      {
        if( m_mergedCells == null )
        {
          m_mergedCells = new MergedCellCollection( this );
        }

        return m_mergedCells;
      }
    }

    /// <summary>
    /// Validation runs in order: length, then forbidden characters, then uniqueness within the
    /// workbook. The workbook's name-keyed lookup is re-keyed only after all three checks pass. For
    /// example, a 32-character name fails the first check, and "Q1/Q2" fails the second.
    /// </summary>
    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        this.Workbook.ValidateCanModify();

        if( ( value.Length <= 0 ) || ( value.Length > MaxSheetNameCharacters ) )
          throw new InvalidDataException( "The worksheet named " + value + " must be between 1 and " + MaxSheetNameCharacters + " characters." );

        if( value.IndexOfAny( new[] { '\\', '/', '?', '*', '[', ']' } ) != -1 )
          throw new InvalidDataException( "The worksheet named " + value + " must not contain the following characters: \\ / ? * [ or ]." );

        if( this.Workbook.Worksheets.Contains( value ) )
          throw new InvalidDataException( "The worksheet named " + value + " already exists. Try a different one." );

        // The old name is kept because UpdateDictionary needs it to find and replace the entry
        // stored under the previous key.
        string oldSheetName = m_name;
        m_name = value;

        this.Workbook.Worksheets.UpdateDictionary( oldSheetName, m_name, this );
      }
    }

    /// <summary>
    /// Derived from Protection rather than stored, so it cannot drift out of step with Protect and
    /// Unprotect.
    /// </summary>
    public bool IsProtected
    {
      get
      {
        return ( this.Protection != null );
      }
    }

    internal bool IsDynamicValidation
    {
      get;
      set;
    }

    /// <summary>
    /// While true, ValidateCanModify returns immediately. Read and Write set it for their whole run
    /// so that loading a protected sheet, or saving one, is not rejected by its own protection.
    /// </summary>
    internal bool IgnoreValidationProtections
    {
      get;
      set;
    }

    internal ushort InitialColumnCount
    {
      get;
      set;
    }

    /// <summary>
    /// Chooses between a "chartsheet" and a "worksheet" root element in Write, and makes Write skip
    /// sheetData.
    /// </summary>
    internal bool IsChartWorksheet
    {
      get;
      set;
    }

    /// <summary>
    /// Created on demand by ReadDrawing, or by WriteDrawing when pictures exist and nothing was
    /// read.
    /// </summary>
    internal Drawing Drawing
    {
      get;
      set;
    }

    /// <summary>
    /// When this list is non-empty after the XML is written, Write writes these relationships onto
    /// the sheet's package part.
    /// </summary>
    internal List<WorksheetRelationshipData> RelationshipsData
    {
      get
      {
        return m_relationshipsData;
      }
    }

    /// <summary>
    /// Relative package URI of this sheet's part. It is used to look up the part when reading
    /// tables, drawings, hyperlinks and annotations, and when writing relationships and new table
    /// parts. ReplaceId and Clone set it to "/xl/worksheets/sheet{id+1}.xml".
    /// </summary>
    internal string UriString
    {
      get;
      set;
    }

    /// <summary>
    /// Evaluates every formula cell in enumeration order. The first cell that fails aborts the
    /// loop, and cells already recalculated keep their new values.
    /// </summary>
    public void CalculateFormulas()
    {
      this.ValidateCanModify( this );

      foreach( Cell cell in this.Cells )
      {
        if( cell.IsFormula() )
        {
          try
          {
            cell.CalculateFormula();
          }
          catch( Exception e )
          {
            // The original exception's message is prepended and the failing cell's address is
            // added. The original exception is not attached as the inner exception.
            throw new InvalidDataException( e.Message + " Formula in cell " + cell.Address + " can't be evaluated either because syntax is wrong or function is not supported. Please refer to documentation for supported formula functions." );
          }
        }
      }
    }

    /// <summary>
    /// Dispatches on the runtime type of data, and the order of the tests decides which importer
    /// wins. The protection check runs before the null test, so a protected sheet throws even when
    /// data is null. Otherwise null imports nothing and returns 0, and a missing options object is
    /// replaced by a default ImportOptions.
    /// </summary>
    public int ImportData( object data, ImportOptions options = null )
    {
      this.ValidateCanModify( this );

      if( data == null )
      {
        return 0;
      }

      if( options == null )
      {
        options = new ImportOptions();
      }

      // ArrayList is tested first because it also implements ICollection and would otherwise reach
      // the generic collection importer.
      ArrayList arrayList = data as ArrayList;
      if( arrayList != null )
      {
        return new ArrayListImporter( arrayList ).Import( this, options );
      }

      // Only two-dimensional arrays are matched here. A one-dimensional array falls through to the
      // ICollection branch, since every Array implements ICollection.
      Array array = data as Array;
      if( array != null && array.Rank == 2 )
      {
        return new TwoDimensionsArrayImporter( array ).Import( this, options );
      }

      IDictionary dictionnary = data as IDictionary;
      if( dictionnary != null )
      {
        return new DictionaryImporter( dictionnary ).Import( this, options );
      }

      System.Data.DataTable dataTable = data as System.Data.DataTable;
      if( dataTable != null )
      {
        return new DataTableImporter( dataTable ).Import( this, options );
      }

      // A DataView is imported through its underlying Table. It must be tested before ICollection,
      // which DataView also satisfies through IList.
      System.Data.DataView dataView = data as System.Data.DataView;
      if( dataView != null )
      {
        return new DataTableImporter( dataView.Table ).Import( this, options );
      }

      ICollection collection = data as ICollection;
      if( collection != null )
      {
        return new CollectionImporter( collection ).Import( this, options );
      }

      // A string is treated as the path of a CSV file; a string does not implement ICollection, so
      // it reaches this branch.
      string strFullPath = data as string;
      if( strFullPath != null )
      {
        return new CSVImporter( strFullPath ).Import( this, options );
      }

      Stream stream = data as Stream;
      if( stream != null )
      {
        return new CSVImporter( stream ).Import( this, options );
      }

      throw new InvalidOperationException( "Can't import this data format. Supported data formats are: Array, 2D-Array, ArrayList, ICollection, IDictionary, DataTable, DataView or CSV path/stream. " );
    }

    /// <summary>
    /// Three bounds are checked before anything moves. The insertion point must be non-negative,
    /// the inserted block must end before MaxColumnCount, and the last active column shifted right
    /// by count must still fit. After shifting the ids, the new columns copy the style of the
    /// column just left of the insertion point.
    /// </summary>
    public void InsertColumns( int columnId, int count = 1 )
    {
      this.ValidateCanModify( this, InsertColumnsFunction );

      if( columnId < 0 )
      {
        throw new ArgumentOutOfRangeException( "Can't insert columns. ColumnId " + columnId + " must be greater than or equal to 0." );
      }

      // With count = 1 this rejects any columnId of MaxColumnCount - 1 or more, so the final
      // column can never be an insertion point.
      if( ( columnId + count ) >= Column.MaxColumnCount )
      {
        throw new ArgumentOutOfRangeException( "Can't insert columns. ColumnId " + columnId + " must be less than " + Column.MaxColumnCount );
      }

      // Guards the columns being pushed right, not the new ones. If the last used column is
      // MaxColumnCount - 2, inserting 2 columns anywhere throws, because that column would move to
      // MaxColumnCount.
      if( this.Columns.GetLastActiveColumnId() + count >= Column.MaxColumnCount )
      {
        throw new ArgumentOutOfRangeException( "Can't insert columns because some Columns will be shifted outside the boundries of the worksheet." );
      }

      this.Columns.UpdateColumnIds( columnId, count );
      this.Columns.CopyStyleFrom( columnId - 1, columnId, count );
    }

    /// <summary>
    /// Converts a column letter through CellHelper, then applies the same checks and shifting as
    /// the numeric overload.
    /// </summary>
    public void InsertColumns( string columnId, int count = 1 )
    {
      this.InsertColumns( CellHelper.ConvertLetterToNumber( columnId ), count );
    }

    /// <summary>
    /// Row counterpart of InsertColumns. The block must fit below MaxRowCount, the last active row
    /// shifted down by count must still fit, and the inserted rows copy the style of row rowId - 1
    /// after the ids move.
    /// </summary>
    public void InsertRows( int rowId, int count = 1 )
    {
      this.ValidateCanModify( this, InsertRowsFunction );

      if( rowId < 0 )
      {
        throw new ArgumentOutOfRangeException( "Can't insert rows. RowId " + rowId + " must be greater than or equal to 0." );
      }

      if( ( rowId + count ) >= Row.MaxRowCount )
      {
        throw new ArgumentOutOfRangeException( "Can't insert rows. RowId " + rowId + "  must be less than " + Row.MaxRowCount );
      }

      if( this.Rows.GetLastActiveRowId() + count >= Row.MaxRowCount )
      {
        throw new ArgumentOutOfRangeException( "Can't insert rows because some rows will be shifted outside the boundries of the worksheet." );
      }

      this.Rows.UpdateRowIds( rowId, count );
      this.Rows.CopyStyleFrom( rowId - 1, rowId, count );
    }

    /// <summary>
    /// Deleting is a negative shift of the column ids. A count that runs past the sheet's edge is
    /// shortened rather than rejected. For example, with columnId = MaxColumnCount - 3 and count =
    /// 10, count becomes 3.
    /// </summary>
    public void DeleteColumns( int columnId, int count = 1 )
    {
      this.ValidateCanModify( this, DeleteColumnsFunction );

      if( columnId < 0 )
      {
        throw new ArgumentOutOfRangeException( "Can't delete columns. ColumnId " + columnId + " must be greater than or equal to 0." );
      }

      if( columnId >= Column.MaxColumnCount )
      {
        throw new ArgumentOutOfRangeException( "Can't delete columns. ColumnId " + columnId + " must be less than " + Column.MaxColumnCount );
      }

      if( ( columnId + count ) > ( Column.MaxColumnCount - 1 ) )
      {
        count = Column.MaxColumnCount - columnId;
      }

      this.Columns.UpdateColumnIds( columnId, -count );
    }

    public void DeleteColumns( string columnId, int count = 1 )
    {
      this.DeleteColumns( CellHelper.ConvertLetterToNumber( columnId ), count );
    }

    /// <summary>
    /// Row counterpart of DeleteColumns. It shortens an oversized count to MaxRowCount - rowId,
    /// then shifts the row ids by -count.
    /// </summary>
    public void DeleteRows( int rowId, int count = 1 )
    {
      this.ValidateCanModify( this, DeleteRowsFunction );

      if( rowId < 0 )
      {
        throw new ArgumentOutOfRangeException( "Can't delete rows. RowId " + rowId + " must be greater than or equal to 0." );
      }

      if( rowId >= Row.MaxRowCount )
      {
        throw new ArgumentOutOfRangeException( "Can't delete rows. RowId " + rowId + " must be less than " + Row.MaxRowCount );
      }

      if( ( rowId + count ) > ( Row.MaxRowCount - 1 ) )
      {
        count = Row.MaxRowCount - rowId;
      }

      this.Rows.UpdateRowIds( rowId, -count );
    }

    /// <summary>
    /// Builds a CellRange from the arguments and then re-reads the four bounds from its starting
    /// and ending elements, so the shift uses the corners CellRange settled on. The range is
    /// cleared before the shift, and the false flag tells UpdateCellIds to close the gap rather
    /// than open one.
    /// </summary>
    public void DeleteRange( int startingRowId, int startingColumnId, int endingRowId, int endingColumnId, DeleteRangeShiftType shiftType )
    {
      this.ValidateCanModify( this );

      CellRange cellRange = new CellRange( this, startingRowId, startingColumnId, endingRowId, endingColumnId );
      startingRowId = cellRange.StartingElement.RowId;
      startingColumnId = cellRange.StartingElement.ColumnId;
      endingRowId = cellRange.EndingElement.RowId;
      endingColumnId = cellRange.EndingElement.ColumnId;

      cellRange.Clear();

      if( shiftType == DeleteRangeShiftType.ShiftCellsUp )
      {
        this.Rows.UpdateCellIds( startingRowId, endingRowId, startingColumnId, endingColumnId, false );
      }
      else if( shiftType == DeleteRangeShiftType.ShiftCellsLeft )
      {
        this.Columns.UpdateCellIds( startingRowId, endingRowId, startingColumnId, endingColumnId, false );
      }
      else
      {
        throw new NotSupportedException( "This shift type is not supported." );
      }
    }

    /// <summary>
    /// Resolves both addresses through the Cells indexer. The protection check happens inside the
    /// numeric overload.
    /// </summary>
    public void DeleteRange( string startingCellAddress, string endingCellAddress, DeleteRangeShiftType shiftType )
    {
      Cell startingCell = this.Cells[ startingCellAddress ];
      Cell endingCell = this.Cells[ endingCellAddress ];

      this.DeleteRange( startingCell.RowId, startingCell.ColumnId, endingCell.RowId, endingCell.ColumnId, shiftType );
    }

    /// <summary>
    /// Opens a gap for the range by passing true to UpdateCellIds. It then styles the vacated cells
    /// from the row above when shifting down, or from the column to the left when shifting right.
    /// </summary>
    public void InsertRange( int startingRowId, int startingColumnId, int endingRowId, int endingColumnId, InsertRangeShiftType shiftType )
    {
      this.ValidateCanModify( this );

      CellRange cellRange = new CellRange( this, startingRowId, startingColumnId, endingRowId, endingColumnId );
      startingRowId = cellRange.StartingElement.RowId;
      startingColumnId = cellRange.StartingElement.ColumnId;
      endingRowId = cellRange.EndingElement.RowId;
      endingColumnId = cellRange.EndingElement.ColumnId;

      if( shiftType == InsertRangeShiftType.ShiftCellsDown )
      {
        this.Rows.UpdateCellIds( startingRowId, endingRowId, startingColumnId, endingColumnId, true );
        this.Rows.CopyCellStylesFromPrecedingRow( startingRowId, endingRowId, startingColumnId, endingColumnId );
      }
      else if( shiftType == InsertRangeShiftType.ShiftCellsRight )
      {
        this.Columns.UpdateCellIds( startingRowId, endingRowId, startingColumnId, endingColumnId, true );
        this.Columns.CopyCellStylesFromPrecedingColumn( startingRowId, endingRowId, startingColumnId, endingColumnId );
      }
      else
      {
        throw new NotSupportedException( "This shift type is not supported." );
      }
    }

    /// <summary>
    /// Address form of InsertRange, resolved through the Cells indexer like DeleteRange.
    /// </summary>
    public void InsertRange( string startingCellAddress, string endingCellAddress, InsertRangeShiftType shiftType )
    {
      Cell startingCell = this.Cells[ startingCellAddress ];
      Cell endingCell = this.Cells[ endingCellAddress ];

      this.InsertRange( startingCell.RowId, startingCell.ColumnId, endingCell.RowId, endingCell.ColumnId, shiftType );
    }

    /// <summary>
    /// Does not go through ValidateCanModify; the only guard is that the sheet is not already
    /// protected. The protection object is stored as given, so the caller's instance becomes the
    /// sheet's live settings. With a password, the salt, hash and iteration count produced by
    /// Encryption.Encrypt are stored on it. Without one, none of those fields are set here.
    /// </summary>
    public void Protect( WorksheetProtection protection = null, string password = null )
    {
      if( this.IsProtected )
      {
        throw new InvalidOperationException( "Worksheet is already protected. Un-protect it first with a call to Worksheet.Unprotect()." );
      }

      if( protection == null )
        protection = new WorksheetProtection();

      if( !string.IsNullOrEmpty( password ) )
      {
        Encryption encryption = Encryption.Encrypt( password );

        protection.Salt = encryption.Salt;
        protection.Hash = encryption.Hash;
        protection.SpinCount = encryption.Iterations;
      }

      this.Protection = protection;
    }

    /// <summary>
    /// Does nothing on an unprotected sheet. A password is checked only when the stored protection
    /// carries a hash or a salt: the supplied password is hashed with the stored salt and spin
    /// count and compared to the stored hash. On a mismatch it throws and the sheet stays
    /// protected.
    /// </summary>
    public void Unprotect( string password = null )
    {
      if( !this.IsProtected )
        return;

      // Protection is only ever assigned WorksheetProtection instances in this class, so the cast
      // to the writable type holds here.
      WorksheetProtection currentProtection = this.Protection as WorksheetProtection;

      if( ( !string.IsNullOrEmpty( currentProtection.Hash ) ) || ( !string.IsNullOrEmpty( currentProtection.Salt ) ) )
      {
        string hash = Encryption.Decrypt( password, currentProtection.Salt, currentProtection.SpinCount );

        if( currentProtection.Hash != hash )
        {
          throw new InvalidOperationException( "The password you supplied to unprotect the worksheet is not correct." );
        }
      }

      this.Protection = null;
    }

    /// <summary>
    /// Checks protection for the whole sheet, then lets HelperFunctions search every cell, and
    /// returns its count.
    /// </summary>
    public int ReplaceContent( object searchValue, object newValue )
    {
      this.ValidateCanModify( this );

      return HelperFunctions.ReplaceContent( searchValue, newValue, this.Cells );
    }

    public int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues )
    {
      this.ValidateCanModify( this );

      return HelperFunctions.ReplaceContents<TSearch, TNew>( searchValues, newValues, this.Cells );
    }

    /// <summary>
    /// Clears the flags one at a time. Hyperlinks and annotations are cleared first, so they are
    /// also cleared when the All fast path returns early. Reading Annotations creates the
    /// collection if it did not exist yet.
    /// </summary>
    public void Clear( ClearOptions clearOptions = ClearOptions.All )
    {
      this.ValidateCanModify( this );

      if( ( clearOptions & ClearOptions.Hyperlinks ) != 0 )
      {
        this.Hyperlinks.Clear();
      }

      if( ( clearOptions & ClearOptions.Annotations ) != 0 )
      {
        this.Annotations.Clear();
      }

      // Only the exact value All takes the wholesale path, which empties the row and column
      // collections instead of clearing each row.
      if( clearOptions == ClearOptions.All )
      {
        //optimized way to clear the contents and styles of the worksheet
        this.Rows.Clear();
        this.Columns.Clear();
        return;
      }

      // For partial options each row clears itself according to the same flags. Column styles are
      // left alone on this path.
      if( ( ( clearOptions & ClearOptions.Contents ) != 0 ) || ( ( clearOptions & ClearOptions.Styles ) != 0 ) )
      {
        foreach( Row r in this.Rows )
          r.Clear( clearOptions );
      }
    }

    public void ClearAllDataValidations()
    {
      this.ValidateCanModify( this );

      this.DataValidations.Clear();
    }

    public void RemoveDataValidation( DataValidation dataValidation )
    {
      this.ValidateCanModify( this );

      this.DataValidations.Remove( dataValidation );
    }


    /// <summary>
    /// Maps the sheet-state attribute of the workbook XML. "veryHidden" maps to Collapsed, and
    /// anything unrecognised, including null, maps to Visible.
    /// </summary>
    internal static WorksheetVisibility GetVisibilityFromString( string visilibityString )
    {
      if( visilibityString == "hidden" )
        return WorksheetVisibility.Hidden;

      if( visilibityString == "veryHidden" )
        return WorksheetVisibility.Collapsed;

      return WorksheetVisibility.Visible;
    }

    /// <summary>
    /// Inverse of GetVisibilityFromString, so a sheet read as Collapsed is written back as
    /// "veryHidden".
    /// </summary>
    internal static string GetVisibilityStringFromVisibility( WorksheetVisibility visibility )
    {
      if( visibility == WorksheetVisibility.Hidden )
        return "hidden";

      if( visibility == WorksheetVisibility.Collapsed )
        return "veryHidden";

      return "visible";
    }

    /// <summary>
    /// Loads the sheet XML in one forward pass. Elements are matched by name at any depth, and the
    /// helper readers move the same reader forward past what they consume. The split columns and
    /// rows of the sheet view are updated only after the loop, once every column and row has been
    /// read.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      IgnoreValidationProtections = true;

      while( xmlReader.Read() )
      {
        // Skips elements that are self-closing and have no attributes, such as a bare "<cols/>",
        // since there is nothing to read. End tags pass this test but match no case they are not
        // expected to.
        if( xmlReader.HasAttributes || !xmlReader.IsEmptyElement )
        {
          switch( xmlReader.Name )
          {
            case "sheetPr":
              this.ReadSheetProperties( xmlReader );
              break;
            case "sheetView":
              this.SheetView.Read( xmlReader );
              break;
            case "cols":
              this.ReadColumns( xmlReader );
              break;
            case "sheetData":
              this.ReadSheetData( xmlReader );
              break;
            case "conditionalFormatting":
              this.ReadConditionalFormatting( xmlReader );
              break;
            case "extLst":
              this.ReadExtLst( xmlReader );
              break;
            case "sheetProtection":
              this.ReadSheetProtection( xmlReader );
              break;
            case "tableParts":
              this.ReadTableParts( xmlReader );
              break;
            case "mergeCells":
              this.ReadMergeCells( xmlReader );
              break;
            case "hyperlinks":
              this.ReadHyperlink( xmlReader );
              break;
            case "dataValidations":
              this.DataValidations.Read( xmlReader );
              break;
            case "drawing":
              this.ReadDrawing( xmlReader );
              break;
            case "legacyDrawing":
              this.ReadAnnotation( xmlReader );
              break;
            case "pageMargins":
              {
                this.PageLayout.Margins.Read( xmlReader );
              }
              break;
            case "pageSetup":
              {
                this.PageLayout.ReadPageSetup( xmlReader );
              }
              break;
            case "rowBreaks":
              {
                this.PageLayout.ReadBreaks( xmlReader, BreakType.Row );
              }
              break;
            case "colBreaks":
              {
                this.PageLayout.ReadBreaks( xmlReader, BreakType.Column );
              }
              break;
            case "printOptions":
              {
                this.PageLayout.ReadPrintOptions( xmlReader );
              }
              break;
            default:
              break;
          }
        }
      }

      if( this.SheetView != null )
        this.SheetView.UpdateSplitColumnsRows();

      IgnoreValidationProtections = false;
    }

    /// <summary>
    /// Writes the sheet XML to the stream. A null stream returns without touching the protection
    /// flag. The child calls follow the element sequence the format requires, so reordering them
    /// produces a file that other readers may reject.
    /// </summary>
    internal void Write( Stream destinationStream )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( destinationStream == null )
        return;

      IgnoreValidationProtections = true;

      XmlWriterSettings xmlWriterSettings = new XmlWriterSettings { Indent = true, IndentChars = " " };
      using( XmlWriter xmlWriter = XmlWriter.Create( destinationStream, xmlWriterSettings ) )
      {
        xmlWriter.WriteProcessingInstruction( "xml", @"version=""1.0"" encoding=""UTF-8"" standalone=""yes""" );

        // The main namespace becomes the default namespace on the root. Declaring the "r" prefix
        // here lets every r:id attribute written below reuse it.
        xmlWriter.WriteStartElement( this.IsChartWorksheet ? "chartsheet" : "worksheet", Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "r", null, Workbook.r.NamespaceName );

        //sheetPr must come first
        this.WriteSheetProperties( xmlWriter );
        this.WriteSheetViews( xmlWriter );
        this.WriteColumns( xmlWriter );

        //If worksheet is chartSheet, no need to write sheetData since it is not allowed by dtd.
        if( !this.IsChartWorksheet )
          this.WriteSheetData( xmlWriter );

        //sheetProtection must be here
        this.WriteSheetProtection( xmlWriter );

        //mergeCells must be here
        this.WriteMergeCells( xmlWriter );

        //conditionalFormatting must be here
        this.WriteConditionalFormatting( xmlWriter );

        this.WriteDataValidations( xmlWriter );
        // Writes nothing into this XML; it adds threaded comment parts to the package directly.
        this.WriteThreadComments();
        this.WriteHyperlinks( xmlWriter );

        //Must be here, "printOptions is after hyperlinks in the sequence"
        this.WritePrintOptions( xmlWriter );

        //pageMargins must be here
        this.WritePageMargins( xmlWriter );
        //pageSetup must be here
        this.WritePageSetup( xmlWriter );
        //rowBreaks and colBreaks must be here
        this.WritePageBreaks( xmlWriter );

        this.WriteDrawing( xmlWriter );
        this.WriteAnnotations( xmlWriter );

        this.WriteTableParts( xmlWriter );

        //extLst must be here
        this.WriteExtLst( xmlWriter );

        xmlWriter.WriteFullEndElement();
      }

      // Relationships are written only after the XmlWriter is disposed, so the sheet part's
      // content is complete first.
      if( this.RelationshipsData.Count() > 0 )
      {
        PackagePart worksheetPart = this.Workbook.Package.GetPart( new System.Uri( UriString, System.UriKind.Relative ) );
        HelperFunctions.WriteRelationships( Workbook, worksheetPart, this.RelationshipsData );
      }
      IgnoreValidationProtections = false;
    }

    /// <summary>
    /// Keeps Id and part URI in step. Id 0 gives "/xl/worksheets/sheet1.xml" and id 4 gives
    /// "sheet5.xml".
    /// </summary>
    internal void ReplaceId( int newId )
    {
      this.Id = newId;
      this.UriString = "/xl/worksheets/sheet" + ( newId + 1 ) + ".xml";
    }

    /// <summary>
    /// Builds a new sheet with the given name and id, which runs the Name setter's checks, and then
    /// swaps in clones of each collection. Merged cells and annotations are cloned only if they
    /// exist on the source. Protection, Drawing and RelationshipsData are not carried over, so the
    /// copy starts unprotected with no relationships.
    /// </summary>
    internal Worksheet Clone( string worksheetName, int worksheetId )
    {
      Worksheet newWorksheet = new Worksheet( this.Workbook, worksheetName, worksheetId, this.Visibility );
      newWorksheet.UriString = "/xl/worksheets/sheet" + ( worksheetId + 1 ) + ".xml";

      newWorksheet.m_columns = this.Columns.Clone( newWorksheet );
      newWorksheet.m_rows = this.Rows.Clone( newWorksheet );
      newWorksheet.m_sheetView = this.SheetView.Clone( newWorksheet );
      newWorksheet.m_pageLayout = this.PageLayout.Clone( newWorksheet );
      newWorksheet.m_tables = this.Tables.Clone( newWorksheet );
      newWorksheet.m_hyperlinks = this.Hyperlinks.Clone( newWorksheet );
      // Raw XML fragments are copied into new lists, so clearing them during one sheet's Write
      // does not empty the other sheet's list.
      newWorksheet.m_tempConditionnalFormatting = new List<string>( m_tempConditionnalFormatting );

      newWorksheet.m_tempExtLst = new List<string>( m_tempExtLst );

      // Goes through the property setter, so the workbook-level modify check applies. Because the
      // two tab colors exclude each other, at most one of this assignment and the theme assignment
      // below leaves a value.
      newWorksheet.TabColor = this.TabColor;
      newWorksheet.m_dataValidations = this.DataValidations.Clone( newWorksheet );

      if( this.TabThemeColor != null )
      {
        newWorksheet.TabThemeColor = this.TabThemeColor.Clone();
      }

      newWorksheet.m_pictures = this.Pictures.Clone( newWorksheet );

      if( m_mergedCells != null )
      {
        newWorksheet.m_mergedCells = this.MergedCells.Clone( newWorksheet );
      }

      if( this.m_annotations != null )
      {
        newWorksheet.m_annotations = this.Annotations.Clone( newWorksheet );
      }

      newWorksheet.Visibility = this.Visibility;

      return newWorksheet;
    }

    /// <summary>
    /// Returns silently when the sheet is unprotected, the element is null, or protections are
    /// being ignored. Otherwise it looks for one allow rule matching the element's type and action,
    /// and throws if none matches. On a protected sheet, a worksheet action with no name, such as
    /// Clear or ImportData, always throws. A Cell passes only for "Style" with AllowFormatCells.
    /// </summary>
    internal void ValidateCanModify( WorkbookElement element, string actionName = null )
    {
      if( !this.IsProtected || element == null || IgnoreValidationProtections )
        return;

      if( ( element is Cell ) && ( actionName == "Style" ) )
      {
        if( this.Protection.AllowFormatCells )
          return;
      }

      if( element is Column )
      {
        if( this.Protection.AllowFormatColumns )
          return;
      }

      if( element is Row )
      {
        if( this.Protection.AllowFormatRows )
          return;
      }

      if( element is Worksheet )
      {
        if( actionName == InsertColumnsFunction && this.Protection.AllowInsertColumns )
          return;

        if( ( actionName == InsertRowsFunction ) && this.Protection.AllowInsertRows )
          return;

        if( ( actionName == DeleteColumnsFunction ) && this.Protection.AllowDeleteColumns )
          return;

        if( ( actionName == DeleteRowsFunction ) && this.Protection.AllowDeleteRows )
          return;
      }

      if( ( element is HyperlinkCollection ) && ( actionName == "InsertHyperlink" ) && this.Protection.AllowInsertHyperlinks )
        return;

      if( ( element is PictureCollection ) && this.Protection.AllowEditObjects )
        return;

      // A picture passes when objects may be edited, or when its own client data is not locked,
      // even if the sheet forbids editing objects.
      if( ( element is Picture ) && ( this.Protection.AllowEditObjects || !( ( element as Picture ).DrawingClientData.Locked ) ) )
        return;

      if( ( ( element is AnnotationCollection ) || ( element is Comment ) ) && ( this.Protection.AllowEditObjects ) )
        return;

      // A note passes in three cases: objects are editable, its text is not locked, or the note
      // itself is unlocked and the action is not "Text". For example, an unlocked note with locked
      // text can be moved but not re-worded.
      if( ( element is Note ) )
      {
        if( this.Protection.AllowEditObjects )
          return;

        if( !( element as Note ).Protection.LockText )
          return;

        if( !( element as Note ).Protection.Locked && actionName != "Text" )
          return;
      }

      throw new InvalidOperationException( "You are trying to modify a protected worksheet. Unprotect it first." );
    }


    /// <summary>
    /// Consumes nodes until the closing "cols" tag and hands each "col" element to ReadColumn,
    /// which may expand it to several columns.
    /// </summary>
    private void ReadColumns( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "col" )
        {
          this.ReadColumn( xmlReader );
        }

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "cols" ) )
        {
          break;
        }
      }
    }

    /// <summary>
    /// For each "row" element, ReadRow sets up the row from its attributes and then that row reads
    /// its cells from the same reader, leaving the reader after them.
    /// </summary>
    private void ReadSheetData( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "row" )
        {
          this.ReadRow( xmlReader ).ReadCells( xmlReader );
        }

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "sheetData" ) )
        {
          break;
        }
      }
    }

    /// <summary>
    /// ReadSubtree limits reading to this element, and the first Read positions on it. ReadOuterXml
    /// captures the whole element, tags included, as a string. Closing the subtree reader leaves
    /// the outer reader on the element's end node, so the main loop resumes after it.
    /// </summary>
    private void ReadConditionalFormatting( XmlReader xmlReader )
    {
      XmlReader subReader = xmlReader.ReadSubtree();
      subReader.Read();
      m_tempConditionnalFormatting.Add( subReader.ReadOuterXml() );
      subReader.Close();
    }

    /// <summary>
    /// Same capture as ReadConditionalFormatting: the whole extLst element is kept as raw XML and
    /// written back unchanged by WriteExtLst.
    /// </summary>
    private void ReadExtLst( XmlReader xmlReader )
    {
      XmlReader subReader = xmlReader.ReadSubtree();
      subReader.Read();
      m_tempExtLst.Add( subReader.ReadOuterXml() );
      subReader.Close();
    }

    /// <summary>
    /// Protection is created only when sheet="1", so a sheetProtection element without it leaves
    /// the sheet unprotected. Each allow flag is true only when its attribute is exactly "0"; a
    /// missing attribute reads as false. This matches WriteSheetProtection, which writes "0" only
    /// for allowed actions. A missing spinCount becomes 0, and a non-numeric one makes int.Parse
    /// throw.
    /// </summary>
    private void ReadSheetProtection( XmlReader xmlReader )
    {
      if( xmlReader.GetAttribute( "sheet" ) != "1" )
        return;

      this.Protection = new WorksheetProtection
      {
        AllowDeleteColumns = ( xmlReader.GetAttribute( "deleteColumns" ) == "0" ),
        AllowDeleteRows = ( xmlReader.GetAttribute( "deleteRows" ) == "0" ),
        AllowEditObjects = ( xmlReader.GetAttribute( "objects" ) == "0" ),
        AllowFormatCells = ( xmlReader.GetAttribute( "formatCells" ) == "0" ),
        AllowFormatColumns = ( xmlReader.GetAttribute( "formatColumns" ) == "0" ),
        AllowFormatRows = ( xmlReader.GetAttribute( "formatRows" ) == "0" ),
        AllowInsertColumns = ( xmlReader.GetAttribute( "insertColumns" ) == "0" ),
        AllowInsertHyperlinks = ( xmlReader.GetAttribute( "insertHyperlinks" ) == "0" ),
        AllowInsertRows = ( xmlReader.GetAttribute( "insertRows" ) == "0" ),
        AllowSelectLockedCells = ( xmlReader.GetAttribute( "selectLockedCells" ) == "0" ),
        AllowSelectUnlockedCells = ( xmlReader.GetAttribute( "selectUnlockedCells" ) == "0" ),
        AllowUseAutoFilter = ( xmlReader.GetAttribute( "autoFilter" ) == "0" ),
        AlgorithmName = xmlReader.GetAttribute( "algorithmName" ),
        Salt = xmlReader.GetAttribute( "saltValue" ),
        SpinCount = !string.IsNullOrEmpty( xmlReader.GetAttribute( "spinCount" ) ) ? int.Parse( xmlReader.GetAttribute( "spinCount" ) ) : 0,
        Hash = xmlReader.GetAttribute( "hashValue" )
      };
    }

    /// <summary>
    /// Fetches the sheet part and its table relationships once, on the first "tablePart", and
    /// reuses them for the rest. Each r:id is resolved to a relationship, and ids with no matching
    /// relationship are skipped. The target's file name is rebased under "/xl/tables". Each part
    /// that exists is added to Tables under that URI and parsed from its own stream.
    /// </summary>
    private void ReadTableParts( XmlReader xmlReader )
    {
      PackagePart sheetPart = null;
      Dictionary<String, PackageRelationship> packageRelationshipDict = null;
      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "tablePart" )
        {
          string tableRelationshipId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );
          if( sheetPart == null )
          {
            sheetPart = this.Workbook.Package.GetPart( new System.Uri( this.UriString, System.UriKind.Relative ) );
            if( packageRelationshipDict == null )
            {
              packageRelationshipDict = sheetPart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/table" ).ToDictionary( x => x.Id );
            }
          }

          PackageRelationship packageRelationship;
          if( packageRelationshipDict.TryGetValue( tableRelationshipId, out packageRelationship ) )
          {
            // Keeps only the file name from the relationship target. A target of
            // "../tables/table2.xml" becomes "/xl/tables/table2.xml".
            string tablePartUri = @"/xl/tables" + packageRelationship.TargetUri.OriginalString.Substring( packageRelationship.TargetUri.OriginalString.LastIndexOf( '/' ) );
            PackagePart tablePart = this.Workbook.Package.GetPart( new System.Uri( tablePartUri, System.UriKind.Relative ) );

            if( tablePart != null )
            {
              Table tableElement = this.Tables.Add( tablePartUri );

              using( Stream stream = tablePart.GetStream() )
              {
                XmlReader tableXmlReader = XmlReader.Create( stream );
                tableElement.Read( tableXmlReader );
              }
            }
          }
        }

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "tableParts" ) )
        {
          break;
        }
      }
    }

    /// <summary>
    /// Returns at once for a self-closing sheetPr. Otherwise the loop below would keep reading
    /// sibling elements while it looks for a closing tag that never comes. Only tabColor is taken
    /// from inside sheetPr, with "rgb" first, then "theme" with an optional tint, then "indexed".
    /// </summary>
    private void ReadSheetProperties( XmlReader xmlReader )
    {
      if( xmlReader.IsEmptyElement )
        return;

      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "tabColor" )
        {
          string value = xmlReader.GetAttribute( "rgb" );
          if( !string.IsNullOrEmpty( value ) )
          {
            // The rgb attribute is parsed as a hexadecimal integer and handed to Color.Parse.
            // Assigning through the TabColor setter also clears any theme color.
            this.TabColor = Xceed.Drawing.Color.Parse( int.Parse( value, System.Globalization.NumberStyles.HexNumber ) );
          }
          else
          {
            string theme = xmlReader.GetAttribute( "theme" );

            if( !string.IsNullOrEmpty( theme ) )
            {
              string tintString = xmlReader.GetAttribute( "tint" );

              // Enum.Parse accepts the numeric text that WriteSheetProperties writes, for example
              // "4" maps to the ThemeColorType whose value is 4. Tint defaults to 0 and is parsed
              // with the invariant culture, so "0.4" reads the same under any locale.
              this.TabThemeColor = new ThemeColor( (ThemeColorType)( Enum.Parse( typeof( ThemeColorType ), theme ) ), string.IsNullOrEmpty( tintString ) ? 0 : double.Parse( tintString, System.Globalization.CultureInfo.InvariantCulture ) );
            }
            else
            {
              string indexed = xmlReader.GetAttribute( "indexed" );
              if( !string.IsNullOrEmpty( indexed ) )
              {
                this.TabColor = ColorHelper.FromIndexedColor( int.Parse( indexed ) );
              }
            }
          }
        }

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "sheetPr" ) )
        {
          break;
        }
      }
    }

    /// <summary>
    /// The "r" attribute is one-based, so r="1" becomes row 0. A missing or non-numeric attribute
    /// leaves TryParse at 0, which becomes -1 and throws instead of silently landing on the first
    /// row.
    /// </summary>
    private Row ReadRow( XmlReader xmlReader )
    {
      int id;
      int.TryParse( xmlReader.GetAttribute( "r" ), out id );
      id--;
      if( id < 0 )
      {
        throw new InvalidDataException( "Row id should not be a negative value." );
      }

      Row row = this.Rows[ id ];

      row.Read( xmlReader );

      return row;
    }

    /// <summary>
    /// A "col" element covers an inclusive one-based span, and every column in the span reads the
    /// same attributes. For example, min="2" max="4" reads columns 1, 2 and 3. A max beyond the
    /// sheet is clamped to the last column. A missing min or max makes int.Parse throw.
    /// </summary>
    private void ReadColumn( XmlReader xmlReader )
    {
      string minId = xmlReader.GetAttribute( "min" );
      string maxId = xmlReader.GetAttribute( "max" );

      int iMinId = int.Parse( minId ) - 1;
      int iMaxId = int.Parse( maxId ) - 1;

      if( ( iMinId < 0 ) || ( iMaxId < 0 ) )
      {
        throw new InvalidDataException( "Column id should not be a negative value." );
      }

      if( iMaxId >= Column.MaxColumnCount )
      {
        iMaxId = Column.MaxColumnCount - 1;
      }

      for( int i = iMinId; i <= iMaxId; ++i )
      {
        this.Columns[ i ].Read( xmlReader );
      }
    }

    /// <summary>
    /// Resolves the drawing relationship from the sheet part by r:id and rebases the target's file
    /// name under "/xl/drawings". A Drawing is created only if none exists yet, then parsed from
    /// the drawing part along with the part itself.
    /// </summary>
    private void ReadDrawing( XmlReader xmlReader )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlReader == null )
        return;

      PackagePart sheetPart = this.Workbook.Package.GetPart( new Uri( UriString, UriKind.Relative ) );
      if( sheetPart != null )
      {
        string drawingRelationshipId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );
        Dictionary<String, PackageRelationship> packageRelationshipDict = sheetPart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing" ).ToDictionary( x => x.Id );

        PackageRelationship packageRelationship;
        if( packageRelationshipDict != null && packageRelationshipDict.TryGetValue( drawingRelationshipId, out packageRelationship ) )
        {
          string drawingUri = @"/xl/drawings" + packageRelationship.TargetUri.OriginalString.Substring( packageRelationship.TargetUri.OriginalString.LastIndexOf( '/' ) );
          PackagePart drawingPart = this.Workbook.Package.GetPart( new Uri( drawingUri, UriKind.Relative ) );

          if( drawingPart != null )
          {
            if( this.Drawing == null )
            {
              this.Drawing = new Drawing( this );
            }

            using( Stream stream = drawingPart.GetStream() )
            {
              XmlReader drawingXmlReader = XmlReader.Create( stream );
              this.Drawing.Read( drawingXmlReader, drawingPart );
            }
          }
        }
      }
    }

    private void ReadMergeCells( XmlReader xmlReader )
    {
      MergedCells.Read( xmlReader );
    }

    /// <summary>
    /// The sheet's own package part is passed along with the reader so the hyperlink collection can
    /// resolve relationship-based targets.
    /// </summary>
    private void ReadHyperlink( XmlReader xmlReader )
    {
      PackagePart sheetPart = this.Workbook.Package.GetPart( new Uri( UriString, UriKind.Relative ) );
      this.Hyperlinks.Read( xmlReader, sheetPart );
    }

    /// <summary>
    /// Acts only when the sheet part has at least one comments relationship. In that case it
    /// replaces any existing annotation collection with a new one. Annotations.Read returns a
    /// reader for the legacy drawing, which is consumed only after the comments are read.
    /// </summary>
    private void ReadAnnotation( XmlReader xmlReader )
    {
      PackagePart sheetPart = this.Workbook.Package.GetPart( new Uri( UriString, UriKind.Relative ) );
      string annotationRelationshipId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );
      var commentsRelationships = sheetPart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments" );

      if( commentsRelationships.Count() > 0 )
      {
        this.m_annotations = new AnnotationCollection( this );
        XmlReader vmlDrawingReader = this.Annotations.Read( sheetPart, annotationRelationshipId );

        this.Annotations.Comments.Read( sheetPart );
        this.Annotations.Drawing.Read( vmlDrawingReader );
      }
    }

    /// <summary>
    /// A sheetPr element is always written, even when it ends up empty. The page setup properties
    /// come first inside it, then tabColor when either tab color is set. The theme is written as
    /// the enum's integer value, and tint is written only when non-zero, using the invariant
    /// culture.
    /// </summary>
    private void WriteSheetProperties( XmlWriter xmlWriter )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "sheetPr", Workbook.d.NamespaceName );

      //PageSetupPr
      this.PageLayout.WritePageSetupPr( xmlWriter );

      if( ( this.TabColor != null ) || ( this.TabThemeColor != null ) )
      {
        xmlWriter.WriteStartElement( "tabColor", Workbook.d.NamespaceName );
        if( this.TabColor != null )
        {
          xmlWriter.WriteAttributeString( "rgb", ColorHelper.ToHex( this.TabColor.Value, true ) );
        }
        else if( this.TabThemeColor != null )
        {
          xmlWriter.WriteAttributeString( "theme", ( (int)this.TabThemeColor.Type ).ToString() );

          if( this.TabThemeColor.Tint != 0 )
            xmlWriter.WriteAttributeString( "tint", this.TabThemeColor.Tint.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
        }
        xmlWriter.WriteEndElement();
      }

      xmlWriter.WriteEndElement();
    }

    private void WriteSheetViews( XmlWriter xmlWriter )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "sheetViews", Workbook.d.NamespaceName );
      this.SheetView.Write( xmlWriter );
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Writes nothing unless at least one column has something to write. Writable columns are
    /// run-length merged: consecutive ids with equal XML values become one element spanning
    /// previousColumn to lastColumnId. For example, equal columns 2, 3 and 4 plus a different
    /// column 6 produce two elements, 2–4 and 6. A gap in the ids also ends a run.
    /// </summary>
    private void WriteColumns( XmlWriter xmlWriter )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlWriter == null )
        return;

      //Do not write the columns if all are in default value
      if( m_columns.Any( column => column.CanWrite() ) )
      {
        xmlWriter.WriteStartElement( "cols", Workbook.d.NamespaceName );

        Column previousColumn = null;
        int lastColumnId = -1;

        //Worksheet.Columns contain empty columns with default style 
        //that we should not write if not required.
        foreach( Column column in m_columns )
        {
          if( column.CanWrite() )
          {
            if( previousColumn == null )
            {
              previousColumn = column;
              lastColumnId = column.Id;
            }
            else
            {
              if( ( column.Id == lastColumnId + 1 ) && previousColumn.IsSameValuesToWriteXml( column ) )
              {
                lastColumnId = column.Id;
              }
              else
              {
                previousColumn.Write( xmlWriter, lastColumnId );
                previousColumn = column;
                lastColumnId = column.Id;
              }
            }
          }
        }

        // Flushes the last pending run, which the loop only writes when a following column breaks
        // it.
        if( previousColumn != null )
        {
          previousColumn.Write( xmlWriter, lastColumnId );
        }

        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// The sheetData element is written even when no row qualifies, leaving an empty container.
    /// Rows that report nothing to write are skipped.
    /// </summary>
    private void WriteSheetData( XmlWriter xmlWriter )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "sheetData", Workbook.d.NamespaceName );

      foreach( Row row in this.m_rows )
      {
        if( row.CanWrite() )
        {
          row.Write( xmlWriter );
        }
      }

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Replays each captured fragment through WriteNode, which copies the whole element as it was
    /// read.
    /// </summary>
    private void WriteConditionalFormatting( XmlWriter xmlWriter )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlWriter == null )
        return;

      foreach( string conditionalFormatting in this.m_tempConditionnalFormatting )
      {
        XmlReader xmlReader = XmlReader.Create( new System.IO.StringReader( conditionalFormatting ) );
        xmlWriter.WriteNode( xmlReader, true );
      }

      // Conditional formatting and extLst are kept only as raw XML captured at load time. Clearing
      // them after the write loses nothing: a later save reloads the workbook from the saved file.
      this.m_tempConditionnalFormatting.Clear();
    }

    /// <summary>
    /// Replays captured extLst fragments in the same way as conditional formatting, then empties
    /// the list.
    /// </summary>
    private void WriteExtLst( XmlWriter xmlWriter )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlWriter == null )
        return;

      foreach( string ext in this.m_tempExtLst )
      {
        XmlReader xmlReader = XmlReader.Create( new System.IO.StringReader( ext ) );
        xmlWriter.WriteNode( xmlReader, true );
      }

      this.m_tempExtLst.Clear();
    }

    /// <summary>
    /// Written only for a protected sheet. The hash attributes appear only when the algorithm name,
    /// hash and salt are all non-empty. Each allow flag is written as "0" when true and omitted
    /// when false.
    /// </summary>
    private void WriteSheetProtection( XmlWriter xmlWriter )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlWriter == null )
        return;

      if( !this.IsProtected )
        return;

      xmlWriter.WriteStartElement( "sheetProtection", Workbook.d.NamespaceName );
      WorksheetProtection currentProtection = this.Protection as WorksheetProtection;

      if( !String.IsNullOrEmpty( currentProtection.AlgorithmName ) && !String.IsNullOrEmpty( currentProtection.Hash ) && !String.IsNullOrEmpty( currentProtection.Salt ) )
      {
        xmlWriter.WriteAttributeString( "algorithmName", currentProtection.AlgorithmName );
        xmlWriter.WriteAttributeString( "hashValue", currentProtection.Hash );
        xmlWriter.WriteAttributeString( "saltValue", currentProtection.Salt );
        xmlWriter.WriteAttributeString( "spinCount", currentProtection.SpinCount.ToString() );
      }

      xmlWriter.WriteAttributeString( "sheet", "1" );

      //values seem to be inverted in the xml like AllowFormatCells = false write formatCells = "0"
      if( this.Protection.AllowDeleteColumns )
        xmlWriter.WriteAttributeString( "deleteColumns", "0" );

      if( this.Protection.AllowDeleteRows )
        xmlWriter.WriteAttributeString( "deleteRows", "0" );

      if( this.Protection.AllowEditObjects )
        xmlWriter.WriteAttributeString( "objects", "0" );

      if( this.Protection.AllowFormatCells )
        xmlWriter.WriteAttributeString( "formatCells", "0" );

      if( this.Protection.AllowFormatColumns )
        xmlWriter.WriteAttributeString( "formatColumns", "0" );

      if( this.Protection.AllowFormatRows )
        xmlWriter.WriteAttributeString( "formatRows", "0" );

      if( this.Protection.AllowInsertColumns )
        xmlWriter.WriteAttributeString( "insertColumns", "0" );

      if( this.Protection.AllowInsertHyperlinks )
        xmlWriter.WriteAttributeString( "insertHyperlinks", "0" );

      if( this.Protection.AllowInsertRows )
        xmlWriter.WriteAttributeString( "insertRows", "0" );

      if( this.Protection.AllowSelectLockedCells )
        xmlWriter.WriteAttributeString( "selectLockedCells", "0" );

      if( this.Protection.AllowSelectUnlockedCells )
        xmlWriter.WriteAttributeString( "selectUnlockedCells", "0" );

      if( this.Protection.AllowUseAutoFilter )
        xmlWriter.WriteAttributeString( "autoFilter", "0" );

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Writes tableParts only when tables exist, and count equals Tables.Count. A table with no
    /// URI, or whose part is not yet in the package, gets a new part and a new relationship id. An
    /// existing part is rewritten only when the table is dirty, and then its existing relationship
    /// id is reused.
    /// </summary>
    private void WriteTableParts( XmlWriter xmlWriter )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlWriter == null )
        return;

      //table parts must be here
      if( this.Tables.Count > 0 )
      {
        xmlWriter.WriteStartElement( "tableParts", Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "count", this.Tables.Count.ToString() );

        foreach( Table table in this.Tables )
        {
          string tableRelationshipIdReference;
          Uri tableUri = table.UriString != null ? new Uri( table.UriString, UriKind.Relative ) : null;

          if( ( tableUri == null ) || !this.Workbook.Package.PartExists( tableUri ) )
          {
            tableRelationshipIdReference = HelperFunctions.AddTablePart( this.Workbook.Package, this.Workbook.Package.GetPart( new Uri( this.UriString, UriKind.Relative ) ), table );
          }
          else
          {
            if( table.IsDirty() )
            {
              using( PackagePartStream stream = new PackagePartStream( this.Workbook.Package.GetPart( tableUri ).GetStream( FileMode.Open, FileAccess.ReadWrite ) ) )
              {
                // Truncating first means a table whose new XML is shorter than the old content
                // leaves no stale bytes at the end of the part.
                stream.SetLength( 0 );

                table.Write( stream );
              }
            }

            tableRelationshipIdReference = HelperFunctions.GetTableRelationshipId( table );
          }

          xmlWriter.WriteStartElement( "tablePart", Workbook.d.NamespaceName );
          xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, tableRelationshipIdReference );
          xmlWriter.WriteEndElement();
        }

        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// Writes a drawing reference only when the sheet has pictures. A Drawing is created if none
    /// was read, and HelperFunctions adds it to the package and returns the relationship id.
    /// </summary>
    private void WriteDrawing( XmlWriter xmlWriter )
    {
      //No need to log in here because it should only fail silently if parameters are bad.
      if( xmlWriter == null )
        return;

      //Drawing must be here
      //Only add Drawing part id there are pictures
      if( this.Pictures.Count == 0 )
        return;

      if( this.Drawing == null )
      {
        this.Drawing = new Drawing( this );
      }

      string drawingRelationshipIdReference = HelperFunctions.AddDrawing( this.Workbook.Package, this.Drawing );

      xmlWriter.WriteStartElement( "drawing", Workbook.d.NamespaceName );
      xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, drawingRelationshipIdReference );
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Tests the field rather than the property so saving does not create an empty annotation
    /// collection. It writes a legacyDrawing reference only when there is at least one annotation.
    /// </summary>
    private void WriteAnnotations( XmlWriter xmlWriter )
    {
      if( m_annotations != null && m_annotations.Count > 0 )
      {
        string annotationRelationshipIdReference = HelperFunctions.AddAnnotation( this.Workbook.Package, this.Annotations );

        xmlWriter.WriteStartElement( "legacyDrawing" );
        xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, annotationRelationshipIdReference );
        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// Reads the field first, so the Annotations getter below runs only when a collection already
    /// exists.
    /// </summary>
    private void WriteThreadComments()
    {
      if( m_annotations == null || this.Annotations.Comments.Count == 0 )
        return;

      HelperFunctions.AddThreadComments( this.Workbook.Package, this.Annotations.Comments );
    }

    /// <summary>
    /// Writes the hyperlinks only when at least one of them has a cell range.
    /// </summary>
    private void WriteHyperlinks( XmlWriter xmlWriter )
    {
      if( this.Hyperlinks.Count > 0 )
      {
        if( this.Hyperlinks.Any( hyperlink => hyperlink.CellRange != null ) )
        {
          this.Hyperlinks.Write( xmlWriter );
        }
      }
    }

    private void WriteDataValidations( XmlWriter xmlWriter )
    {
      this.DataValidations.Write( xmlWriter );
    }

    /// <summary>
    /// Skipped when merged cells were never created or are empty. Otherwise the collection writes
    /// its entries inside a "mergeCells" wrapper written here.
    /// </summary>
    private void WriteMergeCells( XmlWriter xmlWriter )
    {
      if( m_mergedCells != null && m_mergedCells.Count != 0 )
      {
        xmlWriter.WriteStartElement( "mergeCells" );
        this.MergedCells.Write( xmlWriter );
        xmlWriter.WriteEndElement();
      }
    }

    private void WritePrintOptions( XmlWriter writer )
    {
      this.PageLayout.WritePrintOptions( writer );
    }

    private void WritePageSetup( XmlWriter writer )
    {
      this.PageLayout.WritePageSetup( writer );
    }

    private void WritePageMargins( XmlWriter writer )
    {
      this.PageLayout.Margins.Write( writer );
    }

    private void WritePageBreaks( XmlWriter writer )
    {
      this.PageLayout.WritePageBreaks( writer );
    }

    /// <summary>
    /// Action names that ValidateCanModify compares against to pick the matching allow flag for row
    /// and column edits.
    /// </summary>
    private const string InsertColumnsFunction = "InsertColumns";
    private const string DeleteColumnsFunction = "DeleteColumns";
    private const string InsertRowsFunction = "InsertRows";
    private const string DeleteRowsFunction = "DeleteRows";

    /// <summary>
    /// Name length limit enforced by the Name setter: 31 characters are accepted and 32 throw.
    /// </summary>
    private static int MaxSheetNameCharacters = 31;

    private CellCollection m_cells;
    private ColumnCollection m_columns;
    private RowCollection m_rows;
    private SheetView m_sheetView;
    private PageLayout m_pageLayout;
    private TableCollection m_tables;
    private DataValidationCollection m_dataValidations;
    private List<WorksheetRelationshipData> m_relationshipsData;
    /// <summary>
    /// Raw outer XML of each conditionalFormatting element read. These are not modelled, only
    /// replayed on write.
    /// </summary>
    private List<string> m_tempConditionnalFormatting;
    /// <summary>
    /// Raw outer XML of each extLst element read, replayed last in the sheet on write.
    /// </summary>
    private List<string> m_tempExtLst;
    private PictureCollection m_pictures;
    private HyperlinkCollection m_hyperlinks;
    private AnnotationCollection m_annotations;
    private MergedCellCollection m_mergedCells;

    private string m_name;
    private Xceed.Drawing.Color? m_tabColor;
    private ThemeColor m_tabThemeColor;
    private WorksheetVisibility m_worksheetVisibility;
  }
}
