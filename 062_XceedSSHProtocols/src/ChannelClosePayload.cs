/*
 * Channel message with packet ID 97 that adds no fields to ChannelPayload.
 */
namespace Xceed.SSH.Protocols
{
	public class ChannelClosePayload : ChannelPayload
	{
		public const byte PacketID = 97;

		public ChannelClosePayload()
		{
		}

		public override byte ID
		{
			get { return PacketID; }
		}
	}
}
