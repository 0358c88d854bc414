using System;
using Xceed.Utils.Collections;


namespace Xceed.Grid.Editors
{
  /// <summary>
  /// Strongly typed list of ImageMap entries built on ListBase. Each public member casts or
  /// forwards to a protected ListBase call, and OnValidate rejects anything that is not an
  /// ImageMap. The list is growable and writable, and only code in the same assembly can create
  /// one.
  /// </summary>
  public class ImageMapList : ListBase
  {
    public bool Contains( ImageMap value )
    {
      return base.ListContains( value );
    }

    public int IndexOf( ImageMap value )
    {
      return base.ListIndexOf( value );
    }

    public ImageMap this[ int index ]
    {
      get
      {
        return ( ImageMap )base.ListGetItem( index );
      }
    }

    public void RemoveAt( int index )
    {
      base.ListRemoveAt( index );
    }

    public void Insert( int index, ImageMap value )
    {
      base.ListInsert( index, value );
    }

    public void Remove( ImageMap value )
    {
      base.ListRemove( value );
    }

    public void Clear()
    {
      base.ListClear();
    }

    public int Add( ImageMap value )
    {
      return base.ListAdd( value );
    }

    public void AddRange( ImageMap[] values )
    {
      // Adds entries one at a time in array order; a null array makes the foreach throw
      // NullReferenceException.
      foreach( ImageMap value in values )
        this.Add( value );
    }


    public override bool IsFixedSize
    {
      get
      {
        return false;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    protected override void OnValidate( object value )
    {
      // Base validation runs first; after it, null or any non-ImageMap object raises
      // ArgumentException.
      base.OnValidate( value );

      if( !( value is ImageMap ) )
        throw new ArgumentException( "Only ImageMap types can be added to an ImageMapList.", "value" );
    }

    // Constructors
    internal ImageMapList()
    {
    }

    internal ImageMapList( ImageMapList template )
      : base( template )
    {
    }
  }
}
