/*
 * Carries per-read state for listing zip items: first header position and disk, reader, end
 * header, header count, and folder-naming counters.
 */
using Xceed.Utils.Storage;
using Xceed.FileSystem;
using System.IO;

namespace Xceed.Zip
{
  class ZipReadItemsSession : ReadItemsSession
  {
    public long FirstHeaderOffset;
    public uint FirstHeaderDisk;
    public BinaryReader BinaryReader;
    public EndHeader EndHeader;
    public ulong NumHeadersRead;
    public int NonameIndex;
    public string NonameFolder;
  }
}
