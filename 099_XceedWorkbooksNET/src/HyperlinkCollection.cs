/*
 * Keeps a worksheet's hyperlinks in an ordered list and handles adding, removing, reading, writing
 * and cloning them. Each public Add overload turns its arguments into a top-left and bottom-right
 * address and ends in the private Add, which appends to the list. Each public Remove ends in
 * RemoveCore, which also unhooks the hyperlink's cell range from its cells. Read fills the list
 * from worksheet XML, taking a destination from the part's relationships file when the element has
 * none. The Update methods are called by the worksheet when cells, rows or columns shift, and
 * shrink, move or drop the affected hyperlink ranges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class HyperlinkCollection : WorksheetElement, IEnumerable<Hyperlink>
  {
    #region Internal constants

    /// <summary>
    /// Name passed to ValidateCanModify by the public Add that every other Add overload reaches.
    /// </summary>
    internal const string InsertHyperlinkFunction = "InsertHyperlink";

    #endregion

    #region Private fields

    /// <summary>
    /// Holds hyperlinks in insertion order; the indexer, Count, RemoveAt and enumeration all use
    /// this order.
    /// </summary>
    private readonly List<Hyperlink> m_hyperlinks = new List<Hyperlink>();

    #endregion

    #region Constructors

    internal HyperlinkCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    #endregion

    #region Public methods

    public int Count
    {
      get
      {
        return m_hyperlinks.Count;
      }
    }

    /// <summary>
    /// The argument is a position in the list, so it shifts when an earlier hyperlink is removed;
    /// an out-of-range value throws from List.
    /// </summary>
    public Hyperlink this[ int hyperlinkId ]
    {
      get
      {
        return m_hyperlinks[ hyperlinkId ];
      }
    }

    /// <summary>
    /// Spans hyperlinkRowLength rows and hyperlinkColumnLength columns from cellAddress, so the
    /// defaults of 1 and 1 link a single cell.
    /// </summary>
    public Hyperlink Add( string destinationAddress, string cellAddress, int hyperlinkRowLength = 1, int hyperlinkColumnLength = 1, string textToDisplay = null, string tooltip = null )
    {
      CellAddressObject cellAddressObject = CellAddressObject.Create( cellAddress );

      if( cellAddressObject != null )
      {
        if( ( hyperlinkRowLength > 0 ) && ( hyperlinkColumnLength > 0 ) )
        {
          // Both lengths count the top-left cell, hence the minus one: a top-left cell at row r,
          // column c with lengths 3 and 2 gives a bottom-right cell at row r + 2, column c + 1.
          string bottomRightCellAddress = HelperFunctions.CreateCellAddress( cellAddressObject.RowId + hyperlinkRowLength - 1, cellAddressObject.ColumnId + hyperlinkColumnLength - 1 );
          return this.Add( destinationAddress, cellAddress, bottomRightCellAddress, textToDisplay, tooltip );
        }
        else
        {
          throw new InvalidDataException( "The hyperlink hyperlinkRowLength and hyperlinkColumnLength must be greater than 0 at " + cellAddress + "." );
        }
      }
      else
      {
        throw new InvalidDataException( "The cell address " + cellAddress + " is invalid." );
      }
    }

    public Hyperlink Add( string destinationAddress, int topLeftRowId, int topLeftColumnId, int hyperlinkRowLength = 1, int hyperlinkColumnLength = 1, string textToDisplay = null, string tooltip = null )
    {
      // A null address from the helper means the ids could not be turned into an address, which is
      // reported as an exception below.
      string topLeftCellAddress = HelperFunctions.CreateCellAddress( topLeftRowId, topLeftColumnId );
      if( topLeftCellAddress != null )
      {
        return this.Add( destinationAddress, topLeftCellAddress, hyperlinkRowLength, hyperlinkColumnLength, textToDisplay, tooltip );
      }
      else
      {
        throw new InvalidDataException( "The cell ids (" + topLeftRowId.ToString() + ", " + topLeftColumnId.ToString() + ") is invalid for hyperlink with destinationAddress " + destinationAddress + "." );
      }
    }

    public Hyperlink Add( string destinationAddress, string topLeftCellAddress, string bottomRightCellAddress, string textToDisplay = null, string tooltip = null )
    {
      // Checked before any parsing, so a worksheet that can't be modified fails here whatever the
      // addresses are.
      this.ValidateCanModify( InsertHyperlinkFunction );

      CellAddressObject topLeftCellAddressObject = CellAddressObject.Create( topLeftCellAddress );
      CellAddressObject bottomRightCellAddressObject = CellAddressObject.Create( bottomRightCellAddress );

      if( ( topLeftCellAddressObject != null ) && ( bottomRightCellAddressObject != null ) )
      {
        if( ( topLeftCellAddressObject.ColumnId >= bottomRightCellAddressObject.ColumnId ) || ( topLeftCellAddressObject.RowId >= bottomRightCellAddressObject.RowId ) )
        {
          CellAddressObject temp = topLeftCellAddressObject;
          topLeftCellAddressObject = bottomRightCellAddressObject;
          bottomRightCellAddressObject = temp;
        }
      }

      // The hyperlink is built from the address strings passed in, and only after the modify check
      // has passed.
      Hyperlink hyperlink = new Hyperlink( this.Worksheet, destinationAddress, topLeftCellAddress, bottomRightCellAddress, textToDisplay, tooltip );
      this.Add( hyperlink );
      return hyperlink;
    }

    public void RemoveAt( int hyperlinkIndex )
    {
      // Runs the modify check before the index is range-checked, so that check wins when both
      // would fail.
      this.ValidateCanModify( null );

      if( ( hyperlinkIndex < 0 ) || ( hyperlinkIndex >= this.Count ) )
      {
        throw new InvalidDataException( "Can't remove Hyperlink at index" + hyperlinkIndex.ToString() + ". The HyperlinkCollection contains " + this.Count.ToString() + " Hyperlinks." );
      }

      // Removes by the object found at that index; RemoveCore then also detaches its cell range.
      this.RemoveCore( this[ hyperlinkIndex ] );
    }

    public void Remove( Hyperlink hyperlink )
    {
      this.ValidateCanModify( null );

      // Every other removal path that finds no match passes null here, so a missing hyperlink ends
      // in this exception.
      if( hyperlink == null )
        throw new ArgumentNullException( "Can't remove a null hyperlink." );

      // Guards against removing a hyperlink that belongs to another worksheet's collection.
      if( !this.Contains( hyperlink ) )
      {
        throw new InvalidDataException( "Can't remove the hyperlink with destinationAddress " + hyperlink.DestinationAddress + " from Worksheet " + this.Worksheet.Name );
      }
      this.RemoveCore( hyperlink );
    }

    public void Remove( string topLeftCellAddress )
    {
      this.ValidateCanModify( null );

      // Only the first hyperlink whose range starts at exactly this address string is removed;
      // when none matches, Remove(Hyperlink) throws ArgumentNullException.
      Hyperlink hyperlinkToRemove = this.FirstOrDefault(
        hyperlink =>
        {
          return hyperlink.CellRange.StartingElement.Address == topLeftCellAddress;
        } );

      this.Remove( hyperlinkToRemove );
    }

    public void Remove( int topLeftRowId, int topLeftColumnId )
    {
      this.ValidateCanModify( null );

      // Same as the address overload but compares ids, so the first hyperlink starting at this row
      // and column is removed.
      Hyperlink hyperlinkToRemove = this.FirstOrDefault(
        hyperlink =>
        {
          return ( hyperlink.CellRange.StartingElement.RowId == topLeftRowId ) && ( hyperlink.CellRange.StartingElement.ColumnId == topLeftColumnId );
        } );

      this.Remove( hyperlinkToRemove );
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Always removes index 0 until the list is empty, which avoids changing the list while
    /// enumerating it; each pass goes through the modify check.
    /// </summary>
    internal void Clear()
    {
      while( this.Count != 0 )
      {
        this.Remove( m_hyperlinks[ 0 ] );
      }
    }

    /// <summary>
    /// Expects the reader to be inside a hyperlinks element and reads until its end tag, adding one
    /// Hyperlink for each hyperlink element found.
    /// </summary>
    internal void Read( XmlReader xmlReader, PackagePart worksheetPackagePart )
    {
      Dictionary<string, string> relationshipTargets = null;

      while( xmlReader.Read() )
      {
        if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.Name == "hyperlink" ) )
        {
          Hyperlink hyperlink = new Hyperlink( this.Worksheet );

          string relationshipId = hyperlink.Read( xmlReader );
          // An explicit destination read from the element wins; the relationship id is looked up
          // only when no destination was read.
          if( ( !string.IsNullOrEmpty( relationshipId ) ) && ( string.IsNullOrEmpty( hyperlink.DestinationAddress ) ) )
          {
            // The relationships file is parsed once, on the first hyperlink that needs it, and
            // reused for the rest of the loop.
            if( relationshipTargets == null )
            {
              relationshipTargets = GetRelationshipTargets( this.Workbook, worksheetPackagePart );
            }

            string relationshipTarget;
            // An id missing from the relationships file leaves the destination empty instead of
            // failing.
            if( relationshipTargets.TryGetValue( relationshipId, out relationshipTarget ) )
            {
              hyperlink.DestinationAddress = relationshipTarget;
            }
          }

          this.Add( hyperlink );
        }

        if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "hyperlinks" ) )
          break;
      }
    }

    /// <summary>
    /// Each Hyperlink writes itself and gets the worksheet's package part, which it may need for
    /// relationship entries.
    /// </summary>
    internal void Write( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "hyperlinks" );

      foreach( Hyperlink hyperlink in m_hyperlinks )
      {
        hyperlink.Write( xmlWriter, this.Workbook.Package.GetPart( new Uri( this.Worksheet.UriString, UriKind.Relative ) ) );
      }

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Clones are added through the private Add, which skips the modify check, so cloning works
    /// whatever the target worksheet's modify state is.
    /// </summary>
    internal HyperlinkCollection Clone( Worksheet worksheet )
    {
      HyperlinkCollection cloneHyperlinkCollection = new HyperlinkCollection( worksheet );

      foreach( Hyperlink hyperlink in m_hyperlinks )
      {
        Hyperlink cloneHyperlink = hyperlink.Clone( worksheet );
        cloneHyperlinkCollection.Add( cloneHyperlink );
      }

      return cloneHyperlinkCollection;
    }

    /// <summary>
    /// Method used by Worksheet to update the cell addresses of removed cells.
    /// </summary>
    /// <param name="cells">Cells that were removed.</param>
    /// <param name="startRowId">First row number that we removed the cell</param>
    ///<param name="rowIncrement">The number of rows that will move the hyperlink range(can be negative).</param>
    /// <param name="startColumnId">First column number that we removed the cell</param>
    /// <param name="columnIncrement">The number of columns that will move the hyperlink range(can be negative).</param>
    internal void UpdateRemovedCells( IEnumerable<Cell> cells, int startRowId, int rowIncrement, int startColumnId, int columnIncrement )
    {
      //If we are not removing rows or columns don't update
      if( ( rowIncrement >= 0 ) && ( columnIncrement >= 0 ) )
      {
        return;
      }

      // Rows are being removed when rowIncrement is negative; otherwise, given the check above,
      // columns are.
      bool areRowsRemoved = ( rowIncrement < 0 );

      foreach( Cell cell in cells )
      {
        // Only a hyperlink range bound to this cell is handled, and only the first such range.
        CellRange parentHyperlinkRange = cell.ParentRanges.FirstOrDefault( range => ( ( range.ParentWorksheetElement is Hyperlink ) && ( range.IsBoundElement( cell ) ) ) );

        if( parentHyperlinkRange != null )
        {
          Hyperlink hyperlinkToUpdate = parentHyperlinkRange.ParentWorksheetElement as Hyperlink;
          if( hyperlinkToUpdate != null )
          {
            //Any hyperlink that are contained in the deleted rows will be removed
            if( ( parentHyperlinkRange.StartingElement.RowId >= startRowId && parentHyperlinkRange.EndingElement.RowId < startRowId - rowIncrement ) ||
              ( parentHyperlinkRange.StartingElement.ColumnId >= startColumnId && parentHyperlinkRange.EndingElement.ColumnId < startColumnId - columnIncrement ) )
            {
              // Example: startRowId 5 with rowIncrement -3 deletes rows 5 to 7, so a range
              // starting at row 5 or later and ending before row 8 is dropped.
              this.RemoveCore( hyperlinkToUpdate );
            }
            else if( parentHyperlinkRange.StartingElement.RowId == cell.RowId )
            {
              if( areRowsRemoved )
              {
                this.Remove( hyperlinkToUpdate );
              }
              else
              {
                // Moves the start to the first column after the deleted block: startColumnId 3
                // with columnIncrement -2 gives column 5.
                parentHyperlinkRange.StartingElement = this.Worksheet.Cells[ parentHyperlinkRange.StartingElement.RowId, Column.GetColumnId( startColumnId - columnIncrement ) ];
              }
            }
            else if( areRowsRemoved )
            {
              // A range reaching into the deleted rows is cut so it ends on the row just above the
              // first deleted row.
              parentHyperlinkRange.EndingElement = this.Worksheet.Cells[ Row.GetRowId( startRowId - 1 ), parentHyperlinkRange.EndingElement.ColumnId ];
            }
            else
            {
              // Likewise for columns: the range is cut to end on the column just left of the first
              // deleted column.
              parentHyperlinkRange.EndingElement = this.Worksheet.Cells[ parentHyperlinkRange.EndingElement.RowId, Column.GetColumnId( startColumnId - 1 ) ];
            }
          }
        }
      }
    }

    internal void UpdateRemovedOrInsertedCellFromColumns( Cell cell, int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertingCell )
    {
      if( cell == null )
        return;

      CellRange parentHyperlinkRange = cell.ParentRanges.FirstOrDefault( range => ( ( range.ParentWorksheetElement is Hyperlink ) && ( range.Elements.Contains( cell ) ) ) );

      if( parentHyperlinkRange != null )
      {
        // When removing, only cells right of the removed block count; when inserting, cells at or
        // right of the insertion column count.
        if( ( ( !isInsertingCell ) && ( cell.ColumnId > endColumnId ) ) || ( ( isInsertingCell ) && ( cell.ColumnId >= startColumnId ) ) )
        {
          //Don't change left and right boundaries
          if( ( parentHyperlinkRange.StartingElement.RowId < startRowId ) || ( parentHyperlinkRange.EndingElement.RowId > endRowId ) )
          {
            // A range that reaches rows outside the shifted block can't be shifted as a whole, so
            // it is collapsed to its starting cell.
            parentHyperlinkRange.EndingElement = parentHyperlinkRange.StartingElement;
          }
        }
      }
    }

    internal void UpdateRemovedOrInsertedCellFromRows( Cell cell, int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertingCell )
    {
      if( cell == null )
        return;

      CellRange parentHyperlinkRange = cell.ParentRanges.FirstOrDefault( range => ( ( range.ParentWorksheetElement is Hyperlink ) && ( range.Elements.Contains( cell ) ) ) );

      if( parentHyperlinkRange != null )
      {
        // Same test as the column version but on rows: cells below the removed block, or at or
        // below the insertion row.
        if( ( ( !isInsertingCell ) && ( cell.RowId > endRowId ) ) || ( ( isInsertingCell ) && ( cell.RowId >= startRowId ) ) )
        {
          //Don't change top and bottom boundaries
          if( ( parentHyperlinkRange.StartingElement.ColumnId < startColumnId ) || ( parentHyperlinkRange.EndingElement.ColumnId > endColumnId ) )
          {
            // A range reaching columns outside the shifted block is collapsed to its starting
            // cell.
            parentHyperlinkRange.EndingElement = parentHyperlinkRange.StartingElement;
          }
        }
      }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Builds the relationships part URI by the package convention: "/xl/worksheets/sheet1.xml"
    /// becomes "/xl/worksheets/sheet1.xml.rels", and inserting "/_rels" at the last slash gives
    /// "/xl/worksheets/_rels/sheet1.xml.rels".
    /// </summary>
    private static Dictionary<string, string> GetRelationshipTargets( Workbook workbook, PackagePart worksheetPackagePart )
    {
      //Relationships can be serialized manually, or we can use PackagePart.GetRelationship to fetch the target

      string relationshipFilename = worksheetPackagePart.Uri.OriginalString + ".rels";
      relationshipFilename = relationshipFilename.Insert( relationshipFilename.LastIndexOf( '/' ), "/_rels" );

      PackagePart relationshipPackagePart = workbook.Package.GetPart( new Uri( relationshipFilename, UriKind.Relative ) );
      Dictionary<string, string> relTargets = new Dictionary<string, string>();

      using( var stream = relationshipPackagePart.GetStream() )
      {
        var xmlReader = XmlReader.Create( stream );
        while( xmlReader.Read() )
        {
          if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.Name == "Relationship" ) )
          {
            var relId = xmlReader.GetAttribute( "Id" );
            var relTarget = xmlReader.GetAttribute( "Target" );
            // Dictionary.Add throws on a duplicate Id and on a null Id, so a malformed
            // relationships file fails the whole read.
            relTargets.Add( relId, relTarget );
          }
          if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "Relationships" ) )
            break;
        }
      }

      return relTargets;
    }

    /// <summary>
    /// Silently ignores null so Read and Clone can pass whatever they built.
    /// </summary>
    private void Add( Hyperlink hyperlink )
    {
      if( hyperlink == null )
        return;
      m_hyperlinks.Add( hyperlink );
    }

    private void RemoveCore( Hyperlink hyperlink )
    {
      if( hyperlink == null )
        return;

      // Cleanup runs only when the hyperlink was actually in this list and has a range.
      if( m_hyperlinks.Remove( hyperlink ) && ( hyperlink.CellRange != null ) )
      {
        hyperlink.CellRange.ParentWorksheetElement = null;
        foreach( Cell cell in hyperlink.CellRange.Elements )
        {
          cell.ParentRanges.Remove( hyperlink.CellRange );
        }
        // Resets the top-left cell to the Normal built-in style after the link is gone.
        hyperlink.CellRange.StartingElement.SetBuiltInStyle( BuiltinStyleType.Normal );
      }
    }

    #endregion

    #region IEnumerable implementation

    public IEnumerator<Hyperlink> GetEnumerator()
    {
      return ( ( IEnumerable<Hyperlink> )m_hyperlinks ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion
  }
}
