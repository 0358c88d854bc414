/*
 * Holds a Word package entirely in memory: Open copies the input into a MemoryStream, opens a
 * Package over it and reads the main body and related parts into XDocuments that the rest of the
 * code edits. Flush writes those XDocuments, the cached headers, the core and custom properties,
 * comments and charts back into their parts and flushes the package, so the MemoryStream then
 * holds the current bytes. SaveAs and Copy call Flush first and then copy that MemoryStream out.
 * Create builds a minimal package through PrepareDocument and reopens it with Open; Load opens an
 * existing file or converts a text file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>
  /// A .docx document: the package, its main, styles, settings, font table, numbering, notes and
  /// comments parts as XDocuments, the sections and the body's paragraphs and tables.
  /// </summary>
  public partial class Document : Container
  {
    #region Namespaces

    internal static XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    internal static XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    internal static XNamespace rel = "http://schemas.openxmlformats.org/package/2006/relationships";
    internal static XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
    internal static XNamespace c = "http://schemas.openxmlformats.org/drawingml/2006/chart";
    /// <summary>
    /// mainChartNs and DrawingNamespace are the same namespace as c, and drawingNs the same as a,
    /// so names built from either alias compare equal.
    /// </summary>
    internal static XNamespace mainChartNs = c;
    internal static XNamespace drawingNs = a;
    internal static XNamespace DrawingNamespace = c;
    internal static XNamespace cx = "http://schemas.microsoft.com/office/drawing/2014/chartex";
    internal static XNamespace wp = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
    internal static XNamespace pic = "http://schemas.openxmlformats.org/drawingml/2006/picture";
    internal static XNamespace v = "urn:schemas-microsoft-com:vml";
    internal static XNamespace o = "urn:schemas-microsoft-com:office:office";
    internal static XNamespace w10 = "urn:schemas-microsoft-com:office:word";
    internal static XNamespace w14 = "http://schemas.microsoft.com/office/word/2010/wordml";
    internal static XNamespace w15 = "http://schemas.microsoft.com/office/word/2012/wordml";
    internal static XNamespace w16 = "http://schemas.microsoft.com/office/word/2018/wordml";
    internal static XNamespace w16cex = "http://schemas.microsoft.com/office/word/2018/wordml/cex";
    internal static XNamespace w16cid = "http://schemas.microsoft.com/office/word/2016/wordml/cid";
    internal static XNamespace cr = "http://schemas.microsoft.com/office/comments/2020/reactions";
    internal static XNamespace d = "http://www.w3.org/2000/09/xmldsig#";
    internal static XNamespace doffice = "http://schemas.microsoft.com/office/2006/digsig";

    /// <summary>
    /// Part names are appended to the base strings: RelTypeBase + "styles" is the styles
    /// relationship type and ContentTypeBase + "styles+xml" its content type.
    /// </summary>
    internal const string MainContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
    internal const string OfficeDocumentRelType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
    internal const string RelTypeBase = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
    private const string ContentTypeBase = "application/vnd.openxmlformats-officedocument.wordprocessingml.";

    #endregion

    #region Internal Members

    /// <summary>
    /// The package is opened over _memoryStream; only after Flush does the memory stream reflect
    /// edits to the XDocuments.
    /// </summary>
    internal Package _package;
    internal MemoryStream _memoryStream;
    internal XDocument _mainDoc;
    internal XDocument _styles;
    internal XDocument _fontTable;
    internal XDocument _numbering;
    internal XDocument _settings;
    internal XDocument _footnotes;
    internal XDocument _endnotes;
    internal XDocument _theme;
    internal PackagePart _stylesPart;
    internal PackagePart _fontTablePart;
    internal PackagePart _numberingPart;
    internal PackagePart _settingsPart;
    internal PackagePart _footnotesPart;
    internal PackagePart _endnotesPart;
    /// <summary>
    /// Save targets: a file name takes precedence over a stream when both are set.
    /// </summary>
    internal string _filename;
    internal Stream _stream;

    /// <summary>
    /// Filled by LoadCommentsParts during Open and written by SaveCommentsOnPackages during Flush.
    /// </summary>
    internal Comments m_comments;
    internal CommentsExtended m_commentsEx;
    internal CommentsIds m_commentsIds;
    internal CommentsExtensible m_commentsExtensible;
    internal People m_people;

    /// <summary>
    /// Headers loaded or created so far; Flush rewrites only these, so each header part is read
    /// once and later edits go to the same XDocument.
    /// </summary>
    private readonly List<Header> m_headers = new List<Header>();
    /// <summary>
    /// Rebuilt on Open from the numbering part's w:num entries; AddList appends to it.
    /// </summary>
    private readonly List<List> m_lists = new List<List>();

    #endregion

    /// <summary>
    /// The document is its own Document; the package, parts and Xml stay unset until Open runs.
    /// </summary>
    internal Document( Document document, XElement xml ) : base( document, xml )
    {
      this.Document = this;
      this.CoreProperties = new Dictionary<string, string>();
      this.CustomProperties = new Dictionary<string, CustomProperty>();
    }

    #region Public entry points

    /// <summary>Creates a new, empty document that Save writes to the file.</summary>
    public static Document Create( string filename )
    {
      // Nothing touches the file until Save or SaveAs.
      Document document = new Document( null, null );
      Document.PrepareDocument( ref document, DocumentTypes.Document );
      document._filename = filename;
      return document;
    }

    /// <summary>Creates a new, empty document that Save writes to the stream.</summary>
    public static Document Create( Stream stream )
    {
      Document document = new Document( null, null );
      Document.PrepareDocument( ref document, DocumentTypes.Document );
      document._stream = stream;
      return document;
    }

    /// <summary>
    /// Loads a .docx file; a .txt file gives a new document with one paragraph a line. Save writes
    /// back to the same file.
    /// </summary>
    public static Document Load( string filename )
    {
      if( filename == null )
        throw new ArgumentNullException( "filename" );
      if( !File.Exists( filename ) )
        throw new FileNotFoundException( "The document could not be found.", filename );

      Document document = new Document( null, null );
      // The extension check ignores case, so "notes.TXT" is also converted; conversion starts from
      // the empty template package.
      if( string.Equals( Path.GetExtension( filename ), ".txt", StringComparison.OrdinalIgnoreCase ) )
      {
        Document.PrepareDocument( ref document, DocumentTypes.Document );
        TxtConverter.TxtToWord( ref document, filename );
      }
      else
      {
        // The file is only read here: Open copies it into memory, so it is closed again before a
        // later Save overwrites it.
        using( var file = File.OpenRead( filename ) )
          document.Open( file );
      }
      // Set in both branches, so Save after loading a text file writes text again through SaveAs.
      document._filename = filename;
      return document;
    }

    public virtual void Save( string password = "" )
    {
      // A document from Create(stream) has no file name and falls to the stream; with neither
      // target this throws.
      if( !string.IsNullOrEmpty( _filename ) )
        this.SaveAs( _filename );
      else if( _stream != null )
        this.SaveAs( _stream );
      else
        throw new InvalidOperationException( "Saving needs to be done to a document or a stream." );
    }

    /// <summary>Saves to the file; a .txt file gets the paragraphs' text, one a line.</summary>
    public void SaveAs( string filename )
    {
      if( string.Equals( Path.GetExtension( filename ), ".txt", StringComparison.OrdinalIgnoreCase ) )
      {
        // A text save writes only each paragraph's text and skips Flush, leaving the package
        // untouched.
        TxtConverter.ExportToTxt( this.Paragraphs.Select( p => p.Text ), filename );
        return;
      }
      // Without Flush the file would get the bytes as last opened or flushed, missing the edits
      // made since.
      this.Flush();
      // FileMode.Create truncates an existing file before writing.
      using( var file = new FileStream( filename, FileMode.Create, FileAccess.Write ) )
        _memoryStream.WriteTo( file );
    }

    private void SaveAs( Stream stream )
    {
      this.Flush();
      // A seekable target is emptied and rewound so no tail of older, longer content remains; a
      // non-seekable one is written from its current position.
      if( stream.CanSeek )
      {
        stream.SetLength( 0 );
        stream.Position = 0;
      }
      _memoryStream.WriteTo( stream );
      // The caller's stream is flushed but left open.
      stream.Flush();
    }

    public virtual Document Copy()
    {
      this.Flush();
      var copy = new Document( null, null );
      // The copy reopens the flushed bytes as a separate package, so edits to one document do not
      // reach the other.
      copy.Open( new MemoryStream( _memoryStream.ToArray() ) );
      // The copy keeps the same save target, so saving it overwrites the original's file or
      // stream.
      copy._filename = _filename;
      copy._stream = _stream;
      return copy;
    }

    public List<Section> Sections
    {
      get
      {
        var body = this.Xml;
        var sections = new List<Section>();
        // A section ends at each w:sectPr inside a paragraph's properties, and the body's own
        // w:sectPr closes the last one; e.g. one such paragraph plus the body's gives two sections
        // in document order. A new list of wrappers over the live elements is built on each read.
        foreach( var sectPr in body.Descendants( w + "sectPr" ).Where( s => s.Parent.Name == w + "pPr" || s.Parent == body ) )
          sections.Add( new Section( this, sectPr ) );
        return sections;
      }
    }

    public List<List> Lists { get { return m_lists; } }

    public List<Comment> Comments
    {
      // Built anew on each read.
      get { return this.GetCommentsList(); }
    }

    public Dictionary<string, string> CoreProperties { get; private set; }
    public Dictionary<string, CustomProperty> CustomProperties { get; private set; }

    /// <summary>The page width and side margins of the body's own (last) section, in points.</summary>
    public double PageWidth { get { return this.LastSection.PageWidth; } }
    /// <summary>
    /// These read through LastSection, which adds a default w:sectPr to the body when there is
    /// none, so reading them can change the document.
    /// </summary>
    public double MarginLeft { get { return this.LastSection.MarginLeft; } }
    public double MarginRight { get { return this.LastSection.MarginRight; } }

    public void AddCoreProperty( string propertyName, string propertyValue )
    {
      // The name must match an entry exactly and with case, e.g. "dc:title" is accepted and
      // "dc:Title" throws; an existing value is replaced.
      if( Array.IndexOf( CorePropertyNames, propertyName ) < 0 )
        throw new ArgumentException( "A core property is one of " + string.Join( ", ", CorePropertyNames ) + ".", "propertyName" );
      this.CoreProperties[ propertyName ] = propertyValue;
    }

    public void AddCustomProperty( CustomProperty property )
    {
      // Keyed by name, so a property with an existing name replaces it.
      this.CustomProperties[ property.Name ] = property;
    }

    /// <summary>A new numbering instance for the options; Paragraph.InsertListAfterSelf places its items.</summary>
    public List AddList( ListOptions listOptions )
    {
      // A null options value gives a list with default options.
      var list = new List( this, listOptions ?? new ListOptions() );
      m_lists.Add( list );
      return list;
    }

    /// <summary>Adds an image part to the package; Paragraph.AppendPicture shows it.</summary>
    public Image AddImage( string filename )
    {
      // The file's extension picks the part's content type, and its name becomes the image's
      // FileName.
      using( var file = File.OpenRead( filename ) )
        return this.AddImage( file, Path.GetExtension( filename ), Path.GetFileName( filename ) );
    }

    public Image AddImage( Stream stream, string extension = ".png" )
    {
      // The image data is copied from the stream's current position to its end.
      return this.AddImage( stream, extension, null );
    }

    /// <summary>
    /// Puts the watermark in the headers of each section it is for (all of them, or those it
    /// selected): the default header for odd pages, the first-page and even-page headers as its
    /// scope asks, creating the headers that are missing.
    /// </summary>
    public void AddWatermark( Watermark watermark )
    {
      if( watermark == null )
        throw new ArgumentNullException( "watermark" );
      var sections = this.Sections;
      for( int i = 0; i < sections.Count; i++ )
      {
        // Section numbers in the watermark are zero-based positions in Sections; an empty set
        // means every section.
        if( watermark.Sections.Count > 0 && !watermark.Sections.Contains( i ) )
          continue;
        // Each scope maps to the header type that covers it: odd pages to default, first page to
        // first, even pages to even.
        foreach( var scope in new[] { Tuple.Create( SectionScope.OddPages, "default" ), Tuple.Create( SectionScope.FirstPage, "first" ), Tuple.Create( SectionScope.EvenPages, "even" ) } )
        {
          if( !watermark.HasScope( scope.Item1 ) )
            continue;
          // An existing header of that type is reused, so each header is written to once per
          // scope.
          var header = sections[ i ].GetHeader( scope.Item2 ) ?? sections[ i ].AddHeader( scope.Item2 );
          header.WriteWatermark( watermark );
        }
      }
    }

    #endregion

    #region Package

    internal static void PrepareDocument( ref Document document, DocumentTypes documentType )
    {
      // The ref parameter lets a null document be created here and handed back.
      if( document == null )
        document = new Document( null, null );
      var memory = new MemoryStream();
      // The template package is built in its own memory stream; disposing it commits the parts,
      // and Open then copies that stream from the start.
      using( var package = Package.Open( memory, FileMode.Create, FileAccess.ReadWrite ) )
      {
        // The main part and its package-level relationship come first, since the styles, settings
        // and font table relationships hang off the main part.
        var main = package.CreatePart( new Uri( "/word/document.xml", UriKind.Relative ), MainContentType, CompressionOption.Normal );
        package.CreateRelationship( main.Uri, TargetMode.Internal, OfficeDocumentRelType );
        WritePart( main, DocumentTemplate.MainDocument() );
        foreach( var item in new[] {
          Tuple.Create( "styles", DocumentTemplate.Styles() ),
          Tuple.Create( "settings", DocumentTemplate.Settings() ),
          Tuple.Create( "fontTable", DocumentTemplate.FontTable() ) } )
        {
          var part = package.CreatePart( new Uri( "/word/" + item.Item1 + ".xml", UriKind.Relative ), ContentTypeBase + item.Item1 + "+xml", CompressionOption.Normal );
          // Relationship targets are relative to the main part, e.g. "styles.xml" for
          // /word/styles.xml.
          main.CreateRelationship( new Uri( item.Item1 + ".xml", UriKind.Relative ), TargetMode.Internal, RelTypeBase + item.Item1 );
          WritePart( part, item.Item2 );
        }
        package.PackageProperties.Creator = string.Empty;
      }
      memory.Position = 0;
      document.Open( memory );
    }

    /// <summary>Copies the stream into memory, opens it as a package and reads its parts.</summary>
    internal void Open( Stream stream )
    {
      var memory = new MemoryStream();
      // A seekable input is rewound so the whole package is copied whatever its position; a
      // non-seekable one is read from where it stands.
      if( stream.CanSeek )
        stream.Position = 0;
      // Working on a private copy leaves the caller's stream unchanged until a save writes to it.
      stream.CopyTo( memory );
      memory.Position = 0;
      Package package;
      try
      {
        package = Package.Open( memory, FileMode.Open, FileAccess.ReadWrite );
      }
      catch( Exception exception )
      {
        // Any failure to open the package surfaces as a FileFormatException wrapping the original
        // exception.
        throw new FileFormatException( "The file is not a valid .docx document.", exception );
      }
      var main = HelperFunctions.GetMainDocumentPart( package );
      if( main == null )
        throw new FileFormatException( "The file is not a valid .docx document: it has no main document part." );

      // The fields change only after the package and main part have been found, so a failed Open
      // leaves the document's previous state.
      _memoryStream = memory;
      _package = package;
      this.PackagePart = main;
      _mainDoc = ReadPart( main );
      // Xml is the w:body element, which Container methods and AddToBody edit.
      this.Xml = _mainDoc.Root.Element( w + "body" );
      // Each optional part is null when the main part has no relationship of that type or its
      // target part is absent.
      _stylesPart = this.GetRelatedPart( "styles" );
      _styles = _stylesPart == null ? null : ReadPart( _stylesPart );
      _settingsPart = this.GetRelatedPart( "settings" );
      _settings = _settingsPart == null ? null : ReadPart( _settingsPart );
      _fontTablePart = this.GetRelatedPart( "fontTable" );
      _fontTable = _fontTablePart == null ? null : ReadPart( _fontTablePart );
      _numberingPart = this.GetRelatedPart( "numbering" );
      _numbering = _numberingPart == null ? null : ReadPart( _numberingPart );
      _footnotesPart = this.GetRelatedPart( "footnotes" );
      _footnotes = _footnotesPart == null ? null : ReadPart( _footnotesPart );
      _endnotesPart = this.GetRelatedPart( "endnotes" );
      _endnotes = _endnotesPart == null ? null : ReadPart( _endnotesPart );
      var themePart = this.GetRelatedPart( "theme" );
      _theme = themePart == null ? null : ReadPart( themePart );
      this.ReadCoreProperties();
      this.ReadCustomProperties();
      this.LoadCommentsParts();
      // Each w:num must carry a numId written as an invariant-culture integer, otherwise reading
      // the list throws.
      m_lists.Clear();
      if( _numbering != null )
        foreach( var num in _numbering.Root.Elements( w + "num" ) )
          m_lists.Add( new List( this, int.Parse( num.Attribute( w + "numId" ).Value, CultureInfo.InvariantCulture ) ) );
    }

    /// <summary>Writes every XDocument back to its part and flushes the package into memory.</summary>
    internal void Flush()
    {
      // Parts are written before the package is flushed, because only the final flush puts their
      // bytes into the memory stream.
      WritePart( this.PackagePart, _mainDoc );
      if( _stylesPart != null && _styles != null ) WritePart( _stylesPart, _styles );
      if( _settingsPart != null && _settings != null ) WritePart( _settingsPart, _settings );
      if( _fontTablePart != null && _fontTable != null ) WritePart( _fontTablePart, _fontTable );
      // Unlike the other parts, numbering content is written even when no numbering part existed,
      // since GetNumberingPart creates one.
      if( _numbering != null ) WritePart( this.GetNumberingPart(), _numbering );
      if( _footnotesPart != null && _footnotes != null ) WritePart( _footnotesPart, _footnotes );
      if( _endnotesPart != null && _endnotes != null ) WritePart( _endnotesPart, _endnotes );
      foreach( var header in m_headers )
      {
        // A header holds at least one paragraph.
        if( !header.Xml.Elements( w + "p" ).Any() )
          header.Xml.Add( new XElement( w + "p" ) );
        // Each header is written back through its own part and XDocument.
        WritePart( header.PackagePart, header.Xml.Document );
      }
      this.WriteCoreProperties();
      this.WriteCustomProperties();
      this.SaveCommentsOnPackages();
      this.FlushCharts();
      _package.Flush();
    }

    internal PackagePart GetNumberingPart()
    {
      // The numbering part is created once, at /word/numbering.xml, along with its relationship
      // from the main part.
      if( _numberingPart == null )
        _numberingPart = this.CreateRelatedPart( "numbering", ContentTypeBase + "numbering+xml", "numbering.xml" );
      return _numberingPart;
    }

    internal PackagePart GetRelatedPart( string type )
    {
      // Only the first relationship of the type counts. Its target resolves against the main part,
      // e.g. "styles.xml" from /word/document.xml gives /word/styles.xml.
      var relationship = this.PackagePart.GetRelationshipsByType( RelTypeBase + type ).FirstOrDefault();
      if( relationship == null )
        return null;
      var uri = PackUriHelper.ResolvePartUri( this.PackagePart.Uri, relationship.TargetUri );
      return _package.PartExists( uri ) ? _package.GetPart( uri ) : null;
    }

    internal PackagePart CreateRelatedPart( string type, string contentType, string fileName )
    {
      var uri = new Uri( "/word/" + fileName, UriKind.Relative );
      // An existing part at the URI is reused, and a relationship is added only if none of this
      // type already resolves to that URI, so repeated calls add nothing.
      var part = _package.PartExists( uri ) ? _package.GetPart( uri ) : _package.CreatePart( uri, contentType, CompressionOption.Normal );
      if( !this.PackagePart.GetRelationshipsByType( RelTypeBase + type ).Any( rel => PackUriHelper.ResolvePartUri( this.PackagePart.Uri, rel.TargetUri ) == uri ) )
        this.PackagePart.CreateRelationship( new Uri( fileName, UriKind.Relative ), TargetMode.Internal, RelTypeBase + type );
      return part;
    }

    internal static XDocument ReadPart( PackagePart part )
    {
      using( var stream = part.GetStream( FileMode.Open, FileAccess.Read ) )
        return XDocument.Load( stream );
    }

    internal static void WritePart( PackagePart part, XDocument xml )
    {
      // FileMode.Create replaces the part's previous content instead of writing over its start.
      using( var writer = new StreamWriter( new PackagePartStream( part.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
        xml.Save( writer, SaveOptions.None );
    }

    private Image AddImage( Stream stream, string extension, string fileName )
    {
      // The extension is normalised: ".PNG" becomes "png", and a null extension becomes "png".
      extension = ( extension ?? ".png" ).TrimStart( '.' ).ToLowerInvariant();
      int index = 1;
      Uri uri;
      // Takes the first free index for that extension: with image1.png and image2.png present a
      // new PNG becomes image3.png, while image1.jpg could still be free.
      while( _package.PartExists( uri = new Uri( "/word/media/image" + index + "." + extension, UriKind.Relative ) ) )
        index++;
      // jpg and jpeg both map to image/jpeg; any other extension becomes image/ plus the
      // extension, e.g. gif gives image/gif.
      var contentType = extension == "jpg" || extension == "jpeg" ? "image/jpeg" : "image/" + extension;
      var part = _package.CreatePart( uri, contentType, CompressionOption.Normal );
      using( var partStream = part.GetStream( FileMode.Create, FileAccess.Write ) )
        stream.CopyTo( partStream );
      // The relationship belongs to the main part and gets a fresh id; the returned Image carries
      // it.
      var relationship = this.PackagePart.CreateRelationship( new Uri( "media/image" + index + "." + extension, UriKind.Relative ), TargetMode.Internal, RelTypeBase + "image", HelperFunctions.NewRelationshipId() );
      // Without a given name the image is named after its part, e.g. image3.png.
      return new Image( relationship ) { FileName = fileName ?? Path.GetFileName( uri.OriginalString ) };
    }

    internal Header CreateHeader()
    {
      // Header parts are numbered like images: the first /word/headerN.xml not in the package is
      // used.
      int index = 1;
      while( _package.PartExists( new Uri( "/word/header" + index + ".xml", UriKind.Relative ) ) )
        index++;
      var part = _package.CreatePart( new Uri( "/word/header" + index + ".xml", UriKind.Relative ), ContentTypeBase + "header+xml", CompressionOption.Normal );
      var relationship = this.PackagePart.CreateRelationship( new Uri( "header" + index + ".xml", UriKind.Relative ), TargetMode.Internal, RelTypeBase + "header", HelperFunctions.NewRelationshipId() );
      // A new header has an empty root; Flush adds the paragraph it needs.
      var xml = new XDocument( new XElement( w + "hdr", DocumentTemplate.RootNamespaces() ) );
      var header = new Header( this, xml.Root, part, relationship.Id );
      m_headers.Add( header );
      return header;
    }

    internal Header GetHeader( string relationshipId )
    {
      // A cached header is returned first; an id that is neither cached nor a relationship of the
      // main part gives null.
      var header = m_headers.FirstOrDefault( h => h.RelationshipId == relationshipId );
      if( header != null || !this.PackagePart.RelationshipExists( relationshipId ) )
        return header;
      var relationship = this.PackagePart.GetRelationship( relationshipId );
      // The header part is read once from its relationship target and cached, so later lookups
      // return the same Header.
      var part = _package.GetPart( PackUriHelper.ResolvePartUri( this.PackagePart.Uri, relationship.TargetUri ) );
      header = new Header( this, ReadPart( part ).Root, part, relationshipId );
      m_headers.Add( header );
      return header;
    }

    private Section LastSection
    {
      get
      {
        // The body's own w:sectPr carries the last section's settings; when it is missing a
        // default is appended, which changes the body.
        var sectPr = this.Xml.Element( w + "sectPr" );
        if( sectPr == null )
          this.Xml.Add( sectPr = DocumentTemplate.SectionProperties() );
        return new Section( this, sectPr );
      }
    }

    #endregion

    #region Core properties

    /// <summary>The core properties by their prefixed names, over the package's own PackageProperties.</summary>
    private static readonly string[] CorePropertyNames =
    {
      "dc:title", "dc:subject", "dc:creator", "cp:keywords", "dc:description", "cp:lastModifiedBy", "cp:revision", "cp:category", "cp:contentStatus", "dc:language", "dc:identifier", "cp:version"
    };

    private static string GetCoreProperty( PackageProperties properties, string name )
    {
      // Maps the prefixed names onto PackageProperties; any name not listed above, in practice
      // "cp:version", falls to Version.
      switch( name )
      {
        case "dc:title": return properties.Title;
        case "dc:subject": return properties.Subject;
        case "dc:creator": return properties.Creator;
        case "cp:keywords": return properties.Keywords;
        case "dc:description": return properties.Description;
        case "cp:lastModifiedBy": return properties.LastModifiedBy;
        case "cp:revision": return properties.Revision;
        case "cp:category": return properties.Category;
        case "cp:contentStatus": return properties.ContentStatus;
        case "dc:language": return properties.Language;
        case "dc:identifier": return properties.Identifier;
        default: return properties.Version;
      }
    }

    private void ReadCoreProperties()
    {
      // Only non-null values are stored, so a property the package lacks has no key.
      this.CoreProperties.Clear();
      foreach( var name in CorePropertyNames )
      {
        var value = GetCoreProperty( _package.PackageProperties, name );
        if( value != null )
          this.CoreProperties[ name ] = value;
      }
    }

    private void WriteCoreProperties()
    {
      var properties = _package.PackageProperties;
      foreach( var property in this.CoreProperties )
      {
        // Keys other than the listed names are skipped.
        switch( property.Key )
        {
          case "dc:title": properties.Title = property.Value; break;
          case "dc:subject": properties.Subject = property.Value; break;
          case "dc:creator": properties.Creator = property.Value; break;
          case "cp:keywords": properties.Keywords = property.Value; break;
          case "dc:description": properties.Description = property.Value; break;
          case "cp:lastModifiedBy": properties.LastModifiedBy = property.Value; break;
          case "cp:revision": properties.Revision = property.Value; break;
          case "cp:category": properties.Category = property.Value; break;
          case "cp:contentStatus": properties.ContentStatus = property.Value; break;
          case "dc:language": properties.Language = property.Value; break;
          case "dc:identifier": properties.Identifier = property.Value; break;
          case "cp:version": properties.Version = property.Value; break;
        }
      }
    }

    private const string CustomPropertiesRelType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";
    private static readonly XNamespace CustomNs = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";
    private static readonly XNamespace VariantNs = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";

    private PackagePart GetCustomPropertiesPart()
    {
      // The custom properties relationship is a package-level one, so its target resolves against
      // the package root.
      var relationship = _package.GetRelationshipsByType( CustomPropertiesRelType ).FirstOrDefault();
      return relationship == null ? null : _package.GetPart( PackUriHelper.ResolvePartUri( new Uri( "/", UriKind.Relative ), relationship.TargetUri ) );
    }

    /// <summary>docProps/custom.xml: each property's typed value (vt:lpwstr, i4, r8, bool, filetime).</summary>
    private void ReadCustomProperties()
    {
      this.CustomProperties.Clear();
      var part = this.GetCustomPropertiesPart();
      if( part == null )
        return;
      foreach( var property in ReadPart( part ).Root.Elements( CustomNs + "property" ) )
      {
        // The property's first child holds the value and its element name gives the type; any
        // other name, such as lpwstr, keeps the text, and a property with no child gets a null
        // value.
        var value = property.Elements().FirstOrDefault();
        object typed = value?.Value;
        switch( value?.Name.LocalName )
        {
          case "i4": typed = int.Parse( value.Value, CultureInfo.InvariantCulture ); break;
          case "r8": typed = double.Parse( value.Value, CultureInfo.InvariantCulture ); break;
          // Only "true" or "1" read as true.
          case "bool": typed = value.Value == "true" || value.Value == "1"; break;
          // File times are parsed with the invariant culture and adjusted to UTC.
          case "filetime": typed = DateTime.Parse( value.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal ); break;
        }
        // The name attribute is required; a property without one throws.
        var name = property.Attribute( "name" ).Value;
        this.CustomProperties[ name ] = new CustomProperty( name, typed );
      }
    }

    private void WriteCustomProperties()
    {
      var part = this.GetCustomPropertiesPart();
      if( part == null )
      {
        // A custom properties part is created only when there is at least one property to write.
        if( this.CustomProperties.Count == 0 )
          return;
        part = _package.CreatePart( new Uri( "/docProps/custom.xml", UriKind.Relative ), "application/vnd.openxmlformats-officedocument.custom-properties+xml", CompressionOption.Normal );
        _package.CreateRelationship( part.Uri, TargetMode.Internal, CustomPropertiesRelType );
      }
      // Property ids start at 2 and rise by one per property in dictionary order, e.g. three
      // properties get 2, 3 and 4.
      int id = 2;
      var root = new XElement( CustomNs + "Properties", new XAttribute( XNamespace.Xmlns + "vt", VariantNs ),
        this.CustomProperties.Values.Select( p => new XElement( CustomNs + "property",
          new XAttribute( "fmtid", "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}" ), new XAttribute( "pid", id++ ), new XAttribute( "name", p.Name ),
          p.Value is int ? new XElement( VariantNs + "i4", p.Value )
          : p.Value is double ? new XElement( VariantNs + "r8", ( ( double )p.Value ).ToString( CultureInfo.InvariantCulture ) )
          : p.Value is bool ? new XElement( VariantNs + "bool", ( bool )p.Value ? "true" : "false" )
          : p.Value is DateTime ? new XElement( VariantNs + "filetime", ( ( DateTime )p.Value ).ToUniversalTime().ToString( "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture ) )
          : new XElement( VariantNs + "lpwstr", Convert.ToString( p.Value, CultureInfo.InvariantCulture ) ) ) ) );
      WritePart( part, new XDocument( root ) );
    }

    #endregion

    #region Body

    /// <summary>Appends the element to the body, before the body's own section properties.</summary>
    internal void AddToBody( XElement element )
    {
      // The body's own section properties must stay its last child, so new content goes before
      // them.
      var sectPr = this.Xml.Element( w + "sectPr" );
      if( sectPr != null )
        sectPr.AddBeforeSelf( element );
      else
        this.Xml.Add( element );
    }

    internal override void AppendElement( XElement element )
    {
      this.AddToBody( element );
    }

    internal double GetDocDefaultFontSize()
    {
      // The default size is stored in half-points: "24" gives 12; a missing or unparsable value
      // gives 11.
      var size = _styles?.Root.Element( w + "docDefaults" )?.Element( w + "rPrDefault" )?.Element( w + "rPr" )?.Element( w + "sz" )?.Attribute( w + "val" )?.Value;
      double halfPoints;
      return size != null && double.TryParse( size, NumberStyles.Float, CultureInfo.InvariantCulture, out halfPoints ) ? halfPoints / 2 : 11d;
    }

    internal string GetDocDefaultFontFamily()
    {
      var fonts = _styles?.Root.Element( w + "docDefaults" )?.Element( w + "rPrDefault" )?.Element( w + "rPr" )?.Element( w + "rFonts" );
      // Uses the default run fonts' ascii face, with a fixed fallback name when the styles part or
      // attribute is missing.
      return fonts?.Attribute( w + "ascii" )?.Value ?? "Calibri";
    }

    /// <summary>
    /// Removes the elements left empty below the given one (runs, paragraphs, sdt content...) with
    /// no attributes, children or text, repeating until none is left.
    /// </summary>
    internal static void RemoveEmptyElements( XElement xml )
    {
      bool removed;
      do
      {
        // Only elements in the w namespace are removed, and the given element itself is never
        // removed.
        var empty = xml.Descendants().Where( e => !e.HasElements && !e.HasAttributes && string.IsNullOrEmpty( e.Value ) && e.Name.Namespace == w ).ToList();
        // Removing a child can leave its parent empty, so passes repeat: a w:p holding only an
        // empty w:r loses the run first and the paragraph on the next pass, and the loop ends on a
        // pass that finds nothing.
        removed = empty.Count > 0;
        empty.ForEach( e => e.Remove() );
      }
      while( removed );
    }

    #endregion

    #region Signature lines

    /// <summary>A signature part of the package names the line's SetupID.</summary>
    internal static bool IsSignatureLineSigned( SignatureLine signatureLine )
    {
      // Signed means some signature part has a SetupID equal to the line's IdString.
      return GetSignatureObject( signatureLine ) != null;
    }

    /// <summary>The signature part for the line holds a signature value.</summary>
    internal static bool IsSignatureLineValid( SignatureLine signatureLine )
    {
      var signature = GetSignatureObject( signatureLine )?.Document?.Root;
      // The SetupID element's Document is its signature part's XDocument, so its root is checked
      // for a non-empty SignatureValue.
      return signature != null && !string.IsNullOrEmpty( signature.Element( d + "SignatureValue" )?.Value );
    }

    private static XElement GetSignatureObject( SignatureLine signatureLine )
    {
      // A line without a document or package counts as unsigned.
      var package = signatureLine.Document?._package;
      if( package == null )
        return null;
      // Every XML signature part is read in full, and the first one whose SetupID matches wins.
      foreach( var part in package.GetParts().Where( p => p.ContentType == "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml" ) )
      {
        var setupId = ReadPart( part ).Root.Descendants( doffice + "SetupID" ).FirstOrDefault();
        if( setupId != null && setupId.Value == signatureLine.IdString )
          return setupId;
      }
      return null;
    }

    #endregion
  }

  /// <summary>A custom document property (docProps/custom.xml).</summary>
  public class CustomProperty
  {
    /// <summary>
    /// The value's runtime type decides how WriteCustomProperties stores it.
    /// </summary>
    public CustomProperty( string name, object value )
    {
      this.Name = name;
      this.Value = value;
    }

    public string Name { get; private set; }
    public object Value { get; private set; }
  }
}
