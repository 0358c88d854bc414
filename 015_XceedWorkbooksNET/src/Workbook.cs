/*
 * Holds a spreadsheet package in memory and moves it between parsed XML and the caller's file or
 * stream. Create and Load go through LoadCore. For a stream, LoadCore copies the source into a
 * private MemoryStream, opens a Package over it, and reads the workbook part, styles, shared
 * strings and worksheets. Save writes worksheets, styles, shared strings and the workbook part
 * back into the package. It then closes the package so its bytes land in the MemoryStream, and
 * copies those bytes to the target. Once the package is closed, later Save and SaveAs calls work
 * on a freshly loaded instance.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using System.Linq;
using Xceed.Workbooks.NET.Formulas;
using Xceed.Document.NET;

namespace Xceed.Workbooks.NET
{
  public partial class Workbook : IDisposable
  {
    private string m_filename;
    /// <summary>
    /// Private copy of the package bytes. The Package is opened over it, and WriteToFileOrStream
    /// copies it out after the package is closed.
    /// </summary>
    private MemoryStream m_memoryStream;
    /// <summary>
    /// Save target when m_filename is null. After Create(filename) it still holds the internal
    /// creation stream, which is ignored because m_filename is set.
    /// </summary>
    private Stream m_stream;
    private Package m_package;
    private SharedStrings m_sharedStringsCache;
    /// <summary>
    /// Parsed styles part. It stays null when the workbook part has no styles relationship.
    /// </summary>
    private XDocument m_stylesDoc;
    private Styles m_stylesCache;
    /// <summary>
    /// Parsed workbook part. WriteWorksheets rebuilds its sheets list, and Save writes it back just
    /// before closing the package.
    /// </summary>
    private XDocument m_mainWorkbookDoc;
    private readonly WorksheetCollection m_worksheets;

    /// <summary>
    /// Starts with empty caches and a formula engine. Instances come only from Create or Load,
    /// which then fill in the package.
    /// </summary>
    private Workbook()
    {
      Licenser.VerifyLicense();

      m_worksheets = new WorksheetCollection( this );
      m_stylesCache = new Styles();
      m_sharedStringsCache = new SharedStrings();
      FormulaEngine = new FormulaEngine( this );

      TableCounter = 1;
    }

    public WorksheetCollection Worksheets { get { return m_worksheets; } }

    internal FormulaEngine FormulaEngine { get; private set; }

    internal Package Package { get { return m_package; } }

    internal Styles StylesCache { get { return m_stylesCache; } }

    internal SharedStrings SharedStringsCache { get { return m_sharedStringsCache; } }

    internal int TableCounter { get; set; }

    /// <summary>
    /// Builds an empty workbook in memory right away. The filename is first used by Save, which
    /// appends .xlsx when the name lacks an .xlsx or .xls ending.
    /// </summary>
    public static Workbook Create( string filename )
    {
      var workbook = new Workbook();
      workbook.PrepareWorkbook();
      workbook.m_filename = filename;

      return workbook;
    }

    /// <summary>
    /// The caller's stream replaces the internal creation stream as the save target, and it is only
    /// written during Save.
    /// </summary>
    public static Workbook Create( Stream stream )
    {
      var workbook = new Workbook();
      workbook.PrepareWorkbook();
      workbook.m_stream = stream;

      return workbook;
    }

    public static Workbook Load( string filename )
    {
      var workbook = new Workbook();
      workbook.LoadCore( filename );

      return workbook;
    }

    /// <summary>
    /// The stream is copied and kept as the target, so edits stay in memory until Save writes them
    /// back to this same stream.
    /// </summary>
    public static Workbook Load( Stream stream )
    {
      var workbook = new Workbook();
      workbook.LoadCore( stream );

      return workbook;
    }

    /// <summary>
    /// Runs each worksheet's own calculation in collection order.
    /// </summary>
    public void CalculateFormulas()
    {
      foreach( var worksheet in Worksheets )
      {
        worksheet.CalculateFormulas();
      }
    }

    /// <summary>
    /// Order matters: worksheets, styles, shared strings and the workbook part are written first.
    /// Only then is the package closed, because Package.Close flushes the parts into m_memoryStream
    /// for WriteToFileOrStream to copy.
    /// </summary>
    public void Save()
    {
      Licenser.VerifyLicense();
      // An earlier save closed the package. The workbook is therefore reloaded from its target,
      // and that new instance does the saving while this one stays closed.
      if ( HelperFunctions.IsPackageClosed( m_package ) )
      {
        var workbook = string.IsNullOrEmpty( m_filename ) ? Workbook.Load( m_stream ) : Workbook.Load( m_filename );
        workbook.Save();
        return;
      }

      var mainWorkbookPart = HelperFunctions.GetMainWorkbookPart( m_package );

      //at least one cellXf (theme 0) must always exist
      m_stylesCache.CellXfsToSave.Add( Styles.CreateDefaultXfKey(), new XFormat( 0 ) );

      this.WriteWorksheets();

      // Styles are rewritten only when the package has a styles part. WriteStyles edits
      // m_stylesDoc in place before it is serialized.
      var stylesXmlPart = HelperFunctions.GetStylesPart( m_package );
      if( stylesXmlPart != null )
      {
        using( var sw = new StreamWriter( new PackagePartStream( stylesXmlPart.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
        {
          this.WriteStyles();
          m_stylesDoc.Save( sw, SaveOptions.None );
        }
      }

      // When the cache holds no strings, the shared strings part is neither added nor rewritten
      // here.
      if( m_sharedStringsCache.StringItems.Count > 0 )
      {
        var sharedStringsDoc = HelperFunctions.AddSharedStrings( m_package );
        using( var sw = new StreamWriter( new PackagePartStream( HelperFunctions.GetSharedStringsPart( m_package ).GetStream( FileMode.Create, FileAccess.Write ) ) ) )
        {
          this.WriteSharedStrings( sharedStringsDoc );
          sharedStringsDoc.Save( sw, SaveOptions.None );
        }
      }

      HelperFunctions.RemoveCalculationChains( m_package );

      using( var sw = new StreamWriter( new PackagePartStream( mainWorkbookPart.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
      {
        m_mainWorkbookDoc.Save( sw, SaveOptions.None );
      }

      // Closing flushes every part into m_memoryStream. After this the package can't be edited,
      // which is why later saves go through a reload.
      m_package.Close();

      WriteToFileOrStream();
    }

    public void SaveAs( Stream stream )
    {
      if( HelperFunctions.IsPackageClosed( m_package ) )
      {
        // A closed workbook is reloaded from the filename when one is set, and from the stream
        // otherwise.
        var workbook = string.IsNullOrEmpty( m_filename ) ? Workbook.Load( m_stream ) : Workbook.Load( m_filename );
        workbook.SaveAs( stream );
        return;
      }

      // With m_filename null, WriteToFileOrStream takes the stream branch, and a later reload
      // reads from this stream.
      m_filename = null;
      m_stream = stream;
      Save();
    }

    public void SaveAs( string filename )
    {
      if( HelperFunctions.IsPackageClosed( m_package ) )
      {
        var workbook = string.IsNullOrEmpty( m_filename ) ? Workbook.Load( m_stream ) : Workbook.Load( m_filename );
        workbook.SaveAs( filename );
        return;
      }

      // From here on the file is the save target, and a reload after this save reads from it.
      m_filename = filename;
      m_stream = null;
      Save();
    }

    /// <summary>
    /// Builds a minimal package in a fresh MemoryStream, then loads it through LoadCore as if a
    /// caller had supplied that stream.
    /// </summary>
    private void PrepareWorkbook()
    {
      var memorystream = new MemoryStream();

      // create file from scratch
      using( Package package = Package.Open( memorystream, FileMode.Create, FileAccess.ReadWrite ) )
      {
        // Disposing the package when this block ends writes its parts into memorystream.
        PostCreation( package );
      }

      // LoadCore rewinds memorystream to 0 before copying, so the content just written is read
      // from its start.
      LoadCore( memorystream );
    }

    private void PostCreation( Package package )
    {
      //main workbook
      var workbookDocument = HelperFunctions.AddWorkbook( package );
      var mainWorkbookPart = HelperFunctions.GetMainWorkbookPart( package );
      
      //Populates base workbook.xml styles
      HelperFunctions.AddDefaultStyles( package );

      //Write workbook.xml
      using( var sw = new StreamWriter( new PackagePartStream( mainWorkbookPart.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
      {
        workbookDocument.Save( sw, SaveOptions.None );
      }
    }

    /// <summary>
    /// Opens the Package over a copy rather than over the caller's stream, so edits reach that
    /// stream only when WriteToFileOrStream runs.
    /// </summary>
    private void LoadCore( Stream stream )
    {
      var memstream = new MemoryStream();
      
      // Rewinding lets an already-read stream be copied from its start. A non-seekable stream
      // throws when Position is set, and it is then copied from its current position instead.
      try
      {
        stream.Position = 0;
      }
      catch( Exception )
      {
      }

      HelperFunctions.CopyStream( stream, memstream );

      // Opened ReadWrite so Save can replace parts inside the same package.
      m_package = Package.Open( memstream, FileMode.Open, FileAccess.ReadWrite );
      PostLoad( m_package );
      ClearCaches();

      m_memoryStream = memstream;
      m_stream = stream;
    }
      
    /// <summary>
    /// The workbook XML must be loaded before PopulateDocument, because ReadWorksheets reads the
    /// sheets list from m_mainWorkbookDoc.
    /// </summary>
    private void PostLoad( Package package )
    {
      var mainWorkbookPart = HelperFunctions.GetMainWorkbookPart( package );
      using( var sr = new StreamReader( mainWorkbookPart.GetStream( FileMode.Open, FileAccess.Read ) ) )
      {
        m_mainWorkbookDoc = XDocument.Load( sr, LoadOptions.PreserveWhitespace );
      }

      PopulateDocument( package, mainWorkbookPart );
    }

    /// <summary>
    /// Styles and shared strings are read first, so both caches are filled before any worksheet's
    /// Read runs.
    /// </summary>
    private void PopulateDocument( Package package, PackagePart packagePart )
    {
      ReadStyles( package, packagePart );
      ReadSharedStrings( package, packagePart );
      ReadWorksheets( package, packagePart );
    }

    private void ReadStyles( Package package, PackagePart packagePart )
    {
      if( package == null )
        return;

      // Without a styles relationship, m_stylesDoc stays null and no styles are cached.
      var styleRel = packagePart.GetRelationshipsByType( Workbook.r.NamespaceName + "/styles" ).FirstOrDefault();
      if( styleRel == null )
        return;

      string stylesPath = "/xl/" + styleRel.TargetUri.OriginalString.Replace( "/xl/", "" ).Replace( "file://", "" );
      using( var stream = package.GetPart( new Uri( stylesPath, UriKind.Relative ) ).GetStream() )
      using( var sr = new StreamReader( stream ) )
      {
        m_stylesDoc = XDocument.Load( sr );
      }

      var cellXfs = m_stylesDoc.Root.Element( XName.Get( "cellXfs", Workbook.d.NamespaceName ) );
      if( cellXfs != null )
      {
        var cellXfsItems = cellXfs.Elements( XName.Get( "xf", Workbook.d.NamespaceName ) );
        if( cellXfsItems.Count() != 0 )
        {
          // Each xf gets its zero-based position, the index cells use to refer to formats; three
          // xf elements are loaded as 0, 1 and 2.
          int i = 0;
          foreach( var xf in cellXfsItems )
          {
            m_stylesCache.CellXfsLoaded.Add( new XFormat( i++, xf ) );
          }
        }
      }

      var numFmts = m_stylesDoc.Root.Element( XName.Get( "numFmts", Workbook.d.NamespaceName ) );
      if( numFmts != null )
      {
        var numFormats = numFmts.Elements( XName.Get( "numFmt", Workbook.d.NamespaceName ) );
        if( numFormats.Count() != 0 )
        {
          foreach( var xf in numFormats )
          {
            // A missing numFmtId or formatCode attribute falls back to "0".
            var numFmt = new NumFormat(
              xf.Attribute( "numFmtId" )?.Value ?? "0",
              xf.Attribute( "formatCode" )?.Value ?? "0" );

            // Keyed by format code rather than by id.
            m_stylesCache.NumFmts.Add( numFmt.FormatCode, numFmt );
          }
        }
      }
    }

    private void ReadSharedStrings( Package package, PackagePart packagePart )
    {
      if( package == null )
        return;

      var sharedStringsRelationship = packagePart.GetRelationshipsByType( Workbook.r.NamespaceName + "/sharedStrings" ).FirstOrDefault();
      if( sharedStringsRelationship == null )
        return;

      string sharedStringsPath = "/xl/" + sharedStringsRelationship.TargetUri.OriginalString.Replace( "/xl/", "" ).Replace( "file://", "" );
      using( var stream = package.GetPart( new Uri( sharedStringsPath, UriKind.Relative ) ).GetStream() )
      using( var sr = new StreamReader( stream ) )
      {
        var sharedStrings = XDocument.Load( sr ).Root;
        if( sharedStrings == null )
          return;

        var stringItemElements = sharedStrings.Elements( XName.Get( "si", Workbook.d.NamespaceName ) );
        if( stringItemElements.Count() == 0 )
          return;

        // i advances for every si, so each cached item keeps its real position. With "A", then a
        // run-only item, then "B", "B" is cached with index 2.
        int i = 0;
        foreach( var stringItemElement in stringItemElements )
        {
          // Only si elements with a direct t child are cached. Items built from runs are skipped
          // but still use up an index.
          var stringItem = stringItemElement.Element( XName.Get( "t", Workbook.d.NamespaceName ) );
          if( stringItem != null )
          {
            m_sharedStringsCache.StringItems.Add( stringItem.Value, new StringItem( stringItem.Value, i ) );
          }
          i++;
        }
      }
    }

    private void ReadWorksheets( Package package, PackagePart packagePart )
    {
      if( package == null )
        throw new ArgumentNullException( "package can't be null." );

      if( packagePart == null )
        throw new ArgumentNullException( "packagePart can't be null." );

      var sheetRelationships = packagePart.GetRelationshipsByType( Workbook.r.NamespaceName + "/worksheet" );
      // Sheets are read in the order of the workbook part's sheets list.
      var sheetsElements = m_mainWorkbookDoc.Root.Element( XName.Get( "sheets", Workbook.d.NamespaceName ) ).Elements( XName.Get( "sheet", Workbook.d.NamespaceName ) );

      // An empty sheets list still yields a default worksheet, so the workbook has one to work
      // with.
      if( sheetsElements.Count() == 0 )
      {
        //in the very case, we don't have any sheets...
        this.Worksheets.AddDefault();
      }
      else
      {
        foreach( var sheetElement in sheetsElements )
        {
          // Each sheet is joined to its part by matching its r:id attribute against the worksheet
          // relationship Ids.
          string relationId = sheetElement.Attribute( XName.Get( "id", Workbook.r.NamespaceName ) ).Value;
          var sheetRel = sheetRelationships.FirstOrDefault( rel => rel.Id == relationId );

          // The stored sheetId is parsed as an integer and handed to the new worksheet.
          int sheetId = int.Parse( sheetElement.Attribute( XName.Get( "sheetId" ) ).Value );

          //xl/worksheets/sheet.xml
          string sheetPath = "/xl/" + sheetRel.TargetUri.OriginalString.Replace( "/xl/", "" ).Replace( "file://", "" );
          var worksheetPart = package.GetPart( new Uri( sheetPath, UriKind.Relative ) );

          string sheetName = sheetElement.Attribute( "name" ).Value;
          
          var worksheet = this.Worksheets.Add( sheetName, sheetPath, sheetId );

          // The worksheet parses its own XML from the part stream, which is closed when this block
          // ends.
          using( var stream = worksheetPart.GetStream() )
          {
            var reader = XmlReader.Create( stream );
            worksheet.Read( reader );
          }
        }
      }
    }

    /// <summary>
    /// Clears out table parts and worksheets through the helpers first. It then adds a part and a
    /// sheets entry for each worksheet, in collection order.
    /// </summary>
    private void WriteWorksheets()
    {
      HelperFunctions.RemoveTableParts( this.Worksheets, this.Package );
      HelperFunctions.RemoveWorksheets( m_mainWorkbookDoc.Root, m_package );

      var sheetsElement = m_mainWorkbookDoc.Root.Element( XName.Get( "sheets", Workbook.d.NamespaceName ) );

      foreach( var worksheet in this.Worksheets )
      {
        string sheetRelationId = HelperFunctions.AddWorksheet( m_package, worksheet );

        // A worksheet with no stored id gets Id + 1. For example, Id 0 with InternalSheetId 0 is
        // written as sheetId 1.
        sheetsElement.Add(
          new XElement( XName.Get( "sheet", Workbook.d.NamespaceName ),
            new XAttribute( "name", worksheet.Name ),
            new XAttribute( "sheetId", worksheet.InternalSheetId == 0 ? worksheet.Id + 1 : worksheet.InternalSheetId ),
            new XAttribute( XName.Get( "id", Workbook.r.NamespaceName ), sheetRelationId ) ) );
      }
    }

    private void WriteStyles()
    {
      var cellXfsElement = m_stylesDoc.Root.Element( XName.Get( "cellXfs", Workbook.d.NamespaceName ) );
      if( cellXfsElement == null )
        throw new InvalidDataException( "Can't find cellXfs in stylesheet." );

      // cellXfs is rebuilt from CellXfsToSave, not from the loaded list, and its count attribute
      // is the size of that collection.
      var cellXfsNewElement = new XElement( XName.Get( "cellXfs", Workbook.d.NamespaceName ) );
      cellXfsNewElement.SetAttributeValue( "count", m_stylesCache.CellXfsToSave.Count );
      foreach( var xfItem in m_stylesCache.CellXfsToSave )
      {
        var xf = XFormat.CreateXElementFromXFormat( xfItem.Value );
        if( xf != null )
          cellXfsNewElement.Add( xf );
      }
      cellXfsElement.ReplaceWith( cellXfsNewElement );

      // newNumFmtElement stays null when no number formats are cached. Any existing numFmts
      // element is then removed rather than written empty.
      XElement newNumFmtElement = null;
      if( m_stylesCache.NumFmts.Count > 0 )
      {
        newNumFmtElement = new XElement( XName.Get( "numFmts", Workbook.d.NamespaceName ) );
        newNumFmtElement.SetAttributeValue( "count", m_stylesCache.NumFmts.Count );
        foreach( var item in m_stylesCache.NumFmts )
        {
          var xf = this.CreateXElementFromNumFormat( item.Value );
          if( xf != null )
            newNumFmtElement.Add( xf );
        }
      }

      var numFmtsElement = m_stylesDoc.Root.Element( XName.Get( "numFmts", Workbook.d.NamespaceName ) );
      if( numFmtsElement != null )
      {
        if( newNumFmtElement != null )
        {
          numFmtsElement.ReplaceWith( newNumFmtElement );
        }
        else
        {
          numFmtsElement.Remove();
        }
      }
      else if( numFmtsElement == null && newNumFmtElement != null )
      {
        // A new numFmts element goes first under the stylesheet root, where the SpreadsheetML
        // schema places it.
        m_stylesDoc.Root.AddFirst( newNumFmtElement );
      }
    }

    private void WriteSharedStrings( XDocument sharedStringsDoc )
    {
      if( sharedStringsDoc == null )
        return;

      var sharedStrings = sharedStringsDoc.Root;
      if( sharedStrings == null || sharedStrings.Name.LocalName != "sst" )
        throw new InvalidDataException( "Can't find sst in shared strings." );

      // count and uniqueCount are both set to the number of cached items.
      var sharedStringsNewElement = new XElement( XName.Get( "sst", Workbook.d.NamespaceName ) );
      sharedStringsNewElement.SetAttributeValue( "count", m_sharedStringsCache.StringItems.Count );
      sharedStringsNewElement.SetAttributeValue( "uniqueCount", m_sharedStringsCache.StringItems.Count );
      foreach( var stringItem in m_sharedStringsCache.StringItems )
      {
        var stringElement = this.CreateXElementFromStringItem( stringItem.Value );
        if( stringElement != null )
          sharedStringsNewElement.Add( stringElement );
      }
      // Replacing the root discards the document's existing items, so the part's content comes
      // only from the cache.
      sharedStrings.ReplaceWith( sharedStringsNewElement );
    }

    private XElement CreateXElementFromNumFormat( NumFormat numFormat )
    {
      if( numFormat == null )
        return null;

      var xf = new XElement( XName.Get( "numFmt", Workbook.d.NamespaceName ),
          new XAttribute( "numFmtId", numFormat.NumFmtId ),
          new XAttribute( "formatCode", numFormat.FormatCode ) );
      return xf;
    }

    /// <summary>
    /// Each item is written as a single plain t element, so it saves as unformatted text.
    /// </summary>
    private XElement CreateXElementFromStringItem( StringItem stringItem )
    {
      if( stringItem == null )
        return null;

      var xf = new XElement( XName.Get( "si", Workbook.d.NamespaceName ),
          new XElement( XName.Get( "t", Workbook.d.NamespaceName ), stringItem.Text ) );
      return xf;
    }

    private void WriteToFileOrStream()
    {
      if( m_filename != null )
      {
        // .xlsx is appended unless the name already ends with .xlsx or .xls: "report" becomes
        // "report.xlsx", while "old.xls" is kept. FileMode.Create overwrites an existing file.
        using( var fileStream = new FileStream( m_filename.EndsWith( ".xlsx" ) || m_filename.EndsWith( ".xls" ) ? m_filename : m_filename + ".xlsx", FileMode.Create ) )
        {
          if( m_memoryStream.CanSeek )
          {
            m_memoryStream.Position = 0;
            HelperFunctions.CopyStream( m_memoryStream, fileStream );
          }
          else
          {
            fileStream.Write( m_memoryStream.ToArray(), 0, (int)m_memoryStream.Length );
          }
        }
      }
      else
      {
        // A seekable target is truncated and rewritten from position 0, so it ends up holding
        // exactly the saved package. A non-seekable one receives the bytes at its current
        // position.
        if( m_stream.CanSeek )
        {
          m_stream.SetLength( 0 );
          m_stream.Position = 0;
          m_memoryStream.WriteTo( m_stream );
          m_memoryStream.Flush();
          
          //do not dispose stream, end user owns it
        }
        else
        {
          m_memoryStream.WriteTo( m_stream );
        }
      }
    }

    /// <summary>
    /// Empties the loaded cellXfs list and the number formats. Shared strings and CellXfsToSave are
    /// left as they are.
    /// </summary>
    private void ClearCaches()
    {
      m_stylesCache.CellXfsLoaded.Clear();
      m_stylesCache.NumFmts.Clear();
    }

    /// <summary>
    /// XML namespaces used to name elements and attributes: r for relationships, d for the
    /// SpreadsheetML main schema, a for DrawingML.
    /// </summary>
    internal static XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    internal static XNamespace d = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
    internal static XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";

    #region IDisposable Members

    /// <summary>
    /// Closes the package, which flushes pending part changes into m_memoryStream. Nothing is
    /// written to the caller's file or stream.
    /// </summary>
    public void Dispose()
    {
      m_package.Close();
    }

    #endregion
  }
}
