/*
 * Decompresses PPMd data. The array overload wraps its input slice in a memory stream and
 * delegates to the stream overload. The constructor only validates and keeps the model order and
 * restoration method; the model is set up for decoding on the first stream call, because that
 * needs the compressed stream. A static helper reads the two-byte Zip header written by
 * ManagedPPMdCompressor.WritePPMdZipHeader.
 */
using System;
using System.IO;
using Xceed.Compression.PPMd;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
	/// <summary>
	/// Handles the decompression using the PPMd algorithm.
	/// </summary>
	public class ManagedPPMdDecompressor : Decompressor, IDisposable
	{
		#region Fields

		Model m_ppmd;
		int m_modelOrder;
		ModelRestorationMethod m_method;

		#endregion

		/// <summary>
		/// Leaves m_ppmd null, so Decompress reports end of data at once and produces no output.
		/// </summary>
		public ManagedPPMdDecompressor()
		{
		}

		/// <summary>
		/// Instantiates a new <see cref="ManagedPPMdDecompressor"/> object.
		/// </summary>
		/// <param name="allocatorSize">
		/// The size of the memory allocator for the PPM model.
		/// </param>
		/// <param name="modelOrder">
		/// The maximum order of the context correlations.
		/// </param>
		/// <param name="method">
		/// The PPM model restoration method.
		/// </param>
		public ManagedPPMdDecompressor( int allocatorSize, byte modelOrder, ModelRestorationMethod method )
		{
			Licenser.VerifyLicense( FeatureID.PPMd );
			if( ( modelOrder < ManagedPPMdCompressor.MinModelOrder ) || ( modelOrder > ManagedPPMdCompressor.MaxModelOrder ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "modelOrder", modelOrder, string.Format(
					"Model order ({2}) must be between {0} and {1} inclusively",
					ManagedPPMdCompressor.MinModelOrder, ManagedPPMdCompressor.MaxModelOrder, modelOrder ) );
			}
			if( ( allocatorSize < ManagedPPMdCompressor.MinAllocatorSize ) || ( allocatorSize > ManagedPPMdCompressor.MaxAllocatorSize ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "allocatorSize", allocatorSize, string.Format(
					"Allocator size ({2}) must be between {0} and {1} inclusively",
					ManagedPPMdCompressor.MinAllocatorSize, ManagedPPMdCompressor.MaxAllocatorSize, allocatorSize ) );
			}
			// Order and method are kept until InitializeDecode runs on the first Decompress.
			m_modelOrder = modelOrder;
			m_method = method;
			m_ppmd = new Model( allocatorSize );
		}

		#region Public Methods

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		#endregion

		#region Protected Methods

		protected virtual void Dispose( bool disposing )
		{
			if( m_ppmd != null )
			{
				if( disposing )
				{
					m_ppmd.Dispose();
				}
				m_ppmd = null;
			}
		}

		#endregion

		#region Public Methods

		public static bool ReadPPMdZipHeader( Stream stream, out int allocatorSize, out byte modelOrder, out ModelRestorationMethod method )
		{
			int header = stream.ReadByte();
			// Unpacks the writer's layout. A first byte of 0x17 and a second byte with low nibble
			// 3 give order 7+1 = 8 and allocator ((3 << 4) | 1) + 1 = 50, with the method taken
			// from the second byte's high nibble.
			modelOrder = ( byte )( ( header & 15 ) + 1 );
			allocatorSize = header >> 4;
			header = stream.ReadByte();
			allocatorSize = ( ( ( header & 15 ) << 4 ) | allocatorSize ) + 1;
			method = ( ModelRestorationMethod )( header >> 4 );
			// ReadByte returns -1 at end of stream, so false means the second byte was missing.
			return ( header >= 0 );
		}

		public override int Decompress( byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining )
		{
			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );
			}
			if( offset < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter must be zero." );
			}
			if( count < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
			}
			if( count > ( buffer.Length - offset ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
			}

			try
			{
				long length;
				// A read-only view over the slice, so its Position after decoding is the number of
				// input bytes consumed.
				MemoryStream compressedStream = new MemoryStream( buffer, offset, count, false );
				MemoryStream decompressedStream = new MemoryStream();
				try
				{
					this.Decompress( compressedStream, decompressedStream, ref endOfData );
					length = decompressedStream.Length;
					if( length > 0x7fffffff )
					{
						throw new OverflowException( "decompressed size " + length.ToString() + " > int.MaxValue" );
					}
					decompressed = decompressedStream.ToArray();
					// Unconsumed input is handed back: count 100 with Position 80 gives remaining
					// 20.
					remaining = count - ( ( int )compressedStream.Position );
				}
				finally
				{
					compressedStream.Dispose();
					decompressedStream.Dispose();
				}
				return ( int )length;
			}
			catch( CompressionException )
			{
				throw;
			}
			catch( Exception exception )
			{
				if( ExceptionFilter.IsPublicException( exception ) )
				{
					throw;
				}
				throw new CompressionInternalException( exception );
			}
		}

		/// <summary>
		/// The same model is kept across calls, so later calls continue decoding where the previous
		/// one stopped.
		/// </summary>
		public virtual void Decompress( Stream compressedStream, Stream decompressedStream, ref bool endOfData )
		{
			if( m_ppmd == null )
			{
				endOfData = true;
			}
			else
			{
				try
				{
					// Initialization reads from the compressed stream. If the model is still
					// uninitialized afterwards, Decode is skipped and the next call tries again.
					if( m_ppmd.DecoderState == ModelState.Uninitialized )
					{
						m_ppmd.InitializeDecode( compressedStream, m_modelOrder, m_method );
					}
					long position = decompressedStream.Position;
					if( m_ppmd.DecoderState != ModelState.Uninitialized )
					{
						m_ppmd.Decode( decompressedStream, compressedStream, ref endOfData );
					}
				}
				catch( CompressionException )
				{
					throw;
				}
				catch( Exception exception )
				{
					// Exceptions that ExceptionFilter.IsPublicException accepts are rethrown as
					// they are. Any other non-compression exception is wrapped in
					// CompressionInternalException.
					if( ExceptionFilter.IsPublicException( exception ) )
					{
						throw;
					}
					throw new CompressionInternalException( exception );
				}
			}
		}

		#endregion
	}
}
