/*
 * Keeps values keyed by a property ID, boxed as object and cast back to the caller's type on read.
 * A missing key reads as a default value. The setters that take a default remove the key instead
 * of storing null or that default. The nullable setter removes the key when its value is empty.
 * Reading with the wrong type throws InvalidCastException from the cast.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Zip
{
  internal class Properties<ID>
  {
    private IDictionary<ID, object> m_properties;

    public Properties()
    {
      m_properties = new Dictionary<ID, object>();
    }

    public bool TryGetValue<T>( ID propertyID, out T value )
    {
      object valueUnboxed;
      bool hasValue = m_properties.TryGetValue( propertyID, out valueUnboxed );

      if( hasValue )
      {
        value = (T)valueUnboxed;
        return hasValue;
      }

      value = default( T );
      return hasValue;
    }

    public T Get<T>( ID propertyID )
    {
      return this.Get<T>( propertyID, default( T ) );
    }

    public T Get<T>( ID propertyID, T defaultValue )
    {
      object valueAsObject;
      T value;

      if( m_properties.TryGetValue( propertyID, out valueAsObject ) )
      {
        value = (T)valueAsObject;
      }
      else
      {
        value = defaultValue;
      }

      return value;
    }

    /// <summary>
    /// SetNullable boxes the underlying value, and the cast in Get&lt;T?&gt; unboxes it back into a
    /// T?.
    /// </summary>
    public T? GetNullable<T>( ID propertyID ) where T : struct
    {
      return this.Get<T?>( propertyID, default( T? ) );
    }

    public void Set<T>( ID propertyID, T value ) where T : class
    {
      m_properties[ propertyID ] = value;
    }

    /// <summary>
    /// Example: Set(id, "a", "a") removes the entry, so a later Get returns default(T), which is
    /// null for classes.
    /// </summary>
    public void Set<T>( ID propertyID, T value, T defaultValue ) where T : class
    {
      if( ( value == null ) || ( value.Equals( defaultValue ) ) )
      {
        this.Clear( propertyID );
        return;
      }
      m_properties[ propertyID ] = value;
    }

    public void SetNullable<T>( ID propertyID, T? value ) where T : struct
    {
      if( value.HasValue )
      {
        m_properties[ propertyID ] = value;
        return;
      }

      this.Clear( propertyID );
    }

    public bool Clear( ID propertyID )
    {
      return m_properties.Remove( propertyID );
    }
  }
}
