using System.IO;
using System.Security.Cryptography;
using Xceed.SSH.Core;
using Xceed.Utils.Numerics;

namespace Xceed.SSH.Protocols
{
	/// <summary>
	/// Runs one Diffie-Hellman exchange with a secret picked in the constructor; reusing an
	/// instance reuses that secret.
	/// </summary>
	public class DiffieHellmanKeyExchange
	{
		#region Private Members

		private BigInteger m_safePrimeNumber;
		private BigInteger m_subGroupGenerator;
		private BigInteger m_subGroupOrder;
		private BigInteger m_secretNumber;
		private RandomNumberGenerator m_random;

		#endregion Private Members

		public DiffieHellmanKeyExchange( int[] safePrimeNumber, int[] subGroupGenerator, int[] subGroupOrder, RandomNumberGenerator random )
		{
			m_safePrimeNumber = new BigInteger( safePrimeNumber );

			m_subGroupGenerator = new BigInteger( subGroupGenerator );

			if( !object.ReferenceEquals( m_subGroupOrder, null ) )
			{
				m_subGroupOrder = new BigInteger( subGroupOrder );
			}
			else
			{
				m_subGroupOrder = m_safePrimeNumber - 1;
			}

			m_random = random;
			byte[] bytes = m_subGroupOrder.getBytes();

			GetRandomPositiveNumber( bytes, random );

			m_subGroupOrder.bitCount();

			m_secretNumber = new BigInteger();

			BigInteger halfOfSubGroupOrder = m_subGroupOrder / 2;
			// The secret x is drawn with as many bits as order/2 and redrawn until 2 <= x <
			// order/2. Example: order 22 gives half 11 (4 bits), so draws of 0..15 keep only
			// 2..10.
			do
			{
				int numberOfBits = halfOfSubGroupOrder.bitCount();
				m_secretNumber.genRandomBits( numberOfBits, random );
			} while( m_secretNumber < 2 || m_secretNumber >= halfOfSubGroupOrder );
		}

		#region Accessors
		public byte[] Prime
		{
			get
			{
				return m_safePrimeNumber.getBytes();
			}
		}

		public byte[] GetPrime( bool insertLeadingZeroes )
		{
			return m_safePrimeNumber.getBytes( insertLeadingZeroes );
		}

		public byte[] SubGroupOrder
		{
			get
			{
				return m_subGroupOrder.getBytes();
			}
		}

		public byte[] GetSubGroupOrder( bool insertLeadingZeroes )
		{
			return m_subGroupOrder.getBytes( insertLeadingZeroes );
		}

		public byte[] Generator
		{
			get
			{
				return m_subGroupGenerator.getBytes();
			}
		}

		public byte[] GetGenerator( bool insertLeadingZeroes )
		{
			return m_subGroupGenerator.getBytes( insertLeadingZeroes );
		}
		#endregion Accessors

		public void PerformKeyExchange( ISSHTransportLayerProtocol transportLayerProtocol, SSHPacketIOManager packetIOManager,
            KeyExchangeInitializationPayload clientKeyExchangeInitialization, KeyExchangeInitializationPayload serverKeyExchangeInitialization, 
            ISSHPublicKeyAlgorithm publicKeyAlgorithm, out byte[] sharedSecret, out byte[] exchangeHash, out byte[] exchangeHashSignature )
		{
			// Send clients exchange key
			DiffieHellmanKeyExchangeInitializationPayload initializationPayload = new DiffieHellmanKeyExchangeInitializationPayload();
			// The same E bytes are written into the exchange hash below, so they must not be
			// recomputed.
			initializationPayload.E = CalculatePublicKey();
			packetIOManager.SendPayload( initializationPayload );

			// Receive servers exchange key and host key
			DiffieHellmanKeyExchangeReplyPayload replyPayload = packetIOManager.ReceivePayload<DiffieHellmanKeyExchangeReplyPayload>();

			// Verification that F is within valid range
			// We use BigInteger as it does not have any limitation on the number of bits and gives correct results when comparing
			// at the cost of performance. This is not an issue as this operation is not run frequently in this code.
			BigInteger f = new BigInteger( replyPayload.F );
			// f is rejected below 1 or above prime − 1 before it is used in modPow.
			if( f < 1 )
				throw new SSHKeyExchangeException( "DiffieHellmanKeyExchange received a public key {0} that is < 1. This is invalid.", f );

			if( f > new BigInteger( this.SubGroupOrder ) )
				throw new SSHKeyExchangeException( "DiffieHellmanKeyExchange received a public key {0} that is > 'large safe prime - 1'. This is invalid.", f );

			// Make sure host key is valid
			transportLayerProtocol.HostKeyReceived( publicKeyAlgorithm, replyPayload.ServerPublicHostKey );

			// Calculate shared secret
			sharedSecret = this.CalculateSharedSecret( replyPayload.F );

			// Calculate an exchange hash, with the hash of the key exchange method: both groups are -sha1
			// (RFC 4253 section 8), whatever hash the host key signs with.
			using( HashAlgorithm hash = new SHA1CryptoServiceProvider() )
			{
				// Stream.Null only feeds the hash. The field order V_C, V_S, I_C, I_S, K_S, e, f,
				// K must match the server's, or the signature check below fails.
				using( CryptoStream stream = new CryptoStream( Stream.Null, hash, CryptoStreamMode.Write ) )
				{
					// The V_C value was exchanged by writing the SSH identification string line.
					// This value has already been computed and must be written out using SSHString format.
					byte[] idString = transportLayerProtocol.ClientSSHIdentificationString.GetRawIDString( false );
					SSHString.Write( idString, stream );

					// The V_S value was exchanged by reading the SSH identification string line.
					// This value has already been computed and must be written out using SSHString format.
					idString = transportLayerProtocol.ServerSSHIdentificationString.GetRawIDString( false );
					SSHString.Write( idString, stream );

					// The I_C value is the payload of the client's
					// SSH_MSG_KEXINIT
					SSHString.Write( clientKeyExchangeInitialization.RawData, stream );

					// The I_S value is the payload of the server's
					// SSH_MSG_KEXINIT
					SSHString.Write( serverKeyExchangeInitialization.RawData, stream );

					// K_S is the host key.
					// write SSHString
					SSHString.Write( replyPayload.ServerPublicHostKey, stream );

					// e is the client's value, a positive integer.
					// write SSHMPInt
					SSHMPInt.Write( initializationPayload.E, stream );

					// f is the server's value, a positive integer.
					// write SSHMPInt
					SSHMPInt.Write( replyPayload.F, stream );

					// K is the shared secret,
					// write SSHMPInt
					SSHMPInt.Write( sharedSecret, stream );
				}

				// Read after the CryptoStream is disposed, which finishes the hash; the value is
				// not available before that.
				exchangeHash = hash.Hash;
			}

			// Create the hash signature
			SshPublicKeyPayload hostPublicKey = publicKeyAlgorithm.CreatePublicKeyPayload();
			hostPublicKey.ReadPayload( replyPayload.ServerPublicHostKey );

			using( AsymmetricAlgorithm key = publicKeyAlgorithm.CreatePublicKey( hostPublicKey ) )
			{
				AsymmetricSignatureDeformatter verifier = publicKeyAlgorithm.CreateSignatureVerifier( key );
				SshSignaturePayload signature = publicKeyAlgorithm.CreateSignaturePayload();
				signature.ReadPayload( replyPayload.Signature );

				// Start by hashing the exchange hash
				using( HashAlgorithm hashAlgorithm = publicKeyAlgorithm.CreateHashAlgorithm() )
				{
					// The exchange hash is hashed again with the host key algorithm's own hash,
					// since the verifier takes a digest.
					byte[] hashedContent = hashAlgorithm.ComputeHash( exchangeHash );
					bool correctDSASignature = verifier.VerifySignature( hashedContent, signature.Signature );

					// A mismatch ends the exchange with an exception; no signature is output.
					if( !correctDSASignature )
						throw new SSHInvalidSignatureException( "The signature of the exchange hash received does not match our own signature" );
				}

				// Output the signature
				exchangeHashSignature = replyPayload.Signature;
			}
		}

		#region Methods

		/// <summary>
		/// Returns 32 random bytes, each capped at the byte of maxValue at the same index, so
		/// maxValue needs at least 32 bytes. Example: random 0xC3 against 0x7F gives 0x7F.
		/// </summary>
		public static byte[] GetRandomPositiveNumber( byte[] maxValue, RandomNumberGenerator random )
		{
			byte[] bytes = new byte[32];
			random.GetBytes( bytes );
			int byteCount = bytes.Length;
			for( int i = 0; i < byteCount; i++ )
			{
				if( bytes[ i ] >= maxValue[ i ] )
				{
					bytes[ i ] = maxValue[ i ];
				}
			}

			return bytes;
		}

		public byte[] CalculatePublicKey()
		{
			// e = g^x mod p. Example: g 2, x 6, p 23 gives 64 mod 23 = 18.
			BigInteger subGroupGeneratorPowSecretNumberModPrime = m_subGroupGenerator.modPow( m_secretNumber, m_safePrimeNumber );
			byte[] bytes = subGroupGeneratorPowSecretNumberModPrime.getBytes();
			return bytes;
		}

		public byte[] CalculateSharedSecret( byte[] remotePublicKey )
		{
			BigInteger remoteKeyAsBigInteger = new BigInteger( remotePublicKey );
			// K = f^x mod p. Example with p 23 and x 6: a server secret of 5 gives f 9, and 9^6
			// mod 23 = 3, the same value as 18^5 mod 23 on the server side.
			BigInteger sharedSecret = remoteKeyAsBigInteger.modPow( m_secretNumber, m_safePrimeNumber );
			byte[] sharedSecretAsByteArray = sharedSecret.getBytes();
			return sharedSecretAsByteArray;
		}

		#endregion
	}
}
