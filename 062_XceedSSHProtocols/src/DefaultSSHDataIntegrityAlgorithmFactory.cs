/*
 * Maps a negotiated MAC name to a new data integrity algorithm object by exact, case-sensitive
 * ordinal comparison. So "hmac-sha1-96" never matches the "hmac-sha1" branch, and the order of the
 * branches does not matter.
 */
namespace Xceed.SSH.Protocols
{
  public class DefaultSSHDataIntegrityAlgorithmFactory : ISSHDataIntegrityAlgorithmFactory
  {
    public ISSHDataIntegrityAlgorithm Create( string algorithmName )
    {
      ISSHDataIntegrityAlgorithm returnValue = null;

      if( string.CompareOrdinal( algorithmName, "hmac-sha1" ) == 0 )
      {
        returnValue = new HMacSha1DataIntegrityAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "hmac-sha1-96" ) == 0 )
      {
        returnValue = new HMacSha196DataIntegrityAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "hmac-sha2-256" ) == 0 )
      {
        returnValue = new HMacSha2256DataIntegrityAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "hmac-sha2-256-96" ) == 0 )
      {
        returnValue = new HMacSha225696DataIntegrityAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "hmac-sha2-512" ) == 0 )
      {
        returnValue = new HMacSha2512DataIntegrityAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "hmac-md5" ) == 0 )
      {
        returnValue = new HMacMD5DataIntegrityAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "hmac-md5-96" ) == 0 )
      {
        returnValue = new HMacMD596DataIntegrityAlgorithm();
      }
      else if( string.CompareOrdinal( algorithmName, "none" ) == 0 )
      {
        // "none" gives an object rather than null, so disabled integrity stays distinct from an
        // unknown name.
        returnValue = new NoDataIntegrityAlgorithm();
      }
      // An unknown name falls through to null, and so does a null name, which CompareOrdinal ranks
      // below any string. The caller gets null, not an exception.
      return returnValue;
    }
  }
}
