/*
 * Base for compressors: construction verifies the license, and Compress returns compressed output.
 */
namespace Xceed.Compression
{
  public abstract class Compressor
  {
    protected Compressor()
    {
      Licenser.VerifyLicense();
    }

    public abstract int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed );
  }
}
