using System;
using System.Globalization;

namespace Xceed.Ftp
{
  /// <summary>
  /// One server reply, possibly spread over several lines, built up through AddLine until a final
  /// line sets its type.
  /// </summary>
  public class FtpReply
  {
    // Public Properties

    public StringList Lines
    {
      get
      {
        // Returns a frozen copy, so callers cannot change the reply's stored lines.
        StringList lines = new StringList( m_lines );
        lines.Freeze();
        return lines;
      }
    }

    public string Message
    {
      get
      {
        return m_lastLine;
      }
    }

    public int ReplyCode
    {
      get
      {
        return m_replyCode;
      }
    }

    public FtpReplyType Type
    {
      get
      {
        return m_type;
      }
    }

    // Overrides

    public override string ToString()
    {
      return m_lines.ToString();
    }

    // Internal Constructors

    internal FtpReply()
    {
    }

    // Internal Methods

    internal void AddLine( string line )
    {
      // No lines can be added once the reply is complete.
      this.CheckType( FtpReplyType.Incomplete );

      if( string.IsNullOrEmpty( line ) )
        return;

      int replyCode = -1;
      bool isFinalLine = false;

      // we accept replies such as:
      //
      // 1) 123-Service is ready.
      // 2) 123-Service is ready asap.
      //
      // 3) 123R-Service is ready.
      // 4) 123T-Service is ready.
      // 5) 123A-Service is ready.
      //

      try
      {
        // The catch below covers lines shorter than three characters, whose indexing would throw;
        // such lines keep the code -1.
        if( char.IsDigit( line[ 0 ] ) && char.IsDigit( line[ 1 ] ) && char.IsDigit( line[ 2 ] ) )
        {
          replyCode = int.Parse( line.Substring( 0, 3 ), NumberStyles.None, CultureInfo.InvariantCulture );
          // A final line is "ddd" alone or "ddd " followed by text; "ddd-" marks a continuation.
          if( ( line.Length == 3 ) || ( line[ 3 ] == ' ' ) )
          {
            // lines not containing any message from the server is accepted as final.
            isFinalLine = true;
          }
        }
      }
      catch
      {
      }

      if( m_lines.Count == 0 )
      {
        m_replyCode = replyCode;
      }
      else
      {
        // each line (at least the first and the last one) of a reply must have the same code.
        // Otherwise it might be a server problem, or we simply got a line with a three digit in the middle of the string,
        // but which is not a reply code.
        if( isFinalLine && ( m_replyCode != replyCode ) )
        {
          throw new ArgumentException( string.Format( "This final line's reply code ({0}) does not match the first line's reply code ({1}).", replyCode, m_replyCode ) );
        }
      }

      m_lines.AddOne( line );
      if( isFinalLine )
      {
        // The message is the text after "ddd ".
        m_lastLine = ( line.Length > 4 ) ? line.Substring( 4, line.Length - 4 ) : string.Empty;
        this.SetType();
      }
    }

    // Private Methods

    private void CheckType( FtpReplyType expectedType )
    {
      if( m_type != expectedType )
        throw new FtpInvalidStateException( string.Format( "FtpReply type is not as expected for this operation. Expected '{0}'. Got '{1}'", expectedType, m_type ) );
    }

    private void SetType()
    {
      this.CheckType( FtpReplyType.Incomplete );

      // RFC959 - 4.2.1.  Reply Codes by Function Groups
      //
      // the first three digits.
      // the second digit of "xyz" has no effect on the desitination type.

      // Negative Completion class
      // 5yz command rejected
      if( ( m_replyCode >= 500 && m_replyCode <= 559 ) )
      {
        m_type = FtpReplyType.PermanentNegativeCompletion;
        return;
      }
      if( ( m_replyCode >= 400 && m_replyCode <= 459 ) )
      {
        m_type = FtpReplyType.TransientNegativeCompletion;
        return;
      }

      // Positive Intermediate class
      if( ( m_replyCode >= 300 && m_replyCode <= 359 ) )
      {
        m_type = FtpReplyType.PositiveIntermediate;
        return;
      }

      // Positive Completion class
      if( ( m_replyCode >= 200 && m_replyCode <= 259 ) )
      {
        m_type = FtpReplyType.PositiveCompletion;
        return;
      }

      // Positive Peliminary class
      if( ( m_replyCode >= 100 && m_replyCode <= 159 ) )
      {
        m_type = FtpReplyType.PositivePreliminary;
        return;
      }

      m_type = FtpReplyType.Invalid;
    }

    // Private Fields

    FtpReplyType m_type;
    int m_replyCode;
    StringList m_lines = new StringList();
    string m_lastLine = string.Empty;
  }
}
