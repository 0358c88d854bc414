using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
#if !REPORTING_DESIGNER
  internal class LayoutableCollection : CollectionBase
#else
  public class LayoutableCollection : CollectionBase
#endif
  {
    public LayoutableCollection()
    {
    }

    public LayoutableCollection( ILayoutable item )
    {
      this.Add( item );
    }

    public LayoutableCollection( ICollection items )
    {
      this.InnerList.AddRange( items );
    }

    public bool IsEmpty
    {
      get
      {
        return this.Count <= 0;
      }
    }

    public int Add( ILayoutable item )
    {
      if( item != null )
      {
        return this.List.Add( item );
      }
      return -1;
    }

    public void AddRange( ICollection items )
    {
      this.InnerList.AddRange( items );
    }

    public void Remove( ILayoutable item )
    {
      if( item != null )
      {
        this.List.Remove( item );
      }
    }

    public void Insert( int index, ILayoutable item )
    {
      if( item != null )
      {
        this.List.Insert( index, item );
      }
    }

    public int Insert( ILayoutable item, IComparer comparer )
    {
      int index = this.List.Count - 1;

      if( item != null )
      {
        while( index >= 0 && comparer.Compare( item, this.List[ index ] ) < 0 )
          index--;
        index++;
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

    public ILayoutable this[ int index ]
    {
      get
      {
        return (ILayoutable)this.List[ index ];
      }
      set
      {
        this.List[ index ] = value;
      }
    }

    public int IndexOf( ILayoutable item )
    {
      return this.List.IndexOf( item );
    }

    public bool Contains( ILayoutable value )
    {
      return this.List.Contains( value );
    }
  }
}
