/*
 * Wraps another stream and passes each block through a ZCrypt context, encrypting on write and
 * decrypting on read, while position, length, seek, set-length and flush go straight to the inner
 * stream. The constructor picks the direction. When encrypting, ZCrypt hands back a header that
 * goes out before the first data block, or at dispose if forceWriteHeader is set. When decrypting,
 * ZCrypt is built from the inner stream itself. Disposal flushes and closes the inner stream
 * unless Transient is set, and afterwards every property and I/O method throws
 * ObjectDisposedException.
 */
using System;
using System.IO;
using System.Text;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
	public class ZCryptStream : System.IO.Stream
	{
		#region contructors/destructors

		private ZCryptStream()
		{
		}

		public ZCryptStream( System.IO.Stream inner, string password, long userSeed, bool encrypt )
			:
			this( inner, password, null, userSeed, encrypt, false )
		{
		}

		public ZCryptStream( System.IO.Stream inner, string password, System.Text.Encoding passwordEncoding, long userSeed, bool encrypt )
			:
			this( inner, password, passwordEncoding, userSeed, encrypt, false )
		{
		}

		/// <summary>
		/// m_header starts empty, and only the encrypting ZCrypt constructor replaces it through
		/// its out parameter. Write and Dispose test for a non-empty header, so a decrypting stream
		/// never writes one. A null passwordEncoding from the shorter overloads is passed on
		/// unchanged.
		/// </summary>
		public ZCryptStream( System.IO.Stream inner, string password, System.Text.Encoding passwordEncoding, long userSeed, bool encrypt, bool forceWriteHeader )
			: base()
		{
			if( inner == null )
			{
				throw new ArgumentNullException( "inner" );
			}

			if( password == null )
			{
				throw new ArgumentNullException( "password" );
			}

			if( password.Length == 0 )
			{
				throw new ArgumentException( "The password is an empty string.", "password" );
			}

			this.m_header = new byte[ 0 ];
			this.m_forceWriteHeader = forceWriteHeader;
			this.m_innerStream = inner;

			// crypt context stuff
			if( encrypt )
			{
				this.m_zcrypt = new ZCrypt( password, passwordEncoding, userSeed, out this.m_header );
			}
			else
			{
				this.m_zcrypt = new ZCrypt( inner, password, passwordEncoding, userSeed );
			}
		}

		~ZCryptStream()
		{
			this.Dispose( false );
		}

		#endregion contructors/destructors

		#region public methods

		public override bool CanRead
		{
			get
			{
				this.CheckIfDisposed();

				return this.m_innerStream.CanRead;
			}
		}

		public override bool CanSeek
		{
			get
			{
				this.CheckIfDisposed();

				return this.m_innerStream.CanSeek;
			}
		}

		public override bool CanWrite
		{
			get
			{
				this.CheckIfDisposed();

				return this.m_innerStream.CanWrite;
			}
		}

		public override long Length
		{
			get
			{
				this.CheckIfDisposed();

				return this.m_innerStream.Length;
			}
		}

		/// <summary>
		/// Position, Seek and SetLength act on the inner stream only; m_zcrypt is not involved in
		/// any of them.
		/// </summary>
		public override long Position
		{
			get
			{
				this.CheckIfDisposed();

				return this.m_innerStream.Position;
			}

			set
			{
				this.CheckIfDisposed();

				this.m_innerStream.Position = value;
			}
		}


		/// <summary>
		/// When true, Dispose leaves the inner stream open for the caller to keep using.
		/// </summary>
		public bool Transient
		{
			get
			{
				this.CheckIfDisposed();
				return this.m_transient;
			}

			set
			{
				this.CheckIfDisposed();
				this.m_transient = value;
			}
		}

		public override void Flush()
		{
			this.CheckIfDisposed();

			this.m_innerStream.Flush();
		}


		public override long Seek( long offset, System.IO.SeekOrigin origin )
		{
			this.CheckIfDisposed();

			return this.m_innerStream.Seek( offset, origin );
		}

		public override void SetLength( long value )
		{
			this.CheckIfDisposed();

			this.m_innerStream.SetLength( value );
		}

		public override int Read( byte[] buffer, int offset, int count )
		{
			this.CheckIfDisposed();

			if( !CanRead )
			{
				throw new NotSupportedException( "The stream does not support reading." );
			}

			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}

			if( offset < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset cannot be less than zero." );
			}

			if( count < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count cannot be less than zero." );
			}

			if( count > ( buffer.Length - offset ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count exceeds the buffer's remaining length after offset." );
			}

			// Decryption happens in place in the caller's buffer and covers only the bytes
			// actually read. A zero-byte read, as at end of stream, skips Decrypt entirely.
			int read = this.m_innerStream.Read( buffer, offset, count );

			if( read != 0 )
			{
				this.m_zcrypt.Decrypt( buffer, offset, read );
			}

			return read;
		}

		public override void Write( byte[] buffer, int offset, int count )
		{
			this.CheckIfDisposed();

			if( !CanWrite )
			{
				throw new NotSupportedException( "The stream does not support writing." );
			}

			if( buffer == null )
			{
				throw new ArgumentNullException( "buffer" );
			}

			if( offset < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset cannot be less than zero." );
			}

			if( count < 0 )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count cannot be less than zero." );
			}

			if( count > ( buffer.Length - offset ) )
			{
				ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count exceeds the buffer's remaining length after offset." );
			}

			// Write the header on first write so that we are sure that
			// a reader will be able to determin if the stream is encrypted or
			// not.
			//
			if( !this.m_headerWritten && this.m_header.Length != 0 )
			{
				m_innerStream.Write( this.m_header, 0, this.m_header.Length );
				this.m_headerWritten = true;
			}

			// The data is copied to a fresh array before Crypt so the caller's buffer stays
			// unchanged. For example, offset 4 and count 10 copy buffer[4..13] into cipher[0..9],
			// which is then encrypted and written.
			byte[] cipher = new byte[ count ];
			Buffer.BlockCopy( buffer, offset, cipher, 0, count );
			this.m_zcrypt.Crypt( cipher, 0, count );
			this.m_innerStream.Write( cipher, 0, count );
		}


		#endregion public methods

		#region IDisposable implementation

		/// <summary>
		/// The body runs once, guarded by m_disposed. From the finalizer (disposing false) it only
		/// clears the inner stream reference, without writing, flushing or closing anything.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( !this.m_disposed )
			{
				if( disposing )
				{
					// Make sure that even when the user has not
					// writted a single byte in the stream and it is
					// required for a reader to know if the stream is
					// encrypted or not that we write the header on disposing
					// the stream at the latest.

					try
					{
						// This covers an encrypting stream that never received a Write. With
						// forceWriteHeader set, the output still carries the header even though it
						// holds no data.
						if( this.m_forceWriteHeader && ( !this.m_headerWritten && this.m_header.Length != 0 ) )
						{
							m_innerStream.Write( this.m_header, 0, this.m_header.Length );
							this.m_headerWritten = true;
						}

						this.Flush();
					}
					catch
					{
						// Safe to catch since we are being disposed and worse case
						// the header was just not written down.
					}

					// A failed header write or flush has already been swallowed above, so the
					// inner stream is still closed here.
					if( !this.m_transient )
					{
						// If the stream is transient, the inner stream
						// must not be disposed
						((IDisposable)this.m_innerStream).Dispose();
					}
				}

				this.m_innerStream = null;
				this.m_disposed = true;
			}
		}

		/// <summary>
		/// Called first by every property and I/O method so that no use after disposal reaches the
		/// null inner stream.
		/// </summary>
		private void CheckIfDisposed()
		{
			if( this.m_disposed )
			{
				throw new ObjectDisposedException( "ZCryptStream", "Cannot access a stream once it has been closed." );
			}
		}

		#endregion

		#region private fields

		private bool m_disposed;
		private System.IO.Stream m_innerStream;
		private ZCrypt m_zcrypt;
		private bool m_transient;
		/// <summary>
		/// Holds the header bytes produced when encrypting; it stays an empty array for decryption.
		/// </summary>
		private byte[] m_header;
		private bool m_forceWriteHeader = false;
		/// <summary>
		/// Ensures the header is written at most once, whether by the first Write or by Dispose.
		/// </summary>
		private bool m_headerWritten = false;

		#endregion
	}
}
