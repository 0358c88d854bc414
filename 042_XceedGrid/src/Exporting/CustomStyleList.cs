/*
 * Keeps an ordered list of ExcelStyle objects tied to one ExcelExporter and gives each style a
 * unique "cs" ID as it enters. Add, Insert and Remove by ID go through the CollectionBase hooks.
 * Those hooks refuse changes while the exporter reports an export in progress, then set or clear
 * IDs once the change is done. Clear takes a snapshot of the styles first so their IDs can be
 * blanked after the list is emptied. Lookups by ID scan the list in order and return the first
 * match.
 */
using System;
using System.Collections;

namespace Xceed.Grid.Exporting
{
  /// <summary>
  /// A list of custom Excel styles. Each style gets an ID of "cs" plus the count after insertion (or the next free number),
  /// and its ID is cleared when it is removed. No changes are allowed while an export is running.
  /// </summary>
  public class CustomStyleList : CollectionBase
  {
    /// <summary>
    /// Holds the styles present when Clear began, so OnClearComplete can blank their IDs after the
    /// list is empty; null at other times.
    /// </summary>
    private ExcelStyle[] m_stylesToBeCleared;
    /// <summary>
    /// Queried on every insert, remove and clear for ExportInProgress.
    /// </summary>
    private ExcelExporter m_excelExporter;

    internal CustomStyleList( ExcelExporter excelExporter )
    {
      m_excelExporter = excelExporter;
    }

    public string Add( ExcelStyle excelStyle )
    {
      this.List.Add( excelStyle );

      // The ID returned here was set by OnInsertComplete during the call above.
      return excelStyle.ID;
    }

    public string Insert( int index, ExcelStyle excelStyle )
    {
      this.List.Insert( index, excelStyle );

      return excelStyle.ID;
    }

    protected override void OnInsert(int index, object value)
    {
      // Throwing here runs before the item is stored, so a rejected style never enters the list
      // and gets no ID.
      base.OnInsert (index, value);

      if( value == null )
      {
        throw new ArgumentNullException( "excelStyle", "Impossible to add a null ExcelStyle to the collection." );
      }

      if( m_excelExporter.ExportInProgress )
      {
        throw new InvalidOperationException( "Impossible to modify the CustomStyles when export is in progress." );
      }
    }

    /// <summary>
    /// The ID comes from the count, not the index. For example, the third style added gets "cs3".
    /// After a removal, a later insert moves on to the next number that no other style holds.
    /// </summary>
    protected override void OnInsertComplete(int index, object value)
    {
      ( ( ExcelStyle )value ).SetID( string.Empty );

      // The new style's own ID was blanked just above, so the search below cannot match the style
      // itself when it arrives with an old ID. Example: with cs2 and cs3 left after cs1 was
      // removed, adding a style gives Count 3; cs3 is taken, so the new style gets cs4.
      int number = this.Count;

      while( this.IndexOf( "cs" + number.ToString() ) != -1 )
        number++;

      ( ( ExcelStyle )value ).SetID( "cs" + number.ToString() );

      base.OnInsertComplete (index, value);
    }

    protected override void OnRemove(int index, object value)
    {
      base.OnRemove (index, value);

      if( m_excelExporter.ExportInProgress )
      {
        throw new InvalidOperationException( "Impossible to modify the CustomStyles when export is in progress." );
      }
    }

    /// <summary>
    /// A removed style keeps no ID, so a later Add or Insert numbers it afresh.
    /// </summary>
    protected override void OnRemoveComplete(int index, object value)
    {
      ( ( ExcelStyle )value ).SetID( string.Empty );

      base.OnRemoveComplete (index, value);
    }

    public void Remove( string styleID )
    {
      // An unknown ID throws rather than being ignored; the removal itself goes through OnRemove,
      // so the export check still applies.
      int i = this.IndexOf( styleID );

      if( i == -1 )
      {
        throw new InvalidOperationException( "No ExcelStyle matching the ID can be found in the collection." );
      }

      this.RemoveAt( i );
    }

    protected override void OnClear()
    {
      base.OnClear ();

      if( m_excelExporter.ExportInProgress )
      {
        throw new InvalidOperationException( "Impossible to modify the CustomStyles when export is in progress." );
      }

      // The copy is needed because OnClearComplete runs after the inner list is emptied and could
      // no longer reach the styles.
      m_stylesToBeCleared = new ExcelStyle[ this.List.Count ];
      this.List.CopyTo( m_stylesToBeCleared, 0 );
    }

    protected override void OnClearComplete()
    {
      foreach( ExcelStyle excelStyle in m_stylesToBeCleared )
      {
        excelStyle.SetID( string.Empty );
      }

      m_stylesToBeCleared = null;

      base.OnClearComplete ();
    }

    public int IndexOf( ExcelStyle excelStyle )
    {
      int cnt = this.Count;

      for( int i = 0; i < cnt; ++i )
      {
        ExcelStyle currentExcelStyle = this[ i ];
        // Matches by the style's Equals, not by ID, so the result depends on how ExcelStyle
        // defines equality.
        if( excelStyle.Equals( currentExcelStyle) )
          return i;
      }

      return -1;
    }

    public int IndexOf( string styleID )
    {
      int cnt = this.Count;

      for( int i = 0; i < cnt; ++i )
      {
        ExcelStyle currentExcelStyle = this[ i ];

        // A case-sensitive string comparison; the first style with that ID wins.
        if( styleID == currentExcelStyle.ID )
          return i;
      }

      return -1;
    }

    public ExcelStyle this[ int index ]
    {
      get
      {
        return ( ExcelStyle )this.List[ index ];
      }
    }

    public ExcelStyle this[ string styleID ]
    {
      get
      {
        // An unknown ID throws ArgumentException here, so the loop below finds a match for any ID
        // that passes this check.
        if( this.IndexOf( styleID ) == -1 )
        {
          throw new ArgumentException( "No ExcelStyle matching the ID can be found in the collection.", "styleID" );
        }

        int cnt = this.Count;

        for( int i = 0; i < cnt; ++i )
        {
          ExcelStyle currentExcelStyle = this[ i ];

          if( currentExcelStyle.ID == styleID )
            return currentExcelStyle;
        }

        return null;
      }
    }
  }
}
