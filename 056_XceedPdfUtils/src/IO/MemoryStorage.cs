/*
 * Holds a growable byte array that is both written and read through one shared Position, so after
 * writing, the caller sets Position back before reading what was written. Writes enlarge the array
 * as needed. Reads are bounded by Capacity rather than by how much was written, so reading past
 * written data yields zeros. Integers are stored and read big-endian. Clear zeroes every byte and
 * rewinds without shrinking.
 */
namespace Xceed.Pdf.Utils.IO
{
	public class MemoryStorage
	{
		public MemoryStorage()
			: this(1024)
		{ }
		public MemoryStorage(int capacity)
		{
			_buffer = new byte[capacity];
			_capacity = capacity;
			_growCapacity = 0;
			_position = 0;
		}

		public byte[] Buffer
		{
			get { return _buffer; }
		}
		public int Capacity
		{
			get { return _capacity; }
		}
		public int GrowCapacity
		{
			get { return _growCapacity; }
			set { _growCapacity = value; }
		}
		public int Position
		{
			get { return _position; }
			set { _position = value; }
		}

		/// <summary>
		/// With GrowCapacity 0 the capacity doubles, and Max with 1 lets a zero capacity grow to 1;
		/// otherwise it rises by GrowCapacity. All old bytes are copied into the new array, not
		/// just those before Position.
		/// </summary>
		private void Grow()
		{
			int i;
			int size = _capacity;

			if (_growCapacity == 0)
			{
				_capacity += System.Math.Max(_capacity, 1);
			}
			else
			{
				_capacity += _growCapacity;
			}

			byte[] buffer = new byte[_capacity];
			for (i = 0; i < size; i++)
			{
				buffer[i] = _buffer[i];
			}
			_buffer = buffer;
		}

		public void Write(byte b)
		{
			if (_position >= _capacity)
				Grow();

			_buffer[_position] = b;
			_position++;
		}
		public void Write(byte[] buffer)
		{
			Write(buffer, 0, buffer.Length);
		}
		public void Write(byte[] buffer, int size)
		{
			Write(buffer, 0, size);
		}
		public void Write(byte[] buffer, int offset, int size)
		{
			int i;
			int readPosition = offset;
			int length = buffer.Length;

			// length is an end index in the source, capped at offset plus size and at the source
			// length.
			if (length > (offset + size))
				length = offset + size;

			// Grows repeatedly until the bytes still to copy fit after Position; with capacity 4,
			// Position 3 and 6 bytes to write under doubling, capacity goes from 4 to 8 to 16.
			while ((_position + length - readPosition) > _capacity)
				Grow();

			for (i = readPosition; i < length; i++)
			{
				_buffer[_position] = buffer[i];
				_position++;
			}
		}

		public void WriteUnsignedShort(ushort value)
		{
			while ((_position + 2) > _capacity)
				Grow();

			byte high = (byte)(value >> 8);
			byte low = (byte)value;

			_buffer[_position++] = high;
			_buffer[_position++] = low;
		}
		public void WriteShort(short value)
		{
			while ((_position + 2) > _capacity)
				Grow();

			// Shifting a negative value keeps its sign bits, so -2 is written as 0xFF 0xFE.
			byte high = (byte)(value >> 8);
			byte low = (byte)value;

			_buffer[_position++] = high;
			_buffer[_position++] = low;
		}

		public void WriteUnsignedInt(uint value)
		{
			while ((_position + 4) > _capacity)
				Grow();

			byte highest = (byte)(value >> 24);
			byte hight = (byte)(value >> 16);
			byte high = (byte)(value >> 8);
			byte low = (byte)value;

			_buffer[_position++] = highest;
			_buffer[_position++] = hight;
			_buffer[_position++] = high;
			_buffer[_position++] = low;
		}
		public void WriteInt(int value)
		{
			while ((_position + 4) > _capacity)
				Grow();

			byte highest = (byte)(value >> 24);
			byte hight = (byte)(value >> 16);
			byte high = (byte)(value >> 8);
			byte low = (byte)value;

			_buffer[_position++] = highest;
			_buffer[_position++] = hight;
			_buffer[_position++] = high;
			_buffer[_position++] = low;
		}

		public byte Read()
		{
			// Returns 0 once Position reaches Capacity, without advancing.
			if (_position >= _capacity)
				return 0;

			return _buffer[_position++];
		}
		public byte[] Read(int size)
		{
			byte[] readBuffer = new byte[size];
			// Remaining bytes are measured up to Capacity; any requested bytes beyond it stay zero
			// in the returned array.
			int length = _capacity - _position;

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

			int remain = _capacity - _position;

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

		public ushort ReadUnsignedShort()
		{
			if ((_position + 2) > _capacity)
				return 0;

			int temp = _buffer[_position++] << 8;
			int hight = _buffer[_position++];
			return (ushort)(temp | hight);
		}
		public short ReadShort()
		{
			if ((_position + 2) > _capacity)
				return 0;

			int temp = _buffer[_position++] << 8;
			int hight = _buffer[_position++];
			return (short)(temp | hight);
		}

		public uint ReadUnsignedInt()
		{
			if ((_position + 4) > _capacity)
				return 0;

			int temp = _buffer[_position++] << 24;
			int hight = _buffer[_position++] << 16;
			int high = _buffer[_position++] << 8;
			int low = _buffer[_position++];
			return (uint)(temp | hight | high | low);
		}
		public int ReadInt()
		{
			if ((_position + 4) > _capacity)
				return 0;

			int temp = _buffer[_position++] << 24;
			int hight = _buffer[_position++] << 16;
			int high = _buffer[_position++] << 8;
			int low = _buffer[_position++];
			return temp | hight | high | low;
		}

		public void Clear()
		{
			for (int i = 0; i < _capacity; i++)
			{
				_buffer[i] = 0;
			}
			_position = 0;
		}

		private byte[] _buffer;
		/// <summary>
		/// Equals _buffer.Length at all times and is the bound that every read and write check
		/// uses.
		/// </summary>
		private int _capacity;
		private int _growCapacity;
		private int _position;
	}
}
