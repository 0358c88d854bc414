/*
 * Represents one entry of the font's table directory: a four-byte tag, a checksum, an offset and a
 * length. Load fills them in that order from the current stream position, 16 bytes in all.
 * DirectoryCollection.IndexOf finds entries by comparing Tag.
 */
namespace Xceed.Pdf.Utils.TrueType
{
  internal class Directory
  {
    #region Private Fields

    private byte[] _tag;
    private uint _checksum;
    private uint _offset;
    private uint _length;

    #endregion

    #region Constructor (1)

    internal Directory()
    {
      _tag      = null;
      _checksum = 0;
      _offset   = 0;
      _length   = 0;
    }

    #endregion

    #region Public Properties (4)

    internal byte[] Tag
    {
      get
      {
        return _tag;
      }
      set
      {
        _tag = value;
      }
    }

    internal uint Checksum
    {
      get
      {
        return _checksum;
      }
      set
      {
        _checksum = value;
      }
    }

    internal uint Offset
    {
      get
      {
        return _offset;
      }
      set
      {
        _offset = value;
      }
    }

    internal uint Length
    {
      get
      {
        return _length;
      }
      set
      {
        _length = value;
      }
    }

    #endregion

    #region Public Methods (1)

    internal void Load( InputStream stream )
    {
      // The tag is kept as raw bytes, so lookups compare it with the byte arrays in Defs.
      _tag      = stream.ReadBlock( 4 );
      _checksum = stream.ReadUnsignedInt();
      _offset   = stream.ReadUnsignedInt();
      _length   = stream.ReadUnsignedInt();
    }

    #endregion
  }
}
