/*
 * A typed list of RowSelector objects built on ListBase, where every public member forwards to the
 * matching List* helper of the base class. OnValidate rejects any value that is not a RowSelector.
 * The single flag m_readOnly answers both IsFixedSize and IsReadOnly.
 */
namespace Xceed.Grid.Collections
{
  using Xceed.Utils.Collections;

  internal class RowSelectorList : ListBase
  {
    /// <summary>
    /// Starts false and is never assigned again in this class, so the list always reports itself as
    /// resizable and writable.
    /// </summary>
    bool m_readOnly = false;

#region Constructor
    internal RowSelectorList() : base()
    {
    }
#endregion

    #region Public Methods

    public bool Contains( RowSelector value )
    {
      return ListContains( value );
    }

    public int IndexOf( RowSelector value )
    {
      return ListIndexOf( value );
    }

    #endregion

#region Public Properties

    /// <summary>
    /// Read-only indexer: it casts the stored object back to RowSelector, which holds because
    /// OnValidate admits nothing else.
    /// </summary>
    public RowSelector this[ int index ]
    {
      get
      {
        return ( RowSelector )ListGetItem( index );
      }
    }

    public void RemoveAt( int index )
    {
      ListRemoveAt( index );
    }

    public void Insert( int index, RowSelector value )
    {
      ListInsert( index, value );
    }

    #endregion

    #region Public Methods

    public void Remove( RowSelector value )
    {
      ListRemove( value );
    }

    public void Clear()
    {
      ListClear();
    }

    public int Add( RowSelector value )
    {
      return ListAdd( value );
    }

    #endregion

    #region Public Properties

    public override bool IsFixedSize
    {
      get
      {
        return m_readOnly;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return m_readOnly;
      }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// The base check runs first; the type test then throws ArgumentException for null as well,
    /// because "is" is false for a null reference.
    /// </summary>
    protected override void OnValidate( object value )
    {
      base.OnValidate( value );

      if( !( value is RowSelector ) )
        throw new System.ArgumentException( "Only RowSelector types can be added to a RowSelectorList.", "value" );
    }

    #endregion
  }
}
