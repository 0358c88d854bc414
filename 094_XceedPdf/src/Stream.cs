using System;

using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
  /// <summary>
  /// PDF stream object: a dictionary with the content length and filters, then the content bytes.
  /// ApplyFilters encodes the content once with the filters set (Flate first, then ASCII85); with an
  /// encryptor on the output the bytes are encrypted with the object's key.
  /// </summary>
  public class Stream : Object
  {
    internal Stream()
    {
      _content = new OutputStream();
      _filters = ( StreamFilter )0;
      _applied = ( StreamFilter )0;
      _dictionary = new Dictionary();
    }

    internal OutputStream Content
    {
      get
      {
        return _content;
      }
      set
      {
        _content = value;
      }
    }

    internal StreamFilter Filters
    {
      get
      {
        return _filters;
      }
      set
      {
        _filters = value;
      }
    }

    /// <summary>
    /// Extra entries of the stream dictionary (Length and Filter are added on write).
    /// </summary>
    internal Dictionary.EntryCollection Entries
    {
      get
      {
        return _dictionary.Content;
      }
    }

    /// <summary>
    /// Completes the content before it is filtered or written.
    /// </summary>
    internal virtual void Prepare()
    {
    }

    internal void ApplyFilters()
    {
      Prepare();
      if( ( _filters & StreamFilter.FlateDecode ) == StreamFilter.FlateDecode &&
          ( _applied & StreamFilter.FlateDecode ) == 0 )
      {
        FlateEncoder flate = ( _document != null && _document.FlateEncoder != null ) ? _document.FlateEncoder : new FlateEncoder();
        _content = flate.Encode( _content );
        _applied |= StreamFilter.FlateDecode;
      }
      if( ( _filters & StreamFilter.ASCII85Decode ) == StreamFilter.ASCII85Decode &&
          ( _applied & StreamFilter.ASCII85Decode ) == 0 )
      {
        ASCII85Encoder ascii85 = ( _document != null && _document.ASCII85Encoder != null ) ? _document.ASCII85Encoder : new ASCII85Encoder();
        _content = ascii85.Encode( _content );
        _applied |= StreamFilter.ASCII85Decode;
      }
    }

    /// <summary>
    /// Writes the dictionary and content as the body of the object being written (a template).
    /// </summary>
    internal void WriteContent( IOutputStream stream )
    {
      WriteBody( stream );
    }

    protected override void WriteBody( IOutputStream stream )
    {
      if( _applied == 0 )
        Prepare();

      byte[] data = _content.Buffer;
      int size = _content.Size;
      Encryptor encryptor = stream.Encryptor;

      if( encryptor != null && size > 0 )
      {
        data = encryptor.RC4Encryptor.Encrypt( data, size, encryptor.Key, Encryptor.KeyLength );
        size = data.Length;
      }

      Dictionary d = new Dictionary();
      d.WrapBound = 1;

      Dictionary.EntryCollection c = d.Content;
      Dictionary.EntryCollection extra = _dictionary.Content;

      for( int i = 0; i < extra.Size; i++ )
        c.Add( extra[ i ] );

      c.Add( new Name( "Length" ), new Integer( size ) );

      // Filters are listed in decoding order: the last encoding applied comes first.
      if( _applied != 0 )
      {
        Xceed.Pdf.Atoms.Array a = new Xceed.Pdf.Atoms.Array();
        a.Shrink = true;
        if( ( _applied & StreamFilter.ASCII85Decode ) == StreamFilter.ASCII85Decode )
          a.Content.Add( new Name( "ASCII85Decode" ) );
        if( ( _applied & StreamFilter.FlateDecode ) == StreamFilter.FlateDecode )
          a.Content.Add( new Name( "FlateDecode" ) );
        c.Add( new Name( "Filter" ), a );
      }

      d.Write( stream );
      stream.Write( ( byte )10 );
      stream.Write( "stream" );
      stream.Write( ( byte )10 );
      stream.WriteUnchecked( data, 0, size );
      stream.Write( ( byte )10 );
      stream.Write( "endstream" );
    }

    protected OutputStream _content;
    protected StreamFilter _filters;
    protected StreamFilter _applied;
    protected Dictionary _dictionary;
  }
}
