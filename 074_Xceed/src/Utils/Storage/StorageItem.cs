using System;
using System.IO;

namespace Xceed.Utils.Storage
{
  /// <summary>
  /// One entry of a storage: its location (disk, offset, header/data/footer sizes), its state, and
  /// the reading/writing of its header and footer. The data in between is handled by the storage.
  /// </summary>
  internal abstract class StorageItem
  {
    protected StorageItem()
      : this( new StorageKey() )
    {
    }

    protected StorageItem( StorageKey location )
    {
      if( location == null )
        throw new ArgumentNullException( "location" );

      m_location = location;
      m_state = StorageItemState.Unassigned;
    }

    public StorageItemState State
    {
      get
      {
        return m_state;
      }
      set
      {
        m_state = value;
      }
    }

    public StorageKey Location
    {
      get
      {
        return m_location;
      }
    }

    public abstract string FullName
    {
      get;
      set;
    }

    /// <summary>
    /// Size the header would take if written now.
    /// </summary>
    public virtual long CurrentHeaderSize
    {
      get
      {
        return m_location.HeaderSize;
      }
    }

    public virtual long CurrentFooterSize
    {
      get
      {
        return 0;
      }
    }

    public virtual bool IsPrefixItem
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// null when the item cannot tell.
    /// </summary>
    public virtual bool? IsSplitOrSpanned
    {
      get
      {
        Storage storage = m_location.Storage;

        if( storage == null )
          return null;

        return storage.IsSplitOrSpanned || storage.IsSplittingOrSpanning;
      }
    }

    /// <summary>
    /// True when the header must be written again whenever the item is moved (e.g. it records
    /// its own offset).
    /// </summary>
    public virtual bool RequiresUpdateOnMove
    {
      get
      {
        return false;
      }
    }

    public virtual bool AllowsUpdateInPlace
    {
      get
      {
        return true;
      }
    }

    public virtual uint DiskNumber()
    {
      return m_location.DiskNumber;
    }

    public abstract long ReadHeader( ReadItemsSession session, Stream source );

    /// <summary>
    /// Moves past the data of the item and returns its size.
    /// </summary>
    public virtual long SkipData( ReadItemsSession session, Stream source )
    {
      return 0;
    }

    public virtual long ReadFooter( ReadItemsSession session, Stream source )
    {
      return 0;
    }

    public abstract long WriteHeader( Stream dest );

    /// <summary>
    /// Rewrites the header in place: it must take exactly the room of the existing one.
    /// </summary>
    public virtual long WriteHeader( Stream dest, long size )
    {
      long written = this.WriteHeader( dest );

      if( written != size )
        throw new Xceed.FileSystem.FileSystemInternalException( "The header of '" + this.FullName + "' does not fit the room of the existing one." );

      return written;
    }

    public virtual long WriteEmptyData( Stream dest )
    {
      return 0;
    }

    public virtual long WriteFooter( Stream dest )
    {
      return 0;
    }

    public virtual long WriteFooter( Stream dest, long size )
    {
      long written = this.WriteFooter( dest );

      if( written != size )
        throw new Xceed.FileSystem.FileSystemInternalException( "The footer of '" + this.FullName + "' does not fit the room of the existing one." );

      return written;
    }

    public override string ToString()
    {
      return this.FullName + " " + m_location.ToString();
    }

    private StorageKey m_location;
    private StorageItemState m_state;
  }

  /// <summary>
  /// Keeps the room of a removed item reserved in its storage until the next full rewrite.
  /// </summary>
  internal class DiscardedStorageItem : StorageItem
  {
    public DiscardedStorageItem( StorageItem item )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      StorageKey source = item.Location;
      StorageKey location = this.Location;

      location.Storage = source.Storage;
      location.DiskNumber = source.DiskNumber;
      location.Offset = source.Offset;
      location.HeaderSize = source.HeaderSize;
      location.DataSize = source.DataSize;
      location.FooterSize = source.FooterSize;

      m_fullName = item.FullName;
      this.State = StorageItemState.Discarded;
    }

    public override string FullName
    {
      get
      {
        return m_fullName;
      }
      set
      {
      }
    }

    public override long ReadHeader( ReadItemsSession session, Stream source )
    {
      throw new NotSupportedException();
    }

    public override long WriteHeader( Stream dest )
    {
      throw new NotSupportedException();
    }

    private string m_fullName;
  }

  /// <summary>
  /// State shared while the items of one storage are read.
  /// </summary>
  internal class ReadItemsSession
  {
    public ReadItemsSession()
    {
    }

    /// <summary>
    /// The items read so far, keyed by location.
    /// </summary>
    public System.Collections.Generic.IDictionary<StorageKey, StorageItem> Items;
  }
}
