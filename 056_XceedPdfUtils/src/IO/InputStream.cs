/*
 * Reads bytes and big-endian 16- and 32-bit integers from a byte array through one cursor that
 * every read advances. Reads that run past the end return zero or zero-filled results instead of
 * failing.
 */
namespace Xceed.Pdf.Utils.IO
{
	public class InputStream
	{
		public InputStream()
			: this(null)
		{ }
		public InputStream(byte[] buffer)
		{
			_buffer = buffer;
			_position = 0;
		}

		public byte[] Buffer
		{
			get { return _buffer; }
			set { _buffer = value; }
		}
		public int Size
		{
			get { return _buffer.Length; }
		}
		public int Position
		{
			get { return _position; }
			set { _position = value; }
		}
		public bool AtStart
		{
			get
			{
				if (_position == 0)
					return true;

				return false;
			}
		}
		public bool AtEnd
		{
			get
			{
				if (_position >= _buffer.Length)
					return true;

				return false;
			}
		}

		public void ToStart()
		{
			_position = 0;
		}
		public void ToEnd()
		{
			_position = _buffer.Length;
		}

		/// <summary>
		/// Returns 0 at the end, the same value as a real zero byte, so callers that must tell them
		/// apart check AtEnd.
		/// </summary>
		public byte Read()
		{
			if (_position >= _buffer.Length)
				return 0;

			return _buffer[_position++];
		}
		/// <summary>
		/// Always returns an array of the requested size; with 3 bytes left and size 5, it copies 3
		/// and leaves the last 2 as zero.
		/// </summary>
		public byte[] Read(int size)
		{
			byte[] readBuffer = new byte[size];
			int length = _buffer.Length - _position;

			if (length > size)
				length = size;

			for (int i = 0; i < length; i++)
			{
				readBuffer[i] = _buffer[_position];
				_position++;
			}

			return readBuffer;
		}
		public void Read(byte[] buffer)
		{
			Read(buffer, 0, buffer.Length);
		}
		public void Read(byte[] buffer, int size)
		{
			Read(buffer, 0, size);
		}
		public void Read(byte[] buffer, int offset, int size)
		{
			int i;
			int writePosition = offset;
			int length = buffer.Length;

			int remain = _buffer.Length - _position;

			// length is an end index in the target, the least of buffer.Length, offset plus bytes
			// remaining, and offset plus size; with target length 10, offset 2, size 5 and 3 bytes
			// left, it copies into indices 2 to 4.
			if (length > (offset + remain))
				length = offset + remain;

			if (length > (offset + size))
				length = offset + size;

			for (i = writePosition; i < length; i++)
			{
				buffer[writePosition] = _buffer[_position];
				_position++;
				writePosition++;
			}
		}

		/// <summary>
		/// Bytes 0x12 0x34 give 0x1234; with fewer than two bytes left it returns 0 without moving
		/// the cursor.
		/// </summary>
		public ushort ReadUnsignedShort()
		{
			if ((_position + 2) > _buffer.Length)
				return 0;

			int temp = _buffer[_position++] << 8;
			int hight = _buffer[_position++];
			return (ushort)(temp | hight);
		}
		/// <summary>
		/// The cast keeps the low 16 bits, so 0xFF 0xFE reads as -2.
		/// </summary>
		public short ReadShort()
		{
			if ((_position + 2) > _buffer.Length)
				return 0;

			int temp = _buffer[_position++] << 8;
			int hight = _buffer[_position++];
			return (short)(temp | hight);
		}

		public uint ReadUnsignedInt()
		{
			if ((_position + 4) > _buffer.Length)
				return 0;

			int temp = _buffer[_position++] << 24;
			int hight = _buffer[_position++] << 16;
			int high = _buffer[_position++] << 8;
			int low = _buffer[_position++];
			return (uint)(temp | hight | high | low);
		}
		public int ReadInt()
		{
			if ((_position + 4) > _buffer.Length)
				return 0;

			int temp = _buffer[_position++] << 24;
			int hight = _buffer[_position++] << 16;
			int high = _buffer[_position++] << 8;
			int low = _buffer[_position++];
			return temp | hight | high | low;
		}

		private byte[] _buffer;
		private int _position;
	}
}
