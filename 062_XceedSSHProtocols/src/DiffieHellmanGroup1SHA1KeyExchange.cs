/*
 * Diffie-Hellman group 1 key exchange, built like the group 14 class but with a shorter prime
 * table (32 int entries instead of 64). Each PerformKeyExchange call creates a new
 * DiffieHellmanKeyExchange. That object picks a new secret exponent from the connection's random
 * number generator and then runs the message exchange, the shared secret, the exchange hash and
 * the host signature check.
 */
using System;
using System.Security.Cryptography;
using Xceed.SSH.Core;
using Xceed.Utils.Numerics;

namespace Xceed.SSH.Protocols
{
	public class DiffieHellmanGroup1SHA1KeyExchange : ISSHKeyExchangeAlgorithm
	{
		public static readonly int[] SecondOakleyGroupPrimeNumber = new int[]
    {
      -1,-1,-921707870,560513588,-993631605,-2133058351,688016904,-1972908940,34324134,991140642,
      1363806329,-1909193507,-275441229,-851819749,808127085,-228649929,1340159341,1834074693,-460999306,1650360006,
      -196328727,-1506284181,201284790,-200886291,-298292229,1518968741,-1365302255,2085298150,1227384401,
      -320449663,-1,-1
    };
		public static readonly int[] SecondOakleyGroupGeneratorNumber = new int[] { 2 };

		~DiffieHellmanGroup1SHA1KeyExchange()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );
			// Finalization is suppressed after an explicit dispose, so Dispose(false) runs only
			// from the finalizer of an undisposed instance.
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool explicitDispose )
		{
		}

		public void PerformKeyExchange( ISSHTransportLayerProtocol transportLayerProtocol,
			SSHPacketIOManager packetIOManager,
      KeyExchangeInitializationPayload clientKeyExchangeInitialization,
      KeyExchangeInitializationPayload serverKeyExchangeInitialization,
			ISSHPublicKeyAlgorithm publicKeyAlgorithm,
			out byte[] sharedSecret,
			out byte[] exchangeHash,
			out byte[] exchangeHashSignature )
		{
			// Generate client public key
			DiffieHellmanKeyExchange diffieHellmanExchange;
			System.Security.Cryptography.RandomNumberGenerator randomNumberGenerator =  transportLayerProtocol.ConnectionManager.UtilityManager.RandomNumberGenerator;

			// Passing null for the subgroup order makes the constructor fall back to prime minus
			// 1.
			diffieHellmanExchange = new DiffieHellmanKeyExchange( SecondOakleyGroupPrimeNumber, SecondOakleyGroupGeneratorNumber, null, randomNumberGenerator );

			// Start exchanging keys and hashes
			diffieHellmanExchange.PerformKeyExchange( transportLayerProtocol, packetIOManager, clientKeyExchangeInitialization, serverKeyExchangeInitialization,
													  publicKeyAlgorithm, out sharedSecret, out exchangeHash, out exchangeHashSignature );
		}

		public HashAlgorithm CreateHashAlgorithm()
		{
			return new SHA1CryptoServiceProvider();
		}

		public override string ToString()
		{
			// Same name string that DefaultSSHKeyExchangeAlgorithmFactory maps to this class.
			return "diffie-hellman-group1-sha1";
		}
	}
}
