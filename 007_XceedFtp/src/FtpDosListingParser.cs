/*
 * Parses one line of a DOS/Windows-style directory listing into an FtpItemInfo, using a single
 * compiled, case-insensitive regex. The regex's named groups supply the date, time, folder marker
 * or size, and name. A line that does not match, or lacks a needed group, yields null, so
 * FtpListingParserList can let another parser claim it.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Xceed.Ftp
{
  public class FtpDosListingParser : FtpListingParser
  {
    public FtpDosListingParser()
    {
    }

    public override FtpItemInfo ParseLine( string line )
    {
      if( line == null )
        return null;

      // 04-27-15  08:29AM       <DIR>          Documents
      Match match = mg_regex.Match( line );

      if( match.Success )
      {
        Group date1 = match.Groups[ "date1" ];
        Group date2 = match.Groups[ "date2" ];
        Group year = match.Groups[ "year" ];
        Group time = match.Groups[ "time" ];
        Group dir = match.Groups[ "dir" ];
        Group size = match.Groups[ "size" ];
        Group name = match.Groups[ "name" ];

        if( date1.Success && date2.Success && time.Success )
        {
          if( dir.Success || size.Success )
          {
            if( name.Success )
            {
              FtpItemInfo info = this.CreateItem();

              // Both date fields are read before their order is known, and only a first field
              // above 12 is taken as the day. For example, 13-05-20 gives day 13 of month 5, while
              // 05-13-20 gives month 5, day 13. When both fields are 12 or less, the month comes
              // first.
              int val1 = int.Parse( date1.Value, NumberStyles.None, CultureInfo.InvariantCulture );
              int val2 = int.Parse( date2.Value, NumberStyles.None, CultureInfo.InvariantCulture );

              int fullYear = int.Parse( year.Value, NumberStyles.None, CultureInfo.InvariantCulture );
              // Two-digit years below 80 land in the 2000s and 80 to 99 in the 1900s, so 15
              // becomes 2015 and 95 becomes 1995. Four-digit years pass through unchanged.
              if( fullYear < 80 )
              {
                fullYear += 2000;
              }
              else if( fullYear < 100 )
              {
                fullYear += 1900;
              }

              // MM-dd-yy  time dir/size name
              // dd-MM-yy  time dir/size name
              DateTime date = ( ( val1 > 12 ) ? new DateTime( fullYear, val2, val1 ) : new DateTime( fullYear, val1, val2 ) );
              // Only the time-of-day part of this parse is kept and added to the date, so
              // "08:29PM" adds 20 hours 29 minutes.
              DateTime timeOfDay = DateTime.Parse( time.Value, CultureInfo.InvariantCulture );

              info.DateTime = date.Add( timeOfDay.TimeOfDay );

              if( dir.Success )
              {
                info.Type = FtpItemType.Folder;
                // Folders get size 0 rather than the -1 an FtpItemInfo starts with.
                info.Size = 0;
              }
              else
              {
                info.Type = FtpItemType.File;
                info.Size = long.Parse( size.Value, NumberStyles.None, CultureInfo.InvariantCulture );
              }

              // The name group runs to the end of the line, so trailing blanks are trimmed but
              // inner spaces are kept.
              info.Name = name.Value.TrimEnd( ' ' );

              return info;
            }
          }
        }
      }

      return null;
    }

    // Static members

    // 04-27-15  08:29AM       <DIR>          Documents
    private const string expression =
      @"^" +                   // Beginning of string marker    
      @"(?<date1>\d{1,2})" +      // MM or dd
      @"[-/]" +                // Separator
      @"(?<date2>\d{1,2})" +      // dd or MM
      @"[-/]" +                // Separator
      @"(?<year>\d{2}|\d{4})" + // yy or yyyy
      @"\s+" +                 // <space>
      @"(?<time>\d{1,2}[-:hH]\d{2}([aApP][mM])?)" + // 12:00AM or 13:00
      @"\s+" +                 // <space>
      @"((?<dir>\<(dir|DIR)\>)|(?<size>\d+))" + // <DIR> or size
      @"\s+" +                 // <space>
      @"(?<name>.+)" +         // file or folder name
      @"$";                    // End of string

    private static Regex mg_regex = new Regex( expression, RegexOptions.IgnoreCase | RegexOptions.Compiled );
  }
}
