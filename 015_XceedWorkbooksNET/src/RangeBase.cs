/*
 * Serves as the base for a range on a worksheet and holds its start and end elements. Subclasses
 * supply how an address becomes an element and how SetElements stores the pair. Both property
 * setters route through SetElements and keep the other end, so a subclass's ordering rule applies
 * however an end is changed.
 */
namespace Xceed.Workbooks.NET
{
  public abstract class RangeBase<T> : WorksheetElement
  {
    internal T m_startingElement;
    internal T m_endingElement;

    // Constructors.

    internal RangeBase( Worksheet worksheet, string startAddress, string endAddress )
      : this( worksheet )
    {
      // Orders the ends by string comparison of the addresses, not by cell position: ("C1", "A5")
      // becomes ("A5", "C1").
      if( string.Compare( startAddress, endAddress ) > 0 )
      {
        string tempAddress = startAddress;
        startAddress = endAddress;
        endAddress = tempAddress;
      }
      SetElements( GetWorksheetElement( startAddress ), GetWorksheetElement( endAddress ) );
    }

    internal RangeBase( Worksheet worksheet, T startWorksheetElement, T endWorksheetElement )
      : this( worksheet )
    {
      SetElements( startWorksheetElement, endWorksheetElement );
    }

    internal RangeBase( Worksheet worksheet )
      : base( worksheet )
    {

    }

    // Properties.

    public abstract int Count { get; }

    public T EndingElement
    {
      get
      {
        return m_endingElement;
      }
      set
      {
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
        SetElements( value, EndingElement );
      }
    }

    // Methods.

    protected internal abstract T GetWorksheetElement( string address );
    protected internal abstract void SetElements( T startWorksheetElement, T endWorksheetElement );
  }
}
