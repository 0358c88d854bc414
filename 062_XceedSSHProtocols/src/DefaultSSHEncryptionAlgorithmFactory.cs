/*
 * Maps a negotiated cipher name to a new encryption algorithm object. Each name is compared
 * exactly and case-sensitively, so "arcfour" does not match "arcfour128" or "arcfour256", and
 * reordering the branches cannot change the result. A name outside the twelve listed returns null.
 */
namespace Xceed.SSH.Protocols
{
	public class DefaultSSHEncryptionAlgorithmFactory : ISSHEncryptionAlgorithmFactory
	{
		public ISSHEncryptionAlgorithm Create( string algorithmName )
		{
			ISSHEncryptionAlgorithm returnValue = null;

			if( string.CompareOrdinal( algorithmName, "aes128-cbc" ) == 0 )
			{
				returnValue = new Aes128CbcEncryptionAlgorithm();
			}
			else if( string.CompareOrdinal( algorithmName, "aes256-cbc" ) == 0 )
			{
				returnValue = new Aes256CbcEncryptionAlgorithm();
			}
			else if( string.CompareOrdinal( algorithmName, "aes192-cbc" ) == 0 )
			{
				returnValue = new Aes192CbcEncryptionAlgorithm();
			}
			else if( string.CompareOrdinal( algorithmName, "aes128-ctr" ) == 0 )
			{
				returnValue = new Aes128CtrEncryptionAlgorithm();
			}
			else if( string.CompareOrdinal( algorithmName, "aes256-ctr" ) == 0 )
			{
				returnValue = new Aes256CtrEncryptionAlgorithm();
			}
			else if( string.CompareOrdinal( algorithmName, "aes192-ctr" ) == 0 )
			{
				returnValue = new Aes192CtrEncryptionAlgorithm();
			}
			else if( string.CompareOrdinal( algorithmName, "3des-cbc" ) == 0 )
			{
				returnValue = new TripleDesCbcEncryptionAlgorithm();
			}
			else if( string.CompareOrdinal( algorithmName, "3des-ctr" ) == 0 )
			{
				returnValue = new TripleDesCtrEncryptionAlgorithm();
			}
            else if (string.CompareOrdinal(algorithmName, "arcfour256") == 0)
			{
                returnValue = new ArcFour256EncryptionAlgorithm();
            }
            else if ( string.CompareOrdinal(algorithmName, "arcfour128") == 0 )
            {
                returnValue = new ArcFour128EncryptionAlgorithm();
            }     
            else if ( string.CompareOrdinal(algorithmName, "arcfour") == 0 )
            {
                returnValue = new ArcFourEncryptionAlgorithm();
            }     
            else if( string.CompareOrdinal( algorithmName, "none" ) == 0 )
			{
				// "none" yields an object, so an unencrypted choice stays distinct from the null
				// returned for an unknown name.
				returnValue = new NoEncryptionAlgorithm();
			}
			// A null name also returns null, since CompareOrdinal ranks null below every string
			// and no branch matches.
			return returnValue;
		}
	}
}
