/*
 * Keeps chars in a growable array as a last-in, first-out stack. Push writes at Size and grows the
 * array when it is full, Pop and Peek read the top slot, and Clear only resets the count. Pop and
 * Peek on an empty stack return '\0', which looks the same as a stored '\0'.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
  internal class CharStack
  {
    #region Private fields ////////////////////////////////////////////////
    private char[] _buffer;
    private int _size;
    private int _capacity;
    private int _growCapacity;
    #endregion

    #region Constructors //////////////////////////////////////////////////
    internal CharStack()
      : this(10)
    {
    }

    internal CharStack(int capacity)
    {
      _capacity = capacity;
      _growCapacity = 0;
      _buffer = new char[capacity];
      _size = 0;
    }
    #endregion

    #region Internal properties ///////////////////////////////////////////
    /// <summary>
    /// This is the backing array itself, not a copy. Only the first Size slots are stack content;
    /// after Pop or Clear, the slots past Size keep their old chars.
    /// </summary>
    internal char[] Buffer
    {
      get { return _buffer; }
    }

    internal int Size
    {
      get { return _size; }
    }

    internal int GrowCapacity
    {
      get { return _growCapacity; }
      set { _growCapacity = value; }
    }

    /// <summary>
    /// Reads and writes the array directly, with no check against Size.
    /// </summary>
    internal char this[int index]
    {
      get { return _buffer[index]; }
      set { _buffer[index] = value; }
    }
    #endregion

    #region Private methods ///////////////////////////////////////////
    /// <summary>
    /// Doubles the capacity when GrowCapacity is 0, otherwise adds GrowCapacity.
    /// </summary>
    private void Grow()
    {
      // With GrowCapacity 0, a capacity of 10 becomes 20; with GrowCapacity 4 it becomes 14.
      // Math.Max lets a capacity of 0 grow to 1.
      if (_growCapacity == 0)
        _capacity += Math.Max(_capacity, 1) ;
      else
        _capacity += _growCapacity;

      char[] newBuffer = new char[_capacity];
      for (int index = 0; index < _size; index++)
      {
        newBuffer[index] = _buffer[index];
      }
      _buffer = newBuffer;
    }
    #endregion

    #region Internal methods //////////////////////////////////////////////
    internal int Push(char value)
    {
      // grow if need be
      if (_size >= _capacity)
        Grow();

      _buffer[_size] = value;
      _size++;
      // Returns the index where the value was stored, which is the new Size minus one.
      return _size -1;
    }

    internal char Pop()
    {
      if (_size > 0)
      {
        _size--;
        return _buffer[_size];
      }
      else
      {
        return '\0';
      }
    }

    internal char Peek()
    {
      if (_size > 0)
      {
        return _buffer[_size -1];
      }
      else
      {
        return '\0';
      }
    }

    internal void Clear()
    {
      _size = 0;
    }
    #endregion
  }
}
