/*
 * Holds a worksheet's pictures in a dictionary keyed by picture name, and handles adding, finding,
 * removing, cloning and re-anchoring them. Every public Add overload runs ValidateCanModify and
 * builds a Picture from a stream; the file-name overloads only open a read-only FileStream first.
 * A new picture is placed at an absolute origin, anchored to one cell, or stretched across two
 * cells. The internal UpdatePicturesBounds methods take a start index and a signed increment for a
 * band of rows or columns, sometimes limited to a span in the other direction. They compute new
 * corner cells for each anchor type and behavior, then remove any MoveAndResize picture lying
 * wholly inside a deleted band only after the loop ends.
 */
#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
#endregion

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Enumerates as IEnumerable&lt;Picture&gt; over the dictionary's values, so foreach and LINQ
  /// calls on this type see pictures in the dictionary's order, not by Id.
  /// </summary>
  public class PictureCollection : WorksheetElement, IEnumerable<Picture>
  {
    #region Internal Static Fields

    internal static float DefaultImageHorizontalResolution = 96f;
    internal static float DefaultImageVerticalResolution = 96f;

    #endregion

    #region Private Fields

    /// <summary>
    /// The key is the picture's Name when it is inserted. Dictionary.Add throws ArgumentException
    /// on a duplicate, so no two pictures in one collection can share a name. RemoveCore and the
    /// name indexer depend on the key staying equal to Name, which UpdateDictionary keeps true on
    /// rename.
    /// </summary>
    readonly Dictionary<string, Picture> m_pictures = new Dictionary<string, Picture>();

    #endregion

    #region Public Properties

    public int Count
    {
      get
      {
        return m_pictures.Count;
      }
    }

    #endregion

    #region Internal Constructors

    /// <summary>
    /// Binds the collection to its worksheet through the base element; it starts empty and only the
    /// internal Add or the public Add overloads fill it.
    /// </summary>
    internal PictureCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    #endregion

    #region Public Properties
    /// <summary>
    /// Goes by each picture's one-based Id, not by dictionary order: pictureId 0 matches the
    /// picture whose Id is 1, and pictureId 2 matches Id 3. The values are scanned in order and the
    /// first match wins.
    /// </summary>
    public Picture this[ int pictureId ]
    {
      get
      {
        Picture picture = m_pictures.Values.FirstOrDefault( x => x.Id - 1 == pictureId );
        // No match, including any negative input, throws IndexOutOfRangeException rather than
        // returning null, which is unlike the name indexer below.
        if( picture == null )
        {
          throw new IndexOutOfRangeException( "Picture with Id " + pictureId.ToString() + " is out of range." );
        }
        else
        {
          return picture;
        }
      }
    }

    /// <summary>
    /// An unknown name returns null instead of throwing, and Remove(string) checks for that null to
    /// raise its own error. A null name makes TryGetValue throw ArgumentNullException.
    /// </summary>
    public Picture this[ string sourcePictureName ]
    {
      get
      {
        Picture picture;
        if( !m_pictures.TryGetValue( sourcePictureName, out picture ) )
        {
          return null;
        }
        return picture;
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Opens the file read-only and passes the stream to the stream overload. A missing file fails
    /// here, in the FileStream constructor, before the scale or modification checks run.
    /// </summary>
    public Picture Add( string filename, int scale = 100 )
    {
      FileStream fileStream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return this.Add( fileStream, scale );
    }

    /// <summary>
    /// Places the picture at the sheet's top-left by absolute position rather than by a cell
    /// anchor. The size comes from CreatePicture, scaled by the percentage given.
    /// </summary>
    public Picture Add( System.IO.Stream stream, int scale = 100 )
    {
      // Only a negative scale is rejected. Zero passes, and CreatePicture then multiplies by 0/100
      // to give a zero height and width.
      if( scale < 0 )
        throw new Exception( "Scale must be over 0." );

      // The modification check runs before CreatePicture reads the stream, so a failed check
      // leaves the collection unchanged and the stream unread by this method.
      this.ValidateCanModify( null );

      Picture picture = this.CreatePicture( stream, scale );
      // The origin is zero on both axes, in inches.
      picture.AbsolutePosition = new Position( 0, 0, Units.Inch, true );

      // The entry is added only after sizing succeeded, so a decode failure in CreatePicture adds
      // nothing. A name that is already present makes Add throw even though the picture was
      // already built.
      m_pictures.Add( picture.Name, picture );

      return picture;
    }

    /// <summary>
    /// File variant of the row/column anchor overload; the stream is opened read-only and passed on
    /// unchanged.
    /// </summary>
    public Picture Add( string filename, int topLeftRowId, int topLeftColumnId, int scale = 100 )
    {
      FileStream fileStream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return this.Add( fileStream, topLeftRowId, topLeftColumnId, scale );
    }

    /// <summary>
    /// File variant of the address anchor overload; it opens the file before any address parsing,
    /// so a missing file is reported before a bad address.
    /// </summary>
    public Picture Add( string filename, string topLeftCellAddress, int scale = 100 )
    {
      FileStream fileStream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return this.Add( fileStream, topLeftCellAddress, scale );
    }

    /// <summary>
    /// Anchors the picture's top-left to a single cell through a one-cell CellRange; width and
    /// height still come from the image's pixels and resolution in CreatePicture.
    /// </summary>
    public Picture Add( System.IO.Stream stream, int topLeftRowId, int topLeftColumnId, int scale = 100 )
    {
      if( scale < 0 )
        throw new Exception( "Scale must be over 0." );

      this.ValidateCanModify( null );

      Picture picture = this.CreatePicture( stream, scale );
      picture.AnchorPosition = new CellRange( this.Worksheet, topLeftRowId, topLeftColumnId );

      m_pictures.Add( picture.Name, picture );

      return picture;
    }

    /// <summary>
    /// Same as the row/column overload, but the anchor cell is given as an address string and
    /// parsed first.
    /// </summary>
    public Picture Add( System.IO.Stream stream, string topLeftCellAddress, int scale = 100 )
    {
      if( scale < 0 )
        throw new Exception( "Scale must be over 0." );

      this.ValidateCanModify( null );

      // Parsing happens after the modification check but before the stream is read, so an address
      // that CreatePicture would never see leaves the stream untouched. This overload throws a
      // plain Exception on a bad address, whereas the two-address overload throws
      // InvalidDataException.
      var addresseObject = CellAddressObject.Create( topLeftCellAddress );
      if( addresseObject == null )
        throw new Exception( "The cell address " + topLeftCellAddress + " for picture is invalid." );

      Picture picture = this.CreatePicture( stream, scale );
      picture.AnchorPosition = new CellRange( this.Worksheet, addresseObject.RowId, addresseObject.ColumnId );

      m_pictures.Add( picture.Name, picture );

      return picture;
    }

    /// <summary>
    /// File variant of the four-index overload; there is no scale parameter on any two-corner path.
    /// </summary>
    public Picture Add( string filename, int topLeftRowId, int topLeftColumnId, int bottomRightRowId, int bottomRightColumnId )
    {
      var fileStream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return this.Add( fileStream, topLeftRowId, topLeftColumnId, bottomRightRowId, bottomRightColumnId );
    }

    /// <summary>
    /// Turns both numeric corners into address strings and sends them through the two-address
    /// overload, so numeric and string corners share one parsing and checking path. The conversion
    /// runs before ValidateCanModify, which happens in the called overload.
    /// </summary>
    public Picture Add( System.IO.Stream stream, int topLeftRowId, int topLeftColumnId, int bottomRightRowId, int bottomRightColumnId )
    {
      var topLeftCellAddress = HelperFunctions.CreateCellAddress( topLeftRowId, topLeftColumnId );
      var bottomRightCellAddress = HelperFunctions.CreateCellAddress( bottomRightRowId, bottomRightColumnId );

      return this.Add( stream, topLeftCellAddress, bottomRightCellAddress );
    }

    public Picture Add( string filename, string topLeftCellAddress, string bottomRightCellAddress )
    {
      var fileStream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return this.Add( fileStream, topLeftCellAddress, bottomRightCellAddress );
    }

    /// <summary>
    /// Anchors the picture across two cells; the modification check comes first, then both
    /// addresses are parsed, and each failure throws InvalidDataException naming the bad address.
    /// </summary>
    public Picture Add( System.IO.Stream stream, string topLeftCellAddress, string bottomRightCellAddress )
    {
      this.ValidateCanModify( null );

      var topLeftCellAddressObject = CellAddressObject.Create( topLeftCellAddress );
      if( topLeftCellAddressObject == null )
        throw new System.IO.InvalidDataException( "The cell address " + topLeftCellAddress + " for picture is invalid." );

      var bottomRightCellAddressObject = CellAddressObject.Create( bottomRightCellAddress );
      if( bottomRightCellAddressObject == null )
        throw new System.IO.InvalidDataException( "The cell address " + bottomRightCellAddress + " for picture is invalid." );

      var worksheet = this.Worksheet;

      // Built directly rather than through CreatePicture, so no image is decoded and
      // SetHeightAndWidth is not called on this path. No size is derived from pixel dimensions
      // here.
      var picture = new Picture( worksheet, stream, true );
      // Both corners go into one CellRange exactly as parsed; nothing here checks how the top-left
      // and bottom-right cells are ordered.
      picture.AnchorPosition = new CellRange( worksheet, topLeftCellAddressObject.RowId, topLeftCellAddressObject.ColumnId, bottomRightCellAddressObject.RowId, bottomRightCellAddressObject.ColumnId );


      m_pictures.Add( picture.Name, picture );

      return picture;
    }

    /// <summary>
    /// Tests by name only, through the dictionary key; a null name makes TryGetValue throw
    /// ArgumentNullException.
    /// </summary>
    public bool Contains( string sourcePictureName )
    {
      Picture picture;
      return m_pictures.TryGetValue( sourcePictureName, out picture );
    }

    /// <summary>
    /// Despite its name, pictureIndex is matched as Id minus one by the int indexer. That indexer
    /// throws IndexOutOfRangeException when no picture matches, so RemoveCore always receives a
    /// picture from here.
    /// </summary>
    public void RemoveAt( int pictureIndex )
    {
      this.ValidateCanModify( null );

      var picture = this[ pictureIndex ];

      this.RemoveCore( picture );
    }

    /// <summary>
    /// An unknown name reaches the null check below because the name indexer returns null rather
    /// than throwing.
    /// </summary>
    public void Remove( string pictureName )
    {

      this.ValidateCanModify( null );

      var picture = this[ pictureName ];
      if( picture == null )
        throw new System.IO.InvalidDataException( "Can't find picture with name " + pictureName + "." );

      this.RemoveCore( picture );
    }

    /// <summary>
    /// Checks membership of the picture object itself, then removes it by its current Name in
    /// RemoveCore.
    /// </summary>
    public void Remove( Picture picture )
    {
      this.ValidateCanModify( null );

      if( !this.Contains( picture ) )
        throw new System.IO.InvalidDataException( "Can't find picture with name " + picture.Name + "." );

      this.RemoveCore( picture );
    }

    #endregion Public Methodes

    #region Internal Methods

    /// <summary>
    /// Inserts with no ValidateCanModify, scale handling or anchoring; Clone uses it for copies
    /// that already carry their own anchors. A duplicate name still throws from Dictionary.Add.
    /// </summary>
    internal void Add( Picture picture )
    {
      m_pictures.Add( picture.Name, picture );
    }

    /// <summary>
    /// Builds a new collection owned by the target worksheet and fills it with each picture's Clone
    /// for that worksheet. Keys come from the clones' names, and the source collection is not
    /// modified.
    /// </summary>
    internal PictureCollection Clone( Worksheet worksheet )
    {
      var picturesCollection = new PictureCollection( worksheet );

      foreach( var picture in m_pictures )
      {
        picturesCollection.Add( picture.Value.Clone( worksheet ) );
      }

      return picturesCollection;
    }

    /// <summary>
    /// Re-keys an entry after a rename: the old key is dropped and newPicture is stored under
    /// newName. A null oldName, or one not in the dictionary, does nothing.
    /// </summary>
    internal void UpdateDictionary( string oldName, string newName, Picture newPicture )
    {
      if( oldName != null )
      {
        if( m_pictures.ContainsKey( oldName ) )
        {
          m_pictures.Remove( oldName );
          // If newName is already in use, this Add throws after the old entry has already been
          // removed, so the picture is then missing from the dictionary.
          m_pictures.Add( newName, newPicture );
        }
      }
    }

    /// <summary>
    /// Adjusts anchors when a band of whole rows is deleted. The band runs from startRowId to
    /// startRowId - rowIncrement - 1, so startRowId 5 with rowIncrement -3 gives rows 5 to 7. Each
    /// two-cell branch starts from the current corners, replaces those that the rule moves, and
    /// applies the result at the end of the iteration.
    /// </summary>
    internal void UpdatePicturesBoundsForRowDeletion( int startRowId, int rowIncrement )
    {
      // Removal waits until after the loop, because removing from m_pictures while enumerating its
      // Values would make the enumerator throw InvalidOperationException.
      var picturesToDelete = new List<Picture>();

      foreach( var picture in this )
      {
        if( picture.AnchorType == Anchor.TwoCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;

          var newStartingElement = anchorPosition.StartingElement;
          var newEndingElement = anchorPosition.EndingElement;

          // The end row minus the start row, used to keep the height fixed when the start moves. A
          // picture on rows 4 to 6 gives 2.
          var numberOfRowSpanned = anchorPosition.EndingElement.RowId - anchorPosition.StartingElement.RowId;

          if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.NoMoveAndNoResize )
          {
            if( picture.AnchorPosition.StartingElement.RowId >= startRowId )
            {
              // A start at or after startRowId is shifted by minus rowIncrement: with rowIncrement
              // -3, row 10 becomes 13, and the end follows at the same span. Math.Min caps both at
              // Row.MaxRowCount - 1, the last valid row index.
              newStartingElement = this.Worksheet.Cells[ Math.Min( Row.MaxRowCount - 1, anchorPosition.StartingElement.RowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];
              newEndingElement = this.Worksheet.Cells[ Math.Min( Row.MaxRowCount - 1, newStartingElement.RowId + numberOfRowSpanned ), anchorPosition.EndingElement.ColumnId ];
            }
            else if( picture.AnchorPosition.StartingElement.RowId < startRowId && picture.AnchorPosition.EndingElement.RowId >= startRowId )
            {
              // For a picture that starts above startRowId and ends at or below it, the start
              // stays and only the end is shifted by minus rowIncrement.
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId - rowIncrement, anchorPosition.EndingElement.ColumnId ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndNoResize )
          {
            // Only a start inside the band moves this picture, using the first row past the band
            // as its new start.
            if( picture.AnchorPosition.StartingElement.RowId >= startRowId && picture.AnchorPosition.StartingElement.RowId <= startRowId - rowIncrement - 1 )
            {
              // The new start row is startRowId - rowIncrement, which is row 8 for a band of 5 to
              // 7. The end is placed at the new start plus the saved span, so the height is kept.
              newStartingElement = this.Worksheet.Cells[ Math.Min( Row.MaxRowCount - 1, startRowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];
              newEndingElement = this.Worksheet.Cells[ Math.Min( Row.MaxRowCount - 1, newStartingElement.RowId + numberOfRowSpanned ), anchorPosition.EndingElement.ColumnId ];
            }
            else if( picture.AnchorPosition.StartingElement.RowId < startRowId && picture.AnchorPosition.EndingElement.RowId >= startRowId )
            {
              // A picture straddling startRowId from above keeps its start, and its end shifts by
              // minus rowIncrement, capped at the last row.
              newEndingElement = this.Worksheet.Cells[ Math.Min( Row.MaxRowCount - 1, picture.AnchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndResize )
          {
            // A move-and-resize picture whose start is at or after startRowId and whose end is
            // at or before the band's last row is queued for removal, not adjusted.
            if( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= startRowId - rowIncrement - 1 )
            {
              picturesToDelete.Add( picture );
            }
            else if( picture.AnchorPosition.StartingElement.RowId >= startRowId && picture.AnchorPosition.StartingElement.RowId <= startRowId - rowIncrement - 1 )
            {
              // The start lies in the band, and the end lies past it, since the branch above
              // caught every end inside the band. Only the start moves, to the first row after the
              // band, so the picture is shortened.
              newStartingElement = this.Worksheet.Cells[ Math.Min( Row.MaxRowCount - 1, startRowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];
            }

            // If the end falls inside the band, the end snaps to the row before
            // startRowId. Math.Max keeps it at row 0 when startRowId is 0.
            if( picture.AnchorPosition.EndingElement.RowId >= startRowId && picture.AnchorPosition.EndingElement.RowId <= startRowId - rowIncrement - 1 )
            {
              newEndingElement = this.Worksheet.Cells[ Math.Max( 0, startRowId - 1 ), anchorPosition.EndingElement.ColumnId ];
            }
          }

          // Applies the candidates, which may equal the current corners; SetStartingEndingElement
          // returns at once when all four coordinates match.
          this.SetStartingEndingElement( anchorPosition, newStartingElement, newEndingElement );
        }
        else if( picture.AnchorType == Anchor.OneCellAnchor )
        {
          // A one-cell anchor moves only when its cell is inside the band. It then goes to the
          // first row past the band in the same column, and both corners are given that single
          // cell.
          var anchorPosition = picture.AnchorPosition;

          if( picture.AnchorPosition.StartingElement.RowId >= startRowId && picture.AnchorPosition.StartingElement.RowId <= startRowId - rowIncrement - 1 )
          {
            var newStartingAndEndingElement = this.Worksheet.Cells[ Math.Min( Row.MaxRowCount - 1, startRowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];

            this.SetStartingEndingElement( anchorPosition, newStartingAndEndingElement, newStartingAndEndingElement );
          }
        }
      }

      // The MoveAndResize pictures queued above are dropped here through RemoveCore, which also
      // detaches their anchor ranges from their cells.
      foreach( var pictureToDelete in picturesToDelete )
      {
        this.RemoveCore( pictureToDelete );
      }
    }

    /// <summary>
    /// Column counterpart of the row-deletion method. The band runs from startColumnId to
    /// startColumnId - columnIncrement - 1, so startColumnId 2 with columnIncrement -2 gives
    /// columns 2 and 3, and Column.MaxColumnCount - 1 is the cap. Rows are never changed here.
    /// </summary>
    internal void UpdatePicturesBoundsForColumnDeletion( int startColumnId, int columnIncrement )
    {
      var picturesToDelete = new List<Picture>();

      foreach( var picture in this )
      {
        if( picture.AnchorType == Anchor.TwoCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;

          var newStartingElement = anchorPosition.StartingElement;
          var newEndingElement = anchorPosition.EndingElement;

          // The end column minus the start column, used to keep the width fixed; columns 3 to 7
          // give 4.
          var numberOfColumnSpanned = anchorPosition.EndingElement.ColumnId - anchorPosition.StartingElement.ColumnId;

          if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.NoMoveAndNoResize )
          {
            if( picture.AnchorPosition.StartingElement.ColumnId >= startColumnId )
            {
              // A start column at or after startColumnId shifts by minus columnIncrement, and the
              // end follows at the same span, with both capped at the last column.
              newStartingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, Math.Min( Column.MaxColumnCount - 1, anchorPosition.StartingElement.ColumnId - columnIncrement ) ];
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Math.Min( Column.MaxColumnCount - 1, newStartingElement.ColumnId + numberOfColumnSpanned ) ];
            }
            else if( picture.AnchorPosition.StartingElement.ColumnId < startColumnId && picture.AnchorPosition.EndingElement.ColumnId >= startColumnId )
            {
              // A picture that straddles startColumnId from the left keeps its start column, and
              // only its end column shifts.
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, anchorPosition.EndingElement.ColumnId - columnIncrement ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndNoResize )
          {
            // Only a start column inside the band moves this picture: it goes to the first column
            // past the band, and the end follows so the width is kept.
            if( picture.AnchorPosition.StartingElement.ColumnId >= startColumnId && picture.AnchorPosition.StartingElement.ColumnId <= startColumnId - columnIncrement - 1 )
            {
              newStartingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, Math.Min( Column.MaxColumnCount - 1, startColumnId - columnIncrement ) ];
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Math.Min( Column.MaxColumnCount - 1, newStartingElement.ColumnId + numberOfColumnSpanned ) ];
            }
            else if( picture.AnchorPosition.StartingElement.ColumnId < startColumnId && picture.AnchorPosition.EndingElement.ColumnId >= startColumnId )
            {
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Math.Min( Column.MaxColumnCount - 1, picture.AnchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndResize )
          {
            // A MoveAndResize picture whose start column and end column both lie inside the band
            // is queued for removal instead.
            if( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= startColumnId - columnIncrement - 1 )
            {
              picturesToDelete.Add( picture );
            }
            else if( picture.AnchorPosition.StartingElement.ColumnId >= startColumnId && picture.AnchorPosition.StartingElement.ColumnId <= startColumnId - columnIncrement - 1 )
            {
              // The start column is in the band and the end column is past it, so only the start
              // moves, to the first column after the band, and the picture narrows.
              newStartingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, Math.Min( Column.MaxColumnCount - 1, startColumnId - columnIncrement ) ];
            }

            // If the end falls inside the band, the end snaps to the column
            // before startColumnId, never below column 0.
            if( picture.AnchorPosition.EndingElement.ColumnId >= startColumnId && picture.AnchorPosition.EndingElement.ColumnId <= startColumnId - columnIncrement - 1 )
            {
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Math.Max( 0, startColumnId - 1 ) ];
            }
          }

          // The whole row band and column band logic ends in this one call, which returns at once
          // when no coordinate changed.
          this.SetStartingEndingElement( anchorPosition, newStartingElement, newEndingElement );
        }
        else if( picture.AnchorType == Anchor.OneCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;

          if( picture.AnchorPosition.StartingElement.ColumnId >= startColumnId && picture.AnchorPosition.StartingElement.ColumnId <= startColumnId - columnIncrement - 1 )
          {
            // A one-cell anchor inside the band jumps to the first column past it, keeping its
            // row.
            var newStartingAndEndingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, Math.Min( Column.MaxColumnCount - 1, startColumnId - columnIncrement ) ];
            this.SetStartingEndingElement( picture.AnchorPosition, newStartingAndEndingElement, newStartingAndEndingElement );
          }
        }
      }

      // Deferred for the same reason as in the row method: m_pictures cannot change while it is
      // being enumerated.
      foreach( var pictureToDelete in picturesToDelete )
      {
        this.RemoveCore( pictureToDelete );
      }
    }

    /// <summary>
    /// Adjusts anchors after rows are inserted at startRowId. Only two-cell anchors with
    /// NoMoveAndNoResize, or with MoveAndNoResize straddling startRowId, change; one-cell anchors
    /// and MoveAndResize pictures keep their corners.
    /// </summary>
    internal void UpdatePicturesBoundsForRowInsertion( int startRowId, int rowIncrement )
    {
      foreach( var picture in this )
      {
        if( picture.AnchorType == Anchor.TwoCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;
          var newStartingElement = anchorPosition.StartingElement;
          var newEndingElement = anchorPosition.EndingElement;

          if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.NoMoveAndNoResize )
          {
            // The end test is strict but the start test below is not, so an end row exactly at
            // startRowId stays. With startRowId 5 and rowIncrement 2, rows 4 to 8 become rows 4 to
            // 6.
            if( anchorPosition.EndingElement.RowId > startRowId )
            {
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId - rowIncrement, anchorPosition.EndingElement.ColumnId ];
            }

            if( anchorPosition.StartingElement.RowId >= startRowId )
            {
              // The shifted start row goes through Row.GetRowId, while the end row above is used
              // as computed.
              newStartingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.StartingElement.RowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndNoResize && ( anchorPosition.StartingElement.RowId < startRowId && anchorPosition.EndingElement.RowId >= startRowId ) )
          {
            {
              // Changed only when the picture starts above startRowId and ends at or below it. The
              // start stays, and the end shifts by minus rowIncrement through Row.GetRowId.
              newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
          }

          this.SetStartingEndingElement( anchorPosition, newStartingElement, newEndingElement );
        }
      }
    }

    /// <summary>
    /// Column counterpart of row insertion. Here both corner tests for NoMoveAndNoResize are
    /// strict, so a corner exactly on startColumnId stays put, and no Column.GetColumnId call wraps
    /// the results.
    /// </summary>
    internal void UpdatePicturesBoundsForColumnInsertion( int startColumnId, int columnIncrement )
    {
      foreach( var picture in this )
      {
        if( picture.AnchorType == Anchor.TwoCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;
          var newStartingElement = anchorPosition.StartingElement;
          var newEndingElement = anchorPosition.EndingElement;

          if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.NoMoveAndNoResize )
          {
            if( anchorPosition.EndingElement.ColumnId > startColumnId )
            {
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, anchorPosition.EndingElement.ColumnId - columnIncrement ];
            }

            if( anchorPosition.StartingElement.ColumnId > startColumnId )
            {
              newStartingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, anchorPosition.StartingElement.ColumnId - columnIncrement ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndNoResize && ( anchorPosition.StartingElement.ColumnId < startColumnId && anchorPosition.EndingElement.ColumnId >= startColumnId ) )
          {
            {
              // A MoveAndNoResize picture straddling startColumnId keeps its start column, and
              // only its end column shifts by minus columnIncrement.
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, anchorPosition.EndingElement.ColumnId - columnIncrement ];
            }
          }

          this.SetStartingEndingElement( anchorPosition, newStartingElement, newEndingElement );
        }
      }
    }

    /// <summary>
    /// Handles deletion of cells in rows from startRowId, limited to columns startColumnId through
    /// endColumnId. Each corner is therefore tested against that column span as well as the row
    /// band, and a corner whose column is outside the span keeps its row. The results are written
    /// straight into the range's fields at the end, not through SetStartingEndingElement.
    /// </summary>
    internal void UpdatePicturesBoundsBeforeRowCellDeletion( int startRowId, int rowIncrement, int startColumnId, int endColumnId )
    {
      var picturesToDelete = new List<Picture>();

      foreach( var picture in this )
      {
        if( picture.AnchorType == Anchor.TwoCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;

          var newStartingElement = anchorPosition.StartingElement;
          var newEndingElement = anchorPosition.EndingElement;

          // The row count includes both ends, unlike in the whole-row method: rows 5 to 7 give 3.
          var numberOfRowSpanned = anchorPosition.EndingElement.RowId - anchorPosition.StartingElement.RowId + 1;

          if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.NoMoveAndNoResize )
          {
            // For NoMoveAndNoResize, each corner is tested on its own and shifted by minus
            // rowIncrement when it is at or after startRowId and its column is within the span.
            if( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= endColumnId )
            {
              newStartingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.StartingElement.RowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];
            }

            if( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId )
            {
              newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndNoResize )
          {
            // Start below the band: the end moves only when its column and the start's column fall
            // on different sides of the span. It moves by plus rowIncrement when the start column
            // is inside the span, and by minus rowIncrement in the reverse case; with rowIncrement
            // -2, an end at row 12 becomes 10 or 14.
            if( anchorPosition.StartingElement.RowId > startRowId - rowIncrement - 1 )
            {
              if( ( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= endColumnId ) &&
                 ( ( anchorPosition.EndingElement.ColumnId < startColumnId || anchorPosition.EndingElement.ColumnId > endColumnId ) ) )
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId + rowIncrement ), anchorPosition.EndingElement.ColumnId ];
              else if( ( ( anchorPosition.StartingElement.ColumnId < startColumnId || ( anchorPosition.StartingElement.ColumnId > endColumnId ) ) ) && ( ( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId ) ) )
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
            else if( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= startRowId - rowIncrement - 1 )
            {
              // With startRowId 4 and rowIncrement -2 (band 4 to 5), a picture on rows 5 to 7
              // (count 3) gets a new start at row 6. Its end goes to 6 + 3 - 1 = 8 when the end
              // column is in the span, or to 4 + 3 - 1 = 6 when it is not.
              if( ( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= endColumnId ) )
              {
                newStartingElement = this.Worksheet.Cells[ Row.GetRowId( startRowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];

                if( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId )
                  newEndingElement = this.Worksheet.Cells[ Row.GetRowId( startRowId - rowIncrement + numberOfRowSpanned - 1 ), anchorPosition.EndingElement.ColumnId ];
                else
                  newEndingElement = this.Worksheet.Cells[ Row.GetRowId( startRowId + numberOfRowSpanned - 1 ), anchorPosition.EndingElement.ColumnId ];
              }
              else if( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId )
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }

            // This is a separate if, but it cannot overlap the chain above, because that chain
            // needs a start at or after startRowId while this test needs a start above it.
            if( anchorPosition.StartingElement.RowId < startRowId && anchorPosition.EndingElement.RowId >= startRowId && ( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId ) )
            {
              newEndingElement = this.Worksheet.Cells[ Row.GetRowId( picture.AnchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndResize )
          {
            // Queued for removal only when both corner rows lie in the band and both corner
            // columns lie in the span; a picture partly outside the span is adjusted instead.
            if( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= startRowId - rowIncrement - 1 && ( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= endColumnId ) && ( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId ) )
            {
              picturesToDelete.Add( picture );
            }
            else if( anchorPosition.StartingElement.RowId > startRowId - rowIncrement - 1 )
            {
              // Start below the band: same rule as for MoveAndNoResize, moving the end only when
              // the start column and the end column are on opposite sides of the span.
              if( ( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= endColumnId ) && ( ( anchorPosition.EndingElement.ColumnId < startColumnId || anchorPosition.EndingElement.ColumnId > endColumnId ) ) )
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId + rowIncrement ), anchorPosition.EndingElement.ColumnId ];
              else if( ( ( anchorPosition.StartingElement.ColumnId < startColumnId || ( anchorPosition.StartingElement.ColumnId > endColumnId ) ) ) && ( ( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId ) ) )
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
            else if( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= startRowId - rowIncrement - 1 )
            {
              if( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= endColumnId )
              {
                // When the start lies in the band and its column is in the span, the start goes to
                // the first row past the band and the end shifts by plus rowIncrement.
                newStartingElement = this.Worksheet.Cells[ Row.GetRowId( startRowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId + rowIncrement ), anchorPosition.EndingElement.ColumnId ];
              }
              else if( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId )
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
            else if( anchorPosition.StartingElement.RowId < startRowId && anchorPosition.EndingElement.RowId >= startRowId && ( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId ) )
            {
              // For a picture straddling startRowId from above with its end column in the span,
              // the end shifts by minus rowIncrement when the start column is left of
              // startColumnId, and by plus rowIncrement otherwise.
              if( anchorPosition.StartingElement.ColumnId < startColumnId )
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( picture.AnchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
              else
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( picture.AnchorPosition.EndingElement.RowId + rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
          }

          // Writing the fields directly skips the CellRange setters and SetStartingEndingElement's
          // ordering, so both corners change in one step.
          anchorPosition.m_startingElement = newStartingElement;
          anchorPosition.m_endingElement = newEndingElement;
        }
        else if( picture.AnchorType == Anchor.OneCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;

          // A one-cell anchor in the band and column span moves to row startRowId - rowIncrement
          // through Row.GetRowId, and both fields take that single cell.
          if( ( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= endColumnId ) )
          {
            var newStartingAndEndingElement = this.Worksheet.Cells[ Row.GetRowId( startRowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];

            anchorPosition.m_startingElement = newStartingAndEndingElement;
            anchorPosition.m_endingElement = newStartingAndEndingElement;
          }
        }
      }

      // The pictures queued above are removed only now, after the enumeration of m_pictures has
      // finished.
      foreach( var pictureToDelete in picturesToDelete )
      {
        this.RemoveCore( pictureToDelete );
      }
    }

    /// <summary>
    /// Column counterpart of the partial row-cell deletion, with the band starting at startColumnId
    /// and limited to rows startRowId through endRowId. Column ids pass through Column.GetColumnId,
    /// and the corner fields are assigned directly.
    /// </summary>
    internal void UpdatePicturesBoundsForColumnCellDeletion( int startRowId, int endRowId, int startColumnId, int columnIncrement )
    {
      var picturesToDelete = new List<Picture>();

      foreach( var picture in this )
      {
        if( picture.AnchorType == Anchor.TwoCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;

          var newStartingElement = anchorPosition.StartingElement;
          var newEndingElement = anchorPosition.EndingElement;

          // The column count includes both ends: columns 2 to 4 give 3.
          var numberOfColumnSpanned = anchorPosition.EndingElement.ColumnId - anchorPosition.StartingElement.ColumnId + 1;

          if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.NoMoveAndNoResize )
          {
            if( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= endRowId )
            {
              newStartingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, Column.GetColumnId( anchorPosition.StartingElement.ColumnId - columnIncrement ) ];
            }

            if( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId )
            {
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndNoResize )
          {
            // Start column past the band: the end column moves only when the start row and the end
            // row fall on different sides of the row span.
            if( anchorPosition.StartingElement.ColumnId > startColumnId - columnIncrement - 1 )
            {
              if( ( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= endRowId ) &&
                 ( ( anchorPosition.EndingElement.RowId < startRowId || anchorPosition.EndingElement.RowId > endRowId ) ) )
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId + columnIncrement ) ];
              else if( ( ( anchorPosition.StartingElement.RowId < startRowId || ( anchorPosition.StartingElement.RowId > endRowId ) ) ) && ( ( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId ) ) )
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }
            else if( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= startColumnId - columnIncrement - 1 )
            {
              if( ( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= endRowId ) )
              {
                // With startColumnId 3 and columnIncrement -2 (band 3 to 4), a picture on columns
                // 4 to 6 (count 3) starts at column 5. Its end goes to column 7 if its row is in
                // the span, otherwise to column 5.
                newStartingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, Column.GetColumnId( startColumnId - columnIncrement ) ];

                if( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId )
                  newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( startColumnId - columnIncrement + numberOfColumnSpanned - 1 ) ];
                else
                  newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( startColumnId + numberOfColumnSpanned - 1 ) ];
              }
              else if( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId )
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }

            if( anchorPosition.StartingElement.ColumnId < startColumnId && anchorPosition.EndingElement.ColumnId >= startColumnId && ( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId ) )
            {
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( picture.AnchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }
          }
          else if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndResize )
          {
            // Removed only when both corner columns lie in the band and both corner rows lie in
            // the row span.
            if( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= startColumnId - columnIncrement - 1 && ( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= endRowId ) && ( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId ) )
            {
              picturesToDelete.Add( picture );
            }
            else if( anchorPosition.StartingElement.ColumnId > startColumnId - columnIncrement - 1 )
            {
              if( ( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= endRowId ) && ( ( anchorPosition.EndingElement.RowId < startRowId || anchorPosition.EndingElement.RowId > endRowId ) ) )
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId + columnIncrement ) ];
              else if( ( ( anchorPosition.StartingElement.RowId < startRowId || ( anchorPosition.StartingElement.RowId > endRowId ) ) ) && ( ( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId ) ) )
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }
            else if( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= startColumnId - columnIncrement - 1 )
            {
              if( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= endRowId )
              {
                newStartingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, Column.GetColumnId( startColumnId - columnIncrement ) ];
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId + columnIncrement ) ];
              }
              else if( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId )
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }
            else if( anchorPosition.StartingElement.ColumnId < startColumnId && anchorPosition.EndingElement.ColumnId >= startColumnId && ( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId ) )
            {
              // For a picture straddling startColumnId with its end row in the span, a start row
              // above startRowId shifts the end column by minus columnIncrement; otherwise it
              // shifts by plus columnIncrement.
              if( anchorPosition.StartingElement.RowId < startRowId )
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( picture.AnchorPosition.EndingElement.ColumnId - columnIncrement ) ];
              else
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( picture.AnchorPosition.EndingElement.ColumnId + columnIncrement ) ];
            }
          }

          anchorPosition.m_startingElement = newStartingElement;
          anchorPosition.m_endingElement = newEndingElement;
        }
        else if( picture.AnchorType == Anchor.OneCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;

          // A one-cell anchor in the band and row span moves to column startColumnId -
          // columnIncrement, keeping its row.
          if( ( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= endRowId ) )
          {
            var newStartingAndEndingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, Column.GetColumnId( startColumnId - columnIncrement ) ];

            anchorPosition.m_startingElement = newStartingAndEndingElement;
            anchorPosition.m_endingElement = newStartingAndEndingElement;
          }
        }
      }

      foreach( var pictureToDelete in picturesToDelete )
      {
        this.RemoveCore( pictureToDelete );
      }
    }

    /// <summary>
    /// Adjusts two-cell anchors after cells are inserted in rows from startRowId, limited to
    /// columns startColumnId through endColumnId; one-cell anchors are not touched.
    /// NoMoveAndNoResize shifts each corner inside the span at or after startRowId by minus
    /// rowIncrement, and both moving behaviors share the rule below.
    /// </summary>
    internal void UpdatePicturesBoundsAfterRowCellInsertion( int startRowId, int rowIncrement, int startColumnId, int endColumnId )
    {
      foreach( var picture in this )
      {
        if( picture.AnchorType == Anchor.TwoCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;
          var newStartingElement = anchorPosition.StartingElement;
          var newEndingElement = anchorPosition.EndingElement;

          if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.NoMoveAndNoResize )
          {
            if( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId )
            {
              newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }

            if( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= endColumnId )
            {
              newStartingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.StartingElement.RowId - rowIncrement ), anchorPosition.StartingElement.ColumnId ];
            }
          }
          else if( ( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndNoResize || picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndResize ) )
          {
            // Start at or after startRowId: the end moves only when the start column and the end
            // column lie on opposite sides of the span, by plus rowIncrement if the start column
            // is inside it and by minus rowIncrement if the end column is.
            if( anchorPosition.StartingElement.RowId >= startRowId )
            {
              if( ( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.ColumnId <= endColumnId ) &&
                 ( ( anchorPosition.EndingElement.ColumnId < startColumnId || anchorPosition.EndingElement.ColumnId > endColumnId ) ) )
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId + rowIncrement ), anchorPosition.EndingElement.ColumnId ];
              else if( ( ( anchorPosition.StartingElement.ColumnId < startColumnId || ( anchorPosition.StartingElement.ColumnId > endColumnId ) ) ) && ( ( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId ) ) )
                newEndingElement = this.Worksheet.Cells[ Row.GetRowId( anchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
            else if( anchorPosition.StartingElement.RowId < startRowId && anchorPosition.EndingElement.RowId >= startRowId && ( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.ColumnId <= endColumnId ) )
            {
              // A picture straddling startRowId from above with its end column in the span keeps
              // its start, and its end shifts by minus rowIncrement.
              newEndingElement = this.Worksheet.Cells[ Row.GetRowId( picture.AnchorPosition.EndingElement.RowId - rowIncrement ), anchorPosition.EndingElement.ColumnId ];
            }
          }

          this.SetStartingEndingElement( anchorPosition, newStartingElement, newEndingElement );
        }
      }
    }

    /// <summary>
    /// Column counterpart of the row-cell insertion, limited to rows startRowId through endRowId.
    /// Column ids go through Column.GetColumnId, and the results are applied through
    /// SetStartingEndingElement.
    /// </summary>
    internal void UpdatePicturesBoundsAfterColumnCellInsertion( int startRowId, int endRowId, int startColumnId, int columnIncrement )
    {
      foreach( var picture in this )
      {
        if( picture.AnchorType == Anchor.TwoCellAnchor )
        {
          var anchorPosition = picture.AnchorPosition;
          var newStartingElement = anchorPosition.StartingElement;
          var newEndingElement = anchorPosition.EndingElement;

          if( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.NoMoveAndNoResize )
          {
            if( anchorPosition.EndingElement.ColumnId >= startColumnId && anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId )
            {
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }

            if( anchorPosition.StartingElement.ColumnId >= startColumnId && anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= endRowId )
            {
              newStartingElement = this.Worksheet.Cells[ anchorPosition.StartingElement.RowId, Column.GetColumnId( anchorPosition.StartingElement.ColumnId - columnIncrement ) ];
            }
          }
          else if( ( picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndNoResize || picture.TwoCellAnchorBehavior == TwoCellAnchorBehavior.MoveAndResize ) )
          {
            // Start column at or after startColumnId: the end column moves only when the start row
            // and the end row are on opposite sides of the row span.
            if( anchorPosition.StartingElement.ColumnId >= startColumnId )
            {
              if( ( anchorPosition.StartingElement.RowId >= startRowId && anchorPosition.StartingElement.RowId <= endRowId ) &&
                 ( ( anchorPosition.EndingElement.RowId < startRowId || anchorPosition.EndingElement.RowId > endRowId ) ) )
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId + columnIncrement ) ];
              else if( ( ( anchorPosition.StartingElement.RowId < startRowId || ( anchorPosition.StartingElement.RowId > endRowId ) ) ) && ( ( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId ) ) )
                newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( anchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }
            else if( anchorPosition.StartingElement.ColumnId < startColumnId && anchorPosition.EndingElement.ColumnId >= startColumnId && ( anchorPosition.EndingElement.RowId >= startRowId && anchorPosition.EndingElement.RowId <= endRowId ) )
            {
              newEndingElement = this.Worksheet.Cells[ anchorPosition.EndingElement.RowId, Column.GetColumnId( picture.AnchorPosition.EndingElement.ColumnId - columnIncrement ) ];
            }
          }

          this.SetStartingEndingElement( anchorPosition, newStartingElement, newEndingElement );
        }
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Constructs the picture from the stream, then decodes the same stream as an image to read its
    /// pixel size and dots per inch.
    /// </summary>
    Picture CreatePicture( System.IO.Stream stream, int scale )
    {
      var picture = new Picture( this.Worksheet, stream, true );

      var image = Xceed.Drawing.Image.FromStream( stream );
      float horizontalResolution = image.HorizontalResolution;
      float verticalResolution = image.VerticalResolution;
      // Pixels times 72 divided by the resolution give points, and 12700 EMUs per point turn that
      // into Open XML units before the scale is applied. At 96 dpi, a 200-pixel width at scale 100
      // gives 200 * 0.75 * 12700 = 1,905,000, and scale 50 gives 952,500. Height is passed first;
      // Convert.ToInt32 rounds the float and throws OverflowException past the int range.
      picture.SetHeightAndWidth( System.Convert.ToInt32( image.Height * ( 72.0f / verticalResolution ) * 12700 * ( scale / 100f ) ),
                                 System.Convert.ToInt32( image.Width * ( 72.0f / horizontalResolution ) * 12700 * ( scale / 100f ) ) );

      return picture;
    }

    /// <summary>
    /// A null picture is ignored, which lets the deletion loops pass entries without a check.
    /// </summary>
    void RemoveCore( Picture picture )
    {
      if( picture == null )
        return;

      // Detaching first clears the range's ParentWorksheetElement and removes the range from every
      // cell's ParentRanges, so those cells no longer refer to the removed picture's anchor.
      if( picture.AnchorPosition != null )
      {
        picture.AnchorPosition.ParentWorksheetElement = null;
        foreach( var cell in picture.AnchorPosition.Elements )
        {
          cell.ParentRanges.Remove( picture.AnchorPosition );
        }
      }

      // Removes the entry by the picture's current Name, which only finds it if UpdateDictionary
      // re-keyed the entry after any rename.
      m_pictures.Remove( picture.Name );
    }

    /// <summary>
    /// Moves both corners of an anchor range and returns early when all four coordinates are
    /// already equal.
    /// </summary>
    void SetStartingEndingElement( CellRange anchorPosition, Cell newStartingElement, Cell newEndingElement )
    {
      if( anchorPosition.StartingElement.RowId == newStartingElement.RowId
         && anchorPosition.StartingElement.ColumnId == newStartingElement.ColumnId
         && anchorPosition.EndingElement.RowId == newEndingElement.RowId
         && anchorPosition.EndingElement.ColumnId == newEndingElement.ColumnId )
        return;

      // When the new start lies above or left of the old one, the start is set first; otherwise
      // the end is set first. For two corners shifting the same way this keeps the start from
      // passing the end in between: rows 5 to 7 moving to 8 to 10 set the end to 10 first, so the
      // range goes through 5 to 10 rather than 8 to 7.
      if( newStartingElement.RowId < anchorPosition.StartingElement.RowId || newStartingElement.ColumnId < anchorPosition.StartingElement.ColumnId )
      {
        anchorPosition.StartingElement = newStartingElement;
        anchorPosition.EndingElement = newEndingElement;
      }
      else
      {
        anchorPosition.EndingElement = newEndingElement;
        anchorPosition.StartingElement = newStartingElement;
      }
    }
    #endregion

    #region IEnumerable<Picture> Members

    /// <summary>
    /// Returns the dictionary's value enumerator directly, so adding or removing a picture during a
    /// foreach makes the next MoveNext throw InvalidOperationException.
    /// </summary>
    public IEnumerator<Picture> GetEnumerator()
    {
      return m_pictures.Values.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    /// <summary>
    /// The non-generic form forwards to the generic enumerator, so both give the same order.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion
  }
}
