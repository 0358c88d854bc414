using System;
using System.IO;
using System.Text;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// The client's identification line of RFC 4253 section 4.2:
  /// SSH-protoversion-softwareversion CR LF.
  /// </summary>
  public class SSHIdentificationString
  {
    public const string ProtocolVersionString = "2.0";

    private readonly string m_line;

    public SSHIdentificationString()
    {
      // Built once; every later call returns this same line.
      m_line = "SSH-" + ProtocolVersionString + "-XceedSSH_" + _XceedVersionInfo.BaseVersion;
    }

    /// <summary>
    /// The line as ASCII bytes, with or without its CR LF. The exchange hash takes it without.
    /// </summary>
    public byte[] GetRawIDString( bool includeLineEnd )
    {
      return Encoding.ASCII.GetBytes( includeLineEnd ? m_line + "\r\n" : m_line );
    }

    public void WriteTo( Stream stream )
    {
      byte[] bytes = this.GetRawIDString( true );
      stream.Write( bytes, 0, bytes.Length );
    }

    public override string ToString()
    {
      return m_line;
    }
  }

  /// <summary>
  /// Reads the server's identification line one byte at a time, skipping the other lines a
  /// server may send first (RFC 4253 section 4.2), and reads no byte past the line.
  /// </summary>
  public class SSHIdentificationStringByteReader
  {
    public enum ReaderState
    {
      NotStarted,
      Reading,
      Ended
    }

    public const int MaximumLineLength = 255;
    public const int MaximumSkippedBytes = 64 * 1024;

    private ReaderState m_state = ReaderState.NotStarted;
    private string m_line;

    public ReaderState State
    {
      get { return m_state; }
    }

    public string ProtocolVersion { get; private set; }
    public string SoftwareVersion { get; private set; }
    public string Comments { get; private set; }

    public string SoftwareVersionAndComments
    {
      get
      {
        if( string.IsNullOrEmpty( this.Comments ) )
          return this.SoftwareVersion;

        return this.SoftwareVersion + " " + this.Comments;
      }
    }

    public void ProcessStream( Stream stream )
    {
      // Set before the first read, so a failed or aborted read leaves the state at Reading, never
      // Ended.
      m_state = ReaderState.Reading;
      StringBuilder line = new StringBuilder();
      int total = 0;

      while( true )
      {
        // One byte per call, so no byte after the identification line's LF is taken from the
        // stream.
        int value = stream.ReadByte();

        if( value < 0 )
          throw new EndOfStreamException( "The connection ended before an SSH identification string was received." );

        // Counts every byte, CR, LF and the SSH- line included; byte 65537 throws.
        if( ++total > MaximumSkippedBytes )
          throw new SSHIdentificationStringException( "No SSH identification string in the first bytes received." );

        if( value == '\n' )
        {
          // Strips any trailing CRs, so a line ending in LF alone is accepted too.
          string text = line.ToString().TrimEnd( '\r' );
          line.Length = 0;

          if( text.StartsWith( "SSH-", StringComparison.Ordinal ) )
          {
            this.Parse( text );
            return;
          }
        }
        else if( line.Length < MaximumLineLength )
        {
          line.Append( (char)value );
        }
      }
    }

    private void Parse( string text )
    {
      // Starts after "SSH-". For "SSH-1.99-srv_1 note": versionEnd 8, ProtocolVersion "1.99",
      // SoftwareVersion "srv_1", Comments "note".
      int versionEnd = text.IndexOf( '-', 4 );

      if( versionEnd < 0 )
        throw new SSHIdentificationStringException( "Malformed SSH identification string: " + text );

      // Set only once the line parses, so a malformed line leaves m_line null.
      m_line = text;
      this.ProtocolVersion = text.Substring( 4, versionEnd - 4 );

      string rest = text.Substring( versionEnd + 1 );
      int space = rest.IndexOf( ' ' );

      // Only the first space splits; later spaces stay in Comments.
      this.SoftwareVersion = ( space < 0 ) ? rest : rest.Substring( 0, space );
      this.Comments = ( space < 0 ) ? string.Empty : rest.Substring( space + 1 );
      m_state = ReaderState.Ended;
    }

    public byte[] GetRawIDString( bool includeLineEnd )
    {
      return Encoding.ASCII.GetBytes( includeLineEnd ? m_line + "\r\n" : m_line );
    }

    public override string ToString()
    {
      return m_line ?? string.Empty;
    }
  }
}
