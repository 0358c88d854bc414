/*
 * Base for channel messages that carry a recipient channel number. It sizes, reads and writes that
 * 4-byte field, and derived payloads call these base methods before handling their own fields.
 */
using System.IO;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
	public abstract class ChannelPayload : SSHPacketPayload
	{
		public int RecipientChannel;

		public static class Constants
		{
			public const byte SSH_MSG_CHANNEL_DATA = 94;
		}

		public ChannelPayload()
		{
		}

		protected override int DoGetCurrentSize()
		{
			uint size = 0;

			size += ( uint )4; // RecipientChannel

			return ( int )size;
		}

		protected override void DoRead( Stream stream, ref int count )
		{
			RecipientChannel = SSHUInt32.Read( stream, ref count );
		}

		protected override int DoWrite( Stream stream )
		{
			uint sizeToWrite = 0;

			sizeToWrite += ( uint )SSHUInt32.Write( RecipientChannel, stream );

			return ( int )sizeToWrite;
		}
	}
}
