using System;

using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
  /// <summary>
  /// A page: an Arena with a media box, a rotation, its resources, its content stream drawn through
  /// Graphics (coordinates in points from the top left corner) and its annotations.
  /// </summary>
  public class Page : Arena
  {
    /// <summary>
    /// Annotations get the page as their owner before any is added. The rotation starts at zero,
    /// which WriteBody leaves out of the dictionary.
    /// </summary>
    internal Page( float width, float height )
    {
      _width = width;
      _height = height;
      _rotate = PageRotate.Angle0;
      _parent = null;
      _annots = new AnnotCollection();
      _annots.Owner = this;
      _stream = new ContentStream( this );
      _graphics = new Graphics( this );
    }

    /// <summary>
    /// Hides the Arena member of the same name and gives the media box width in points.
    /// </summary>
    public new float Width
    {
      get
      {
        return _width;
      }
    }

    public PageRotate Rotate
    {
      get
      {
        return _rotate;
      }
      set
      {
        _rotate = value;
      }
    }

    internal Pages Parent
    {
      get
      {
        return _parent;
      }
      set
      {
        _parent = value;
      }
    }

    internal AnnotCollection Annots
    {
      get
      {
        return _annots;
      }
    }

    /// <summary>
    /// The content stream becomes a document object next to the page, so the Contents reference
    /// that WriteBody writes points at an object of the file.
    /// </summary>
    internal override void AddNotify()
    {
      _document.Add( _stream );
    }

    protected override void WriteBody( IOutputStream stream )
    {
      Dictionary d = new Dictionary();
      d.WrapBound = 1;

      Dictionary.EntryCollection c = d.Content;

      c.Add( new Name( "Type" ), new Name( "Page" ) );
      c.Add( new Name( "Parent" ), new Reference( _parent ) );
      // The media box starts at the origin, so its size is the page size: 612 by 792 gives a
      // letter page.
      c.Add( new Name( "MediaBox" ), new Xceed.Pdf.Atoms.Rectangle( new Xceed.Drawing.RectangleF( 0.0f, 0.0f, _width, _height ) ) );

      // Zero is left out. Otherwise the enum value counts quarter turns, so a value of 3 writes
      // 270.
      if( _rotate != PageRotate.Angle0 )
        c.Add( new Name( "Rotate" ), new Integer( ( int )_rotate * 90 ) );

      // The resource dictionary is written inline in the page, not as an object of its own.
      c.Add( new Name( "Resources" ), Resources.Create( _procset, _fonts, _images, _egStates, _patterns, _templates ) );
      c.Add( new Name( "Contents" ), new Reference( _stream ) );

      // No Annots key when the page has none. Otherwise the references follow the order of the
      // collection.
      if( _annots.Size > 0 )
      {
        Xceed.Pdf.Atoms.Array a = new Xceed.Pdf.Atoms.Array();

        for( int i = 0; i < _annots.Size; i++ )
          a.Content.Add( new Reference( _annots[ i ] ) );
        c.Add( new Name( "Annots" ), a );
      }
      d.Write( stream );
    }

    private PageRotate _rotate;
    private Pages _parent;
    private AnnotCollection _annots;
  }

  /// <summary>
  /// The page tree: the pages of the document in order.
  /// </summary>
  public class Pages : Object
  {
    /// <summary>
    /// US Letter, in points.
    /// </summary>
    public const float DefaultWidth = 612.0f;
    public const float DefaultHeight = 792.0f;

    internal Pages()
    {
      _pages = new System.Collections.Generic.List<Page>();
    }

    public int Count
    {
      get
      {
        return _pages.Count;
      }
    }

    public Page this[ int index ]
    {
      get
      {
        return _pages[ index ];
      }
    }

    public Page Add()
    {
      return Add( DefaultWidth, DefaultHeight );
    }

    /// <summary>
    /// Adds a page of the given size in points at the end of the document.
    /// </summary>
    public Page Add( float width, float height )
    {
      // A null document means the document was generated, and no page may be added after that.
      if( _document == null )
        throw new InvalidOperationException( "The document was already generated." );
      if( width <= 0.0f || height <= 0.0f )
        throw new ArgumentOutOfRangeException( "width", "A page needs a positive width and height." );

      Page page = new Page( width, height );

      // Parent is set before the page is handed to the document, so WriteBody always has a parent
      // to reference.
      page.Parent = this;
      _pages.Add( page );
      _document.Add( page );
      return page;
    }

    protected override void WriteBody( IOutputStream stream )
    {
      Dictionary d = new Dictionary();
      d.WrapBound = 1;

      Dictionary.EntryCollection c = d.Content;
      // The tree is flat: every page is a direct kid, so Count is both the number of kids and the
      // number of pages.
      Xceed.Pdf.Atoms.Array kids = new Xceed.Pdf.Atoms.Array();

      for( int i = 0; i < _pages.Count; i++ )
        kids.Content.Add( new Reference( _pages[ i ] ) );

      c.Add( new Name( "Type" ), new Name( "Pages" ) );
      c.Add( new Name( "Kids" ), kids );
      c.Add( new Name( "Count" ), new Integer( _pages.Count ) );
      d.Write( stream );
    }

    private System.Collections.Generic.List<Page> _pages;
  }

  /// <summary>
  /// Content stream of a page or template: before it is filtered or written, the Graphics of its
  /// arena flushes the operator still open.
  /// </summary>
  internal class ContentStream : Stream
  {
    internal ContentStream( Arena arena )
    {
      _arena = arena;
    }

    /// <summary>
    /// Runs before the stream is filtered or written, so the operator still open ends up in the
    /// content. A null Graphics leaves the content as it is.
    /// </summary>
    internal override void Prepare()
    {
      if( _arena.Graphics != null )
        _arena.Graphics.Flush();
    }

    private Arena _arena;
  }

  /// <summary>
  /// The resource dictionary of a page or template.
  /// </summary>
  internal static class Resources
  {
    internal static Dictionary Create( StreamProcset procset, FontCollection fonts, ImageCollection images,
      ExtGStateCollection egStates, PatternCollection patterns, TemplateCollection templates )
    {
      Dictionary d = new Dictionary();
      Dictionary.EntryCollection c = d.Content;

      // procedure sets
      Xceed.Pdf.Atoms.Array p = new Xceed.Pdf.Atoms.Array();

      // PDF is always listed. The other procedure sets follow the flags gathered while drawing.
      p.Content.Add( new Name( "PDF" ) );
      if( ( procset & StreamProcset.Text ) == StreamProcset.Text )
        p.Content.Add( new Name( "Text" ) );
      if( ( procset & StreamProcset.ImageB ) == StreamProcset.ImageB )
        p.Content.Add( new Name( "ImageB" ) );
      if( ( procset & StreamProcset.ImageC ) == StreamProcset.ImageC )
        p.Content.Add( new Name( "ImageC" ) );
      if( ( procset & StreamProcset.ImageI ) == StreamProcset.ImageI )
        p.Content.Add( new Name( "ImageI" ) );
      c.Add( new Name( "ProcSet" ), p );

      // fonts: one entry per font reference
      if( fonts.Size > 0 )
      {
        Dictionary f = new Dictionary();

        // A font may hold several references, one per encoding, and each gets its own resource
        // name.
        for( int i = 0; i < fonts.Size; i++ )
        {
          Font font = fonts[ i ];

          for( int j = 0; j < font.References.Size; j++ )
            f.Content.Add( new Name( font.ResourceName( j ) ), new Reference( font.References[ j ] ) );
        }
        c.Add( new Name( "Font" ), f );
      }

      // images and templates
      if( images.Size > 0 || templates.Size > 0 )
      {
        // Images and templates share one XObject dictionary, so their resource names must not
        // collide.
        Dictionary x = new Dictionary();

        for( int i = 0; i < images.Size; i++ )
          x.Content.Add( new Name( images[ i ].ResourceName() ), new Reference( images[ i ] ) );
        for( int i = 0; i < templates.Size; i++ )
          x.Content.Add( new Name( templates[ i ].ResourceName() ), new Reference( templates[ i ] ) );
        c.Add( new Name( "XObject" ), x );
      }

      // Each category is written only when it has entries.
      if( egStates.Size > 0 )
      {
        Dictionary g = new Dictionary();

        for( int i = 0; i < egStates.Size; i++ )
          g.Content.Add( new Name( egStates[ i ].ResourceName() ), new Reference( egStates[ i ] ) );
        c.Add( new Name( "ExtGState" ), g );
      }

      if( patterns.Size > 0 )
      {
        Dictionary g = new Dictionary();

        for( int i = 0; i < patterns.Size; i++ )
          g.Content.Add( new Name( patterns[ i ].ResourceName() ), new Reference( patterns[ i ] ) );
        c.Add( new Name( "Pattern" ), g );
      }
      return d;
    }
  }

  /// <summary>
  /// Link annotation over a rectangle of a page: opens a URI, or goes to a destination.
  /// </summary>
  internal class LinkAnnot : Annot
  {
    internal LinkAnnot( Xceed.Drawing.RectangleF rect, string uri, Destination destination )
    {
      _rect = rect;
      _uri = uri;
      _destination = destination;
    }

    protected override void WriteBody( IOutputStream stream )
    {
      Dictionary d = new Dictionary();
      d.WrapBound = 1;

      Dictionary.EntryCollection c = d.Content;

      c.Add( new Name( "Type" ), new Name( "Annot" ) );
      c.Add( new Name( "Subtype" ), new Name( "Link" ) );
      c.Add( new Name( "Rect" ), new Xceed.Pdf.Atoms.Rectangle( _rect ) );

      // A border array of three zeros draws no border around the link.
      Xceed.Pdf.Atoms.Array border = new Xceed.Pdf.Atoms.Array();

      border.Content.Add( new Integer( 0 ) );
      border.Content.Add( new Integer( 0 ) );
      border.Content.Add( new Integer( 0 ) );
      c.Add( new Name( "Border" ), border );

      // A URI wins over a destination. A destination with no page writes neither A nor Dest, so
      // the link then does nothing.
      if( !string.IsNullOrEmpty( _uri ) )
      {
        Dictionary action = new Dictionary();

        action.Content.Add( new Name( "S" ), new Name( "URI" ) );
        action.Content.Add( new Name( "URI" ), new Xceed.Pdf.Atoms.String( _uri ) );
        c.Add( new Name( "A" ), action );
      }
      else if( _destination != null && _destination.Page != null )
      {
        c.Add( new Name( "Dest" ), _destination );
      }
      d.Write( stream );
    }

    private Xceed.Drawing.RectangleF _rect;
    private string _uri;
    private Destination _destination;
  }
}
