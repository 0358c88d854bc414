/*
 * Lets one uint array be read and written as bytes or as 16-bit words, packed low lane first: byte
 * i lives in element i/4 at bit 8×(i%4), and word i in element i/2 at bit 16×(i%2). The compressor
 * uses it for the input block, the MTF symbols and the output bytes. Every write masks only its
 * own lane and keeps the neighbouring lanes, and every index addresses the shared array directly.
 */
using System.Runtime.CompilerServices;

namespace Xceed.Compression.CompressionEngine.Managed
{
    internal class DataStream
    {
        uint[] m_streamData;
        public DataStream(ref uint[] array)
        {
            m_streamData = array;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte ReadByte(int iIndex)
        {
            // sizeof(byte) × 4 is 4, so e.g. index 6 reads element 1 shifted right by 16.
            int tmp = (iIndex % (sizeof(byte) * 4));
            tmp <<= 3;

            return (byte)(m_streamData[iIndex >> 2] >> tmp);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ushort ReadUInt16(int iIndex)
        {
            // E.g. index 5 reads element 2 shifted right by 16.
            int tmp = (iIndex % 2);
            tmp <<= 4;

            return (ushort)(m_streamData[iIndex >> 1] >> tmp);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public uint ReadUInt32(int iIndex)
        {
            return m_streamData[iIndex];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void WriteByte(int iIndex, byte valueByte)
        {
            // Each case clears only the target byte lane before ORing in the value.
            switch( ( iIndex % 4 ) )
            {
                case 0:
                    m_streamData[iIndex >> 2] = (m_streamData[iIndex >> 2] & 0xffffff00) | valueByte;
                    break;
                case 1:
                    m_streamData[iIndex >> 2] = (m_streamData[iIndex >> 2] & 0xffff00ff) | ((uint)valueByte << 8);
                    break;
                case 2:
                    m_streamData[iIndex >> 2] = (m_streamData[iIndex >> 2] & 0xff00ffff) | ((uint)valueByte << 16);
                    break;
                case 3:
                    m_streamData[iIndex >> 2] = ( m_streamData[iIndex >> 2] & 0x00ffffff ) | ((uint)valueByte << 24);
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void WriteUInt16(int iIndex, ushort valueUInt16)
        {
            // An even index fills the low half of the element and an odd index the high half.
            if (iIndex % 2 == 0)
            {
                m_streamData[iIndex >> 1] = (m_streamData[iIndex >> 1] & 0xffff0000) | valueUInt16;
            }
            else
            {
                m_streamData[iIndex >> 1] = (m_streamData[iIndex >> 1] & 0x0000ffff) | ((uint)valueUInt16 << 16);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void WriteUInt32(int iIndex, uint valueUInt32)
        {
			m_streamData[iIndex] = valueUInt32;
        }
    }
}
