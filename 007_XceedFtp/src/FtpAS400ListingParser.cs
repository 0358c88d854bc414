using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Xceed.Ftp
{

  /// <summary>
  /// Parses a listing generated an AS/400 machine to a FtpItemInfo.
  /// </summary>
  public class FtpAS400ListingParser : FtpListingParser
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the FtpAS400ListingParser.
    /// </summary>

    public FtpAS400ListingParser()
    {
    }

    #endregion Constructors

    #region FtpListingParser Overrides
    /// <summary>
    /// Each entry is held for one line so that a following line can finish its name; a null line
    /// flushes the held entry.
    /// </summary>
    public override FtpItemInfo ParseLine( string line )
    {
      // If the line is null a EOF condition was met.
      if( line == null )
      {
        // Clears the held entry so a second null line returns null.
        FtpItemInfo lastEntry = m_lastEntry;
        m_lastEntry = null;
        return lastEntry;
      }

      // Make sure this is a valid entry line.
      Match match = mg_regex.Match( line );
      if( match.Success )
      {
        // Set up handles for easy access to various pieces.
        // First, make sure the file type group exists and nothing else matters.
        Group sizeGroup = match.Groups[ "size" ];
        Group monthGroup = match.Groups[ "month" ];
        Group dayGroup = match.Groups[ "day" ];
        Group yearGroup = match.Groups[ "year" ];
        Group timeGroup = match.Groups[ "time" ];
        Group typeGroup = match.Groups[ "type" ];
        Group nameGroup = match.Groups[ "name" ];
        // Lines that do not match, or lack a type or name, return null.
        if( typeGroup.Success && nameGroup.Success )
        {
          // Create a new item and process it.
          FtpItemInfo newItem = null;

          // First check to see if date/time info is present.
          if( sizeGroup.Success && monthGroup.Success && dayGroup.Success && yearGroup.Success && timeGroup.Success )
          {
            newItem = this.CreateItem();

            // Get the size and date/time.
            newItem.Size = Int64.Parse( sizeGroup.Value, NumberStyles.None, CultureInfo.InvariantCulture );
            int month = Int32.Parse( monthGroup.Value, NumberStyles.None, CultureInfo.InvariantCulture );
            int day = Int32.Parse( dayGroup.Value, NumberStyles.None, CultureInfo.InvariantCulture );
            int year = Int32.Parse( yearGroup.Value, NumberStyles.None, CultureInfo.InvariantCulture );
            // A month above 12 means day and month came in the other order, so they are swapped.
            if( month > 12 )
            {
              int temp = day;
              day = month;
              month = temp;
            }
            // 2-digit year.
            if( year < 70 )
              year += 2000;
            else if( year < 100 )
              year += 1900;

            // Set the new item's date.
            DateTime current = new DateTime( year, month, day );
            if( timeGroup.Success == true )
              current = current.Add( DateTime.Parse( timeGroup.Value, CultureInfo.InvariantCulture ).TimeOfDay );
            newItem.DateTime = current;

            // Get the name and type for the item.
            string name = nameGroup.Value.TrimEnd( ' ' );
            // A trailing slash marks a folder and is removed from the name.
            if( name.EndsWith( "/" ) )
            {
              newItem.Type = FtpItemType.Folder;
              name = name.Substring( 0, name.Length - 1 );
            }

            newItem.Name = name;
            // The type code decides only when the slash has not already set a folder.
            if( newItem.Type == FtpItemType.Unknown )
            {
              string itemType = typeGroup.Value.ToUpper( CultureInfo.InvariantCulture );
              if( itemType == "DIR" || itemType == "DDIR" || itemType == "FLR" )
                newItem.Type = FtpItemType.Folder;
              else
                newItem.Type = FtpItemType.File;
            }

            // The new item is held until the next line, which may complete its name.
            try
            {
              // Returns the previous held entry, or Empty when there is none, and the finally
              // block always holds the new item.
              if( m_lastEntry == null )
                return FtpItemInfo.Empty;
              else
                return m_lastEntry;
            }
            finally
            {
              m_lastEntry = newItem;
            }
          }

          // No date/time info, don't bother parsing size.
          if( m_lastEntry == null )
          {
            // A line without date and size, with nothing held, is returned at once as its own
            // item.
            newItem = this.CreateItem();
            string name = nameGroup.Value.TrimEnd( ' ' );
            if( name.EndsWith( "/" ) )
            {
              newItem.Type = FtpItemType.Folder;
              name = name.Substring( 0, name.Length - 1 );
            }

            newItem.Name = name;
            if( newItem.Type == FtpItemType.Unknown )
            {
              string itemType = typeGroup.Value.ToUpper( CultureInfo.InvariantCulture );
              if( itemType == "DIR" || itemType == "DDIR" || itemType == "FLR" )
                newItem.Type = FtpItemType.Folder;
              else
                newItem.Type = FtpItemType.File;
            }

            return newItem;
          }

          try
          {
            // If the name continues the last entry, this line completes its name.
            if( nameGroup.Value.StartsWith( m_lastEntry.Name ) )
            {
              string name = nameGroup.Value.TrimEnd( ' ' );
              if( name.EndsWith( "/" ) )
              {
                m_lastEntry.Type = FtpItemType.Folder;
                name = name.Substring( 0, name.Length - 1 );
              }

              m_lastEntry.Name = name;
            }
            else
            {
              // Otherwise the line is an entry of its own, read as with nothing held; the finally
              // block holds it in turn while the last entry is returned.
              FtpItemInfo lastEntry = m_lastEntry;
              m_lastEntry = null;
              newItem = this.ParseLine( line );
              return lastEntry;
            }

            return m_lastEntry;
          }
          finally
          {
            m_lastEntry = newItem;
          }
        }
      }
      return null;
    }
    #endregion FtpListingParser Overrides

    #region Private Attributes

    // This expression attempts to parse the following formats:
    //
    // DIR       528  9/25/08 10:25:08	*DIR     OS400_DEPOSIT
    // J8D9I023  454  9/25/08 10:29:08	*STMF    OS400_DEPOSIT/CM0058080915A.072
    //
    // FLR                               *FLR     D9R0022
    // DSPF                74  9/22/08 16:51:57	*FILE    D9R0022/PMTEMLT
    // *CNTID              14  9/26/08 14:52:32	*USRSPC  COMMITQUE/OS400_MANUAL_DUMMYCIFLS9429_PMTEMLT_APPROVED_1222460991932.CHK
    //
    // DIR      2232	01/20/10 15:26:37	*FLR	USERLIB
    private const string expression = @"^(\S+)?\s+((?<size>\d+)\s+(?<month>\d{1,2})/(?<day>\d{1,2})/(?<year>\d{2}|\d{4})\s+(?<time>\d{1,2}:\d{2}(:\d{2})?)\s+)?\*(?<type>[A-Za-z0-9]+)\s+(?<name>.+)$";

    /// <summary>
    /// The held entry from the last dated line, or from an undated line that did not continue the
    /// entry held before it; the parser therefore keeps state and one instance
    /// must read one listing in order.
    /// </summary>
    private FtpItemInfo m_lastEntry = null;

    #endregion Private Attributes

    #region Private Static Attributes

    /// <summary>
    /// Matching ignores case, and the optional leading field and date section let lines without
    /// size or date match too.
    /// </summary>
    private static Regex mg_regex = new Regex( expression, RegexOptions.Compiled | RegexOptions.IgnoreCase );

    #endregion Private Static Attributes

  }
}
