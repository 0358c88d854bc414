/*
 * Writes a PDF array. The items are atoms inside square brackets, and each atom writes itself in
 * turn. Line feeds can be added every WrapBound items, and the brackets can be dropped when there
 * is only one item.
 */
using System;

using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Atoms
{
  internal class Array : Atom
  {
    internal Array() : base()
    {
      _content = new AtomCollection();
      _wrapBound = 0;
      _shrink = false;
    }

    #region Internal Properties

    internal AtomCollection Content
    {
      get
      {
        return _content;
      }
    }

    internal int WrapBound
    {
      get
      {
        return _wrapBound;
      }
      set
      {
        _wrapBound = value;
      }
    }

    internal bool Shrink
    {
      get
      {
        return _shrink;
      }
      set
      {
        _shrink = value;
      }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Shrink matters only when there is exactly one item, which is then written bare. With
    /// WrapBound 0, items a, b, c come out as "[ a b c ]". With 2 they come out as "[ a b\nc ]".
    /// With 1, each item sits on its own line and the closing bracket follows the last item
    /// directly, as "[\na\nb\nc]".
    /// </summary>
    internal override void Write( IOutputStream stream )
    {
      if( ( _content.Size == 1 ) && _shrink )
      {
        _content[0].Write( stream );
        return;
      }

      if( _wrapBound == 1 )
      {
        stream.Write( "[" );
        stream.Write( StreamHelper.LF );
      }
      else
        stream.Write( "[ " );

      for( int i = 0, count = _content.Size; i < count; ++i )
      {
        _content[i].Write( stream );

        // -- Wrap formatting
        if( _wrapBound > 0 )
        {
          if( i < count - 1 )
          {
            if( ( i + 1 ) % _wrapBound == 0 )
              stream.Write( StreamHelper.LF );
            else
              stream.Write( " " );
          }
        }
        else
        {
          if( i < count - 1 )
            stream.Write( " " );
        }
      }

      if( _wrapBound == 1 )
        stream.Write( "]" );
      else
        stream.Write( " ]" );
    }

    #endregion

    #region Private Members

    private AtomCollection _content;
    private int _wrapBound;
    private bool _shrink;

    #endregion
  }
}
