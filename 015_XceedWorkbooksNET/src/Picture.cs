using System;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using System.Drawing.Imaging;
using System.Linq;
using System.Drawing;

namespace Xceed.Workbooks.NET
{
  // § MS-XLSX : Part 4 : 5.7.1.69 : 5.7.2.40 
  // § MS-XLSX : Part 4 : 5.7 DrawingML - SpreadsheetDrawing : 5.7.2.35 (CT_Picture)
  public class Picture : WorksheetElement
  {
    private float m_width;
    private float m_height;
    private CellRange m_anchorPosition;
    private Position m_absolutePosition;
    private Anchor m_anchorType = Anchor.TwoCellAnchor;

    //Constructors
    /// <summary> Initializes a new instance of the <see cref="Picture"/> class from a ImageData. </summary>
    internal Picture( Worksheet worksheet, Stream stream = null, bool createName = true )
      : base( worksheet )
    {
      // Locks and client data always exist, so Write and Clone can dereference them without null
      // checks.
      PictureLocks = new PictureLocks();
      DrawingClientData = new DrawingClientData();

      Edit = EditType.None;
      DistanceMesureUnit = Units.Inch;

      if( createName )
      {
        // The counter is incremented after its value is read, and the same number becomes both the
        // cNvPr id and the "PictureN" name.
        Id = Workbook.PictureCounter++;
        CreateName( Id );
      }

      if( stream != null )
      {
        // The stream is rewound before decoding; it is kept and rewritten later into the image
        // part.
        stream.Position = 0;
        this.Stream = stream;
        Image temp = Image.FromStream( stream );
        this.Format = FormatForStream( temp );
        // Rewound again for the callers that measure the image.
        stream.Position = 0;
      }
    }

    /// <summary>
    /// The cells the picture is anchored to: one cell for a one-cell anchor, two corners for a
    /// two-cell anchor. Setting it anchors the picture to cells.
    /// </summary>
    public CellRange AnchorPosition
    {
      get
      {
        return m_anchorPosition;
      }
      set
      {
        if( m_anchorPosition != null )
        {
          m_anchorPosition.ParentWorksheetElement = null;
          foreach( var cell in m_anchorPosition.Elements )
            cell.ParentRanges.RemoveAll( range => object.ReferenceEquals( range, m_anchorPosition ) );
        }

        m_anchorPosition = value;
        if( value != null )
        {
          value.ParentWorksheetElement = this;
          HelperFunctions.BindToCells( value );
          m_absolutePosition = null;
          m_anchorType = ( value.StartingElement == value.EndingElement ) ? Anchor.OneCellAnchor : Anchor.TwoCellAnchor;
        }
      }
    }

    /// <summary>
    /// The position on the sheet of a picture anchored to no cell. Setting it makes the anchor
    /// absolute.
    /// </summary>
    public Position AbsolutePosition
    {
      get
      {
        return m_absolutePosition;
      }
      set
      {
        if( value != null )
        {
          this.AnchorPosition = null;
          m_anchorType = Anchor.AbsoluteAnchor;
        }
        m_absolutePosition = value;
      }
    }

    public Anchor AnchorType
    {
      get
      {
        return m_anchorType;
      }
    }

    /// <summary>
    /// How a two-cell anchored picture follows its cells; stored as the editAs value (twoCell by
    /// default, which moves and resizes).
    /// </summary>
    public TwoCellAnchorBehavior TwoCellAnchorBehavior
    {
      get
      {
        switch( this.Edit )
        {
          case EditType.OneCell:
            return TwoCellAnchorBehavior.MoveAndNoResize;
          case EditType.Absolute:
            return TwoCellAnchorBehavior.NoMoveAndNoResize;
          default:
            return TwoCellAnchorBehavior.MoveAndResize;
        }
      }
      set
      {
        this.ValidateCanModify();
        this.Edit = ( value == TwoCellAnchorBehavior.MoveAndNoResize ) ? EditType.OneCell
                  : ( value == TwoCellAnchorBehavior.NoMoveAndNoResize ) ? EditType.Absolute
                  : EditType.None;
      }
    }

    /// <summary>
    /// The target of the image (or chart) relationship of a picture read from a drawing part,
    /// relative to that part.
    /// </summary>
    internal string UriString
    {
      get;
      set;
    }

    /// <summary>
    /// True for an anchor that holds a graphic frame (a chart) rather than a picture.
    /// </summary>
    internal bool HasGraphicFrame
    {
      get;
      private set;
    }

    /// <summary>
    /// The id of the chart relationship that the graphic frame read from a drawing part refers to.
    /// </summary>
    internal string ChartRelationshipId
    {
      get;
      private set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.2 
    // This object store all the client data for the drawing.
    public DrawingClientData DrawingClientData
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7 DrawingML - SpreadsheetDrawing : 5.7.2.12 
    // This object store all the locks for the picture.
    public PictureLocks PictureLocks
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7 DrawingML - SpreadsheetDrawing : 5.7.2.35 (CT_Picture)
    // MS-OI29500 : 2.1.1547 : c:descr 
    // This element specifies the alternative text for each shape. 
    // xsd:string - Inline String     
    public string Description
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.22 
    // This element stores the position in the spreadsheet of the upper-left corner of the drawing object.
    internal DrawingPosition From
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.25 
    // This element stores the position in the spreadsheet of the lower-right corner of the drawing object.
    internal DrawingPosition To
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7.3.1 
    // This specifies the absolute position where this picture should be placed on the work sheet expressed as X and Y coordinates in EMU.
    internal Coordinate Coordinate
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.25 
    // This element contains the height and width relative to the top left corner of the source image.
    // The Width expressed in unit.
    internal float Width
    {
      get
      {
        return m_width;
      }

      set
      {
        // The limit is converted into the current unit, so it depends on DistanceMesureUnit when
        // Width is set.
        float maximumTantum = HelperFunctions.ConvertToMesure( 27273042329600f, this.DistanceMesureUnit );
        if( ( value >= 0 ) && ( value < maximumTantum ) )
          m_width = value;
        else
          throw new Exception( "The width should not be null, negative or over " + maximumTantum );
      }
    }

    // § MS-XLSX : Part 4 : 5.7.2.25 
    // This element contains the height and width relative to the top left corner of the source image.
    // The Height expressed in unit.
    internal float Height
    {
      get
      {
        return m_height;
      }

      set
      {
        float maximumTantum = HelperFunctions.ConvertToMesure( 27273042329600f, this.DistanceMesureUnit );
        if( ( value >= 0 ) && ( value < maximumTantum ) )
          m_height = value;
        else
          throw new Exception( "The height should not be null, negative or over " + maximumTantum );
      }
    }

    internal Units DistanceMesureUnit
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.24 
    // image stream
    internal Stream Stream
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.35 (CT_Picture)
    // MS-OI29500 : 2.1.1547 : c:nvPicPr :=> c:cNvPr 
    // This element specifies the name for each shape.
    // xsd:string - Inline String     
    internal string Name
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.24 (CT_BlipFillProperties)
    // This element specifies the picture format.
    internal ImageFormat Format
    {
      get;
      set;
    }

    internal string Uri
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.35 (CT_Picture)
    // MS-OI29500 : 2.1.1547 : c:nvPicPr :=> c:cNvPr 
    // This element specifies the unique identifier for each shape.
    // ST_DrawingElementId
    internal int Id
    {
      get;
      private set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.28
    // MS-OI29500 : 2.1.341
    // This element specifies the value of the EditAs attribute for the containing drawing as a whole.
    internal EditType Edit
    {
      get;
      set;
    }

    // § MS-XLSX : Part 4 : 5.7.2.27 (CT_TwoCellAnchor)
    // This element specifies a two cell anchor placeholder for a group, a shape, a graphic frame, or a picture. 
    internal void Write( XmlWriter xmlWriter, Package package, PackagePart drawingPackagePart )
    {
      this.UpdateDrawingPositions();

      // Exactly one anchor kind is chosen: a Coordinate means absolute, otherwise To being null
      // means one-cell, and any other case is two-cell.
      if( this.Coordinate != null )//absoluteAnchor
      {
        // § MS-XLSX : Part 4 : 5.7.2.1 (CT_AbsoluteAnchor)
        // a specific coordinate and extent
        xmlWriter.WriteStartElement( "absoluteAnchor", Workbook.xdr.NamespaceName );

        // 5.7.3.19 pos (Absolute Position) 
        // Stores the absolute position where this picture should be placed on the work sheet expressed as X and Y coordinates in EMU.
        xmlWriter.WriteStartElement( "pos", Workbook.xdr.NamespaceName );
        this.Coordinate.Write( xmlWriter );
        xmlWriter.WriteEndElement();
      }
      else //twoCellAnchor, oneCellAnchor
      {
        if( this.To == null )//oneCellAnchor 
        {
          //§ MS-XLSX : Part 4 : 5.7.2.28 (CT_OneCellAnchor)	
          //one cell and extent-based object anchor placement
          xmlWriter.WriteStartElement( "oneCellAnchor", Workbook.xdr.NamespaceName );
        }
        else//twoCellAnchor 
        {
          // § MS-XLSX : Part 4 : 5.7.3.7 
          //one cell and extent-based object anchor placement	
          xmlWriter.WriteStartElement( "twoCellAnchor", Workbook.xdr.NamespaceName );

          //write editAs
          if( this.Edit != EditType.None )
          {
            // The enum name is turned into camel case to match the attribute's value, for example
            // "OneCell" becomes "oneCell".
            string editAsValue = this.Edit.ToString().Substring( 0, 1 ).ToLower() + this.Edit.ToString().Substring( 1 );
            xmlWriter.WriteAttributeString( "editAs", editAsValue );
          }
        }

        //From
        xmlWriter.WriteStartElement( "from", Workbook.xdr.NamespaceName );
        // This dereferences From, so a picture without a Coordinate must have From set.
        this.From.Write( xmlWriter );
        xmlWriter.WriteEndElement();
      }

      // Any non-zero size writes ext; otherwise the picture must have To, so a one-cell picture
      // with zero size fails here.
      if( ( m_height != 0 ) && ( m_width != 0 ) && ( this.To == null ) )
      {
        // § MS-XLSX : Part 4 : 5.7.3.6 (ext)
        // This element is the extent of image preparation
        xmlWriter.WriteStartElement( "ext", Workbook.xdr.NamespaceName );

        // Converting returns integer to avoid run time error
        xmlWriter.WriteAttributeString( "cx", HelperFunctions.ConvertToEmu( this.Width, this.DistanceMesureUnit ).ToString() );
        xmlWriter.WriteAttributeString( "cy", HelperFunctions.ConvertToEmu( this.Height, this.DistanceMesureUnit ).ToString() );
        xmlWriter.WriteEndElement();
      }
      else
      {
        // § MS-XLSX : Part 4 : 5.7.3.34 
        // This element specifies the ending anchor position for a drawing object.
        xmlWriter.WriteStartElement( "to", Workbook.xdr.NamespaceName );
        To.Write( xmlWriter );
        xmlWriter.WriteEndElement();
      }

      // A graphic frame read from the file (a chart) is written back as a frame on its part.
      if( this.HasGraphicFrame )
      {
        this.WriteGraphicFrame( xmlWriter, drawingPackagePart );
        DrawingClientData.Write( xmlWriter );
        xmlWriter.WriteEndElement();
        return;
      }

      // § MS-XLSX : Part 4 : 5.7.2.24 (CT_Picture)
      // This is where the picture itself is stored
      // https://msdn.microsoft.com/en-us/library/documentformat.openxml.drawing.picture.aspx			
      xmlWriter.WriteStartElement( "pic", Workbook.xdr.NamespaceName );

      // § MS-XLSX : Part 4 : 5.7.2.24 
      // This element specifies all non-visual properties for a picture. not ST_Tile
      xmlWriter.WriteStartElement( "nvPicPr", Workbook.xdr.NamespaceName );

      // 5.7.2.25 
      // This element specifies non-visual canvas properties. This allows for additional information that does not affect the appearance of the picture to be stored.
      xmlWriter.WriteStartElement( "cNvPr", Workbook.xdr.NamespaceName );
      // cNvPr always gets id, name and descr; a picture whose Description was never set has a null
      // descr passed to the writer.
      xmlWriter.WriteAttributeString( "id", Id.ToString() );
      xmlWriter.WriteAttributeString( "name", Name );

      xmlWriter.WriteAttributeString( "descr", Description );
      xmlWriter.WriteEndElement();
      xmlWriter.WriteStartElement( "cNvPicPr", Workbook.xdr.NamespaceName );

      //Locks for the picture
      //Note : Description, LockAdjustHandles OR ('LockPoints' , 'LockSegmentType' ,'LockVerticies') can't be used together.
      if( PictureLocks.HaveALock() )
      {
        PictureLocks.Write( xmlWriter );
      }

      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();

      // 5.7.2.24 
      // Reference to image stream and the source region, if any, to display
      xmlWriter.WriteStartElement( "blipFill", Workbook.xdr.NamespaceName );
      xmlWriter.WriteStartElement( "blip", Workbook.a.NamespaceName );

      // The image part and its relationship are created while this attribute is written, so each
      // Write adds another image part.
      xmlWriter.WriteAttributeString( "embed", Workbook.r.NamespaceName, HelperFunctions.AddPicturePart( package, drawingPackagePart, this ) );

      xmlWriter.WriteEndElement();
      xmlWriter.WriteStartElement( "stretch", Workbook.a.NamespaceName );
      xmlWriter.WriteStartElement( "fillRect", Workbook.a.NamespaceName );
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();

      // 5.7.2.24 
      // This element specifies the visual shape properties that can be applied to a picture.
      xmlWriter.WriteStartElement( "spPr", Workbook.xdr.NamespaceName );

      xmlWriter.WriteStartElement( "prstGeom", Workbook.a.NamespaceName );
      // The picture is drawn as a plain rectangle with the image stretched to fill it.
      xmlWriter.WriteAttributeString( "prst", "rect" );//ST_ShapeType
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();

      // Write client data
      DrawingClientData.Write( xmlWriter );

      xmlWriter.WriteEndElement();
    }

    private void WriteGraphicFrame( XmlWriter xmlWriter, PackagePart drawingPackagePart )
    {
      const string ChartNamespace = "http://schemas.openxmlformats.org/drawingml/2006/chart";

      xmlWriter.WriteStartElement( "graphicFrame", Workbook.xdr.NamespaceName );
      xmlWriter.WriteAttributeString( "macro", "" );
      xmlWriter.WriteStartElement( "nvGraphicFramePr", Workbook.xdr.NamespaceName );
      xmlWriter.WriteStartElement( "cNvPr", Workbook.xdr.NamespaceName );
      xmlWriter.WriteAttributeString( "id", Id.ToString() );
      xmlWriter.WriteAttributeString( "name", Name );
      xmlWriter.WriteEndElement();
      xmlWriter.WriteElementString( "cNvGraphicFramePr", Workbook.xdr.NamespaceName, "" );
      xmlWriter.WriteEndElement();

      xmlWriter.WriteStartElement( "xfrm", Workbook.xdr.NamespaceName );
      xmlWriter.WriteStartElement( "off", Workbook.a.NamespaceName );
      xmlWriter.WriteAttributeString( "x", "0" );
      xmlWriter.WriteAttributeString( "y", "0" );
      xmlWriter.WriteEndElement();
      xmlWriter.WriteStartElement( "ext", Workbook.a.NamespaceName );
      xmlWriter.WriteAttributeString( "cx", "0" );
      xmlWriter.WriteAttributeString( "cy", "0" );
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();

      var chartUri = PackUriHelper.ResolvePartUri( drawingPackagePart.Uri, new System.Uri( UriString, UriKind.Relative ) );
      var relationshipId = drawingPackagePart.CreateRelationship( chartUri, TargetMode.Internal, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart" ).Id;

      xmlWriter.WriteStartElement( "graphic", Workbook.a.NamespaceName );
      xmlWriter.WriteStartElement( "graphicData", Workbook.a.NamespaceName );
      xmlWriter.WriteAttributeString( "uri", ChartNamespace );
      xmlWriter.WriteStartElement( "c", "chart", ChartNamespace );
      xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, relationshipId );
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();

      xmlWriter.WriteEndElement();
    }

    // Here we fill the current object with data from the xmlReader.
    internal string Read( XmlReader xmlReader )
    {
      string imageId = "";

      // Only the object for this anchor kind is created; the reads below dereference Coordinate,
      // From or To, so a pos, from or to under a different anchor throws.
      if( xmlReader.LocalName == "absoluteAnchor" )
        Coordinate = new Coordinate( 0, 0 );

      if( xmlReader.LocalName == "oneCellAnchor" )
        From = new DrawingPosition();

      if( xmlReader.LocalName == "twoCellAnchor" )
      {
        From = new DrawingPosition();
        To = new DrawingPosition();

        string edit = xmlReader.GetAttribute( "editAs" );
        if( edit != null )
        {
          // The match ignores case; an unknown value gives the enum's default member.
          this.Edit = Enum.GetValues( typeof( EditType ) ).Cast<EditType>().FirstOrDefault( type => type.ToString().ToLower() == edit.ToLower() );
        }
      }

      while( ( xmlReader.Read() ) )
      {
        if( xmlReader.LocalName == "clientData" && ( xmlReader.NodeType == XmlNodeType.Element ) )
        {
          this.DrawingClientData.Read( xmlReader );
        }

        if( xmlReader.LocalName == "graphicFrame" )
        {
          this.HasGraphicFrame = true;
          // The frame's contents are skipped, all but its chart's relationship id, so that any blip
          // or cNvPr inside it is not taken for the picture.
          while( xmlReader.Read() )
          {
            if( xmlReader.LocalName == "chart" && ( xmlReader.NodeType == XmlNodeType.Element ) )
              this.ChartRelationshipId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );

            if( xmlReader.LocalName == "graphicFrame" && ( xmlReader.NodeType == XmlNodeType.EndElement ) )
              break;
          }
        }

        if( ( xmlReader.LocalName == "pos" ) && ( xmlReader.NamespaceURI == Workbook.xdr ) )
          this.Coordinate.Read( xmlReader );

        // Extension
        if( ( xmlReader.LocalName == "ext" ) && ( xmlReader.NamespaceURI == Workbook.xdr ) )
        {
          // ext holds EMU, and the size is converted as Inch whatever DistanceMesureUnit is.
          this.m_width = HelperFunctions.ConvertToMesure( float.Parse( xmlReader.GetAttribute( "cx" ) ), Units.Inch );
          this.m_height = HelperFunctions.ConvertToMesure( float.Parse( xmlReader.GetAttribute( "cy" ) ), Units.Inch );
        }

        if( xmlReader.LocalName == "from" )
          this.From.Read( xmlReader );

        if( xmlReader.LocalName == "to" )
          this.To.Read( xmlReader );

        if( ( xmlReader.LocalName == "blip" ) && ( xmlReader.NodeType == XmlNodeType.Element ) )
          imageId = xmlReader.GetAttribute( "embed", Workbook.r.NamespaceName );

        // Get the name and id of the picture                
        if( xmlReader.LocalName == "cNvPr" && ( xmlReader.NodeType == XmlNodeType.Element ) )
        {
          this.Id = Convert.ToInt32( xmlReader.GetAttribute( "id" ) );
          this.Name = xmlReader.GetAttribute( "name" );
          Description = ( xmlReader.GetAttribute( "descr" ) != null ) ? xmlReader.GetAttribute( "descr" ) : "";
        }

        // Get the picture lock
        if( xmlReader.LocalName == "picLocks" && ( xmlReader.NodeType == XmlNodeType.Element ) )
          this.PictureLocks.Read( xmlReader );

        // Reading stops at this anchor's end tag, so the calling loop carries on from the next
        // anchor.
        if( ( ( xmlReader.LocalName == "twoCellAnchor" )
              || ( xmlReader.LocalName == "oneCellAnchor" )
              || ( xmlReader.LocalName == "absoluteAnchor" ) )
            && ( xmlReader.NodeType == XmlNodeType.EndElement ) )
          break;
      }

      // The anchor read becomes the picture's cells or position.
      if( this.Coordinate != null )
        this.AbsolutePosition = new Position( HelperFunctions.ConvertToMesure( this.Coordinate.X, Units.Inch ), HelperFunctions.ConvertToMesure( this.Coordinate.Y, Units.Inch ), Units.Inch, true );
      else if( this.To != null )
        this.AnchorPosition = new CellRange( this.Worksheet, this.From.RowId, this.From.ColumnId, this.To.RowId, this.To.ColumnId );
      else if( this.From != null )
        this.AnchorPosition = new CellRange( this.Worksheet, this.From.RowId, this.From.ColumnId );

      // An empty string means no embedded image was found, and the caller then discards the
      // picture.
      return imageId;
    }

    /// <summary>
    /// Sizes in EMU, kept in DistanceMesureUnit.
    /// </summary>
    internal void SetHeightAndWidth( int height, int width )
    {
      this.Height = HelperFunctions.ConvertToMesure( height, this.DistanceMesureUnit );
      this.Width = HelperFunctions.ConvertToMesure( width, this.DistanceMesureUnit );
    }

    /// <summary>
    /// Gives a read graphic frame the next picture id and name.
    /// </summary>
    internal void SetNameAndId()
    {
      Id = Workbook.PictureCounter++;
      CreateName( Id );
    }

    internal void CreateName( int pictureCount )
    {
      string name = "Picture" + pictureCount;
      this.Name = name;
    }

    internal static ImageFormat FormatForStream( Image stream )
    {
      // The formats are checked in order, and the second Png check can never be reached; a format
      // not listed throws.
      if( ImageFormat.Jpeg.Equals( stream.RawFormat ) )
        return ImageFormat.Jpeg;

      if( ImageFormat.Png.Equals( stream.RawFormat ) )
        return ImageFormat.Png;

      if( ImageFormat.Gif.Equals( stream.RawFormat ) )
        return ImageFormat.Gif;

      if( ImageFormat.Tiff.Equals( stream.RawFormat ) )
        return ImageFormat.Tiff;

      //Default support File Format
      if( ImageFormat.Png.Equals( stream.RawFormat ) )
        return ImageFormat.Png;

      //Default support File Format
      if( ImageFormat.Bmp.Equals( stream.RawFormat ) )
        return ImageFormat.Bmp;

      throw new Exception( "Picture format is invalid." );
    }

    /// <summary>
    /// The format of an image part from its file extension; an unknown one is taken as Png.
    /// </summary>
    internal static ImageFormat FormatForString( string uriString )
    {
      switch( Path.GetExtension( uriString ?? string.Empty ).ToLowerInvariant() )
      {
        case ".jpg":
        case ".jpeg":
          return ImageFormat.Jpeg;
        case ".gif":
          return ImageFormat.Gif;
        case ".tif":
        case ".tiff":
          return ImageFormat.Tiff;
        case ".bmp":
          return ImageFormat.Bmp;
        default:
          return ImageFormat.Png;
      }
    }

    /// <summary>
    /// From, To and Coordinate, which Write uses, are rebuilt from the anchor; the offsets of a
    /// read From or To are kept.
    /// </summary>
    private void UpdateDrawingPositions()
    {
      if( this.AnchorType == Anchor.AbsoluteAnchor )
      {
        var position = this.AbsolutePosition ?? new Position( 0, 0, Units.Inch, true );
        this.Coordinate = new Coordinate( HelperFunctions.ConvertToEmu( position.X, position.Unit ), HelperFunctions.ConvertToEmu( position.Y, position.Unit ), Units.Emu );
        this.From = null;
        this.To = null;
        return;
      }

      if( this.AnchorPosition == null )
        return;

      this.Coordinate = null;
      this.From = Picture.CreateDrawingPosition( this.From, this.AnchorPosition.StartingElement );
      this.To = ( this.AnchorType == Anchor.TwoCellAnchor ) ? Picture.CreateDrawingPosition( this.To, this.AnchorPosition.EndingElement ) : null;
    }

    private static DrawingPosition CreateDrawingPosition( DrawingPosition oldPosition, Cell cell )
    {
      var position = new DrawingPosition( cell.RowId, cell.ColumnId );
      if( oldPosition != null && oldPosition.RowId == cell.RowId && oldPosition.ColumnId == cell.ColumnId )
      {
        position = oldPosition.Clone();
      }
      return position;
    }

    //Clone Methods

    //Not part of the Public API
    //This function is used by PictureCollection's Clone function
    internal Picture Clone( Worksheet worksheet )
    {
      // The copy shares the same Stream object, and a new Id and name are taken from the workbook
      // counter.
      Picture copy = new Picture( worksheet, this.Stream, true );

      //Clone the coordinate if exist
      if( ( this.Coordinate != null ) )
      {
        copy.Coordinate = this.Coordinate.Clone();
      }

      copy.Description = this.Description;
      copy.DistanceMesureUnit = this.DistanceMesureUnit;
      copy.DrawingClientData = this.DrawingClientData.Clone();
      copy.Format = this.Format;

      //Clone the position From if exist
      if( ( this.From != null ) )
      {
        copy.From = this.From.Clone();
      }

      // Height and Width are copied through their setters, so the range check runs against the
      // copy's unit, which has already been set above.
      copy.Height = this.Height;
      copy.PictureLocks = this.PictureLocks.Clone();

      //Clone the position To if exist
      if( ( this.To != null ) )
      {
        copy.To = this.To.Clone();
      }

      copy.Width = this.Width;
      copy.Edit = this.Edit;
      copy.UriString = this.UriString;

      if( this.AbsolutePosition != null )
        copy.AbsolutePosition = new Position( this.AbsolutePosition.X, this.AbsolutePosition.Y, this.AbsolutePosition.Unit, true );
      else if( this.AnchorPosition != null )
        copy.AnchorPosition = ( this.AnchorType == Anchor.OneCellAnchor )
          ? new CellRange( worksheet, this.AnchorPosition.StartingElement.RowId, this.AnchorPosition.StartingElement.ColumnId )
          : new CellRange( worksheet, this.AnchorPosition.StartingElement.Address, this.AnchorPosition.EndingElement.Address );

      return copy;
    }
  }
}
