/*
 * Records where an item's bytes lie in a Storage: disk number, start offset and the sizes of
 * header, data and footer. Setters reject negative values and Clear resets every field. TotalSize
 * is the overflow-checked sum of the three sizes, and the < and > operators defer to
 * StorageKeyComparer.
 */
using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Storage
{
  internal class StorageKey
  {
    #region Constructors

    public StorageKey()
    {
    }

    #endregion

    #region Public Properties

    public Storage Storage
    {
      get { return m_storage; }
      set { m_storage = value; }
    }

    public virtual uint DiskNumber
    {
      get { return m_disk; }
      set { m_disk = value; }
    }

    /// <summary>
    /// Virtual setters let subclasses change how the position is stored; the base rejects negative
    /// offsets.
    /// </summary>
    public virtual long Offset
    {
      get { return m_offset; }
      set
      {
        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "Offset", value, "The offset cannot be negative." );

        m_offset = value;
      }
    }

    public long HeaderSize
    {
      get { return m_headerSize; }
      set
      {
        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "HeaderSize", value, "The header size cannot be negative." );

        m_headerSize = value;
      }
    }

    public long DataSize
    {
      get { return m_dataSize; }
      set
      {
        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "DataSize", value, "The data size cannot be negative." );

        m_dataSize = value;
      }
    }

    public long FooterSize
    {
      get { return m_footerSize; }
      set
      {
        if( value < 0 )
          ThrowException.ThrowArgumentOutOfRangeException( "FooterSize", value, "The footer size cannot be negative." );

        m_footerSize = value;
      }
    }

    public long TotalSize
    {
      // checked makes the sum throw OverflowException instead of wrapping when it passes
      // long.MaxValue.
      get { return checked( m_headerSize + m_dataSize + m_footerSize ); }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Detaches the key from its storage and zeroes every position and size.
    /// </summary>
    public void Clear()
    {
      m_storage = null;
      m_disk = 0;
      m_offset = 0;
      m_headerSize = 0;
      m_dataSize = 0;
      m_footerSize = 0;
    }

    #endregion

    #region Overriden Methods

    /// <summary>
    /// No == or Equals is defined, so equality stays reference equality even where neither &lt; nor
    /// &gt; holds.
    /// </summary>
    public static bool operator <( StorageKey left, StorageKey right )
    {
      return ( StorageKeyComparer.Compare( left, right, false ) < 0 );
    }

    public static bool operator >( StorageKey left, StorageKey right )
    {
      return ( StorageKeyComparer.Compare( left, right, false ) > 0 );
    }

    public override string ToString()
    {
       // Disk 0, offset 512 and sizes 30, 100 and 16 print as "0:512:146".
       return string.Format( "{0}:{1}:{2}", m_disk, m_offset, this.TotalSize );
    }

    #endregion

    #region Private Fields

    private Storage m_storage;
    private uint m_disk;
    private long m_offset;
    private long m_headerSize;
    private long m_dataSize;
    private long m_footerSize;

    #endregion
  } // end StorageKey

} // end Xceed.Utils.Storage
