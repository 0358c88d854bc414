/*
 * Decompresses LZMA data that arrives in chunks by running the SevenZip decoder on a long-running
 * background task. Each Decompress call writes its chunk into an input stream shared with that
 * task and blocks on an auto-reset event. It then drains, under the output stream's lock, whatever
 * the task has written. The first call with data creates the event, the streams, the decoder and
 * the task. A call with endOfData set signals end of input, waits for the task, reports bytes past
 * the LZMA data as remaining, and rethrows any task error on the caller's thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xceed.Compression.CompressionEngine.Managed;
using Xceed.Compression.LZMA;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
	public class ManagedLZMADecompressor : Decompressor, IManagedLzmaDecompressor, IDisposable
	{
		public ManagedLZMADecompressor()
			: this( -1, -1, LZMAHeaderType.Properties )
		{
		}

		public ManagedLZMADecompressor( LZMAHeaderType headerType )
			: this( -1, -1, headerType )
		{
		}

		public ManagedLZMADecompressor( long compressedSize, long uncompressedSize, LZMAHeaderType headerType )
		{
			Licenser.VerifyLicense( FeatureID.LZMA );

			this.m_compressedSize = compressedSize;
			this.m_uncompressedSize = uncompressedSize;
			this.m_headerType = headerType;
		}

		~ManagedLZMADecompressor()
		{
			this.Dispose( false );
		}

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			// m_signal is set only once Decompress has started the worker, so disposing an
			// instance that was never used does nothing.
			if( this.m_signal != null )
			{
				if( disposing )
				{
					this.m_inputStream.Dispose();
					this.m_outputStream.Dispose();

					( ( IDisposable )this.m_signal ).Dispose();
				}
				this.m_decoder = null;
				this.m_lzmaThread = null;
				GC.Collect( 2, GCCollectionMode.Forced );
				this.m_inputStream = null;
				this.m_outputStream = null;
				this.m_signal = null;
			}
		}

		public override int Decompress( byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining )
		{
			// An empty chunk returns nothing at once. The exception is a final call on a decoder
			// that is running and not yet finished, which must still go on to flush.
			if( ( count <= 0 ) && ( !endOfData || this.m_endOfData || this.m_signal == null ) )
			{
				decompressed = new byte[ 0 ];
				remaining = 0;
				return decompressed.Length;
			}

			try
			{
				if( this.m_signal == null )
				{
					this.m_signal = new AutoResetEvent( false );
					m_inputStream = new LZMAInputStream( this.m_signal );
					this.m_outputStream = new LZMAOutputStream( 0x00010000 );
					if( this.m_decoder == null )
					{
						this.m_decoder = new SevenZip.Compression.LZMA.Decoder();
					}
					this.m_lzmaThread = new Task( new Action( this.DecompressThread ), TaskCreationOptions.LongRunning );
					this.m_lzmaThread.Start();
				}

				// m_suppliedSize totals every byte handed in. At the end it is compared with what
				// the decoder read, to find trailing bytes.
				this.m_suppliedSize += ( ulong )count;
				this.m_inputStream.Write( buffer, offset, count, false );
				// Blocks until the event is set, either by the input stream it was handed to or by
				// DecompressThread when decoding stops.
				this.m_signal.WaitOne();
				if( endOfData )
				{
					this.m_inputStream.SignalEndOfData( false );
					// Waiting for the task puts all output and any m_exception in place before
					// they are read below.
					this.m_lzmaThread.Wait();
					this.m_lzmaThread = null;
					this.m_decoder = null;
				}
				if( this.m_exception != null )
				{
					throw new CompressionException( "LZMA exception. See the InnerException property for details.", this.m_exception );
				}

				// The worker writes to the output stream concurrently, so the copy and the clear
				// share its lock. Otherwise bytes written between ToArray and SetLength(0) would
				// be lost.
				lock( this.m_outputStream.SynchronizingObject )
				{
					decompressed = this.m_outputStream.ToArray();
					this.m_outputStream.SetLength( 0 );
				}

				endOfData = this.m_endOfData;
				if( this.m_endOfData )
				{
					// For example, 1000 bytes supplied and 990 read by the decoder give 10
					// remaining bytes after the LZMA data.
					ulong trailingCount = this.m_suppliedSize - ( ( ulong )this.m_inputStream.TotalReadCount );
					if( trailingCount > 0x7fffffff )
					{
						throw new OverflowException( "The remaining data after LZMA compressed data is " + trailingCount.ToString() + " bytes, which is larger than an 32-bit integer can take." );
					}
					remaining = ( int )trailingCount;
				}
				else
				{
					remaining = 0;
				}
				return decompressed.Length;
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

		private void DecompressThread()
		{
			try
			{
				byte[] buffer;
				ushort decoderPropertiesSize;
				// A Zip header is 4 bytes; bytes 2 and 3 give the size of the properties block
				// that follows. Other header types assume 5.
				if( this.m_headerType == LZMAHeaderType.Zip )
				{
					buffer = new byte[ 9 ];
					this.Read( this.m_inputStream, buffer, 0, 4 );
					decoderPropertiesSize = BitConverter.ToUInt16( buffer, 2 );
				}
				else
				{
					decoderPropertiesSize = 5;
				}

				if( ( this.m_headerType & LZMAHeaderType.Properties ) != 0 )
				{
					buffer = new byte[ ( int )decoderPropertiesSize ];
					this.Read( this.m_inputStream, buffer, 0, decoderPropertiesSize );
					this.m_decoder.SetDecoderProperties( buffer );
				}
				this.m_decoder.Code( this.m_inputStream, this.m_outputStream, this.m_compressedSize, this.m_uncompressedSize, null );
				this.m_endOfData = true;
			}
			catch( Exception exception )
			{
				this.m_exception = exception;
				this.m_endOfData = true;
			}
			finally
			{
				// Setting the event here releases a caller blocked in WaitOne once the task exits,
				// on success or failure.
				this.m_signal.Set();
			}
		}

		/// <summary>
		/// Creates the decoder early if needed, so properties can be applied before the first
		/// Decompress, which reuses this decoder rather than making a new one.
		/// </summary>
		public void SetLZMAProperties( byte[] properties )
		{
			if( properties == null )
			{
				throw new ArgumentNullException( "properties" );
			}
			if( this.m_decoder == null )
			{
				this.m_decoder = new SevenZip.Compression.LZMA.Decoder();
			}
			this.m_decoder.SetDecoderProperties( properties );
		}

		public LZMAHeaderType HeaderType
		{
			get
			{
				return this.m_headerType;
			}
			set
			{
				this.m_headerType = value;
			}
		}

		public long CompressedSize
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

		public long UncompressedSize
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

		/// <summary>
		/// Loops because a stream read can return fewer bytes than asked. Returns a short count if
		/// the stream ends first.
		/// </summary>
		private int Read( Stream stream, byte[] data, int offset, int length )
		{
			int totalRead = 0;
			while( totalRead < length )
			{
				int read = stream.Read( data, offset, length - totalRead );
				if( read <= 0 )
				{
					return totalRead;
				}
				offset += read;
				totalRead += read;
			}
			return totalRead;
		}

		private long m_compressedSize;
		private long m_uncompressedSize;
		private ulong m_suppliedSize;
		private LZMAHeaderType m_headerType;
		private SevenZip.Compression.LZMA.Decoder m_decoder;
		private AutoResetEvent m_signal;
		private LZMAInputStream m_inputStream;
		private LZMAOutputStream m_outputStream;
		private Task m_lzmaThread;
		/// <summary>
		/// Written by the worker task and read by the calling thread.
		/// </summary>
		private volatile bool m_endOfData;
		private volatile Exception m_exception;
	}
}
