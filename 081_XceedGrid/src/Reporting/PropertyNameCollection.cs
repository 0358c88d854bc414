/*
 * Keeps an ordered list of property descriptors for one type, fixed when the internal constructor
 * runs, while the public members take and return property names. Every member that takes a name
 * resolves it through GetDescriptor, so an unknown name throws ArgumentException even from
 * Contains and Remove. Add also refuses a name that is already present.
 */
using System;
using System.ComponentModel;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Reporting
{
  public class PropertyNameCollection : ListBase
  {
    private Type m_objectType = null;

    public void Remove( string value )
    {
      this.ListRemove( this.GetDescriptor( value ) );
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public bool Contains( string value )
    {
      return this.ListContains( this.GetDescriptor( value ) );
    }

    public int IndexOf( string value )
    {
      return this.ListIndexOf( this.GetDescriptor( value ) );
    }

    public int Add( string value )
    {
      PropertyDescriptor descriptor = this.GetDescriptor( value );

      // Check that is not already in the collection
      if( this.ListContains( descriptor ) )
        throw new InvalidOperationException( "The specified property name already exists in the collection." );

      return this.ListAdd( descriptor );
    }

    public string this[ int index ]
    {
      get
      {
        // Items are stored as descriptors, so the name is read back from the stored descriptor.
        return ( ( PropertyDescriptor )this.ListGetItem( index ) ).Name;
      }
    }

    public void Clear()
    {
      this.ListClear();
    }

    internal PropertyNameCollection( Type type )
    {
      m_objectType = type;
    }

    private PropertyDescriptor GetDescriptor( string propertyName )
    {
      // TypeDescriptor looks up the named property among the type's properties and gives null when
      // there is none.
      PropertyDescriptor descriptor = TypeDescriptor.GetProperties( m_objectType )[ propertyName ];

      if( descriptor == null )
      {
        throw new ArgumentException( "The specified property (" + propertyName + ") does not exist in the " + m_objectType.Name + " class.", propertyName );
      }

      return descriptor;
    }
  }
}
