/*
 * Static helpers that build and prune the parts of a SpreadsheetML package (workbook, styles,
 * shared strings, worksheets, tables, calculation chains) through System.IO.Packaging, plus
 * conversions between cell addresses, column letters and ids, colours and value types. Parts are
 * found by content type. Most helpers reach the main workbook part through GetMainWorkbookPart, so
 * the workbook part must exist before styles, shared strings or worksheets are added. The removal
 * helpers copy relationship and part lists with ToList before deleting, because deleting while
 * enumerating the live package collections would invalidate them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using Xceed.Document.NET;

namespace Xceed.Workbooks.NET
{
  #region HelperFunctions class

  internal partial class HelperFunctions
  {
    /// <summary>
    /// Content types that the part lookups compare against, ignoring case.
    /// </summary>
    internal const string SharedStringsType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";
    internal const string SheetType = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
    internal const string StylesType = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";
    internal const string WorkbookType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
    internal const string TableType = "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml";
    internal const string CalcChainType = "application/vnd.openxmlformats-officedocument.spreadsheetml.calcChain+xml";
    internal const string ThemeType = "application/vnd.openxmlformats-officedocument.theme+xml";
    /// <summary>
    /// Relationship types used both when linking parts and when finding links to delete.
    /// </summary>
    internal const string SharedStringRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings";
    internal const string StylesRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";
    internal const string WorkbookRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
    internal const string WorksheetRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";
    internal const string TableRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/table";
    internal const string CalcChainRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/calcChain";

    internal static XDocument AddWorkbook( Package package )
    {
      // The workbook part is linked from the package root, which makes it the document's main
      // part.
      var workbookPart = package.CreatePart( new Uri( "/xl/workbook.xml", UriKind.Relative ), WorkbookType, CompressionOption.Normal );
      package.CreateRelationship( workbookPart.Uri, TargetMode.Internal, WorkbookRelationType );

      XDocument workbookDoc;
      // Opening with FileMode.Create empties the part. Nothing is written to it here; the XML
      // lives only in the returned XDocument.
      using( new StreamReader( workbookPart.GetStream( FileMode.Create, FileAccess.ReadWrite ) ) )
      {
        workbookDoc = XDocument.Parse( "<?xml version='1.0' encoding='utf-8' standalone='yes'?>\r\n"
                                     + "              <workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">\r\n"
                                     + "                <bookViews>\r\n"
                                     + "                  <workbookView/>\r\n"
                                     + "                </bookViews>\r\n"
                                     + "                <sheets/>\r\n"
                                     + "              </workbook>" );
      }

      return workbookDoc;
    }

    internal static void AddDefaultStyles( Package package )
    {
      var stylesPart = package.CreatePart( new Uri( "/xl/styles.xml", UriKind.Relative ), StylesType, CompressionOption.Maximum );
      // The default styles come from a gzip-compressed embedded resource.
      var stylesDoc = DecompressXMLResource( GetResources( ResourceType.DefaultStyle ) );

      using( var writer = new StreamWriter( new PackagePartStream( stylesPart.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
      {
        stylesDoc.Save( writer, SaveOptions.None );
      }

      // Styles are linked from the main workbook part, not the package root, and Single requires
      // that part to exist exactly once.
      GetMainWorkbookPart( package ).CreateRelationship( stylesPart.Uri, TargetMode.Internal, StylesRelationType );
    }

    internal static void RemoveWorksheets( XElement mainWorkbookXElement, Package package )
    {
      var sheets = mainWorkbookXElement.Element( XName.Get( "sheets", Workbook.s_ns.NamespaceName ) );
      if( sheets != null )
      {
        // Only the children of sheets are removed; the empty sheets element stays in the workbook
        // XML.
        sheets.RemoveAll();
      }

      var mainWorkbookPart = GetMainWorkbookPart( package );
      foreach( var relationship in mainWorkbookPart.GetRelationshipsByType( WorksheetRelationType ).ToList() )
      {
        mainWorkbookPart.DeleteRelationship( relationship.Id );
      }

      foreach( var worksheetPart in GetWorksheetParts( package ).ToList() )
      {
        DeletePart( package, worksheetPart.Uri );
      }
    }

    internal static void RemoveTableParts( WorksheetCollection worksheets, Package package )
    {
      foreach( Worksheet worksheet in worksheets )
      {
        // Sheet part names follow the 1-based pattern also used by AddWorksheet, so worksheet Id 0
        // maps to /xl/worksheets/sheet1.xml.
        var sheetUri = new Uri( "/xl/worksheets/sheet" + ( worksheet.Id + 1 ).ToString() + ".xml", UriKind.Relative );
        if( package.PartExists( sheetUri ) )
        {
          var sheetPart = package.GetPart( sheetUri );
          if( sheetPart != null )
          {
            foreach( var relationship in sheetPart.GetRelationshipsByType( TableRelationType ).ToList() )
            {
              sheetPart.DeleteRelationship( relationship.Id );
            }
          }
        }
      }

      // Once the links are gone, every table part in the package is deleted, including parts whose
      // sheet was not matched above.
      foreach( var tablePart in GetTableParts( package ).ToList() )
      {
        package.DeletePart( tablePart.Uri );
      }
    }

    internal static void RemoveCalculationChains( Package package )
    {
      var mainWorkbookPart = GetMainWorkbookPart( package );
      foreach( var relationship in mainWorkbookPart.GetRelationshipsByType( CalcChainRelationType ).ToList() )
      {
        mainWorkbookPart.DeleteRelationship( relationship.Id );

        // Calculation chain parts are deleted inside the relationship loop, so when the workbook
        // part has no such relationship the parts are left in place.
        foreach( var calcChainPart in package.GetParts().Where( p => p.ContentType.Equals( CalcChainType, StringComparison.CurrentCultureIgnoreCase ) ).ToList() )
        {
          package.DeletePart( calcChainPart.Uri );
        }
      }
    }

    internal static Color GetThemeColor( Package package, int themeIndex )
    {
      // Single throws unless the package holds exactly one theme part.
      var themePart = package.GetParts().Single( p => p.ContentType.Equals( ThemeType, StringComparison.CurrentCultureIgnoreCase ) );
      var xmlReader = XmlReader.Create( themePart.GetStream() );

      // themeIndex counts from 1 over the sysClr and srgbClr elements inside clrScheme, in
      // document order. A value of 0, or one past the last colour, ends in the exception below.
      if( xmlReader.ReadToDescendant( "clrScheme", Workbook.s_drawingNs.NamespaceName ) )
      {
        int colorIndex = 0;
        while( xmlReader.Read() )
        {
          if( xmlReader.NodeType == XmlNodeType.Element )
          {
            if( ( xmlReader.LocalName == "sysClr" ) || ( xmlReader.LocalName == "srgbClr" ) )
            {
              if( ++colorIndex == themeIndex )
              {
                // A system colour carries its RGB in lastClr, an explicit colour in val.
                string colorValue = ( xmlReader.LocalName == "sysClr" ) ? xmlReader.GetAttribute( "lastClr" ) : xmlReader.GetAttribute( "val" );
                if( !string.IsNullOrEmpty( colorValue ) )
                  return Color.FromArgb( 255, Color.FromArgb( int.Parse( colorValue, NumberStyles.HexNumber ) ) );
              }
            }
          }

          // Reading stops at the end of clrScheme, so colours elsewhere in the theme are never
          // counted.
          if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.LocalName == "clrScheme" ) )
            break;
        }
      }

      throw new InvalidDataException( "Can't find themeIndex " + themeIndex.ToString() + " in themes." );
    }

    /// <summary>
    /// Replaces any existing shared strings part and relationship with a new empty part, and
    /// returns that part for the caller to fill.
    /// </summary>
    internal static PackagePart AddSharedStrings( Package package )
    {
      var sharedStringsUri = new Uri( "/xl/sharedStrings.xml", UriKind.Relative );
      var mainWorkbookPart = GetMainWorkbookPart( package );

      // Any earlier link and part are dropped first, so calling this twice still leaves a single
      // shared strings part.
      var relationship = mainWorkbookPart.GetRelationshipsByType( SharedStringRelationType ).FirstOrDefault();
      if( relationship != null )
      {
        mainWorkbookPart.DeleteRelationship( relationship.Id );
      }

      if( package.PartExists( sharedStringsUri ) )
      {
        package.DeletePart( sharedStringsUri );
      }

      mainWorkbookPart.CreateRelationship( sharedStringsUri, TargetMode.Internal, SharedStringRelationType );
      return package.CreatePart( sharedStringsUri, SharedStringsType, CompressionOption.Maximum );
    }

    internal static string AddWorksheet( Package package, Worksheet worksheet )
    {
      // The part name is 1-based on worksheet.Id, matching RemoveTableParts, and the sheet's XML
      // is written into the part before it is linked.
      var worksheetPart = package.CreatePart( new Uri( "/xl/worksheets/sheet" + ( worksheet.Id + 1 ).ToString() + ".xml", UriKind.Relative ), SheetType, CompressionOption.Maximum );
      var stream = new PackagePartStream( worksheetPart.GetStream( FileMode.Create, FileAccess.Write ) );
      worksheet.Write( stream );

      // The worksheet part is linked from the main workbook part, and the new relationship's id is
      // returned.
      return GetMainWorkbookPart( package ).CreateRelationship( worksheetPart.Uri, TargetMode.Internal, WorksheetRelationType ).Id;
    }

    internal static string AddTablePart( Package package, PackagePart sheetPackagePart, Table table )
    {
      // Table part names use table.Id directly, not Id + 1 as sheet names do.
      var tablePart = package.CreatePart( new Uri( "/xl/tables/table" + table.Id.ToString() + ".xml", UriKind.Relative ), TableType, CompressionOption.Maximum );
      using( var stream = new PackagePartStream( tablePart.GetStream( FileMode.Create, FileAccess.Write ) ) )
      {
        table.Write( stream );
      }
      // The table records the name of its part, taken after the part has been created.
      table.UriString = tablePart.Uri.OriginalString;

      // The table is linked from its sheet's part, not from the workbook part, and that
      // relationship id is returned.
      return sheetPackagePart.CreateRelationship( tablePart.Uri, TargetMode.Internal, TableRelationType ).Id;
    }

    internal static PackagePart GetMainWorkbookPart( Package package )
    {
      // Single throws when the package has no workbook part or more than one.
      return package.GetParts().Single( p => p.ContentType.Equals( WorkbookType, StringComparison.CurrentCultureIgnoreCase ) );
    }

    internal static PackagePart GetSharedStringsPart( Package package )
    {
      return package.GetParts().Single( p => p.ContentType.Equals( SharedStringsType, StringComparison.CurrentCultureIgnoreCase ) );
    }

    internal static IEnumerable<PackagePart> GetTableParts( Package package )
    {
      // The table and worksheet lookups return lazy queries over GetParts, so callers that delete
      // parts copy the results first.
      return package.GetParts().Where( p => p.ContentType.Equals( TableType, StringComparison.CurrentCultureIgnoreCase ) );
    }

    internal static IEnumerable<PackagePart> GetWorksheetParts( Package package )
    {
      return package.GetParts().Where( p => p.ContentType.Equals( SheetType, StringComparison.CurrentCultureIgnoreCase ) );
    }

    internal static PackagePart GetStylesPart( Package package )
    {
      return package.GetParts().Single( p => p.ContentType.Equals( StylesType, StringComparison.CurrentCultureIgnoreCase ) );
    }

    /// <summary>
    /// Copies from the input's current position until Read returns 0, reusing one buffer of
    /// bufferSize bytes. The output is neither flushed nor rewound.
    /// </summary>
    internal static void CopyStream( Stream input, Stream output, int bufferSize = 32768 )
    {
      var buffer = new byte[ bufferSize ];
      int bytesRead;
      while( ( bytesRead = input.Read( buffer, 0, buffer.Length ) ) > 0 )
      {
        output.Write( buffer, 0, bytesRead );
      }
    }

    internal static int GetColumnIdFromCellAddress( string cellAddress )
    {
      // Collects the non-digit characters that come before the first digit following them, so
      // "B12" yields "B" and column id 1. Digits before any letter are skipped.
      string columnLetters = "";
      for( int i = 0; i < cellAddress.Length; i++ )
      {
        char character = cellAddress[ i ];
        if( char.IsDigit( character ) )
        {
          if( !string.IsNullOrEmpty( columnLetters ) )
            break;
        }
        else
        {
          columnLetters += character.ToString();
        }
      }

      return ConvertLetterToNumber( columnLetters );
    }

    internal static string CreateCellAddress( int rowId, int columnId )
    {
      // Both ids are zero-based, so rowId 0 and columnId 2 give "C1".
      string rowNumber = ( rowId + 1 ).ToString();
      return ConvertNumberToLetter( columnId + 1 ) + rowNumber;
    }

    /// <summary>
    /// Turns a 1-based column number into letters in bijective base 26. For 28: remaining 27 gives
    /// 'B' with quotient 1, then remaining 0 gives 'A', so the result is "AB". Both 0 and 1 give
    /// "A".
    /// </summary>
    internal static string ConvertNumberToLetter( int number )
    {
      if( number == 0 )
        return "A";

      int remaining = number - 1;
      string letters = "";
      while( remaining >= 0 )
      {
        int letterIndex = remaining % 26;
        letters = ( ( char )( 'A' + letterIndex ) ).ToString() + letters;

        int quotient = remaining / 26;
        if( quotient == 0 )
          break;

        remaining = quotient - 1;
      }

      return letters;
    }

    /// <summary>
    /// Reads the letters in bijective base 26, ignoring case, and returns a zero-based id. "AB" is
    /// 1 * 26 + 2 = 28, returned as 27. An empty string gives -1.
    /// </summary>
    internal static int ConvertLetterToNumber( string letter )
    {
      int number = 0;
      for( int i = 0; i < letter.Length; i++ )
      {
        number *= 26;
        number += char.ToUpper( letter[ i ] ) - 'A' + 1;
      }

      return number - 1;
    }

    internal static bool IsColumnIdValid( string columnId )
    {
      if( string.IsNullOrWhiteSpace( columnId ) )
        return false;

      // Any non-letter, digits included, makes the id invalid; the length is not checked here.
      if( columnId.Any( character => !char.IsLetter( character ) ) )
        return false;

      return true;
    }

    /// <summary>
    /// A null package, or one whose FileOpenAccess throws, is reported as closed. Mono's Package
    /// does not throw there after Close, but the part streams it then gives can't be read.
    /// </summary>
    internal static bool IsPackageClosed( Package package )
    {
      if( package == null )
        return true;

      try
      {
        // Reading FileOpenAccess throws once the package is closed, and the catch below turns that
        // into true.
        _ = package.FileOpenAccess;

        // A package that passes the first check but has no parts is reported as open.
        var part = package.GetParts().FirstOrDefault();
        if( part != null )
        {
          using( var stream = part.GetStream( FileMode.Open, FileAccess.Read ) )
          {
            return !stream.CanRead;
          }
        }
      }
      catch( Exception )
      {
        return true;
      }

      return false;
    }

    internal static DataType GetValueType( object value )
    {
      // The checks run in this order and the first match wins. A value matching none, null
      // included, is treated as a number.
      if( IsNumber( value ) )
        return DataType.Number;
      if( IsText( value ) )
        return DataType.Text;
      if( IsDateTime( value ) )
        return DataType.DateTime;
      if( IsTimeSpan( value ) )
        return DataType.TimeSpan;
      if( IsBoolean( value ) )
        return DataType.Boolean;

      return DataType.Number;
    }

    internal static string ToHex( Color source )
    {
      // Each channel is padded to two uppercase hex digits, and the output is RRGGBB with alpha
      // dropped: R 10, G 200, B 3 gives "0AC803".
      string red = source.R.ToString( "X" );
      if( red.Length < 2 )
        red = "0" + red;

      string blue = source.B.ToString( "X" );
      if( blue.Length < 2 )
        blue = "0" + blue;

      string green = source.G.ToString( "X" );
      if( green.Length < 2 )
        green = "0" + green;

      return string.Format( "{0}{1}{2}", red, green, blue );
    }

    private static XDocument DecompressXMLResource( string manifest_resource_name )
    {
      XDocument xDoc = null;

      // The named manifest resource is read as a gzip stream and parsed as XML.
      using( var fs = new GZipStream( Assembly.GetExecutingAssembly().GetManifestResourceStream( manifest_resource_name ), CompressionMode.Decompress ) )
      using( var fsr = new StreamReader( fs ) )
      {
        xDoc = XDocument.Load( fsr );
      }

      return xDoc;
    }

    /// <summary>
    /// Maps a resource kind to its embedded resource name; a kind not listed gives null.
    /// </summary>
    private static string GetResources( ResourceType resType )
    {
      switch( resType )
      {
        case ResourceType.DefaultStyle:
          return "Xceed.Workbooks.NET.Resources.default_styles.xml.gz";
        case ResourceType.DefaultTheme:
          return "Xceed.Workbooks.NET.Resources.default_theme.xml.gz";
      }

      return null;
    }

    private static bool IsNumber( object value )
    {
      // Covers the built-in integer and floating-point types plus decimal; char does not count as
      // a number here.
      return value is int
          || value is double
          || value is float
          || value is byte
          || value is decimal
          || value is short
          || value is long
          || value is sbyte
          || value is ushort
          || value is uint
          || value is ulong;
    }

    private static bool IsDateTime( object value )
    {
      return value is DateTime;
    }

    private static bool IsTimeSpan( object value )
    {
      return value is TimeSpan;
    }

    private static bool IsBoolean( object value )
    {
      return value is bool;
    }

    private static bool IsText( object value )
    {
      return value is string;
    }

    internal enum ResourceType
    {
      DefaultStyle,
      DefaultTheme
    }
  }

  #endregion
}
