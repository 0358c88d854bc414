/*
 * Selects a 128-bit ARCFOUR key, discards the first 1536 keystream bytes, and names it arcfour128.
 */
namespace Xceed.SSH.Protocols
{
  public class ArcFour128EncryptionAlgorithm : ArcFourEncryptionAlgorithmBase
  {
    public ArcFour128EncryptionAlgorithm() : base( 128, true )
    {
    }

    public override string ToString()
    {
      return "arcfour128";
    }
  }
}
