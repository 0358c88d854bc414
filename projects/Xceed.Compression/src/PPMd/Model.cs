using System;
using System.IO;
using SharpCompress.Compressors.PPMd;

namespace Xceed.Compression.PPMd
{
  /// <summary>
  /// How the PPMd model is restored when its memory is full; stored in the high nibble of the
  /// second header byte.
  /// </summary>
  public enum ModelRestorationMethod
  {
    Restart = 0
  }

  public enum ModelState
  {
    Uninitialized = 0,
    Initialized = 1
  }

  /// <summary>
  /// The PPMd variant I (rev. 1) model, run by SharpCompress' PpmdStream. Encode feeds the data to the
  /// encoder and hands the compressed bytes ready so far to the given stream; the decoder collects
  /// the compressed input and decodes it at end of data.
  /// </summary>
  internal class Model : IDisposable
  {
    public Model( int allocatorSize )
    {
      m_allocatorSize = allocatorSize;
    }

    public ModelState DecoderState
    {
      get { return m_decoderState; }
    }

    public void InitializeEncode( byte order, ModelRestorationMethod method )
    {
      m_encoded = new MemoryStream();
      m_encoder = new PpmdStream( this.CreateProperties( order, method ), m_encoded, true );
    }

    public void Encode( Stream compressed, byte[] buffer, int offset, int count, bool endOfData )
    {
      if( m_encoder == null )
        throw new CompressionException( "The PPMd encoder has already reached the end of data." );

      if( count > 0 )
        m_encoder.Write( buffer, offset, count );

      if( endOfData )
      {
        // Closing writes the end mark and flushes the range coder.
        m_encoder.Dispose();
        m_encoder = null;
      }

      byte[] data = m_encoded.ToArray();
      compressed.Write( data, 0, data.Length );

      if( endOfData )
        m_encoded = null;
      else
        m_encoded.SetLength( 0 );
    }

    public void InitializeDecode( Stream compressed, int order, ModelRestorationMethod method )
    {
      m_properties = this.CreateProperties( order, method );
      m_input = new MemoryStream();
      m_decoderState = ModelState.Initialized;
    }

    public void Decode( Stream decompressed, Stream compressed, ref bool endOfData )
    {
      compressed.CopyTo( m_input );

      if( !endOfData )
        return;

      m_input.Position = 0;

      using( PpmdStream decoder = new PpmdStream( m_properties, m_input, false ) )
      {
        decoder.CopyTo( decompressed );
      }

      m_input = new MemoryStream();
    }

    public void Dispose()
    {
      if( m_encoder != null )
      {
        m_encoder.Dispose();
        m_encoder = null;
      }

      m_encoded = null;
      m_input = null;
    }

    /// <summary>
    /// The properties from the 2 bytes of the zip PPMd header: order - 1, allocator size in MB - 1,
    /// restoration method.
    /// </summary>
    private PpmdProperties CreateProperties( int order, ModelRestorationMethod method )
    {
      int value = ( order - 1 ) | ( ( m_allocatorSize - 1 ) << 4 ) | ( ( int )method << 12 );
      return new PpmdProperties( new byte[] { ( byte )value, ( byte )( value >> 8 ) } );
    }

    private int m_allocatorSize;
    private PpmdProperties m_properties;
    private ModelState m_decoderState;
    private PpmdStream m_encoder;
    private MemoryStream m_encoded;
    private MemoryStream m_input;
  }
}
