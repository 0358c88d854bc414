/*
 * Keeps a worksheet's pictures in insertion order and builds them from files or streams. Every
 * file overload opens the file for reading and forwards to the matching stream overload. The
 * anchor depends on the overload: with no cell the picture gets a Coordinate at the origin, with
 * one cell a From position and a size measured from the image, and with two cells a From and To
 * pair and no size. Clone copies each picture onto another worksheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using System.Drawing;

namespace Xceed.Workbooks.NET
{
  public class PictureCollection : WorksheetElement, IEnumerable<Picture>
  {
    private readonly List<Picture> m_picture = new List<Picture>();

    internal PictureCollection( Worksheet worksheet ) : base( worksheet ) { }

    public int Count
    {
      get
      {
        return m_picture.Count;
      }
    }

    public Picture this[ int pictureId ]
    {
      get
      {
        // An index outside 0 to Count - 1 gives null instead of throwing.
        if( ( pictureId >= this.Count ) || ( pictureId < 0 ) )
          return null;

        return this.m_picture.ElementAt( pictureId );
      }
    }

    public Picture Add( string filename, int scale = 100 )
    {
      // The stream is not closed here; the picture keeps it as its image data.
      FileStream stream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return Add( stream, scale );
    }

    public Picture Add( Stream stream, int scale = 100 )
    {
      // Only a negative scale is rejected; 100 keeps the image's natural size.
      if( scale < 0 )
        throw new Exception( "Scale must be over 0." );

      Picture picture = CreatePicture( stream, scale );
      // A Coordinate of 0, 0 with no From or cell anchor makes Write emit an absolute anchor at
      // the sheet's top-left corner.
      picture.Coordinate = new Coordinate( 0, 0 );

      this.m_picture.Add( picture );

      return picture;
    }

    public Picture Add( string filename, int topLeftRowId, int topLeftColumnId, int scale = 100 )
    {
      FileStream stream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return Add( stream, topLeftRowId, topLeftColumnId, scale );
    }

    public Picture Add( string filename, string topLeftCellAddress, int scale = 100 )
    {
      FileStream stream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return Add( stream, topLeftCellAddress, scale );
    }

    public Picture Add( Stream stream, int topLeftRowId, int topLeftColumnId, int scale = 100 )
    {
      if( scale < 0 )
        throw new Exception( "Scale must be over 0." );

      Picture picture = CreatePicture( stream, scale );
      // With only From set and To left null, Write emits a one-cell anchor sized by the extent
      // CreatePicture computed.
      picture.From = new DrawingPosition( topLeftRowId, topLeftColumnId );
      this.m_picture.Add( picture );

      return picture;
    }

    public Picture Add( Stream stream, string topLeftCellAddress, int scale = 100 )
    {
      if( scale < 0 )
        throw new Exception( "Scale must be over 0." );

      CellAddressObject cellAddress = CellAddressObject.Create( topLeftCellAddress );

      if( cellAddress == null )
        throw new Exception( "The cell address you gave is invalid." );

      Picture picture = CreatePicture( stream, scale );
      picture.From = new DrawingPosition( cellAddress.RowId, cellAddress.ColumnId );
      this.m_picture.Add( picture );

      return picture;
    }

    public Picture Add( string filename, int topLeftRowId, int topLeftColumnId, int bottomRightRowId, int bottomRightColumnId )
    {
      FileStream stream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return Add( stream, topLeftRowId, topLeftColumnId, bottomRightRowId, bottomRightColumnId );
    }

    public Picture Add( Stream stream, int topLeftRowId, int topLeftColumnId, int bottomRightRowId, int bottomRightColumnId )
    {
      // The ids are turned into addresses so that the ordering and equality checks of the address
      // overload apply to them too.
      return Add( stream, HelperFunctions.CreateCellAddress( topLeftRowId, topLeftColumnId ), HelperFunctions.CreateCellAddress( bottomRightRowId, bottomRightColumnId ) );
    }

    public Picture Add( string filename, string topLeftCellAddress, string bottomRightCellAddress )
    {
      FileStream stream = new FileStream( filename, FileMode.Open, FileAccess.Read );
      return Add( stream, topLeftCellAddress, bottomRightCellAddress );
    }

    public Picture Add( Stream stream, string topLeftCellAddress, string bottomRightCellAddress )
    {
      CellAddressObject cellAddress = CellAddressObject.Create( topLeftCellAddress );
      CellAddressObject cellAddress2 = CellAddressObject.Create( bottomRightCellAddress );

      if( cellAddress == null || cellAddress2 == null )
        throw new Exception( "The cell address you gave is invalid." );

      // If either coordinate is out of order, the rows and the columns are each put in order
      // separately, so that the first corner is the top-left one.
      if( ( cellAddress.ColumnId >= cellAddress2.ColumnId ) || ( cellAddress.RowId >= cellAddress2.RowId ) )
      {
        // Example: B5 and D2 give the corners B2 and D5, and D5 with B2 gives the same pair.
        CellAddressObject temp = cellAddress;
        cellAddress = CellAddressObject.Create( HelperFunctions.CreateCellAddress( Math.Min( temp.RowId, cellAddress2.RowId ), Math.Min( temp.ColumnId, cellAddress2.ColumnId ) ) );
        cellAddress2 = CellAddressObject.Create( HelperFunctions.CreateCellAddress( Math.Max( temp.RowId, cellAddress2.RowId ), Math.Max( temp.ColumnId, cellAddress2.ColumnId ) ) );
      }

      // Corners sharing a row or a column are rejected after ordering, so B2 with B7 throws.
      if( ( cellAddress.ColumnId == cellAddress2.ColumnId ) || ( cellAddress.RowId == cellAddress2.RowId ) )
        throw new Exception( "The columns or the rows cannot be equal to one another." );

      // Built directly rather than through CreatePicture, so Width and Height stay 0 and Write
      // sizes the picture by its To marker.
      Picture picture = new Picture( this.Worksheet, stream );
      picture.From = new DrawingPosition( cellAddress.RowId, cellAddress.ColumnId );
      picture.To = new DrawingPosition( cellAddress2.RowId, cellAddress2.ColumnId );
      this.m_picture.Add( picture );

      return picture;
    }

    //NOT PART OF PUBLIC API
    internal void Add( Picture picture )
    {
      // Used by Clone below to append a picture that is already built.
      this.m_picture.Add( picture );
    }

    //Clone Methods
    //Not part of the public API
    internal PictureCollection Clone( Worksheet worksheet )
    {
      PictureCollection copy = new PictureCollection( worksheet );

      foreach( Picture pict in this.m_picture )
      {
        // Each picture is cloned against the target worksheet, so its anchor cells belong to that
        // sheet.
        copy.Add( pict.Clone( worksheet ) );
      }

      return copy;
    }

    private Picture CreatePicture( Stream stream, int scale )
    {
      Picture picture = new Picture( this.Worksheet, stream );

      // Image.FromStream can read from the start here because the Picture constructor rewinds the
      // stream after detecting its format.
      var imageTemporary = Image.FromStream( stream );

      // Size in EMU is pixels times 72 / dpi points, times 12700 EMU per point, times scale / 100,
      // then passed to ConvertToMesure for the picture's unit; a 96-pixel width at 96 dpi and
      // scale 100 gives 72 points, 914400 EMU, one inch.
      picture.Width = HelperFunctions.ConvertToMesure( Convert.ToInt32( imageTemporary.Width * ( 72.0f / imageTemporary.HorizontalResolution ) * 12700f * ( scale / 100.0 ) ), picture.DistanceMesureUnit );
      picture.Height = HelperFunctions.ConvertToMesure( Convert.ToInt32( imageTemporary.Height * ( 72.0f / imageTemporary.VerticalResolution ) * 12700f * ( scale / 100.0 ) ), picture.DistanceMesureUnit );

      return picture;
    }
    public IEnumerator<Picture> GetEnumerator()
    {
      // The list is enumerated directly, so adding a picture during a foreach over the collection
      // throws.
      return ( this.m_picture as IEnumerable<Picture> ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
