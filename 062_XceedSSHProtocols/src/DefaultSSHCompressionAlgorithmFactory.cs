/*
 * Maps a negotiated compression name to an algorithm object. Only an exact ordinal match of "none"
 * is recognized, and any other name yields null.
 */
namespace Xceed.SSH.Protocols
{
  public class DefaultSSHCompressionAlgorithmFactory : ISSHCompressionAlgorithmFactory
  {
    public ISSHCompressionAlgorithm Create( string algorithmName )
    {
      ISSHCompressionAlgorithm returnValue = null;

      if( string.CompareOrdinal( algorithmName, "none" ) == 0 )
      {
        returnValue = new NoCompressionAlgorithm();
      }
      return returnValue;
    }
  }
}
