namespace Xceed.Ftp
{
  /// <summary>
  /// Base for listing-line parsers. ParseLine returns null for an unrecognised line and
  /// FtpItemInfo.Empty for a consumed line with no item; it is called once with null after the last
  /// line.
  /// </summary>
  public abstract class FtpListingParser
  {
    // Internal Properties

    // Internal so that it cannot be overridden
    internal bool IsDefaultParser
    {
      get
      {
        return m_isDefaultParser;
      }
      set
      {
        m_isDefaultParser = value;
      }
    }

    // Public Methods

    public virtual FtpItemInfo CreateItem()
    {
      return new FtpItemInfo();
    }

    // Abstract Methods

    public abstract FtpItemInfo ParseLine( string line );

    // Protected Constructors

    protected FtpListingParser()
    {
    }

    // Private Fields

    private bool m_isDefaultParser = false;
  }
}
