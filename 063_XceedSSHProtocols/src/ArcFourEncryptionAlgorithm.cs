/*
 * Selects a 128-bit ARCFOUR key with no keystream discard and names it arcfour.
 */
namespace Xceed.SSH.Protocols
{
  public class ArcFourEncryptionAlgorithm : ArcFourEncryptionAlgorithmBase
  {
    public ArcFourEncryptionAlgorithm() : base( 128, false )
    {
    }

    public override string ToString()
    {
      return "arcfour";
    }
  }
}
