/*
 * Channel message with packet ID 96 that adds no fields to ChannelPayload.
 */
namespace Xceed.SSH.Protocols
{
  public class ChannelEofPayload : ChannelPayload
  {
    public const byte PacketID = 96;

    public ChannelEofPayload()
    {
    }

    public override byte ID
    {
      get { return PacketID; }
    }
  }
}
