/*
 * Represents one regular file on an SFTP server and exposes it through the abstract file-system
 * API by passing each operation to the session's SFtpClient. Attributes, times and size are cached
 * in one Attrs object, which is fetched from the server when a needed value is missing and
 * replaced as a whole on refresh. Setters only change that cache and mark the changed fields in
 * ForcedValidAttributeFlags. The marked fields are sent when the outermost EndUpdate closes a
 * BeginUpdate/EndUpdate pair, and refreshes are skipped while such a pair is open. Paths are kept
 * absolute and rooted at the directory separator, as built by the session's ComputeFullName
 * helpers.
 */
using System;
using System.IO;
using Xceed.FileSystem;
using Xceed.SSH.Core;
using Xceed.SSH.SFtp;

namespace Xceed.SSH.Client
{
  public class SFtpFile : AbstractFile, IBatchUpdateable
  {
    #region Private attributes

    /// <summary>
    /// Session whose SFtpClient performs every server call; it is also handed to the parent and
    /// root folder objects this file creates.
    /// </summary>
    private SFtpSession m_sftpSession;

    /// <summary>
    /// Absolute path of the containing folder, such as "\docs", or "\" for a file at the root; the
    /// rename setter rebuilds the full name from it.
    /// </summary>
    private string m_parentFolder;
    private string m_fullName;
    private string m_name;

    /// <summary>
    /// Cached server attributes. A field left null means "not fetched yet" and makes its getter
    /// query the server. It is never null after construction, because DoRefresh(Attrs) creates an
    /// empty instance when given null.
    /// </summary>
    private Attrs m_info;
    /// <summary>
    /// Nesting depth of BeginUpdate calls. Pending attribute changes are sent, and refreshes
    /// resume, only when the depth returns to zero.
    /// </summary>
    private long m_references;

    /// <summary>
    /// Process-wide overrides for the share mode used when streams are opened automatically; null
    /// means ReadWrite | Delete is used.
    /// </summary>
    private static global::System.IO.FileShare? mg_defaultReadFileShare;
    private static global::System.IO.FileShare? mg_defaultWriteFileShare;

    #endregion Private attributes

    #region Constructors & destructors

    /// <summary>
    /// Resolves the given path on the server, so the server's real path is stored. Construction
    /// fails if that path exists as anything other than a regular file. A path that does not exist
    /// yet is accepted, so the object can then be used to create the file.
    /// </summary>
    public SFtpFile( SFtpSession session, string fullName )
    {
      if( session == null )
        throw new ArgumentNullException( "session" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      if( fullName.Length == 0 )
        throw new ArgumentException( "Invalid filename.", "fullName" );

      m_sftpSession = session;

      SFtpClient sftpClient = session.SFtpClient;

      Attrs info;
      string realFullName = sftpClient.GetRealPath( fullName, out info );

      // Unknown and NoSuchFile are allowed so that a new or unidentified item can still be
      // wrapped; a directory or any other type throws.
      if( ( info.Type != SFtpConstants.ItemType.Regular )
        && ( info.Type != SFtpConstants.ItemType.Unknown )
        && ( info.Type != SFtpConstants.ItemType.NoSuchFile ) )
      {
        string err = string.Format( "SFtpFile: Can't represent '{0}' as a file because it already exists as a '{1}'.", fullName, info.Type );
        throw new FileSystemException( err );
      }

      // Forced to Regular so the cache describes a file even when the server reported Unknown or
      // NoSuchFile.
      info.Type = SFtpConstants.ItemType.Regular;

      m_fullName = SFtpSession.ComputeFullName( realFullName, out m_parentFolder, out m_name, false );

      // A path such as "\" resolves to an empty name and cannot denote a file.
      if( string.IsNullOrEmpty( m_name ) )
        throw new ArgumentException( "Invalid filename.", "fullName" );

      this.DoRefresh( info );
    }

    /// <summary>
    /// Builds the object from a name and attributes already obtained, without contacting the
    /// server. The parent folder is normalised in place to one leading separator and no trailing
    /// one.
    /// </summary>
    internal SFtpFile( SFtpSession session, string parentFolder, string name, Attrs info )
    {
      if( session == null )
        throw new ArgumentNullException( "session" );

      if( parentFolder == null )
        throw new ArgumentNullException( "parentFolder" );

      if( name == null )
        throw new ArgumentNullException( "name" );

      m_sftpSession = session;

      m_name = name;
      m_parentFolder = parentFolder;

      m_fullName = SFtpSession.ComputeFullName( ref m_parentFolder, name, false );

      this.DoRefresh( info );
    }

    #endregion Constructors & destructors

    #region Public properties

    public override string HostedFullName
    {
      get
      {
        return m_sftpSession.ComputeHostedFullName( this );
      }
    }

    public SFtpSession Session
    {
      get
      {
        return m_sftpSession;
      }
    }

    #endregion Public properties

    #region AbstractFile Membres

    /// <summary>
    /// The getter fetches attributes only when no attribute bits are cached. If the server returns
    /// nothing, it reports Normal without caching, so the next read asks the server again.
    /// </summary>
    protected override FileAttributes DoAttributes
    {
      get
      {
        if( !m_info.FileAttributes.HasValue )
        {
          SFtpClient sftpClient = m_sftpSession.SFtpClient;
          Attrs info = sftpClient.GetFileAttributes( m_fullName, SFtpSession.DefaultSFtpAttributes );

          if( info != null )
          {
            m_info = info;
          }
          else
          {
            return FileAttributes.Normal;
          }
        }

        FileAttributes attributes = SFtpSession.ToFileSystemFileAttributes( m_info );

        return attributes;
      }
      set
      {
        // The conversion drops Directory and Normal, so those flags in the assigned value have no
        // effect.
        SFtpConstants.FileAttributeBits sftpAttributes = SFtpSession.ToSFtpFileAttributes( value );

        // Only a real change marks the bits for sending, so assigning the same attributes again
        // causes no server write at EndUpdate.
        if( m_info.FileAttributes != sftpAttributes )
        {
          m_info.FileAttributes = sftpAttributes;
          // ValidFileAttributes must be set for ToFileSystemFileAttributes to read the bits back.
          // The default mask covers every bit that ToSFtpFileAttributes can produce.
          m_info.ValidFileAttributes = m_info.ValidFileAttributes ?? SFtpSession.DefaultValidFileAttributes;

          m_info.ForcedValidAttributeFlags = ( m_info.ForcedValidAttributeFlags ?? SFtpConstants.ValidAttributeFlags.None ) |
                                             SFtpConstants.ValidAttributeFlags.AttributeBitsAreValid;
        }
      }
    }

    /// <summary>
    /// Creation time is only reported from SFTP protocol version 6, so servers on older versions
    /// report no creation date whatever the base class answers.
    /// </summary>
    protected override Boolean DoHasCreationDateTime
    {
      get
      {
        return ( m_sftpSession.SFtpClient.SFtpServerProtocolVersion >= 6 ) && base.DoHasCreationDateTime;
      }
    }

    /// <summary>
    /// Same lazy pattern as the other times. A fetch replaces the whole cache, and a value the
    /// server omits is stored as DateTime.MinValue so it is not requested again. A failed fetch
    /// returns MinValue without caching.
    /// </summary>
    protected override DateTime DoCreationDateTime
    {
      get
      {
        if( !m_info.CreateDateTime.HasValue )
        {
          SFtpClient sftpClient = m_sftpSession.SFtpClient;
          Attrs info = sftpClient.GetFileAttributes( m_fullName, SFtpSession.DefaultSFtpAttributes );

          if( info != null )
          {
            m_info = info;

            if( !m_info.CreateDateTime.HasValue )
              m_info.CreateDateTime = DateTime.MinValue;
          }
          else
          {
            return DateTime.MinValue;
          }
        }

        return m_info.CreateDateTime.Value;
      }
      set
      {
        // Stored locally only; the flags make EndUpdate send the creation time together with
        // sub-second precision.
        m_info.CreateDateTime = value;
        m_info.ForcedValidAttributeFlags = ( m_info.ForcedValidAttributeFlags ?? SFtpConstants.ValidAttributeFlags.None )
                                         | SFtpConstants.ValidAttributeFlags.CreateDateTimeIsValid
                                         | SFtpConstants.ValidAttributeFlags.SubsecondTimesAreValid;
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        if( !m_info.AccessDateTime.HasValue )
        {
          SFtpClient sftpClient = m_sftpSession.SFtpClient;
          Attrs info = sftpClient.GetFileAttributes( m_fullName, SFtpSession.DefaultSFtpAttributes );

          if( info != null )
          {
            m_info = info;

            if( !m_info.AccessDateTime.HasValue )
              m_info.AccessDateTime = DateTime.MinValue;
          }
          else
          {
            return DateTime.MinValue;
          }
        }

        return m_info.AccessDateTime.Value;
      }
      set
      {
        m_info.AccessDateTime = value;
        m_info.ForcedValidAttributeFlags = ( m_info.ForcedValidAttributeFlags ?? SFtpConstants.ValidAttributeFlags.None )
                                         | SFtpConstants.ValidAttributeFlags.AccessDateTimeIsValid
                                         | SFtpConstants.ValidAttributeFlags.SubsecondTimesAreValid;
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        if( !m_info.ModifyDateTime.HasValue )
        {
          SFtpClient sftpClient = m_sftpSession.SFtpClient;
          Attrs info = sftpClient.GetFileAttributes( m_fullName, SFtpSession.DefaultSFtpAttributes );

          if( info != null )
          {
            m_info = info;

            if( !m_info.ModifyDateTime.HasValue )
              m_info.ModifyDateTime = DateTime.MinValue;
          }
          else
          {
            return DateTime.MinValue;
          }
        }

        return m_info.ModifyDateTime.Value;
      }
      set
      {
        m_info.ModifyDateTime = value;
        m_info.ForcedValidAttributeFlags = ( m_info.ForcedValidAttributeFlags ?? SFtpConstants.ValidAttributeFlags.None )
                                         | SFtpConstants.ValidAttributeFlags.ModifyDateTimeIsValid
                                         | SFtpConstants.ValidAttributeFlags.SubsecondTimesAreValid;
      }
    }

    /// <summary>
    /// SSH failures are wrapped as file-system IO errors, while any other exception is reported as
    /// the file not existing.
    /// </summary>
    protected override bool DoExists
    {
      get
      {
        try
        {
          return m_sftpSession.SFtpClient.FileExists( m_fullName );
        }
        catch( SSHException se )
        {
          throw new FileSystemIOException( this, se );
        }
        catch( Exception )
        {
          return false;
        }
      }
    }

    protected override string DoFullName
    {
      get
      {
        return m_fullName;
      }
    }

    protected override string DoName
    {
      get
      {
        return m_name;
      }
      // Renames on the server only when the file already exists there. Otherwise only the local
      // name changes, so a later create uses the new name.
      set
      {
        try
        {
          SFtpClient sftpClient = m_sftpSession.SFtpClient;

          // Trimming first avoids a doubled separator: parent "\" gives "\b.txt", and parent
          // "\docs" gives "\docs\b.txt".
          string newfullName = m_parentFolder.TrimEnd( global::System.IO.Path.DirectorySeparatorChar ) + global::System.IO.Path.DirectorySeparatorChar + value;

          if( sftpClient.FileExists( m_fullName ) )
          {
            sftpClient.RenameItem( m_fullName, newfullName );
          }

          m_name = value;
          m_fullName = newfullName;
        }
        catch( SSHException e )
        {
          throw new FileSystemIOException( "An error occurred while renaming a file.", this, e );
        }
      }
    }

    /// <summary>
    /// Returns -1 when the size is unknown. The value is stored as -1 when the server omits it, and
    /// returned uncached when the fetch itself yields nothing.
    /// </summary>
    protected override long DoSize
    {
      get
      {
        if( !m_info.Size.HasValue )
        {
          SFtpClient sftpClient = m_sftpSession.SFtpClient;
          Attrs info = sftpClient.GetFileAttributes( m_fullName, SFtpSession.DefaultSFtpAttributes );

          if( info != null )
          {
            m_info = info;

            if( !m_info.Size.HasValue )
              m_info.Size = -1;
          }
          else
          {
            return -1;
          }
        }

        return m_info.Size.Value;
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        // A new folder object is built on each access, so callers do not share one instance.
        return new SFtpFolder( m_sftpSession, m_parentFolder );
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        SFtpFolder root = new SFtpFolder( m_sftpSession, global::System.IO.Path.DirectorySeparatorChar.ToString() );

        return root;
      }
    }

    protected override IBatchUpdateable BatchUpdateable
    {
      get
      {
        return this;
      }
    }

    /// <summary>
    /// GetAutomaticReadFileShare reads this on every automatic open, so a change made through
    /// SetDefaultAutomaticReadFileShare affects all later opens in the process. Passing null
    /// restores ReadWrite | Delete.
    /// </summary>
    public static global::System.IO.FileShare DefaultAutomaticReadFileShare
    {
      get
      {
        global::System.IO.FileShare? fileShare = SFtpFile.mg_defaultReadFileShare;

        return ( fileShare.HasValue ) ? fileShare.Value : global::System.IO.FileShare.ReadWrite | global::System.IO.FileShare.Delete;
      }
    }

    public static void SetDefaultAutomaticReadFileShare( global::System.IO.FileShare? share )
    {
      SFtpFile.mg_defaultReadFileShare = share;
    }

    public static global::System.IO.FileShare DefaultAutomaticWriteFileShare
    {
      get
      {
        global::System.IO.FileShare? fileShare = SFtpFile.mg_defaultWriteFileShare;

        return ( fileShare.HasValue ) ? fileShare.Value : global::System.IO.FileShare.ReadWrite | global::System.IO.FileShare.Delete;
      }
    }

    public static void SetDefaultAutomaticWriteFileShare( global::System.IO.FileShare? share )
    {
      SFtpFile.mg_defaultWriteFileShare = share;
    }

    /// <summary>
    /// Reloads the whole attribute cache from the server, discarding any locally set values that
    /// have not been sent.
    /// </summary>
    protected override void DoRefresh( FileSystemEventsSession session )
    {
      //Refreshing while an update is ongoing would cancel the pending settings (attributes, DateTime),
      //so nothing is refreshed until the update ends.
      if( m_references > 0 )
        return;

      Attrs info;

      SFtpClient sftpClient = m_sftpSession.SFtpClient;

      info = sftpClient.GetFileAttributes( m_fullName, SFtpSession.DefaultSFtpAttributes );

      this.DoRefresh( info );
    }

    /// <summary>
    /// A non-null result replaces the cache and drops any pending forced flags. A null result means
    /// the server had nothing; the cache is then reset to an empty regular-file entry, so the lazy
    /// getters query the server again later.
    /// </summary>
    protected void DoRefresh( Attrs info )
    {
      if( info != null )
      {
        m_info = info;
        m_info.ForcedValidAttributeFlags = null;
      }
      else
      {
        if( m_info == null )
        {
          m_info = new Attrs();
        }
        else
        {
          m_info.Clear();
        }

        m_info.Type = SFtpConstants.ItemType.Regular;
      }
    }

    /// <summary>
    /// The cached attributes are sent with the create request, so values set beforehand are applied
    /// when the file is created.
    /// </summary>
    protected override void DoCreate( FileSystemEventsSession session )
    {
      try
      {
        m_info.Type = SFtpConstants.ItemType.Regular;

        SFtpClient sftpClient = m_sftpSession.SFtpClient;
        sftpClient.CreateFile( m_fullName, m_info );
      }
      catch( SSHException e )
      {
        throw new FileSystemIOException( "An error occurred while creating a file.", this, e );
      }
    }

    protected override void DoDelete( FileSystemEventsSession session )
    {
      try
      {
        SFtpClient sftpClient = m_sftpSession.SFtpClient;

        sftpClient.RemoveFile( m_fullName );

        // Clearing the cache makes later getters query the server again instead of reporting the
        // deleted file's values.
        m_info.Clear();
      }
      catch( SSHException e )
      {
        throw new FileSystemIOException( "An error occurred while deleting a file.", this, e );
      }
    }

    protected override void ValidateDoCopyToContextAsDestination( FileSystemItem source, bool sourceExists, bool replaceExistingFiles, out bool destinationExists )
    {
      AbstractFile.ValidateDoCopyToContextAsDestination( source, sourceExists, this, replaceExistingFiles, true, out destinationExists );
    }

    /// <summary>
    /// A server that answers OperationUnsupported is taken to have refused the requested share
    /// mode, which raises a lock-specific exception. Every other status becomes an access-denied
    /// error.
    /// </summary>
    protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      SFtpStream stream = null;

      try
      {
        SFtpClient sftpClient = m_sftpSession.SFtpClient;
        stream = sftpClient.OpenReadStream( m_fullName, share, true, fileOptions );
      }
      catch( SFtpStatusResponseException sde )
      {
        if( sde.StatusResponse.Code == SFtpConstants.StatusResponse.OperationUnsupported )
        {
          throw new UnsupportedFileLockException( share, this, sde );
        }

        throw new ItemAccessDeniedException( "Cannot open item on SFtp server for reading. See inner exception for details.", this, sde );
      }

      return stream;
    }

    protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      SFtpStream stream = null;

      try
      {
        SFtpClient sftpClient = m_sftpSession.SFtpClient;
        stream = sftpClient.OpenWriteStream( m_fullName, overwrite, share, true, fileOptions );
      }
      catch( SFtpStatusResponseException sde )
      {
        if( sde.StatusResponse.Code == SFtpConstants.StatusResponse.OperationUnsupported )
        {
          throw new UnsupportedFileLockException( share, this, sde );
        }

        throw new ItemAccessDeniedException( "Cannot open item on SFtp server for writing. See inner exception for details.", this, sde );
      }

      return stream;
    }

    /// <summary>
    /// Creating is opening for write with overwrite forced to true.
    /// </summary>
    protected override Stream DoCreateWrite( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      return DoOpenWrite( session, true, share, fileOptions );
    }

    /// <summary>
    /// Two objects match only if they use the same session instance and their full names are equal
    /// in an ordinal comparison.
    /// </summary>
    public override bool IsSameAs( FileSystemItem target )
    {
      SFtpFile other = target as SFtpFile;

      if( other == null )
        return false;

      // because the full name is always defined as starting
      // from the root (absolute full name), we are safe to be
      // inconditionally case-sensitive
      return ( other.m_sftpSession == m_sftpSession )
          && ( other.FullName == m_fullName );
    }

    protected override bool IsPathRooted( string path )
    {
      return path.StartsWith( global::System.IO.Path.DirectorySeparatorChar.ToString() );
    }

    public void BeginUpdate()
    {
      BeginUpdate( null, null );
    }

    public void BeginUpdate( object options )
    {
      BeginUpdate( null, null );
    }

    /// <summary>
    /// Each call deepens the nesting by one. The events, user data and options arguments of the
    /// overloads are not used.
    /// </summary>
    public void BeginUpdate( FileSystemEvents events, object userData )
    {
      m_references++;
    }

    public void BeginUpdate( FileSystemEvents events, object userData, object options )
    {
      BeginUpdate( events, userData );
    }

    public void EndUpdate()
    {
      EndUpdate( null, null );
    }

    public void EndUpdate( object options )
    {
      EndUpdate( null, null );
    }

    public void EndUpdate( FileSystemEvents events, object userData, object options )
    {
      EndUpdate( events, userData );
    }

    /// <summary>
    /// Extra EndUpdate calls at depth zero do nothing. When the depth drops from 1 to 0, the fields
    /// marked by the setters are sent in one SetFileAttributes call. After the send, or after a
    /// status-response failure, the marks are cleared.
    /// </summary>
    public void EndUpdate( FileSystemEvents events, object userData )
    {
      bool replay = false;

      if( m_references > 0 )
        if( --m_references == 0 )
        {
          replay = true;
          m_references = 0;
        }

      if( replay && m_info.ForcedValidAttributeFlags.HasValue )
      {
        try
        {
          SFtpClient sftpClient = m_sftpSession.SFtpClient;
          sftpClient.SetFileAttributes( m_fullName, m_info, m_info.ForcedValidAttributeFlags.Value );
        }
        catch( SFtpStatusResponseException )
        {
          //ignore
        }

        m_info.ForcedValidAttributeFlags = null;
      }
    }

    /// <summary>
    /// The buffer size follows the channel's maximum packet length, clamped by the session to the
    /// range 8192 to 262144 bytes.
    /// </summary>
    protected override int GetStreamBufferSize( FileSystemEventsSession session, Stream sourceStream, Stream destinationStream, FileSystemItem destinationFile )
    {
      int maxSize = m_sftpSession.ComputeStreamBufferSize( destinationStream );

      return maxSize;
    }

    protected override bool IsPublicException( Exception exception )
    {
      return SFtpSession.IsSSHException( exception );
    }

    protected override global::System.IO.FileShare GetAutomaticReadFileShare()
    {
      return SFtpFile.DefaultAutomaticReadFileShare;
    }

    protected override global::System.IO.FileShare GetAutomaticWriteFileShare()
    {
      return SFtpFile.DefaultAutomaticWriteFileShare;
    }

    #endregion AbstractFile Membres
  }
}
