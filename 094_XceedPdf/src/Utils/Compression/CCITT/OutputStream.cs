/*
 * Collects encoded output in a growable byte array and packs variable-length bit codes into bytes.
 * Pending bits sit in the top of _bits, with _bitPosition counting them. WriteBits emits each
 * completed byte through WriteByte, and FlushBits writes the last partial byte, so it must follow
 * the final WriteBits.
 */
namespace Xceed.Pdf.Utils.Compression.CCITT
{
  internal class OutputStream
  {
    private System.Byte[] _buffer;
    private System.Int32 _size;
    private System.Int32 _capacity;
    /// <summary>
    /// Pending bits, left-aligned so the next byte to emit is the top eight.
    /// </summary>
    private System.UInt32 _bits;
    private System.Int32 _bitPosition;

    internal OutputStream() :
      this( 1024 )
    {
    }

    internal OutputStream( int capacity)
    {
      _capacity = capacity;
      _buffer = new System.Byte[capacity];
      _size = 0;

      _bits = 0U;
      _bitPosition = 0;
    }

    internal System.Byte[] Buffer
    {
      get
      {
        return _buffer;
      }
    }

    internal System.Int32 Size
    {
      get
      {
        return _size;
      }
    }

    internal System.Int32 BitPosition
    {
      get
      {
        return _bitPosition;
      }

      // Clamps to 0..16 and changes only the count, not the pending bits.
      set
      {
        if (_bitPosition != value)
        {
          _bitPosition = value;
          if (_bitPosition < 0)
          {
            _bitPosition = 0;
          }
          if (_bitPosition > 16)
          {
            _bitPosition = 16;
          }
        }
      }
    }

    private void Grow()
    {
      _capacity += System.Math.Max(_capacity, 1);
      System.Byte[] array = new System.Byte[_capacity];
      for (System.Int32 i = 0; i < _size; i++)
      {
        array[i] = _buffer[i];
      }
      _buffer = array;
    }

    internal void WriteByte( byte b)
    {
      if (_size >= _capacity)
      {
        Grow();
      }
      _buffer[_size] = b;
      _size++;
    }

    internal void WriteBlock( byte[] buffer)
    {
      WriteBlock(buffer, 0, buffer.Length);
    }

    internal void WriteBlock( byte[] buffer, int size)
    {
      WriteBlock(buffer, 0, size);
    }

    internal void WriteBlock( byte[] buffer, int offset, int size)
    {
      System.Int32 index = offset;
      System.Int32 bufferLen = buffer.Length;
      if (bufferLen > offset + size)
      {
        bufferLen = offset + size;
      }
      while (_size + bufferLen - index > _capacity)
      {
        Grow();
      }
      while (index < bufferLen)
      {
        _buffer[_size] = buffer[index];
        _size++;
        index++;
      }
    }

    /// <summary>
    /// value must carry its code in its top count bits; it is shifted right past the pending bits,
    /// then whole bytes are emitted. For example, 3 pending bits plus a 7-bit code give one byte,
    /// leaving 2 bits pending.
    /// </summary>
    internal void WriteBits( uint value, int count)
    {
      _bits |= value >> _bitPosition;
      _bitPosition += count;
      while (_bitPosition > 7)
      {
        WriteByte((System.Byte)(_bits >> 24));
        _bits <<= 8;
        _bitPosition -= 8;
      }
    }

    internal void FlushBits()
    {
      // Emits the last partial byte, then resets the bit state for a new code sequence.
      if (_bitPosition > 0)
      {
        WriteByte((System.Byte)(_bits >> 24));
      }
      _bits = 0;
      _bitPosition = 0;
    }

    /// <summary>
    /// Resets only the byte count; pending bits are kept.
    /// </summary>
    internal void Clear()
    {
      _size = 0;
    }
  }
}
