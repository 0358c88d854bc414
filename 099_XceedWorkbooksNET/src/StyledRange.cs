/*
 * Styled counterpart of RangeBase, bounded by a starting and an ending element of type T, with
 * Elements cached on first read. Each bound setter first calls ValidateCanModify and then
 * SetElements with the other bound unchanged. Constructors take either two addresses, resolved
 * through GetWorksheetElement, or two elements. The abstract bound checks feed IsBoundElement.
 */
using System.Collections.Generic;

namespace Xceed.Workbooks.NET
{
  public abstract class StyledRange<T> : StyledWorksheetElement,
    IRangeBase<T>
  {
    internal T m_startingElement;
    internal T m_endingElement;
    internal List<T> m_elements;

    public List<T> Elements
    {
      get
      {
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
        this.ValidateCanModify( null );
        SetElements( StartingElement, value );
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
        this.ValidateCanModify( null );
        SetElements( value, EndingElement );
      }
    }

    public abstract int Count
    {
      get;
    }

    public abstract void Clear( ClearOptions clearOptions = ClearOptions.All );

    public abstract int ReplaceContent( object searchValue, object newValue );

    public abstract int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues );

    internal StyledRange( Worksheet worksheet, string startAddress, string endAddress )
      : this( worksheet )
    {
			// The addresses are ordered as plain strings before lookup. For example, start "B1"
			// and end "A5" are swapped to start "A5" and end "B1".
			if( string.Compare( startAddress, endAddress ) > 0 )
      {
        string temp = startAddress;
        startAddress = endAddress;
        endAddress = temp;
      }

      this.SetElements( this.GetWorksheetElement( startAddress ), this.GetWorksheetElement( endAddress ) );
    }

    internal StyledRange( Worksheet worksheet, T startWorksheetElement, T endWorksheetElement )
      : this( worksheet )
    {
      this.SetElements( startWorksheetElement, endWorksheetElement );
    }

    /// <summary>
    /// The other constructors chain here first, so SetElements runs after the base element is set
    /// up with its worksheet.
    /// </summary>
    internal StyledRange( Worksheet worksheet )
      : base( worksheet )
    {

    }

    /// <summary>
    /// Gets or sets the parent worksheet element.
    /// </summary>
    internal WorksheetElement ParentWorksheetElement { get; set; }

    protected internal abstract T GetWorksheetElement( string address );

    protected internal abstract void SetElements( T startWorksheetElement, T endWorksheetElement );

    protected internal abstract List<T> GetElements();

    /// <summary>
    /// Returns false for null, and otherwise true when the subclass reports the element as either
    /// bound.
    /// </summary>
    protected internal bool IsBoundElement( T element )
    {
      if( element == null )
        return false;

      // If starting element bound
      if( this.IsStartingBoundElement(element) )
        return true;

      // If ending element bound
      if( this.IsEndingBoundElement(element) )
        return true;

      return false;
    }

    protected internal abstract bool IsStartingBoundElement( T element );

    protected internal abstract bool IsEndingBoundElement( T element );
  }
}
