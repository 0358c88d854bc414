/*
 * A brick is a run of characters that share one style and one hyperlink, and its measured size
 * lives in the inherited Block fields. BrickCollection is a growable array of bricks: Add appends,
 * Insert opens a gap with ShiftRight, and Remove closes one with ShiftLeft. Every adding path
 * calls Grow first when the buffer lacks room. Only the first Size entries of Buffer are live; the
 * rest is spare capacity.
 */
using Xceed.Pdf.Utils.Text ;

namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class Brick: Block
  {
    internal Brick()
    {
      m_text      = new StringBuffer();
      m_style     = null;
      m_hyperlink = null;
    }

    internal StringBuffer Text
    {
      get { return m_text; }
      set { m_text = value; }
    }

    internal Style Style
    {
      get { return m_style; }
      set { m_style = value; }
    }

    internal Hyperlink Hyperlink
    {
      get { return m_hyperlink; }
      set { m_hyperlink = value; }
    }

    StringBuffer m_text;
    Style m_style;
    Hyperlink m_hyperlink;
  } // class Brick

  internal class BrickCollection
  {
    /// <summary>
    /// Starts with room for ten bricks and, with GrowCapacity at 0, doubles when full.
    /// </summary>
    internal BrickCollection(): this(10) {}

    internal BrickCollection(int capacity)
    {
      m_capacity = capacity;
      m_growCapacity = 0;
      m_buffer = new Brick[capacity];
      m_size = 0;
    }

    internal Brick[] Buffer
    {
      get { return m_buffer; }
    }

    internal int Size
    {
      get { return m_size; }
    }

    /// <summary>
    /// Zero means Grow doubles the capacity. A positive value is added on each growth instead, e.g.
    /// capacity 10 with GrowCapacity 5 grows to 15.
    /// </summary>
    internal int GrowCapacity
    {
      get { return m_growCapacity; }
      set { m_growCapacity = value; }
    }

    internal Brick this[int index]
    {
      get   { return m_buffer[index]; }
      set   { m_buffer[index] = value; }
    }

    /// <summary>
    /// Doubles the capacity when GrowCapacity is 0 and otherwise adds GrowCapacity.
    /// </summary>
    void Grow()
    {
      // Max keeps a zero capacity growing: capacity 0 becomes 1, and capacity 10 becomes 20.
      if (m_growCapacity == 0)
        m_capacity += System.Math.Max(m_capacity, 1);
      else
        m_capacity += m_growCapacity;

      Brick[] newBuffer = new Brick[m_capacity];

      // Only the live entries are copied, so the new slots past Size stay null.
      for (int index = 0; index < m_size; index++)
        newBuffer[index] = m_buffer[index];

      m_buffer = newBuffer;
    }

    /// <summary>
    /// Moves the entries from index to the end up by shift slots. It works from the last entry
    /// backwards, so no entry is overwritten before it is moved, and it nulls each vacated slot.
    /// The caller must already have room for Size + shift. Example: Size 4, index 1, shift 2 moves
    /// slots 3, 2, 1 to 5, 4, 3, leaves slots 1 and 2 null, and sets Size to 6.
    /// </summary>
    void ShiftRight(int index, int shift)
    {
      int pos = 0;

      while (m_size-pos > index)
      {
        pos++;
        m_buffer[m_size+shift-pos] = m_buffer[m_size-pos];
        m_buffer[m_size-pos] = null;
      }

      m_size += shift;
    }

    /// <summary>
    /// Copies the entries from index onward down by shift slots and skips any pair whose source or
    /// target falls outside 0 to Size-1. Size then becomes the entries kept before the gap plus
    /// those copied, never below zero. Example: Size 5, index 3, shift 1 copies 3 to 2 and 4 to 3,
    /// giving Size 3 - 1 + 2 = 4.
    /// </summary>
    void ShiftLeft(int index, int shift)
    {
      int newIndex = index - shift;
      int oldIndex = index;

      int count = 0;
      for (int bufferIndex = newIndex; bufferIndex < m_size; bufferIndex++)
      {
        if ((newIndex >= 0) && (newIndex < m_size) && (oldIndex >= 0) && (oldIndex < m_size))
        {
          m_buffer[newIndex] = m_buffer[oldIndex];
          count++;
        }

        newIndex++; oldIndex++;
      }

      m_size = index - shift + count;
      if (m_size < 0)
        m_size = 0;
    }

    /// <summary>
    /// Returns the position of the appended brick.
    /// </summary>
    internal int Add(Brick value)
    {
      if (m_size >= m_capacity)
        Grow();

      m_buffer[m_size] = value;
      m_size ++;

      return m_size-1;
    }

    internal void Add(Brick[] buffer)
    {
      Add(buffer, 0, buffer.Length);
    }

    internal void Add(Brick[] buffer, int size)
    {
      Add(buffer, 0, size);
    }

    /// <summary>
    /// Copies buffer[offset] through buffer[offset + size - 1], cut short at the end of buffer. For
    /// example, an 8-entry buffer with offset 2 and size 3 copies entries 2 to 4. Grow repeats
    /// until the whole range fits.
    /// </summary>
    internal void Add(Brick[] buffer, int offset, int size)
    {
      int end = offset;
      int length = buffer.Length;

      if (length > offset + size)
        length = offset + size;

      // Expand array (if necessary).
      while (m_size + length - end > m_capacity)
        Grow();

      for (; end < length; end++)
      {
        m_buffer[m_size] = buffer[end];
        m_size ++;
      }
    }

    /// <summary>
    /// An index at or past Size appends instead. Otherwise a single Grow is enough, since only one
    /// slot is needed.
    /// </summary>
    internal void Insert(Brick value, int index)
    {
      if (index >= m_size)
      {
        Add(value);
        return;
      }

      if (m_size >= m_capacity)
        Grow();

      ShiftRight(index, 1);

      m_buffer[index] = value;
    }

    internal void Insert(Brick[] buffer, int index)
    {
      Insert(buffer, 0, buffer.Length, index);
    }

    internal void Insert(Brick[] buffer, int size, int index)
    {
      Insert(buffer, 0, size, index);
    }

    /// <summary>
    /// Clamps the range the same way Add does, opens a gap of that many slots at index, then fills
    /// it in order.
    /// </summary>
    internal void Insert(Brick[] buffer, int offset, int size, int index)
    {
      if (index >= m_size)
      {
        Add(buffer, offset, size);
        return;
      }

      int end = offset, length = buffer.Length;
      if (length > offset + size)
        length = offset + size;

      // Expand string (if necessary).
      while (m_size+length-end > m_capacity)
        Grow();

      ShiftRight(index, length - end);

      for (; end < length; end++)
      {
        m_buffer[index] = buffer[end];
        index ++;
      }
    }

    /// <summary>
    /// Pulls everything after index down one slot, which drops the entry at index.
    /// </summary>
    internal void Remove(int index)
    {
      ShiftLeft(index+1, 1);
    }

    /// <summary>
    /// Drops count entries starting at index by pulling the tail down over them.
    /// </summary>
    internal void Remove(int index, int count)
    {
      ShiftLeft(index+count, count);
    }

    /// <summary>
    /// Nulls the live slots so the bricks are no longer referenced. Capacity is kept.
    /// </summary>
    internal void Clear()
    {
      for (int index = 0; index < m_size; index++)
        m_buffer[index] = null;

      m_size = 0;
    }

    Brick[] m_buffer;
    int     m_size;
    int     m_capacity;
    int     m_growCapacity;
  } // class BrickCollection
} // namespace Xceed.Pdf.Layout.Text.Blocks
