using System;
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;

namespace Xceed.Zip.Sfx
{
   public class InvalidSfxModuleException : ZipException
   {
      private const string m_defaultMessage = "The binary could was not recognized as an Xceed SFX binary.";

      public InvalidSfxModuleException()
          : base( InvalidSfxModuleException.m_defaultMessage )
      {
      }

      public InvalidSfxModuleException( String message )
          : base( message )
      {
      }
   }


   public class SfxPrefix : INotifyChanges
   {
      /// <summary>
      /// Declares the type that can be used to provide an Sfx Prefix to a ZipArchive.
      /// </summary>
      public SfxPrefix()
      {
         Licenser.VerifyLicense( FeatureID.Sfx );

         m_sourceModule = new MemoryFile();
      }

      /// <summary>
      /// Declares the type that can be used to provide an Sfx Prefix to a ZipArchive.
      /// </summary>
      public SfxPrefix( AbstractFile sfxModule )
      {
         Licenser.VerifyLicense( FeatureID.Sfx );

         this.SetSourceModule( sfxModule );
      }

      /// <summary>
      /// Used internally by Xceed to embed a MemoryFile with already stored bytes.
      /// </summary>
      internal SfxPrefix( MemoryFile storageFile, int dummy )
      {
         // The int parameter only tells this overload apart from the public one. The given
         // MemoryFile is used as is rather than copied again.
         Licenser.VerifyLicense( FeatureID.Sfx );

         this.SetInternalSourceModule( storageFile );
      }

      /// <summary>
      /// Indicates the total length of the Sfx module in bytes.
      /// </summary>
      public Int64 SourceModuleSize
      {
         get
         {
            // A module that does not exist reports a size of 0 instead of failing.
            if( !m_sourceModule.Exists )
               return 0;
            return m_sourceModule.Size;

         }
      }

      #region	Public and Internal Methods

      /// <summary>
      /// Copies the content of the provided file to be used as the Sfx module.
      /// </summary>
      public void SetSourceModule( AbstractFile sfxModule )
      {
         if( sfxModule == null )
            throw new ArgumentNullException( "sfxModule", "The SFX module cannot be null. To remove any ZIP file SFX, set the ZipArchive's SfxPrefix property to null." );

         using( Stream stream = sfxModule.OpenRead( FileShare.Read ) )
         {
            // The module is copied into memory with -1 (up to end of file), so later changes to
            // sfxModule do not affect this prefix.
            this.SetInternalSourceModule( SfxPrefix.CreatePrefixStorage( stream, -1 ) );
         }
      }


      protected virtual void SetInternalSourceModule( MemoryFile storageFile )
      {
         if( storageFile == null )
            throw new ArgumentNullException( "storageFile", "The storage file cannot be null." );

         // Every replacement raises Changed, so listeners see a new module even when it is the
         // same object.
         m_sourceModule = storageFile; // shouldn't need AddRef, since ResourceFile isn't shared.
         OnChanged();
      }

      /// <summary>
      /// Writes the Sfx prefix to the provided Stream.
      /// </summary>
      internal protected virtual void WriteSfxPrefix( Stream stream )
      {
         if( stream == null )
            throw new ArgumentNullException( "stream", "You must provide the stream to write the prefix to." );

         if( !stream.CanWrite )
            throw new System.ArgumentException( "The stream must be writable.", "stream" );

         using( Stream sourceStream = m_sourceModule.OpenRead() )
         {
            StreamCopy.Copy( sourceStream, stream, -1 );
         }
      }

      internal static MemoryFile CreatePrefixStorage( Stream prefixSource, Int64 prefixSize )
      {
         if( prefixSource == null )
            throw new ArgumentNullException( "prefixSource" );

         // -1 copies prefixSource up to its end; any positive value copies exactly that many
         // bytes. Zero and values below -1 are rejected, so an empty prefix can never be built
         // here.
         if( ( prefixSize < -1 ) || ( prefixSize == 0 ) )
         {
            ThrowException.ThrowArgumentOutOfRangeException( "prefixSize", prefixSize, "The module size can be -1 for up to end-of-file, or a value greater than 0." );
         }

         MemoryFile storageFile = new MemoryFile();

         if( !storageFile.Exists )
            storageFile.Create();

         using( Stream moduleStream = storageFile.OpenWrite( true ) )
         {
            StreamCopy.Copy( prefixSource, moduleStream, prefixSize );
         }

         return storageFile;
      }

      /// <summary>
      /// The copy starts at prefixSource's current position, so the caller must seek first. The
      /// storage reader seeks to 0 and passes the offset of the lowest local header, so the prefix
      /// covers every byte before the first item.
      /// </summary>
      internal static SfxPrefix CreateSfxPrefix( Stream prefixSource, Int64 prefixSize )
      {
         return new SfxPrefix( SfxPrefix.CreatePrefixStorage( prefixSource, prefixSize ), 0 );
      }


      /// <summary>
      /// The explicit interface event forwards to a private delegate, so subscribers can attach
      /// only through INotifyChanges.
      /// </summary>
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
      /// Raises the Changed event.
      /// </summary>
      protected virtual void OnChanged()
      {
         // The delegate is null while nobody is subscribed.
         if( this.ChangedStorage != null )
            this.ChangedStorage( this, new EventArgs() );
      }

      private ChangedEventHandler ChangedStorage;

      internal MemoryFile m_sourceModule;

      #endregion
   }
}
