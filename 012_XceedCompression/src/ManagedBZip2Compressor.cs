/*
 * Wraps the managed BZLib engine behind the Compress contract. The constructor checks the BZip2
 * feature license and initializes m_bzstream. Each Compress call points the stream at the caller's
 * input and at a reusable output buffer, then calls the engine with BZ_RUN for data, BZ_FLUSH for
 * a zero count, or BZ_FINISH at end of data, growing the buffer by 64 KB whenever it fills. The
 * returned size is how far total_out advanced during the call, and finishing ends the engine
 * stream whether it succeeds or fails.
 */
using System;
using Xceed.Compression.CompressionEngine.Managed;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
	internal class ManagedBZip2Compressor : Compressor
	{
		public ManagedBZip2Compressor( int compressionLevel, char bSmallSig, int workFactor, int verbosity )
		{
			Licenser.VerifyLicense( FeatureID.BZip2_BWT );

			try
			{
				m_bzstream = new BZLib.bz_stream();
				// A non-zero result from initialization becomes a CompressionException whose
				// message lists every parameter.
				int result = (int)BZLib.BZ2_bzCompressInit( ref m_bzstream, compressionLevel, verbosity, workFactor, bSmallSig );

				if( result != 0 )
					throw new CompressionException( string.Format( "Unable to initialize the managed BZip2 compression engine. Level: {0}. Verbosity: {1}. WorkFactor: {2}. SmallSig: {3}.", compressionLevel, verbosity, workFactor, bSmallSig ) );
			}
			catch( CompressionException )
			{
				throw;
			}
			catch( Exception ex )
			{
				if( ExceptionFilter.IsPublicException( ex ) )
					throw;

				throw new CompressionInternalException( ex );
			}
		}

		public ManagedBZip2Compressor( int compressionLevel, char bSmallSig, int workFactor )
			: this( compressionLevel, bSmallSig, workFactor, 0 )
		{
			Licenser.VerifyLicense( FeatureID.BZip2_BWT );
		}

		public ManagedBZip2Compressor( int compressionLevel, char bSmallSig )
			: this( compressionLevel, bSmallSig, 0, 0 )
		{
			Licenser.VerifyLicense( FeatureID.BZip2_BWT );
		}

		public ManagedBZip2Compressor( int compressionLevel )
			: this( compressionLevel, '\0', 0, 0 )
		{
			Licenser.VerifyLicense( FeatureID.BZip2_BWT );
		}

    public override int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter must be zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

			try
			{
				int compressedSize = 0;

				// After a flush, another zero-count call without endOfData returns an empty array
				// at once, so repeated flushes skip the engine.
				if( ( count == 0 ) && ( m_flushCalled ) && ( !endOfData ) )
				{
					compressed = new byte[ 0 ];
					return 0;
				}

				if( count > 0 )
				{
					// The first size estimate is the input plus a ninth plus 12 bytes: count 900
					// gives 900 + 100 + 12 = 1012.
					compressedSize = ( count + ( count / 9 ) + 12 );
					m_bzstream.next_in = buffer;
					m_bzstream.next_in_index = (uint)offset;
					m_bzstream.avail_in = (uint)count;
				}
				else
				{
					// With no input, 64 KB is reserved for the output that flushing or finishing
					// releases.
					compressedSize = 65536;
					m_bzstream.next_in = null;
					m_bzstream.next_in_index = 0;
					m_bzstream.avail_in = 0;
				}

				// The buffer is reused across calls and replaced only when too small; when it is
				// larger, its full length becomes the output capacity.
				if( ( m_compressionBuffer == null ) || ( m_compressionBuffer.Length < compressedSize ) )
					m_compressionBuffer = new byte[ compressedSize ];
				else
					compressedSize = m_compressionBuffer.Length;


				// total_out is cumulative for the stream, so its difference from this snapshot
				// gives both the bytes written during this call and the index at which to continue
				// writing.
				ulong beforeTotalOut = m_bzstream.total_out;
				BZLib.BZReturnValue result = BZLib.BZReturnValue.BZ_FINISH_OK;

				if( endOfData )
				{
					do
					{
            // Capacity grows by 64 KB on every pass, including the first, and CopyTo keeps the
            // bytes already written. BZ_FINISH_OK means more output is pending, so the loop
            // repeats.
            compressedSize += 65536;

						if( m_compressionBuffer.Length < compressedSize )
						{
							byte[] temp = new byte[ compressedSize ];
							m_compressionBuffer.CopyTo( temp, 0 );
							m_compressionBuffer = temp;
						}

						m_bzstream.next_out = m_compressionBuffer;
						m_bzstream.next_out_index = (uint)( m_bzstream.total_out - beforeTotalOut );
						m_bzstream.avail_out = (uint)( compressedSize - (uint)( m_bzstream.total_out - beforeTotalOut ) );

						result = BZLib.BZ2_bzCompress( ref m_bzstream, BZLib.BZActions.BZ_FINISH );
					} while( result == BZLib.BZReturnValue.BZ_FINISH_OK );

					// BZ_STREAM_END means finishing completed; every branch below ends the engine
					// stream.
					if( result == BZLib.BZReturnValue.BZ_STREAM_END )
					{
						compressedSize = (int)( m_bzstream.total_out - beforeTotalOut );
						BZLib.BZ2_bzCompressEnd( ref m_bzstream );
					}
					else if( result == BZLib.BZReturnValue.BZ_FINISH_OK )
					{
						BZLib.BZ2_bzCompressEnd( ref m_bzstream );
						throw new CompressionException( "BZIP2: Out of compressor buffer" );
					}
					else
					{
						BZLib.BZ2_bzCompressEnd( ref m_bzstream );
						throw new CompressionException( "BZIP2: Expected end of stream not found" );
					}
				}
				else
				{
					BZLib.BZActions action = BZLib.BZActions.BZ_RUN;
					m_flushCalled = false;
					if( count == 0 )
					{
						m_flushCalled = true;
						action = BZLib.BZActions.BZ_FLUSH;
					}

					while( true )
					{
						m_bzstream.next_out = m_compressionBuffer;
						m_bzstream.next_out_index = (uint)( m_bzstream.total_out - beforeTotalOut );
						m_bzstream.avail_out = (uint)( compressedSize - (uint)( m_bzstream.total_out - beforeTotalOut ) );

						result = BZLib.BZ2_bzCompress( ref m_bzstream, action );

						// Output is full while input remains or a flush is still in progress, so the
						// buffer grows by 64 KB and the engine is called again.
						if( ( m_bzstream.avail_out == 0 ) && ( ( m_bzstream.avail_in != 0 ) || ( result == BZLib.BZReturnValue.BZ_FLUSH_OK ) ) )
						{
							compressedSize += 65536;
							if( m_compressionBuffer.Length < compressedSize )
							{
								byte[] temp = new byte[ compressedSize ];
								m_compressionBuffer.CopyTo( temp, 0 );
								m_compressionBuffer = temp;
							}
						}

						// Calls the engine again while input remains and the output is full;
						// otherwise the loop stops unless a flush is still in progress.
						if( ( m_bzstream.avail_out == 0 ) && ( m_bzstream.avail_in != 0 ) )
							continue;

						if( BZLib.BZReturnValue.BZ_FLUSH_OK != result )
							break;
					}

          if( ( result == BZLib.BZReturnValue.BZ_RUN_OK ) || ( result == BZLib.BZReturnValue.BZ_FLUSH_OK ) )
						compressedSize = (int)( m_bzstream.total_out - beforeTotalOut );
					else
						throw new CompressionException( "BZIP2: Expected end of stream not found" );
				}

				// Returns the internal buffer, not a copy: only the first compressedSize bytes are
				// valid, and later calls reuse the array.
				compressed = m_compressionBuffer;

				return compressedSize;
			}
			catch( CompressionException )
			{
				throw;
			}
			catch( Exception ex )
			{
        if( ExceptionFilter.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException( ex );
			}
		}

		private BZLib.bz_stream m_bzstream;
		private byte[] m_compressionBuffer;
		private bool m_flushCalled;
	}
}
