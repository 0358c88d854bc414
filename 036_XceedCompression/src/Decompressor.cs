/*
 * Abstract base for all decompressors; its constructor runs the license check, so every subclass
 * instance is verified.
 */
namespace Xceed.Compression
{
  public abstract class Decompressor
  {
    protected Decompressor()
    {
      Licenser.VerifyLicense();
    }

    /// <summary>
    /// Returns the number of bytes produced in decompressed; endOfData can be set by the
    /// implementation.
    /// </summary>
    public abstract int Decompress( byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining );
  }
}
