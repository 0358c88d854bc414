using System;
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Zip.Sfx
{
  /// <summary>
  /// Represents a prefix to an <see cref="ZipArchive"/>.
  /// </summary>
  public class SfxPrefix : INotifyChanges
  {
    /// <summary>
    /// Backing delegate for the explicit INotifyChanges.Changed event.
    /// </summary>
    private ChangedEventHandler ChangedStorage;

    internal Xceed.FileSystem.MemoryFile m_sourceModule;

    /// <overloads>Initializes the prefix module.</overloads>
    ///------------------------------------------------------------------------------------
    /// <summary>
    /// Initializes a new instance of the <see cref="SfxPrefix"/> class with default settings.
    /// </summary>
    ///------------------------------------------------------------------------------------
    public
    SfxPrefix()
    {
      Licenser.VerifyLicense( FeatureID.Sfx );
      m_sourceModule = new MemoryFile();
    }

    ///------------------------------------------------------------------------------------
    /// <overloads>Initializes the prefix module.</overloads>
    /// <summary>
    /// Initializes a new instance of the <see cref="SfxPrefix"/> class from a prefix.
    /// </summary>
    ///------------------------------------------------------------------------------------
    public
    SfxPrefix( AbstractFile sfxModule )
    {
      Licenser.VerifyLicense( FeatureID.Sfx );
      this.SetSourceModule( sfxModule );
    }

    ///------------------------------------------------------------------------------------
    /// <overloads>Initializes the prefix module.</overloads>
    /// <summary>
    /// Initializes a new instance of the <see cref="SfxPrefix"/> class from a given storage file.
    /// </summary>
    ///------------------------------------------------------------------------------------
    internal
    SfxPrefix( MemoryFile storageFile, int dummy )
    {
      Licenser.VerifyLicense( FeatureID.Sfx );
      this.SetInternalSourceModule( storageFile );
    }

    /// <summary>
    /// Gets the size of the <see cref="SfxPrefix"/> in bytes.
    /// </summary>
    public
    long
    SourceModuleSize
    {
      get
      {
        if( m_sourceModule.Exists == false )
          return 0;

        return m_sourceModule.Size;
      }
    }

    ///------------------------------------------------------------------------------------
    /// <summary>
    /// Sets the prefix to be the file specified.
    /// </summary>
    /// <remarks>
    /// A file cannot be added if its archive was opened in read-only mode.
    /// </remarks>
    /// <param name="sfxModule">The <see cref="SfxPrefix"/> that <see cref="ZipArchive"/> must use to build the SFX archive.
    /// An <see cref="ArgumentNullException"/> is thrown if <paramref name="sfxModule"/> is a null reference.</param>
    ///------------------------------------------------------------------------------------
    public
    void
    SetSourceModule( AbstractFile sfxModule )
    {
      if( sfxModule == null )
        throw new ArgumentNullException( "sfxModule", "The SFX module cannot be null. To remove any ZIP file SFX, set the ZipArchive's SfxPrefix property to null." );

      using( Stream sourceStream = sfxModule.OpenRead( FileShare.Read ) )
      {
        // -1 copies the whole module up to end of file.
        this.SetInternalSourceModule( SfxPrefix.CreatePrefixStorage( sourceStream, -1 ) );
      }
    }

    /// <summary>
    /// Sets the storage file used as the SFX source module.
    /// </summary>
    /// <param name="storageFile">The storageFile to set.</param>
    protected virtual void
    SetInternalSourceModule( MemoryFile storageFile )
    {
      // Every change of module raises Changed so listeners can update.
      if( storageFile == null )
        throw new ArgumentNullException( "storageFile", "The storage file cannot be null." );

      m_sourceModule = storageFile;
      this.OnChanged();
    }

    /// <summary>
    /// Writes the SFX prefix to the stream provided.
    /// </summary>
    /// <param name="stream">The stream to write the SFX prefix to.</param>
    /// <exception cref="ArgumentNullException"><paramref name="stream"/> is a null reference.</exception>
    /// <exception cref="ArgumentException"><paramref name="stream"/> isn't writable.</exception>
    protected internal virtual void
    WriteSfxPrefix( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream", "You must provide the stream to write the prefix to." );

      if( !stream.CanWrite )
        throw new ArgumentException( "The stream must be writable.", "stream" );

      using( Stream sourceStream = m_sourceModule.OpenRead() )
      {
        StreamCopy.Copy( sourceStream, stream, -1 );
      }
    }

    internal
    static
    MemoryFile
    CreatePrefixStorage( Stream prefixSource, long prefixSize )
    {
      if( prefixSource == null )
        throw new ArgumentNullException( "prefixSource" );

      // Only -1 (read to end) or a positive length is accepted; zero and other negative values
      // throw.
      if( ( prefixSize < -1 ) || ( prefixSize == 0 ) )
        ThrowException.ThrowArgumentOutOfRangeException( "prefixSize", prefixSize, "The module size can be -1 for up to end-of-file, or a value greater than 0." );

      MemoryFile memoryFile = new MemoryFile();

      if( memoryFile.Exists == false )
        memoryFile.Create();

      // The whole prefix is copied into memory, so memory use grows with the prefix size.
      using( Stream memoryStream = memoryFile.OpenWrite( true ) )
      { //WARNING Slurps all file to memory. Should not be.
        StreamCopy.Copy( prefixSource, memoryStream, prefixSize );
      }

      return memoryFile;
    }

    internal
    static
    SfxPrefix
    CreateSfxPrefix( Stream prefixSource, long prefixSize )
    {
      return new SfxPrefix( SfxPrefix.CreatePrefixStorage( prefixSource, prefixSize ), 0 );
    }

    #region Events: INotifyChanges

    event ChangedEventHandler INotifyChanges.Changed
    {
      add
      {
        this.ChangedStorage += value;
      }

      remove
      {
        this.ChangedStorage -= value;
      }
    }

    /// <summary>
    /// Notifies any listener that a change occurred to this instance.
    /// </summary>
    protected virtual void
    OnChanged()
    {
      if( this.ChangedStorage != null )
        this.ChangedStorage( this, new EventArgs() );
    }

    #endregion
  }
}
