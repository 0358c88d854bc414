/*
 * Maps data types to the CellEditorManager used for them, with a null type standing for the
 * default manager. Each Type-taking member turns a null Type into CellEditorManagerCore.NullType
 * before touching the underlying Hashtable. The entry under that key is mirrored in
 * m_defaultEditorManager, so DefaultEditorManager reads it without a lookup. The object-typed Add
 * and indexer check that keys are Types and values are managers, then forward to the typed
 * overloads, which refuse null managers.
 */
using Xceed.Grid.Collections;
using Xceed.Grid.Editors;

namespace Xceed.Grid.Collections
{
  public sealed class CellEditorManagerDictionary : System.Collections.Hashtable
  {
    #region Constructors

    internal CellEditorManagerDictionary()
      : base( 4 )
    {
    }

    internal CellEditorManagerDictionary( int entries )
      : base( entries )
    {
    }

    /// <summary>
    /// Used by Clone. The Hashtable copy constructor copies every entry, so the clone holds the
    /// same manager instances, and the cached default is carried over.
    /// </summary>
    private CellEditorManagerDictionary( CellEditorManagerDictionary template )
      : base( template )
    {
      m_defaultEditorManager = template.m_defaultEditorManager;
    }

    #endregion Constructors

    #region Methods

    public override void Add( object key, object value )
    {
      System.Type keyAsType = key as System.Type;
      if( ( keyAsType == null ) && ( key != null ) )
        throw new System.ArgumentException( "The Key must be null (Nothing in Visual Basic) or a System.Type.", "key" );

      CellEditorManager valueAsCellEditorManager = value as CellEditorManager;
      if( ( valueAsCellEditorManager == null ) && ( value != null ) )
        throw new System.ArgumentException( "Value must be a CellEditorManager instance.", "value" );

      // A null value passes the checks above, but the typed Add then rejects it with
      // ArgumentNullException.
      this.Add( keyAsType, valueAsCellEditorManager );
    }

    public void Add( System.Type type, CellEditorManager cellEditorManager )
    {
      if( type == null )
        type = CellEditorManagerCore.NullType;

      if( cellEditorManager == null )
        throw new System.ArgumentNullException( "cellEditorManager" );

      // Hashtable.Add throws for a key already present, so a second default cannot be added this
      // way and the cached default stays as it was; the indexer replaces an entry instead.
      base.Add( type, cellEditorManager );

      if( type == CellEditorManagerCore.NullType )
        m_defaultEditorManager = cellEditorManager;
    }

    public bool Contains( System.Type type )
    {
      if( type == null )
        type = CellEditorManagerCore.NullType;

      return base.Contains( type );
    }

    public override bool Contains( object type )
    {
      if( type == null )
        type = CellEditorManagerCore.NullType;

      return base.Contains( type );
    }

    public bool ContainsKey( System.Type type )
    {
      if( type == null )
        type = CellEditorManagerCore.NullType;

      return base.ContainsKey( type );
    }

    public bool ContainsValue( CellEditorManager cellEditorManager )
    {
      return ( base.ContainsValue( cellEditorManager ) );
    }

    public void Remove( System.Type type )
    {
      if( type == null )
        type = CellEditorManagerCore.NullType;

      // Removing the null-type entry also clears the cached default; removing any other type
      // leaves it alone.
      base.Remove( type );

      if( type == CellEditorManagerCore.NullType )
        m_defaultEditorManager = null;
    }

    public override void Clear()
    {
      base.Clear();
      m_defaultEditorManager = null;
    }

    public override object Clone()
    {
      return new CellEditorManagerDictionary( this );
    }

    #endregion Methods

    #region Properties 

    public override object this[ object key ]
    {
      get
      {
        // A key that is not a Type is looked up as given, and since Add and the setter refuse such
        // keys, the lookup returns null.
        if( key == null )
          key = CellEditorManagerCore.NullType;

        return base[ key ];
      }

      set
      {
        System.Type keyAsType = key as System.Type;
        if( ( keyAsType == null ) && ( key != null ) )
          throw new System.ArgumentException( "Key must be null (Nothing in Visual Basic) or a System.Type.", "key" );

        CellEditorManager valueAsCellEditorManager = value as CellEditorManager;
        if( ( valueAsCellEditorManager == null ) && ( value != null ) )
          throw new System.ArgumentException( "Value must be a CellEditorManager instance.", "value" );

        this[ keyAsType ] = valueAsCellEditorManager;
      }
    }

    public CellEditorManager this[ System.Type type ]
    {
      get
      {
        if( type == null )
          type = CellEditorManagerCore.NullType;

        // A type with no entry returns null rather than throwing.
        return base[ type ] as CellEditorManager;
      }

      set
      {
        if( type == null )
          type = CellEditorManagerCore.NullType;

        if( value == null )
          throw new System.ArgumentNullException( "value" );

        // Unlike Add, this replaces an existing entry, and assigning under a null type refreshes
        // the cached default.
        base[ type ] = value;

        if( type == CellEditorManagerCore.NullType )
          m_defaultEditorManager = value;
      }
    }

    internal CellEditorManager DefaultEditorManager
    {
      get
      {
        return m_defaultEditorManager;
      }
    }

    #endregion Properties 

    #region Members

    private CellEditorManager m_defaultEditorManager;

    #endregion Members
  }
}
