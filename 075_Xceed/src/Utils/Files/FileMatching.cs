using System.Globalization;

namespace Xceed.Utils.Files
{
  internal static class FileMatching
  {
    /// <summary>
    /// Matches a name against a wildcard mask: '*' stands for any run of characters (none
    /// included), '?' for exactly one character.
    /// </summary>
    public static bool MatchName( string name, string mask, bool caseSensitive )
    {
      // A null name or mask matches nothing, not even a mask of "*".
      if( ( name == null ) || ( mask == null ) )
        return false;

      if( !caseSensitive )
      {
        name = name.ToUpper( CultureInfo.InvariantCulture );
        mask = mask.ToUpper( CultureInfo.InvariantCulture );
      }

      int n = 0;
      int m = 0;
      int starMask = -1;
      int starName = 0;

      while( n < name.Length )
      {
        if( ( m < mask.Length ) && ( ( mask[ m ] == '?' ) || ( mask[ m ] == name[ n ] ) ) )
        {
          n++;
          m++;
        }
        else if( ( m < mask.Length ) && ( mask[ m ] == '*' ) )
        {
          starMask = m++;
          starName = n;
        }
        else if( starMask >= 0 )
        {
          // Mismatch after a '*': that star takes one more name character and matching resumes
          // just after it. Only the most recent star is retried. For example, "a*c" against "abbc"
          // retries at 'b', 'b', then 'c'.
          m = starMask + 1;
          n = ++starName;
        }
        else
        {
          return false;
        }
      }

      // Trailing stars match the empty rest, so "ab*" matches "ab".
      while( ( m < mask.Length ) && ( mask[ m ] == '*' ) )
        m++;

      return ( m == mask.Length );
    }
  }
}
