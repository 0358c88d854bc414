using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;

using Xceed.Document.NET;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The rest of HelperFunctions (see 015_XceedWorkbooksNET): id checks, unit conversions, find
  /// and replace, style propagation and the parts of drawings, annotations, pictures, hyperlinks,
  /// persons and the default theme.
  /// </summary>
  internal partial class HelperFunctions
  {
    internal const string DrawingType = "application/vnd.openxmlformats-officedocument.drawing+xml";
    internal const string CommentsType = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";
    internal const string VmlDrawingType = "application/vnd.openxmlformats-officedocument.vmlDrawing";
    internal const string ThreadedCommentsType = "application/vnd.ms-excel.threadedcomments+xml";
    internal const string PersonType = "application/vnd.ms-excel.person+xml";
    internal const string DrawingRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing";
    internal const string CommentsRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments";
    internal const string VmlDrawingRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing";
    internal const string ThreadedCommentRelationType = "http://schemas.microsoft.com/office/2017/10/relationships/threadedComment";
    internal const string PersonRelationType = "http://schemas.microsoft.com/office/2017/10/relationships/person";
    internal const string ThemeRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme";
    internal const string ImageRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
    internal const string HyperlinkRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";

    #region Ids

    internal static void ValidateColumnID( int columnId )
    {
      if( ( columnId < 0 ) || ( columnId >= Column.MaxColumnCount ) )
        throw new InvalidDataException( "Column Id " + columnId.ToString() + " must be between 0 and " + ( Column.MaxColumnCount - 1 ).ToString() + "." );
    }

    internal static void ValidateRowID( int rowId )
    {
      if( ( rowId < 0 ) || ( rowId >= Row.MaxRowCount ) )
        throw new InvalidDataException( "Row Id " + rowId.ToString() + " must be between 0 and " + ( Row.MaxRowCount - 1 ).ToString() + "." );
    }

    /// <summary>
    /// "A1" or "A1:C3".
    /// </summary>
    internal static CellRange GetCellRange( Worksheet worksheet, string reference )
    {
      if( string.IsNullOrEmpty( reference ) )
        return null;

      var addresses = reference.Split( ':' );
      return new CellRange( worksheet, addresses[ 0 ], ( addresses.Length > 1 ) ? addresses[ 1 ] : addresses[ 0 ] );
    }

    /// <summary>
    /// Puts range first in the ParentRanges of its cells. A range only registers itself there when
    /// no equal range (same corners) is already listed, so the range of a merge, table or picture
    /// must be bound explicitly to be found as the owner's.
    /// </summary>
    internal static void BindToCells( CellRange range )
    {
      foreach( var cell in range.Elements )
      {
        if( !cell.ParentRanges.Any( parentRange => object.ReferenceEquals( parentRange, range ) ) )
          cell.ParentRanges.Insert( 0, range );
      }
    }

    #endregion

    #region Values

    internal static DataType GetValueType( object value, int rowId, int columnId )
    {
      // Rich text is text too.
      if( ( value is FormattedText ) || ( value is FormattedTextList ) || ( value is List<FormattedText> )
        || ( value is char ) || ( value is Enum ) || ( value is Guid ) )
        return DataType.Text;

      if( ( value != null ) && !IsNumber( value ) && !IsText( value ) && !IsDateTime( value ) && !IsTimeSpan( value ) && !IsBoolean( value ) )
        throw new InvalidDataException( "Cell value at " + HelperFunctions.CreateCellAddress( rowId, columnId ) + " of type " + value.GetType().Name + " must be a Number, Text, Boolean, DateTime or TimeSpan." );

      return GetValueType( value );
    }

    /// <summary>
    /// Text as the value it spells: a number (invariant culture), a boolean, a date, else the text
    /// itself; empty text is no value.
    /// </summary>
    internal static object ConvertStringToValueType( string value )
    {
      if( string.IsNullOrEmpty( value ) )
        return null;

      double number;
      if( double.TryParse( value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number ) )
        return number;

      bool boolean;
      if( bool.TryParse( value, out boolean ) )
        return boolean;

      DateTime dateTime;
      if( DateTime.TryParse( value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime ) )
        return dateTime;

      return value;
    }

    internal static object GetValueFromString( string value )
    {
      return ConvertStringToValueType( value );
    }

    internal static string RemoveWhiteSpaces( string value )
    {
      if( value == null )
        return null;

      return new string( value.Where( character => !char.IsWhiteSpace( character ) ).ToArray() );
    }

    internal static string Replace( string source, string oldValue, string newValue, StringComparison comparisonType )
    {
      if( string.IsNullOrEmpty( source ) || string.IsNullOrEmpty( oldValue ) )
        return source;

      var result = new StringBuilder();
      int previousIndex = 0;
      int index = source.IndexOf( oldValue, comparisonType );
      while( index >= 0 )
      {
        result.Append( source, previousIndex, index - previousIndex );
        result.Append( newValue );
        previousIndex = index + oldValue.Length;
        index = source.IndexOf( oldValue, previousIndex, comparisonType );
      }
      result.Append( source, previousIndex, source.Length - previousIndex );

      return result.ToString();
    }

    /// <summary>
    /// In text cells each occurrence of a text searchValue is replaced; any other cell whose value
    /// equals searchValue gets newValue. Returns the number of cells changed.
    /// </summary>
    internal static int ReplaceContent( object searchValue, object newValue, IEnumerable<Cell> cells )
    {
      if( ( searchValue == null ) || ( cells == null ) )
        return 0;

      int count = 0;
      foreach( var cell in cells.ToList() )
      {
        var value = cell.Value;
        if( value == null )
          continue;

        var text = value as string;
        var searchText = searchValue as string;
        if( ( text != null ) && ( searchText != null ) && ( searchText.Length > 0 ) )
        {
          if( text.Contains( searchText ) )
          {
            if( text == searchText )
              cell.Value = newValue;
            else
              cell.Value = text.Replace( searchText, ( newValue != null ) ? newValue.ToString() : string.Empty );
            count++;
          }
        }
        else if( object.Equals( value, searchValue ) || ( IsNumber( value ) && IsNumber( searchValue ) && Convert.ToDouble( value ) == Convert.ToDouble( searchValue ) ) )
        {
          cell.Value = newValue;
          count++;
        }
      }
      return count;
    }

    internal static int ReplaceContents<TSearch, TNew>( IEnumerable<TSearch> searchValues, IEnumerable<TNew> newValues, IEnumerable<Cell> cells )
    {
      if( ( searchValues == null ) || ( newValues == null ) )
        throw new ArgumentNullException( "searchValues and newValues can't be null." );

      var searchList = searchValues.ToList();
      var newList = newValues.ToList();
      if( searchList.Count != newList.Count )
        throw new InvalidDataException( "There must be as many new values as search values." );

      var cellList = cells.ToList();
      int count = 0;
      for( int i = 0; i < searchList.Count; i++ )
      {
        count += ReplaceContent( searchList[ i ], newList[ i ], cellList );
      }
      return count;
    }

    #endregion

    #region Styles

    internal static void UpdateCellsStyleProperty( IEnumerable<Cell> cells, string propertyName, object newPropertyValue )
    {
      if( cells == null )
        return;

      foreach( var cell in cells.ToList() )
      {
        cell.SetStyleProperty( propertyName, newPropertyValue );
      }
    }

    /// <summary>
    /// topLeft and bottomRight are (column, row) corners of the styled area. An outline border
    /// goes on the cells of its edge, an inner (Horizontal/Vertical) border on the inner edges, a
    /// diagonal on every cell.
    /// </summary>
    internal static void UpdateCellsStyleBorderProperty( IEnumerable<Cell> cells, Xceed.Drawing.Point topLeft, Xceed.Drawing.Point bottomRight, string propertyName, object newPropertyValue )
    {
      var borderProperty = BorderCollection.GetBorderProperty( propertyName );
      if( ( cells == null ) || ( borderProperty == null ) )
        return;

      foreach( var cell in cells.ToList() )
      {
        if( ( cell.ColumnId < topLeft.X ) || ( cell.ColumnId > bottomRight.X ) || ( cell.RowId < topLeft.Y ) || ( cell.RowId > bottomRight.Y ) )
          continue;

        switch( borderProperty.Item1 )
        {
          case BorderType.Left:
            if( cell.ColumnId == topLeft.X )
              cell.SetStyleProperty( propertyName, newPropertyValue );
            break;
          case BorderType.Right:
            if( cell.ColumnId == bottomRight.X )
              cell.SetStyleProperty( propertyName, newPropertyValue );
            break;
          case BorderType.Top:
            if( cell.RowId == topLeft.Y )
              cell.SetStyleProperty( propertyName, newPropertyValue );
            break;
          case BorderType.Bottom:
            if( cell.RowId == bottomRight.Y )
              cell.SetStyleProperty( propertyName, newPropertyValue );
            break;
          case BorderType.Horizontal:
            if( cell.RowId != bottomRight.Y )
              cell.SetStyleProperty( BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Bottom ), newPropertyValue );
            if( cell.RowId != topLeft.Y )
              cell.SetStyleProperty( BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Top ), newPropertyValue );
            break;
          case BorderType.Vertical:
            if( cell.ColumnId != bottomRight.X )
              cell.SetStyleProperty( BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Right ), newPropertyValue );
            if( cell.ColumnId != topLeft.X )
              cell.SetStyleProperty( BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Left ), newPropertyValue );
            break;
          default:
            cell.SetStyleProperty( propertyName, newPropertyValue );
            break;
        }
      }
    }

    #endregion

    #region Units

    internal static long ConvertToEmu( double value, Units unit )
    {
      return ( long )Math.Round( value * HelperFunctions.GetEmuPerUnit( unit ) );
    }

    internal static double ConvertToMeasure( double emu, Units unit )
    {
      return emu / HelperFunctions.GetEmuPerUnit( unit );
    }

    internal static float ConvertToMesure( float emu, Units unit )
    {
      return ( float )( emu / HelperFunctions.GetEmuPerUnit( unit ) );
    }

    /// <summary>
    /// A column width in characters of font's "0" as points: whole pixels of the characters plus
    /// the 5 pixel padding, at 0.75 point per pixel.
    /// </summary>
    internal static double ConvertWidthToPoint( double width, IReadonlyFont font )
    {
      double digitWidth = ( font != null ) ? Xceed.Drawing.Font.GetTextWidth( "0", font.Name, Convert.ToSingle( font.Size ) ) : 0;
      if( digitWidth <= 0 )
        digitWidth = 7;

      var pixels = Math.Truncate( ( ( 256 * width + Math.Truncate( 128 / digitWidth ) ) / 256 ) * digitWidth );
      return pixels * 0.75;
    }

    private static double GetEmuPerUnit( Units unit )
    {
      switch( unit )
      {
        case Units.Inch:
          return 914400d;
        case Units.Cm:
          return 360000d;
        case Units.Mm:
          return 36000d;
        case Units.Point:
          return 12700d;
        default:
          return 1d;
      }
    }

    #endregion

    #region Parts

    internal static PackagePart GetThemePart( Package package )
    {
      return package.GetParts().FirstOrDefault( p => p.ContentType.Equals( ThemeType, StringComparison.CurrentCultureIgnoreCase ) );
    }

    /// <summary>
    /// Adds /xl/theme/theme1.xml from the default theme resource, related to the workbook part.
    /// </summary>
    internal static void AddDefaultTheme( Package package )
    {
      var themeUri = new Uri( "/xl/theme/theme1.xml", UriKind.Relative );
      if( package.PartExists( themeUri ) )
        package.DeletePart( themeUri );

      var themePart = package.CreatePart( themeUri, ThemeType, CompressionOption.Maximum );
      var themeDoc = DecompressXMLResource( GetResources( ResourceType.DefaultTheme ) );
      using( var writer = new StreamWriter( new PackagePartStream( themePart.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
      {
        themeDoc.Save( writer );
      }

      GetMainWorkbookPart( package ).CreateRelationship( themeUri, TargetMode.Internal, ThemeRelationType );
    }

    /// <summary>
    /// Rewrites the drawing part of the worksheet's pictures; returns the id of the worksheet's
    /// relationship to it.
    /// </summary>
    internal static string AddDrawing( Package package, Drawing drawing )
    {
      var drawingUri = new Uri( drawing.UriString, UriKind.Relative );
      var drawingPart = HelperFunctions.CreateNewPart( package, drawingUri, DrawingType );
      drawing.Write( package, drawingPart );

      return GetWorksheetPart( package, drawing.Worksheet ).CreateRelationship( drawingUri, TargetMode.Internal, DrawingRelationType ).Id;
    }

    /// <summary>
    /// Rewrites the comments part and the VML drawing of the notes; returns the id of the
    /// worksheet's relationship to the VML drawing (the legacyDrawing element).
    /// </summary>
    internal static string AddAnnotation( Package package, AnnotationCollection annotations )
    {
      var commentsUri = new Uri( annotations.UriString, UriKind.Relative );
      var vmlUri = new Uri( annotations.Drawing.UriString, UriKind.Relative );
      var commentsPart = HelperFunctions.CreateNewPart( package, commentsUri, CommentsType );
      var vmlPart = HelperFunctions.CreateNewPart( package, vmlUri, VmlDrawingType );

      annotations.Write( commentsPart, vmlPart );

      var worksheetPart = GetWorksheetPart( package, annotations.Worksheet );
      worksheetPart.CreateRelationship( commentsUri, TargetMode.Internal, CommentsRelationType );
      return worksheetPart.CreateRelationship( vmlUri, TargetMode.Internal, VmlDrawingRelationType ).Id;
    }

    internal static void AddThreadComments( Package package, ThreadCommentCollection comments )
    {
      var commentsUri = new Uri( comments.UriString, UriKind.Relative );
      var commentsPart = HelperFunctions.CreateNewPart( package, commentsUri, ThreadedCommentsType );
      comments.Write( commentsPart );

      GetWorksheetPart( package, comments.Worksheet ).CreateRelationship( commentsUri, TargetMode.Internal, ThreadedCommentRelationType );
    }

    internal static void AddPersons( Package package, PersonCollection persons )
    {
      var personsUri = new Uri( "/xl/persons/person.xml", UriKind.Relative );
      var mainWorkbookPart = GetMainWorkbookPart( package );
      foreach( var relationship in mainWorkbookPart.GetRelationshipsByType( PersonRelationType ).ToList() )
      {
        mainWorkbookPart.DeleteRelationship( relationship.Id );
      }

      var personsPart = HelperFunctions.CreateNewPart( package, personsUri, PersonType );
      persons.Write( personsPart );

      mainWorkbookPart.CreateRelationship( personsUri, TargetMode.Internal, PersonRelationType );
    }

    /// <summary>
    /// A new picture's image goes into a new /xl/media part; a read picture keeps its part.
    /// Returns the id of the drawing's relationship to the image.
    /// </summary>
    internal static string AddPicturePart( Package package, PackagePart drawingPackagePart, Picture picture )
    {
      Uri imageUri;
      if( picture.Stream != null )
      {
        var extension = HelperFunctions.GetImageExtension( picture.Format );
        int index = 1;
        do
        {
          imageUri = new Uri( "/xl/media/image" + ( index++ ).ToString() + "." + extension, UriKind.Relative );
        }
        while( package.PartExists( imageUri ) );

        var imagePart = package.CreatePart( imageUri, "image/" + ( ( extension == "jpg" ) ? "jpeg" : ( extension == "tif" ) ? "tiff" : extension ), CompressionOption.NotCompressed );
        using( var imageStream = imagePart.GetStream( FileMode.Create, FileAccess.Write ) )
        {
          picture.Stream.Position = 0;
          CopyStream( picture.Stream, imageStream );
        }
      }
      else if( !string.IsNullOrEmpty( picture.UriString ) )
      {
        imageUri = PackUriHelper.ResolvePartUri( drawingPackagePart.Uri, new Uri( picture.UriString, UriKind.Relative ) );
      }
      else
      {
        throw new InvalidDataException( "The picture " + picture.Name + " has no image." );
      }

      return drawingPackagePart.CreateRelationship( imageUri, TargetMode.Internal, ImageRelationType ).Id;
    }

    /// <summary>
    /// Relates the worksheet part to the hyperlink's external target (a mailto: one for an
    /// e-mail address); returns the relationship id.
    /// </summary>
    internal static string AddHyperlink( PackagePart worksheetPackagePart, Hyperlink hyperlink )
    {
      var destination = hyperlink.DestinationAddress ?? string.Empty;
      if( ( hyperlink.Type == HyperlinkType.Email ) && !destination.StartsWith( "mailto:", StringComparison.OrdinalIgnoreCase ) )
        destination = "mailto:" + destination;

      return worksheetPackagePart.CreateRelationship( new Uri( destination, UriKind.RelativeOrAbsolute ), TargetMode.External, HyperlinkRelationType ).Id;
    }

    /// <summary>
    /// The id of the worksheet's relationship to the table part, created when missing (the
    /// worksheet part is rewritten on each save).
    /// </summary>
    internal static string GetTableRelationshipId( Table table )
    {
      var worksheetPart = GetWorksheetPart( table.Workbook.Package, table.Worksheet );
      var tableUri = new Uri( table.UriString, UriKind.Relative );

      var relationship = worksheetPart.GetRelationshipsByType( TableRelationType )
        .FirstOrDefault( r => PackUriHelper.ResolvePartUri( worksheetPart.Uri, r.TargetUri ) == PackUriHelper.ResolvePartUri( worksheetPart.Uri, tableUri ) );
      if( relationship != null )
        return relationship.Id;

      return worksheetPart.CreateRelationship( tableUri, TargetMode.Internal, TableRelationType ).Id;
    }

    /// <summary>
    /// Creates on part the relationships it does not have yet.
    /// </summary>
    internal static void WriteRelationships<T>( Workbook workbook, PackagePart part, IEnumerable<T> relationshipsData ) where T : RelationshipData
    {
      if( ( part == null ) || ( relationshipsData == null ) )
        return;

      foreach( var relationshipData in relationshipsData )
      {
        if( part.RelationshipExists( relationshipData.Id ) )
          continue;

        var targetMode = ( relationshipData.TargetMode == "External" ) ? TargetMode.External : TargetMode.Internal;
        part.CreateRelationship( new Uri( relationshipData.Target, UriKind.RelativeOrAbsolute ), targetMode, relationshipData.Type, relationshipData.Id );
      }
    }

    private static PackagePart GetWorksheetPart( Package package, Worksheet worksheet )
    {
      return package.GetPart( new Uri( worksheet.UriString, UriKind.Relative ) );
    }

    /// <summary>
    /// A new empty part at uri; an older part there is deleted first.
    /// </summary>
    private static PackagePart CreateNewPart( Package package, Uri uri, string contentType )
    {
      if( package.PartExists( uri ) )
        DeletePart( package, uri );

      return package.CreatePart( uri, contentType, CompressionOption.Maximum );
    }

    /// <summary>
    /// Deletes a part with its relationships part: Mono's Package keeps a broken relationships
    /// part of a deleted part, and a new part of the same name then fails to take relationships.
    /// </summary>
    internal static void DeletePart( Package package, Uri uri )
    {
      var relationshipsUri = PackUriHelper.GetRelationshipPartUri( uri );
      if( package.PartExists( relationshipsUri ) )
        package.DeletePart( relationshipsUri );

      package.DeletePart( uri );
    }

    private static string GetImageExtension( System.Drawing.Imaging.ImageFormat format )
    {
      if( System.Drawing.Imaging.ImageFormat.Jpeg.Equals( format ) )
        return "jpg";
      if( System.Drawing.Imaging.ImageFormat.Gif.Equals( format ) )
        return "gif";
      if( System.Drawing.Imaging.ImageFormat.Tiff.Equals( format ) )
        return "tif";
      if( System.Drawing.Imaging.ImageFormat.Bmp.Equals( format ) )
        return "bmp";

      return "png";
    }

    #endregion
  }
}
