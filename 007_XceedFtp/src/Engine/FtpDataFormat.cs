/*
 * Holds an engine's transfer settings and builds the stream a transfer reads or writes through.
 * The settings are the representation type and its option, the structure type and the transfer
 * mode. Each setter rejects values that are not defined members of its enum. GetStream layers
 * wrappers over the raw data stream in a fixed order: an optional starting buffer, then ASCII
 * translation, then ZLib compression as the outermost layer.
 */
using System;
using System.IO;
using Xceed.Compression;
using Xceed.Compression.Formats;
using Xceed.Utils.Streams;
using Xceed.Ftp;

namespace Xceed.Ftp.Engine
{
  internal class FtpDataFormat
  {
    public FtpDataFormat(FtpEngine engine)
    {
      if (engine == null)
        throw new ArgumentNullException("engine");

      m_engine = engine;
    }

    public FtpEngine Engine
    {
      get
      {
        return m_engine;
      }
    }

    public RepresentationType RepresentationType
    {
      get
      {
        return m_representationType;
      }
      set
      {
        if ( Enum.IsDefined( typeof( RepresentationType ), value ) == false )
          throw new ArgumentException( "Invalid encoding format.", "RepresentationType" );

        m_representationType = value;
      }
    }

    public RepresentationTypeOption RepresentationTypeOption
    {
      get
      {
        return m_encodingOption;
      }
      set
      {
        if ( Enum.IsDefined( typeof( RepresentationTypeOption ), value ) == false)
          throw new ArgumentException( "Invalid encoding format option.", "RepresentationTypeOption" );

        m_encodingOption = value;
      }
    }

    public StructureType StructureType
    {
      get
      {
        return m_structureType;
      }
      set
      {
        if ( Enum.IsDefined( typeof( StructureType ), value ) == false )
          throw new ArgumentException( "Invalid structure type.", "StructureType" );

        m_structureType = value;
      }
    }

    public TransferMode TransferMode
    {
      get
      {
        return m_transferMode;
      }
      set
      {
        if ( Enum.IsDefined( typeof( TransferMode ), value ) == false )
          throw new ArgumentException( "Invalid transfer mode.", "TransferMode" );

        m_transferMode = value;
      }
    }

    public Stream GetStream(Stream stream)
    {
      return this.GetStream(stream, null);
    }

    /// <summary>
    /// A non-null startingBuffer is joined with stream through CombinedStream. Example: Ascii with
    /// ZLibCompressed yields ZLibCompressedStream over FtpAsciiDataStream over the raw stream, so
    /// the caller talks to the ZLib layer.
    /// </summary>
    public Stream GetStream(Stream stream, byte[] startingBuffer)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      if (startingBuffer != null)
        stream = new CombinedStream(startingBuffer, stream);

      // Apply the format
      if (this.RepresentationType == Xceed.Ftp.RepresentationType.Ascii)
      {
        stream = new FtpAsciiDataStream(stream);
      }
      else if (this.RepresentationType != Xceed.Ftp.RepresentationType.Binary)
      {
        // Any defined representation other than Ascii and Binary is rejected here, even though the
        // setter accepted it.
        throw new FtpInternalException("This encoding format is not supported.");
      }

      // Use ZLib if we need to.
      if (this.TransferMode == Xceed.Ftp.TransferMode.ZLibCompressed)
      {
        stream = new ZLibCompressedStream(stream, CompressionMethod.Deflated, CompressionLevel.Normal);
      }

      return stream;
    }

    public void Close()
    {
      // Only releases the engine reference; Engine returns null afterwards.
      m_engine = null;
    }

    private FtpEngine m_engine;
    /// <summary>
    /// Binary by default; the other settings start at the zero value of their enum.
    /// </summary>
    private RepresentationType m_representationType = Xceed.Ftp.RepresentationType.Binary;
    private RepresentationTypeOption m_encodingOption;
    private StructureType m_structureType;
    private TransferMode m_transferMode;
  }
}
