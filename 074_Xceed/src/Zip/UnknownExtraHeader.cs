/*
 * Keeps the raw payload of any extra field whose signature is not recognized, separately for the
 * local and central headers, and writes each back byte for byte under the same signature. Because
 * the stored bytes belong to one item, it cannot act as a shared template, unlike the headers that
 * return themselves from CreateInstance.
 */
using System;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Zip
{
  // This is the default extra header structure used when an extra header cannot be recognized
  internal class UnknownExtraHeader : ExtraHeader
  {
    private byte[] m_localData;
    private byte[] m_centralData;

    public UnknownExtraHeader( short signature )
      : base( signature )
    {
    }

    public override ExtraHeader CreateInstance( ItemHeader header )
    {
      throw new NotSupportedException( "An UnknownExtraHeader cannot be used as a template." );
    }

    public override bool Read( ItemHeader header, ItemHeader.TransientData transientData, byte[] data, int offset, int size, bool fromCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( data == null )
        throw new ArgumentNullException( "data" );
      if( offset < 0 || offset > data.Length )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset is out of range." );
      if( size < 0 || offset + size > data.Length )
        ThrowException.ThrowArgumentOutOfRangeException( "size", size, "The size is out of range." );

      if( fromCentralHeader )
      {
        // A zero-size field still gets an empty array, so Write later emits the 4-byte prefix with
        // size 0 instead of skipping the field.
        m_centralData = new byte[ size ];

        if( size > 0 )
          Array.Copy( data, offset, m_centralData, 0, size );
      }
      else
      {
        m_localData = new byte[ size ];
        if( size > 0 )
          Array.Copy( data, offset, m_localData, 0, size );
      }

      return true;
    }

    public override short Write( ItemHeader header, ItemHeader.TransientData transientData, BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );
      if( writer == null )
        throw new ArgumentNullException( "writer" );

      byte[] data = ( forCentralHeader ) ? m_centralData : m_localData;

      // Null means this side was never read, so nothing is written for it.
      if( data == null )
        return 0;

      writer.Write( Signature );
      writer.Write( (short)data.Length );
      if( data.Length > 0 )
        writer.Write( data );

      // Example: 6 stored bytes give 10 bytes written, counting signature and size.
      return (short)( data.Length + 4 );
    }
  }
}
