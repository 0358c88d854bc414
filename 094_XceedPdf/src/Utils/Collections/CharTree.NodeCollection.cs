/*
 * Holds the children of one CharTree.Node in a growable array. Every Add, Insert or indexer write
 * sets the node's Parent to this collection's Owner, so a collection whose Owner is null clears
 * Parent on each node put into it. Insert grows the array first when it is full and then opens a
 * gap with ShiftRight. Remove closes the gap with ShiftLeft.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
  internal partial class CharTree
  {
    #region class NodeCollection
    internal class NodeCollection
    {
      #region Private fields //////////////////////////////////////////////
      /// <summary>
      /// This is the node whose children the collection holds. The Node constructor sets it, and it
      /// is copied into each added node's Parent.
      /// </summary>
      private CharTree.Node _owner;
      private CharTree.Node[] _buffer;
      private int _size;
      private int _capacity;
      private int _growCapacity;
      #endregion

      #region Constructors ////////////////////////////////////////////////
      internal NodeCollection()
        : this(10)
      {
      }

      internal NodeCollection(int capacity)
      {
        _owner = null;
        _capacity = capacity;
        _growCapacity = 0;
        _buffer = new CharTree.Node[capacity];
        _size = 0;
      }
      #endregion
      
      #region Internal properties /////////////////////////////////////////
      internal CharTree.Node Owner
      {
        get { return _owner; }
        set { _owner = value; }
      }

      internal CharTree.Node[] Buffer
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

      internal CharTree.Node this[int index]
      {
        get { return _buffer[index]; }
        set 
        { 
          // Writing a slot reparents the new node to Owner; the node it replaces keeps its old
          // Parent.
          value.Parent = _owner;
          _buffer[index] = value; 
        }
      }
      #endregion

      #region Private methods ////////////////////////////////////////////
      private void Grow()
      {
        if (_growCapacity == 0)
          _capacity += Math.Max(_capacity, 1);
        else
          _capacity += _growCapacity;

        CharTree.Node[] newBuffer = new CharTree.Node[_capacity];
        for (int index = 0; index < _size; index++)
        {
          newBuffer[index] = _buffer[index];
        }
        _buffer = newBuffer;
      }

      /// <summary>
      /// Moves slots index to Size-1 right by shift, starting from the end so no slot is
      /// overwritten before it is copied. It nulls each vacated slot and adds shift to Size, so the
      /// caller must first make room for Size+shift. Example: with Size 3, index 1 and shift 1,
      /// slot 2 goes to 3, then slot 1 goes to 2; slot 1 is left null and Size becomes 4.
      /// </summary>
      private void ShiftRight(int index, int shift)
      {
        int bufferIndex = 0;
        while ((_size - bufferIndex) > index)
        {
          bufferIndex++;
          _buffer[(_size + shift) - bufferIndex] = _buffer[_size - bufferIndex];
          _buffer[_size - bufferIndex] = null;
        }
        _size += shift;
      }

      /// <summary>
      /// Copies the slots from index onward down by shift, and sets Size to index-shift plus the
      /// number of slots copied. Example: with Size 4, Remove(1) calls ShiftLeft(2,1); slot 2 goes
      /// to 1 and slot 3 goes to 2, so Size becomes 1+2 = 3.
      /// </summary>
      private void ShiftLeft(int index, int shift)
      {
        int newIndex = index - shift;
        int oldIndex = index;
        
        int bufferIndex = newIndex;
        int count = 0;
        for (; bufferIndex < _size; bufferIndex++)
        {
          if ((newIndex >= 0) && (newIndex < _size) && (oldIndex >= 0) && (oldIndex < _size))
          {
            _buffer[newIndex] = _buffer[oldIndex];
            count++;
          }
          newIndex++;
          oldIndex++;
        }
        _size = (index - shift) + count;
        if (_size < 0)
          _size = 0;
      }   
      #endregion

      #region Internal methods ////////////////////////////////////////////
      internal int Add(CharTree.Node value)
      {
        // grow if need be
        if (_size >= _capacity)
          Grow();

        value.Parent = _owner;
        _buffer[_size] = value;
        _size++;
        return _size -1;
      }

      internal void Insert(CharTree.Node value, int index)
      {
        int shift = 0;
        // Only an index before the end needs a shift. One call to Grow is enough for the single
        // slot ShiftRight needs.
        if (index < _size)
        {
          // grow if need be
          if (_size >= _capacity)
            Grow();

          shift = 1;
          ShiftRight(index, shift);

          value.Parent = _owner;
          _buffer[index] = value;
        }
        else
        {
          Add(value);
        }
      }

      internal void Remove(int index)
      {
        ShiftLeft(index +1, 1);
      }

      /// <summary>
      /// Removes count nodes starting at index. If the range runs past the end, Size ends at index.
      /// </summary>
      internal void Remove(int index, int count)
      {
        ShiftLeft(index + count, count);
      }

      internal void Clear()
      {
        for (int index = 0; index < _size; index++)
          _buffer[index] = null;

        _size = 0;
      }
      #endregion
    }
    #endregion
  }
}
