using System;
using System.Linq;
using System.Text;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Holds a cell's number format and alignment. The number format is either a predefined id or a
  /// custom format code, never both: setting one resets the other.
  /// </summary>
  public class Style
  {
    internal static readonly int DefaultGeneralPredefinedFormat = 0;
    internal static readonly int DefaultDatePredefinedFormat = 14;
    internal static readonly int DefaultDateTimePredefinedFormat = 22;
    internal static readonly int DefaultTimeSpanPredefinedFormat = 21;
    internal static readonly Alignment DefaultAlignment =
      new Alignment( HorizontalAlignment.General, VerticalAlignment.Bottom );
    /// <summary>
    /// OLE automation dates count days from this base date.
    /// </summary>
    internal static readonly DateTime DefaultOLEDate = new DateTime( 1899, 12, 30 );

    string m_customFormat;
    int m_predefinedNumberFormatId;

    Alignment _alignment = new Alignment();

    /// <summary>
    /// Starts as the general format (id 0) with no custom code, so IsValid returns false until
    /// something changes.
    /// </summary>
    internal Style()
    {
      Licenser.VerifyLicense();

      PredefinedNumberFormatId = DefaultGeneralPredefinedFormat;
      CustomFormat = string.Empty;
    }

    public Alignment Alignment
    {
      get
      {
        return _alignment;
      }
      set
      {
        if( _alignment != value )
        {
          _alignment = value;
        }
      }
    }

    public string CustomFormat
    {
      get
      {
        return m_customFormat;
      }
      set
      {
        if( m_customFormat != value )
        {
          m_customFormat = value;
          // Setting a custom code falls back to id 0, so PredefinedNumberFormatId stays 0 whenever
          // a custom code is in use.
          m_predefinedNumberFormatId = DefaultGeneralPredefinedFormat;
        }
      }
    }

    public int PredefinedNumberFormatId
    {
      get
      {
        return m_predefinedNumberFormatId;
      }
      set
      {
        if( m_predefinedNumberFormatId != value )
        {
          m_predefinedNumberFormatId = value;
          // Setting a nonzero predefined id clears the custom code. Setting it to the id it
          // already holds clears nothing.
          m_customFormat = string.Empty;
        }
      }
    }

    /// <summary>
    /// Built-in number format ids are 0-4, 9-22, 37-40 and 45-49. Any other id, for example 164,
    /// must be looked up in the workbook's custom formats.
    /// </summary>
    internal static bool IsPredefinedFormatNumberId( int numberToTest )
    {
      if( ( numberToTest >= 0 && numberToTest <= 4 )
        || ( numberToTest >= 9 && numberToTest <= 22 )
        || ( numberToTest >= 37 && numberToTest <= 40 )
        || ( numberToTest >= 45 && numberToTest <= 49 ) )
      {
        return true;
      }
      return false;
    }

    internal static bool IsPredefinedFormatDateId( int numberToTest )
    {
      return ( numberToTest >= 14 && numberToTest <= 22 ) || ( numberToTest >= 45 && numberToTest <= 47 );
    }

    internal static string GetHorizontalAlignmentFromEnum( HorizontalAlignment value )
    {
      switch( value )
      {
        case HorizontalAlignment.General:
          return "general";
        case HorizontalAlignment.Left:
          return "left";
        case HorizontalAlignment.Center:
          return "center";
        case HorizontalAlignment.Right:
          return "right";
        case HorizontalAlignment.Fill:
          return "fill";
        case HorizontalAlignment.CenterAcrossSelection:
          return "centerContinuous";
        case HorizontalAlignment.Justify:
          return "justify";
        case HorizontalAlignment.Distributed:
          return "distributed";
        default:
          throw new InvalidOperationException( "Unknown Horizontal Alignment value." );
      }
    }

    internal static HorizontalAlignment GetHorizontalAlignmentFromString( string value )
    {
      switch( value )
      {
        case "general":
          return HorizontalAlignment.General;
        case "left":
          return HorizontalAlignment.Left;
        case "center":
          return HorizontalAlignment.Center;
        case "right":
          return HorizontalAlignment.Right;
        case "fill":
          return HorizontalAlignment.Fill;
        case "centerContinuous":
          return HorizontalAlignment.CenterAcrossSelection;
        case "justify":
          return HorizontalAlignment.Justify;
        case "distributed":
          return HorizontalAlignment.Distributed;
        default:
          throw new InvalidOperationException( "Unknown Horizontal Alignment value." );
      }
    }

    internal static string GetVerticalAlignmentFromEnum( VerticalAlignment value )
    {
      switch( value )
      {
        case VerticalAlignment.Bottom:
          return "bottom";
        case VerticalAlignment.Center:
          return "center";
        case VerticalAlignment.Top:
          return "top";
        case VerticalAlignment.Justify:
          return "justify";
        case VerticalAlignment.Distributed:
          return "distributed";
        default:
          throw new InvalidOperationException( "Unknown Vertical Alignment value." );
      }
    }

    internal static VerticalAlignment GetVerticalAlignmentFromString( string value )
    {
      switch( value )
      {
        case "bottom":
          return VerticalAlignment.Bottom;
        case "center":
          return VerticalAlignment.Center;
        case "top":
          return VerticalAlignment.Top;
        case "justify":
          return VerticalAlignment.Justify;
        case "distributed":
          return VerticalAlignment.Distributed;
        default:
          throw new InvalidOperationException( "Unknown Vertical Alignment value." );
      }
    }

    /// <summary>
    /// The TimeSpan ranges sit inside the date ranges, so this check must run first. For example,
    /// id 21 would otherwise be read as a DateTime.
    /// </summary>
    internal DataType GetDataTypeFromFormat()
    {
      if( IsPredefinedTimeSpanFormatNumberId( PredefinedNumberFormatId ) )
        return DataType.TimeSpan;

      if( IsPredefinedDateFormatNumberId( PredefinedNumberFormatId ) )
        return DataType.DateTime;

      if( !string.IsNullOrEmpty( CustomFormat ) )
      {
        // Any of these letters in the custom code, in either case, counts as a date format. Quoted
        // literals, escaped characters and bracketed sections other than elapsed time are ignored.
        char[] dateTimeValues = new char[] { 'y', 'm', 'd', 'h', 's' };
        if( RemoveLiteralText( CustomFormat ).ToLower().Any( c => dateTimeValues.Contains( c ) ) )
        {
          return DataType.DateTime;
        }
      }

      return DataType.Number;
    }

    /// <summary>
    /// Copies the number format and alignment from the loaded cellXfs entry at styleId and returns
    /// that entry. Returns null when there is no cache, the id is negative, or the id is past the
    /// end of the list.
    /// </summary>
    internal XFormat Update( Styles stylesCache, int styleId )
    {
      if( stylesCache == null || styleId < 0 )
        return null;

      var allCellXfs = stylesCache.CellXfsLoaded;
      if( styleId < allCellXfs.Count )
      {
        XFormat cellXFormat = allCellXfs[ styleId ];
        // NumFmtId is stored as text. int.Parse throws if it is not numeric.
        int numFmtId = int.Parse( cellXFormat.NumFmtId );

        if( IsPredefinedFormatNumberId( numFmtId ) )
        {
          PredefinedNumberFormatId = numFmtId;
        }
        else
        {
          NumFormat numFmt = stylesCache.NumFmts.Values.FirstOrDefault(
            numFormat => numFormat.NumFmtId == cellXFormat.NumFmtId );
          // If an id is neither built in nor present in NumFmts, the format is left as it was.
          if( numFmt != null )
          {
            CustomFormat = numFmt.FormatCode;
          }
        }

        // A default alignment is not copied, so an alignment that was already set on this style is
        // kept.
        if( !cellXFormat.Alignment.Equals( DefaultAlignment ) )
        {
          Alignment = cellXFormat.Alignment;
        }
        return cellXFormat;
      }
      return null;
    }

    /// <summary>
    /// True when any part of the style differs from the defaults, meaning the cell needs its own
    /// cellXfs entry.
    /// </summary>
    internal bool IsValid()
    {
      return PredefinedNumberFormatId != DefaultGeneralPredefinedFormat || !string.IsNullOrEmpty( CustomFormat ) || !Alignment.Equals( DefaultAlignment );
    }

    private static bool IsPredefinedDateFormatNumberId( int numberToTest )
    {
      return ( numberToTest >= 14 && numberToTest <= 22 ) || ( numberToTest >= 45 && numberToTest <= 47 );
    }

    private static string RemoveLiteralText( string format )
    {
      var result = new StringBuilder();
      for( int i = 0; i < format.Length; i++ )
      {
        char c = format[ i ];
        if( c == '"' )
        {
          int end = format.IndexOf( '"', i + 1 );
          i = ( end < 0 ) ? format.Length : end;
        }
        else if( c == '\\' || c == '_' || c == '*' )
        {
          i++;
        }
        else if( c == '[' && format.IndexOf( ']', i + 1 ) >= 0 )
        {
          int end = format.IndexOf( ']', i + 1 );
          string section = format.Substring( i + 1, end - i - 1 );
          if( section.Length > 0 && section.ToLower().All( ch => ch == 'h' || ch == 'm' || ch == 's' ) )
            result.Append( section );
          i = end;
        }
        else
        {
          result.Append( c );
        }
      }
      return result.ToString();
    }

    private static bool IsPredefinedTimeSpanFormatNumberId( int numberToTest )
    {
      return ( numberToTest >= 20 && numberToTest <= 21 ) || ( numberToTest >= 45 && numberToTest <= 46 );
    }
  }
}
