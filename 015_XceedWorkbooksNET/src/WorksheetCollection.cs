using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Holds the worksheets keyed by name, ignoring case, so "Sheet1" and "SHEET1" count as
  /// duplicates.
  /// </summary>
  public class WorksheetCollection : WorkbookElement, IEnumerable<Worksheet>
  {
    private readonly Dictionary<string, Worksheet> m_worksheets 
      = new Dictionary<string, Worksheet>( StringComparer.OrdinalIgnoreCase );

    private static string DefaultSheetName = "Sheet1";
    // Please make sure the following string is consistent with above.
    private static string DefaultSheetUriString = "/xl/worksheets/sheet1.xml";

    /// <summary>
    /// Retrieves a <see cref="Worksheet"/> instance based on ID.
    /// </summary>
    /// <param name="worksheetId">The id of the worksheet.</param>
    /// <returns></returns>
    public Worksheet this[ int worksheetId ]
    {
      get
      {
        // [Test Case] Get Worksheets
        //
        // (1) Get non-existing worksheet (index out of bound)
        // (2) Get existing worksheet
        Worksheet worksheet = m_worksheets.Values.FirstOrDefault( ( sheet ) => ( sheet.Id == worksheetId ) );
        if (worksheet == null)
        {
          throw new IndexOutOfRangeException("Worksheet Id is out of range.");
        }

        return worksheet;
      }
    }

    /// <summary>
    /// Retrieves a <see cref="Worksheet"/> instance based on name.
    /// </summary>
    /// <param name="worksheetName">The name of the worksheet.</param>
    /// <returns></returns>
    public Worksheet this[ string worksheetName ]
    {
      get
      {
        // [Test Case] Get Worksheets
        //
        // (1) Get non-existing worksheet (return null)
        // (2) Get existing worksheet
        Worksheet result;
        // Returns null instead of throwing, unlike the Id indexer.
        if ( !m_worksheets.TryGetValue( worksheetName, out result ) )
        {
          return null;
        }

        return result;
      }
    }

    internal WorksheetCollection( Workbook workbook ) : base( workbook )
    {
    }

    public int Count
    {
      get
      {
        return m_worksheets.Count;
      }
    }

    public Worksheet Add()
    {
      return this.Add( CreateName() );
    }

    public Worksheet Add( string worksheetName )
    {
      // [Test Case] Add Worksheets
      //
      // (1) Add 1 worksheet(s) to the collection
      // (2) Add 10 worksheet(s) to the collection
      // (3) Add 100 worksheet(s) to the collection
      // (4) Add 1000 worksheet(s) to the collection

      // [Test Case] Duplicated worksheet Check
      //
      // (1) duplicated worksheet name input.
      // (2) distinct worksheet name input, normal case
      {
        if( this.Contains( worksheetName ) )
          throw new InvalidDataException( "worksheet name " + worksheetName + " already exists. Try a different one." );
      }

      // Default name.
      {
        // The Id is the count before insertion, so ids run 0, 1, 2 and so on.
        Worksheet result = new Worksheet( this.Workbook, worksheetName, this.Count );
        // For example a sheet named Data gets /xl/worksheets/Data.xml.
        result.UriString = WorksheetCollection.DefaultSheetUriString.Replace( "sheet1", worksheetName );
        // The Worksheet constructor already validated the name. Adding the entry here instead of
        // in the Name setter avoids inserting it twice.
        m_worksheets.Add( worksheetName, result );

        return result;
      }
    }

    public bool Contains( string worksheetName )
    {
      Worksheet result;
      return m_worksheets.TryGetValue( worksheetName, out result );
    }

    /// <summary>
    /// Init the default worksheets containing one Sheet1.
    /// </summary>
    /// <returns></returns>
    internal Worksheet AddDefault()
    {
      // Internal sheet ids start at 1, while the public Id of this first sheet is 0.
      return this.Add( WorksheetCollection.DefaultSheetName, WorksheetCollection.DefaultSheetUriString, 1 ); //Id start from 1
    }

    internal Worksheet Add( string worksheetName, string worksheetUriString, int internalSheetId )
    {
      // The public Add applies the default URI first; it is then overwritten with the URI given
      // here.
      Worksheet worksheet = this.Add( worksheetName );
      worksheet.UriString = worksheetUriString;
      worksheet.InternalSheetId = internalSheetId;
      return worksheet;
    }

    internal void UpdateDictionary( string oldName, string newName, Worksheet newWorksheet )
    {
      // Does nothing for a sheet that is not yet in the dictionary, which is the case on its first
      // naming.
      if( ( oldName != null ) && ( m_worksheets.ContainsKey( oldName ) ) )
      {
        m_worksheets.Remove( oldName );
        m_worksheets.Add( newName, newWorksheet );
      }
    }

    #region Private Methods

    private string CreateName()
    {
      // The default name Sheet1
      int count = this.Count + 1;
      string result = "Sheet" + count;

      // The following check is for the circumstance that the user created worksheets using
      // method Add(String worksheetName), so the names can be arbitrary.
      // For example, 
      // the user uses Add(“Sheet2”), then Add()
      // the result can be ["Sheet1", "Sheet3"].
      // the user uses Add(“Sheet3”), then Add()
      // the result can be ["Sheet1", "Sheet2", "Sheet3", "Sheet4"].
      // the user uses Add(“Sheet2”), Add(“Sheet3”), then Add()
      // the result can be ["Sheet1", "Sheet2", "Sheet3", "Sheet4"].
      // the user uses Add(“Sheet2”), Add(“Sheet3”), Add(“Sheet5”) then Add()
      // the result can be ["Sheet1", "Sheet2", "Sheet3", "Sheet5", "Sheet6"]

      while( m_worksheets.Values.Any( ( worksheet ) => ( string.Equals( worksheet.Name, result, StringComparison.OrdinalIgnoreCase ) ) ) )
        result = "Sheet" + ( ++count );

      return result;
    }
    #endregion //Private Methods

    #region IEnumerable<Worksheet> Members

    public System.Collections.Generic.IEnumerator<Worksheet> GetEnumerator()
    {
      // Enumeration follows the dictionary's order, which is not guaranteed to match the Id order.
      return m_worksheets.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
    #endregion //IEnumerable<Worksheet> Members
  }
}
