using System;

using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
  /// <summary>
  /// Indirect PDF object: written as "id generation obj", its body, and "endobj". The document
  /// gives the id when the object is added to it.
  /// </summary>
  public abstract class Object
  {
    internal Object()
    {
      _id = 0;
      _generationId = 0;
      _document = null;
    }

    internal int Id
    {
      get
      {
        return _id;
      }
      set
      {
        _id = value;
      }
    }

    internal int GenerationId
    {
      get
      {
        return _generationId;
      }
      set
      {
        _generationId = value;
      }
    }

    internal Document Document
    {
      get
      {
        return _document;
      }
      set
      {
        _document = value;
      }
    }

    /// <summary>
    /// Called by the document once the object has its id; objects that own other objects register
    /// them here.
    /// </summary>
    internal virtual void AddNotify()
    {
    }

    internal virtual void Init()
    {
    }

    internal virtual string ResourceName()
    {
      return string.Empty;
    }

    internal void Write( IOutputStream stream )
    {
      stream.Write( _id );
      stream.Write( " " );
      stream.Write( _generationId );
      stream.Write( " obj" );
      stream.Write( ( byte )10 );
      WriteBody( stream );
      stream.Write( ( byte )10 );
      stream.Write( "endobj" );
      stream.Write( ( byte )10 );
    }

    protected virtual void WriteBody( IOutputStream stream )
    {
      stream.Write( "null" );
    }

    protected int _id;
    protected int _generationId;
    protected Document _document;
  }

  /// <summary>
  /// The objects of a document in id order.
  /// </summary>
  internal class ObjectCollection
  {
    internal ObjectCollection()
    {
      _list = new System.Collections.Generic.List<Object>();
    }

    internal int Size
    {
      get
      {
        return _list.Count;
      }
    }

    internal Object this[ int index ]
    {
      get
      {
        return _list[ index ];
      }
    }

    internal int Add( Object value )
    {
      _list.Add( value );
      return _list.Count - 1;
    }

    internal void Clear()
    {
      _list.Clear();
    }

    private System.Collections.Generic.List<Object> _list;
  }
}
