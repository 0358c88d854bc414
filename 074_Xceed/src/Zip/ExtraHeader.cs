/*
 * Base for zip extra fields. Each field carries a fixed signature, decodes its payload into an
 * ItemHeader with Read, and writes itself back with Write. Write returns the byte count written,
 * or 0 when it emits nothing.
 */
using System.IO;

namespace Xceed.Zip
{
  // This is the base abstract class for all supported extra headers used in the ZIP format.
  internal abstract class ExtraHeader
  {
    private short m_signature;

    /// <summary>
    /// Kept private, so every subclass must pass a signature.
    /// </summary>
    private ExtraHeader()
    {
    }

    protected ExtraHeader( short signature )
    {
      m_signature = signature;
    }

    public short Signature
    {
      get
      {
        return m_signature;
      }
    }

    public virtual bool Volatile
    {
      get
      {
        return false;
      }
    }

    public abstract ExtraHeader CreateInstance( ItemHeader header );

    public abstract bool Read( ItemHeader header, ItemHeader.TransientData transientData, byte[] data, int offset, int size, bool fromCentralHeader );

    public abstract short Write( ItemHeader header, ItemHeader.TransientData transientData, BinaryWriter writer, bool forCentralHeader );
  }
}
