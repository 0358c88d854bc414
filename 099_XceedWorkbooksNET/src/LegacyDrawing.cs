/*
 * Holds the VML drawing part of one worksheet, with one LegacyShape per annotated cell keyed by
 * cell address, for notes and comments alike. Add registers shapes as annotations are created.
 * Read walks an existing VML stream and copies shape attributes (protection, alignment, size, fill
 * colour, visibility, auto-fit) onto the annotation already registered at the same address. Write
 * serializes a shape layout, the shared shape type and every shape into the part. UpdateDictionary
 * and Remove keep the keys in step as annotations move or go away, and Clone rebuilds the
 * collection for another worksheet; Read needs the matching Add calls first, since its lookup by
 * address throws for a missing key.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using Xceed.Document.NET;
using Xceed.Drawing;
using System.Collections.Generic;
using System.Linq;
using Xceed.Workbooks.NET;

namespace Xceed.Workbooks.NET
{
  internal class LegacyDrawing:WorksheetElement, IEnumerable<LegacyShape>
  {
    private const int DefaultWidthMeasure = 48; // Half cell width in measure.
    private const int DefaultHeightMeasure = 15; // a cell depth in measure.
    /// <summary>
    /// This is the running suffix for shape ids, shared by both Add overloads and Clone, and reset
    /// by Remove once the collection is empty.
    /// </summary>
    private int m_generatedElement;

    internal LegacyDrawing( Worksheet worksheet )
      : base( worksheet )
    {
      // The workbook-wide counter is incremented before use, so each drawing created gets the next
      // number; for example the third becomes /xl/drawings/vmlDrawing3.vml.
      this.UriString = "/xl/drawings/vmlDrawing" + ( ++this.Workbook.DrawingCounter ).ToString() + ".vml";
      this.ShapeType = new LegacyShapeType();
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate address, so a cell holds at most one shape.
    /// </summary>
    readonly Dictionary<string, LegacyShape> m_listLegacyShapes = new Dictionary<string, LegacyShape>();

    private LegacyShapeType ShapeType
    {
      get;
      set;
    }

    internal string UriString
    {
      get;
      private set;
    }

    internal int Count
    {
      get
      {
        return this.m_listLegacyShapes.Count();
      }
    }

    /// <summary>
    /// The anchor is the Anchor element's text split on commas. Only indices 0, 2, 4, 5, 6 and 7
    /// are read: the starting column and row, then the ending column and row with their pixel
    /// offsets.
    /// </summary>
    private void SetWidthAndHeight( string[] splitedAnchorInfo, string cellAddress )
    {
      short fromColumn = Convert.ToInt16( splitedAnchorInfo[ 0 ] );
      short fromRow = Convert.ToInt16( splitedAnchorInfo[ 2 ] );
      short toColumn = Convert.ToInt16( splitedAnchorInfo[ 4 ] );
      short toColumnOffsetInPixels = Convert.ToInt16( splitedAnchorInfo[ 5 ] );
      short toRow = Convert.ToInt16( splitedAnchorInfo[ 6 ] );
      short toRowOffsetInPixels = Convert.ToInt16( splitedAnchorInfo[ 7 ] );

      Note note = this.m_listLegacyShapes[ cellAddress ].NotePart;
      this.SetWidthOrHeight( note, fromColumn, toColumn, toColumnOffsetInPixels, true );
      this.SetWidthOrHeight( note, fromRow, toRow, toRowOffsetInPixels, false );
    }

    /// <summary>
    /// Sums the sizes of the columns or rows from endingElement down to startingElement + 1, so the
    /// starting one is not counted. It then adds the end offset and stores the total on the note in
    /// EMU. Columns absent from the worksheet count 48 points and absent rows 15.
    /// </summary>
    private void SetWidthOrHeight( Note notePart, int startingElement, int endingElement, int elementLeftover, bool isWidth )
    {
      // isWidth == true : for columns
      // isWidth == false : for rows
      double widthOrHeight = 0;
      if( isWidth )
      {
        for( int columnIndex = endingElement; columnIndex > startingElement; columnIndex-- )
        {
          if( !notePart.Worksheet.Columns.Contains( columnIndex ) )
          {
            widthOrHeight += Xceed.Workbooks.NET.LegacyDrawing.DefaultWidthMeasure;
            continue;
          }
          Column column = notePart.Worksheet.Columns[ columnIndex ];
          // A defined column's width is converted to points using the column style's font, then
          // rounded up.
          widthOrHeight += Math.Ceiling( HelperFunctions.ConvertWidthToPoint( column.Width, column.Style.Font ) );          
        }
        // .75 is the value of one pixel when the default zoom is 100%
        widthOrHeight += elementLeftover * .75;
        // Example: from column 2 to column 4 with an offset of 10 pixels and no defined columns
        // gives 48 + 48 + 7.5 = 103.5, which Math.Round (to even) makes 104 points.
        notePart.Size.SetEmuX( HelperFunctions.ConvertToEmu( Math.Round( widthOrHeight ), Units.Point ) );
      }
      else
      {
        for( int rowIndex = endingElement; rowIndex > startingElement; rowIndex-- )
        {
          if( !notePart.Worksheet.Rows.Contains( rowIndex ) )
          {
            widthOrHeight += Xceed.Workbooks.NET.LegacyDrawing.DefaultHeightMeasure;
            continue;
          }
          // Row heights are rounded up before summing, so 15.75 counts as 16.
          widthOrHeight += Math.Ceiling( notePart.Worksheet.Rows[ rowIndex ].Height );
        }
        // .75 is the value of one pixel when the default zoom is 100%
        widthOrHeight += elementLeftover * .75;
        // Example: from row 1 to row 5 with offset 4 and no defined rows gives 4 * 15 + 3 = 63.
        notePart.Size.SetEmuY( HelperFunctions.ConvertToEmu( Math.Round( widthOrHeight ), Units.Point ) );
      }
    }

    /// <summary>
    /// The shape id is the name plus a running number; the number grows on every add, so ids stay
    /// distinct.
    /// </summary>
    internal void Add( Note note, string noteName )
    {
      this.m_listLegacyShapes.Add( note.CellReference.Address, new LegacyShape( noteName + ( this.m_generatedElement++ ).ToString(), note ) );
    }

    internal void Add( Comment comment, string commentName )
    {
      this.m_listLegacyShapes.Add( comment.CellReference.Address, new LegacyShape( commentName + ( this.m_generatedElement++ ).ToString(), comment ) );
    }

    /// <summary>
    /// Creates the part stream in Create mode and writes a root xml element that declares the v, o
    /// and x prefixes. Inside it come the shape layout, the shape type once, then each shape; the
    /// XML declaration is omitted.
    /// </summary>
    internal void Write( PackagePart legacyDrawingPackagePart )
    {
      PackagePartStream outputStream = new PackagePartStream( legacyDrawingPackagePart.GetStream( FileMode.Create, FileAccess.Write ) );
      XmlWriterSettings xmlWriterSettings = new XmlWriterSettings() { Indent = true, IndentChars = ( "  " ), OmitXmlDeclaration = true };
      using( XmlWriter xmlWriter = XmlWriter.Create( outputStream, xmlWriterSettings ) )
      {
        xmlWriter.WriteStartElement( "xml" );
        xmlWriter.WriteAttributeString( "xmlns", "v", null, Workbook.v.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "o", null, Workbook.o.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "x", null, Workbook.x.NamespaceName );
        xmlWriter.WriteStartElement( "shapelayout", Workbook.o.NamespaceName );
        xmlWriter.WriteAttributeString( "ext", Workbook.v.NamespaceName, "edit" );
        xmlWriter.WriteStartElement( "idmap", Workbook.o.NamespaceName );
        xmlWriter.WriteAttributeString( "ext", Workbook.v.NamespaceName, "edit" );
        xmlWriter.WriteAttributeString( "data", "1" );
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
        // The shape type must come before the shapes, which refer to it by id in their type
        // attribute.
        this.ShapeType.Write( xmlWriter );

        foreach( KeyValuePair<string, LegacyShape> kvp in this.m_listLegacyShapes )
        {
          kvp.Value.Write( xmlWriter );
        }

        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// Reads forward through the whole stream. Attributes of a shape element and its textbox are
    /// kept in locals and applied when the next Note ClientData block is reached, to the shape
    /// already registered at that block's row and column.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      string fillColor = null;
      string visibility = null;
      bool isAutoFit = false;
      while( xmlReader.Read() )
      {
        if( xmlReader.LocalName == "shape" && xmlReader.NodeType == XmlNodeType.Element )
        {
          // GetAttribute returns null when the attribute is absent, so fillColor is renewed at
          // every shape element.
          fillColor = xmlReader.GetAttribute( "fillcolor" );
          string style = xmlReader.GetAttribute( "style" );
          if( style != null )
          {
            if( style.Contains( "visibility" ) )
            {
              // The style is split into entries, and visibility takes the text after the colon of
              // the entry naming it, so "visibility:visible" gives "visible".
              string[] styleValues = style.Split(';');
              for( int i = 0; i < styleValues.Length; i++ )
              {
                if( styleValues[ i ].Contains( "visibility" ) )
                  visibility = styleValues[ i ].Split( ':' )[ 1 ];
              }
            }
          }
        }

        if( xmlReader.LocalName == "textbox" )
        {
          string styleStr = xmlReader.GetAttribute( "style" );
          if( styleStr != null )
          {
            isAutoFit = styleStr.Contains( "mso-fit-shape-to-text:t" );
          }
        }

        // Only ClientData with ObjectType "Note" is handled; blocks of other object types pass
        // through unread.
        if( xmlReader.LocalName == "ClientData" && xmlReader.GetAttribute( "ObjectType" ) == "Note" )
        {
          string textAlignment = null;
          string verticalAlignment = null;
          int column = 0;
          int row = 0;
          string[] anchorInfo = null;
          bool isLockText = true;
          bool isLocked = true;

          // Reads the ClientData children until the closing ClientData tag. ReadElementContent
          // calls move the reader past the element they read.
          while( xmlReader.Read() )
          {
            if( xmlReader.LocalName == "TextHAlign" )
            {
              textAlignment = xmlReader.ReadElementContentAsString();
            }

            if( xmlReader.LocalName == "TextVAlign" )
            {
              verticalAlignment = xmlReader.ReadElementContentAsString();
            }

            if( xmlReader.LocalName == "Anchor" )
            {
              anchorInfo = xmlReader.ReadElementContentAsString().Split( ',' );
            }

            // The text is lowered and parsed with Convert.ToBoolean, which throws on anything
            // other than true or false.
            if( xmlReader.LocalName == "LockText" )
              isLockText = Convert.ToBoolean( xmlReader.ReadElementContentAsString().ToLower() );

            if( xmlReader.LocalName == "Locked" )
              isLocked = Convert.ToBoolean( xmlReader.ReadElementContentAsString().ToLower() );

            if( xmlReader.LocalName == "Row" )
            {
              row = xmlReader.ReadElementContentAsInt();
            }

            if( xmlReader.LocalName == "Column" )
            {
              column = xmlReader.ReadElementContentAsInt();
            }

            if( xmlReader.LocalName == "ClientData" && xmlReader.NodeType == XmlNodeType.EndElement )
            {
              break;
            }
          }

          // Now create the note
          string cellAddress = HelperFunctions.CreateCellAddress( row, column );
          // The address built from Row and Column must already be a key; otherwise the indexer
          // throws.
          LegacyShape shape = this.m_listLegacyShapes[ cellAddress ];

          // Protection flags are written only when false, so a note's current values are left
          // alone when the stream says true.
          if( !isLocked && shape.NotePart != null )
            shape.NotePart.Protection.Locked = isLocked;

          if( !isLockText && shape.NotePart != null )
            shape.NotePart.Protection.LockText = isLockText;

          // Alignment is applied only when a horizontal value is present or the vertical value is
          // something other than Top.
          if( shape.NotePart != null && ( !string.IsNullOrEmpty( textAlignment ) || ( !string.IsNullOrEmpty( verticalAlignment ) && verticalAlignment != "Top" ) ) )
          {
            if( !string.IsNullOrEmpty( textAlignment ) )
            {
              shape.NotePart.TextAlignment.Horizontal = Alignment.GetHorizontalAlignmentFromString( textAlignment );
            }
            if( !string.IsNullOrEmpty( verticalAlignment ) )
            {
              shape.NotePart.TextAlignment.Vertical = Alignment.GetVerticalAlignmentFromString( verticalAlignment );
            }
          }

          // Only notes get a size, derived from the Anchor read above.
          if( this.m_listLegacyShapes[ cellAddress ].NotePart != null )
            this.SetWidthAndHeight( anchorInfo, cellAddress );

          // In bracket form, the text between the brackets is an indexed colour number; "80"
          // leaves the note's background unchanged.
          if( shape.NotePart != null && fillColor != null && fillColor.Contains( "[" ) )
          {
            string indexedColorValue = fillColor.Split( '[' )[ 1 ].Split( ']' )[ 0 ];
            if( indexedColorValue != "80" )
              shape.NotePart.BackgroundColor = ColorHelper.FromIndexedColor( int.Parse( indexedColorValue ) );
          }
          else if( shape.NotePart != null && fillColor != null )
          {
            // In hex form, "#" is removed and a six-digit value gets an "FF" alpha prefix, so
            // "#00FF00" becomes "FF00FF00".
            string str = fillColor.Replace( "#", "" );
            if( str.Length == 6 )
            {
              str = "FF" + str;
            }
            uint result = 0;
            System.UInt32.TryParse( str.ToUpper(), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out result );
            // The text counts as hex only if it parses to a non-zero value of eight digits.
            // Otherwise it is tried as a colour name, which ColorHelper reports with the name "0"
            // when unknown.
            if( result != 0x00 && str.Length == 8 )
            {
              shape.NotePart.BackgroundColor = ColorHelper.ToColor( fillColor );
            }
            // Check to see if it's name of a standard color. Will return a Color with a 0 name if not.
            else if( ColorHelper.FromColorName( fillColor ).Name != "0" )
            {
              shape.NotePart.BackgroundColor = ColorHelper.FromColorName( fillColor );
            }
          }

          // Visibility goes to the note if there is one, otherwise to the comment.
          if( visibility != null && visibility.Equals( "visible" ) )
          {
            if( shape.NotePart != null )
              shape.NotePart.IsShown = true;
            else
              shape.CommentPart.IsShown = true;
          }

          if( isAutoFit && shape.NotePart != null )
            shape.NotePart.IsAutoFit = true;
        }
      }
    }

    /// <summary>
    /// Re-keys a shape when its annotation moves to another cell; it throws if the old address is
    /// missing or the new one is taken.
    /// </summary>
    internal void UpdateDictionary( string oldCellAddress, string newCellAddress )
    {
      LegacyShape shape = this.m_listLegacyShapes[ oldCellAddress ];
      this.m_listLegacyShapes.Remove( oldCellAddress );
      this.m_listLegacyShapes.Add( newCellAddress, shape );
    }

    /// <summary>
    /// Builds a drawing for another worksheet with the same keys. It makes new shapes named from
    /// annotations.Name with a counter starting at 0, rather than copying the existing shapes. The
    /// new drawing also takes a new part URI through its constructor.
    /// </summary>
    internal LegacyDrawing Clone( Worksheet worksheet, AnnotationCollection annotations )
    {
      LegacyDrawing legacyDrawing = new LegacyDrawing( worksheet );
      foreach( KeyValuePair<string, LegacyShape> kvp in this.m_listLegacyShapes )
      {
        // Every key must exist in annotations, and the annotation type decides which LegacyShape
        // constructor is used.
        Annotation a = annotations[ kvp.Key ];
        if( a.AnnotationType == AnnotationType.Note )
        {
          Note n = (Note)a;
          legacyDrawing.m_listLegacyShapes.Add( kvp.Key, new LegacyShape( annotations.Name + ( legacyDrawing.m_generatedElement++ ).ToString(), n ) );
        }
        else
        {
          Comment c = (Comment)a;
          legacyDrawing.m_listLegacyShapes.Add( kvp.Key, new LegacyShape( annotations.Name + ( legacyDrawing.m_generatedElement++ ).ToString(), c ) );
        }
      }
      return legacyDrawing;
    }

    internal void Remove( Annotation annotation )
    {
      if( annotation == null )
        return;

      this.m_listLegacyShapes.Remove( annotation.CellReference.Address );
      // The counter is only reset once no shape remains, so the next Add never reuses an id that
      // is still held by another shape.
      if( this.m_listLegacyShapes.Count == 0 )
        this.m_generatedElement = 0;
    }

    /// <summary>
    /// Enumerates the dictionary's values, one shape per registered cell.
    /// </summary>
    public IEnumerator<LegacyShape> GetEnumerator()
    {
      return ( this.m_listLegacyShapes.Values as IEnumerable<LegacyShape> ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
