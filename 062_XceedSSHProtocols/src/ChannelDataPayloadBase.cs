/*
 * Abstract base for channel data messages (packet ID 94) that report how many window bytes they
 * consume and let a sender choose which slice of their data goes out.
 */
namespace Xceed.SSH.Protocols
{
  public abstract class ChannelDataPayloadBase : ChannelPayload, ISSHConnectionProtocolChannelWindowDataConsumer
  {
    public const byte PacketID = 94;
    public const int BaseSize = 9;

    public ChannelDataPayloadBase()
    {
    }

    public override byte ID
    {
      get { return PacketID; }
    }

    public virtual int GetPacketOverhead()
    {
      return BaseSize;
    }

    public abstract int ComputeWindowDataConsumption();

    public abstract void SetDataWindow( int offset, int count );
  }
}
