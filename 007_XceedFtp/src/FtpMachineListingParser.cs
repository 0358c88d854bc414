/*
 * Parses one line of a machine-readable (MLSD-style) listing: a ';'-terminated list of name=value
 * facts, a space, then the path. Facts go into a case-insensitive dictionary. Type decides folder
 * versus file, and Modify, Create and Size, when present, fill LastWrite, Created and Size.
 * ExtractFactInfo separately reads a features string to report whether a fact is supported and
 * whether it is enabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Ftp
{

  public class FtpMachineListingParser : FtpListingParser
  {
    /// <summary>
    /// Fact names, looked up without regard to case.
    /// </summary>
    public static readonly string Size = "Size";
    public static readonly string Modify = "Modify";
    public static readonly string Create = "Create";
    public static readonly string Type = "Type";
    public static readonly string Unique = "Unique";
    public static readonly string Perm = "Perm";
    public static readonly string Lang = "Lang";
    public static readonly string MediaType = "Media-Type";
    public static readonly string CharSet = "CharSet";

    public FtpMachineListingParser()
    {
    }

    public override FtpItemInfo ParseLine( string line )
    {
      if( line == null )
        return null;

      line = line.TrimStart( ' ' );

      // The first space ends the facts, so spaces inside the name are kept. For example,
      // "type=file;size=5; my file.txt" gives facts "type=file;size=5;" and name "my file.txt".
      int firstSpace = line.IndexOf( ' ', 0 );

      if( firstSpace == -1 )
        throw new ArgumentException( "line is not a valid maching listing line. Missing path space separator" );

      var factString = line.Substring( 0, firstSpace );
      var itemName = line.Substring( firstSpace+1 );

      var facts = new Dictionary<string, string>( new StringInsensitiveComparer() );

      if( factString.Length > 0 )
      {
        // "type=file;size=5;" splits into "type=file", "size=5" and a trailing "", which the next
        // line removes.
        var keyValuePair = StrictSplit( factString, ';' );
        keyValuePair.RemoveAt( keyValuePair.Count -1 ); // The last fact is always empty as always followed by a ';'

        foreach( var fact in keyValuePair )
        {
          var pair = StrictSplit( fact, '=' );
          // Dictionary.Add throws ArgumentException when the same fact appears twice, even with
          // different case.
          facts.Add( pair[ 0 ], pair[ 1 ] );
        }
      }

      DateTime? modify = null;
      DateTime? create = null;
      long? size = null;

      string value;

      if( !facts.TryGetValue( FtpMachineListingParser.Type, out value ) )
        throw new InvalidOperationException( "The \"Type\" fact must be present when using the machine listing method." );

      FtpItemType itemType;
      // Any Type value other than dir or file, compared ignoring case, gives Empty rather than
      // null. The line then produces no item but is not counted as a parser failure.
      if( String.Compare( "dir", value, true ) == 0 )
        itemType = FtpItemType.Folder;
      else if( String.Compare( "file", value, true ) == 0 )
        itemType = FtpItemType.File;
      else
        return FtpItemInfo.Empty;

      // GetFileName keeps only the part after the last directory separator.
      string name = Path.GetFileName( itemName );

      if( facts.TryGetValue( FtpMachineListingParser.Modify, out value ) )
        modify = ParseDateTime( value );

      if( facts.TryGetValue( FtpMachineListingParser.Create, out value ) )
        create = ParseDateTime( value );

      if( facts.TryGetValue( FtpMachineListingParser.Size, out value ) )
        size = long.Parse( value, CultureInfo.InvariantCulture );

      FtpItemInfo info = new FtpItemInfo();

      info.Type = itemType;
      info.Name = name;

      // Only LastWrite is set, so the item's DateTime property falls back to it.
      if( modify.HasValue )
        info.LastWrite = modify.Value;

      if( create.HasValue )
        info.Created = create.Value;

      if( size.HasValue )
        info.Size = size.Value;

      return info;
    }

    private class StringInsensitiveComparer : IEqualityComparer< string >
    {
      public bool Equals( string x, string y )
      {
        return String.Equals( x, y, StringComparison.OrdinalIgnoreCase );
      }

      /// <summary>
      /// Hashing by length keeps strings that are equal ignoring case on equal hashes, because an
      /// ordinal case-insensitive match requires equal lengths.
      /// </summary>
      public int GetHashCode( string obj )
      {
        if( obj == null )
          return 0;
        else
          return obj.Length;
      }
    }
    
    internal static void ExtractFactInfo( string factsFeatureString, string fact, out bool available, out bool active )
    {
      if( factsFeatureString == null )
        throw new ArgumentNullException( "factsFeatureString" );

      if( fact == null )
        throw new ArgumentNullException( "fact" );

      factsFeatureString = factsFeatureString.TrimStart( ' ' );
      // The leading ';' lets the first fact match the same ";fact;" pattern as the rest. For
      // example, "Type*;Size;" becomes ";Type*;Size;", where Type is available and active and Size
      // is available but not active.
      factsFeatureString = ";" + factsFeatureString;

      string activeValue = ";" + fact + "*;";
      string notActiveValue = ";" + fact + ";";

      // The '*' form is checked first, and a fact is found only if a ';' follows it in the string.
      if( factsFeatureString.IndexOf( activeValue, StringComparison.OrdinalIgnoreCase ) >= 0 )
      {
        available = true;
        active = true;
        return;
      }

      if( factsFeatureString.IndexOf( notActiveValue, StringComparison.OrdinalIgnoreCase ) >= 0 )
      {
        available = true;
        active = false;
        return;
      }

      available = false;
      active = false;
    }

    // Strictsplit will actually assure that there is n gaps + 1 parts
    private static List< string > StrictSplit( string str, char separator )
    {
      var parts = new List< string >();
      int i = 0;
      int j = 0;

      // Looping while i <= Length yields one part per separator plus one, empty parts included.
      // For example, "a;b;" gives "a", "b" and "", because the last pass starts at index 4, finds
      // no separator and takes the empty tail.
      while( i <= str.Length )
      {
        j = str.IndexOf( separator, i );

        if(j == -1)
          j = str.Length;

        string part = str.Substring( i, j - i );

        i = j + 1;

        parts.Add( part );
      }

      return parts;
    }

    private static DateTime ParseDateTime( string dateTime )
    {
      // Accepts exactly 14 characters (YYYYMMDDHHMMSS), or 16 and more with a fraction after the
      // 15th character; 15 would leave only a separator.
      if( dateTime.Length < 14 || dateTime.Length == 15 )
        throw new FtpInternalException( "Unexpected date/time format for fact" );

      try
      {
        int year = int.Parse( dateTime.Substring( 0, 4 ), CultureInfo.InvariantCulture );
        int month = int.Parse( dateTime.Substring( 4, 2 ), CultureInfo.InvariantCulture );
        int day = int.Parse( dateTime.Substring( 6, 2 ), CultureInfo.InvariantCulture );
        int hour = int.Parse( dateTime.Substring( 8, 2 ), CultureInfo.InvariantCulture );
        int minute = int.Parse( dateTime.Substring( 10, 2 ), CultureInfo.InvariantCulture );
        int second = int.Parse( dateTime.Substring( 12, 2 ), CultureInfo.InvariantCulture );
        int milliseconds = 0;

        // The digits after position 15 become a decimal fraction floored to milliseconds: ".5"
        // gives 500 and ".1239" gives 123.
        if( dateTime.Length > 15 )
          milliseconds = Convert.ToInt32( Decimal.Floor( Decimal.Parse( "0." + dateTime.Substring( 15 ), CultureInfo.InvariantCulture ) * 1000 ) );

        // Values are read as UTC and returned in local time.
        DateTime result = new DateTime( year, month, day, hour, minute, second, milliseconds, DateTimeKind.Utc );

        return result.ToLocalTime();
      }
      catch( Exception e )
      {
        // Any parse or range error is rethrown as FtpInternalException with the cause attached.
        throw new FtpInternalException( "Unexpected date/time format for fact", e );
      }
    }
  }
}
