/*
 * Carries the CRC and the compressed and uncompressed sizes that follow an entry's data. One
 * constructor takes the values and the other reads them. WriteToStream emits the signature and the
 * three values, 16 bytes in all, in one ZipStream write.
 */
using System;
using System.IO;

namespace Xceed.Zip
{
  internal sealed class DescriptorHeader
  {
    public const uint Signature = 0x08074B50;
    public uint m_CRC32 = 0;
    public uint m_compressedSize = 0;
    public uint m_uncompressedSize = 0;

    public DescriptorHeader( uint crc32, uint compressedSize, uint uncompressedSize )
    {
      this.m_CRC32 = crc32;
      this.m_compressedSize = compressedSize;
      this.m_uncompressedSize = uncompressedSize;
    }

    /// <summary>
    /// ReadFromStream reads only the 12 bytes of values, so the reader must already be past any
    /// signature.
    /// </summary>
    public DescriptorHeader( BinaryReader reader )
    {
      this.ReadFromStream( reader );
    }

    public uint Crc32
    {
      get
      {
        return this.m_CRC32;
      }
      set
      {
        this.m_CRC32 = value;
      }
    }

    public uint CompressedSize
    {
      get
      {
        return this.m_compressedSize;
      }
      set
      {
        this.m_compressedSize = value;
      }
    }

    public uint UncompressedSize
    {
      get
      {
        return this.m_uncompressedSize;
      }
      set
      {
        this.m_uncompressedSize = value;
      }
    }

    public void ReadFromStream( BinaryReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      this.m_CRC32 = reader.ReadUInt32();
      this.m_compressedSize = reader.ReadUInt32();
      this.m_uncompressedSize = reader.ReadUInt32();
    }

    /// <summary>
    /// Unlike the two header classes, this returns no offset; the signature precedes the values in
    /// the buffer.
    /// </summary>
    public void WriteToStream( ZipStream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      // We are prewriting the header in a MemoryStream because the entire header is needed
      // before it is written to the final stream.
      MemoryStream headerStream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter( headerStream );

      try
      {
        writer.Write( DescriptorHeader.Signature );
        writer.Write( this.m_CRC32 );
        writer.Write( this.m_compressedSize );
        writer.Write( this.m_uncompressedSize );
      }
      finally
      {
        writer.Close();
      }

      byte [] buffer = headerStream.ToArray();
      stream.WriteNoBreak( buffer, 0, buffer.Length );
    }
  }
}
