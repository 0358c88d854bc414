/*
 * Presents one file entry inside a zip archive as an AbstractFile, forwarding reads and writes to
 * a ZipHandler and to the ZipItemHandler found under the entry's full name. Members reach the
 * entry in one of two ways: through a ZipItemHandlerToken disposed by a using block, or by taking
 * the handler's shared item and bracketing the work with AddReference and ReleaseReference. Most
 * errors pass through PrepareException, which can hand back a replacement exception or return null
 * so the original is rethrown. The public constructor validates and normalizes the name, with a
 * retry loop driven by the session's path-exception handler, and the finalizer hands the handler
 * to RemoveZipHandler. Stream requests funnel through the DoOpenRead and DoOpenWrite overloads
 * into the item handler's OpenRead and OpenWrite, with settings taken from arguments, the entry
 * itself or the handler's defaults.
 */
using System;
using System.IO;
using System.Security;

using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Storage;
using Xceed.Utils.Strings;

using Path = Xceed.Utils.Paths.Path;



namespace Xceed.Zip
{
  /// <summary>
  /// The IFileOperationSourceHint members are implemented explicitly and take a source file hint, a
  /// physical-stream-only flag and an output stream; the plain AbstractFile overrides DoOpenWrite
  /// and DoCreateWrite call them with null, false and null.
  /// </summary>
  public class ZippedFile : AbstractFile, IFileOperationSourceHint
  {
    #region private fields

    /// <summary>
    /// Handler for the archive holding this entry, obtained from ZipHandler.GetZipHandler in both
    /// constructors and passed to ZipHandler.RemoveZipHandler by the finalizer. IsSameAs compares
    /// it by reference, so two objects count as the same file only when they hold this same handler
    /// instance.
    /// </summary>
    private ZipHandler m_zipHandler;
    /// <summary>
    /// Path of the entry inside the archive, used as the key for every GetItemToken and GetItem
    /// lookup. The public constructor stores the trimmed form with primary separators and a leading
    /// separator, the internal constructor stores its argument as passed, and the DoName setter
    /// replaces it with the renamed item's FullName.
    /// </summary>
    private string m_fullName = string.Empty;

    #endregion private fields

    #region Constructors/Finalizer/Destructor

    /// <summary>
    /// Shortcut that uses FileSystemEvents.Empty and no user data; all checks and normalization
    /// happen in the full constructor.
    /// </summary>
    public ZippedFile( AbstractFile zipFile, string fileName )
      : this( FileSystemEvents.Empty, null, zipFile, fileName )
    {
    }

    public ZippedFile( FileSystemEvents events, object userData, AbstractFile zipFile, string fileName )
    {
      m_fullName = string.Empty;

      // The licence is verified before any argument is checked, so an unlicensed call fails even
      // when the arguments are null.
      Licenser.VerifyLicense();

      if( events == null )
        throw new ArgumentNullException( "events" );

      if( zipFile == null )
        throw new ArgumentNullException( "zipFile" );

      if( fileName == null )
        throw new ArgumentNullException( "fileName" );

      // The session is created before the handler lookup so that name errors in the loop below can
      // be passed to its OnPathException.
      FileSystemEventsSession session = events.CreateSession( this, userData );

      try
      {
        // Failures here go through the overload that takes zipFile explicitly, because
        // m_zipHandler is still unassigned and the one-argument PrepareException reads
        // m_zipHandler.LastZipFile.
        m_zipHandler = ZipHandler.GetZipHandler( session, zipFile );
      }
      catch( Exception ex )
      {
        Exception exception = this.PrepareException( ex, zipFile );
        if( exception != null )
          throw exception;
        else
          throw;
      }
      // This reference is held across the whole validation loop and released in the finally block,
      // whether a name is accepted or the loop rethrows.
      m_zipHandler.AddReference();

      try
      {
        string currentFileName = fileName;

        // The path is checked in a loop so that the session's path-exception handler can return a
        // corrected name in currentFileName and ask for a retry; each pass starts over from
        // currentFileName, and any action other than Retry rethrows the original exception.
        bool retry;
        do
        {
          retry = false;
          fileName = currentFileName;

          try
          {
            // If the file name has trailing spaces, and we did not remove them here, 
            // the path could be accepted, but we would not be able to find it later on 
            // (since .Net 2.0, the file system also removes trailing spaces/dots, etc.). 
            fileName = fileName.TrimEnd();
            // TrimEnd removes trailing whitespace only, so a name of "   " becomes empty and is
            // rejected here, while leading spaces remain part of the name.
            if( string.IsNullOrEmpty( fileName ) )
              throw new ArgumentException( "The file name is empty or contains only whitespace.", "fileName" );

            int indexFound;
            // The index of the first character from InvalidChars is carried in the
            // InvalidCharacterInPathException, which is handed to
            // ThrowException.ThrowArgumentException together with the message.
            if( ( indexFound = fileName.IndexOfAny( this.InvalidChars ) ) != -1 )
            {
              Exception argumentException = new InvalidCharacterInPathException( fileName, indexFound, this.InvalidChars, this );

              ThrowException.ThrowArgumentException( "The file name contains invalid characters.", "fileName", argumentException );
            }

            // Separators are unified before the folder and root checks, so a trailing or leading
            // separator of either style is caught by the same tests.
            fileName = fileName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

            // A name ending in a separator names a folder, which a ZippedFile cannot represent.
            if( fileName.EndsWith( Path.DirectorySeparatorString ) )
              throw new ArgumentException( "The file name represents a folder.", "fileName" );

            // Example: "docs/a.txt " is trimmed to "docs/a.txt", its alternate separator becomes
            // the primary one, and the primary separator is then prefixed, giving the rooted form
            // that is stored in m_fullName.
            if( !fileName.StartsWith( Path.DirectorySeparatorString ) )
              fileName = Path.DirectorySeparatorString + fileName;
          }
          catch( Exception fileNameException )
          {
            // Retry reuses currentFileName, which the handler may have replaced through the ref
            // argument.
            retry = ( session.OnPathException( fileNameException, this.GetType(), ref currentFileName ) == ItemExceptionAction.Retry );

            if( !retry )
              throw;
          }
        } while( retry );
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }

      // Assigned only after a pass succeeds, so m_fullName holds the normalized name rather than
      // the caller's original string.
      m_fullName = fileName;
    }

    #endregion Constructors/Finalizer/Destructor

    #region Properties

    #region Xceed-specific Extensions

    /// <summary>
    /// The getter reports the entry's effective level. The setter records a known level only while
    /// the entry does not exist yet; once it exists, the NotSupportedException thrown below goes
    /// through PrepareException like any other failure.
    /// </summary>
    public virtual CompressionLevel CompressionLevel
    {
      get
      {
        try
        {
          // Token-based accessors follow this shape: get a ZipItemHandlerToken for m_fullName,
          // read or write one value, let using dispose the token, and route failures through
          // PrepareException, which either replaces the exception or returns null so that throw;
          // keeps the original stack trace.
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.EffectiveCompressionLevel;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
      set
      {
        try
        {
          //Only used for writing a zip item 
          using( ZipItemHandlerToken lockedZipItemHandle = m_zipHandler.GetItemToken( m_fullName ) )
          {
            ZipItemHandler zipItemHandler = lockedZipItemHandle.ItemHandler;
            if( zipItemHandler.Exists )
              throw new NotSupportedException( "The property can currently only be set when the item does not exist." );
            zipItemHandler.KnownCompressionLevel = value;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// Follows the same rule as CompressionLevel: the effective method is read from the entry, and
    /// a known method can be set only before the entry exists.
    /// </summary>
    public virtual CompressionMethod CompressionMethod
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.EffectiveCompressionMethod;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
      set
      {
        try
        {
          //Only used for writing a zip item 
          using( ZipItemHandlerToken lockedZipItemHandle = m_zipHandler.GetItemToken( m_fullName ) )
          {
            ZipItemHandler zipItemHandler = lockedZipItemHandle.ItemHandler;
            if( zipItemHandler.Exists )
              throw new NotSupportedException( "The property can currently only be set when the item does not exist." );
            zipItemHandler.KnownCompressionMethod = value;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// The value is cast to int, so in an unchecked build a stored CRC above int.MaxValue reads
    /// back negative; for example 0xFFFFFFFF becomes -1.
    /// </summary>
    public virtual int Crc32
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return ( int )lockedZipItemHandler.ItemHandler.Crc32;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public virtual long CompressedSize
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.CompressedSize;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// Reads and writes the entry's FileComment through the item handler; the setter does not check
    /// whether the entry exists.
    /// </summary>
    public virtual string Comment
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.FileComment;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
      set
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            lockedZipItemHandler.ItemHandler.FileComment = value;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// Encrypted, EncryptionMethod and EncryptionStrength are read-only reports of the entry's
    /// current state; they are set through the OpenWrite arguments or the handler defaults.
    /// </summary>
    public virtual bool Encrypted
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.Encrypted;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public virtual EncryptionMethod EncryptionMethod
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.EncryptionMethod;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public virtual int EncryptionStrength
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.EncryptionStrength;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// The getter and the setter use different item handler properties: the getter reads
    /// KnownEncryptionPassword and the setter writes EncryptionPassword.
    /// </summary>
    public virtual string EncryptionPassword
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.KnownEncryptionPassword;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
      set
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            lockedZipItemHandler.ItemHandler.EncryptionPassword = value;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// Both directions use KnownDecryptionPassword. The AbstractFile read path (the three-argument
    /// DoOpenRead) passes m_zipHandler.DefaultDecryptionPassword, and the public OpenRead overloads
    /// pass their own argument.
    /// </summary>
    public virtual string DecryptionPassword
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandle = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandle.ItemHandler.KnownDecryptionPassword;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
      set
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandle = m_zipHandler.GetItemToken( m_fullName ) )
          {
            lockedZipItemHandle.ItemHandler.KnownDecryptionPassword = value;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public virtual int DiskNumber
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandle = m_zipHandler.GetItemToken( m_fullName ) )
          {
            uint diskNumberStart = lockedZipItemHandle.ItemHandler.DiskNumber;
            // UInt32.MaxValue maps to 0; any other stored value is shifted up by one. For example,
            // a stored 0 is reported as disk 1 and a stored 2 as disk 3.
            if( diskNumberStart == UInt32.MaxValue )
              return 0;
            else
              return ( int )diskNumberStart + 1;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// Unlike most properties here, neither accessor routes failures through PrepareException, so
    /// exceptions from the token or the item handler reach the caller unchanged.
    /// </summary>
    public ExtraHeaders ExtraHeaders
    {
      get
      {
        ExtraHeaders foundExtraHeaders = ExtraHeaders.None;

        using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
        {
          // Signatures other than the three listed are skipped, so an entry whose only extra
          // headers are unlisted reports ExtraHeaders.None.
          foreach( ExtraHeader extraHeader in lockedZipItemHandler.ItemHandler.ExtraHeaders )
          {
            switch( extraHeader.Signature )
            {
              case 0x000A:
                foundExtraHeaders |= ExtraHeaders.FileTimes;
                break;
              case 0x5455:
                foundExtraHeaders |= ExtraHeaders.ExtendedTimeStamp;
                break;
              case 0x554E:
                foundExtraHeaders |= ExtraHeaders.Unicode;
                break;
            }
          }
        }

        return foundExtraHeaders;
      }
      set
      {
        //validate flags
        if( ( value & ( Xceed.Zip.ExtraHeaders.Unicode
        | Xceed.Zip.ExtraHeaders.FileTimes
        | Xceed.Zip.ExtraHeaders.ExtendedTimeStamp ) ) != value )
        {
          throw new ArgumentException( "Unknown extra header flag.", "DefaultExtraHeaders" );
        }

        using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
        {
          try
          {
            ZipItemHandler zipItemHandler = lockedZipItemHandler.ItemHandler;

            // SetExtraHeaders receives the flags and the item's own ExtraHeaders collection.
            ZipArchive.SetExtraHeaders( value, zipItemHandler.ExtraHeaders );
          }
          finally
          {
            // RequiresUpdate runs in finally, so the handler is marked for update even when
            // SetExtraHeaders throws.
            m_zipHandler.RequiresUpdate();
          }
        }
      }
    }

    /// <summary>
    /// Returns the handler's LastZipFile, which is also the file the one-argument PrepareException
    /// reports with its errors.
    /// </summary>
    public override AbstractFile HostFile
    {
      get
      {
        return m_zipHandler.LastZipFile;
      }
    }

    public virtual TextEncoding TextEncoding
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // A set language-encoding flag reports Unicode; otherwise Standard.
            return lockedZipItemHandler.ItemHandler.LanguageEncoding ? TextEncoding.Unicode : TextEncoding.Standard;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public virtual UnicodeUsagePolicy UnicodeUsagePolicy
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // Unicode used only for non-ASCII names corresponds to the NonASCIIOnly policy; otherwise
            // Always.
            return lockedZipItemHandler.ItemHandler.UnicodeOnNonASCIIOnly ? UnicodeUsagePolicy.NonASCIIOnly : UnicodeUsagePolicy.Always;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// RelativeOffset and HeaderSize read the item's Location values and, unlike the other
    /// extension properties, are not virtual.
    /// </summary>
    public long RelativeOffset
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.Item.Location.Offset;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public long HeaderSize
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return lockedZipItemHandler.ItemHandler.Item.Location.HeaderSize;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }



    /// <summary>
    /// The OpenRead overloads default to FileShare.Read and to FileSystemEvents.Empty with no user
    /// data, then end in the four-argument overload, which does the checks.
    /// </summary>
    public Stream OpenRead( string decryptionPassword )
    {
      return this.OpenRead( FileShare.Read, decryptionPassword );
    }

    public Stream OpenRead( FileShare share, string decryptionPassword )
    {
      return this.OpenRead( FileSystemEvents.Empty, null, share, decryptionPassword );
    }

    public Stream OpenRead( FileSystemEvents events, object userData, string decryptionPassword )
    {
      return this.OpenRead( events, userData, FileShare.Read, decryptionPassword );
    }

    /// <summary>
    /// Unlike the AbstractFile DoOpenRead override, this path does not check Exists before handing
    /// off. The share check rejects anything other than None or Read, for example
    /// FileShare.ReadWrite, before a session is created.
    /// </summary>
    public Stream OpenRead( FileSystemEvents events, object userData, FileShare share, string decryptionPassword )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      if( ( share != FileShare.None ) && ( share != FileShare.Read ) )
        throw new FileSystemNotSupportedException( "ZippedFile objects can only be opened with FileShare.None or FileShare.Read for reading.", this );

      FileSystemEventsSession session = events.CreateSession( this, userData );
      // CurrentItem is set to this entry so that events raised during the read refer to it.
      session.CurrentItem = this;

      return this.DoOpenRead( session, share, decryptionPassword, FileOptions.None );
    }

    /// <summary>
    /// The shorter OpenWrite overloads fill in FileShare.None and FileSystemEvents.Empty with no
    /// user data, then reach either the seven-argument encryption overload or the overwrite/share
    /// overload.
    /// </summary>
    public Stream OpenWrite( bool overwrite, CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword )
    {
      return this.OpenWrite( overwrite, FileShare.None, compressionMethod, compressionLevel, encryptionPassword );
    }

    public Stream OpenWrite( CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword, EncryptionMethod encryptionMethod, int encryptionStrength )
    {
      return this.OpenWrite( FileSystemEvents.Empty, null, compressionMethod, compressionLevel, encryptionPassword, encryptionMethod, encryptionStrength );
    }

    public Stream OpenWrite( bool overwrite, FileShare share, CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword )
    {
      return this.OpenWrite( FileSystemEvents.Empty, null, overwrite, share, compressionMethod, compressionLevel, encryptionPassword );
    }

    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword )
    {
      return this.OpenWrite( events, userData, overwrite, FileShare.None, compressionMethod, compressionLevel, encryptionPassword );
    }

    /// <summary>
    /// This overload takes no overwrite or share argument; it passes overwrite as true and
    /// FileShare.None, with no source hint, no physical-stream-only flag and no output stream.
    /// </summary>
    public Stream OpenWrite( FileSystemEvents events, object userData,
    CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword,
    EncryptionMethod encryptionMethod, int encryptionStrength )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      // The read-only check reads this.Attributes, so an entry whose attributes include ReadOnly
      // cannot be opened for writing through this method.
      if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
        throw new ItemIsReadOnlyException( this );

      FileSystemEventsSession session = events.CreateSession( this, userData );
      session.CurrentItem = this;

      return this.DoOpenWrite( session, true, FileShare.None, null, false, null, compressionMethod, compressionLevel, encryptionPassword, encryptionMethod, encryptionStrength );
    }

    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, FileShare share, CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      // Only overwriting writes are accepted; overwrite set to false raises
      // FileSystemNotSupportedException before the read-only and share checks.
      if( !overwrite )
        throw new FileSystemNotSupportedException( this );

      if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
        throw new ItemIsReadOnlyException( this );

      if( share != FileShare.None )
        throw new FileSystemNotSupportedException( "ZippedFile objects can only be opened with FileShare.None for writing.", this );

      FileSystemEventsSession session = events.CreateSession( this, userData );
      session.CurrentItem = this;

      // This call reaches the six-argument DoOpenWrite, so the entry is written with
      // EncryptionMethod.Compatible and strength 0.
      return this.DoOpenWrite( session, overwrite, share, compressionMethod, compressionLevel, encryptionPassword );
    }

    #endregion Xceed-specific Extensions

    #endregion Properties

    #region Methods

    #region AbstractFile Members

    /// <summary>
    /// The constructor's name check uses this character set, which ZipHandler provides.
    /// </summary>
    protected override char[] InvalidChars
    {
      get
      {
        return ZipHandler.InvalidChars;
      }
    }

    #endregion

    #endregion Methods

    #region Internal Methods

    /// <summary>
    /// Takes a handler and name with no licence check, no session and no trimming or separator
    /// handling; fullName is stored verbatim, so later lookups see it exactly as passed.
    /// </summary>
    internal ZippedFile( ZipHandler handler, string fullName )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      // The handler is obtained through GetZipHandler here too, which is why the finalizer calls
      // RemoveZipHandler for objects built by either constructor.
      m_zipHandler = ZipHandler.GetZipHandler( handler );
      m_fullName = fullName;
    }

    #endregion Internal Methods

    #region Protected Methods

    #region AbstractFile Members

    /// <summary>
    /// Runs RemoveZipHandler whenever a handler was assigned, including when the public constructor
    /// threw after GetZipHandler succeeded; if no handler was obtained, the field is null and
    /// nothing is done.
    /// </summary>
    ~ZippedFile()
    {
      if( m_zipHandler != null )
      {
        ZipHandler.RemoveZipHandler( m_zipHandler );
      }
    }

    protected override string DoName
    {
      get
      {
        try
        {
          // The getter only parses m_fullName and does not touch the archive, so it works whether
          // or not the entry exists.
          return StringCheck.ReplaceNull( Path.GetFileNameSimple( m_fullName ) );
        }
        catch( Exception ex )
        {
          Exception exception = this.PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
      set
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // The new name is the item's ParentFullName followed by value, so renaming keeps the
            // entry in its folder. m_fullName is then read back from the handler so that later
            // lookups use the name the item actually carries.
            string newName = lockedZipItemHandler.ItemHandler.ParentFullName + value;
            lockedZipItemHandler.ItemHandler.RenameTo( newName );
            m_fullName = lockedZipItemHandler.ItemHandler.FullName;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    protected override string DoFullName
    {
      get
      {
        try
        {
          return m_fullName;
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// Shared-item accessors follow this shape: GetItem runs before AddReference and outside the
    /// try, so a failed lookup is not passed through PrepareException; once the reference is taken,
    /// finally releases it on every path.
    /// </summary>
    protected override FileAttributes DoAttributes
    {
      get
      {
        //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();

        try
        {
          return zipItemHandler.FileAttributes;
        }
        catch( Exception ex )
        {
          Exception exception = this.PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();

        try
        {
          zipItemHandler.FileAttributes = value;
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    /// <summary>
    /// Creation time is reported as available for every entry, without consulting the item;
    /// DoHasLastAccessDateTime does the same for access time.
    /// </summary>
    protected override bool DoHasCreationDateTime
    {
      get
      {
        return true;
      }
    }

    protected override DateTime DoCreationDateTime
    {
      get
      {
        //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();

        try
        {
          return zipItemHandler.CreationDateTime;
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();

        try
        {
          zipItemHandler.CreationDateTime = value;
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();

        try
        {
          return zipItemHandler.LastModifiedDateTime;
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();

        try
        {
          // DateTime.MinValue is treated as no value: the stored modification time is left
          // unchanged and no error is raised.
          if( value != DateTime.MinValue )
            zipItemHandler.LastModifiedDateTime = value;
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override bool DoHasLastAccessDateTime
    {
      get
      {
        return true;
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();

        try
        {
          return zipItemHandler.LastAccessDateTime;
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();

        try
        {
          zipItemHandler.LastAccessDateTime = value;
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        try
        {
          // A one-character parent name is treated as the archive root, which yields the archive
          // itself; any longer parent name yields a ZippedFolder on the same handler.
          string parentFullName = StorageItemHandler.GetParentFullName( m_fullName );
          if( parentFullName.Length == 1 )
            return new ZipArchive( m_zipHandler );
          else
            return new ZippedFolder( m_zipHandler, parentFullName );
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        try
        {
          //There is no need for a ZipItemHandlerToken here since we work with the shared reference.

          return new ZipArchive( m_zipHandler );
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    protected override bool DoExists
    {
      get
      {
        //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();

        try
        {
          // Reports whether the item handler found an entry under m_fullName; the file object
          // itself can exist without a matching entry.
          return zipItemHandler.Exists;
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override long DoSize
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken lockedZipItemHandler = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // Existence is checked while the token is held, and a missing entry raises
            // ItemDoesNotExistException rather than returning a size.
            if( !this.Exists )
              throw new ItemDoesNotExistException( this );

            return lockedZipItemHandler.ItemHandler.UncompressedSize;
          }
        }
        catch( Exception ex )
        {
          Exception exception = PrepareException( ex );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    /// <summary>
    /// The AbstractFile read path checks that the entry exists and that the share mode is None or
    /// Read, then uses the handler's default decryption password. The fileOptions argument is
    /// passed on to the password overload.
    /// </summary>
    protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      if( !this.Exists )
        throw new ItemDoesNotExistException( this );

      if( ( share != FileShare.None ) && ( share != FileShare.Read ) )
        throw new FileSystemNotSupportedException( "ZippedFile objects can only be opened with FileShare.None or FileShare.Read for reading.", this );

      return this.DoOpenRead( session, share, m_zipHandler.DefaultDecryptionPassword, fileOptions );
    }

    protected virtual Stream DoOpenRead( FileSystemEventsSession session, FileShare share, string decryptionPassword, FileOptions fileOptions )
    {
      //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
      ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
      m_zipHandler.AddReference();

      try
      {
        // The reference covers only the call that creates the stream and is released as soon as
        // OpenRead returns; UseUnsafeCompressionMethodVersions is forwarded from the handler.
        return zipItemHandler.OpenRead( session, share, decryptionPassword, m_zipHandler.UseUnsafeCompressionMethodVersions );
      }
      catch( Exception ex )
      {
        Exception exception = PrepareException( ex );
        if( exception != null )
          throw exception;
        else
          throw;
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }
    }

    protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      // Goes through the explicit interface member with no source hint, no physical-stream-only
      // flag and no output stream.
      return ( ( IFileOperationSourceHint )this ).DoOpenWrite( session, overwrite, null, share, fileOptions, false, null );
    }

    Stream IFileOperationSourceHint.DoOpenWrite( FileSystemEventsSession session, bool overwrite, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions, bool openPhysicalStreamOnly, Stream outputStream )
    {
      // Checks run in this order: the entry exists, overwrite is true, the entry is not read-only,
      // and share is None; the first failing check decides which exception is thrown.
      if( !this.Exists )
        throw new ItemDoesNotExistException( this );

      if( !overwrite )
        throw new FileSystemNotSupportedException( this );

      if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
        throw new ItemIsReadOnlyException( this );

      if( share != FileShare.None )
        throw new FileSystemNotSupportedException( "ZippedFile objects can only be opened with FileShare.None for writing.", this );

      ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
      // Compression method and password come from the entry's effective values, while level,
      // encryption method and strength come from the handler defaults; this GetItem call is not
      // bracketed by AddReference.
      return this.DoOpenWrite( session, overwrite, share, sourceFileHint, openPhysicalStreamOnly, outputStream,
        zipItemHandler.EffectiveCompressionMethod, m_zipHandler.DefaultCompressionLevel, zipItemHandler.EffectiveEncryptionPassword, m_zipHandler.DefaultEncryptionMethod, m_zipHandler.DefaultEncryptionStrength );
    }

    protected Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword )
    {
      // Supplies no source hint, no physical-stream-only flag and no output stream.
      return this.DoOpenWrite( session, overwrite, share, null, false, null, compressionMethod, compressionLevel, encryptionPassword );
    }

    protected virtual Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, AbstractFile sourceFileHint, bool openPhysicalStreamOnly, Stream outputStream,
       CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword )
    {
      // Encryption method and strength are not part of this overload, so
      // EncryptionMethod.Compatible and 0 are filled in.
      return DoOpenWrite( session, overwrite, share, sourceFileHint, openPhysicalStreamOnly, outputStream, compressionMethod, compressionLevel, encryptionPassword,
        Xceed.Zip.EncryptionMethod.Compatible, 0 );
    }

    /// <summary>
    /// The entry is written with the compression, encryption and password arguments passed in.
    /// </summary>
    protected virtual Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, AbstractFile sourceFileHint, bool openPhysicalStreamOnly, Stream outputStream,
      CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword,
      EncryptionMethod encryptionMethod, int encryptionStrength )
    {


      //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
      ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
      // The reference covers only the OpenWrite call; text encoding, Unicode usage policy and the
      // unsafe-method flag are taken from the handler defaults.
      m_zipHandler.AddReference();

      try
      {
        TextEncoding textEncoding = m_zipHandler.DefaultTextEncoding;
        UnicodeUsagePolicy unicodeUsagePolicy = m_zipHandler.DefaultDefaultUnicodeUsagePolicy;
        bool useUnsafeCompressionMethodVersions = m_zipHandler.UseUnsafeCompressionMethodVersions;

        // The third argument is false here, whereas DoCreateWrite passes true; otherwise the two
        // paths hand the item handler the same kind of settings.
        return zipItemHandler.OpenWrite( session, share, false, sourceFileHint, openPhysicalStreamOnly, outputStream,
                                          compressionMethod, compressionLevel, encryptionPassword, encryptionMethod, encryptionStrength, m_zipHandler.DefaultTextEncoding, m_zipHandler.DefaultDefaultUnicodeUsagePolicy, m_zipHandler.UseUnsafeCompressionMethodVersions );
      }
      catch( Exception ex )
      {
        Exception exception = PrepareException( ex );
        if( exception != null )
          throw exception;
        else
          throw;
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }
    }

    protected override Stream DoCreateWrite( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      // Goes through the explicit interface member with no source hint, no physical-stream-only
      // flag and no output stream.
      return ( ( IFileOperationSourceHint )this ).DoCreateWrite( session, null, share, fileOptions, false, null );
    }

    Stream IFileOperationSourceHint.DoCreateWrite( FileSystemEventsSession session, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions, bool openPhysicalStreamOnly, Stream outputStream )
    {
      //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
      ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
      m_zipHandler.AddReference();

      try
      {
        // Method and password come from the entry's effective values; level, encryption method,
        // strength, text encoding and Unicode policy come from the handler defaults.
        CompressionMethod compressionMethod = zipItemHandler.EffectiveCompressionMethod;
        CompressionLevel compressionLevel = m_zipHandler.DefaultCompressionLevel;
        string encryptionPassword = zipItemHandler.EffectiveEncryptionPassword;
        EncryptionMethod encryptionMethod = m_zipHandler.DefaultEncryptionMethod;
        int encryptionStrength = m_zipHandler.DefaultEncryptionStrength;
        TextEncoding textEncoding = m_zipHandler.DefaultTextEncoding;
        UnicodeUsagePolicy unicodeUsagePolicy = m_zipHandler.DefaultDefaultUnicodeUsagePolicy;
        bool useUnsafeCompressionMethodVersions = m_zipHandler.UseUnsafeCompressionMethodVersions;

        // The third argument is true on this creating path, in contrast with the false passed by
        // the overwrite path.
        return zipItemHandler.OpenWrite( session, share, true, sourceFileHint, openPhysicalStreamOnly, outputStream,
                                          compressionMethod, compressionLevel, encryptionPassword, encryptionMethod, encryptionStrength, textEncoding, unicodeUsagePolicy, useUnsafeCompressionMethodVersions );
      }
      catch( Exception ex )
      {
        Exception exception = PrepareException( ex );
        if( exception != null )
          throw exception;
        else
          throw;
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }
    }

    protected override void DoCreate( FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken lockedZipItemHandle = m_zipHandler.GetItemToken( m_fullName ) )
        {
          // Creation requires that the entry does not already exist and that its parent folder
          // exists. A missing parent raises FileSystemInternalException rather than
          // ItemDoesNotExistException.
          if( lockedZipItemHandle.ItemHandler.Exists )
            throw new ItemAlreadyExistsException( this );

          if( !this.ParentFolder.Exists )
            throw new FileSystemInternalException( "An unexpected attempt was made to create an item in a folder that does not exist.", this );

          lockedZipItemHandle.ItemHandler.Create();
        }
      }
      catch( Exception ex )
      {
        Exception exception = PrepareException( ex );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    protected override void DoDelete( FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken lockedZipItemHandle = m_zipHandler.GetItemToken( m_fullName ) )
        {
          // Deleting an entry that is not present raises ItemDoesNotExistException under the token
          // instead of being ignored.
          if( !lockedZipItemHandle.ItemHandler.Exists )
            throw new ItemDoesNotExistException( this );

          lockedZipItemHandle.ItemHandler.Delete();
        }
      }
      catch( Exception ex )
      {
        Exception exception = PrepareException( ex );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    protected override void DoRefresh( FileSystemEventsSession session )
    {
      try
      {
        // Refresh is called on the archive handler with only the session, so it is not limited to
        // this entry's name.
        m_zipHandler.Refresh( session );
      }
      catch( Exception ex )
      {
        Exception exception = PrepareException( ex );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    /// <summary>
    /// The empty body means no DateTime is rejected before it reaches the setters, although the
    /// DoLastWriteDateTime setter still skips DateTime.MinValue.
    /// </summary>
    protected override void EnsureDateIsValid( DateTime value )
    {
      // Everything is supported...
    }

    /// <summary>
    /// Two objects match only when they hold the same handler instance and their full names compare
    /// equal with ordinal, case-sensitive string equality; for example "\A.txt" and "\a.txt" do not
    /// match.
    /// </summary>
    public override bool IsSameAs( FileSystemItem target )
    {
      if( target == null )
      {
        //Can't be the same file.
        return false;
      }

      ZippedFile targetAsFile = target as ZippedFile;
      if( targetAsFile == null )
      {
        //If both files are not the same type, return false.
        return false;
      }

      // Same ZipFile
      return ( object.ReferenceEquals( m_zipHandler, targetAsFile.m_zipHandler ) )
          && ( m_fullName == targetAsFile.m_fullName );
    }

    protected override bool IsPathRooted( string path )
    {
      // Every path is reported as not rooted.
      return false;
    }

    /// <summary>
    /// Copies the source's has-creation and has-last-access flags. Unlike the other shared-item
    /// members, it has no catch, so exceptions are not passed through PrepareException.
    /// </summary>
    protected override void DoApplyPropertiesFrom( FileSystemEventsSession session, FileSystemItem sourceItem )
    {
      //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
      ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
      m_zipHandler.AddReference();

      try
      {
        zipItemHandler.HasLastAccessDateTime = sourceItem.HasLastAccessDateTime;
        zipItemHandler.HasCreationDateTime = sourceItem.HasCreationDateTime;

        // All three conditions must hold: a non-empty default encryption password, the Compatible
        // method, and a last-write time on the source. Only then is the source's last-write time
        // stored through SetLastModifiedDateTimeCore and TouchFile set to false.
        if( m_zipHandler.DefaultEncryptionPassword.Length > 0
        && m_zipHandler.DefaultEncryptionMethod == Xceed.Zip.EncryptionMethod.Compatible
        && sourceItem.HasLastWriteDateTime )
        {
          DateTime lastWriteDateTime = sourceItem.LastWriteDateTime;
          zipItemHandler.SetLastModifiedDateTimeCore( lastWriteDateTime );
          zipItemHandler.TouchFile = false;
        }
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }
    }

    protected override void DoGetMetadata( FileSystemItem targetItem,
    ref DateTime? creationDateTime, ref DateTime? lastWriteDateTime, ref DateTime? lastAccessDateTime, ref FileAttributes? attributes, ref object extraMetadata )
    {
      //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
      ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
      m_zipHandler.AddReference();

      try
      {

        string zipComment = null;
        zipItemHandler.GetMetadata( ref creationDateTime, ref lastWriteDateTime, ref lastAccessDateTime, ref attributes, ref zipComment );
        // The entry comment is handed back as extraMetadata only when the target is a ZippedFile
        // or ZippedFolder; for any other target, extraMetadata keeps its incoming value.
        if( ( targetItem is ZippedFile ) || ( targetItem is ZippedFolder ) )
        {
          extraMetadata = zipComment;
        }
      }
      catch( Exception ex )
      {
        Exception exception = PrepareException( ex );
        if( exception != null )
          throw exception;
        else
          throw;
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }
    }

    protected override void DoSetMetadata( FileSystemEventsSession session, FileSystemItem sourceItem,
   DateTime? creationDateTime, DateTime? lastWriteDateTime, DateTime? lastAccessDateTime, FileAttributes? attributes, object extraMetadata )
    {
      //There is no need for a ZipItemHandlerToken here since we work with the shared reference.
      ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
      m_zipHandler.AddReference();

      try
      {
        string copiedZipComment = null;
        // A comment is copied only from a zipped source and only when extraMetadata is a string;
        // otherwise SetMetadata receives null for the comment.
        if( ( sourceItem is ZippedFile ) || ( sourceItem is ZippedFolder ) )
        {
          if( extraMetadata != null )
          {
            copiedZipComment = extraMetadata as string;
          }
        }
        zipItemHandler.SetMetadata( creationDateTime, lastWriteDateTime, lastAccessDateTime, attributes, copiedZipComment );
      }
      catch( Exception ex )
      {
        Exception exception = PrepareException( ex );
        if( exception != null )
          throw exception;
        else
          throw;
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }
    }

    protected override void OnSessionCreatedDestination( FileSystemEventsSession session, FileSystemItem sourceItem )
    {
      // Passes this entry and the handler's default compression method along with the session and
      // source.
      m_zipHandler.OnSessionCreatedDestination( session, sourceItem, this, m_zipHandler.DefaultCompressionMethod );
    }

    #endregion

    #endregion Protected Methods

    #region Private Methods

    /// <summary>
    /// Reports errors against the handler's LastZipFile; because that reads m_zipHandler, this
    /// overload must not be used before the handler is assigned.
    /// </summary>
    private Exception PrepareException( Exception exception )
    {
      return ZipHandler.PrepareException( exception, this, m_zipHandler.LastZipFile );
    }

    /// <summary>
    /// Used by the constructor, where the archive file is known but m_zipHandler is not set yet.
    /// </summary>
    private Exception PrepareException( Exception exception, AbstractFile zipFile )
    {
      return ZipHandler.PrepareException( exception, this, zipFile );
    }



    #endregion Private Methods
  }
}
