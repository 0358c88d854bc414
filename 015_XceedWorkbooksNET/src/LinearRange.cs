/*
 * Serves as the base for ranges whose ends are found by integer id, keeping the start element from
 * coming after the end. The constructor orders the two ids and resolves each through
 * GetWorksheetElement. SetElements then orders the resolved elements by CompareWorksheetElement.
 */
namespace Xceed.Workbooks.NET
{
  public abstract class LinearRange<T> : RangeBase<T>
  {
    // Constructors.

    internal LinearRange( Worksheet worksheet, int startId, int endId )
      : base( worksheet )
    {
      // Ids (7, 3) become (3, 7).
      if( startId > endId )
      {
        int tempId = startId;
        startId = endId;
        endId = tempId;
      }
      SetElements( GetWorksheetElement( startId ), GetWorksheetElement( endId ) );
    }

    // Methods.

    protected internal abstract T GetWorksheetElement( int id );
    protected internal abstract int CompareWorksheetElement( T first, T second );

    // Needs to check if the starting element is after the ending element.
    protected internal override void SetElements( T startWorksheetElement, T endWorksheetElement )
    {
      // A null at either end skips the comparison, and both elements are stored as given.
      if( startWorksheetElement != null && endWorksheetElement != null && CompareWorksheetElement( startWorksheetElement, endWorksheetElement ) > 0 )
      {
        m_startingElement = endWorksheetElement;
        m_endingElement = startWorksheetElement;
      }
      else
      {
        m_startingElement = startWorksheetElement;
        m_endingElement = endWorksheetElement;
      }
    }
  }
}
