/*
 * A typed list of actual layoutable renderers paired with a separate list of effective renderers.
 * Add appends to both, while AddUnique skips an actual renderer already present and an effective
 * one already present, so the two lists can differ in length. Removing an actual renderer through
 * CollectionBase also drops the matching effective entry, and Clear empties both. Insert, the
 * indexer setter and Sort change only the actual list.
 */
using System;
using System.Collections;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper.Render
{
  internal class SpanningLayoutableRendererCollection : CollectionBase
  {

    protected ArrayList EffectiveSpanningListInternal;

    public SpanningLayoutableRendererCollection()
    {
      this.EffectiveSpanningListInternal = new ArrayList();
    }

    public bool IsEmpty
    {
      get
      {
        return ( this.Count <= 0 );
      }
    }

    /// <summary>
    /// A null actual renderer adds nothing to either list and returns -1.
    /// </summary>
    public int Add( ILayoutableRenderer effectiveRenderer, ILayoutableRenderer actualRenderer )
    {
      int index;

      if( actualRenderer != null )
      {
        index = this.List.Add( actualRenderer );
        this.EffectiveSpanningListInternal.Add( effectiveRenderer );
      }
      else
      {
        index = -1;
      }
      return index;
    }

    public int AddUnique( ILayoutableRenderer effectiveRenderer, ILayoutableRenderer actualRenderer )
    {
      int index;

      if( ( actualRenderer != null ) && ( !this.List.Contains( actualRenderer ) ) )
      {
        index = this.List.Add( actualRenderer );
        if( !this.EffectiveSpanningListInternal.Contains( effectiveRenderer ) )
          this.EffectiveSpanningListInternal.Add( effectiveRenderer );
      }
      else
      {
        index = -1;
      }
      return index;
    }

    public void Remove( ILayoutableRenderer item )
    {
      if( item != null )
        this.List.Remove( item );
    }

    /// <summary>
    /// Runs after CollectionBase removes an item. The matching effective entry is searched from the
    /// end, and is the item itself or a SpanGroupRenderer whose MainElementRenderer is that item.
    /// </summary>
    protected override void OnRemoveComplete( int index, object value )
    {
      base.OnRemoveComplete( index, value );

      index = this.IndexOfActualInEffective( value );
      if( index >= 0 )
        this.EffectiveSpanningListInternal.RemoveAt( index );
    }

    protected override void OnClearComplete()
    {
      base.OnClearComplete();

      this.EffectiveSpanningListInternal.Clear();
    }

    public void Insert( int index, ILayoutableRenderer item )
    {
      if( item != null )
        this.List.Insert( index, item );
    }

    /// <summary>
    /// Walks back from the end past entries the item compares below, then inserts after the last
    /// entry not greater than it. For example, inserting 4 into [1, 3, 5] stops at 3 and inserts at
    /// index 2. An empty list gives index 0, and a null item inserts nothing.
    /// </summary>
    public int Insert( ILayoutableRenderer item, IComparer comparer )
    {
      int index = this.List.Count - 1;

      if( item != null )
      {
        while( ( index >= 0 ) && ( comparer.Compare( item, this.List[ index ] ) < 0 ) )
          index--;

        index++;

        if( index < 0 )
          index = 0;

        this.List.Insert( index, item );
      }

      return index;
    }

    public virtual void Sort( IComparer comparer )
    {
      this.InnerList.Sort( comparer );
    }

    public virtual void Sort( int index, int count, IComparer comparer )
    {
      this.InnerList.Sort( index, count, comparer );
    }

    public ILayoutableRenderer this[ int index ]
    {
      get
      {
        return (ILayoutableRenderer)this.List[ index ];
      }
      set
      {
        this.List[ index ] = value;
      }
    }

    public int IndexOf( ILayoutableRenderer item )
    {
      return this.List.IndexOf( item );
    }

    public int IndexOf( ILayoutable item )
    {
      return this.List.IndexOf( item );
    }

    /// <summary>
    /// Searches from the end and returns -1 when no entry is the object or wraps it as
    /// MainElementRenderer.
    /// </summary>
    protected int IndexOfActualInEffective( object actualLayoutableRenderer )
    {
      int index = this.EffectiveSpanningListInternal.Count - 1;

      while( index >= 0 )
      {
        object renderer = this.EffectiveSpanningListInternal[ index ];
        if( renderer == actualLayoutableRenderer )
        {
          break;
        }
        else
        {
          SpanGroupRenderer spanGroup = renderer as SpanGroupRenderer;
          if( ( spanGroup != null ) && ( spanGroup.MainElementRenderer == actualLayoutableRenderer ) )
            break;
        }
        index--;
      }
      return index;
    }

    public bool Contains( ILayoutableRenderer value )
    {
      return this.List.Contains( value );
    }

    public bool Contains( IRenderer value )
    {
      return this.List.Contains( value );
    }

    public bool ContainsEffective( object value )
    {
      return this.EffectiveSpanningListInternal.Contains( value );
    }

    /// <summary>
    /// Matches only SpanGroupRenderer entries by their MainElementRenderer; returns null when none
    /// matches.
    /// </summary>
    public SpanGroupRenderer FindEffectiveFromActual( object actual )
    {
      int index = this.EffectiveSpanningListInternal.Count - 1;
      SpanGroupRenderer renderer = null;

      while( index >= 0 )
      {
        renderer = this.EffectiveSpanningListInternal[ index ] as SpanGroupRenderer;
        if( ( renderer != null ) && ( renderer.MainElementRenderer == actual ) )
        {
          break;
        }
        --index;
      }

      if( index < 0 )
        return null;

      return renderer;
    }

    public IEnumerable EffectiveSpanningListEnumerable
    {
      get { return this.EffectiveSpanningListInternal; }
    }
  }
}
