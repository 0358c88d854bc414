using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Xceed.Ftp
{
  /// <summary>
  /// Parses "ls -l" style lines for files, folders and symbolic links; returns null when the line
  /// does not match.
  /// </summary>
  public class FtpUnixListingParser : FtpListingParser
  {
    // Public Constructors

    public FtpUnixListingParser()
    {
    }

    // Public Methods

    public override FtpItemInfo ParseLine( string line )
    {
      if( line == null )
        return null;

      // -rw-r--r--   1 ftp      ftp              1 Mar 25 13:21 report.txt

      // dir:     drwxr-xr-x 5 user group 200 Sep 2 3:00 usr
      // file:    -rw-r--r-- 1 user group 1063 Jul 21 18:51 README
      // symlink: lrwxrwxrwx 1 root other 7 Jan 25 00:17 bin -> usr/bin

      Match match = mg_regex.Match( line );

      if( match.Success )
      {
        Group type = match.Groups["type"];
        Group size = match.Groups["size"];
        Group month = match.Groups["month"];
        Group day = match.Groups["day"];
        Group year = match.Groups["year"];
        Group time = match.Groups["time"];
        Group name = match.Groups["name"];

        if( type.Success && size.Success && month.Success && day.Success )
        {
          if( year.Success || time.Success )
          {
            if( name.Success )
            {
              FtpItemInfo info = this.CreateItem();

              int curDay = DateTime.Now.Day;
              int curMonth = DateTime.Now.Month;
              // Each month name is three letters, so the index divided by 3 plus 1 is the month
              // number: "MAR" is at 6, giving 3.
              int fileMonth = Months.IndexOf( month.Value.ToUpper( CultureInfo.InvariantCulture ) ) / 3 + 1;
              int fileDay = int.Parse( day.Value, NumberStyles.None, CultureInfo.InvariantCulture );
              int fileYear = DateTime.Now.Year;

              DateTime modified = DateTime.MinValue;
              // Listings show a year for older entries and a time for recent ones, never both; a
              // year entry has no time of day.
              if( year.Success )
              {
                try
                {
                  // if "year" is passed, we assume "time" was not (they are mutually exclusive)
                  modified = new DateTime( int.Parse( year.Value, NumberStyles.None, CultureInfo.InvariantCulture ),
                      fileMonth, fileDay );
                }
                catch( Exception )
                {
                  // An invalid date such as Feb 30 gives MinValue instead of rejecting the line.
                  modified = DateTime.MinValue;
                }
              }
              else
              {
                // If "File Month" is after "System Month" then assume that "File Year" is the previous year.  
                // "File Month", "File Day" and "File Year" is the date of the file according to the Unix FTP
                // server. "System Month" and "System Day" is the system date according to the client.
                //
                // This allows the file dates to show correctly when the FTP server crosses the new year boundary
                // but the client isn't using the same year.  This can occur when the client is still
                // displaying its files and the new year starts or if the client's clock is set
                // into the future.
                // 
                // However, this makes assumptions that all file dates are in the past and only works if the client
                // isn't more than 1 month behind the server's clock.  If the client is more than 1 month behind 
                // then this logic will not work.

                if( curMonth < fileMonth )
                {
                  fileYear--;
                }
                else if( curMonth == fileMonth
                    && curDay < fileDay )
                {
                  fileYear--;
                }

                // Try to parse the date into a DateTime object now that we've checked and 
                // possibly modified the file year.
                try
                {
                  modified = new DateTime( fileYear, fileMonth, fileDay );
                  // Validates a special case where the logic above misbehaves: the current day of the month is on the 
                  //   31st, the file month is "April", the file day is "1", and the file year can be "next year".
                  //   (the 1.1 will be interpreted as "Apr-1-2015" while it's really "Apr-1-2014")
                  if( modified > DateTime.Now.AddMonths( 1 ) )
                  {
                    modified = modified.AddYears( -1 );
                  }
                  // The time is added only after the date checks, so the comparison uses midnight
                  // of the file date.
                  modified = modified.Add( DateTime.Parse( time.Value, CultureInfo.InvariantCulture ).TimeOfDay );
                }
                catch (Exception )
                {
                  modified = DateTime.MinValue;
                }

              }

              info.DateTime = modified;
              info.Name = name.Value.TrimEnd( ' ' );
              info.Size = long.Parse( size.Value, NumberStyles.None, CultureInfo.InvariantCulture );

              string typeValue = type.Value;

              switch( typeValue )
              {
                case "d":
                  info.Type = FtpItemType.Folder;
                  break;
                case "-":
                  info.Type = FtpItemType.File;
                  break;
                case "l":
                  info.Type = FtpItemType.Link;
                  // A link name includes " -> target"; only the part before the arrow is kept.
                  int linkIndex = info.Name.IndexOf( " -> " );
                  if( linkIndex != -1 )
                    info.Name = info.Name.Substring( 0, linkIndex );
                  break;
                default:
                  // Unreachable with the current regex, which only captures '-', 'd' or 'l'.
                  info.Type = FtpItemType.Unknown;
                  break;
              }

              return info;
            }
          }
        }
      }

      return null;
    }

    // Private Static Fields

    private const string Months = "JANFEBMARAPRMAYJUNJULAUGSEPOCTNOVDEC";

    // -rw-r--r--   1 ftp      ftp              1 Mar 25 13:21 report.txt
    // drwxr-xr-x 5 user group 200 Sep 2 3:00 usr
    // DrWxR-XR-9 3 root root      4096 Apr 1 16:21 75292_343101026 
    private const string expression =
      @"^" +                               // Beginning of string marker
      @"(?<type>[-dl])" +                  // file or dir [-dl] ( can't rely on what is after the file or dir letter)
      @"([-rA][-w][-xsStT]){3}" +          // permissions like "-" "r" "w" and "x" in the cases where any of them are missing are case insensitives
      @"\s+" +                             // <space>
      @"(.+\s+){1,3}" +                    // id and group name obmitted
      @"(?<size>\d+)" +                   // file size         
      @"\s+" +                             // <space>
      @"(?<month>Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)" +              // month modified
      @"\s+" +                             // <space>
      @"(?<day>\d{1,2})" +        // day modified
      @"\s+" +                             // <space>
      @"((?<year>\d{4})" +             // year modified, if Year and Time are mutually exclusives
      @"|(?<time>\d{1,2}:\d{2}))" +          // time modified
      @"\s+" +                             // <space>
      @"(?<name>.+)" +                 // file/dir name up to the 
      @"$";                                // End of string

    // This regex cannot validate:
    // drwxr-xr-x    2 root     diag       123456789012 Dec 02 14:00 geoctrl
    // This would mean that the FTP server is serving a file that has over 100 000 GB ! In the mean time 123456789012 < Int64.MaxValue.

    private static Regex mg_regex = new Regex( expression, RegexOptions.IgnoreCase | RegexOptions.Compiled );
  }
}
