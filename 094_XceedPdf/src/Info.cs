using System;
using System.Text;

using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
  /// <summary>
  /// Document information dictionary. Text entries left null are not written; the dates default
  /// to the time the Info was made.
  /// </summary>
  public class Info : Object
  {
    internal Info()
    {
      _title = null;
      _author = null;
      _subject = null;
      _keywords = null;
      _creator = null;
      _producer = null;
      // ModDate copies the same instant, so both dates are equal unless one is set later.
      _creationDate = DateTime.Now;
      _modDate = _creationDate;
    }

    public string Title
    {
      get
      {
        return _title;
      }
      set
      {
        _title = value;
      }
    }

    public string Author
    {
      get
      {
        return _author;
      }
      set
      {
        _author = value;
      }
    }

    public string Subject
    {
      get
      {
        return _subject;
      }
      set
      {
        _subject = value;
      }
    }

    public string Keywords
    {
      get
      {
        return _keywords;
      }
      set
      {
        _keywords = value;
      }
    }

    public string Creator
    {
      get
      {
        return _creator;
      }
      set
      {
        _creator = value;
      }
    }

    public string Producer
    {
      get
      {
        return _producer;
      }
      set
      {
        _producer = value;
      }
    }

    public DateTime CreationDate
    {
      get
      {
        return _creationDate;
      }
      set
      {
        _creationDate = value;
      }
    }

    public DateTime ModDate
    {
      get
      {
        return _modDate;
      }
      set
      {
        _modDate = value;
      }
    }

    protected override void WriteBody( IOutputStream stream )
    {
      Dictionary d = new Dictionary();
      d.WrapBound = 1;

      Dictionary.EntryCollection c = d.Content;

      AddText( c, "Title", _title );
      AddText( c, "Author", _author );
      AddText( c, "Subject", _subject );
      AddText( c, "Keywords", _keywords );
      AddText( c, "Creator", _creator );
      AddText( c, "Producer", _producer );
      c.Add( new Name( "CreationDate" ), new Date( _creationDate ) );
      c.Add( new Name( "ModDate" ), new Date( _modDate ) );
      d.Write( stream );
    }

    private static void AddText( Dictionary.EntryCollection c, string name, string value )
    {
      // Only null is skipped; an empty string is still written as an empty entry.
      if( value != null )
        c.Add( new Name( name ), new Xceed.Pdf.Atoms.String( value ) );
    }

    private string _title;
    private string _author;
    private string _subject;
    private string _keywords;
    private string _creator;
    private string _producer;
    private DateTime _creationDate;
    private DateTime _modDate;
  }

  /// <summary>
  /// Root of the document outline (bookmarks); it has no items.
  /// </summary>
  internal class Outline : Object
  {
    internal Outline()
    {
    }

    protected override void WriteBody( IOutputStream stream )
    {
      Dictionary d = new Dictionary();
      d.WrapBound = 1;
      d.Content.Add( new Name( "Type" ), new Name( "Outlines" ) );
      // A Count of 0 matches a root with no items.
      d.Content.Add( new Name( "Count" ), new Integer( 0 ) );
      d.Write( stream );
    }
  }

  /// <summary>
  /// How a viewer presents the document window.
  /// </summary>
  internal class ViewerPreferences : Object
  {
    internal ViewerPreferences()
    {
    }

    internal bool HideToolbar
    {
      get;
      set;
    }

    internal bool HideMenubar
    {
      get;
      set;
    }

    internal bool HideWindowUI
    {
      get;
      set;
    }

    internal bool FitWindow
    {
      get;
      set;
    }

    internal bool CenterWindow
    {
      get;
      set;
    }

    internal bool DisplayDocTitle
    {
      get;
      set;
    }

    protected override void WriteBody( IOutputStream stream )
    {
      Dictionary d = new Dictionary();
      d.WrapBound = 1;

      Dictionary.EntryCollection c = d.Content;

      // All six flags are always written, including false ones.
      c.Add( new Name( "HideToolbar" ), new Xceed.Pdf.Atoms.Boolean( this.HideToolbar ) );
      c.Add( new Name( "HideMenubar" ), new Xceed.Pdf.Atoms.Boolean( this.HideMenubar ) );
      c.Add( new Name( "HideWindowUI" ), new Xceed.Pdf.Atoms.Boolean( this.HideWindowUI ) );
      c.Add( new Name( "FitWindow" ), new Xceed.Pdf.Atoms.Boolean( this.FitWindow ) );
      c.Add( new Name( "CenterWindow" ), new Xceed.Pdf.Atoms.Boolean( this.CenterWindow ) );
      c.Add( new Name( "DisplayDocTitle" ), new Xceed.Pdf.Atoms.Boolean( this.DisplayDocTitle ) );
      d.Write( stream );
    }
  }

  /// <summary>
  /// XMP metadata stream made from the document information when the document is written.
  /// </summary>
  internal class Metadata : Stream
  {
    internal Metadata()
    {
      _prepared = false;
      _dictionary.Content.Add( new Name( "Type" ), new Name( "Metadata" ) );
      _dictionary.Content.Add( new Name( "Subtype" ), new Name( "XML" ) );
    }

    internal override void Prepare()
    {
      // The packet is built once; changes to Info after the first Prepare are not picked up.
      if( _prepared )
        return;
      _prepared = true;

      // With no document or no Info, the packet still has an empty Description and no dates.
      Info info = ( _document != null ) ? _document.Info : null;
      StringBuilder x = new StringBuilder();

      // The begin attribute holds the U+FEFF byte-order mark, which becomes the bytes EF BB BF
      // once encoded as UTF-8.
      x.Append( "<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\n" );
      x.Append( "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\">\n" );
      x.Append( "<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">\n" );
      x.Append( "<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:xmp=\"http://ns.adobe.com/xap/1.0/\" xmlns:pdf=\"http://ns.adobe.com/pdf/1.3/\">\n" );
      if( info != null )
      {
        if( info.Title != null )
          x.Append( "<dc:title><rdf:Alt><rdf:li xml:lang=\"x-default\">" ).Append( Escape( info.Title ) ).Append( "</rdf:li></rdf:Alt></dc:title>\n" );
        if( info.Author != null )
          x.Append( "<dc:creator><rdf:Seq><rdf:li>" ).Append( Escape( info.Author ) ).Append( "</rdf:li></rdf:Seq></dc:creator>\n" );
        if( info.Subject != null )
          x.Append( "<dc:description><rdf:Alt><rdf:li xml:lang=\"x-default\">" ).Append( Escape( info.Subject ) ).Append( "</rdf:li></rdf:Alt></dc:description>\n" );
        if( info.Keywords != null )
          x.Append( "<pdf:Keywords>" ).Append( Escape( info.Keywords ) ).Append( "</pdf:Keywords>\n" );
        if( info.Producer != null )
          x.Append( "<pdf:Producer>" ).Append( Escape( info.Producer ) ).Append( "</pdf:Producer>\n" );
        if( info.Creator != null )
          x.Append( "<xmp:CreatorTool>" ).Append( Escape( info.Creator ) ).Append( "</xmp:CreatorTool>\n" );
        // Invariant culture keeps digits and separators fixed whatever the machine's locale. No
        // time zone offset is written.
        x.Append( "<xmp:CreateDate>" ).Append( info.CreationDate.ToString( "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture ) ).Append( "</xmp:CreateDate>\n" );
        x.Append( "<xmp:ModifyDate>" ).Append( info.ModDate.ToString( "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture ) ).Append( "</xmp:ModifyDate>\n" );
      }
      x.Append( "</rdf:Description>\n</rdf:RDF>\n</x:xmpmeta>\n<?xpacket end=\"w\"?>" );

      byte[] bytes = System.Text.Encoding.UTF8.GetBytes( x.ToString() );

      // The content is cleared first so the stream holds only this packet.
      _content.Clear();
      _content.WriteUnchecked( bytes, bytes.Length );
    }

    /// <summary>
    /// Replaces &amp;, &lt;, &gt;, quotes and apostrophes with entities so that text values cannot
    /// break the XML.
    /// </summary>
    private static string Escape( string text )
    {
      return System.Security.SecurityElement.Escape( text );
    }

    private bool _prepared;
  }
}
