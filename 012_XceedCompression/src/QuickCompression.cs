/*
 * Compresses or decompresses a whole byte range in one call, choosing an engine from a
 * CompressionMethod value. The short overloads fill in the full buffer, Deflated and Normal, then
 * funnel into one validating method per direction. That method creates the engine, processes the
 * range as a single final chunk and disposes the engine afterwards if it is IDisposable. PPMd goes
 * through memory streams and the CompressedStream setup helpers rather than the array overloads,
 * and Stored is a plain copy.
 */
using System;
using System.IO;
using Xceed.Utils.Exceptions;
using Xceed.Compression;

namespace Xceed.Compression
{
	public class QuickCompression
	{
		#region Constructors

		/// <summary>
		/// Private, so the class is used only through its static methods.
		/// </summary>
		private QuickCompression()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Defaults to Deflated at Normal level.
		/// </summary>
		public static byte[] Compress( byte[] buffer )
		{
			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}

			return QuickCompression.Compress( buffer, 0, buffer.Length, CompressionMethod.Deflated, CompressionLevel.Normal );
		}

		/// <summary>
		/// Returns the engine's array as is. compressedSize tells how much of it is compressed data
		/// and can be smaller than its length.
		/// </summary>
		public static byte[] Compress( byte[] buffer, out int compressedSize )
		{
			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}

			return QuickCompression.Compress( buffer, 0, buffer.Length, out compressedSize, CompressionMethod.Deflated, CompressionLevel.Normal );
		}

		public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level )
		{
			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}

			return QuickCompression.Compress( buffer, 0, buffer.Length, method, level );
		}

		/// <summary>
		/// Engines may return an array larger than the data they wrote, so the result is copied
		/// down to compressedSize. An array of exact size is returned unchanged.
		/// </summary>
		public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level )
		{
			int compressedSize;
			byte[] compressed = QuickCompression.Compress( buffer, offset, count, out compressedSize, method, level );
			if( compressedSize < compressed.Length )
			{
				byte[] trimmedBuffer = new byte[ compressedSize ];
				Buffer.BlockCopy( compressed, 0, trimmedBuffer, 0, compressedSize );
				compressed = trimmedBuffer;
			}

			return compressed;
		}

		public static byte[] Compress( byte[] buffer, int offset, int count, out int compressedSize, CompressionMethod method, CompressionLevel level )
		{
			compressedSize = 0;

			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}
			if( offset < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );
			}
			if( count < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
			}
			if( count > ( buffer.Length - offset ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
			}
			// Enum.IsDefined rejects integer values cast to CompressionMethod that name no member,
			// before any engine is built.
			if( !Enum.IsDefined( typeof( CompressionMethod ), method ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "method", method, "The compression method is not a valid CompressionMethod member." );
			}

			Compressor compressor = null;
			try
			{
				switch( method )
				{
					case CompressionMethod.Deflated:
						{
							// The level is passed as its int value, and endOfData true makes this
							// the only and final chunk.
							compressor = new ManagedDeflateCompressor( ( int )level );
							byte[] compressed;
							compressedSize = compressor.Compress( buffer, offset, count, true, out compressed );
							return compressed;
						}
					case CompressionMethod.Deflated64:
						{
							compressor = new ManagedDeflate64Compressor( ( int )level );
							byte[] compressed;
							compressedSize = compressor.Compress( buffer, offset, count, true, out compressed );
							return compressed;
						}
					case CompressionMethod.BWT:
						{
							compressor = new ManagedBZip2Compressor( ( int )level, '\u0001' );
							byte[] compressed;
							compressedSize = compressor.Compress( buffer, offset, count, true, out compressed );
							return compressed;
						}
					case CompressionMethod.BZip2:
						{
							compressor = new ManagedBZip2Compressor( ( int )level, '\0' );
							byte[] compressed;
							compressedSize = compressor.Compress( buffer, offset, count, true, out compressed );
							return compressed;
						}
					case CompressionMethod.PPMd:
						{
							MemoryStream memStream = new MemoryStream();

							ManagedPPMdCompressor ppmdCompressor = null;
							// The setup helper receives the same memory stream that collects the
							// output, and returns the compressor that writes to it.
							compressor = ppmdCompressor = CompressedStream.SetupPPMdCompression( memStream, level );
							try
							{
								ppmdCompressor.Compress( buffer, offset, count, true, memStream );
								long length = memStream.Length;
								// The int limit applies because compressedSize is an int.
								if( length > 0x7fffffff )
								{
									throw new OverflowException( "compressed size " + length.ToString() + " > int.MaxValue" );
								}

								compressedSize = ( int )length;
								// ToArray returns exactly the written bytes, so compressedSize
								// equals the array length here.
								return memStream.ToArray();
							}
							finally
							{
								memStream.Dispose();
							}
						}
					case CompressionMethod.LZMA:
						{
							compressor = CompressorFactory.CreateLzmaCompressor( level );
							byte[] compressed;
							compressedSize = compressor.Compress( buffer, offset, count, true, out compressed );
							return compressed;
						}
					case CompressionMethod.Stored:
						{
							// Stored leaves compressor null, so the finally block has nothing to
							// dispose.
							byte[] compressed = new byte[ count ];
							Array.Copy( buffer, offset, compressed, 0, count );
							compressedSize = count;
							return compressed;
						}
					default:
						{
							// This is a safeguard. Should never happen.
							throw new CompressionInternalException( "An attempt was made to use an unsupported compression method." );
						}
				}
			}
			finally
			{
				// Runs on every exit path, exceptions included, for engines that implement
				// IDisposable.
				IDisposable disposable = compressor as IDisposable;
				if( disposable != null )
				{
					disposable.Dispose();
				}
			}
		}

		public static byte[] Decompress( byte[] buffer )
		{
			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}

			// Assumes the data is Deflated.
			return QuickCompression.Decompress( buffer, 0, buffer.Length, CompressionMethod.Deflated );
		}

		public static byte[] Decompress( byte[] buffer, CompressionMethod method )
		{
			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}

			return QuickCompression.Decompress( buffer, 0, buffer.Length, method );
		}

		/// <summary>
		/// enforceFormatIntegrity defaults to true. Only the Deflate and Deflate64 decompressors
		/// receive it.
		/// </summary>
		public static byte[] Decompress( byte[] buffer, int offset, int count, CompressionMethod method )
		{
			return QuickCompression.Decompress( buffer, offset, count, method, true );
		}

		public static byte[] Decompress( byte[] buffer, int offset, int count, CompressionMethod method, bool enforceFormatIntegrity )
		{
			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}
			if( offset < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );
			}
			if( count < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
			}
			if( count > ( buffer.Length - offset ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
			}
			if( !Enum.IsDefined( typeof( CompressionMethod ), method ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "method", method, "The compression method is not a valid DecompressionMethod member." );
			}

			Decompressor decompressor = null;
			try
			{
				switch( method )
				{
					case CompressionMethod.Deflated:
						{
							decompressor = new ManagedDeflateDecompressor( false, enforceFormatIntegrity );
							byte[] decompressed;
							// endOfData true feeds the whole range as the final chunk. remaining,
							// the count of bytes past the compressed data, is not used, so those
							// bytes are dropped from the result.
							bool endOfData = true;
							int remaining = 0;
							int length = decompressor.Decompress( buffer, offset, count, ref endOfData, out decompressed, out remaining );
							// Trimmed as in Compress: a length of 500 with a 1024-byte array gives
							// a new 500-byte array.
							if( length < decompressed.Length )
							{
								byte[] trimmedBuffer = new byte[ length ];
								Buffer.BlockCopy( decompressed, 0, trimmedBuffer, 0, length );
								decompressed = trimmedBuffer;
							}
							return decompressed;
						}
					case CompressionMethod.Deflated64:
						{
							decompressor = new ManagedDeflate64Decompressor( false, enforceFormatIntegrity );
							byte[] decompressed;
							bool endOfData = true;
							int remaining = 0;
							int length = decompressor.Decompress( buffer, offset, count, ref endOfData, out decompressed, out remaining );
							if( length < decompressed.Length )
							{
								byte[] trimmedBuffer = new byte[ length ];
								Buffer.BlockCopy( decompressed, 0, trimmedBuffer, 0, length );
								decompressed = trimmedBuffer;
							}
							return decompressed;
						}
					case CompressionMethod.BWT:
						{
							decompressor = new ManagedBZip2Decompressor( '\u0001' );
							byte[] decompressed;
							bool endOfData = true;
							int remaining = 0;
							int length = decompressor.Decompress( buffer, offset, count, ref endOfData, out decompressed, out remaining );
							if( length < decompressed.Length )
							{
								byte[] trimmedBuffer = new byte[ length ];
								Buffer.BlockCopy( decompressed, 0, trimmedBuffer, 0, length );
								decompressed = trimmedBuffer;
							}
							return decompressed;
						}
					case CompressionMethod.BZip2:
						{
							decompressor = new ManagedBZip2Decompressor( '\0' );
							byte[] decompressed;
							bool endOfData = true;
							int remaining = 0;
							int length = decompressor.Decompress( buffer, offset, count, ref endOfData, out decompressed, out remaining );
							if( length < decompressed.Length )
							{
								byte[] trimmedBuffer = new byte[ length ];
								Buffer.BlockCopy( decompressed, 0, trimmedBuffer, 0, length );
								decompressed = trimmedBuffer;
							}
							return decompressed;
						}
					case CompressionMethod.PPMd:
						{
							// The input slice is read-only. The setup helper receives it before
							// decoding starts, and the stream overload then decodes from it into
							// memStreamOut.
							MemoryStream memStreamIn = new MemoryStream( buffer, offset, count, false );
							MemoryStream memStreamOut = new MemoryStream();

							ManagedPPMdDecompressor ppmdDecompressor = null;
							decompressor = ppmdDecompressor = CompressedStream.SetupPPMdDecompression( memStreamIn );
							try
							{
								bool endOfData = true;
								ppmdDecompressor.Decompress( memStreamIn, memStreamOut, ref endOfData );
								long length = memStreamOut.Length;
								// Same int limit as Compress. ToArray already has exactly the
								// decoded length, so no trimming is needed.
								if( length > 0x7fffffff )
								{
									throw new OverflowException( "decompressed size " + length.ToString() + " > int.MaxValue" );
								}

								return memStreamOut.ToArray();
							}
							finally
							{
								memStreamIn.Dispose();
								memStreamOut.Dispose();
							}
						}
					case CompressionMethod.LZMA:
						{
							// No header type or sizes are passed here, and the factory supplies
							// the decompressor.
							decompressor = DecompressorFactory.CreateLzmaDecompressor();
							byte[] decompressed;
							bool endOfData = true;
							int remaining = 0;
							int length = decompressor.Decompress( buffer, offset, count, ref endOfData, out decompressed, out remaining );
							if( length < decompressed.Length )
							{
								byte[] trimmedBuffer = new byte[ length ];
								Buffer.BlockCopy( decompressed, 0, trimmedBuffer, 0, length );
								decompressed = trimmedBuffer;
							}
							return decompressed;
						}
					case CompressionMethod.Stored:
						{
							// Always returns a new copy, never the caller's own array, even when
							// the range covers the whole buffer.
							byte[] decompressed = new byte[ count ];
							Array.Copy( buffer, offset, decompressed, 0, count );
							return decompressed;
						}
					default:
						{
							// This is a safeguard. Should never happen.
							throw new CompressionInternalException( "An attempt was made to use an unsupported compression method." );
						}
				}
			}
			finally
			{
				IDisposable disposable = decompressor as IDisposable;
				if( disposable != null )
				{
					disposable.Dispose();
				}
			}
		}

		#endregion
	}
}
