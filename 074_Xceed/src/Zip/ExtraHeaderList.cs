/*
 * A list of extra headers with lookup and removal by signature. Each search is a linear scan that
 * stops at the first match, so with duplicate signatures only the earliest one is ever found or
 * removed.
 */
using System.Collections.Generic;

namespace Xceed.Zip
{
  internal class ExtraHeaderList : List<ExtraHeader>
  {
    internal ExtraHeaderList()
    {
    }

    /// <summary>
    /// Copies only the references, so both lists share the same header instances.
    /// </summary>
    internal ExtraHeaderList( ExtraHeaderList template )
      : base( template )
    {
    }

    public ExtraHeader Find( short signature )
    {
      foreach( ExtraHeader header in this )
        if( header.Signature == signature )
          return header;

      return null;
    }

    public int FindIndex( short signature )
    {
      int count = this.Count;
      for( int i = 0; i < count; i++ )
      {
        if( this[ i ].Signature == signature )
          return i;
      }
      return -1;
    }

    public ExtraHeader Remove( short signature )
    {
      int index = this.FindIndex( signature );
      if( index >= 0 )
      {
        ExtraHeader header = this[ index ];
        this.RemoveAt( index );
        return header;
      }

      return null;
    }
  }
}
