using System;

namespace Xceed.Zip.ReaderWriter
{
  /// <summary>
  /// Provides data for ZipReader's InvalidPassword events.
  /// </summary>
  public class ZipReaderInvalidPasswordEventArgs: EventArgs
  {
    private ZipItemLocalHeader m_zipItemLocalHeader;
    private string m_newPassword;
    private bool m_abort;

    /// <summary>
    /// Initialize a new instance of <see cref="Xceed.Zip.ReaderWriter.ZipReaderInvalidPasswordEventArgs">
    /// ZipReaderInvalidPasswordEventArgs</see> class.
    /// </summary>
    /// <param name="zipItemLocalHeader">An instance of a <see cref="Xceed.Zip.ReaderWriter.ZipItemLocalHeader">
    /// ZipItemLocalHeader</see> object.</param>
    public ZipReaderInvalidPasswordEventArgs( ZipItemLocalHeader zipItemLocalHeader )
    {
      m_zipItemLocalHeader = zipItemLocalHeader;
      // Starts empty; a handler sets it to supply a replacement password.
      m_newPassword = string.Empty;
    }

    /// <summary>
    /// Gets the ZipItemLocalHeader currently accessed (in an <b>Xceed.Zip.ReaderWriter.ZipItemLocalHeader</b>).
    /// </summary>
    public ZipItemLocalHeader ZipItemLocalHeader
    {
      get
      {
        if( m_zipItemLocalHeader == null )
          throw new NullReferenceException( "ZipItemLocalHeader is null." );
        return m_zipItemLocalHeader;
      }
    }

    /// <summary>
    /// Indicates whether to abort or continue the operation.
    /// </summary>
    public bool Abort
    {
      get
      {
        return m_abort;
      }
      set
      {
        m_abort = value;
      }
    }

    /// <summary>
    /// Gets the new password.
    /// </summary>
    public string NewPassword
    {
      get
      {
        return m_newPassword;
      }
      set
      {
        m_newPassword = value;
      }
    }

    /// <summary>
    /// Gets the old password.
    /// </summary>
    public string OldPassword
    {
      get
      {
        // Reads the header's password directly, so it throws when the args were built with a null
        // header.
        return m_zipItemLocalHeader.EncryptionPassword;
      }
    }

  }
}
