/*
 * Holds filter entries in a hashtable keyed by FilterKey with FilterInfo values, where a repeated
 * key is ignored rather than replaced. It starts with the wildcard entry and keeps a flag telling
 * whether any stored FilterInfo has an image. Add sets the flag, Remove rescans to clear it and
 * Clear resets it. Values are handed out sorted by FilterInfoComparer.
 */
using System;
using System.Collections;

namespace Xceed.Grid.Samples
{
  public class SingleOccuranceFilterInfoList: System.Collections.Hashtable
  {
    public SingleOccuranceFilterInfoList()
    {
      AddAnyFilterEntry();
    }

    public bool ContainsImage
    {
      get
      {
        return m_containsImage;
      }
    }

    /// <summary>
    /// Hashtable values come out in no set order, so they are copied to an array and sorted to give
    /// callers a stable sequence.
    /// </summary>
    public FilterInfo[] GetFilterInfoArray()
    {
      int count = this.Count;

      if( count == 0 )
        return new FilterInfo[0];

      FilterInfo[] array = new FilterInfo[ count ];
      this.Values.CopyTo( array, 0 );

      System.Collections.ArrayList list = new System.Collections.ArrayList(array);
      list.Sort(new FilterInfoComparer());

      return list.ToArray(typeof(FilterInfo)) as FilterInfo[];
    }

    /// <summary>
    /// The duplicate check runs before the type checks, so a second entry for a key returns quietly
    /// and leaves the first entry in place.
    /// </summary>
    public override void Add(object key, object value)
    {
      if( this.ContainsKey( key ) )
        return;

      FilterKey filterKey = key as FilterKey;

      if( filterKey == null )
        throw new ArgumentException( "The key must be a FilterKey.", "key" );

      FilterInfo filterInfo = value as FilterInfo;

      if( filterInfo == null )
        throw new ArgumentException( "Value is not a FilterInfo", "value" );

      if( filterInfo.Image != null )
        m_containsImage = true;

      base.Add( filterKey, filterInfo );
    }

    public override void Remove(object key)
    {
      object removedValue = ((Hashtable) this)[ key ];
      // A rescan is needed only if the removed entry had an image and the flag was set; any other
      // removal cannot change the flag.
      bool containsImage = ( removedValue != null ) && ( ((FilterInfo) removedValue).Image != null ) && this.m_containsImage;

      base.Remove( key );

      if( !containsImage )
        return;

      int count = this.Count;

      FilterInfo[] array = new FilterInfo[ count ];
      this.Values.CopyTo( array, 0 );

      int i;
      // Any remaining entry with an image returns early and keeps the flag true; the loop falls
      // through only when none is left.
      for( i = 0; i < count; i++ )
      {
        if( array[ i ].Image != null )
          return;
      }

      m_containsImage = false;
    }

    /// <summary>
    /// Clear also drops the wildcard entry added by the constructor, so AddAnyFilterEntry must be
    /// called again to restore it.
    /// </summary>
    public override void Clear()
    {
      base.Clear();

      m_containsImage = false;
    }

    internal void AddAnyFilterEntry()
    {
      this.Add( FilterKey.AnyKey, new FilterInfo( FilterKey.AnyKey, FilterKey.AnyKey.ToString(), null ) );
    }

    public void AddNullFilterEntry()
    {
      this.Add( FilterKey.NullKey, new FilterInfo( FilterKey.NullKey, FilterKey.NullKey.ToString(), null ) );
    }

    public override object this[ object key ]
    {
      get
      {
        if( key as FilterKey == null )
          throw new System.InvalidCastException( "The key must be a FilterKey" );

        return base[ key ];
      }
      set
      {
        if( key as FilterKey == null )
          throw new System.InvalidCastException( "The key must be a FilterKey" );

        base[ key ] = value;
      }
    }

    public FilterInfo this[ FilterKey filterKey ]
    {
      get
      {
        return base[ filterKey ] as FilterInfo;
      }
      set
      {
        base[ filterKey ] = value;
      }
    }

    private bool m_containsImage;
  }
}
