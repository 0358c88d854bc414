/*
 * Extended channel data message (packet ID 95) made of the recipient channel, a data type code,
 * then a windowed slice of a byte buffer. It mirrors ChannelDataPayload, but it derives from
 * SSHPacketPayload, so it reads and writes the channel number itself.
 */
using System.IO;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class ChannelExtendedDataPayload : SSHPacketPayload, ISSHConnectionProtocolChannelWindowDataConsumer
	{
		public const byte PacketID = 95;

		public static class DataType
		{
			/// <summary>
			/// Type code for standard error output, carried in DataTypeCode.
			/// </summary>
			public const int SSH_EXTENDED_DATA_STDERR = 1;
		}

		public const int BaseSize = 13;
		public int RecipientChannel;
		public int DataTypeCode;
		public byte[] m_data;
		private int m_offset;
		private int m_count;

		public ChannelExtendedDataPayload()
		{
		}

		public override byte ID
		{
			get
			{
				return PacketID;
			}
		}

		protected override int DoGetCurrentSize()
		{
			uint size = 0;

			size += ( uint )4; // RecipientChannel
			size += ( uint )4; // DataType
			// Two 4-byte integers plus the string sized from m_count, so the total matches what
			// DoWrite emits.
			size += ( uint )SSHString.GetSize( m_data, m_count );


			return ( int )size;
		}

		protected override void DoRead( Stream stream, ref int count )
		{
			RecipientChannel = SSHUInt32.Read( stream, ref count );
			DataTypeCode = SSHUInt32.Read( stream, ref count );
			SSHString.Read( stream, ref m_data, ref count );

			SetDataWindow( 0, -1 );
		}

		protected override int DoWrite( Stream stream )
		{
			uint sizeWritten = 0;

			sizeWritten += ( uint )SSHUInt32.Write( RecipientChannel, stream );
			sizeWritten += ( uint )SSHUInt32.Write( DataTypeCode, stream );
			sizeWritten += ( uint )SSHString.Write( m_data, m_offset, m_count, stream );

			return ( int )sizeWritten;
		}

		public int GetPacketOverhead()
		{
			return BaseSize;
		}

		public int ComputeWindowDataConsumption()
		{
			return m_count;
		}

		public void SetDataWindow( int offset, int count )
		{
			// Unlike ChannelDataPayload, there is no stored start, so offset indexes m_data
			// directly. A negative count selects the whole buffer.
			if( count < 0 )
			{
				m_offset = 0;
				m_count = m_data.Length;
			}
			else
			{
				m_offset = offset;
				m_count = count;
			}
		}

		public byte[] Data
		{
			get
			{
				return m_data;
			}
			set
			{
				m_data = value;

				SetDataWindow( 0, -1 );
			}
		}
	}
}
