/*
 * Parses OpenVMS directory listing lines. An entry is either one line with name;version, size,
 * date and time, or a name;version line followed by a line holding only the details. A name line
 * without details is held in m_incompleteEntry and reported as FtpItemInfo.Empty, and the next
 * details-only line completes and returns it. Lines the regex does not match, such as a bare
 * directory header, give null.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Xceed.Ftp
{
  public class FtpVmsListingParser : FtpListingParser
  {
    public FtpVmsListingParser()
    {
    }

    private const string Months = "JANFEBMARAPRMAYJUNJULAUGSEPOCTNOVDEC";

    //DISK$USER:[DIR1.DIR2.SYSMGT]FILE44.FDF;9
    //FILE44.FDF;9 49/49  22-JUN-2013 09:31:40 [DISK$USER001] (RWED,RWED,RWED,RE)
    //DISK$USER:[DIR1.DIR2.SYSMGT]AFILE44.DCL;15 5/5  7-JUN-2010 09:16:18 [DISK$USER] (RWED,RWED,RWED,RE)
    //DISK$USER:[DIR1.DIR2]
    //README.;111111111111111111111111111111111111111111111111111111111111
    private const string expression =
      @"^" +                              //beginning of string marker
      @"((?<name>\S+);\d+)?" +                      //file name
      @"\s*" +                            //white space
      @"((?<size>\d+)(/\d+)?" +           //size /allocation
      @"\s+" +                            //<space>
      @"(?<day>\d{1,2})" +                 //day
      @"[-/]" +                           //separator
      @"(?<month>JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|NOV|DEC)" +      //month
      @"[-/]" +                           //separator
      @"(?<year>\d{2}|\d{4})" +           //yy or yyyy
      @"\s+" +                            //<space>
      @"(?<time>\d{1,2}:\d{2}(:\d{2}(\.\d{2})?)?)" +     //11:10 or 11:10:44
      @"(\s+\[\S+\]\s+\(\S*\))?" +        //additional information
      @"\s*)?" +                          //white space
      @"$";                               //End of string

    static Regex mg_regex = new Regex( expression, RegexOptions.IgnoreCase | RegexOptions.Compiled );
    /// <summary>
    /// Carried from one ParseLine call to the next, so lines must reach the same instance in
    /// listing order. It is cleared on every matching line before it may be set again.
    /// </summary>
    private FtpItemInfo m_incompleteEntry = null;

    public override FtpItemInfo ParseLine( string line )
    {
      if( line == null )
        return null;

      //DISK$USER:[DIR1.DIR2.SYSMGT]FILE44.FDF;9
      //FILE44.FDF;9 49/49  22-JUN-2013 09:31:40 [DISK$USER001] (RWED,RWED,RWED,RE)
      //DISK$USER:[DIR1.DIR2.SYSMGT]AFILE44.DCL;15 5/5  7-JUN-2010 09:16:18 [DISK$USER] (RWED,RWED,RWED,RE)
      //DISK$USER:[DIR1.DIR2]
      //README.;111111111111111111111111111111111111111111111111111111111111
      Match match = mg_regex.Match( line );

      if( match.Success )
      {
        Group name = match.Groups["name"];
        Group size = match.Groups["size"];
        Group day = match.Groups["day"];
        Group month = match.Groups["month"];
        Group year = match.Groups["year"];
        Group time = match.Groups["time"];
        FtpItemInfo info = null;

        if ( !name.Success )
        {
          // A details-only line borrows the pending entry; with nothing pending, info stays null
          // and the method returns null.
          info = m_incompleteEntry;
        }
        else
        {
          info = this.CreateItem();
          // The name keeps any device and directory prefix that precedes it on the line, up to the
          // ';' before the version.
          info.Name = name.Value.TrimEnd( ' ' );
        }

        m_incompleteEntry = null;

        if ( info != null )
        {
          if ( size.Success && day.Success && month.Success && year.Success && time.Success )
          {
            // Size is counted in 512-byte blocks and only the first number is used: "49/49" gives
            // 49 * 512 = 25088 bytes.
            long fileSize = long.Parse( size.Value, NumberStyles.None, CultureInfo.InvariantCulture ) * 512L;
            // The month's offset in Months divided by 3, plus 1, gives its number: "JUN" sits at
            // 15, so it becomes 6.
            int fileMonth = Months.IndexOf( month.Value.ToUpper( CultureInfo.InvariantCulture ) ) / 3 + 1;
            int fileDay = int.Parse( day.Value, NumberStyles.None, CultureInfo.InvariantCulture );

            int fileYear = int.Parse( year.Value, NumberStyles.None, CultureInfo.InvariantCulture );
            // The pivot here is 70: 13 becomes 2013 and 85 becomes 1985.
            if ( fileYear < 70 )
            {
              fileYear += 2000;
            }
            else if ( fileYear < 100 )
            {
              fileYear += 1900;
            }

            DateTime modified = new DateTime( fileYear, fileMonth, fileDay );

            if ( time.Success )
              modified = modified.Add( DateTime.Parse( time.Value, CultureInfo.InvariantCulture ).TimeOfDay );

            info.Size = fileSize;
            info.DateTime = modified;
          }
          else
          {
            // A name without details, or a blank line while an entry is pending, keeps the entry
            // waiting and returns Empty, so the caller sees no item yet.
            m_incompleteEntry = info;

            return FtpItemInfo.Empty;
          }
        }

        return info;
      }

      return null;
    }
  }
}
