/*
 * Carries channel data as a byte buffer plus a window (offset, count), and only that window is
 * sized, written and reported as window consumption. A received payload takes its whole buffer as
 * the window. SetData and SetDataWindow pick a slice of a caller's buffer to send.
 */
using System.IO;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
	public class ChannelDataPayload : ChannelDataPayloadBase
	{
		private byte[] m_data;
		private int m_offset;
		private int m_count;
		// Where the data given to SetData starts: SetDataWindow's offset counts from there.
		private int m_start;

		public ChannelDataPayload()
		{
		}

		protected override int DoGetCurrentSize()
		{
			uint size = 0;

			size += ( uint )base.DoGetCurrentSize();
			// Sizes only m_count bytes, so the total matches what DoWrite emits.
			size += ( uint )SSHString.GetSize( m_data, m_count );

			return ( int )size;
		}

		protected override void DoRead( Stream stream, ref int count )
		{
			base.DoRead( stream, ref count );

			SSHString.Read( stream, ref m_data, ref count );

			SetDataWindow( 0, -1 );
		}

		protected override int DoWrite( Stream stream )
		{
			uint sizeWritten = 0;

			sizeWritten += ( uint )base.DoWrite( stream );
			sizeWritten += ( uint )SSHString.Write( m_data, m_offset, m_count, stream );

			return ( int )sizeWritten;
		}

		public override int ComputeWindowDataConsumption()
		{
			return m_count;
		}

		public override void SetDataWindow( int offset, int count )
		{
			// A negative count selects the whole buffer and resets m_start to 0. Otherwise offset
			// counts from SetData's start: SetData(buf, 100, 50) then SetDataWindow(10, 20) writes
			// buf[110..129].
			if( count < 0 )
			{
				m_offset = m_start = 0;
				m_count = m_data.Length;
			}
			else
			{
				m_offset = m_start + offset;
				m_count = count;
			}
		}

		public void SetData( byte[] data, int offset, int count )
		{
			m_data = data;
			m_start = offset;

			SetDataWindow( 0, count );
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
