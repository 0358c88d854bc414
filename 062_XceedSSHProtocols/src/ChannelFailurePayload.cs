using System.IO;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// Body is only the recipient channel. Every override just delegates to ChannelPayload, so
  /// DoGetCurrentSize returns 4 and DoWrite writes the same 4 bytes.
  /// </summary>
  public class ChannelFailurePayload : ChannelPayload
  {
    public const byte PacketID = 100;

    public ChannelFailurePayload()
    {
    }

    public override byte ID
    {
      get { return PacketID; }
    }

    protected override int DoGetCurrentSize()
    {
      uint size = 0;

      size += ( uint )base.DoGetCurrentSize();

      return ( int )size;
    }

    protected override void DoRead( Stream stream, ref int count )
    {
      // Many derived classes add nothing to the baseclass ChannelPayload.
      base.DoRead( stream, ref count );
    }

    protected override int DoWrite( Stream stream )
    {
      // Many derived classes add nothing to the baseclass ChannelPayload.
      uint sizeToWrite = 0;

      sizeToWrite += ( uint )base.DoWrite( stream );

      return ( int )sizeToWrite;
    }
  }
}
