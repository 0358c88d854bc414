/*
 * Keeps the CellViewerManager to use for each data type, where a null type means the default
 * viewer. A null Type is swapped for CellViewerManagerCore.NullType before every Hashtable call
 * that takes a Type, because Hashtable rejects null keys. Whatever sits under that key is also
 * cached in m_defaultViewerManager and exposed by DefaultViewerManager. Add and the indexer take
 * the same paths: the object overloads validate the key and value types, then call the typed
 * overloads, which throw on a null manager.
 */
using Xceed.Grid.Collections;
using Xceed.Grid.Viewers;

namespace Xceed.Grid.Collections
{
  public sealed class CellViewerManagerDictionary : System.Collections.Hashtable
  {
    #region Constructors

    internal CellViewerManagerDictionary() : base( 4 )
    {
    }

    internal CellViewerManagerDictionary( int entries ) : base( entries )
    {
    }

    /// <summary>
    /// Backs Clone: base copies all entries by reference, and the cached default is taken from the
    /// template so the clone's DefaultViewerManager matches.
    /// </summary>
    private CellViewerManagerDictionary( CellViewerManagerDictionary template ) : base( template )
    {
      m_defaultViewerManager = template.DefaultViewerManager;
    }
    #endregion Constructors

    #region Methods

    public override void Add( object key, object value )
    {
      System.Type keyAsType = key as System.Type;
      if( ( keyAsType == null ) && ( key != null ) )
        throw new System.ArgumentException( "Key must be null (Nothing in Visual Basic) or a System.Type.", "key" );

      CellViewerManager valueAsCellViewerManager = value as CellViewerManager;
      if( ( valueAsCellViewerManager == null ) && ( value != null ) )
        throw new System.ArgumentException( "Value must be a CellViewerManager instance.", "value" );

      // A non-Type key is rejected above, but a null value slips through here and is refused by
      // the typed Add.
      this.Add( keyAsType, valueAsCellViewerManager );
    }

    public void Add( System.Type type, CellViewerManager cellViewerManager )
    {
      if( type == null )
        type = CellViewerManagerCore.NullType;

      if( cellViewerManager == null )
        throw new System.ArgumentNullException( "cellViewerManager" );

      // Adding a type already present makes Hashtable.Add throw before the cache line runs, so the
      // cached default stays as it was.
      base.Add( type, cellViewerManager );

      if( type == CellViewerManagerCore.NullType )
        m_defaultViewerManager = cellViewerManager;
    }

    public bool Contains( System.Type type )
    {
      if( type == null )
        type = CellViewerManagerCore.NullType;

      return base.Contains( type );
    }

    public override bool Contains( object type )
    {
      if( type == null )
        type = CellViewerManagerCore.NullType;
      return base.Contains( type );
    }

    public bool ContainsKey( System.Type type )
    {
      if( type == null )
        type = CellViewerManagerCore.NullType;
      return base.ContainsKey( type );
    }

    public bool ContainsValue( CellViewerManager cellViewerManager )
    {
      return ( base.ContainsValue( cellViewerManager ) );
    }

    public void Remove( System.Type type )
    {
      if( type == null )
        type = CellViewerManagerCore.NullType;
      // The cache is cleared only when the null-type entry is removed, keeping
      // DefaultViewerManager in step with the table.
      base.Remove( type );

      if( type == CellViewerManagerCore.NullType )
        m_defaultViewerManager = null;
    }

    public override void Clear()
    {
      base.Clear();
      m_defaultViewerManager = null;
    }

    public override object Clone()
    {
      return new CellViewerManagerDictionary( this );
    }

    #endregion Methods

    #region Properties 

    public override object this[ object key ]
    {
      get
      {
        // Null maps to NullType here too, so this[null] returns the default viewer manager, or
        // null when none is set.
        if( key == null )
          key = CellViewerManagerCore.NullType;

        return base[ key ];
      }

      set
      {
        System.Type keyAsType = key as System.Type;
        if( ( keyAsType == null ) && ( key != null ) )
          throw new System.ArgumentException( "Key must be null (Nothing in Visual Basic) or a System.Type.", "key" );

        CellViewerManager valueAsCellViewerManager = value as CellViewerManager;
        if( ( valueAsCellViewerManager == null ) && ( value != null ) )
          throw new System.ArgumentException( "Value must be a CellViewerManager instance.", "value" );

        this[ keyAsType ] = valueAsCellViewerManager;
      }
    }

    public CellViewerManager this[ System.Type type ]
    {
      get
      {
        if( type == null )
          type = CellViewerManagerCore.NullType;

        // A type with no entry gives null, not an exception.
        return base[ type ] as CellViewerManager;
      }

      set
      {
        if( type == null )
          type = CellViewerManagerCore.NullType;

        if( value == null )
          throw new System.ArgumentNullException( "value" );

        // Assignment overwrites any existing entry, so this is how the default is replaced when
        // one is already set.
        base[ type ] = value;

        if( type == CellViewerManagerCore.NullType )
          m_defaultViewerManager = value;

      }
    }

    internal CellViewerManager DefaultViewerManager
    {
      get
      {
        return m_defaultViewerManager;
      }
    }

    #endregion Properties 

    #region Members

    private CellViewerManager m_defaultViewerManager;

    #endregion Members
  }
}
