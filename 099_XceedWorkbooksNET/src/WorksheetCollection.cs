/*
 * Keeps a workbook's worksheets in a dictionary keyed by name, ignoring case, while each sheet's
 * Id holds its zero-based position in tab order. Add appends a sheet whose Id equals the current
 * count. Insert, Move and Remove all end in InternalMove, which reassigns Ids so they stay a run
 * from 0 to Count-1. Remove first moves a sheet to the last Id and only then drops it from the
 * dictionary. Copy appends a clone and may then move it. Integer lookups search Ids, so they
 * follow position rather than dictionary order.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  public class WorksheetCollection : WorkbookElement, IEnumerable<Worksheet>
  {
    internal WorksheetCollection( Workbook workbook )
      : base( workbook )
    {
    }

    private static string DefaultSheetName = "Sheet1";
    private static string DefaultSheetUriString = "/xl/worksheets/sheet1.xml";

    /// <summary>
    /// Keys ignore case: "Sheet1" and "sheet1" count as the same name for Add, Contains, Copy and
    /// every name lookup.
    /// </summary>
    readonly Dictionary<string, Worksheet> m_worksheets = new Dictionary<string, Worksheet>( StringComparer.OrdinalIgnoreCase );

    public int Count
    {
      get
      {
        return m_worksheets.Count;
      }
    }

    /// <summary>
    /// Searches by Id, that is current position, and throws rather than returning null when no
    /// sheet holds that Id.
    /// </summary>
    public Worksheet this[ int worksheetId ]
    {
      get
      {
        Worksheet worksheet = m_worksheets.Values.FirstOrDefault( ( x ) => ( x.Id == worksheetId ) );
        if( worksheet == null )
          throw new IndexOutOfRangeException( "Worksheet Id " + worksheetId + " is out of range." );

        return worksheet;
      }
    }

    /// <summary>
    /// Unlike the integer indexer, an unknown name yields null, which the Move overloads test to
    /// validate their arguments.
    /// </summary>
    public Worksheet this[ string sourceWorksheetName ]
    {
      get
      {
        Worksheet worksheet;
        if( !m_worksheets.TryGetValue( sourceWorksheetName, out worksheet ) )
          return null;
        return worksheet;
      }
    }

    /// <summary>
    /// Out-of-range ends are clamped to 0 and Count-1, for example [-2, 9] with 3 sheets becomes
    /// [0, 2]. Start and end are never swapped.
    /// </summary>
    public WorksheetRange this[ int startWorksheetId, int endWorksheetId ]
    {
      get
      {
        if( startWorksheetId < 0 )
          startWorksheetId = 0;
        if( startWorksheetId >= this.Count )
          startWorksheetId = ( this.Count - 1 );

        if( endWorksheetId < 0 )
          endWorksheetId = 0;
        if( endWorksheetId >= this.Count )
          endWorksheetId = ( this.Count - 1 );

        return new WorksheetRange( this, startWorksheetId, endWorksheetId );
      }
    }

    /// <summary>
    /// Both names must exist; the range is built from the two sheets' current Ids.
    /// </summary>
    public WorksheetRange this[ string startWorksheetName, string endWorksheetName ]
    {
      get
      {
        Worksheet startingWorksheet;
        if( !m_worksheets.TryGetValue( startWorksheetName, out startingWorksheet ) )
          throw new InvalidDataException( startWorksheetName + " in WorksheetRange " + startWorksheetName + " - " + endWorksheetName + " does not exists." );

        Worksheet endingWorksheet;
        if( !m_worksheets.TryGetValue( endWorksheetName, out endingWorksheet ) )
          throw new InvalidDataException( endWorksheetName + " in WorksheetRange " + startWorksheetName + " - " + endWorksheetName + " does not exists." );

        return new WorksheetRange( this, startingWorksheet.Id, endingWorksheet.Id );
      }
    }

    public Worksheet Add( WorksheetVisibility visibility = WorksheetVisibility.Visible )
    {
      return this.Add( this.CreateName(), visibility );
    }

    public Worksheet Add( string sourceWorksheetName, WorksheetVisibility visibility = WorksheetVisibility.Visible )
    {
      this.Workbook.ValidateCanModify();

      if( this.Contains( sourceWorksheetName ) )
        throw new InvalidDataException( "Worksheet named " + sourceWorksheetName + " already exists. Try a different one." );

      // The new sheet's Id is the count before insertion, so it lands last. Its part URI uses
      // Id+1: with two sheets already present, the new one gets Id 2 and
      // /xl/worksheets/sheet3.xml.
      Worksheet worksheet = new Worksheet( this.Workbook, sourceWorksheetName, this.Count, visibility );
      worksheet.UriString = WorksheetCollection.DefaultSheetUriString.Replace( "sheet1", "sheet" + ( worksheet.Id + 1 ) );

      m_worksheets.Add( sourceWorksheetName, worksheet );

      return worksheet;
    }

    public bool Contains( string sourceWorksheetName )
    {
      Worksheet worksheet;
      return m_worksheets.TryGetValue( sourceWorksheetName, out worksheet );
    }

    public Worksheet Insert( int destinationWorksheetIndex, string worksheetName = null )
    {
      // By default, the VisibilityType of the new worksheet will be Visible
      Worksheet newWorksheet = ( worksheetName != null ) ? this.Add( worksheetName, WorksheetVisibility.Visible ) : this.Add( WorksheetVisibility.Visible );
      // Add has already placed the new sheet last; Move then shifts it to the requested position
      // and moves the sheets in between by one.
      this.Move( newWorksheet, destinationWorksheetIndex );

      return newWorksheet;
    }

    public Worksheet Insert( string destinationWorksheetName, string worksheetName = null )
    {
      // By default, the VisibilityType of the new worksheet will be Visible
      Worksheet newWorksheet = ( worksheetName != null ) ? this.Add( worksheetName, WorksheetVisibility.Visible ) : this.Add( WorksheetVisibility.Visible );
      this.Move( newWorksheet, destinationWorksheetName );

      return newWorksheet;
    }

    public Worksheet Insert( Worksheet destinationWorksheet, string worksheetName = null )
    {
      // By default, the VisibilityType of the new worksheet will be Visible
      Worksheet newWorksheet = ( worksheetName != null ) ? this.Add( worksheetName, WorksheetVisibility.Visible ) : this.Add( WorksheetVisibility.Visible );
      this.Move( newWorksheet, destinationWorksheet );

      return newWorksheet;
    }

    public void Move( int sourceWorksheetIndex, int destinationWorksheetIndex )
    {
      // Only negative indexes are rejected here; InternalMove clamps a destination past the end.
      if( ( sourceWorksheetIndex >= 0 ) && ( destinationWorksheetIndex >= 0 ) )
      {
        this.InternalMove( sourceWorksheetIndex, destinationWorksheetIndex );
      }
      else
        throw new InvalidDataException( "Can't move Worksheet " + sourceWorksheetIndex + ". Please make sure sourceWorksheetIndex and destinationWorksheetIndex are over or equal to 0." );
    }

    public void Move( int sourceWorksheetIndex, string destinationWorksheetName )
    {
      if( ( sourceWorksheetIndex >= 0 ) && ( this[ destinationWorksheetName ] != null ) )
      {
        this.InternalMove( sourceWorksheetIndex, this[ destinationWorksheetName ].Id );
      }
      else
        throw new InvalidDataException( "Can't move Worksheet " + sourceWorksheetIndex + ". Please make sure sourceWorksheetIndex is over or equal to 0 and destinationWorksheetName is valid." );
    }

    public void Move( int sourceWorksheetIndex, Worksheet destinationWorksheet )
    {
      if( ( sourceWorksheetIndex >= 0 ) && ( destinationWorksheet != null ) )
      {
        this.InternalMove( sourceWorksheetIndex, destinationWorksheet.Id );
      }
      else
        throw new InvalidDataException( "Can't move Worksheet " + sourceWorksheetIndex + ". Please make sure sourceWorksheetIndex is over or equal to 0 and destinationWorksheet is valid." );
    }

    public void Move( string sourceWorksheetName, int destinationWorksheetIndex )
    {
      if( ( this[ sourceWorksheetName ] != null ) && ( destinationWorksheetIndex >= 0 ) )
      {
        this.InternalMove( this[ sourceWorksheetName ].Id, destinationWorksheetIndex );
      }
      else
        throw new InvalidDataException( "Can't move Worksheet " + sourceWorksheetName + ". Please make sure sourceWorksheetName is valid and that destinationWorksheetIndex is over or equal to 0." );
    }

    public void Move( string sourceWorksheetName, string destinationWorksheetName )
    {
      if( ( this[ sourceWorksheetName ] != null ) && ( this[ destinationWorksheetName ] != null ) )
      {
        this.InternalMove( this[ sourceWorksheetName ].Id, this[ destinationWorksheetName ].Id );
      }
      else
        throw new InvalidDataException( "Can't move Worksheet " + sourceWorksheetName + ". Please make sure sourceWorksheetName and destinationWorksheetName are valid." );
    }

    public void Move( string sourceWorksheetName, Worksheet destinationWorksheet )
    {
      if( ( this[ sourceWorksheetName ] != null ) && ( destinationWorksheet != null ) )
      {
        this.InternalMove( this[ sourceWorksheetName ].Id, destinationWorksheet.Id );
      }
      else
        throw new InvalidDataException( "Can't move Worksheet " + sourceWorksheetName + ". Please make sure sourceWorksheetName and destinationWorksheet are valid." );
    }

    public void Move( Worksheet sourceWorksheet, int destinationWorksheetIndex )
    {
      if( ( sourceWorksheet != null ) && ( destinationWorksheetIndex >= 0 ) )
      {
        this.InternalMove( sourceWorksheet.Id, destinationWorksheetIndex );
      }
      else
        throw new InvalidDataException( "Can't move Worksheet " + sourceWorksheet?.Name + ". Please make sure sourceWorksheet is valid and that destinationWorksheetIndex is greater or equal to 0." );
    }

    public void Move( Worksheet sourceWorksheet, string destinationWorksheetName )
    {
      if( ( sourceWorksheet != null ) && ( this[ destinationWorksheetName ] != null ) )
      {
        this.InternalMove( sourceWorksheet.Id, this[ destinationWorksheetName ].Id );
      }
      else
        throw new InvalidDataException( "Can't move Worksheet " + sourceWorksheet?.Name + ". Please make sure sourceWorksheet and destinationWorksheetName are valid." );
    }

    public void Move( Worksheet sourceWorksheet, Worksheet destinationWorksheet )
    {
      if( ( sourceWorksheet != null ) && ( destinationWorksheet != null ) )
      {
        this.InternalMove( sourceWorksheet.Id, destinationWorksheet.Id );
      }
      else
        throw new InvalidDataException( "Can't move Worksheet " + sourceWorksheet?.Name + ". Please make sure sourceWorksheet and destinationWorksheet are valid." );
    }

    public void Move( WorksheetRange sourceWorksheetRange, int destinationWorksheetIndex )
    {
      if( ( sourceWorksheetRange != null ) && ( destinationWorksheetIndex >= 0 ) )
      {
        // Each member goes to the same destination in turn, and every move shifts the remaining
        // members down one, so ascending order keeps them in sequence. For example, with A0 B1 C2
        // D3 E4, moving B..C to 4 moves B first, giving A C D E B. Then C, now at Id 1, moves to
        // 4, giving A D E B C.
        if( ( destinationWorksheetIndex > sourceWorksheetRange.EndingElement.Id ) )
        {
          foreach( Worksheet worksheet in sourceWorksheetRange.Elements )
          {
            this.InternalMove( worksheet.Id, destinationWorksheetIndex );
          }
        }
        else if( destinationWorksheetIndex < sourceWorksheetRange.StartingElement.Id )
        {
          List<Worksheet> worksheetToMove = sourceWorksheetRange.Elements;
          for( int i = worksheetToMove.Count - 1; i >= 0; i-- )
          {
            this.InternalMove( worksheetToMove[ i ].Id, destinationWorksheetIndex );
          }
        }
      }
      else
        throw new InvalidDataException( "Can't move WorksheetRange " + sourceWorksheetRange + ". Please make sure sourceWorksheetRange is valid and that destinationWorksheetIndex is greater or equal to 0." );
    }

    public void Move( WorksheetRange sourceWorksheetRange, string destinationWorksheetName )
    {
      if( ( sourceWorksheetRange != null ) && ( this[ destinationWorksheetName ] != null ) )
      {
        this.Move( sourceWorksheetRange, this[ destinationWorksheetName ].Id );
      }
      else
        throw new InvalidDataException( "Can't move WorksheetRange " + sourceWorksheetRange + ". Please make sure sourceWorksheetRange is valid and that destinationWorksheetIndex is greater or equal to 0." );
    }

    public void Move( WorksheetRange sourceWorksheetRange, Worksheet destinationWorksheet )
    {
      // destinationWorksheet is dereferenced directly, so a null argument throws
      // NullReferenceException instead of the InvalidDataException the other overloads use.
      this.Move( sourceWorksheetRange, destinationWorksheet.Id );
    }

    public void RemoveAt( int worksheetIndex )
    {
      // At least one sheet must remain. Moving the sheet to the last Id first lets the sheets
      // after it close the gap; then the sheet now at the last Id is dropped. With Ids 0-3,
      // removing 1 makes it 3, and the former 2 and 3 become 1 and 2.
      if( this.Count() > 1 )
      {
        this.InternalMove( worksheetIndex, this.Count() - 1 );
        m_worksheets.Remove( this[ this.Count() - 1 ].Name );
      }
      else
        throw new InvalidDataException( "Can't remove Worksheet at index" + worksheetIndex + ". One worksheet must remain in the workbook." );
    }

    public void Remove( string sourceWorksheetName )
    {
      if( this.Count() > 1 )
      {
        // Follows the same move-then-remove order as RemoveAt, but finds the sheet by name.
        this.InternalMove( this[ sourceWorksheetName ].Id, this.Count() - 1 );
        m_worksheets.Remove( sourceWorksheetName );
      }
      else
        throw new InvalidDataException( "Can't remove Worksheet " + sourceWorksheetName + ". One worksheet must remain in the workbook." );
    }

    public void Remove( Worksheet worksheet )
    {
      if( this.Count() > 1 )
      {
        this.InternalMove( worksheet.Id, this.Count() - 1 );
        m_worksheets.Remove( worksheet.Name );
      }
      else
        throw new InvalidDataException( "Can't remove Worksheet " + worksheet.Name + ". One worksheet must remain in the workbook." );
    }

    public void Remove( WorksheetRange worksheetRange )
    {
      // The whole range goes to the end through the range Move, then each member is dropped by
      // name. Count must exceed the range size so that at least one sheet survives.
      if( this.Count() > worksheetRange.Count )
      {
        this.Move( worksheetRange, this.Count() - 1 );
        foreach( Worksheet worksheet in worksheetRange.Elements )
        {
          m_worksheets.Remove( worksheet.Name );
        }
      }
      else
        throw new InvalidDataException( "Can't remove WorksheetRange " + worksheetRange + ". One worksheet must remain in the workbook." );
    }

    public Worksheet Copy( int sourceWorksheetIndex, string destinationSheetName = null, int? destinationWorksheetIndex = null )
    {
      if( this[ sourceWorksheetIndex ] != null )
      {
        return Copy( this[ sourceWorksheetIndex ], destinationSheetName, destinationWorksheetIndex );
      }
      else
        throw new InvalidDataException( "The worksheet you want to duplicate doesn't exist." );
    }

    public Worksheet Copy( string sourceWorksheetName, string destinationSheetName = null, int? destinationWorksheetIndex = null )
    {
      if( this[ sourceWorksheetName ] != null )
      {
        return Copy( this[ sourceWorksheetName ], destinationSheetName, destinationWorksheetIndex );
      }
      else
        throw new InvalidDataException( "The worksheet " + sourceWorksheetName + " you want to duplicate doesn't exist." );
    }

    public Worksheet Copy( Worksheet sourceWorksheet, string destinationSheetName = null, int? destinationWorksheetIndex = null )
    {
      this.Workbook.ValidateCanModify();

      if( sourceWorksheet == null )
        throw new InvalidDataException( "The worksheet " + sourceWorksheet?.Name + " you want to duplicate doesn't exist." );

      // With no destination name, the names "Name (2)", "Name (3)" and so on are tried until one
      // is free; copying Data when "Data (2)" exists gives "Data (3)". A given name that is
      // already taken throws at once instead of looping.
      int i = 2;
      while( true )
      {
        Worksheet newSheet;
        string newSheetName = destinationSheetName;

        if( newSheetName == null )
          newSheetName = sourceWorksheet.Name + " (" + i + ")";
        else if( m_worksheets.TryGetValue( newSheetName, out newSheet ) )
          throw new Exception( "Can't copy Worksheet " + sourceWorksheet.Name + ". The destinationSheetName " + newSheetName + " is already used on another worksheet." );

        if( !m_worksheets.TryGetValue( newSheetName, out newSheet ) )
        {
          newSheet = this[ sourceWorksheet.Id ];
          // The clone's Id is the current count, so it is appended last before any requested move.
          m_worksheets.Add( newSheetName, newSheet.Clone( newSheetName, this.Count() ) );
          newSheet = m_worksheets[ newSheetName ];

          if( destinationWorksheetIndex != null )
          {
            this.Move( newSheet, destinationWorksheetIndex.Value );
          }
          return newSheet;
        }
        // The generated sheet name is already used: try the next one.
        i++;
      }
    }

    internal Worksheet AddDefault()
    {
      // Goes through the public Add for the duplicate-name check and the Id; the fixed default URI
      // then replaces the URI that Add derived.
      return this.Add( DefaultSheetName, DefaultSheetUriString, null );
    }

    internal Worksheet Add( string sourceWorksheetName, string worksheetUriString, string worksheetVisibility = null )
    {
      Worksheet worksheet = this.Add( sourceWorksheetName, Worksheet.GetVisibilityFromString( worksheetVisibility ) );
      // The caller's URI overrides the one Add derived from the Id.
      worksheet.UriString = worksheetUriString;

      return worksheet;
    }

    /// <summary>
    /// Re-keys a renamed sheet. Nothing happens when oldName is null or absent, and Dictionary.Add
    /// throws if newName is already a key.
    /// </summary>
    internal void UpdateDictionary( string oldName, string newName, Worksheet newWorksheet )
    {
      if( ( oldName != null ) && m_worksheets.ContainsKey( oldName ) )
      {
        m_worksheets.Remove( oldName );
        m_worksheets.Add( newName, newWorksheet );
      }
    }

    /// <summary>
    /// Gives the source sheet the destination Id, then shifts each sheet between the two positions
    /// by one toward the gap. Each search excludes the source by name, because the source already
    /// holds the destination Id. For example, with A0 B1 C2 D3, moving 0 to 2 makes A 2, then B 0
    /// and C 1, so the order is B C A D.
    /// </summary>
    internal void InternalMove( int sourceWorksheetIndex, int destinationWorksheetIndex )
    {
      this.Workbook.ValidateCanModify();

      // A destination past the last sheet is clamped: 10 with 4 sheets becomes 3. A source Id that
      // no sheet holds throws from the integer indexer.
      if( destinationWorksheetIndex > this.Count - 1 )
        destinationWorksheetIndex = this.Count - 1;

      string sourceWorksheetName = this[ sourceWorksheetIndex ].Name;

      m_worksheets[ sourceWorksheetName ].ReplaceId( destinationWorksheetIndex );

      if( sourceWorksheetIndex < destinationWorksheetIndex )
      {
        for( int i = sourceWorksheetIndex + 1; i <= destinationWorksheetIndex; i++ )
        {
          m_worksheets.First( ( worksheet ) => ( worksheet.Key != sourceWorksheetName ) && ( worksheet.Value.Id == i ) ).Value.ReplaceId( i - 1 );
        }
      }
      else if( sourceWorksheetIndex > destinationWorksheetIndex )
      {
        for( int i = sourceWorksheetIndex - 1; i >= destinationWorksheetIndex; i-- )
        {
          m_worksheets.First( ( worksheet ) => ( worksheet.Key != sourceWorksheetName ) && ( worksheet.Value.Id == i ) ).Value.ReplaceId( i + 1 );
        }
      }
    }

    private string CreateName()
    {
      // Starts at Count+1 and counts up past names already taken. With two sheets named Sheet1 and
      // Sheet3 it tries Sheet3, then returns Sheet4.
      var i = this.Count() + 1;
      var newName = "Sheet" + i;

      while( this.Contains( newName ) )
      {
        newName = "Sheet" + ++i;
      }

      return newName;
    }

    /// <summary>
    /// Yields sheets in dictionary order. Moves change Ids without reordering the dictionary, so
    /// this order is not sorted by position.
    /// </summary>
    public IEnumerator<Worksheet> GetEnumerator()
    {
      foreach( Worksheet worksheet in m_worksheets.Values )
        yield return worksheet;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return ( (IEnumerable<Worksheet>)this ).GetEnumerator();
    }
  }
}
