/*
 * Describes where an item's bytes sit: the storage, disk number, offset, and header, data and
 * footer sizes, which add up to TotalSize. StorageKeyComparer orders keys by disk and then by
 * offset. The IComparer interface methods pass adding as true, which adds null and overlap checks
 * and breaks ties at equal offsets. The static overloads and the < and > operators pass false.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Storage
{
  internal class StorageKey
  {
    public StorageKey()
    {
    }

    public Storage Storage
    {
      get
      {
        return m_storage;
      }
      set
      {
        m_storage = value;
      }
    }

    public virtual UInt32 DiskNumber
    {
      get
      {
        return m_disk;
      }
      set
      {
        m_disk = value;
      }
    }

    /// <summary>
    /// Negative offsets and sizes are rejected through ThrowException.
    /// </summary>
    public virtual long Offset
    {
      get
      {
        return m_offset;
      }
      set
      {
        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "Offset", value, "The offset cannot be negative." );

        m_offset = value;
      }
    }

    public long HeaderSize
    {
      get
      {
        return m_headerSize;
      }
      set
      {
        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "HeaderSize", value, "The header size cannot be negative." );

        m_headerSize = value;
      }
    }

    public long DataSize
    {
      get
      {
        return m_dataSize;
      }
      set
      {
        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "DataSize", value, "The data size cannot be negative." );

        m_dataSize = value;
      }
    }

    public long FooterSize
    {
      get
      {
        return m_footerSize;
      }
      set
      {
        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "FooterSize", value, "The footer size cannot be negative." );

        m_footerSize = value;
      }
    }

    public long TotalSize
    {
      get
      {
        return m_headerSize + m_dataSize + m_footerSize;
      }
    }

    public void Clear()
    {
      m_storage = null;
      m_disk = 0;
      m_offset = 0;
      m_headerSize = 0;
      m_dataSize = 0;
      m_footerSize = 0;
    }

    public static bool operator <( StorageKey left, StorageKey right )
    {
      return StorageKeyComparer.Compare( left, right, false ) < 0;
    }
    public static bool operator >( StorageKey left, StorageKey right )
    {
      return StorageKeyComparer.Compare( left, right, false ) > 0;
    }

    /// <summary>
    /// The format is disk:offset:total. Disk 1 at offset 100 with sizes 10, 50 and 0 gives
    /// "1:100:60".
    /// </summary>
    public override string ToString()
    {
      return string.Format( "{0}:{1}:{2}", m_disk, m_offset, this.TotalSize );
    }

    private Storage m_storage;
    private UInt32 m_disk;
    private long m_offset;
    private long m_headerSize;
    private long m_dataSize;
    private long m_footerSize;
  };

  internal class StorageKeyComparer : IComparer, IComparer<StorageKey>
  {
    public StorageKeyComparer()
    {
    }

    int IComparer.Compare( object x, object y )
    {
      StorageKey leftKey = x as StorageKey;
      StorageKey rightKey = y as StorageKey;

      return StorageKeyComparer.Compare( leftKey, rightKey, true );
    }

    int IComparer<StorageKey>.Compare( StorageKey leftKey, StorageKey rightKey )
    {
      return StorageKeyComparer.Compare( leftKey, rightKey, true );
    }

    public static int Compare( StorageKey leftKey, StorageKey rightKey )
    {
      return StorageKeyComparer.Compare( leftKey, rightKey, false );
    }

    /// <summary>
    /// When adding is false, a null key or equal disk and offset compares as 0.
    /// </summary>
    public static int Compare( StorageKey leftKey, StorageKey rightKey, bool adding )
    {
      try
      {
        if( ( leftKey == null ) || ( rightKey == null ) )
        {
          if( adding )
            throw new Xceed.FileSystem.FileSystemInternalException( "Invalid item comparison." );

          return 0;
        }

        // reference comparison is faster and (besides some equals overrides) is needed to detect overlaps.
        if( leftKey == rightKey )
          return 0;

        if( leftKey.DiskNumber != rightKey.DiskNumber )
        {
          if( leftKey.DiskNumber < rightKey.DiskNumber )
            return -1;
          else
            return 1;
        }

        if( leftKey.Offset < rightKey.Offset )
        {
          // A key overlaps when its end passes the other key's start. A key at offset 100 with
          // total size 50 and another at offset 120 give an end of 150, which is past 120.
          if( adding && ( leftKey.Offset + leftKey.TotalSize > rightKey.Offset ) )
            throw new Xceed.FileSystem.FileSystemInternalException( "Overlapping storage keys." );
          return -1;
        }
        if( leftKey.Offset > rightKey.Offset )
        {
          if( adding && ( rightKey.Offset + rightKey.TotalSize > leftKey.Offset ) )
            throw new Xceed.FileSystem.FileSystemInternalException( "Overlapping storage keys." );
          return 1;
        }

        if( adding )
        {
          // At the same offset, two non-empty keys conflict. If exactly one key is empty, the
          // empty key sorts first.
          if( ( leftKey.TotalSize > 0 ) &&
              ( rightKey.TotalSize > 0 ) )
            throw new Xceed.FileSystem.FileSystemInternalException( "Overlapping storage keys." );

          if( ( leftKey.TotalSize + rightKey.TotalSize ) > 0 )
          {
            if( leftKey.TotalSize == 0 )
              return -1;
            else
              return 1;
          }

          // This is a folder
          int leftHashCode = leftKey.GetHashCode();
          int rightHashCode = rightKey.GetHashCode();

          // Two empty keys are ordered by hash code and never compare as 0, so both can sit at the
          // same offset.
          if( leftHashCode < rightHashCode )
            return -1;
          else
            return 1;
        }

        return 0;
      }
      catch
      {
        // Any exception raised in the body, including those thrown above, ends here and the result
        // becomes 0.
        return 0;
      }
    }
  };
}
