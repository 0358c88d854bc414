/*
 * Encrypts and decrypts byte buffers in place with a byte-by-byte stream cipher whose state is
 * three 32-bit keys derived from a password. Each instance is tied to one 12-byte header. The
 * reading constructor pulls the header from a stream, decrypts it and checks one byte against the
 * user seed. The writing constructor fills a random header, encrypts it and hands it back. Either
 * way, the keys are then positioned for the data that follows the header. Because every processed
 * byte advances the keys, Crypt or Decrypt calls must see the data in the same order and amounts
 * on both sides.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xceed.Utils.Streams;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
	internal class ZCrypt
	{
		/// <summary>
		/// A structure to keep the state of the encryption and decryption
		/// </summary>
		private struct zcryptStructure
		{
			/// <summary>
			/// The three cipher keys; InitializeKeys replaces them with a new array on each call.
			/// </summary>
			public uint[] Keys;
			public byte[] Header;
			public string Password;
			/// <summary>
			/// Only its two low bytes are used, as header bytes 10 and 11.
			/// </summary>
			public long UserSeed;
		};

#region static fields
		/// <summary>
		/// Size in bytes of the header that precedes the data.
		/// </summary>
		const ushort HeaderLength = 12;
#endregion

#region private fields
		
		/// <summary>
		/// Mutable struct held as a field, so the writes through this.m_zcrypt change the stored
		/// state in place.
		/// </summary>
		private zcryptStructure m_zcrypt;
		/// <summary>
		/// May be null, in which case InitializeKeys falls back to ASCII.
		/// </summary>
		private Encoding		m_passwordEncoding;
#endregion


#region contructors/destructors

		public ZCrypt( Stream stream, string password, Encoding passwordEncoding, long userSeed )
		{
			this.m_zcrypt.Password = password;
			this.m_zcrypt.UserSeed = userSeed;
			this.m_zcrypt.Header = new byte[HeaderLength];

			this.m_passwordEncoding = passwordEncoding;

			// Throws ZCryptException when the decrypted header does not match the seed.
			this.ReadHeader( stream );
		}
		
		public ZCrypt( string password, Encoding passwordEncoding, long userSeed, out byte[] header )
		{
			this.m_zcrypt.Password = password;
			this.m_zcrypt.UserSeed = userSeed;
			this.m_zcrypt.Header = new byte[HeaderLength];

			this.m_passwordEncoding = passwordEncoding;

			this.WriteHeader();

			// Passes out the same array the instance holds, already encrypted.
			header = this.m_zcrypt.Header;
		}

#endregion contructors/destructors

#region public methods

		public void Crypt( byte[] buffer, int offset, int count )
		{
			int endOffset = offset + count;

			for( int i = offset; i < endOffset; i++ )
			{
				// The keystream byte must be taken before UpdateKeys changes the keys, matching
				// the order Decrypt uses.
				byte cryptedByte = this.DecryptByte();

				//we pass an unencrypted byte to the Updatekeys method
				this.UpdateKeys( buffer[ i ] );
				
				//then crypt it
				buffer[ i ] = (byte)( cryptedByte ^ buffer[ i ] );
			}
		}

		public void Decrypt( byte[] buffer, int offset, int count )
		{
			int endOffset = offset + count;

			for( int i = offset; i < endOffset; i++ )
			{
				//decrypt, then pass the unencrypted byte to the Updatekeys method
				buffer[ i ] = (byte)( buffer[ i ] ^ this.DecryptByte() );
				// Keys advance on the plaintext byte, as in Crypt, so both sides stay in step.
				this.UpdateKeys( buffer[ i ] );
			}
		}
#endregion methods

#region private methods

		private void ReadHeader( Stream stream )
		{
			int cumread = 0;
			int toread = HeaderLength;
			int read;

			// Repeats reads until 12 bytes arrive or Read returns 0; a short stream leaves the
			// rest of the zero-initialized header in place and still goes on to decryption.
			do
			{
				read = stream.Read( this.m_zcrypt.Header, cumread, toread );

				cumread += read;
				toread -= read;

			} while( read > 0 && toread > 0 );

			//create the initial keys
			this.InitializeKeys();

			//decrypt the header
			this.Decrypt( this.m_zcrypt.Header, 0, HeaderLength );

			//check for plausibility of header
			if( this.m_zcrypt.Header[ 11 ] != ( ( this.m_zcrypt.UserSeed >> 8 ) & 0xFF ) )
			{
				// Only one header byte is compared, with bits 8 to 15 of UserSeed; for a seed of
				// 0x1234 it must decrypt to 0x12.
				throw new ZCryptException( "Invalid decryption Password" );
			}
		}

		private void WriteHeader()
		{
			// Random bytes fill the header before the seed bytes overwrite positions 10 and 11.
			this.RandomizeHeader();

			//create the initial keys
			this.InitializeKeys();

			//encrypt the header
			this.Crypt( this.m_zcrypt.Header, 0, HeaderLength );
		}

		private byte DecryptByte()
		{
			// The value is truncated to the low 16 bits of Keys[2], with bit 1 forced on. For the
			// initial Keys[2] of 0x34567890, Temp is 0x7892.
			ushort Temp = (ushort)( this.m_zcrypt.Keys[ 2 ] | 2 );

			// The product is computed as int and can wrap, but that does not change bits 8 to 15,
			// which are returned. For Temp 0x7892, 0x7892 * 0x7893 = 952740822, giving 0xAB.
			return (byte)( ( Temp * ( Temp ^ 1 ) ) >> 8 & 0xFF );
		}

		private void RandomizeHeader()
		{
			using( RandomNumberGenerator generator = RandomNumberGenerator.Create() )
			{
				generator.GetBytes( this.m_zcrypt.Header );
			}

			this.m_zcrypt.Header[ 10 ] = (byte)( this.m_zcrypt.UserSeed & 0xFF );
			this.m_zcrypt.Header[ 11 ] = (byte)( ( this.m_zcrypt.UserSeed >> 8 ) & 0xFF );
		}

		private void InitializeKeys()
		{
			// The password bytes, and so the keys, depend on the encoding; both sides must use the
			// same one.
			Encoding encoding = this.m_passwordEncoding ?? Encoding.ASCII;

			byte[] passwordBytes = encoding.GetBytes( this.m_zcrypt.Password );
			
			this.m_zcrypt.Keys = new uint[ 3 ];

			this.m_zcrypt.Keys[ 0 ] = 0x12345678;
			this.m_zcrypt.Keys[ 1 ] = 0x23456789;
			this.m_zcrypt.Keys[ 2 ] = 0x34567890;

			//the m_zcryptFast table is checked before the password updates the keys
			if( m_zcryptFast[ ( this.m_zcrypt.Keys[ 1 ] % 16 ) ] == 0 )
			{
				throw new ZCryptException( "Cannot initialize random encryption header" );
			}


			// Each password byte advances the keys in order, so an empty password leaves the
			// starting constants unchanged.
			for( int i = 0; i < passwordBytes.Length; i++ )
			{
				this.UpdateKeys( passwordBytes[ i ] );
			}

		}

		private void UpdateKeys( byte b )
		{
			//the b value must not be encrypted
			this.m_zcrypt.Keys[ 0 ] = ChecksumStream.UniqueCrc32( this.m_zcrypt.Keys[ 0 ], b );
			// uint arithmetic wraps modulo 2^32 here, because unchecked is the default.
			this.m_zcrypt.Keys[ 1 ] += ( this.m_zcrypt.Keys[ 0 ] & 0xFF );
			this.m_zcrypt.Keys[ 1 ] = this.m_zcrypt.Keys[ 1 ] * 0x08088405 + 1;

			// Only the top byte of the new Keys[1] feeds the third key.
			this.m_zcrypt.Keys[ 2 ] = ChecksumStream.UniqueCrc32( this.m_zcrypt.Keys[ 2 ], this.m_zcrypt.Keys[ 1 ] >> 24 );
		}

#endregion private methods

#region private fields

		/// <summary>
		/// A table checked when the keys are initialized, the table value
		/// is used as a boolean.
		/// </summary>
		static byte[] m_zcryptFast =
		{
			0xC9,0xF7,0x18,0x8F,0x8A,0x1E,0x5D,0x2A,0xF6,0x0C,0x69,0x19,0x3E,0x0B,0x2F,0xDB,
			0xDA,0x8F,0x2A,0xF8,0x8D,0x1D,0x6A,0x29,0xE1,0x0B,0x60,0x20,0x47,0x4E,0x2A,0xE7,
			0xE6,0xFA,0x5F,0xE6,0xBC,0x1B,0x5C,0x2C,0xE0,0x0C,0x69,0x23,0x3E,0x35,0x2B,0x9F,
			0xED,0xCC,0x2D,0xFB,0xFF,0x1E,0x5D,0x5E,0xEB,0x37,0x5C,0x5E,0x76,0x0B,0x19,0xD8,
			0xD9,0x8F,0x15,0xF4,0x8F,0x6F,0x65,0x1D,0xE0,0x08,0x6E,0x2E,0x7D,0x0B,0x19,0xA1,
			0x9D,0xD4,0x2B,0x8F,0x84,0x1A,0x1B,0x7B,0xEE,0x3F,0x70,0x2C,0x45,0x37,0x26,0xEB,
			0x9D,0xB7,0x1A,0xB4,0xFF,0x5D,0x2B,0x6E,0xAC,0x4F,0x24,0x5E,0x76,0x0B,0x19,0xD8,
			0xD9,0x8F,0x0A,0xFE,0xB9,0x1B,0x72,0x1D,0xED,0x08,0x1B,0x05,0x40,0x0B,0x60
		};
#endregion

	}
}
