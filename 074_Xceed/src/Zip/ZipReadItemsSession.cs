/*
 * A plain holder of mutable state for a ReadItemsSession: a binary reader, the end header, where
 * the first header lies (disk and offset), a folder name with an index, and a running count of
 * headers read. The empty constructor sets none of them, so callers must assign what they use.
 */
using System.IO;
using Xceed.Utils.Storage;

namespace Xceed.Zip
{
  internal class ZipReadItemsSession : ReadItemsSession
  {
    #region Fields (7)

    public BinaryReader BinaryReader;
    public EndHeader EndHeader;

    public uint FirstHeaderDisk;
    
    public long FirstHeaderOffset;
    
    public string NonameFolder;
    public int NonameIndex;
    public ulong NumHeadersRead;

    #endregion Fields

    #region Constructors (1)

    public ZipReadItemsSession()
    {
    }

    #endregion Constructors
  }
}
