/*
 * Groups a contiguous run of worksheets, by position in the worksheet collection, so properties
 * and operations apply to all of them at once. The constructor checks both positions and stores
 * the lower and higher sheet as the starting and ending elements. GetElements rebuilds the list of
 * sheets between them by Id. Getters report a shared value only when every sheet agrees and a
 * fallback otherwise. Setters and methods go through each sheet in turn, and methods that return
 * counts sum the per-sheet results.
 */
using System;
using System.Collections.Generic;

using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  public class WorksheetRange : RangeBase<Worksheet>
  {
    #region Private Members

    private WorksheetCollection m_worksheetCollection;

    #endregion Private Members

    #region Constructors

    internal WorksheetRange( WorksheetCollection worksheetCollection, int startWorksheetId, int endWorksheetId )
    {
      if( worksheetCollection == null )
        throw new ArgumentNullException( "worksheetCollection shouln't be null in WorksheetRange " + startWorksheetId + " - " + endWorksheetId + "." );

      // Both ids must be positions from 0 to Count-1. For example, with 3 sheets, (2, 0) passes
      // and becomes the range 0..2.
      if( ( startWorksheetId < 0 ) || ( startWorksheetId >= worksheetCollection.Count ) )
        throw new ArgumentOutOfRangeException( "startWorksheetId for WorksheetRange " + startWorksheetId + " - " + endWorksheetId + " must be between 0 and " + worksheetCollection.Count + "." );

      if( ( endWorksheetId < 0 ) || ( endWorksheetId >= worksheetCollection.Count ) )
        throw new ArgumentOutOfRangeException( "endWorksheetId for WorksheetRange " + startWorksheetId + " - " + endWorksheetId + " must be between 0 and " + worksheetCollection.Count + "." );

      m_worksheetCollection = worksheetCollection;

      // The swap here hands SetElements the lower position first.
      if( startWorksheetId > endWorksheetId )
      {
        // Need to reverse start/end since this will cause issues...
        int temp = startWorksheetId;

        startWorksheetId = endWorksheetId;
        endWorksheetId = temp;
      }

      // GetElements and Count treat a sheet's Id as its position in the collection.
      SetElements( m_worksheetCollection[ startWorksheetId ], m_worksheetCollection[ endWorksheetId ] );
    }
    #endregion Constructors

    #region Properties

    #region TabColor Property

    public Color? TabColor
    {
      get
      {
        Color? firstTabColor = this.StartingElement.TabColor;

        // Returns null when any sheet's tab color differs from the first sheet's. For example, two
        // red tabs and one with no color give null.
        if( !this.Elements.TrueForAll( element => element.TabColor == firstTabColor ) )
          return null;

        return firstTabColor;
      }
      set
      {
        foreach( Worksheet elementWorksheet in this.Elements )
          elementWorksheet.TabColor = value;
      }
    }
    #endregion TabColor Property

    #region TabThemeColor Property

    public ThemeColor TabThemeColor
    {
      get
      {
        ThemeColor firstTabThemeColor = this.StartingElement.TabThemeColor;

        // Returns null unless every sheet's TabThemeColor equals the first one's under ==.
        if( !this.Elements.TrueForAll( element => element.TabThemeColor == firstTabThemeColor ) )
          return null;

        return firstTabThemeColor;
      }
      set
      {
        foreach( Worksheet elementWorksheet in this.Elements )
          elementWorksheet.TabThemeColor = value;
      }
    }
    #endregion TabThemeColor Property

    #region Visibility Property

    public WorksheetVisibility Visibility
    {
      get
      {
        WorksheetVisibility firstVisibility = this.StartingElement.Visibility;

        // Mixed visibility is reported as WorksheetVisibility.Visible, not as the first sheet's
        // value.
        if( !this.Elements.TrueForAll( element => element.Visibility == firstVisibility ) )
          return WorksheetVisibility.Visible;

        return firstVisibility;
      }
      set
      {
        foreach( Worksheet elementWorksheet in this.Elements )
          elementWorksheet.Visibility = value;
      }
    }
    #endregion Visibility Property

    #region Count Property

    public override int Count
    {
      get
      {
        // Derived from the Ids rather than the element list; for example, sheets with Ids 1 and 3
        // give 3.
        return this.EndingElement.Id - this.StartingElement.Id + 1;
      }
    }
    #endregion Count Property
    #endregion Properties

    #region Methods

    #region Public Methods

    public override int ReplaceContent( Object searchValue, Object newValue )
    {
      // The result is the total number of replacements reported by all sheets.
      int result = 0;

      foreach( Worksheet elementWorksheet in this.Elements )
        result += elementWorksheet.ReplaceContent( searchValue, newValue );

      return result;
    }

    public override int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues )
    {
      int result = 0;

      foreach( Worksheet elementWorksheet in this.Elements )
        result += elementWorksheet.ReplaceContents<TSearch, TNew>( searchValues, newValues );

      return result;
    }

    public override void Clear( ClearOptions clearOptions = ClearOptions.All )
    {
      foreach( Worksheet elementWorksheet in this.Elements )
        elementWorksheet.Clear( clearOptions );
    }

    public override string ToString()
    {
      // Formats the range as start and end Ids, for example "0:2".
      return this.StartingElement.Id.ToString() + ":" + this.EndingElement.Id.ToString();
    }

    public void CalculateFormulas()
    {
      foreach( Worksheet elementWorksheet in this.Elements )
        elementWorksheet.CalculateFormulas();
    }

    #endregion Public Methods

    #region Protected Members

    #region GetElements Method

    protected internal override List<Worksheet> GetElements()
    {
      // Rebuilt on every call from the current bounds, looking each sheet up by Id in the
      // collection.
      List<Worksheet> elementList = new List<Worksheet>();

      // Get from beginning to end...
      for( int i = this.StartingElement.Id; i <= this.EndingElement.Id; ++i )
        elementList.Add( m_worksheetCollection[ i ] );

      return elementList;
    }
    #endregion GetElements Method

    #region SetElements Method

    protected internal override void SetElements( Worksheet startWorksheetElement, Worksheet endWorksheetElement )
    {
      // Since startWorksheetRangeName & endWorksheetRangeName are not specifically chronological,
      // it is possible that the "start" worksheet comes after the "end" worksheet.
      // In this case, we'll treat them in reverse, so they will become
      // chronological
      if( ( startWorksheetElement != null ) && ( endWorksheetElement != null ) && ( startWorksheetElement.Id > endWorksheetElement.Id ) )
      {
        // m_startingElement & m_endingElement do not correspnd to the names used in the call..
        // They are forcefully applied in the correct order...
        m_startingElement = endWorksheetElement;
        m_endingElement = startWorksheetElement;
      }
      else
      {
        m_startingElement = startWorksheetElement;
        m_endingElement = endWorksheetElement;
      }

      // Clearing m_elements keeps it from holding the sheets of the old bounds.
      m_elements = null;
    }
    #endregion SetElements Method
    #endregion Protected Members
    #endregion Methods
  }
}
