using SslCipherAlgorithmType = System.Security.Authentication.CipherAlgorithmType;
using SslHashAlgorithmType = System.Security.Authentication.HashAlgorithmType;
using SslExchangeAlgorithmType = System.Security.Authentication.ExchangeAlgorithmType;

namespace Xceed.Ftp
{
	/// <summary>
	/// Represents the underlying security protocol parameters negociated between the client and the server when using FTPS/TLS.
	/// </summary>
	public struct SecurityOptions
	{
		/// <summary>
		/// Represents the absence of any security protocol parameters negociated between the client and the server.
		/// </summary>
		public static SecurityOptions None = new SecurityOptions( AuthenticationMethod.None, SslCipherAlgorithmType.None, 0, SslHashAlgorithmType.None, 0, SslExchangeAlgorithmType.None, 0 );

		// Algorithm identifiers that have no named member in the framework enumerations.
		private const int CalgRc5 = 0x660D;
		private const int CalgDesX = 0x6604;
		private const int CalgTripleDes112 = 0x6609;
		private const int CalgSkipjack = 0x660A;
		private const int CalgTek = 0x660B;
		private const int CalgCylinkMek = 0x660C;
		private const int CalgSeal = 0x6802;

		private const int CalgMd2 = 0x8001;
		private const int CalgMd4 = 0x8002;
		private const int CalgMac = 0x8005;
		private const int CalgHmac = 0x8009;
		private const int CalgReplaceOneWay = 0x800B;
		private const int CalgSha256 = 0x800C;
		private const int CalgSha384 = 0x800D;
		private const int CalgSha512 = 0x800E;

		private const int CalgDhStoreForward = 0xAA01;
		private const int CalgDhAgreedKey = 0xAA03;
		private const int CalgKea = 0xAA04;
		private const int CalgDhec = 0xAA05;
		private const int CalgDhecEphemeral = 0xAE06;
		private const int CalgEcmqv = 0xA001;

		/// <summary>
		/// Framework algorithm values are translated to this library's enums here, so values that
		/// are not recognized show up as Unknown rather than failing.
		/// </summary>
		internal SecurityOptions( AuthenticationMethod authenticationMethod, SslCipherAlgorithmType cipherAlgorithm, int cipherStrength, SslHashAlgorithmType hashAlgorithm, int hashStrength, SslExchangeAlgorithmType keyExchangeAlgorithm, int keyExchangeStrength )
			: this()
		{
			AuthenticationMethod = authenticationMethod;
			CipherAlgorithm = CipherAlgorithmTypeToXceed( cipherAlgorithm );
			CipherStrength = cipherStrength;
			HashAlgorithm = HashAlgorithmTypeToXceed( hashAlgorithm );
			HashStrength = hashStrength;
			KeyExchangeAlgorithm = ExchangeAlgorithmTypeToXceed( keyExchangeAlgorithm );
			KeyExchangeStrength = keyExchangeStrength;
		}

		private static Xceed.Ftp.HashAlgorithmType HashAlgorithmTypeToXceed( SslHashAlgorithmType hashAlgorithm )
		{
			switch( hashAlgorithm )
			{
				case SslHashAlgorithmType.None:
					return Xceed.Ftp.HashAlgorithmType.None;
				case (SslHashAlgorithmType)CalgMd2:
					return Xceed.Ftp.HashAlgorithmType.Md2;
				case (SslHashAlgorithmType)CalgMd4:
					return Xceed.Ftp.HashAlgorithmType.Md4;
				case SslHashAlgorithmType.Md5:
					return Xceed.Ftp.HashAlgorithmType.Md5;
				case SslHashAlgorithmType.Sha1:
					return Xceed.Ftp.HashAlgorithmType.Sha1;
				case (SslHashAlgorithmType)CalgSha256:
					return Xceed.Ftp.HashAlgorithmType.Sha256;
				case (SslHashAlgorithmType)CalgSha384:
					return Xceed.Ftp.HashAlgorithmType.Sha384;
				case (SslHashAlgorithmType)CalgSha512:
					return Xceed.Ftp.HashAlgorithmType.Sha512;
				case (SslHashAlgorithmType)CalgMac:
					return Xceed.Ftp.HashAlgorithmType.Mac;
				case (SslHashAlgorithmType)CalgHmac:
					return Xceed.Ftp.HashAlgorithmType.Hmac;
				case (SslHashAlgorithmType)CalgReplaceOneWay:
					return Xceed.Ftp.HashAlgorithmType.ReplaceOneWay;
				default:
					return Xceed.Ftp.HashAlgorithmType.Unknown;
			}
		}

		private static Xceed.Ftp.ExchangeAlgorithmType ExchangeAlgorithmTypeToXceed( SslExchangeAlgorithmType keyExchangeAlgorithm )
		{
			switch( keyExchangeAlgorithm )
			{
				case SslExchangeAlgorithmType.None:
					return Xceed.Ftp.ExchangeAlgorithmType.None;
				case SslExchangeAlgorithmType.RsaSign:
					return Xceed.Ftp.ExchangeAlgorithmType.RsaSign;
				case SslExchangeAlgorithmType.RsaKeyX:
					return Xceed.Ftp.ExchangeAlgorithmType.RsaKeyX;
				case (SslExchangeAlgorithmType)CalgDhStoreForward:
					return Xceed.Ftp.ExchangeAlgorithmType.DhStoreForward;
				case SslExchangeAlgorithmType.DiffieHellman:
					return Xceed.Ftp.ExchangeAlgorithmType.DhEphemeral;
				case (SslExchangeAlgorithmType)CalgDhAgreedKey:
					return Xceed.Ftp.ExchangeAlgorithmType.DhAgreedkey;
				case (SslExchangeAlgorithmType)CalgDhec:
					return Xceed.Ftp.ExchangeAlgorithmType.Dhec;
				case (SslExchangeAlgorithmType)CalgDhecEphemeral:
					return Xceed.Ftp.ExchangeAlgorithmType.DhecEphemeral;
				case (SslExchangeAlgorithmType)CalgEcmqv:
					return Xceed.Ftp.ExchangeAlgorithmType.Ecmqv;
				case (SslExchangeAlgorithmType)CalgKea:
					return Xceed.Ftp.ExchangeAlgorithmType.Kea;
				default:
					return Xceed.Ftp.ExchangeAlgorithmType.Unknown;
			}
		}

		private static Xceed.Ftp.CipherAlgorithmType CipherAlgorithmTypeToXceed( SslCipherAlgorithmType cipherAlgorithm )
		{
			switch( cipherAlgorithm )
			{
				// The framework's Null cipher and the absence of a cipher both report as None.
				case SslCipherAlgorithmType.Null:
				case SslCipherAlgorithmType.None:
					return Xceed.Ftp.CipherAlgorithmType.None;

				case SslCipherAlgorithmType.Rc2:
					return Xceed.Ftp.CipherAlgorithmType.Rc2;

				case SslCipherAlgorithmType.Rc4:
					return Xceed.Ftp.CipherAlgorithmType.Rc4;

				case (SslCipherAlgorithmType)CalgRc5:
					return Xceed.Ftp.CipherAlgorithmType.Rc5;

				case SslCipherAlgorithmType.Des:
					return Xceed.Ftp.CipherAlgorithmType.Des;

				case SslCipherAlgorithmType.TripleDes:
					return Xceed.Ftp.CipherAlgorithmType.TripleDes;

				case (SslCipherAlgorithmType)CalgDesX:
					return Xceed.Ftp.CipherAlgorithmType.DesX;

				case (SslCipherAlgorithmType)CalgTripleDes112:
					return Xceed.Ftp.CipherAlgorithmType.TripleDes112;

				case (SslCipherAlgorithmType)CalgSkipjack:
					return Xceed.Ftp.CipherAlgorithmType.Skipjack;

				case (SslCipherAlgorithmType)CalgTek:
					return Xceed.Ftp.CipherAlgorithmType.Tek;

				case (SslCipherAlgorithmType)CalgCylinkMek:
					return Xceed.Ftp.CipherAlgorithmType.CylinkMek;

				case SslCipherAlgorithmType.Aes:
					return Xceed.Ftp.CipherAlgorithmType.Aes;

				case SslCipherAlgorithmType.Aes128:
					return Xceed.Ftp.CipherAlgorithmType.Aes128;

				case SslCipherAlgorithmType.Aes192:
					return Xceed.Ftp.CipherAlgorithmType.Aes192;

				case SslCipherAlgorithmType.Aes256:
					return Xceed.Ftp.CipherAlgorithmType.Aes256;

				case (SslCipherAlgorithmType)CalgSeal:
					return Xceed.Ftp.CipherAlgorithmType.Seal;

				default:
					return Xceed.Ftp.CipherAlgorithmType.Unknown;
			}
		}



		/// <summary>
		/// Gets the authentication method used by the security protocol currently negociated between the client and the server. 
		/// </summary>
		public AuthenticationMethod AuthenticationMethod
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the cipher algorithm used by the security protocol currently negociated between the client and the server.
		/// </summary>
		public CipherAlgorithmType CipherAlgorithm
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the strength of the cipher algorithm used by the security protocol currently negociated between the client and the server.
		/// </summary>
		public int CipherStrength
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the hash algorithm used by the security protocol currently negociated between the client and the server.
		/// </summary>
		public HashAlgorithmType HashAlgorithm
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the strength of the hash algorithm used by the security protocol currently negociated between the client and the server.
		/// </summary>
		public int HashStrength
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the key exchange algorithm used by the security protocol currently negociated between the client and the server.
		/// </summary>
		public ExchangeAlgorithmType KeyExchangeAlgorithm
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the strength of the key exchange algorithm used by the security protocol currently negociated between the client and the server.
		/// </summary>
		public int KeyExchangeStrength
		{
			get;
			private set;
		}
	}
}
