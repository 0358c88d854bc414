/*
 * Reports a character that may not appear in a given string and keeps both for callers; each
 * constructor builds its text through the SSHException format constructor, then stores the two
 * values.
 */
namespace Xceed.SSH.Core
{
  public class InvalidCharacterException : SSHException
  {
    protected const string DefaultMessageFormat = "Invalid character. The character '{0}' cannot be used in the string \"{1}\".";
    public InvalidCharacterException( char invalidChar, string hostString )
      : base( DefaultMessageFormat, invalidChar, hostString )
    {
      this.Initialize( invalidChar, hostString );
    }
    public InvalidCharacterException( string message, char invalidChar, string hostString )
      : base( message + " " + DefaultMessageFormat, invalidChar, hostString )
    {
      this.Initialize( invalidChar, hostString );
    }

    private void Initialize( char invalidChar, string hostString )
    {
      this.m_invalidChar = invalidChar;
      this.m_hostString = hostString;
    }

    public char InvalidChar
    {
      get
      {
        return this.m_invalidChar;
      }
    }

    public string HostString
    {
      get
      {
        return this.m_hostString;
      }
    }

    private char m_invalidChar;
    private string m_hostString;
  }
}
