using System;
using System.IO;
using System.Text;
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Utils.Paths;
using Xceed.Utils.Storage;
using Xceed.Utils.Threading;
using Xceed.Zip.Sfx;

namespace Xceed.Zip
{
    /// <summary>
    /// Represents the root folder of a zip archive.
    /// </summary>
    /// <include file='IncludesManual.xml' path='docs/member[@name="T:Xceed.Zip.ZipArchive"]/remarks'/>
    public class ZipArchive : ZippedFolder, IBatchUpdateable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Xceed.Zip.ZipArchive"/> class with the file specified as a parameter.
        /// </summary>
        /// <param name="zipFile">The zip file to open with a <see cref="Xceed.FileSystem.AbstractFile"/>.</param>
        /// <include file='IncludesManual.xml' path='docs/member[@name="M:Xceed.Zip.ZipArchive.#ctor(Xceed.FileSystem.AbstractFile)"]/remarks'/>
        /// <example>
        /// <code>
        /// ZipArchive archive = new ZipArchive( zipFile );
        /// </code>
        /// </example>
        public ZipArchive( AbstractFile zipFile )
            : this( FileSystemEvents.Empty, null, zipFile )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Xceed.Zip.ZipArchive"/> class with the file specified as a parameter.
        /// </summary>
        /// <param name="events">Events that will be raised by the component while operations are carried out with the archive.</param>
        /// <param name="userData">A user-defined object that will be passed on to all <see cref="Xceed.FileSystem.FileSystemEventArgs"/> instances while raising events during methods carried out with the archive.</param>
        /// <param name="zipFile">The zip file to open with a <see cref="Xceed.FileSystem.AbstractFile"/>.</param>
        /// <include file='IncludesManual.xml' path='docs/member[@name="M:Xceed.Zip.ZipArchive.#ctor(Xceed.FileSystem.AbstractFile)"]/remarks'/>
        /// <example>
        /// <code>
        /// ZipArchive archive = new ZipArchive( events, null, zipFile );
        /// </code>
        /// </example>
        public ZipArchive( FileSystemEvents events, object userData, AbstractFile zipFile )
            : base( events, userData, zipFile, Xceed.Utils.Paths.Path.DirectorySeparatorString )
        {
            // The null check runs only after the base constructor has already received the events
            // object, so the base must tolerate a null argument long enough for this exception to
            // be raised here.
            if( events == null )
                throw new ArgumentNullException( "events" );
        }

        /// <summary>
        /// Internal constructor for wrapping an existing handler; it skips the events null check
        /// because no events object is supplied.
        /// </summary>
        internal ZipArchive( ZipHandler handler )
            : base( handler, Xceed.Utils.Paths.Path.DirectorySeparatorString )
        {
        }

        /// <summary>
        /// Gets or sets the comment of the archive.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The zip format limits the size of comments up to 65535 characters.<br/>
        /// If the comment exceeds this size, an <see cref="System.ArgumentException"/> exception will be thrown.
        /// </para>
        /// <para>
        /// When used to retrieve the archive comment while the archive has been opened without reading its content,
        /// the comment could be empty.
        /// It's possible that the comment has not been properly read from the archive and in that case,
        /// you should read the <see cref="Xceed.FileSystem.FileSystemItem.ParsingErrors">ParsingErrors</see>
        /// property to detect if such an error occurred.
        /// </para>
        /// </remarks>
        /// <value>
        /// Sets the archive comment to the specified string value.
        /// </value>
        /// <returns>The archive comment.</returns>
        /// 
        public override string Comment
        {
            get
            {
                try
                {
                    return m_zipHandler.ZipComment;
                }
                catch( Exception except )
                {
                    // PrepareException may translate the handler's exception into one that names
                    // this archive and its zip file; a null result means no translation applies.
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    // A bare throw rethrows the original exception with its stack trace intact,
                    // whereas throwing the prepared exception starts a new trace.
                    throw;
                }
            }

            set
            {
                // The zip format stores the comment length in 16 bits, so 65535 is the largest
                // accepted length; for example, a 65536-character comment is rejected here before
                // the handler sees it. A null value throws NullReferenceException at this check
                // rather than reaching the handler.
                if( value.Length > System.UInt16.MaxValue )
                {
                    throw new ArgumentException( "The zip comment can not exceed 65535 characters." );
                }

                try
                {
                    m_zipHandler.ZipComment = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the default decryption password to use to open encrypted items in the archive.
        /// </summary>
        /// <remarks>
        /// Use this property if most of the files in your archive have the same password.
        /// Instead of setting the <see cref="Xceed.Zip.ZippedFile.Password"/> property every time
        /// you call the <see cref="Xceed.Zip.ZippedFile.OpenRead()"/> method,
        /// you can use this property to avoid repetitions and make your code
        /// simpler.
        /// </remarks>
        /// <include file='IncludesZip.xml' path='Comments/SetAndGetEncryptionPassword/*'/>
        public virtual string DefaultDecryptionPassword
        {
            get
            {
                try
                {
                    return m_zipHandler.DefaultDecryptionPassword;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.DefaultDecryptionPassword = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the default encryption password to use to encrypt the archive items.
        /// </summary>
        /// <remarks>
        /// Use this property if most of the files in your archive must have the same password.
        /// Instead of setting the <see cref="Xceed.Zip.ZippedFile.Password"/> property for every
        /// <see cref="Xceed.Zip.ZippedFile"/> instance you add to your archive,
        /// you can use this property to avoid repetitions and simplify your code.
        /// </remarks>
        /// <include file='IncludesZip.xml' path='Comments/SetAndGetEncryptionPassword/*'/>
        public virtual string DefaultEncryptionPassword
        {
            get
            {
                try
                {
                    return m_zipHandler.DefaultEncryptionPassword;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.DefaultEncryptionPassword = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the <see cref="System.Text.Encoding">TextEncoding</see> to use to convert the characters
        /// in the passwords to their unsigned byte representation.
        /// </summary>
        /// <value>A valid <see cref="System.Text.Encoding">TextEncoding</see>.</value>
        public Encoding DefaultPasswordTextEncoding
        {
            get
            {
                try
                {
                    return m_zipHandler.DefaultPasswordTextEncoding;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.DefaultPasswordTextEncoding = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the default encryption method to use to encrypt the archive items.
        /// </summary>
        /// <remarks>
        /// Do not expect the expression 'equal or higher' to have any meaning between members of this enumeration.
        /// </remarks>
        public virtual EncryptionMethod DefaultEncryptionMethod
        {
            get
            {
                try
                {
                    return m_zipHandler.DefaultEncryptionMethod;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.DefaultEncryptionMethod = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the default AES encryption strength to use when encrypting with AES as encryption method.
        /// </summary>
        /// <remarks>
        /// Do not expect the expression 'equal or higher' to have any meaning between encryption strengths.
        /// </remarks>
        public virtual int DefaultEncryptionStrength
        {
            get
            {
                try
                {
                    return m_zipHandler.DefaultEncryptionStrength;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.DefaultEncryptionStrength = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the default compression method to use when compressing the archive items.
        /// </summary>
        /// <remarks>
        /// <note>
        /// Methods specified by <see cref="Xceed.Compression.CompressionMethod"/> must be in the list of supported ones
        /// in order to be used.
        /// </note>
        /// </remarks>
        /// <include file='IncludesZip.xml' path='Comments/DefaultCompressionMethod/Support/*'/>
        /// <seealso cref="Xceed.Compression.CompressionMethod"/>
        public virtual CompressionMethod DefaultCompressionMethod
        {
            get
            {
                try
                {
                    return m_zipHandler.DefaultCompressionMethod;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    // Values of 1000 and above select the unsafe version of a method: the offset
                    // is removed and the unsafe flag is raised. For example, 1008 becomes method 8
                    // with UseUnsafeCompressionMethodVersions set to true. Values below 1000 leave
                    // the flag as it was, so it is never cleared here.
                    if( (int)value >= 1000 )
                    {
                        // The flag is set before the method is stored, so the handler already sees
                        // unsafe versions allowed when it receives the reduced value.
                        UseUnsafeCompressionMethodVersions = true;
                        value = (CompressionMethod)( (int)value - 1000 );
                    }

                    m_zipHandler.DefaultCompressionMethod = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the default compression level to use when applying a <see cref="Xceed.Zip.ZipArchive.DefaultCompressionMethod">DefaultCompressionMethod</see>.
        /// </summary>
        /// <remarks>
        /// If the methods is set to any uncompressed method, this property is ignored since the data is not compressed.
        /// </remarks>
        public virtual CompressionLevel DefaultCompressionLevel
        {
            get
            {
                try
                {
                    return m_zipHandler.DefaultCompressionLevel;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.DefaultCompressionLevel = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the <see cref="Xceed.Zip.TextEncoding"/> to use when decompressing or compressing archive items.
        /// </summary>
        /// <remarks>
        /// Use the compression options on the zipped items to override this value.
        /// </remarks>
        public virtual TextEncoding DefaultTextEncoding
        {
            get
            {
                return m_zipHandler.DefaultTextEncoding;
            }

            set
            {
                m_zipHandler.DefaultTextEncoding = value;
            }
        }

        /// <summary>
        /// Gets and sets the <see cref="Xceed.Zip.UnicodeUsagePolicy"/> to use when compressing archive items.
        /// </summary>
        /// <remarks>
        /// Use the compression options on the zipped items to override this value.
        /// </remarks>
        public virtual UnicodeUsagePolicy DefaultUnicodeUsagePolicy
        {
            get
            {
                return m_zipHandler.DefaultDefaultUnicodeUsagePolicy;
            }

            set
            {
                m_zipHandler.DefaultDefaultUnicodeUsagePolicy = value;
            }
        }

        /// <summary>
        /// Gets the actual zip archive file (instance of <see cref="Xceed.FileSystem.AbstractFile"/>).
        /// </summary>
        /// <returns>The <see cref="Xceed.FileSystem.AbstractFile"/> corresponding to this zip file.</returns>
        /// <see cref="Xceed.FileSystem.AbstractFile"/>
        public AbstractFile ZipFile
        {
            get
            {
                try
                {
                    return m_zipHandler.LastZipFile;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the SfxPrefix to prepend to the zip archive. 
        /// </summary>
        /// <remarks>
        /// <para>
        /// You can create your own <see cref="Xceed.Zip.Sfx.SfxPrefix"/>
        /// using other executable file formats if necessary.
        /// </para>
        /// <para>
        /// This property will also give you access to an instance of a
        /// <see cref="Xceed.Zip.Sfx.SfxPrefix"/> from an archive opened for reading,
        /// but does not verify if the file is a valid Self-Extracting executable before doing so.<br/>
        /// It will simply try to return one.
        /// </para>
        /// </remarks>
        /// <include file='IncludesZip.xml' path='Comments/SfxGenerator/Support/*'/>
        public SfxPrefix SfxPrefix
        {
            get
            {
                try
                {
                    return m_zipHandler.SfxPrefix;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.SfxPrefix = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the size of a single part for multi-volume zip archives
        /// when the <see cref="Xceed.Zip.ZipArchive.AllowSpanning">AllowSpanning</see>
        /// property is set to true.
        /// </summary>
        /// <remarks>
        /// If files are sent to the zip archive with a size smaller than the value 
        /// of this property, all items will fit in a single volume. If a file is 
        /// larger than the value of this property, it will be automatically split 
        /// across multiple volumes. You can use this property to create custom size 
        /// archives if necessary.
        /// </remarks>
        public long SplitSize
        {
            get
            {
                try
                {
                    // The handler keeps the size unsigned; values above long.MaxValue cannot be
                    // represented by this signed property and are refused rather than wrapped to a
                    // negative number.
                    ulong splitSize = m_zipHandler.SplitSize;
                    if( splitSize > long.MaxValue )
                    {
                        throw new ArgumentOutOfRangeException( "The split size is larger than " + long.MaxValue.ToString( "X" ) + ". You cannot use this property to retrieve the value." );
                    }

                    // The cast is safe from wrapping because the check above bounds splitSize to
                    // long.MaxValue.
                    return (long)splitSize;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    // Negative sizes are rejected because the cast to ulong below would turn them
                    // into very large values; for example, -1 would become 18446744073709551615.
                    // Zero passes this check and is handed to the handler unchanged.
                    if( value < 0 )
                    {
                        throw new ArgumentOutOfRangeException( "SplitSize", value, "The split size cannot be less than zero." );
                    }

                    m_zipHandler.SplitSize = (ulong)value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets and sets the format used to rename the extensions of the archive parts.
        /// </summary>
        /// <include file='IncludesZip.xml' path='Comments/SplitNameFormat/Notes/*'/>
        public SplitNameFormat SplitNameFormat
        {
            get
            {
                try
                {
                    return m_zipHandler.SplitNameFormat;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.SplitNameFormat = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }

            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether the <see cref="ZipArchive" /> file 
        /// can be created in more than one volume when saved.
        /// </summary>
        /// <include file='IncludesZip.xml' path='Comments/AllowSpanning/Notes/*'/>
        public bool AllowSpanning
        {
            get
            {
                try
                {
                    return m_zipHandler.AllowSpanning;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.AllowSpanning = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets or sets the default folder used to create temporary files.
        /// </summary>
        /// <value>An instance of a class based on <see cref="Xceed.FileSystem.AbstractFolder"/>.</value>
        public static AbstractFolder DefaultTempFolder
        {
            get
            {
                return StorageHandler.DefaultTempFolder;
            }

            set
            {
                StorageHandler.DefaultTempFolder = value;
            }
        }

        /// <summary>
        /// Gets or sets the folder used to create temporary files.
        /// </summary>
        /// <value>An instance of a class based on <see cref="Xceed.FileSystem.AbstractFolder"/>.</value>
        public AbstractFolder TempFolder
        {
            get
            {
                try
                {
                    return m_zipHandler.TempFolder;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.TempFolder = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// Gets or sets the default Folder Persistence used for newly created archives.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The Folder Persistence is the ability for a ZipArchive to keep Folders and Subfolders that don't have files in them.
        /// </para>
        /// </remarks>
        public FolderPersistence DefaultFolderPersistence
        {
            get
            {
                try
                {
                    return m_zipHandler.DefaultFolderPersistence;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }

            set
            {
                try
                {
                    m_zipHandler.DefaultFolderPersistence = value;
                }
                catch( Exception except )
                {
                    Exception exception = PrepareException( except );

                    if( exception != null )
                        throw exception;

                    throw;
                }
            }
        }

        /// <summary>
        /// <para>Gets and sets the ExtraHeaders that will be used by newly created
        /// archives.</para>
        /// </summary>
        /// <value>A bitwise combination of members from Xceed.Zip.ExtraHeaders</value>
        /// <seealso cref="Xceed.Zip.ExtraHeaders"/>

        public static ExtraHeaders DefaultExtraHeaders
        {
            get
            {
                // The flags are rebuilt from the shared default header list each time, so this
                // getter reflects any change made through SetExtraHeaders or directly on that
                // list.
                ExtraHeaders value = ExtraHeaders.None;
                ExtraHeaderList extraHeaders = ZipHandler.DefaultExtraHeaders;

                foreach( ExtraHeader extraHeader in extraHeaders )
                {
                    // Headers whose signature is not one of these five add no flag, so they do not
                    // appear in the returned value.
                    switch( extraHeader.Signature )
                    {
                        case 0x554E: value |= ExtraHeaders.Unicode; break;
                        case 0x000A: value |= ExtraHeaders.FileTimes; break;
                        case 0x5455: value |= ExtraHeaders.ExtendedTimeStamp; break;
                        case 0x7075: value |= ExtraHeaders.UTF8Filename; break;
                        case 0x6375: value |= ExtraHeaders.UTF8Comment; break;
                    }
                }

                return value;
            }

            set
            {
                // Masking with the five known flags and comparing against the original detects any
                // other bit. For example, a value holding Unicode plus one unknown bit would lose
                // that bit under the mask, so the comparison fails and the value is rejected
                // before the list is changed.
                if( ( value & ( ExtraHeaders.Unicode |ExtraHeaders.FileTimes
                    | ExtraHeaders.ExtendedTimeStamp | ExtraHeaders.UTF8Filename
                    | ExtraHeaders.UTF8Comment ) ) != value )
                {
                    throw new ArgumentException( "Unknown extra header flag.", "DefaultExtraHeaders" );
                }

                // This changes the static default list, so the change applies to every archive
                // that later takes its defaults from ZipHandler, not to this instance only.
                SetExtraHeaders( value, ZipHandler.DefaultExtraHeaders );
            }
        }

        /// <summary>
        /// Brings the list in line with the flags: for each of the five known signatures, a missing
        /// header is added when its flag is set and an existing one is removed when its flag is
        /// clear. Headers with other signatures are left untouched, and an existing header is kept
        /// rather than replaced.
        /// </summary>
        internal static void SetExtraHeaders( ExtraHeaders value, ExtraHeaderList extraHeaders )
        {
            // Each block looks up the header by its signature first, so calling this repeatedly
            // with the same flags never adds a duplicate header.
            ExtraHeader current = extraHeaders.Find( 0x554E );

            if( ( value & ExtraHeaders.Unicode ) == ExtraHeaders.Unicode )
            {
                if( current == null )
                    extraHeaders.Add( new UnicodeExtraHeader() );
            }
            else
            {
                if( current != null )
                    extraHeaders.Remove( current );
            }

            // Same add-or-remove rule as above, for the FileTimes header.
            current = extraHeaders.Find( 0x000A );

            if( ( value & ExtraHeaders.FileTimes ) == ExtraHeaders.FileTimes )
            {
                if( current == null )
                    extraHeaders.Add( new FileTimesExtraHeader() );
            }
            else
            {
                if( current != null )
                    extraHeaders.Remove( current );
            }

            // Same add-or-remove rule, for the ExtendedTimeStamp header.
            current = extraHeaders.Find( 0x5455 );

            if( ( value & ExtraHeaders.ExtendedTimeStamp ) == ExtraHeaders.ExtendedTimeStamp )
            {
                if( current == null )
                    extraHeaders.Add( new ExtendedTimeStampExtraHeader() );
            }
            else
            {
                if( current != null )
                    extraHeaders.Remove( current );
            }

            // Same add-or-remove rule, for the UTF8Filename header.
            current = extraHeaders.Find( 0x7075 );

            if( ( value & ExtraHeaders.UTF8Filename ) == ExtraHeaders.UTF8Filename )
            {
                if( current == null )
                    extraHeaders.Add( new UTF8FilenameExtraHeader() );
            }
            else
            {
                if( current != null )
                    extraHeaders.Remove( current );
            }

            // Same add-or-remove rule, for the UTF8Comment header.
            current = extraHeaders.Find( 0x6375 );

            if( ( value & ExtraHeaders.UTF8Comment ) == ExtraHeaders.UTF8Comment )
            {
                if( current == null )
                    extraHeaders.Add( new UTF8CommentExtraHeader() );
            }
            else
            {
                if( current != null )
                    extraHeaders.Remove( current );
            }
        }

        /// <summary>
        /// <para>Gets the number of operations (extractions, updates) that are
        /// currently being performed on a <see cref="Xceed.Zip.ZipArchive"/>
        /// instance.</para>
        /// </summary>
        /// <value>An integer value representing the number of active operations.
        /// A value above 0 indicates that it still contains uncompressed streams or an open file stream.</value>
        /// <remarks>
        /// <para>
        /// This value is useful to verify if all opened streams are effectively closed.
        /// </para>
        /// </remarks>
        public long PendingActionCount
        {
            get
            {
                // Returns the handler's reference count, so it includes every open stream or
                // operation still holding the handler, not only those started from this instance.
                return m_zipHandler.ReferenceCount;
            }
        }

        /// <summary>
        /// Gets or sets the class instance of a <see cref="Xceed.Compression.IAesAlgorithmManager"/>.
        /// </summary>
        /// <remarks>
        /// Set this property to have even more control on your own AES implementation.
        /// </remarks>
        /// <seealso cref="Xceed.Compression.IAesAlgorithmManager"/>
        public static IAesAlgorithmManager AesAlgorithmManager
        {
            get
            {
                return ZipHandler.AesAlgorithmManager;
            }
            set
            {
                ZipHandler.AesAlgorithmManager = value;
            }
        }

        /// <summary>
        /// Gets or Sets a value indicating if the library uses the code page of the machine
        /// that instantiates it to compress and extract entries that contains bytes greater
        /// than 31.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Machines compiled for other languages than English (ex.: Russian) 
        /// may produce different results while extracting or compressing with this value set to true.
        /// </para>
        /// <para>
        /// If this value is set to true and the library is to compress or extract a file name into an OEM
        /// format, then it will use the code page of the machine that instantiates the
        /// library to determine how to encode such entries.
        /// </para>
        /// </remarks>
        public bool UseLocalMachineOEMCodePageForFilenames
        {
            get
            {
                return m_zipHandler.UseLocalMachineOEMCodePageForFilenames;
            }

            set
            {
                m_zipHandler.UseLocalMachineOEMCodePageForFilenames = value;
            }
        }

        /// <summary>
        /// <para>Gets or sets a byte value that determines how bytes to be converted from 
        /// a byte &gt; 31 unicode value to a non-unicode will be handled.</para>
        /// </summary>
        /// <value>
        /// <para>0 : Bytes greater than 31 will be sent directly to the writer<br/>
        /// 32 : The byte X will be converted to 0x3F, which is ASCII '?'<br/>
        /// 63 : The byte X will be considered to be the unicode char X. Values
        /// from 0 to 31 are not supported in this mode</para>
        /// </value>
        /// <remarks>
        /// To set this value, use Decimal representation as described above. 
        /// </remarks>
        public byte UnknownCharacterFallbackConversion
        {
            get
            {
                return m_zipHandler.UnknownCharacterFallbackConversion;
            }

            set
            {
                m_zipHandler.UnknownCharacterFallbackConversion = value;
            }
        }

        /// <summary>
        /// Gets and sets a bool indicating whether or not to use unsafe compression method version.
        /// </summary>
        public bool UseUnsafeCompressionMethodVersions
        {
            get
            {
                return m_zipHandler.UseUnsafeCompressionMethodVersions;
            }

            set
            {
                m_zipHandler.UseUnsafeCompressionMethodVersions = value;
            }
        }

        /// <summary>
        /// Gets and sets a reference to the <see cref="Xceed.Zip.ZipMultiThreadManager"/>
        /// </summary>
        public ZipMultiThreadManager MultiThreadManager
        {
            get
            {
                return m_zipHandler.MultiThreadManager;
            }

            set
            {
                m_zipHandler.MultiThreadManager = value;
            }
        }

        /// <summary>
        /// <para>
        /// Gets or sets the number of retries to be executed following a recoverable exception caused by
        /// file, network or quota being unavailable.
        /// </para>
        /// </summary>
        /// <value>
        /// An integer value indicating the number of retry attempts.
        /// </value>
        /// <remarks>
        /// <para>
        /// If this value is greater than 0, the ZipArchive will retry an operation following a recoverable exception
        /// for the specified number of retries.
        /// </para>
        /// <para>
        /// You may also set the <see cref="Xceed.Zip.ZipArchive.AutoRetryDelay" qualifyHint="false"/> property
        /// to specify a time delay in between retries.
        /// </para>
        /// </remarks>
        public static int NumAutoRetries
        {
            get
            {
                return ZipHandler.NumRetries;
            }

            set
            {
                ZipHandler.NumRetries = value;
            }
        }

        /// <summary>
        /// Gets and set a <see cref="System.Int32"/> value that represents the time delay between
        /// retries activated by <see cref="Xceed.Zip.ZipArchive.NumAutoRetries"/> property.
        /// </summary>
        /// <value>An integer value representing the time delay in milliseconds.</value>
        /// <remarks>
        /// <para>
        /// Setting this property has no effect if <see cref="Xceed.Zip.ZipArchive.NumAutoRetries">
        /// NumRetries</see> is equal to 0.
        /// </para>
        /// </remarks>
        /// <seealso cref="Xceed.Zip.ZipArchive.NumAutoRetries"/>
        /// <example>
        /// <note type="caution">
        /// <para>
        /// You must set the <see cref="Xceed.Zip.ZipArchive.NumAutoRetries">NumRetries</see> property
        /// to a non-zero value to have any effect.
        /// </para>
        /// <para>
        /// For example, assuming you have this code at the beginning of your program, the following code will
        /// produce retries, with a delay of about 10 seconds between them: 
        /// </para>
        /// </note>
        /// <code>
        /// Xceed.Zip.ZipArchive.NumAutoRetries = 5;
        /// Xceed.Zip.ZipArchive.AutoRetryDelay = 10000;
        /// </code>
        /// </example>
        public static int AutoRetryDelay
        {
            get
            {
                return ZipHandler.RetryDelay;
            }

            set
            {
                ZipHandler.RetryDelay = value;
            }
        }

        public bool SkipChecksumOnStoredFiles
        {
            get
            {
                return m_zipHandler.SkipChecksumOnStoredFiles;
            }

            set
            {
                m_zipHandler.SkipChecksumOnStoredFiles = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextWriter"/> that will receive the debugging traces.
        /// </summary>
        public static TextWriter TraceWriter
        {
            get
            {
                return Log.TraceWriter;
            }

            set
            {
                Log.TraceWriter = value;
            }
        }

        /// <summary>
        /// Clears the handlers cached by ZipHandler for every archive in the process, not only the
        /// one behind this instance.
        /// </summary>
        public static void ClearCachedZipHandlers()
        {
            ZipHandler.ClearZipHandlers();
        }

        /// <summary>
        /// Begins an update operation. 
        /// </summary>
        /// <example>
        /// <code title="Example" description="" lang="CS">
        /// [C#]
        /// ZipArchive archive = new ZipArchive(zipFile);
        /// archive.BeginUpdate();
        /// // perform multiple operations (add, delete, etc.)
        /// archive.EndUpdate();
        /// </code>
        /// <code title="Example" description="" lang="VB">
        /// [Visual Basic]
        /// Dim archive As New ZipArchive(zipFile)
        /// archive.BeginUpdate()
        /// ' perform multiple operations (add, delete, etc.)
        /// archive.EndUpdate()
        /// </code>
        /// </example>
        public void BeginUpdate()
        {
            this.BeginUpdate( FileSystemEvents.Empty, null );
        }

        public void BeginUpdate( object options )
        {
            this.BeginUpdate( FileSystemEvents.Empty, null, options );
        }

        public void BeginUpdate( FileSystemEvents events, object userData )
        {
            this.BeginUpdate( events, userData, null );
        }

        /// <summary>
        /// Every overload routes here; the other overloads pass FileSystemEvents.Empty, so a null
        /// events object can only come from a caller of the two overloads that take events.
        /// </summary>
        public void BeginUpdate( FileSystemEvents events, object userData, object options )
        {
            if( events == null )
                throw new ArgumentNullException( "events" );

            try
            {
                // The session carries the events, user data and options for this one call and
                // reports this archive as the current item.
                FileSystemEventsSession session = events.CreateSession( this, userData, options );

                session.CurrentItem = this;

                // BeginUpdate and EndUpdate each create their own session, so the events and user
                // data given to one are not reused by the other.
                m_zipHandler.BeginUpdate( session );
            }
            catch( Exception except )
            {
                Exception exception = PrepareException( except );

                if( exception != null )
                    throw exception;

                throw;
            }
        }

        /// <summary>
        /// Ends an update, saving the pending changes, if any, to disk. 
        /// </summary>
        /// <example>
        /// <code title="Example" description="" lang="CS">
        /// [C#]
        /// ZipArchive archive = new ZipArchive(zipFile);
        /// archive.BeginUpdate();
        /// // perform multiple operations (add, delete, etc.)
        /// archive.EndUpdate();
        /// </code>
        /// <code title="Example" description="" lang="VB">
        /// [Visual Basic]
        /// Dim archive As New ZipArchive(zipFile)
        /// archive.BeginUpdate()
        /// ' perform multiple operations (add, delete, etc.)
        /// archive.EndUpdate()
        /// </code>
        /// </example>
        public void EndUpdate()
        {
            this.EndUpdate( FileSystemEvents.Empty, null );
        }

        public void EndUpdate( object options )
        {
            this.EndUpdate( FileSystemEvents.Empty, null, options );
        }

        public void EndUpdate( FileSystemEvents events, object userData )
        {
            this.EndUpdate( events, userData, null );
        }

        public void EndUpdate( FileSystemEvents events, object userData, object options )
        {
            if( events == null )
                throw new ArgumentNullException( "events" );

            try
            {
                FileSystemEventsSession session = events.CreateSession( this, userData, options );

                session.CurrentItem = this;

                // Pending changes are written while this session is active, so events raised
                // during the save go to the events passed to this call rather than to those given
                // to BeginUpdate.
                m_zipHandler.EndUpdate( session );
            }
            catch( Exception except )
            {
                Exception exception = PrepareException( except );

                if( exception != null )
                    throw exception;

                throw;
            }
        }

        /// <summary>
        /// Every wrapper in this class goes through here so that exceptions are reported against
        /// this archive and the zip file last used by the handler.
        /// </summary>
        private Exception PrepareException( Exception except )
        {
            // LastZipFile is read from the handler at the moment of the failure, so the file
            // reported is the one in use at that point.
            return ZipHandler.PrepareException( except, this, m_zipHandler.LastZipFile );
        }



    }//End of class ZipArchive

}//End of namespace Xceed.Zip
