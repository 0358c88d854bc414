/*
 * Gives byte, 16-bit and 32-bit indexed access to a single uint array, so one buffer can hold
 * block bytes, MTF symbols or sort pointers. Smaller units are packed low-order first within each
 * word. For example, byte index 6 is bits 16..23 of word 1, and 16-bit index 3 is the upper half
 * of word 1. All widths share the same words, so a write at one width is visible through the
 * others.
 */
using System.Runtime.CompilerServices;

namespace Xceed.Compression.CompressionEngine.Managed
{
    internal class DataStream
    {
        #region Data Members

        private uint[] m_streamData;

        #endregion Data Members

        public DataStream(ref uint[] array)
        {
            // The array reference itself is stored, so writes here change the caller's array.
            m_streamData = array;
        }

        /// <summary>
        /// Reads the byte at an index
        /// </summary>
        /// <param name="iIndex">Byte index</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public byte ReadByte(int iIndex)
        {
            // The byte's position within its word, times 8, gives the shift. For example, index 5
            // gives word 1, shift 8.
            int iPosition = iIndex % 4;
            iPosition = iPosition << 3;
            return (byte)((m_streamData[iIndex >> 2] >> (iPosition)) & 0xFF);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ushort ReadUInt16(int iIndex)
        {
            // Even indices use the low half of word iIndex / 2 and odd indices use the high half.
            int iPosition = iIndex % 2;
            iPosition = iPosition << 4;
            return (ushort)((m_streamData[iIndex >> 1] >> (iPosition)) & 0xFFFF);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public uint ReadUInt32(int iIndex)
        {
            // Here the index is a word index, not a byte index.
            return m_streamData[iIndex];
        }

        /// <summary>
        /// Writes a byte at an index
        /// </summary>
        /// <param name="iIndex">Byte index</param>
        /// <param name="valueByte">Byte to write</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void WriteByte(int iIndex, byte valueByte)
        {
            // Only the addressed byte is replaced; the mask keeps the other three bytes of the
            // word.
            int iPosition = iIndex % 4;
            switch (iPosition)
            {
                case 0:
                    m_streamData[iIndex >> 2] = (m_streamData[iIndex >> 2] & 0xFFFFFF00) | valueByte;
                    break;
                case 1:
                    m_streamData[iIndex >> 2] = (m_streamData[iIndex >> 2] & 0xFFFF00FF) | (uint)(valueByte << 8);
                    break;
                case 2:
                    m_streamData[iIndex >> 2] = (m_streamData[iIndex >> 2] & 0xFF00FFFF) | (uint)(valueByte << 16);
                    break;
                default:
                    m_streamData[iIndex >> 2] = (m_streamData[iIndex >> 2] & 0x00FFFFFF) | (uint)(valueByte << 24);
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void WriteUInt16(int iIndex, ushort valueUInt16)
        {
            // Only the addressed half-word is replaced; the other half of the word is preserved.
            if (iIndex % 2 == 0)
            {
                m_streamData[iIndex >> 1] = (m_streamData[iIndex >> 1] & 0xFFFF0000) | valueUInt16;
            }
            else
            {
                m_streamData[iIndex >> 1] = (m_streamData[iIndex >> 1] & 0x0000FFFF) | (uint)(valueUInt16 << 16);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void WriteUInt32(int iIndex, uint valueUInt32)
        {
            m_streamData[iIndex] = valueUInt32;
        }
    }
}
