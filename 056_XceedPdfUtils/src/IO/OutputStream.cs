/*
 * Collects bytes and big-endian 16- and 32-bit integers in an append-only array that grows on
 * demand, with Size counting the bytes written so far. Buffer exposes the backing array itself,
 * which can be longer than Size and is replaced whenever it grows, so a reference taken earlier
 * stops seeing later writes. Clear only resets Size, keeping the capacity and the old bytes.
 */
namespace Xceed.Pdf.Utils.IO
{
	public class OutputStream
	{
		public OutputStream()
			: this(1024)
		{ }
		public OutputStream(int capacity)
		{
			_capacity = capacity;
			_growCapacity = 0;
			_buffer = new byte[capacity];
			_size = 0;
		}

		public byte[] Buffer
		{
			get { return _buffer; }
		}
		public int Size
		{
			get { return _size; }
		}
		public int GrowCapacity
		{
			get { return _growCapacity; }
			set { _growCapacity = value; }
		}

		/// <summary>
		/// Doubles capacity when GrowCapacity is 0 (a zero capacity becomes 1), else adds
		/// GrowCapacity; only the first Size bytes are copied, since bytes past Size are not kept.
		/// </summary>
		private void Grow()
		{
			int i;

			if (_growCapacity == 0)
			{
				_capacity += System.Math.Max(_capacity, 1);
			}
			else
			{
				_capacity += _growCapacity;
			}

			byte[] buffer = new byte[_capacity];
			for (i = 0; i < _size; i++)
			{
				buffer[i] = _buffer[i];
			}
			_buffer = buffer;
		}

		public void Write(byte b)
		{
			if (_size >= _capacity)
				Grow();

			_buffer[_size] = b;
			_size++;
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

			if (length > (offset + size))
				length = offset + size;

			// Grows until the length minus readPosition bytes still to copy fit after Size, which
			// can take several rounds for a large block.
			while ((_size + length - readPosition) > _capacity)
				Grow();

			for (i = readPosition; i < length; i++)
			{
				_buffer[_size] = buffer[i];
				_size++;
			}
		}

		public void WriteUnsignedShort(ushort value)
		{
			while ((_size + 2) > _capacity)
				Grow();

			byte high = (byte)(value >> 8);
			byte low = (byte)value;

			_buffer[_size++] = high;
			_buffer[_size++] = low;
		}
		public void WriteShort(short value)
		{
			while ((_size + 2) > _capacity)
				Grow();

			byte high = (byte)(value >> 8);
			byte low = (byte)value;

			_buffer[_size++] = high;
			_buffer[_size++] = low;
		}

		public void WriteUnsignedInt(uint value)
		{
			while ((_size + 4) > _capacity)
				Grow();

			byte highest = (byte)(value >> 24);
			byte hight = (byte)(value >> 16);
			byte high = (byte)(value >> 8);
			byte low = (byte)value;

			_buffer[_size++] = highest;
			_buffer[_size++] = hight;
			_buffer[_size++] = high;
			_buffer[_size++] = low;
		}
		public void WriteInt(int value)
		{
			while ((_size + 4) > _capacity)
				Grow();

			byte highest = (byte)(value >> 24);
			byte hight = (byte)(value >> 16);
			byte high = (byte)(value >> 8);
			byte low = (byte)value;

			_buffer[_size++] = highest;
			_buffer[_size++] = hight;
			_buffer[_size++] = high;
			_buffer[_size++] = low;
		}

		public void Clear()
		{
			_size = 0;
		}

		private byte[] _buffer;
		/// <summary>
		/// Serves as both the count of bytes written and the next write index; being protected, it
		/// can also be changed by derived classes.
		/// </summary>
		protected int _size;
		private int _capacity;
		private int _growCapacity;
	}
}
