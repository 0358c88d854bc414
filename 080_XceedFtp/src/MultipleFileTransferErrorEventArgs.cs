using System;

namespace Xceed.Ftp
{
  /// <summary>
  /// Provides data for the <see cref="FtpClient.MultipleFileTransferError"/> event.
  /// </summary>
  public class MultipleFileTransferErrorEventArgs : System.EventArgs
  {
    #region Instance Members

    /// <summary>
    /// Gets or sets the action to execute in response to the error.
    /// </summary>
    public MultipleFileTransferErrorAction Action
    {
      get { return m_action; }

      set
      {
        // Enum.IsDefined rejects values outside the declared members, including casts of arbitrary
        // integers and combined flag values; such a value throws and the previous action stays in
        // effect.
        if( !System.Enum.IsDefined( typeof( MultipleFileTransferErrorAction ), value ) )
          throw new ArgumentException( "Unknown MutlipleFileTransferErrorAction value.", "Action" );

        m_action = value;
      }
    }

    /// <summary>
    /// Gets the name of the local item for which the error occurred.
    /// </summary>
    /// <returns>The name of the local item for which the error occurred.</returns>
    public string LocalItemName
    {
      get { return m_localItemName; }
    }

    /// <summary>
    /// Gets the name of the remote item for which the error occurred.
    /// </summary>
    /// <returns>The name of the remote item for which the error occurred.</returns>
    public string RemoteItemName
    {
      get { return m_remoteItemName; }
    }

    /// <summary>
    /// Gets the type of the remote item (file or directory) for which the error occurred.
    /// </summary>
    /// <returns>The type of the remote item (file or directory) for which the error occurred.</returns>
    public FtpItemType RemoteItemType
    {
      get { return m_remoteItemType; }
    }

    /// <summary>
    /// Gets the exception that occurred during the multiple file transfer.
    /// </summary>
    public Exception Exception
    {
      get { return m_exception; }
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Left at the enum's default until a handler assigns it, so a handler that never sets Action
    /// gets that default response.
    /// </summary>
    private MultipleFileTransferErrorAction m_action;
    private FtpItemType m_remoteItemType;
    private System.Exception m_exception;
    private string m_localItemName = string.Empty;
    private string m_remoteItemName = string.Empty;
    #endregion

    #region Constructors

    /// <summary>
    /// All arguments are validated before any field is assigned, so a failed check never leaves a
    /// partly filled instance behind.
    /// </summary>
    internal MultipleFileTransferErrorEventArgs( string localItemName, string remoteItemName,
      FtpItemType remoteItemType, System.Exception except )
    {
      // Null names are rejected, but an empty string is accepted and stored as given.
      if( localItemName == null )
        throw new System.ArgumentNullException( "localItemName" );

      if( remoteItemName == null )
        throw new System.ArgumentNullException( "remoteItemName" );

      if( except == null )
        throw new System.ArgumentNullException( "except" );

      // Same defined-value check as the Action setter, so RemoteItemType always holds a declared
      // FtpItemType member.
      if( !System.Enum.IsDefined( typeof( FtpItemType ), remoteItemType ) )
        throw new System.ArgumentException( "Invalid remote item type.", "remoteItemType" );


      m_localItemName = localItemName;
      m_remoteItemName = remoteItemName;
      m_remoteItemType = remoteItemType;
      m_exception = except;
    }

    #endregion
  }
}
