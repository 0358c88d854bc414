using System;
using System.Collections;

namespace Xceed.Utils.Collections
{
  /// <summary>
  /// A Hashtable that starts small: property bags and event tables of grid elements hold few
  /// entries each.
  /// </summary>
  internal class LightHashtable : Hashtable
  {
    public LightHashtable()
      : base( 1 )
    {
    }

    public LightHashtable( int capacity )
      : base( capacity )
    {
    }

    /// <summary>
    /// A LightHashtable with the same entries (Hashtable.Clone would give a plain Hashtable).
    /// </summary>
    public override object Clone()
    {
      return new LightHashtable( this );
    }

    /// <summary>
    /// The position of the key in the table's enumeration; -1 when absent.
    /// </summary>
    public int IndexOf( object key )
    {
      if( !this.ContainsKey( key ) )
        return -1;

      int index = 0;

      foreach( object current in this.Keys )
      {
        if( object.Equals( current, key ) )
          return index;

        index++;
      }

      return -1;
    }

    public LightHashtable( IDictionary template )
      : base( ( template == null ) ? new Hashtable() : template )
    {
    }
  }
}
