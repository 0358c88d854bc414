/*
 * Loads, edits and saves a spreadsheet package (workbook.xml with its styles, theme, shared
 * strings, persons and worksheet parts) through System.IO.Packaging and LINQ to XML. Every entry
 * point copies the source bytes into a private MemoryStream and opens the Package over that copy,
 * so the caller's file or stream is used again only when saving. Loading runs PostLoad, which
 * parses the main document, then reads styles, theme, shared strings, persons, worksheets, book
 * views and protection in a fixed order. ClearCaches then empties the loaded style tables except
 * the cell style formats. Save writes every part back into the package, closes it and copies the
 * buffer to the file name or stream; once the package is closed, later saves go through a fresh
 * Load. Each kind of style has a Loaded list and a ToSave map, and the readers renumber cell style
 * format ids to point into the ToSave maps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using Xceed.Drawing;
using Xceed.Document.NET;

namespace Xceed.Workbooks.NET
{
  // http://msdn.microsoft.com/en-ca/library/documentformat.openxml.spreadsheet.aspx
  public class Workbook : IDisposable
  {
    /// <summary>
    /// Relationships namespace; ReadWorksheets takes each sheet's id attribute from it, and
    /// WriteWorksheets writes the new relationship id under it.
    /// </summary>
    internal static XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    /// <summary>
    /// Main SpreadsheetML namespace; every workbook.xml and styles.xml element this class looks up
    /// or creates is qualified with it.
    /// </summary>
    internal static XNamespace sharedSpreadsheetML = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
    internal static XNamespace drawingML = "http://schemas.openxmlformats.org/drawingml/2006/main";
    internal static XNamespace drawingXML = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
    internal static XNamespace rel = "http://schemas.openxmlformats.org/package/2006/relationships";
    internal static XNamespace threadComments = "http://schemas.microsoft.com/office/spreadsheetml/2018/threadedcomments";
    internal static XNamespace o = "urn:schemas-microsoft-com:office:office";
    internal static XNamespace x = "urn:schemas-microsoft-com:office:excel";
    internal static XNamespace v = "urn:schemas-microsoft-com:vml";
    // Other names the callers read the namespaces under.
    internal static XNamespace d = sharedSpreadsheetML, ns = sharedSpreadsheetML, Namespace = sharedSpreadsheetML, nsMain = sharedSpreadsheetML,
      s_mainNamespace = sharedSpreadsheetML, MainNS = sharedSpreadsheetML, WorksheetDataNamespace = sharedSpreadsheetML, s_ns = sharedSpreadsheetML;
    /// <summary>
    /// Alternate names for the DrawingML main namespace; all hold the same value as drawingML, so
    /// they are interchangeable.
    /// </summary>
    internal static XNamespace a = drawingML, s_drawingNs = drawingML, MainNamespace = drawingML;
    /// <summary>
    /// Short alias for the spreadsheet drawing namespace.
    /// </summary>
    internal static XNamespace xdr = drawingXML;

    /// <summary>
    /// The two lines of text that AddWatermarkWorksheet places on its worksheet when Save runs
    /// under a trial license.
    /// </summary>
    private const string TrialTextPart1 = "This workbook was created using the trial version of Xceed Workbooks for .NET.";
    private const string TrialTextPart2 = "Please contact sales@vendor.example if you are ready to purchase.";

    /// <summary>
    /// Target of Save when not null. It is set only through ValidateFileName (by Create, LoadCore
    /// and SaveAs), and SaveAs(Stream) clears it so that the stream branch of WriteToFileOrStream
    /// is taken.
    /// </summary>
    private string m_filename;
    /// <summary>
    /// Private copy of the package bytes. m_package is opened over it, and after Save closes the
    /// package, its contents are copied to the file or to m_stream.
    /// </summary>
    private MemoryStream m_memoryStream;
    /// <summary>
    /// Caller's stream: the source for Load(Stream) and the destination of Save whenever m_filename
    /// is null.
    /// </summary>
    private Stream m_stream;
    /// <summary>
    /// Open over m_memoryStream from LoadCore until Save or Dispose closes it; Save and SaveAs test
    /// it with IsPackageClosed to choose the reload path.
    /// </summary>
    private Package m_package;
    /// <summary>
    /// Shared string table. The position of each entry is its shared string index, so
    /// ReadSharedStrings appends one entry per si element in file order.
    /// </summary>
    private DictionaryList<FormattedTextList> m_sharedStrings;
    /// <summary>
    /// Parsed by ReadStyles and rewritten in place by the WriteStyles steps before Save serializes
    /// it.
    /// </summary>
    private XDocument m_stylesDoc; //styles.xml
    /// <summary>
    /// Theme document, read in ReadTheme and updated by Theme.Write during Save.
    /// </summary>
    private XDocument m_themeDoc;
    /// <summary>
    /// Holds the style tables in two forms: the Loaded lists filled while reading styles.xml, and
    /// the ToSave maps from which WriteStyles rebuilds that part.
    /// </summary>
    private XmlStyles m_xmlStyles;

    /// <summary>
    /// Loaded with whitespace preserved. Save edits it in place (protection, sheets, book views,
    /// defined names) and writes it back last.
    /// </summary>
    private XDocument m_mainWorkbookDoc; //workbook.xml.
    private readonly WorksheetCollection m_worksheets;
    private readonly List<WorkbookView> m_workbookViews;
    /// <summary>
    /// Deduplicating pool of read-only styles addressed by UInt16 index; index 0 is the default
    /// style added in PopulateDocument.
    /// </summary>
    private DictionaryList<IReadonlyStyle> m_styles;
    /// <summary>
    /// Person list read from the person part by ReadPersons and written back by WritePersons only
    /// when it has entries.
    /// </summary>
    private PersonCollection m_threadCommentAuthors;
    
    /// <summary>
    /// Construction is private. Create and Load follow it with PrepareWorkbook or LoadCore, which
    /// open the package and read its parts before the instance is handed out.
    /// </summary>
    private Workbook()
    {
      Licenser.VerifyLicense();

      // WorksheetCollection receives this workbook; the other collections start empty and are
      // filled by PopulateDocument.
      m_worksheets       = new WorksheetCollection( this );
      m_xmlStyles        = new XmlStyles();
      m_sharedStrings    = new DictionaryList<FormattedTextList>();
      m_workbookViews    = new List<WorkbookView>();
      m_styles           = new DictionaryList<IReadonlyStyle>();
      m_threadCommentAuthors = new PersonCollection();

      // TableCounter, PictureCounter and CommentCounter start at 1, while DrawingCounter keeps its
      // default of 0; this class reads or advances none of them after this point.
      this.TableCounter = 1;
      this.PictureCounter = 1;
      this.CommentCounter = 1;
    }

    /// <summary>
    /// Set from the caller's file name by Create(string) and LoadCore(string), from the name
    /// argument of Create(Stream), or from a FileStream's path in LoadCore(Stream); otherwise null.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Built by ReadTheme from the theme part; ReadTheme adds a default theme part when the package
    /// has none.
    /// </summary>
    public Theme Theme { get; private set; }

    public List<WorkbookView> WorkbookViews
    {
      get { return m_workbookViews; }
    }

    public WorksheetCollection Worksheets
    {
      get { return m_worksheets; }
    }

    /// <summary>
    /// Null when unprotected. Only Protect and ReadWorkbookProtection assign a WorkbookProtection
    /// here, and Unprotect resets it to null.
    /// </summary>
    public IReadonlyWorkbookProtection Protection { get; private set; }

    public bool IsProtected
    {
      get { return this.Protection != null; }
    }

    internal int DrawingCounter { get; set; }

    internal Package Package
    {
      get { return m_package; }
    }

    internal int PictureCounter { get; set; }
    internal DictionaryList<FormattedTextList> SharedStrings
    {
      get { return m_sharedStrings; }
    }

    internal int TableCounter { get; set; }
    internal int CommentCounter { get; set; }
    internal XmlStyles XmlStyles
    {
      get { return m_xmlStyles; }
    }

    internal PersonCollection Authors
    {
      get { return m_threadCommentAuthors; }
    }


    /// <summary>
    /// ValidateFileName runs first, so report becomes report.xlsx and report.csv throws. Name keeps
    /// the caller's text. The package is built in memory from defaults, so nothing is written to
    /// disk until Save.
    /// </summary>
    public static Workbook Create( string filename )
    {
      Workbook workbook = new Workbook() { m_filename = ValidateFileName( filename ), Name = Path.GetFileName( filename ) };
      workbook.PrepareWorkbook();

      return workbook;
    }

    /// <summary>
    /// Builds a default workbook in memory whose Save writes to the given stream.
    /// </summary>
    public static Workbook Create( Stream stream, string name = null )
    {
      Workbook workbook = new Workbook();
      // Without a name, Name stays null: LoadCore sets one only for a FileStream, and
      // PrepareWorkbook passes it a MemoryStream.
      if( name != null )
      {
        workbook.Name = name;
      }

      workbook.PrepareWorkbook();
      // Must follow PrepareWorkbook, because the LoadCore call inside it sets m_stream to its own
      // buffer. Assigning earlier would be overwritten, and Save would write into that buffer
      // instead of the caller's stream.
      workbook.m_stream = stream;

      return workbook;
    }

    /// <summary>
    /// Reads a local file, or downloads it when no file exists under the validated name; see
    /// LoadCore(string).
    /// </summary>
    public static Workbook Load( string filename )
    {
      Workbook workbook = new Workbook();
      workbook.LoadCore( filename );

      return workbook;
    }

    /// <summary>
    /// Copies the stream into memory and keeps the stream as the default Save destination; see
    /// LoadCore(Stream).
    /// </summary>
    public static Workbook Load( Stream stream )
    {
      Workbook workbook = new Workbook();
      workbook.LoadCore( stream );

      return workbook;
    }

    /// <summary>
    /// Delegates to each worksheet in collection order; the results land in the worksheets, not in
    /// this class.
    /// </summary>
    public void CalculateFormulas()
    {
      foreach( Worksheet worksheet in this.Worksheets )
      {
        worksheet.CalculateFormulas();
      }
    }

    /// <summary>
    /// Writes worksheets, styles, theme, book views, persons, shared strings and workbook.xml into
    /// the in-memory package, closes it, then copies the bytes to m_filename or m_stream.
    /// </summary>
    public void Save()
    {
      Licenser.VerifyLicense();
      // A null License skips the watermark step without error.
      if( Licenser.License != null && Licenser.License.IsTrial )
      {
        this.AddWatermarkWorksheet();
      }

      // After a successful Save the package is closed. A repeated Save, or one after Dispose,
      // loads a new Workbook from m_filename (or from m_stream when no file name is set) and saves
      // that copy instead of this instance.
      if( HelperFunctions.IsPackageClosed( m_package ) )
      {
          (!string.IsNullOrEmpty( m_filename ) ? Load( m_filename ) : Load( m_stream )).Save();
          return;
      }

      // Protection attributes go into m_mainWorkbookDoc now; that document itself is serialized
      // only near the end of Save.
      this.WriteWorkbookProtection();

      //existing part.
      PackagePart xMainPart = HelperFunctions.GetMainWorkbookPart( m_package );

      //text element.
      m_xmlStyles.CellXfsToSave.Add(new XFormat(), 0);//add default style.
      // Worksheets are written before styles.xml is rebuilt. CellXfsToSave already starts with the
      // default XFormat, so whatever the worksheet writers record in m_xmlStyles is present when
      // WriteStyles walks it.
      this.WriteWorksheets();

      //doc element.
      PackagePart stylesPart = HelperFunctions.GetStylesPart( m_package );
      // The styles part is rewritten only when the package has one; FileMode.Create truncates the
      // part before m_stylesDoc is saved into it.
      if( stylesPart != null )
      {
        using( StreamWriter stylesWriter = new StreamWriter( new PackagePartStream( stylesPart.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
        {
          this.WriteStyles();
          m_stylesDoc.Save( stylesWriter );
        }
      }

      // Theme.Write updates m_themeDoc, which then replaces the theme part's content.
      PackagePart themePart = HelperFunctions.GetThemePart( m_package );
      if( themePart != null )
      {
        using( StreamWriter themeWriter = new StreamWriter( new PackagePartStream( themePart.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
        {
          this.WriteTheme();
          m_themeDoc.Save( themeWriter );
        }
      }

      // Book views and persons are handled before workbook.xml is serialized below. WriteBookviews
      // edits m_mainWorkbookDoc, while WritePersons works through the package.
      this.WriteBookviews();
      WritePersons();

      // The shared strings part is written only when at least one entry exists; disposing the
      // XmlWriter ends the open sst element and flushes it.
      if( m_sharedStrings.Count > 0 )
      {
        PackagePart stringsPart = HelperFunctions.AddSharedStrings( m_package );
        using( XmlWriter xmlWriter = XmlWriter.Create( stringsPart.GetStream( FileMode.Create, FileAccess.Write ) ) )
        {
          this.WriteSharedStrings( xmlWriter );
        }
      }

      HelperFunctions.RemoveCalculationChains( m_package );

      using( StreamWriter mainWorkbookWriter = new StreamWriter( new PackagePartStream( xMainPart.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
      {
        // Any definedNames element is removed from workbook.xml before it is saved, so the written
        // workbook carries no defined names.
        var definedNamesElem = m_mainWorkbookDoc.Root.Element( XName.Get( "definedNames", sharedSpreadsheetML.NamespaceName ) );
        if( definedNamesElem != null )
        {
          definedNamesElem.Remove();
        }

        //write main workbook part.
        m_mainWorkbookDoc.Save( mainWorkbookWriter );
      }

      // Closing the package flushes every part into m_memoryStream. From here on m_package is
      // closed, which is what Save and SaveAs test to take the reload path.
      m_package.Close();

      // Copies the finished buffer out to the file or stream.
      this.WriteToFileOrStream();
    }

    /// <summary>
    /// Redirects Save to the stream: m_filename is cleared so that WriteToFileOrStream takes its
    /// stream branch.
    /// </summary>
    public void SaveAs( Stream stream)
    {
      // As in Save, a closed package means a new Workbook is loaded from the previous file or
      // stream, and that copy is what gets written to the new stream.
      if( HelperFunctions.IsPackageClosed( m_package ) )
      {
        var wb = (!string.IsNullOrEmpty( m_filename ) ? Load( m_filename ) : Load( m_stream ));
        wb.SaveAs( stream );
        return;
      }

      m_filename = null;
      m_stream = stream;

      Save();
    }

    /// <summary>
    /// The new name passes ValidateFileName (report becomes report.xlsx), and m_stream is dropped
    /// so Save writes to the file.
    /// </summary>
    public void SaveAs( string filename )
    {
      if( HelperFunctions.IsPackageClosed( m_package ) )
      {
        Workbook wb = (!string.IsNullOrEmpty( m_filename ) ? Load( m_filename ) : Load( m_stream ));
        wb.SaveAs( filename );

        return;
      }

      m_filename = ValidateFileName( filename );
      m_stream = null;

      this.Save();
    }

    /// <summary>
    /// Throws when already protected; a null protection becomes a new WorkbookProtection with its
    /// own defaults. With a password, Encryption.Encrypt supplies the salt, hash and iteration
    /// count stored on it. Without one, no hash or salt is set here, so unless the passed
    /// protection already carries them, WriteWorkbookProtection writes no element.
    /// </summary>
    public void Protect( WorkbookProtection protection = null, string password = null )
    {
      if( this.IsProtected )
      {
        throw new InvalidOperationException( "Workbook is already protected. Un-protect it first with a call to Workbook.Unprotect()." );
      }

      if( protection == null )
      {
        protection = new WorkbookProtection();
      }

      if( !string.IsNullOrEmpty( password ) )
      {
        var encryption = Encryption.Encrypt( password );
        protection.Salt = encryption.Salt;
        protection.Hash = encryption.Hash;
        protection.SpinCount = encryption.Iterations;
      }

      this.Protection = protection;
    }

    /// <summary>
    /// Does nothing when unprotected. When a hash or salt is stored, the password is run through
    /// Encryption.Decrypt with the stored salt and spin count and must reproduce the stored hash;
    /// otherwise an InvalidOperationException is thrown and protection stays in place.
    /// </summary>
    public void Unprotect( string password = null )
    {
      if( !this.IsProtected )
      {
        return;
      }

      // The cast cannot yield null here: Protection has a private setter, and this class assigns
      // it only WorkbookProtection instances or null.
      var workbookProtection = this.Protection as WorkbookProtection;
      if( !string.IsNullOrEmpty( workbookProtection.Hash ) || !string.IsNullOrEmpty( workbookProtection.Salt ) )
      {
        string decryptedPasswordCheck = Encryption.Decrypt( password, workbookProtection.Salt, workbookProtection.SpinCount );
        if( workbookProtection.Hash != decryptedPasswordCheck )
        {
          throw new InvalidOperationException( "The password you supplied to unprotect the worksheet is not correct." );
        }
      }

      this.Protection = null;
    }
    
    /// <summary>
    /// Sums the replacement counts returned by each worksheet; for example, 2 hits in one sheet and
    /// 3 in another return 5.
    /// </summary>
    public int ReplaceContent( object searchValue, object newValue )
    {
      int numberOfReplacements = 0;
      foreach( var worksheet in this.Worksheets )
      {
        numberOfReplacements += worksheet.ReplaceContent( searchValue, newValue );
      }

      return numberOfReplacements;
    }

    /// <summary>
    /// Same summing as ReplaceContent, with the two sequences passed unchanged to every worksheet.
    /// </summary>
    public int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues )
    {
      int numberOfReplacements = 0;
      foreach( var worksheet in this.Worksheets )
      {
        numberOfReplacements += worksheet.ReplaceContents( searchValues, newValues );
      }

      return numberOfReplacements;
    }

    /// <summary>
    /// Applies the same options to each worksheet in turn; the default is ClearOptions.All.
    /// </summary>
    public void Clear( ClearOptions clearOptions = ClearOptions.All )
    {
      foreach( var worksheet in this.Worksheets )
      {
        worksheet.Clear( clearOptions );
      }
    }

    /// <summary>
    /// Returns the pool index of a style equal to newStyle, appending the AsReadOnly form of
    /// newStyle when none matches. With the pool [default], a new bold style gets 1, and an equal
    /// bold style later gets 1 again. The unchecked cast keeps only the low 16 bits, so indexes
    /// past 65535 wrap.
    /// </summary>
    internal UInt16 AddStyleInPool( Style newStyle )
    {
      int indexInPool = m_styles.IndexOf( newStyle );
      if( indexInPool < 0 )
      {
        var readOnlyStyle = newStyle.AsReadOnly();
        m_styles.Add( readOnlyStyle );
        indexInPool = m_styles.Count - 1;
      }

      return (UInt16)indexInPool;
    }

    /// <summary>
    /// poolIndex is expected to be a value returned by AddStyleInPool; 0 yields the default style.
    /// </summary>
    internal IReadonlyStyle GetStyleFromPool( int poolIndex )
    {
      return ( m_styles[ poolIndex ] );
    }

    /// <summary>
    /// Throws ReadOnlyException only when the workbook is protected with ProtectStructure set.
    /// Every other case returns true, so callers depend on the exception rather than the result.
    /// </summary>
    internal bool ValidateCanModify()
    {
      if( this.IsProtected )
      {
        if( this.Protection.ProtectStructure )
        {
          throw new ReadOnlyException( "The workbook is protected. Please unprotect the workbook before doing this action. Workbook.Unprotect()" );
        }
        else
        {
          return true;/*not enough information to verify 'AllowEdit'.*/
        }
      }

      return true;
    }

    #region Private methods

    /// <summary>
    /// Returns the name unchanged when its extension ends with .xlsx, .xls or .xlsm. It appends
    /// .xlsx when there is no extension (data becomes data.xlsx) and throws for anything else
    /// (data.csv). The test is case-sensitive, so data.XLSX throws.
    /// </summary>
    private static string ValidateFileName( string filename )
    {
      string extention = Path.GetExtension( filename );
      if( !extention.EndsWith( ".xlsx" ) && !extention.EndsWith( ".xls" ) && !extention.EndsWith( ".xlsm" ) )
      {
        if( extention == "")
        {
          return filename + ".xlsx";
        }

        throw new Exception( "File name " + filename + " extension is invalid." );
      }

      return filename;
    }

    /// <summary>
    /// Creates an empty package in a scratch MemoryStream and fills it with the default workbook,
    /// styles and theme. Disposing the package flushes those parts into the stream, and LoadCore
    /// then loads it like any other source.
    /// </summary>
    private void PrepareWorkbook()
    {
      MemoryStream ms = new MemoryStream();

      using( Package package = Package.Open( ms, FileMode.Create, FileAccess.ReadWrite ) )
      {
        this.PostCreation( package );
      }

      LoadCore( ms );
    }

    /// <summary>
    /// Adds the default parts and writes the workbook document returned by AddWorkbook into the
    /// main part; the caller closes the package.
    /// </summary>
    private void PostCreation( Package package )
    {
      //The main workbook xml doc.
      XDocument mainDoc = HelperFunctions.AddWorkbook( package );
      PackagePart mainPart = HelperFunctions.GetMainWorkbookPart( package );

      HelperFunctions.AddDefaultStyles( package );
      HelperFunctions.AddDefaultTheme( package );

      using( StreamWriter mainDocWriter = new StreamWriter( new PackagePartStream( mainPart.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
      {
        mainDoc.Save( mainDocWriter );
      }
    }

    /// <summary>
    /// Copies the whole source into a new MemoryStream and opens the package over that copy, so the
    /// source is only read here and is kept as the Save destination.
    /// </summary>
    private void LoadCore( Stream stream )
    {
      MemoryStream ms = new MemoryStream();

      try
      {
        // Rewinds seekable sources. A non-seekable stream throws when Position is set; the error
        // is swallowed, and copying starts from the stream's current position.
        stream.Position = 0;
      }
      catch( Exception )
      {
        // Error while setting the position. We just continue.
      }
      
      HelperFunctions.CopyStream( stream, ms, 32768 );

      // ReadWrite access lets Save update the parts of this in-memory package.
      m_package = Package.Open( ms, FileMode.Open, FileAccess.ReadWrite );

      this.PostLoad( m_package );
      // These fields are set only after PostLoad succeeds; if reading throws, the workbook keeps
      // its earlier values.
      m_memoryStream = ms;
      m_stream = stream;

      // Only Load(Stream) reaches this with Name still null; a FileStream opened on a path ending
      // in sales.xlsx then gives the name sales.xlsx.
      if( this.Name == null )
      {
        if( stream is FileStream )
        {
          this.Name = Path.GetFileName( ( (FileStream)stream ).Name );
        }
      }
    }

    /// <summary>
    /// Validates the name (appending .xlsx when it has no extension), then reads either the local
    /// file or, when no file exists, a URL into memory before opening the package.
    /// </summary>
    private void LoadCore( string filename )
    {
      MemoryStream ms = new MemoryStream();

      string filenameToLoad = ValidateFileName( filename );
      // Name comes from the caller's text, so report gives the Name report while the file read is
      // report.xlsx.
      this.Name = Path.GetFileName( filename );

      //url
      if( !File.Exists( filenameToLoad ) )
      {
        // No local file exists under the validated name, so the name is treated as a URL and the
        // response body is copied into the buffer.
        HttpWebResponse response = null;
        Stream resStream = null;
        try
        {
          // This assignment changes the TLS setting for the whole process, not just for this
          // request.
          ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
          response = (HttpWebResponse)( (HttpWebRequest)WebRequest.Create( filenameToLoad )).GetResponse();
          resStream = response.GetResponseStream();
          HelperFunctions.CopyStream( resStream, ms, 32768 );
        }
        catch( Exception )
        {
          // Any failure of the request or copy is reported as a FileNotFoundException naming the
          // caller's file; the original exception is not kept.
          throw new FileNotFoundException( string.Format( "File could not be found {0}", filename ) );
        }
        finally
        {
          // Response and stream are closed whether or not the download succeeded.
          if( response != null )
          { response.Close(); }

          if( resStream != null )
          { resStream.Close(); }
        }
      }
      //physical
      else
      {
        using( FileStream fileStream = new FileStream( filenameToLoad, FileMode.Open, FileAccess.Read, FileShare.Read ) )//Will read the whole package in memory so locking is not a problem.
        {
          HelperFunctions.CopyStream( fileStream, ms, 32768 );
        }
      }

      // The package is opened over the buffer filled by either branch.
      m_package = Package.Open( ms, FileMode.Open, FileAccess.ReadWrite );

      this.PostLoad( m_package );
      // Save later writes back to this validated name.
      m_filename = filenameToLoad;
      m_memoryStream = ms;
    }

    /// <summary>
    /// Parses workbook.xml from the main part and reads every dependent part into this object.
    /// ClearCaches then moves the loaded cell style names into CellStylesToSave and empties the
    /// loaded cell formats, number formats, fonts, fills, borders and cell styles.
    /// </summary>
    private void PostLoad( Package package )
    {
      //The main workbook xml doc.
      PackagePart packagePart = HelperFunctions.GetMainWorkbookPart( package );

      using( StreamReader reader = new StreamReader( packagePart.GetStream( FileMode.Open, FileAccess.Read ) ) )//This part is a text part since it's <workbook> which is this case.
      {
        // PreserveWhitespace keeps the document's whitespace, so workbook.xml is written back
        // close to how it was read.
        m_mainWorkbookDoc = XDocument.Load( reader, LoadOptions.PreserveWhitespace );
      }

      this.PopulateDocument( package, packagePart );
      this.ClearCaches();
    }

    /// <summary>
    /// Order matters. Styles are read before the default style enters the pool, and the theme,
    /// shared strings and persons are read before the worksheets. Book views and protection come
    /// from the already parsed main document.
    /// </summary>
    private void PopulateDocument( Package package, PackagePart packagePart )
    {
      this.ReadStyles( package, packagePart );
      // Added right after ReadStyles has set Style.DefaultFont and Style.DefaultFill, so index 0
      // of the pool is the default style.
      this.AddStyleInPool( new Style() ); //style at index 0, i.e. the default
      this.ReadTheme( package, packagePart );
      this.ReadSharedStrings( package, packagePart );
      this.ReadPersons( package, packagePart  );
      this.ReadWorksheets( package, packagePart );
      this.ReadBookViews();
      this.ReadWorkbookProtection();
    }

    /// <summary>
    /// Copies the workbookProtection attributes into a new WorkbookProtection; without that
    /// element, Protection stays null.
    /// </summary>
    private void ReadWorkbookProtection()
    {
      XElement protectionElem = m_mainWorkbookDoc.Root.Element( XName.Get( "workbookProtection", sharedSpreadsheetML.NamespaceName ) );
      if( protectionElem != null )
      {
        XmlReader reader = protectionElem.CreateReader();
        // Moves the reader onto the element so that GetAttribute can read its attributes.
        reader.Read();

        string algorithmName = reader.GetAttribute( "workbookAlgorithmName" );
        string hashValue = reader.GetAttribute( "workbookHashValue" );
        string saltValue = reader.GetAttribute( "workbookSaltValue" );
        string spinCount = reader.GetAttribute( "workbookSpinCount" );
        string lockStructure = reader.GetAttribute( "lockStructure" );
        string lockWindows = reader.GetAttribute( "lockWindows" );

        // A missing spin count gives 0, and a non-numeric one makes int.Parse throw. The lock
        // flags are true only for the exact text 1, so lockStructure="true" reads as false.
        this.Protection = new WorkbookProtection()
        {
          AlgorithmName = algorithmName,
          Hash = hashValue,
          Salt = saltValue,
          SpinCount = spinCount != null ? int.Parse( spinCount ) : 0,
          ProtectStructure = lockStructure != null ? lockStructure == "1" ? true : false : false,
          ProtectWindows = lockWindows != null ? lockWindows == "1" ? true : false : false
        };
      }
    }

    /// <summary>
    /// Loads the theme part named by the main part's theme relationship and builds Theme from it.
    /// When no such relationship exists, a default theme is added to the package and the lookup is
    /// repeated.
    /// </summary>
    private void ReadTheme( Package package, PackagePart packagePart )
    {
      if( package == null )
        return;

      PackageRelationship relStylesPart = packagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme" ).FirstOrDefault();
      if( relStylesPart == null )
      {
        //Old version bug:
        HelperFunctions.AddDefaultTheme( package );   //Fallback rule must be applied. The theme1.xml part may be missing from the <x>.xlsx archive, hence we need to ensure its existence.
        relStylesPart = packagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme" ).FirstOrDefault();
      }

      // Paths are normalized under /xl/: a target of theme/theme1.xml and one of
      // /xl/theme/theme1.xml both become /xl/theme/theme1.xml.
      string stylesPath = @"/xl/" + relStylesPart.TargetUri.OriginalString.Replace( @"/xl/", "" ).Replace( "file://", "" );
      using( Stream docStream = package.GetPart( new Uri( stylesPath, UriKind.Relative ) ).GetStream() )
      {
        using( StreamReader reader = new StreamReader( docStream ) )
        {
          m_themeDoc = XDocument.Load( reader );
        }
      }

      // Theme is rebuilt on each load from m_themeDoc; WriteTheme later pushes its values back
      // into the same document.
      this.Theme = new Theme( this );
      this.Theme.Read( m_themeDoc );
    }

    /// <summary>
    /// Returns without reading anything when the main part has no styles relationship, leaving
    /// m_stylesDoc unset; otherwise parses styles.xml and fills m_xmlStyles.
    /// </summary>
    private void ReadStyles( Package package, PackagePart packagePart )
    {
      if( package == null )
        return;

      PackageRelationship relStylesPart = packagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles" ).FirstOrDefault();
      if( relStylesPart == null )
        return;

      string stylesPath = @"/xl/" + relStylesPart.TargetUri.OriginalString.Replace( @"/xl/", "" ).Replace( "file://", "" );
      using( Stream docStream = package.GetPart( new Uri( stylesPath, UriKind.Relative ) ).GetStream() )
      {
        using( StreamReader reader = new StreamReader( docStream ) )
        {
          m_stylesDoc = XDocument.Load( reader );
        }
      }

      // Cell style formats are read first, because the number format, font, fill and border
      // readers walk CellStyleXfsLoaded to decide what to save and to renumber its ids.
      this.ReadStylesCellStyleXFormats();
      this.ReadStylesCellStyles();
      this.ReadStylesNumberFormats();
      this.ReadStylesFonts();
      this.ReadStylesFills();
      this.ReadStylesBorders();
      this.ReadStylesCellXFormats();
    }

    /// <summary>
    /// Records every numFmt by id in NumFmtsLoaded, then copies into NumFmtsToSave only the custom
    /// formats that some cell style format references.
    /// </summary>
    private void ReadStylesNumberFormats()
    {
      XElement numFmtsElem = m_stylesDoc.Root.Element( XName.Get( "numFmts", sharedSpreadsheetML.NamespaceName ) );
      if( numFmtsElem != null )
      {
        var numFmtElems = numFmtsElem.Elements( XName.Get( "numFmt", sharedSpreadsheetML.NamespaceName ) );
        if( numFmtElems.Count() != 0 )
        {
          foreach( var numFmtElem in numFmtElems )
          {
            // A missing numFmtId or formatCode attribute falls back to the text 0.
            NumFormat currentNumFormat = new NumFormat( numFmtElem.Attribute( "numFmtId" )?.Value ?? "0", numFmtElem.Attribute( "formatCode" )?.Value ?? "0" );
            m_xmlStyles.NumFmtsLoaded.Add( currentNumFormat.NumFmtId, currentNumFormat );
          }
        }
      }

      //Since we are reading the loaded cellStyleXFs, let's take this opportunity to add every needed numberFormats to the dictionary we will save back.
      //This way, we ensure that we won't miss any custom number format since cells don't contains the numFmtId, they only reference cellsStyleFs.
      if( m_xmlStyles.CellStyleXfsLoaded.Count > 0 )
      {
        //First, determine the used numberFormat.
        foreach( var cellFormat in m_xmlStyles.CellStyleXfsLoaded )
        {
          // int.Parse throws on a non-numeric numFmtId. Predefined ids are skipped, because they
          // need no numFmt entry.
          if( !string.IsNullOrEmpty( cellFormat.NumFmtId ) && !Style.IsPredefinedFormatNumberId( int.Parse( cellFormat.NumFmtId ) ) ) //We don't care about the numberFormat if it's a standard one.
          {
            //Make sure we don't put twice in the dictionary the same numberFormat.
            if( m_xmlStyles.NumFmtsToSave.Values.FirstOrDefault( numberFormat => numberFormat.NumFmtId == cellFormat.NumFmtId ) == null )
            {
              NumFormat numberFormatLoaded;
              // An id that a cell style format references but that is absent from numFmts is not
              // saved.
              if( m_xmlStyles.NumFmtsLoaded.TryGetValue( cellFormat.NumFmtId, out numberFormatLoaded ) )
              {
                m_xmlStyles.NumFmtsToSave.Add( numberFormatLoaded.FormatCode, numberFormatLoaded ); //Use a dictionary with the key = formatCode, the value = specific NumberFormat (id + formatCode). Will be used when WriteStyles() is called.
              }
            }
          }
        }   
      }
    }

    /// <summary>
    /// Reads every font into FontsLoaded in file order, so a font's position there equals its
    /// fontId. The first font becomes Style.DefaultFont and is saved at index 0; cell style formats
    /// are then renumbered to point into FontsToSave.
    /// </summary>
    private void ReadStylesFonts()
    {
      XElement fontsElem = m_stylesDoc.Root.Element( XName.Get( "fonts", sharedSpreadsheetML.NamespaceName ) );
      if( fontsElem != null )
      {
        var fontElems = fontsElem.Elements( XName.Get( "font", sharedSpreadsheetML.NamespaceName ) );
        if( fontElems.Count() != 0 )
        {
          foreach( var fontElem in fontElems )
          {
            Font newFont = new Font();

            XElement boldElem = fontElem.Element( XName.Get( "b", sharedSpreadsheetML.NamespaceName ) );
            if( boldElem != null )
            {
              string boldStr = boldElem.Attribute( XName.Get( "val" ) )?.Value;
              // A b element without val means bold, and val=1 means bold; any other value, such as
              // 0 or true, means not bold. The same rule applies to i and strike.
              newFont.Bold = ( boldStr != null ) ? ( boldStr == "1" ) : true;
            }


            XElement italicElem = fontElem.Element( XName.Get( "i", sharedSpreadsheetML.NamespaceName ) );
            if( italicElem != null )
            {
              string italicStr = italicElem.Attribute( XName.Get( "val" ) )?.Value;
              newFont.Italic = ( italicStr != null ) ? ( italicStr == "1" ) : true;
            }

            XElement underlineElem = fontElem.Element( XName.Get( "u", sharedSpreadsheetML.NamespaceName ) );
            if( underlineElem != null )
            {
              // Any u element turns underline on; val only selects the underline type.
              newFont.Underline = true;
              string underlineStr = underlineElem.Attribute( XName.Get( "val" ) )?.Value;
              if( underlineStr != null )
              {
                newFont.UnderlineType = Font.GetUnderlineTypeFromString( underlineStr );
              }
            }

            XElement sizeElem = fontElem.Element( XName.Get( "sz", sharedSpreadsheetML.NamespaceName ) );
            if( sizeElem != null )
            {
              string sizeStr = sizeElem.Attribute( XName.Get( "val" ) )?.Value;
              if( sizeStr != null )
              {
                // Parsed with the invariant culture, so 10.5 reads the same under every machine
                // locale.
                newFont.Size = double.Parse( sizeStr, CultureInfo.InvariantCulture );
              }
            }

            XElement nameElem = fontElem.Element( XName.Get( "name", sharedSpreadsheetML.NamespaceName ) );
            if( nameElem != null )
            {
              string nameStr = nameElem.Attribute( XName.Get( "val" ) )?.Value;
              // A name element without val falls back to Calibri; with no name element, the Font's
              // own default is kept.
              newFont.Name = nameStr != null ? nameStr : "Calibri";
            }

            XElement colorElem = fontElem.Element( XName.Get( "color", sharedSpreadsheetML.NamespaceName ) );
            if( colorElem != null )
            {
              string colorRgbStr = colorElem.Attribute( XName.Get( "rgb" ) )?.Value;
              if( colorRgbStr != null )
              {
                // rgb takes precedence over theme and indexed. It is hex, such as FF000000;
                // eight-digit values with the top bit set parse to negative ints, which
                // Color.Parse receives as they are.
                newFont.Color = Xceed.Drawing.Color.Parse( int.Parse( colorRgbStr, NumberStyles.HexNumber ) );
              }
              else
              {
                //No rgb. Let's try to get the theme and tint attribute.

                string colorThemeStr = colorElem.Attribute( XName.Get( "theme" ) )?.Value;
                if( colorThemeStr != null )
                {
                  string colorTintStr = colorElem.Attribute( XName.Get( "tint" ) )?.Value;
                  // Enum.Parse accepts the numeric theme index text, such as 1, as the matching
                  // ThemeColorType; tint defaults to 0.
                  ThemeColorType type = ( ThemeColorType )Enum.Parse( typeof( ThemeColorType ), colorThemeStr );
                  double tint = string.IsNullOrEmpty( colorTintStr ) ? 0 : double.Parse( colorTintStr, CultureInfo.InvariantCulture );
                  newFont.ThemeColor = new ThemeColor( type, tint );
                }
                else
                {
                  //No theme nor tint. Let's get the indexed attribute.
                  string colorIndexedStr = colorElem.Attribute( XName.Get( "indexed" ) )?.Value;
                  if( colorIndexedStr != null )
                  {
                    // Used only when neither rgb nor theme is present.
                    newFont.Color = ColorHelper.FromIndexedColor( int.Parse( colorIndexedStr ) );
                  }
                }
              }
            }

            XElement strikeElem = fontElem.Element( XName.Get( "strike", sharedSpreadsheetML.NamespaceName ) );
            if( strikeElem != null )
            {
              string strikeStr = strikeElem.Attribute( XName.Get( "val" ) )?.Value;
              newFont.Strikethrough = ( strikeStr != null ) ? ( strikeStr == "1" ) : true;
            }

            XElement vertAlignElem = fontElem.Element( XName.Get( "vertAlign", sharedSpreadsheetML.NamespaceName ) );
            if( vertAlignElem != null )
            {
              string vertAlignStr = vertAlignElem.Attribute( XName.Get( "val" ) )?.Value;
              if( vertAlignStr != null )
              {
                // Superscript and subscript exclude each other; baseline or any other value clears
                // both.
                newFont.Superscript = ( vertAlignStr == "superscript" );
                newFont.Subscript = ( vertAlignStr == "subscript" );
              }
            }

            // Stored in read-only form; the list index matches the font's id in styles.xml.
            m_xmlStyles.FontsLoaded.Add( newFont.AsReadOnly() );
          }

          // DefaultFont is static on Style, so loading any workbook replaces the default for the
          // whole process. When the fonts element exists but is empty, a new Font is used; when it
          // is absent, the previous value is kept.
          Style.DefaultFont = m_xmlStyles.FontsLoaded.First();
        }
        else
        {
          //Since for some reason, there is no font element in styles.xml, 
          Style.DefaultFont = new Font().AsReadOnly();//Let's just assume this is the default font.
        }
      }

      // The default font takes slot 0 of FontsToSave, matching fontId 0, which the loop below
      // leaves untouched.
      m_xmlStyles.FontsToSave.Add( Style.DefaultFont, 0 );

      if( m_xmlStyles.CellStyleXfsLoaded.Count > 0 )
      {
        //First, determine the font to save to file.
        foreach( var cellStyleXf in m_xmlStyles.CellStyleXfsLoaded )
        {
          // Renumbers fontIds. With FontsToSave holding only the default, style formats with
          // fontIds 3, 3, 5 become 1, 1, 2: the first 3 is added at slot 1, the second finds it,
          // and 5 is added at slot 2.
          if( !string.IsNullOrEmpty( cellStyleXf.FontId ) && cellStyleXf.FontId != "0" )
          {
            int loadedFontIndex = int.Parse( cellStyleXf.FontId );

            int indexOfFont;
            if( !m_xmlStyles.FontsToSave.TryGetValue( m_xmlStyles.FontsLoaded[ loadedFontIndex ], out indexOfFont ) )
            {
              //This will ensure that only added fonts get saved.
              m_xmlStyles.FontsToSave.Add( m_xmlStyles.FontsLoaded[ loadedFontIndex ], m_xmlStyles.FontsToSave.Count );
              // Count - 1 is the slot just added.
              cellStyleXf.FontId = ( m_xmlStyles.FontsToSave.Count - 1 ).ToString();
            }
            else
            {
              cellStyleXf.FontId = indexOfFont.ToString();
            }
          }
        }
      }
    }

    /// <summary>
    /// Reads each fill into FillsLoaded in file order. It then fills FillsToSave with the default
    /// fill, a gray125 fill and every fill referenced by a cell style format, renumbering fillIds
    /// to match.
    /// </summary>
    private void ReadStylesFills()
    {
      XElement fillsElem = m_stylesDoc.Root.Element( XName.Get( "fills", sharedSpreadsheetML.NamespaceName ) );
      if( fillsElem != null )
      {
        var fillElems = fillsElem.Elements( XName.Get( "fill", sharedSpreadsheetML.NamespaceName ) );
        if( fillElems.Count() != 0 )
        {
          foreach( var fillElem in fillElems )
          {
            Fill newFill = new Fill();
            XElement patternFillElem = fillElem.Element( XName.Get( "patternFill", sharedSpreadsheetML.NamespaceName ) );
            if( patternFillElem != null )
            {
              string patternTypeStr = patternFillElem.Attribute( "patternType" )?.Value;
              if( patternTypeStr != null )
              {
                // patternType is read before the colors because it decides which property each
                // color fills.
                newFill.PatternStyle = Fill.GetFillPatternFromString( patternTypeStr );
              }

              XElement fgColorElem = patternFillElem.Element( XName.Get( "fgColor", sharedSpreadsheetML.NamespaceName ) );
              if( fgColorElem != null )
              {
                string fgColorRgbStr = fgColorElem.Attribute( XName.Get( "rgb" ) )?.Value;
                if( fgColorRgbStr != null )
                {
                  Xceed.Drawing.Color color = Xceed.Drawing.Color.Parse( int.Parse( fgColorRgbStr, NumberStyles.HexNumber ) );
                  // For solid fills, fgColor is the visible cell color and goes to
                  // BackgroundColor; for other patterns, fgColor is the pattern color.
                  // CreateXElementFromFill applies the same mapping when writing.
                  if( newFill.PatternStyle == FillPattern.Solid )
                  {
                    newFill.BackgroundColor = color;
                  }
                  else
                  {
                    newFill.PatternColor = color;
                  }
                }
                else
                {
                  //No color. Let's try to get the theme and tint attribute.
                  string fgColorThemeStr = fgColorElem.Attribute( XName.Get( "theme" ) )?.Value;
                  if( fgColorThemeStr != null )
                  {
                    string fgColorTintStr = fgColorElem.Attribute( XName.Get( "tint" ) )?.Value;

                    ThemeColorType type = ( ThemeColorType )Enum.Parse( typeof( ThemeColorType ), fgColorThemeStr );
                    double tint = string.IsNullOrEmpty( fgColorTintStr ) ? 0 : double.Parse( fgColorTintStr, CultureInfo.InvariantCulture );
                    ThemeColor theme = new ThemeColor( type, tint );
                    if( newFill.PatternStyle == FillPattern.Solid )
                    {
                      newFill.BackgroundThemeColor = theme;
                    }
                    else
                    {
                      newFill.PatternThemeColor = theme;
                    }
                  }
                  else
                  {
                    //No theme nor tint. Let's get the indexed attribute.
                    string fgColorIndexedStr = fgColorElem.Attribute( XName.Get( "indexed" ) )?.Value;
                    if( fgColorIndexedStr != null )
                    {
                      Xceed.Drawing.Color color = ColorHelper.FromIndexedColor( int.Parse( fgColorIndexedStr ) );
                      if( newFill.PatternStyle == FillPattern.Solid )
                      {
                        newFill.BackgroundColor = color;
                      }
                      else
                      {
                        newFill.PatternColor = color;
                      }
                    }
                  }
                }
              }

              XElement bgColorElem = patternFillElem.Element( XName.Get( "bgColor", sharedSpreadsheetML.NamespaceName ) );
              if( bgColorElem != null )
              {
                string bgColorRgbStr = bgColorElem.Attribute( XName.Get( "rgb" ) )?.Value;
                if( bgColorRgbStr != null )
                {
                  Xceed.Drawing.Color color = Xceed.Drawing.Color.Parse( int.Parse( bgColorRgbStr, NumberStyles.HexNumber ) );
                  // bgColor mirrors fgColor: it becomes PatternColor for solid fills and
                  // BackgroundColor for patterned ones.
                  if( newFill.PatternStyle == FillPattern.Solid )
                  {
                    newFill.PatternColor = color;
                  }
                  else
                  {
                    newFill.BackgroundColor = color;
                  }
                }
                else
                {
                  //No color. Let's get the indexed attribute.
                  string bgColorThemeStr = bgColorElem.Attribute( XName.Get( "theme" ) )?.Value;
                  if( bgColorThemeStr != null )
                  {
                    string bgColorTintStr = bgColorElem.Attribute( XName.Get( "tint" ) )?.Value;

                    ThemeColorType type = ( ThemeColorType )Enum.Parse( typeof( ThemeColorType ), bgColorThemeStr );
                    double tint = string.IsNullOrEmpty( bgColorTintStr ) ? 0 : double.Parse( bgColorTintStr, CultureInfo.InvariantCulture );
                    ThemeColor theme = new ThemeColor( type, tint );
                    if( newFill.PatternStyle == FillPattern.Solid )
                    {
                      newFill.PatternThemeColor = theme;
                    }
                    else
                    {
                      newFill.BackgroundThemeColor = theme;
                    }
                  }
                  else
                  {
                    //No theme nor tint. Let's get the indexed attribute.
                    string bgColorIndexedStr = bgColorElem.Attribute( XName.Get( "indexed" ) )?.Value;
                    if( bgColorIndexedStr != null )
                    {
                      Xceed.Drawing.Color color = ColorHelper.FromIndexedColor( int.Parse( bgColorIndexedStr ) );
                      if( newFill.PatternStyle == FillPattern.Solid )
                      {
                        newFill.PatternColor = color;
                      }
                      else
                      {
                        newFill.BackgroundColor = color;
                      }
                    }
                  }
                }
              }
            }

            m_xmlStyles.FillsLoaded.Add( newFill ); //Add the read fills in a member list.
          }

          // As with fonts, DefaultFill is a static on Style, and the first fill of the loaded file
          // becomes the default.
          Style.DefaultFill = m_xmlStyles.FillsLoaded.First();
        }
        else
        {
          //Since for some reason, there is no fill element in styles.xml, 
          Style.DefaultFill = new Fill();//Let's just assume this is the default fill.
        }

        // The default fill and a gray125 fill take the first two positions written, so fills added
        // by the loop below start at Count 2.
        m_xmlStyles.FillsToSave.Add( Style.DefaultFill, 0 );
        m_xmlStyles.FillsToSave.Add( new Fill() { PatternStyle = FillPattern.Gray12 }, 0 );

        if( m_xmlStyles.CellStyleXfsLoaded.Count > 0 )
        {
          //First, determine the fills to save to file.
          foreach( var cellStyleXF in m_xmlStyles.CellStyleXfsLoaded )
          {
            // fillId 0 is left as it is, pointing at the default. Other ids are looked up in
            // FillsToSave and renumbered as with fonts; for example, fillIds 4, 4 become 2, 2.
            if( !string.IsNullOrEmpty( cellStyleXF.FillId ) && cellStyleXF.FillId != "0" )
            {
              int loadedFillId = int.Parse( cellStyleXF.FillId );
              int indexOfFill;
              if( !m_xmlStyles.FillsToSave.TryGetValue( m_xmlStyles.FillsLoaded[ loadedFillId ], out indexOfFill ) )
              {
                //This will ensure that formats will always be valid, no matter what is in styles.xml.
                m_xmlStyles.FillsToSave.Add( m_xmlStyles.FillsLoaded[ loadedFillId ], m_xmlStyles.FillsToSave.Count );
                cellStyleXF.FillId = ( m_xmlStyles.FillsToSave.Count - 1 ).ToString();
              }
              else
              {
                cellStyleXF.FillId = indexOfFill.ToString();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Reads each border into BordersLoaded in file order, then renumbers cell style borderIds into
    /// BordersToSave, whose slot 0 is the default border set.
    /// </summary>
    private void ReadStylesBorders()
    {
      XElement bordersElem = m_stylesDoc.Root.Element( XName.Get( "borders", sharedSpreadsheetML.NamespaceName ) );
      if( bordersElem != null )
      {
        var borderElems = bordersElem.Elements( XName.Get( "border", sharedSpreadsheetML.NamespaceName ) );
        if(borderElems.Count() != 0)
        {
          foreach(var borderElem in borderElems)
          {
            BorderCollection newBorderCollection = new BorderCollection();

            XElement leftElem = borderElem.Element( XName.Get( "left", sharedSpreadsheetML.NamespaceName ) );
            if(leftElem != null)
            {
              this.AddBorderFromXElement( newBorderCollection, leftElem, BorderType.Left );
            }

            XElement rightElem = borderElem.Element( XName.Get( "right", sharedSpreadsheetML.NamespaceName ) );
            if(rightElem != null)
            {
              this.AddBorderFromXElement( newBorderCollection, rightElem, BorderType.Right );
            }

            XElement topElem = borderElem.Element( XName.Get( "top", sharedSpreadsheetML.NamespaceName ) );
            if( topElem != null )
            {
              this.AddBorderFromXElement( newBorderCollection, topElem, BorderType.Top );
            }

            XElement bottomElem = borderElem.Element( XName.Get( "bottom", sharedSpreadsheetML.NamespaceName ) );
            if( bottomElem != null )
            {
              this.AddBorderFromXElement( newBorderCollection, bottomElem, BorderType.Bottom );
            }

            XElement diagonalElem = borderElem.Element( XName.Get( "diagonal", sharedSpreadsheetML.NamespaceName ) );
            if( diagonalElem != null )
            {
              // Both diagonal flags are attributes of the border element and share its single
              // diagonal element; a border with diagonalUp=1 and diagonalDown=1 gets the same line
              // for both types.
              string upAttr = borderElem.Attribute( XName.Get("diagonalUp") )?.Value;
              if( upAttr != null && upAttr == "1" )
              {
                this.AddBorderFromXElement( newBorderCollection, diagonalElem, BorderType.DiagonalUp );
              }
              string downAttr = borderElem.Attribute( XName.Get("diagonalDown") )?.Value;
              if(downAttr != null && downAttr == "1")
              {
                this.AddBorderFromXElement( newBorderCollection, diagonalElem, BorderType.DiagonalDown );
              }
            }

            // The list position equals the borderId used in styles.xml.
            m_xmlStyles.BordersLoaded.Add( newBorderCollection ); //Add the read borders in a member list.
          }
        }

        //Empty BorderCollection since default is not specifically stored in styles.xml.
        m_xmlStyles.BordersToSave.Add(BorderCollection.GetDefaultBorders(), 0);

        if(m_xmlStyles.CellStyleXfsLoaded.Count > 0)
        {
          //First, determine the border to save to file.
          foreach( var cellStyleXF in m_xmlStyles.CellStyleXfsLoaded)
          {
            // Renumbered as with fonts and fills; borderId 0 keeps pointing at the default.
            if(!string.IsNullOrEmpty(cellStyleXF.BorderId) && cellStyleXF.BorderId != "0")
            {
              int loadedBorderId = int.Parse( cellStyleXF.BorderId );
              int indexOfBorder;
              if( !m_xmlStyles.BordersToSave.TryGetValue( m_xmlStyles.BordersLoaded[loadedBorderId], out indexOfBorder))
              {
                //This will ensure that formats will always be valid, no matter what is in styles.xml.
                m_xmlStyles.BordersToSave.Add( m_xmlStyles.BordersLoaded[ loadedBorderId ], m_xmlStyles.BordersToSave.Count );
                cellStyleXF.BorderId = (m_xmlStyles.BordersToSave.Count - 1).ToString();
              }
              else
              {
                cellStyleXF.BorderId = indexOfBorder.ToString();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Reads every cellXfs xf into CellXfsLoaded. ClearCaches empties this list after loading, so
    /// saving rebuilds cellXfs from CellXfsToSave.
    /// </summary>
    private void ReadStylesCellXFormats()
    {
      XElement cellXfsElem = m_stylesDoc.Root.Element( XName.Get( "cellXfs", sharedSpreadsheetML.NamespaceName ) );
      if( cellXfsElem != null )
      {
        var cellXFormatElems = cellXfsElem.Elements( XName.Get( "xf", sharedSpreadsheetML.NamespaceName ) );
        if(cellXFormatElems.Count() != 0)
        {
          foreach(var cellXFormatElem in cellXFormatElems)
          {
            m_xmlStyles.CellXfsLoaded.Add( new XFormat(cellXFormatElem) );
          }
        }
      }      
    }
    
    /// <summary>
    /// Reads every cellStyleXfs xf in file order. This list survives ClearCaches and is written
    /// back as the cellStyleXfs element.
    /// </summary>
    private void ReadStylesCellStyleXFormats()
    {
      XElement cellStyleXfsElem = m_stylesDoc.Root.Element( XName.Get( "cellStyleXfs", sharedSpreadsheetML.NamespaceName ) );
      if( cellStyleXfsElem != null )
      {
        var cellStyleXFormatElems = cellStyleXfsElem.Elements( XName.Get( "xf", sharedSpreadsheetML.NamespaceName ) );
        if( cellStyleXFormatElems.Count() != 0 )
        {
          foreach( var cellStyleXFormatElem in cellStyleXFormatElems )
          {
            m_xmlStyles.CellStyleXfsLoaded.Add( new XFormat( cellStyleXFormatElem ) );
          }
        }
      }
    }
    
    private void ReadStylesCellStyles()
    {
      XElement cellStylesElem = m_stylesDoc.Root.Element( XName.Get( "cellStyles", sharedSpreadsheetML.NamespaceName ) );
      if( cellStylesElem != null )
      {
        var cellStyleElems = cellStylesElem.Elements( XName.Get( "cellStyle", sharedSpreadsheetML.NamespaceName ) );
        if( cellStyleElems.Count() != 0 )
        {
          foreach( var cellStyleElem in cellStyleElems )
          {
            string xfIdStr = cellStyleElem.Attribute( "xfId" )?.Value;
            string name = cellStyleElem.Attribute( "name" )?.Value ?? String.Empty;

            // Maps each cellStyle xfId to its name, with a missing name becoming an empty string;
            // ClearCaches later copies the pairs into CellStylesToSave keyed by name.
            m_xmlStyles.CellStylesLoaded.Add( xfIdStr, name ); //Add the read CellStyles in a member list.
          }
        }
      }
    }

    /// <summary>
    /// Reads sst into m_sharedStrings: one FormattedTextList per si element, each holding a
    /// FormattedText per rich run or plain t element. Returns with an empty table when the main
    /// part has no shared strings relationship.
    /// </summary>
    private void ReadSharedStrings( Package package, PackagePart packagePart )
    {
      if( package == null )
        return;

      PackageRelationship relStylesPart = packagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings" ).FirstOrDefault();
      if( relStylesPart == null )
        return;

      string sharedStringsPath = @"/xl/" + relStylesPart.TargetUri.OriginalString.Replace( @"/xl/", "" ).Replace( "file://", "" );
      using( Stream docStream = package.GetPart( new Uri( sharedStringsPath, UriKind.Relative ) ).GetStream() )
      {
        using( XmlReader xmlReader = XmlReader.Create( new StreamReader( docStream ) ) )
        {
          while( xmlReader.Read() )
          {
            // Matches si by local name, so any prefix is ignored; the inner loop consumes the rest
            // of the item through its end tag.
            if( xmlReader.LocalName == "si" )
            {
              FormattedTextList formattedTexts = new FormattedTextList();
              while( xmlReader.Read() )
              {
                if( xmlReader.LocalName == "r" && xmlReader.NodeType == XmlNodeType.Element )
                {
                  FormattedText formattedText = new FormattedText( ".", ( Font )null );
                  formattedText.Read( xmlReader );  // <r>                 
                  formattedTexts.Add( formattedText );
                }

                // The three checks are separate ifs, which matters here. For <si><t>Hi</t></si>,
                // ReadElementContentAsString returns Hi and leaves the reader on </si>, so the
                // third check in the same pass stores the item and breaks.
                if( xmlReader.LocalName == "t" && xmlReader.NodeType == XmlNodeType.Element )
                {
                  FormattedText formattedText = new FormattedText( xmlReader.ReadElementContentAsString(), ( Font )null );
                  formattedTexts.Add( formattedText );
                }

                if( xmlReader.LocalName == "si" && xmlReader.NodeType == XmlNodeType.EndElement )
                {
                  m_sharedStrings.Add( formattedTexts ); //Even if text is empty, we add it to keep index organized.
                  break;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Throws ArgumentNullException on a null package or part, and reads the person list only when
    /// a person relationship exists.
    /// </summary>
    private void ReadPersons( Package package, PackagePart packagePart )
    {
      if( package == null )
      {
        throw new ArgumentNullException( "package can't be null." );
      }

      if( packagePart == null )
      {
        throw new ArgumentNullException( "packagePart can't be null." );
      }

      // SingleOrDefault throws if the main part has more than one person relationship.
      PackageRelationship personRelationship = packagePart.GetRelationshipsByType( "http://schemas.microsoft.com/office/2017/10/relationships/person" ).SingleOrDefault();
      if( personRelationship != null )
      {
        string personsPath = @"/xl/" + personRelationship.TargetUri.OriginalString.Replace( @"/xl/", "" ).Replace( "file://", "" );
        // this.Package is m_package, which LoadCore assigns before PostLoad runs, so it is the
        // same package that was passed in.
        this.Authors.Read( XmlReader.Create( this.Package.GetPart( new Uri( personsPath, UriKind.Relative ) ).GetStream() ) );
      }
    }

    /// <summary>
    /// Adds one worksheet per sheet element of workbook.xml, in document order, and lets each
    /// worksheet parse its own part. A sheet whose id is not a worksheet relationship is looked up
    /// among the chartsheet relationships and flagged as a chart sheet.
    /// </summary>
    private void ReadWorksheets( Package package, PackagePart packagePart )
    {
      if( package == null )
      {
        throw new ArgumentNullException( "package can't be null." );
      }

      if( packagePart == null )
      {
        throw new ArgumentNullException( "packagePart can't be null." );
      }

      var relWorksheets = packagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet" );
      var relChartsheets = packagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chartsheet" );

      var xelementSheets = m_mainWorkbookDoc.Root.Element( XName.Get( "sheets", sharedSpreadsheetML.NamespaceName ) ).Elements( XName.Get( "sheet", sharedSpreadsheetML.NamespaceName ) );
      // A sheets element without any sheet children yields a single default worksheet.
      if( xelementSheets.Count() == 0 )
      { //No element 'sheets' [5.1.2.2.26 sheets]
        Worksheets.AddDefault();
        return;
      }

      foreach( var xelementSheet in xelementSheets )
      {
        bool isChartWorksheet = false;

        string relationId = xelementSheet.Attribute( XName.Get( "id", r.NamespaceName ) ).Value;
        PackageRelationship rel = relWorksheets.FirstOrDefault( rel2 => rel2.Id == relationId );//If relationId is empty (because it couldn't be read properly), we return null.
        if( rel == null )
        {
          // we didn't find it in the worksheet, try to find it in chartsheets
          rel = relChartsheets.FirstOrDefault( rel2 => rel2.Id == relationId );
          // Set as soon as the worksheet lookup fails.
          isChartWorksheet = true;
        }

        // Same /xl/ path normalization as in ReadTheme.
        string worksheetPath = @"/xl/" + rel.TargetUri.OriginalString.Replace( @"/xl/", "" ).Replace( "file://", "" );
        PackagePart worksheetPart = package.GetPart( new Uri( worksheetPath, UriKind.Relative ) );

        string name = xelementSheet.Attribute( "name" ).Value;
        string visibility = xelementSheet.Attribute( "state" )?.Value; //optional, can be null.
        // The worksheet is registered with its name, part path and optional state before its XML
        // is read.
        Worksheet ws = Worksheets.Add( name, worksheetPath, visibility );
        ws.IsChartWorksheet = isChartWorksheet;

        using( Stream wsDocStream = worksheetPart.GetStream() )
        {
          XmlReader reader = XmlReader.Create( wsDocStream );
          ws.Read( reader );
        }
      }
    }

    /// <summary>
    /// Reads each workbookView element into WorkbookViews. A bookViews element with no views yields
    /// one blank view, and a missing bookViews element leaves the list empty.
    /// </summary>
    private void ReadBookViews()
    {
      XElement bookViews = m_mainWorkbookDoc.Root.Element( XName.Get( "bookViews", sharedSpreadsheetML.NamespaceName ) );
      if( bookViews != null )
      {
        List<XElement> workbookViewElems = bookViews.Elements( XName.Get( "workbookView", sharedSpreadsheetML.NamespaceName ) ).ToList();
        if(workbookViewElems.Count() > 0)
        {
          for( int i = 0; i < workbookViewElems.Count(); i++ )
          {
            // A reader per element keeps each WorkbookView.Read within that element's subtree.
            XmlReader reader = workbookViewElems[ i ].CreateReader();
            while( reader.Read() )
            {
              if( reader.Name == "workbookView" )
              {
                this.WorkbookViews.Add( new WorkbookView() );
                this.WorkbookViews.Last().Read( reader );
              }
            }
          }
        }
        else
        {
          this.WorkbookViews.Add( new WorkbookView() );
        }
      }
    }
    
    /// <summary>
    /// Rebuilds the sheets list of workbook.xml. After HelperFunctions.RemoveWorksheets, each
    /// worksheet is registered in the package and appended as a sheet element with its name,
    /// sheetId and relationship id.
    /// </summary>
    private void WriteWorksheets()
    {
      HelperFunctions.RemoveWorksheets( m_mainWorkbookDoc.Root, m_package );

      //Write or refresh information on worksheets.
      var xelementSheets = m_mainWorkbookDoc.Root.Element( XName.Get( "sheets", sharedSpreadsheetML.NamespaceName ) );
      for( int i = 0; i < this.Worksheets.Count(); i++ )
      {
        Worksheet worksheet = this.Worksheets[ i ];
        string relationId = HelperFunctions.AddWorksheet( m_package, worksheet );//If not modified, the worksheet is not re-written, and same relationship is written in bish below in xelementSheets.Add()
        // With worksheet Ids 0, 1 and 2, the sheetIds written are 1, 2 and 3.
        var sheetXElem = new XElement( XName.Get( "sheet", sharedSpreadsheetML.NamespaceName ),
              new XAttribute( "name", worksheet.Name ),
                  new XAttribute( "sheetId", worksheet.Id + 1 ), //sheetId must start at 1
                  new XAttribute( XName.Get( "id", r.NamespaceName ), relationId ) );

        // state is omitted for visible sheets, because visible is the default.
        if( worksheet.Visibility != WorksheetVisibility.Visible )
        {
          sheetXElem.SetAttributeValue( "state", Worksheet.GetVisibilityStringFromVisibility( worksheet.Visibility ));
        }

        xelementSheets.Add( sheetXElem );
      }
    }

    /// <summary>
    /// Theme.Write applies the current theme values to m_themeDoc.
    /// </summary>
    private void WriteTheme()
    {
      this.Theme.Write( m_themeDoc );
    }

    /// <summary>
    /// Replaces the cellStyleXfs, cellXfs and cellStyles elements in m_stylesDoc; these three must
    /// exist, or InvalidDataException is thrown. It then replaces, inserts or removes numFmts,
    /// fonts, fills and borders from the ToSave maps.
    /// </summary>
    private void WriteStyles()
    {
      this.WriteStyleCellStyleXFormats();
      this.WriteStylesCellXFormats();
      this.WriteStylesCellStyles();
      this.WriteStylesNumberFormats();
      this.WriteStylesFonts();
      this.WriteStylesFills();
      this.WriteStylesBorders();
    }

    /// <summary>
    /// Writes back the cell style formats kept from loading; the readers have already renumbered
    /// their fontId, fillId and borderId to match the ToSave maps.
    /// </summary>
    private void WriteStyleCellStyleXFormats()
    {
      XElement cellStyleXfsElem = m_stylesDoc.Root.Element( XName.Get( "cellStyleXfs", sharedSpreadsheetML.NamespaceName ) );
      if( cellStyleXfsElem == null )
      {
        throw new InvalidDataException( "Can't find cellStyleXfs in stylesheet." );
      }

      XElement newStyleCellXfsElem = new XElement( XName.Get( "cellStyleXfs", sharedSpreadsheetML.NamespaceName ) );
      //Even when no cellStyle has been loaded, we always add at least one cellStyleXf element in this element (shared with all others).
      newStyleCellXfsElem.SetAttributeValue( "count", m_xmlStyles.CellStyleXfsLoaded.Count );
      foreach( var cellStyleXFormat in m_xmlStyles.CellStyleXfsLoaded )
      {
        XElement cellStyleXFormatElem = XFormat.CreateXElementFromXFormat( cellStyleXFormat );
        if(cellStyleXFormatElem != null)
        {
          newStyleCellXfsElem.Add( cellStyleXFormatElem );
        }
      }
      
      // ReplaceWith keeps the element at its original position in the stylesheet.
      cellStyleXfsElem.ReplaceWith( newStyleCellXfsElem );
    }

    //Excel does clean this element when opening....
    private void WriteStylesCellXFormats()
    {
      // Built only from CellXfsToSave, which Save seeds with the default XFormat; ClearCaches
      // dropped the formats read at load time.
      XElement cellXfsElem = m_stylesDoc.Root.Element( XName.Get( "cellXfs", sharedSpreadsheetML.NamespaceName ) );
      if( cellXfsElem == null )
      {
        throw new InvalidDataException( "Can't find cellXfs in stylesheet." );
      }

      XElement newCellXfsElem = new XElement( XName.Get( "cellXfs", sharedSpreadsheetML.NamespaceName ) );
      newCellXfsElem.SetAttributeValue( "count", m_xmlStyles.CellXfsToSave.Count );
      foreach( var cellXFormat in m_xmlStyles.CellXfsToSave )
      {
        XElement cellXfElem = XFormat.CreateXElementFromXFormat(cellXFormat.Key);
        if (cellXfElem != null)
        {
          newCellXfsElem.Add( cellXfElem );
        }
      }

      cellXfsElem.ReplaceWith( newCellXfsElem );
    }

    private void WriteStylesCellStyles()
    {
      XElement cellStylesElem = m_stylesDoc.Root.Element( XName.Get( "cellStyles", sharedSpreadsheetML.NamespaceName ) );
      if( cellStylesElem == null )
      {
        throw new InvalidDataException( "Can't find cellStyles in stylesheet." );
      }

      XElement newCellStylesElem = new XElement( XName.Get( "cellStyles", sharedSpreadsheetML.NamespaceName ) );
      newCellStylesElem.SetAttributeValue( "count", m_xmlStyles.CellStylesLoaded.Count );

      // CellStylesToSave maps name to xfId, so each pair is passed back in xfId, name order.
      foreach( var cellStyleKeyValuePair in m_xmlStyles.CellStylesToSave )
      {
        XElement cellStyleElem = Style.CreateCellStyleFromXfIdAndName( cellStyleKeyValuePair.Value, cellStyleKeyValuePair.Key );
        if( cellStyleElem != null )
        {
          newCellStylesElem.Add( cellStyleElem );
        }
      }
      
      cellStylesElem.ReplaceWith( newCellStylesElem );
    }
    
    /// <summary>
    /// numFmts is produced only when there are custom formats. An existing element is replaced, a
    /// missing one is inserted as the first child of the stylesheet, and an existing one with
    /// nothing to save is removed.
    /// </summary>
    private void WriteStylesNumberFormats()
    {
      XElement newNumFmtsElem = null;
      if( m_xmlStyles.NumFmtsToSave.Count > 0 ) //We have some number format to save.
      {
        newNumFmtsElem = new XElement( XName.Get( "numFmts", sharedSpreadsheetML.NamespaceName ) );
        newNumFmtsElem.SetAttributeValue( "count", m_xmlStyles.NumFmtsToSave.Count );

        foreach( var numberFormat in m_xmlStyles.NumFmtsToSave )
        {
          XElement numFmtElem = CreateXElementFromNumFormat( numberFormat.Value );
          if( numFmtElem != null)
          {
            newNumFmtsElem.Add( numFmtElem );
          }
        }
      }

      XElement numFmtsElem = m_stylesDoc.Root.Element( XName.Get( "numFmts", sharedSpreadsheetML.NamespaceName ) );
      if( numFmtsElem == null )
      {
        if( newNumFmtsElem != null )//Element does not exist, but is needed. Let's insert the node.
        {
          m_stylesDoc.Root.AddFirst( newNumFmtsElem );
        }
      }
      else
      {
        if( newNumFmtsElem != null ) //Element already exists, and we have new data. Let's replace.
        {
          numFmtsElem.ReplaceWith( newNumFmtsElem );
        }
        else //Element already exists, but we don't have new data. Need to remove it.
        {
          numFmtsElem.Remove();
        }
      }
    }
    
    /// <summary>
    /// Writes fonts in FontsToSave enumeration order, which must follow the slot numbers assigned
    /// during loading for the renumbered fontIds to stay valid.
    /// </summary>
    private void WriteStylesFonts()
    {
      XElement newFontElem = null;
      if( m_xmlStyles.FontsToSave.Count > 0 ) //We have some font to save.
      {
        newFontElem = new XElement( XName.Get( "fonts", sharedSpreadsheetML.NamespaceName ) );
        newFontElem.SetAttributeValue( "count", m_xmlStyles.FontsToSave.Count );
        
        //Write every new font each as it's own fonts element.
        foreach( var font in m_xmlStyles.FontsToSave )
        {
          XElement fontElem = CreateXElementFromFont( font.Key );
          if(fontElem != null)
          {
            newFontElem.Add( fontElem );
          }
        }
      }

      XElement fontsElem = m_stylesDoc.Root.Element( XName.Get( "fonts", sharedSpreadsheetML.NamespaceName ) );
      if( fontsElem == null )
      {
        if( newFontElem != null )//Element does not exist, but is needed. Let's insert the node.
        {
          m_stylesDoc.Root.AddFirst( newFontElem );
        }
      }
      else
      {
        if( newFontElem != null ) //Element already exists, and we have new data. Let's replace.
        {
          fontsElem.ReplaceWith( newFontElem );
        }
        else //Element already exists, but we don't have new data. Need to remove it.
        {
          fontsElem.Remove();
        }
      }
    }

    /// <summary>
    /// Same replace, insert or remove logic as for fonts, with one fill element per FillsToSave
    /// key.
    /// </summary>
    private void WriteStylesFills()
    {
      XElement newFillElem = null;
      if( m_xmlStyles.FillsToSave.Count > 0 ) //We have some fill to save.
      {
        newFillElem = new XElement( XName.Get( "fills", sharedSpreadsheetML.NamespaceName ) );
        newFillElem.SetAttributeValue( "count", m_xmlStyles.FillsToSave.Count );

        //Write every new fill each as it's own fill element.
        foreach( var fill in m_xmlStyles.FillsToSave )
        {
          XElement fillElem = this.CreateXElementFromFill(fill.Key);
          if(fillElem != null)
          {
            newFillElem.Add( fillElem );
          }
        }
      }

      XElement fillsElem = m_stylesDoc.Root.Element( XName.Get( "fills", sharedSpreadsheetML.NamespaceName ) );
      if( fillsElem == null )
      {
        if( newFillElem != null )//Element does not exist, but is needed. Let's insert the node.
        {
          m_stylesDoc.Root.AddFirst( newFillElem ); //<fills> come right after <numFmts>, but since numFmts doesn't have to be there, let's put fonts first anyway.
        }
      }
      else
      {
        if( newFillElem != null ) //Element already exists, and we have new data. Let's replace.
        {
          fillsElem.ReplaceWith( newFillElem );
        }
        else //Element already exists, but we don't have new data. Need to remove it.
        {
          fillsElem.Remove();
        }
      }

    }
    
    /// <summary>
    /// Same scheme for borders: each BordersToSave key becomes one border element.
    /// </summary>
    private void WriteStylesBorders()
    {
      XElement newBordersElem = null;
      if( m_xmlStyles.BordersToSave.Count > 0 ) //We have some border to save.
      {        
        newBordersElem = new XElement( XName.Get( "borders", sharedSpreadsheetML.NamespaceName ) );
        newBordersElem.SetAttributeValue( "count", m_xmlStyles.BordersToSave.Count );

        //Write every new border each as it's own border element.
        foreach( var borderCollection in m_xmlStyles.BordersToSave )
        {
          newBordersElem.Add( CreateXElementFromBorder( borderCollection.Key ) );
        }
      }
      
      XElement bordersElem = m_stylesDoc.Root.Element( XName.Get( "borders", sharedSpreadsheetML.NamespaceName ) );
      if( bordersElem == null )
      {
        if( newBordersElem != null )//Element does not exist, but is needed. Let's insert the node.
        {
          m_stylesDoc.Root.AddFirst( newBordersElem ); //<borders> come right after <fills>, but since fills doesn't have to be there, let's put borders first anyway.
        }
      }
      else
      {
        if( newBordersElem != null ) //Element already exists, and we have new data. Let's replace.
        {
          bordersElem.ReplaceWith( newBordersElem );
        }
        else //Element already exists, but we don't have new data. Need to remove it.
        {
          bordersElem.Remove();
        }
      }
    }
    
    /// <summary>
    /// Writes the sst root with count and uniqueCount both set to the number of entries, then one
    /// si per entry in index order, so cell references keep pointing at the same strings.
    /// </summary>
    private void WriteSharedStrings( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "sst", sharedSpreadsheetML.NamespaceName );
      xmlWriter.WriteAttributeString( "count", m_sharedStrings.Count.ToString() );
      //Unique count = item.Count, i.e. one item per unique string. If one item contains many texts, it doesn't count as a duplicated string because the texts are grouped as one string.
      xmlWriter.WriteAttributeString( "uniqueCount", m_sharedStrings.Count.ToString() );

      foreach( FormattedTextList item in m_sharedStrings )
      {
        xmlWriter.WriteStartElement( "si" );

        foreach( FormattedText formattedText in item )
        {
          // A single piece with the default style, such as Total, is written as a plain t. Two
          // pieces, or one styled piece, are each written as an r run, including any
          // default-styled pieces.
          if( !formattedText.IsDefaultStyle() || item.Count > 1 ) //if only one text and no style, then t has no space attribute.
          {
            formattedText.WriteFormattedText( xmlWriter, false ); //<r> (rich text run)
          }
          else
          {
            formattedText.WritePlainText( xmlWriter ); //<t> (Text)
          }
        }
        xmlWriter.WriteEndElement(); //</si>
      }
    }

    /// <summary>
    /// Requires a bookViews element in workbook.xml. Removes its workbookView children and writes
    /// the views again through an XmlWriter on that element.
    /// </summary>
    private void WriteBookviews()
    {
      var workbookViewsElems = m_mainWorkbookDoc.Root.Element( XName.Get( "bookViews", sharedSpreadsheetML.NamespaceName ) ).Elements( XName.Get( "workbookView", sharedSpreadsheetML.NamespaceName ) );
      if( workbookViewsElems.Count() > 0 )
      {
        //reset all the previous entries.
        workbookViewsElems.Remove();
      }

      XmlWriter writer = m_mainWorkbookDoc.Root.Element( XName.Get( "bookViews", sharedSpreadsheetML.NamespaceName ) ).CreateWriter();
      if( this.WorkbookViews.Count > 0 ) //just in case
      {
        // Views without values are skipped. When none has values, the first view is written in its
        // empty form, so bookViews keeps one workbookView.
        if( this.WorkbookViews.Any( bookview => (bookview.HasValues()) ) )
        {
          for( int i = 0; i < this.WorkbookViews.Count(); i++ )
          {
            if( this.WorkbookViews[ i ].HasValues() )
            {
              this.WorkbookViews[ i ].Write( writer );
            }
          }
        }
        else
        {
          this.WorkbookViews[ 0 ].WriteEmpty( writer );
        }
      }
      else
      {
        this.WorkbookViews[ 0 ].WriteEmpty( writer );
      }

      // Closing the writer commits the written nodes into the bookViews element.
      writer.Close();
    }

    /// <summary>
    /// Writes the protection attributes only when the workbook is protected and the algorithm name,
    /// hash and salt are all present; otherwise workbook.xml is left as loaded.
    /// </summary>
    private void WriteWorkbookProtection()
    {
      if( !this.IsProtected )
      {
        return;
      }

      var protectionElem = m_mainWorkbookDoc.Root.Element( XName.Get( "workbookProtection", sharedSpreadsheetML.NamespaceName ) );
      var workbookProtection = this.Protection as WorkbookProtection;
      if( !string.IsNullOrEmpty( workbookProtection.AlgorithmName )
        && !string.IsNullOrEmpty( workbookProtection.Hash )
        && !string.IsNullOrEmpty( workbookProtection.Salt ) )
      {
        if( protectionElem == null )
        {
          // A missing element is created as the first child of the workbook root, then fetched
          // again to be filled.
          m_mainWorkbookDoc.Root.AddFirst( new XElement( XName.Get( "workbookProtection", sharedSpreadsheetML.NamespaceName ) ) );
          protectionElem = m_mainWorkbookDoc.Root.Element( XName.Get( "workbookProtection", sharedSpreadsheetML.NamespaceName ) );
        }

        protectionElem.SetAttributeValue( "workbookAlgorithmName", workbookProtection.AlgorithmName );
        protectionElem.SetAttributeValue( "workbookHashValue", workbookProtection.Hash );
        protectionElem.SetAttributeValue( "workbookSaltValue", workbookProtection.Salt );
        protectionElem.SetAttributeValue( "workbookSpinCount", workbookProtection.SpinCount.ToString() );

        // Flags are written as 1 or 0, the form ReadWorkbookProtection reads back.
        protectionElem.SetAttributeValue( "lockStructure", workbookProtection.ProtectStructure ? "1" : "0" );
        protectionElem.SetAttributeValue( "lockWindows", workbookProtection.ProtectWindows ? "1" : "0" );
      }
    }

    /// <summary>
    /// The helper is called only when there is at least one author.
    /// </summary>
    private void WritePersons()
    {
      if( this.Authors.Count == 0 )
        return;
      HelperFunctions.AddPersons( this.Package, this.Authors );
    }
    #endregion //Private methods

    #region Private Helper methods

    /// <summary>
    /// Returns null for a null format, which WriteStylesNumberFormats skips.
    /// </summary>
    private XElement CreateXElementFromNumFormat( NumFormat numFormat )
    {
      if( numFormat == null )
        return null;

      return new XElement( XName.Get( "numFmt", sharedSpreadsheetML.NamespaceName ),
                            new XAttribute( XName.Get( "numFmtId" ), numFormat.NumFmtId ),
                            new XAttribute( XName.Get( "formatCode" ), numFormat.FormatCode ) );
    }

    /// <summary>
    /// Builds a font element in the order b, i, u, color, strike, vertAlign, sz, name. Flags are
    /// written without val, which ReadStylesFonts reads as true.
    /// </summary>
    private XElement CreateXElementFromFont( IReadonlyFont font )
    {
      if( font == null )
        return null;

      XElement fontElem = new XElement( XName.Get( "font", sharedSpreadsheetML.NamespaceName ) );
      if( font.Bold )
      {
        fontElem.Add( new XElement( XName.Get( "b", sharedSpreadsheetML.NamespaceName ) ) );
      }

      if( font.Italic )
      {
        fontElem.Add( new XElement( XName.Get( "i", sharedSpreadsheetML.NamespaceName ) ) );
      }

      if( font.Underline )
      {
        XElement underlineElem = new XElement( XName.Get( "u", sharedSpreadsheetML.NamespaceName ) );
        // An UnderlineType of 0 writes a bare u, which reads back as underlined with the Font's
        // default type.
        if( font.UnderlineType != 0 )
        {
          underlineElem.SetAttributeValue( "val", Font.GetUnderlineTypeAsString( font.UnderlineType ) );
        }

        fontElem.Add( underlineElem );
      }

      // An explicit Color wins over ThemeColor; a font with neither gets no color element.
      if( font.Color.HasValue )
      {
        if( font.Color.HasValue )
        {
          fontElem.Add( new XElement( XName.Get( "color", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "rgb" ), ColorHelper.ToHex( font.Color.Value, true ) ) ) );
        }
      }
      else if( font.ThemeColor != null )
      {
        // The theme index is written as its numeric enum value, and tint only when nonzero.
        XElement colorElement = new XElement( XName.Get( "color", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "theme" ), ( int )font.ThemeColor.Type ) );
        if( font.ThemeColor.Tint != 0 )
        {
          colorElement.SetAttributeValue( "tint", font.ThemeColor.Tint );
        }

        fontElem.Add( colorElement );
      }

      if( font.Strikethrough )
      {
        fontElem.Add( new XElement( XName.Get( "strike", sharedSpreadsheetML.NamespaceName ) ) );
      }

      //SuperScript and SubScript
      if( font.Superscript )
      {
        fontElem.Add( new XElement( XName.Get( "vertAlign", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "val" ), "superscript" ) ) );
      }
      else if( font.Subscript )
      {
        fontElem.Add( new XElement( XName.Get( "vertAlign", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "val" ), "subscript" ) ) );
      }

      // XAttribute formats the double with XmlConvert, so 10.5 is written as 10.5 under any
      // locale, matching the invariant parse on load.
      fontElem.Add( new XElement( XName.Get( "sz", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "val" ), font.Size ) ) );
      fontElem.Add( new XElement( XName.Get( "name", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "val" ), font.Name ) ) );

      return fontElem;
    }

    /// <summary>
    /// Writes one fill with a single patternFill, mapping BackgroundColor and PatternColor to
    /// fgColor and bgColor by the same rule ReadStylesFills uses.
    /// </summary>
    private XElement CreateXElementFromFill( IReadonlyFill fill )
    {
      if( fill == null )
        return null;

      XElement fillElem = new XElement( XName.Get( "fill", sharedSpreadsheetML.NamespaceName ) );

      // For example, PatternStyle None with a red BackgroundColor is written as patternType solid
      // with a red fgColor, while None without a background color writes only the patternType,
      // with no colors.
      FillPattern patternToUse;

      //Alert: We are editing the pattern here because of how Excel interpret the data. If we have a background color with Pattern FillPattern.None,
      //it won't show. 
      //So we cheat just at xml writing to get the wanted result.
      if( fill.PatternStyle == FillPattern.None && ( fill.BackgroundColor.HasValue || fill.BackgroundThemeColor != null ))
        patternToUse = FillPattern.Solid;
      else
        patternToUse = fill.PatternStyle;

      var patternFillElem = new XElement( XName.Get( "patternFill", sharedSpreadsheetML.NamespaceName ),
                                         new XAttribute( XName.Get( "patternType" ), Fill.GetFillPatternAsString( patternToUse ) ) );

      //write color components.
      if( patternToUse != FillPattern.None )
      {
        // Solid: BackgroundColor (or its theme color) becomes fgColor and PatternColor becomes
        // bgColor; on each side an explicit color takes precedence over a theme color.
        if( patternToUse == FillPattern.Solid )
        {
          if( fill.BackgroundColor.HasValue ) //Solid fill. Editable in Excel UI.
          {
            XElement fgColorElem = new XElement( XName.Get( "fgColor", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "rgb" ), ColorHelper.ToHex( fill.BackgroundColor.Value, true ) ) );
            patternFillElem.Add( fgColorElem );
          }
          else if( fill.BackgroundThemeColor != null )
          {
            XElement fgColorElem = new XElement( XName.Get( "fgColor", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "theme" ), ( int )fill.BackgroundThemeColor.Type ) );
            if( fill.BackgroundThemeColor.Tint != 0 )
            {
              fgColorElem.Add( new XAttribute( "tint", fill.BackgroundThemeColor.Tint ) );
            }

            patternFillElem.Add( fgColorElem );
          }

          if( fill.PatternColor.HasValue )
          {
            XElement bgColorElem = new XElement( XName.Get( "bgColor", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "rgb" ), ColorHelper.ToHex( fill.PatternColor.Value, true ) ) );
            patternFillElem.Add( bgColorElem );
          }
          else if( fill.PatternThemeColor != null )
          {
            XElement bgColorElem = new XElement( XName.Get( "bgColor", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "theme" ), ( int )fill.PatternThemeColor.Type ) );
            if( fill.PatternThemeColor.Tint != 0 )
            {
              bgColorElem.Add( new XAttribute( "tint", fill.PatternThemeColor.Tint ) );
            }

            patternFillElem.Add( bgColorElem );
          }
        }
        else //Pattern fill. Can't be edited in Excel UI.
        {
          // Patterned: PatternColor becomes fgColor and BackgroundColor becomes bgColor.
          if( fill.PatternColor.HasValue )
          {
            XElement fgColorElem = new XElement( XName.Get( "fgColor", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "rgb" ), ColorHelper.ToHex( fill.PatternColor.Value, true ) ) );
            patternFillElem.Add( fgColorElem );
          }
          else if( fill.PatternThemeColor != null )
          {
            XElement fgColorElem = new XElement( XName.Get( "fgColor", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "theme" ), ( int )fill.PatternThemeColor.Type ) );
            if( fill.PatternThemeColor.Tint != 0 )
            {
              fgColorElem.Add( new XAttribute( "tint", fill.PatternThemeColor.Tint ) );
            }

            patternFillElem.Add( fgColorElem );
          }

          if( fill.BackgroundColor.HasValue )
          {
            XElement bgColorElem = new XElement( XName.Get( "bgColor", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "rgb" ), ColorHelper.ToHex( fill.BackgroundColor.Value, true ) ) );
            patternFillElem.Add( bgColorElem );
          }
          else if( fill.BackgroundThemeColor != null )
          {
            XElement bgColorElem = new XElement( XName.Get( "bgColor", sharedSpreadsheetML.NamespaceName ), new XAttribute( XName.Get( "theme" ), ( int )fill.BackgroundThemeColor.Type ) );
            if( fill.BackgroundThemeColor.Tint != 0 )
            {
              bgColorElem.Add( new XAttribute( "tint", fill.BackgroundThemeColor.Tint ) );
            }
            patternFillElem.Add( bgColorElem );
          }
        }
      }

      fillElem.Add( patternFillElem );

      return fillElem;
    }

    /// <summary>
    /// Writes the left, right, top and bottom elements, each possibly empty. It then writes at most
    /// one diagonal element, setting the diagonalDown or diagonalUp flag for each direction whose
    /// style is not None.
    /// </summary>
    private XElement CreateXElementFromBorder( BorderCollection borders )
    {
      if( borders == null )
        return null;

      XElement borderElem = new XElement( XName.Get( "border", sharedSpreadsheetML.NamespaceName ) );
      UpdateBorderXElement( ref borderElem, borders, BorderType.Left );
      UpdateBorderXElement( ref borderElem, borders, BorderType.Right );
      UpdateBorderXElement( ref borderElem, borders, BorderType.Top );
      UpdateBorderXElement( ref borderElem, borders, BorderType.Bottom );

      //We check the down first, since when we try to set one, all the others we had decided to set earlier are all reset.
      Border diagonalDownBorder;
      if( borders.TryGetValue( BorderType.DiagonalDown, out diagonalDownBorder ) )
      {
        if( diagonalDownBorder.Style != LineStyle.None )
        {
          borderElem.SetAttributeValue( "diagonalDown", "1" );
          UpdateBorderXElement( ref borderElem, borders, BorderType.DiagonalDown );
        }
      }

      Border diagonalUpBorder;
      if( borders.TryGetValue( BorderType.DiagonalUp, out diagonalUpBorder ) )
      {
        if( diagonalUpBorder.Style != LineStyle.None )
        {
          borderElem.SetAttributeValue( "diagonalUp", "1" );

          // When diagonalDown was already written, the up flag is set but the shared diagonal
          // element is not added a second time, so its line comes from the DiagonalDown border.
          // For example, a thin down line and a thick up line give one thin diagonal with both
          // flags set to 1.
          if( borderElem.Attribute( "diagonalDown" ) == null )
          {
            UpdateBorderXElement( ref borderElem, borders, BorderType.DiagonalUp );
          }
        }
      }

      //If diagonal not found, we must add it.
      if( borderElem.Attribute( "diagonalDown" ) == null && borderElem.Attribute( "diagonalUp" ) == null )
      {
        // With neither direction drawn, an empty diagonal element is still produced through the
        // DiagonalDown path, since that border is absent or None.
        UpdateBorderXElement( ref borderElem, borders, BorderType.DiagonalDown );
      }

      return borderElem;
    }

    /// <summary>
    /// Appends one child named after the border type. The child is empty for a missing or None
    /// border; otherwise it carries the style and a color element that uses rgb first, then theme
    /// with tint, then auto=1.
    /// </summary>
    private void UpdateBorderXElement( ref XElement rootBorderElement, BorderCollection borders, BorderType borderType )
    {
      string typeStr = BorderCollection.GetBorderTypeAsString( borderType );
      if( string.IsNullOrEmpty( typeStr ) )
        return;

      XElement typeBorderElem = new XElement( XName.Get( typeStr, sharedSpreadsheetML.NamespaceName ) );

      Border typeBorder;
      if( borders.TryGetValue( borderType, out typeBorder ) )
      {
        if( typeBorder.Style != LineStyle.None )
        {
          typeBorderElem.SetAttributeValue( "style", Border.GetLineStyleAsString( typeBorder.Style ) );

          XElement colorElem = new XElement( XName.Get( "color", sharedSpreadsheetML.NamespaceName ) );
          if( typeBorder.Color.HasValue )
          {
            colorElem.SetAttributeValue( "rgb", ColorHelper.ToHex( typeBorder.Color.Value, true ) );
          }
          else if( typeBorder.ThemeColor != null )
          {
            colorElem.SetAttributeValue( "theme", ( int )typeBorder.ThemeColor.Type );
            if( typeBorder.ThemeColor.Tint != 0 )
            {
              colorElem.SetAttributeValue( "tint", typeBorder.ThemeColor.Tint );
            }
          }
          else
          {
            // ReadStylesBorders turns auto and indexed colors into explicit Colors, so this branch
            // serves borders that were created without any color.
            colorElem.SetAttributeValue( "auto", "1" );
          }

          typeBorderElem.Add( colorElem );
        }
      }

      rootBorderElement.Add( typeBorderElem );
    }

    /// <summary>
    /// Adds a border only when the element has a style attribute, so a bare &lt;left/&gt; adds
    /// nothing and that side keeps no entry.
    /// </summary>
    private void AddBorderFromXElement( BorderCollection borderCollection, XElement xElement, BorderType borderType )
    {
      string borderStr = xElement.Attribute( XName.Get( "style" ) )?.Value;
      if( borderStr != null )
      {
        Border newBorder = new Border();
        newBorder.Style = Border.GetLineStyleFromString( borderStr );

        XElement colorElem = xElement.Element( XName.Get( "color", sharedSpreadsheetML.NamespaceName ) );
        if( colorElem != null )
        {
          string colorRgbStr = colorElem.Attribute( XName.Get( "rgb" ) )?.Value;
          if( colorRgbStr != null )
          {
            newBorder.Color = Xceed.Drawing.Color.Parse( int.Parse( colorRgbStr, NumberStyles.HexNumber ) );
          }
          else
          {
            string colorThemeStr = colorElem.Attribute( XName.Get( "theme" ) )?.Value;
            if( colorThemeStr != null )
            {
              string colorTintStr = colorElem.Attribute( XName.Get( "tint" ) )?.Value;

              ThemeColorType type = ( ThemeColorType )Enum.Parse( typeof( ThemeColorType ), colorThemeStr );
              double tint = string.IsNullOrEmpty( colorTintStr ) ? 0 : double.Parse( colorTintStr, CultureInfo.InvariantCulture );
              newBorder.ThemeColor = new ThemeColor( type, tint );
            }
            else
            {
              string autoStr = colorElem.Attribute( XName.Get( "auto" ) )?.Value;
              if( autoStr != null && autoStr == "1" )
              {
                // auto is stored as explicit black, so it is written back as an rgb value rather
                // than as auto.
                newBorder.Color = Xceed.Drawing.Color.Black;
              }
              else
              {
                string colorIndexedStr = colorElem.Attribute( XName.Get( "indexed" ) )?.Value;
                if( colorIndexedStr != null )
                {
                  newBorder.Color = ColorHelper.FromIndexedColor( int.Parse( colorIndexedStr ) );
                }
              }
            }
          }
        }

        borderCollection.Add( borderType, newBorder );
      }
    }

    /// <summary>
    /// Writes the buffer either to m_filename, which FileMode.Create creates or truncates, or to
    /// m_stream.
    /// </summary>
    private void WriteToFileOrStream()
    {
      if( m_filename != null )
      {
        // The extension test repeats ValidateFileName's check and appends .xlsx when none of the
        // three endings matches.
        using( FileStream fs = new FileStream( m_filename.EndsWith( ".xlsx" ) || m_filename.EndsWith( ".xls" ) || m_filename.EndsWith( ".xlsm" ) ? m_filename :
              m_filename + ".xlsx", FileMode.Create ) )
        {
          // A seekable buffer is rewound and copied in 32768-byte chunks; otherwise its full array
          // is written in one call.
          if( m_memoryStream.CanSeek )
          {
            m_memoryStream.Position = 0;
            HelperFunctions.CopyStream( m_memoryStream, fs, 32768 );
          }
          else
          {
            fs.Write( m_memoryStream.ToArray(), 0, ( int )m_memoryStream.Length );
          }
        }
      }
      else
      {
        // Seekable streams are truncated and overwritten from the start with the whole package;
        // forward-only streams get the package written at their current position.
        if( m_stream.CanSeek )
        {
          m_stream.SetLength( 0 );
          m_stream.Position = 0;
          m_memoryStream.WriteTo( m_stream );
          m_memoryStream.Flush();
        }
        else
        {
          m_memoryStream.WriteTo( m_stream );
        }
      }
    }

    /// <summary>
    /// Called at the end of PostLoad. Copies each cell style (xfId, name) into CellStylesToSave as
    /// (name, xfId), then empties the loaded tables except CellStyleXfsLoaded, which
    /// WriteStyleCellStyleXFormats still needs on save.
    /// </summary>
    private void ClearCaches()
    {
      foreach( var item in m_xmlStyles.CellStylesLoaded )
      {
        m_xmlStyles.CellStylesToSave.Add( item.Value, item.Key );
      }

      m_xmlStyles.CellXfsLoaded.Clear();
      m_xmlStyles.NumFmtsLoaded.Clear();
      m_xmlStyles.FontsLoaded.Clear();
      m_xmlStyles.FillsLoaded.Clear();
      m_xmlStyles.BordersLoaded.Clear();
      m_xmlStyles.CellStylesLoaded.Clear();
    }

    /// <summary>
    /// Makes the watermark sheet the last and active one. An existing sheet with the fixed name is
    /// moved to the end; otherwise a new sheet is added with the two text lines in bold 16-point
    /// dark orange.
    /// </summary>
    private void AddWatermarkWorksheet()
    {
      Worksheet trialWorksheet = this.Worksheets[ "Xceed Trial License" ];
      if( trialWorksheet != null )
      {
        // With four sheets and the watermark at Id 1, Move receives 1 and 3, and the last view's
        // ActiveTab becomes 3.
        this.Worksheets.Move( trialWorksheet.Id, this.Worksheets.Count() - 1 );
        this.WorkbookViews.Last().ActiveTab = this.Worksheets.Count() - 1;
        return;
      }

      Worksheet trialLicenseWorksheet = this.Worksheets.Add( "Xceed Trial License", WorksheetVisibility.Visible );
      Font all = new Font()
      {
        Bold = true,
        Size = 16,
        Color = Xceed.Drawing.Color.DarkOrange
      };

      // Rows 8 and 10 of column 0 receive the text, and both cells get the same Font object.
      trialLicenseWorksheet.Rows[ 8 ].Cells[ 0 ].Value = TrialTextPart1;
      trialLicenseWorksheet.Rows[ 8 ].Cells[ 0 ].Style.Font = all;
      trialLicenseWorksheet.Rows[ 10 ].Cells[ 0 ].Value = TrialTextPart2;
      trialLicenseWorksheet.Rows[ 10 ].Cells[ 0 ].Style.Font = all;

      // When the last view already holds values, it is left as it is and a new view is appended to
      // carry ActiveTab; otherwise the blank last view is reused.
      if( this.WorkbookViews.Last().HasValues() )
      {
        this.WorkbookViews.Add( new WorkbookView() );
      }
      this.WorkbookViews.Last().ActiveTab = this.Worksheets.Count() - 1;
    }

    #endregion //Private Helper methods

    #region IDisposable Members

    /// <summary>
    /// Closing flushes the package into the private buffer only; nothing reaches m_filename or
    /// m_stream unless Save has run.
    /// </summary>
    public void Dispose()
    {
      m_package.Close();
    }

    #endregion //IDisposable Members

  }
}
