using System;
using System.IO;
using System.Text;
using Xceed.Zip.Sfx;
using Xceed.Utils.Streams;
using Xceed.Utils.Storage;

namespace Xceed.Zip
{
  /// <summary>
  /// Represents the self-extracting executable prefix as a storage item that always sits at offset
  /// 0 of disk 0.
  /// </summary>
  internal class SfxPrefixStorageItem : StorageItem
  {
    public SfxPrefixStorageItem()
      : this( null )
    {
    }

    /// <summary>
    /// The parameterless constructor passes null here and therefore always throws.
    /// </summary>
    public SfxPrefixStorageItem( ZipHandler handler )
      : base( new Key() )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      SfxPrefixStorageItem.Key key = ( SfxPrefixStorageItem.Key )this.Location;

      this.Handler = handler;

      this.State = StorageItemState.UpToDate;
    }

    public override long CurrentHeaderSize
    {
      get
      {
        SfxPrefix prefix = this.Handler.SfxPrefix;

        if( prefix != null )
        {
          long totalWritten = 0;

          // Measures the prefix size by writing it to a discarding stream and reading the position
          // change, so nothing is buffered.
          using( Stream testStream = new PositionedStream( Stream.Null ) )
          {
            totalWritten = testStream.Position;
            prefix.WriteSfxPrefix( testStream );
            totalWritten = testStream.Position - totalWritten;
          }

          return totalWritten;
        }
        else
          return 0;
      }
    }

    public override string FullName
    {
      get
      {
        return string.Empty;
      }
      set
      {
        // Cannot change prefix name
      }
    }

    public override bool RequiresUpdateOnMove
    {
      get
      {
        return false;
      }
    }

    public override bool AllowsUpdateInPlace
    {
      get
      {
        bool result = false;

        // Only allowed while the storage holds no other items, since the prefix must come first.
        if( this.Location.Storage.Items.Count == 0 )
        {
          // By definition, if an SFX prefix exists in the archive,
          // it must come before all items, because the existence of the prefix
          // is determined at the first block of an archive read 
          // (if we enhance this behavior some day, we may want to add an overridable 
          // property to determine if a prefix item must come before all).
          result = true;
        }

        return result;
      }
    }

    public override bool IsPrefixItem
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Prefix items are never read back as headers; reading one is unsupported.
    /// </summary>
    public override long ReadHeader( ReadItemsSession session, Stream source )
    {
      throw new NotSupportedException();
    }

    public override long SkipData( ReadItemsSession session, Stream source )
    {
      return 0;
    }

    public override long WriteHeader( Stream dest )
    {
      SfxPrefix sfxPrefix = this.Handler.SfxPrefix;

      // The item is marked up to date even when there is no prefix to write.
      this.State = StorageItemState.UpToDate;

      if( sfxPrefix != null )
      {
        // The prefix is written through a spanned stream so that splitting can be turned off while
        // it is written.
        ISpannedStream spannedStream = PassThroughStream.Find<ISpannedStream>( dest );

        if( spannedStream == null )
          throw new ArgumentException( "stream must contain a ISpannedStream somewhere in the stack" );

        long written = 0;
        written = dest.Position;

        // Prevent split in the middle of a prefix.
        this.WriteSfxPrefix( sfxPrefix, spannedStream, dest );

        written = dest.Position - written;

        // The returned size comes from a fresh measurement rather than the position difference
        // just computed.
        written = this.CurrentHeaderSize;

        return written;
      }
      else
        return 0;
    }

    private void WriteSfxPrefix( SfxPrefix prefix, ISpannedStream spannedStream, Stream stream )
    {
      if( spannedStream == null )
        throw new ArgumentNullException( "zipStream" );

      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( !stream.CanWrite )
        throw new ArgumentException( "The stream must be writable.", "stream" );

      if( prefix == null )
        return; // nothing to write

      // Set zipStream.AllowBreak to false to prevent any spanning while writing the SFX prefix
      // It is at the callers responsibility to also assure AllowBreak is correctly set to the desired value
      // before writing the actual stream contents if the SFX Prefix was to be preceeded by another prefix, or 
      // spanning block.
      spannedStream.AllowBreak = false;
      try
      {
        prefix.WriteSfxPrefix( stream );
      }
      finally
      {
        // Breaking is re-enabled even if writing the prefix throws, so later data can still span.
        spannedStream.AllowBreak = true;
      }
    }

    public ZipHandler Handler;

    /// <summary>
    /// Fixed location: offset and disk number are always 0 and assignments are ignored.
    /// </summary>
    private class Key : StorageKey
    {
      public override long Offset
      {
        get
        {
          return 0;
        }

        set
        {
          //Nothing todo
        }
      }

      public override uint DiskNumber
      {
        get
        {
          return 0;
        }
        set
        {
          // Nothing to do;
        }
      }
    }
  }

  /// <summary>
  /// Writes the 4-byte signature that starts a split or spanned archive.
  /// </summary>
  internal class SpanningHeaderStorageItem : StorageItem
  {
    public const UInt32 SpanningSignature = 0x08074b50;

    public SpanningHeaderStorageItem()
      : base( new Key() )
    {
      this.State = StorageItemState.UpToDate;
    }

    public override long CurrentHeaderSize
    {
      get
      {
        // Matches the length of the 32-bit signature written by WriteHeader.
        return 4;
      }
    }

    public override string FullName
    {
      get
      {
        return string.Empty;
      }
      set
      {
        // Cannot change prefix name
      }
    }

    public override bool RequiresUpdateOnMove
    {
      get
      {
        return false;
      }
    }

    public override bool AllowsUpdateInPlace
    {
      get
      {
        return true;
      }
    }

    public override bool IsPrefixItem
    {
      get
      {
        return true;
      }
    }

    public override long ReadHeader( ReadItemsSession session, Stream source )
    {
      throw new NotSupportedException();
    }

    public override long SkipData( ReadItemsSession session, Stream source )
    {
      return 0;
    }

    public override long WriteHeader( Stream dest )
    {
      // This is the spanning signature
      byte[] signature = BitConverter.GetBytes( SpanningSignature );

      dest.Write( signature, 0, signature.Length );

      this.State = StorageItemState.UpToDate;

      return signature.Length;
    }

    private class Key : StorageKey
    {
      public override long Offset
      {
        get
        {
          return 0;
        }

        set
        {
        }
      }

      public override uint DiskNumber
      {
        get
        {
          return 0;
        }
        set
        {
        }
      }
    }
  }
}
