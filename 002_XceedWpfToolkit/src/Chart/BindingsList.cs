/*
 * A list of binding descriptions that tracks each PropertyName in a Hashtable beside the inherited
 * storage. Add and AddRange throw ArgumentException when a name is already registered, and
 * register it before delegating to ListBase. Remove, RemoveAt and Clear drop the names from the
 * table so those properties can be bound again.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  using System;
  using System.Collections;

  #region public class BindingsList<T> : ListBase<T> where T : BindingInfo
  public class BindingsList<T> : ListBase<T>
    where T : BindingInfo
  {
    #region Private Members

    /// <summary>
    /// Maps PropertyName to its binding. A non-null entry means the name is taken.
    /// </summary>
    private Hashtable m_hash = new Hashtable();

    #endregion

    #region Public methods

    #region public override void Insert( int index, T item )
    public override void Insert( int index, T item )
    {
      base.Insert( index, item );
    }
    #endregion

    #region public override void Add( T item )
    public override void Add( T item )
    {
      if( m_hash[ item.PropertyName ] != null )
      {
        throw new ArgumentException( "Binding for such Property has been already added.",
          item.PropertyName.ToString() );
      }

      m_hash[ item.PropertyName ] = item;
      base.Add( item );
    }
    #endregion

    #region public override void AddRange( T[] items )
    public override void AddRange( T[] items )
    {
      foreach( T item in items )
      {
        // Names are registered one at a time, so a duplicate partway through throws after earlier
        // names are already in the table and before base.AddRange runs.
        this.InsertItem( item );
      }
      base.AddRange( items );
    }
    #endregion

    #region public override void Clear()
    public override void Clear()
    {
      foreach( T item in this )
      {
        // Only the table entries are dropped here. The base Clear then empties the list itself.
        this.RemoveItem( item );
      }
      base.Clear();
    }
    #endregion

    #region public override bool Remove( T item )
    public override bool Remove( T item )
    {
      RemoveItem( item );
      return base.Remove( item );
    }
    #endregion

    #region public override void RemoveAt( int index )
    public override void RemoveAt( int index )
    {
      // The range check keeps a bad index from failing on the indexer here, and leaves
      // base.RemoveAt to deal with it.
      if( ( index < this.Count ) && ( index >= 0 ) )
      {
        RemoveItem( this[ index ] );
      }
      base.RemoveAt( index );
    }
    #endregion

    #endregion

    #region Private Methods

    #region private void InsertItem( T item )
    private void InsertItem( T item )
    {
      if( m_hash[ item.PropertyName ] != null )
      {
        throw new ArgumentException( "Binding for such Property has been already added.",
          item.PropertyName.ToString() );
      }

      m_hash[ item.PropertyName ] = item;
    }
    #endregion

    #region private void RemoveItem( T item )
    private void RemoveItem( T item )
    {
      m_hash.Remove( item.PropertyName );
    }
    #endregion

    #endregion
  }
  #endregion
}
