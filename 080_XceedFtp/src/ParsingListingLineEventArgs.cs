using System;

namespace Xceed.Ftp
{
  /// <summary>
  /// Provides data for the <see cref="FtpClient.ParsingListingLine"/> event.
  /// </summary>
  public class ParsingListingLineEventArgs : System.EventArgs
  {
    #region Instance Members

    /// <summary>
    /// Gets the FTP item being parsed from the directory listing.
    /// </summary>
    public FtpItemInfo Item
    {
      get { return m_item; }
    }

    /// <summary>
    /// Gets the raw line being parsed from the directory listing.
    /// </summary>
    public string Line
    {
      get { return m_line; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the line is valid or not.
    /// </summary>
    public bool Valid
    {
      get { return m_valid; }
      // No validation here: a handler may flip the flag either way, overriding the value passed at
      // construction.
      set { m_valid = value; }
    }

    #endregion

    #region Private Members

    private FtpItemInfo m_item;
    private bool m_valid;
    private string m_line = string.Empty;
    #endregion

    #region Constructors

    /// <summary>
    /// Item and line must be non-null; valid is stored unchecked as the starting value handlers
    /// see.
    /// </summary>
    internal ParsingListingLineEventArgs( FtpItemInfo item, string line, bool valid )
    {
      if( item == null )
        throw new System.ArgumentNullException( "item" );

      // An empty line is allowed; only null is refused.
      if( line == null )
        throw new System.ArgumentNullException( "line" );

      m_item = item;
      m_line = line;
      m_valid = valid;
    }

    #endregion
  }
}
