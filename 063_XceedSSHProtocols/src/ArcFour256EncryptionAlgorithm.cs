/*
 * Selects a 256-bit ARCFOUR key, discards the first 1536 keystream bytes, and names it arcfour256.
 */
namespace Xceed.SSH.Protocols
{
  public class ArcFour256EncryptionAlgorithm : ArcFourEncryptionAlgorithmBase
  {
    public ArcFour256EncryptionAlgorithm() : base( 256, true )
    {
    }

    public override string ToString()
    {
      return "arcfour256";
    }
  }
}
