using System;
using Xceed.Grid.Collections;

namespace Xceed.Utils.Collections
{
  /// <summary>
  /// Base of the grid's typed lists (row selectors, report styles, image maps): typed members over
  /// the protected List* helpers, with the CollectionBase-style hooks (OnValidate, OnInsert...)
  /// of VirtualListBase. Every item is held strongly, so none is ever created on demand.
  /// The shared 075 ListBase has no hooks; the grid's lists need them.
  /// </summary>
  public abstract class ListBase : VirtualListBase
  {
    protected ListBase()
    {
    }

    /// <summary>
    /// Copies the items of the template (the items themselves are shared).
    /// </summary>
    protected ListBase( int initialCapacity )
      : base( initialCapacity, false )
    {
    }

    protected ListBase( ListBase template )
    {
      if( template == null )
        throw new ArgumentNullException( "template" );

      foreach( object item in template.Array )
        this.InternalAdd( item );
    }

    protected override object CreateItemFromTemplate( int index )
    {
      throw new InvalidOperationException( "The list holds no placeholders." );
    }
  }
}
