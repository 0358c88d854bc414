using System;

using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
  /// <summary>
  /// Reusable drawing (form XObject): drawn once through its own Graphics, then placed on pages
  /// with Graphics.DrawTemplate. It belongs to the document it is made for. Its content stream is written as the template object itself.
  /// </summary>
  public class Template : Arena
  {
    public Template( Document document, float width, float height )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );
      if( width <= 0.0f || height <= 0.0f )
        throw new ArgumentOutOfRangeException( "width", "A template needs a positive width and height." );

      _width = width;
      _height = height;
      _index = 0;
      _stream = new ContentStream( this );
      _graphics = new Graphics( this );
      document.RegisterTemplate( this );
    }

    public new float Width
    {
      get
      {
        return _width;
      }
    }

    internal int Index
    {
      get
      {
        return _index;
      }
      set
      {
        _index = value;
      }
    }

    internal override string ResourceName()
    {
      return "T" + _index.ToString();
    }

    internal override void AddNotify()
    {
      // The content stream belongs to this object; the document must know it for its filters.
      _stream.Document = _document;
    }

    protected override void WriteBody( IOutputStream stream )
    {
      Dictionary.EntryCollection c = _stream.Entries;

      c.Clear();
      c.Add( new Name( "Type" ), new Name( "XObject" ) );
      c.Add( new Name( "Subtype" ), new Name( "Form" ) );
      c.Add( new Name( "BBox" ), new Xceed.Pdf.Atoms.Rectangle( new Xceed.Drawing.RectangleF( 0.0f, 0.0f, _width, _height ) ) );
      c.Add( new Name( "Resources" ), Resources.Create( _procset, _fonts, _images, _egStates, _patterns, _templates ) );
      _stream.WriteContent( stream );
    }

    private int _index;
  }
}
