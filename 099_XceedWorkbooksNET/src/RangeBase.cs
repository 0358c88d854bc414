/*
 * Base for ranges bounded by a starting and an ending element of type T. Setting either bound
 * calls SetElements with the other bound unchanged. Elements is built once by GetElements and
 * cached in m_elements.
 */
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  public abstract class RangeBase<T> :
    IRangeBase<T>
  {
    internal T m_startingElement;
    internal T m_endingElement;
    internal List<T> m_elements;

    public abstract int Count
    {
      get;
    }

    public List<T> Elements
    {
      get
      {
        // The cache is filled only while it is null, so a later SetElements shows up here only if
        // the implementation resets m_elements.
        if( m_elements == null )
          m_elements = GetElements();

        return m_elements;
      }
    }

    public T EndingElement
    {
      get
      {
        return m_endingElement;
      }
      set
      {
        SetElements( this.StartingElement, value );
      }
    }

    public T StartingElement
    {
      get
      {
        return m_startingElement;
      }
      set
      {
        SetElements( value, this.EndingElement );
      }
    }

    public abstract int ReplaceContent( object searchValue, object newValue );

    public abstract int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues );

    public abstract void Clear( ClearOptions clearOptions );

    protected internal abstract void SetElements( T startWorksheetElement, T endWorksheetElement );

    protected internal abstract List<T> GetElements();
  }
}
