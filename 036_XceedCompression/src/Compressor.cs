/*
 * Abstract base for all compressors; its constructor runs the license check, so every subclass
 * instance is verified when it is created.
 */
namespace Xceed.Compression
{
  public abstract class Compressor
  {
    protected Compressor()
    {
      Licenser.VerifyLicense();
    }

    /// <summary>
    /// Returns the number of compressed bytes produced; these are handed back through the
    /// compressed array.
    /// </summary>
    public abstract int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed );
  }
}
