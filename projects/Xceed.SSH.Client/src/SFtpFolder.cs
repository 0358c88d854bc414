using System;
using System.Collections.Generic;
using System.IO;
using Xceed.FileSystem;
using Xceed.SSH.Core;
using Xceed.SSH.SFtp;

namespace Xceed.SSH.Client
{
  /// <summary>
  /// A folder on an SFTP server, for Xceed.FileSystem. Its full name is absolute and ends with a
  /// separator; a relative name is resolved against the user's home folder.
  /// </summary>
  public class SFtpFolder : AbstractFolder
  {
    private SFtpSession m_sftpSession;

    private string m_parentFolder;
    private string m_fullName;
    private string m_name;

    private Attrs m_info;

    /// <summary>
    /// fullName goes through GetRealPath before anything is stored, and the stored names come from
    /// that result, not from fullName itself.
    /// </summary>
    public SFtpFolder( SFtpSession session, string fullName )
    {
      if( session == null )
        throw new ArgumentNullException( "session" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      m_sftpSession = session;

      Attrs info;
      string realFullName = session.SFtpClient.GetRealPath( fullName, out info );

      // A folder that doesn't exist yet is accepted; a file or another type is not.
      if( ( info.Type != SFtpConstants.ItemType.Directory )
        && ( info.Type != SFtpConstants.ItemType.Unknown )
        && ( info.Type != SFtpConstants.ItemType.NoSuchFile ) )
      {
        string err = string.Format( "SFtpFolder: Can't represent '{0}' as a folder because it already exists as a '{1}'.", fullName, info.Type );
        throw new FileSystemException( err );
      }

      m_fullName = SFtpSession.ComputeFullName( realFullName, out m_parentFolder, out m_name, true );
      // Attributes are kept only for an existing folder; otherwise Info fetches them on first use.
      m_info = ( info.Type == SFtpConstants.ItemType.Directory ) ? info : null;
    }

    /// <summary>
    /// Used for listed children: no argument checks, and the attributes from the listing are kept
    /// so no request is made for them. m_parentFolder is passed by ref and may be rewritten by
    /// ComputeFullName.
    /// </summary>
    internal SFtpFolder( SFtpSession session, string parentFolder, string name, Attrs info )
    {
      m_sftpSession = session;
      m_name = name;
      m_parentFolder = parentFolder;
      m_fullName = SFtpSession.ComputeFullName( ref m_parentFolder, name, true );
      m_info = info;
    }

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

    #region AbstractFolder Members

    protected override FileAttributes DoAttributes
    {
      get
      {
        // Normal is only valid alone, so it is cleared before Directory is added.
        FileAttributes attributes = SFtpSession.ToFileSystemFileAttributes( this.Info ) & ~FileAttributes.Normal;

        return attributes | FileAttributes.Directory;
      }
      set
      {
        this.Info.FileAttributes = SFtpSession.ToSFtpFileAttributes( value );
        // The default mask is filled in only when none is set, so a mask read from the server is
        // kept.
        this.Info.ValidFileAttributes = this.Info.ValidFileAttributes ?? SFtpSession.DefaultValidFileAttributes;
        this.SetAttributes( SFtpConstants.ValidAttributeFlags.AttributeBitsAreValid );
      }
    }

    protected override bool DoHasCreationDateTime
    {
      get
      {
        // Reported only when the server speaks SFTP version 6 or later and the base class agrees.
        return ( m_sftpSession.SFtpClient.SFtpServerProtocolVersion >= 6 ) && base.DoHasCreationDateTime;
      }
    }

    protected override DateTime DoCreationDateTime
    {
      get
      {
        // MinValue stands for a time the server didn't report.
        return this.Info.CreateDateTime ?? DateTime.MinValue;
      }
      set
      {
        this.Info.CreateDateTime = value;
        this.SetAttributes( SFtpConstants.ValidAttributeFlags.CreateDateTimeIsValid | SFtpConstants.ValidAttributeFlags.SubsecondTimesAreValid );
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        return this.Info.AccessDateTime ?? DateTime.MinValue;
      }
      set
      {
        this.Info.AccessDateTime = value;
        this.SetAttributes( SFtpConstants.ValidAttributeFlags.AccessDateTimeIsValid | SFtpConstants.ValidAttributeFlags.SubsecondTimesAreValid );
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        return this.Info.ModifyDateTime ?? DateTime.MinValue;
      }
      set
      {
        this.Info.ModifyDateTime = value;
        this.SetAttributes( SFtpConstants.ValidAttributeFlags.ModifyDateTimeIsValid | SFtpConstants.ValidAttributeFlags.SubsecondTimesAreValid );
      }
    }

    protected override bool DoExists
    {
      get
      {
        // SSH errors surface as file system errors; any other failure is taken to mean the folder
        // isn't there.
        try
        {
          return m_sftpSession.SFtpClient.FolderExists( m_fullName );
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
      set
      {
        try
        {
          // Built without a trailing separator for the rename request. Example: parent "/home/u/"
          // and value "b" give "/home/u/b", stored below as "/home/u/b/".
          string newFullName = m_parentFolder.TrimEnd( Path.DirectorySeparatorChar ) + Path.DirectorySeparatorChar + value;

          // If the folder is not on the server yet, only the local name changes.
          if( this.DoExists )
            m_sftpSession.SFtpClient.RenameItem( m_fullName, newFullName );

          // Name and path change only after the rename succeeded; a failed rename leaves both as
          // they were.
          m_name = value;
          m_fullName = newFullName + Path.DirectorySeparatorChar;
        }
        catch( SSHException e )
        {
          throw new FileSystemIOException( "An error occurred while renaming a folder.", this, e );
        }
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        // The root has no parent.
        if( m_name.Length == 0 )
          return null;

        // Each call builds a new instance, which makes a request to resolve the parent path.
        return new SFtpFolder( m_sftpSession, m_parentFolder );
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        if( m_name.Length == 0 )
          return this;

        return new SFtpFolder( m_sftpSession, Path.DirectorySeparatorChar.ToString() );
      }
    }

    protected override bool DoIsRoot
    {
      get
      {
        return ( m_name.Length == 0 );
      }
    }

    protected override void DoRefresh( FileSystemEventsSession session )
    {
      // Only the cached attributes are dropped; Info fetches them again on next use.
      m_info = null;
    }

    protected override void DoCreate( FileSystemEventsSession session )
    {
      try
      {
        m_sftpSession.SFtpClient.CreateDirectory( m_fullName, new Attrs() );
        // The cache is dropped because the attributes sent on creation are empty ones, not the
        // folder's.
        m_info = null;
      }
      catch( SSHException e )
      {
        throw new FileSystemIOException( "An error occurred while creating a folder.", this, e );
      }
    }

    protected override void DoDelete( FileSystemEventsSession session )
    {
      try
      {
        m_sftpSession.SFtpClient.RemoveDirectory( m_fullName );
        m_info = null;
      }
      catch( SSHException e )
      {
        throw new FileSystemIOException( "An error occurred while deleting a folder.", this, e );
      }
    }

    protected override FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )
    {
      List<FileSystemItem> items = new List<FileSystemItem>();

      try
      {
        SFtpClient sftpClient = m_sftpSession.SFtpClient;

        foreach( NameResponsePayload chunk in sftpClient.ReadDirectory( m_fullName ) )
        {
          foreach( FilenameAttributesPair pair in chunk.FilenameAttributesPairs )
          {
            string name = pair.Filename;

            // The server lists the folder itself and its parent; they aren't children.
            if( ( name == "." ) || ( name == ".." ) )
              continue;

            SFtpConstants.ItemType type = pair.Attributes.Type;

            // A link is listed as what it points to.
            if( type == SFtpConstants.ItemType.Symlink )
              type = sftpClient.FolderExists( m_fullName + name ) ? SFtpConstants.ItemType.Directory : SFtpConstants.ItemType.Regular;

            if( type == SFtpConstants.ItemType.Directory )
            {
              items.Add( new SFtpFolder( m_sftpSession, m_fullName, name, pair.Attributes ) );
            }
            else
            {
              // A file keeps its listed attributes only when it is regular; for a resolved link
              // those attributes describe the link, so null is passed.
              items.Add( new SFtpFile( m_sftpSession, m_fullName, name, ( type == SFtpConstants.ItemType.Regular ) ? pair.Attributes : null ) );
            }
          }
        }
      }
      catch( SSHException e )
      {
        throw new FileSystemIOException( "An error occurred while listing a folder.", this, e );
      }

      return items.ToArray();
    }

    protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )
    {
      // m_fullName ends with a separator, so plain concatenation builds the child path.
      return new SFtpFile( m_sftpSession, m_fullName + fileName );
    }

    protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )
    {
      // Goes through the public constructor, so the child is resolved on the server and refused if
      // it exists as a file.
      return new SFtpFolder( m_sftpSession, m_fullName + folderName );
    }

    public override bool IsSameAs( FileSystemItem target )
    {
      SFtpFolder other = target as SFtpFolder;

      if( other == null )
        return false;

      return ( other.m_sftpSession == m_sftpSession ) && ( other.FullName == m_fullName );
    }

    protected override bool IsPathRooted( string path )
    {
      return path.StartsWith( Path.DirectorySeparatorChar.ToString() );
    }

    protected override bool IsPublicException( Exception exception )
    {
      return SFtpSession.IsSSHException( exception );
    }

    #endregion AbstractFolder Members

    /// <summary>The folder's attributes, fetched on first use (empty when it doesn't exist).</summary>
    private Attrs Info
    {
      get
      {
        // A folder that can't be found gives empty Attrs, so the time getters return MinValue
        // instead of failing.
        if( m_info == null )
          m_info = m_sftpSession.SFtpClient.GetFolderAttributes( m_fullName, SFtpSession.DefaultSFtpAttributes ) ?? new Attrs();

        return m_info;
      }
    }

    private void SetAttributes( SFtpConstants.ValidAttributeFlags flags )
    {
      try
      {
        // The whole cached Info is sent; flags tell which of its fields apply.
        m_sftpSession.SFtpClient.SetFolderAttributes( m_fullName, this.Info, flags );
      }
      catch( SFtpStatusResponseException e )
      {
        throw new FileSystemIOException( "An error occurred while setting the attributes of a folder.", this, e );
      }
    }
  }
}
