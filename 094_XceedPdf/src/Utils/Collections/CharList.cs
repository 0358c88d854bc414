using System;

namespace Xceed.Pdf.Utils.Collections
{
  /// <summary>
  /// Doubly linked list of chars that caches the last position reached (_item/_index). This makes
  /// sequential indexed access and Next/Previous walks cheap.
  /// </summary>
  internal class CharList
  {
    #region Nested DataItem class /////////////////////////////////////////
    private class DataItem
    {
      #region Private fields ////////////////////////////////////////////////
      private char _value;
      private CharList.DataItem _next;
      private CharList.DataItem _prev;
      #endregion

      #region Constructors //////////////////////////////////////////////////
      internal DataItem()
        : this('\0')
      {
      }

      internal DataItem(char value)
      {
        _value = value;
        _next = null;
        _prev = null;
      }
      #endregion

      #region Internal properties ///////////////////////////////////////////
      internal char Value
      {
        get { return _value; }
        set { _value = value; }
      }

      internal CharList.DataItem Next
      {
        get { return _next; }
        set { _next = value; }
      }

      internal CharList.DataItem Prev
      {
        get { return _prev; }
        set { _prev = value; }
      }
      #endregion
    }
    #endregion

    #region Fields ////////////////////////////////////////////////////////
    private int _size;
    private CharList.DataItem _head;
    private CharList.DataItem _tail;

    /// <summary>
    /// Cursor cache. Insert and Remove reset it to null, because index shifts make the cached index
    /// stale.
    /// </summary>
    private CharList.DataItem _item;
    private int _index;
    #endregion

    #region Constructors //////////////////////////////////////////////////
    internal CharList()
    {
      _size = 0;
      _head = null;
      _tail = null;
      _item = null;
      _index = 0;
    }
    #endregion

    #region Private methods ///////////////////////////////////////////////
    /// <summary>
    /// Starts the walk from whichever is nearest: the cursor, the head or the tail. A start within
    /// 5 steps of the cursor or head is taken without checking the alternatives. Returns null for
    /// an out-of-range index, and on success moves the cursor to the found node.
    /// </summary>
    private CharList.DataItem InternalItem(int index)
    {
      int distance = 0;
      
      int curIndex = 0;   
      int curDistance = _size;
      CharList.DataItem curItem = null;

      int threshold = 5;
     
      bool skipRest = false;
      // true == forward movement through the list
      bool moveForward = true;


      // if there is a current position index cached,
      // the optimum for the search is very close to
      // the current position (normally next or previous)
      if (_item != null)
      {
        int diff = index - _index;
        distance = Math.Abs(diff);
        // start from the cached current position
        curDistance = distance;
        curIndex = _index;
        curItem = _item;
        if (diff < 0)
        {         
          moveForward = false;
        }

        // Any start point within this many links is close enough, so the alternatives are not
        // compared.
        if (curDistance < threshold)
        {
          skipRest = true;
        }
      }

      if (!skipRest)
      {
        distance = Math.Abs(index);
        if (curDistance > distance)
        {
          // moving from the head toward the tail is closer
          curDistance = distance;
          curIndex = 0;
          curItem = _head;
          moveForward = true;

          if (curDistance < threshold)
          {
            skipRest = true;
          }
        }
      }

      if (!skipRest)
      {
        // For example, with size 100 and index 97, the tail is 2 links away versus 97 from the
        // head, so the walk goes backward from the tail.
        distance = Math.Abs(index - (_size -1));
        if (curDistance > distance)
        {
          // moving from the tail toward the head is closer
          curDistance = distance;
          curIndex = (_size -1);
          curItem = _tail;
          moveForward = false;
        }
      }


      int index2 = -1;
      // Find our item
      if (moveForward)
      {
        // begin the search toward the increasing end of the list
        index2 = curIndex;
        for (; (index2 < index) && (index2 < _size); index2++)
        {
          if (curItem != null)
            curItem = curItem.Next;
          else
            return null;
        }
      }
      else
      {
        // begin the search toward the decreasing end of the list
        index2 = curIndex;
        for (; (index2 > index) && (index2 > -1); index2--)
        {
          if (curItem != null)
            curItem = curItem.Prev;
          else
            return null;
        }
      }
      // The loop also stops at the list bounds, so a miss here means the index was out of range.
      if (index2 == index)
      {
        // we have our positioned item
        _item = curItem;
        _index = index;
        return curItem;
      }
      else
      {
        // we did not get our item
        return null;
      }
    }
    #endregion

    #region Public properties /////////////////////////////////////////////
    internal int Size
    {
      get { return _size; }
    }

    /// <summary>
    /// An out-of-range get returns '\0', and an out-of-range set is silently ignored.
    /// </summary>
    internal char this[int index]
    {
      get 
      { 
        CharList.DataItem tmp = InternalItem(index);
        if (tmp != null)
        {
          return tmp.Value;
        }
        else
        {
          return '\0';
        }
      }
      set 
      { 
        CharList.DataItem tmp = InternalItem(index);
        if (tmp != null)
        {
          tmp.Value = value; 
        }
      }
    }
    #endregion

    #region Internal methods //////////////////////////////////////////////
    internal char First()
    {
      // Position to the head of the list
      if (_head != null)
      {
        _item = _head;
        _index = 0;
        return _head.Value;
      }
      else
      {
        return '\0';
      }
    }

    internal char Last()
    {
      // Position to the tail of the list
      if (_tail != null)
      {
        _item = _tail;
        _index = (_size -1);
        return _tail.Value;
      }
      else
      {
        return '\0';
      }
    }

    internal char Current()
    {
      // Return the value of the current position
      if (_item != null)
      {
        return _item.Value;
      }
      else
      {
        return '\0';
      }
    }
    
    /// <summary>
    /// Walking past the tail leaves the cursor null, and from then on Next/Previous return '\0'
    /// until First or Last repositions it.
    /// </summary>
    internal char Next()
    {
      // Advance the current position
      if (_item != null)
      {
        _item = _item.Next;
        _index++;
      }
      if (_item != null)
      {
        // Return the value of the (new) current position
        return _item.Value;
      }
      else
      {
        return '\0';
      }
    }

    internal char Previous()
    {
      // Retract the current position
      if (_item != null)
      {
        _item = _item.Prev;
        _index--;
      }
      if (_item != null)
      {
        // Return the value of the (new) current position
        return _item.Value;
      }
      else
      {
        return '\0';
      }
    }

    internal bool Contains(char value)
    {
      // Search for value from the head of the list,
      // moving toward the tail
      CharList.DataItem item = _head;
      while (item != null)
      {
        if (value == item.Value)
        {
          // we found it
          return true;
        }
        else
        {
          // move closer to the tail
          item = item.Next;
        }
      }
      // no match
      return false;
    }

    internal int IndexOf(char value)
    {
      // Search for value from the head of the list,
      // moving toward the tail, keeping track of
      // the current index
      int index = 0;
      CharList.DataItem item = _head;
      while (item != null)
      {
        if (value == item.Value)
        {
          // we found it, return its index
          return index;
        }
        else
        { 
          // move closer to the tail and update the index
          item = item.Next;
          index++;
        }
      }
      // no match, return -1
      return -1;
    }

    internal int Add(char value)
    {
      // Create a new item
      CharList.DataItem newItem = new CharList.DataItem(value);
 
      if (_size == 0)
      {
        // list is empty - update both the head and tail
        _head = newItem;
        _tail = newItem;
      }
      else
      {
        // append new item and update tail
        _tail.Next = newItem;
        newItem.Prev = _tail;
        _tail = newItem;
      }
      _size++;

      // Return the newly added items index
      return (_size -1);
    }

    /// <summary>
    /// Inserts before the item currently at index. Any out-of-range index, including one equal to
    /// Size, appends instead.
    /// </summary>
    internal void Insert(char value, int index)
    {
      // Locate the item currently in the index position
      CharList.DataItem item = InternalItem(index);
      if (item != null)
      {
        // valid index - get the item preceeding the current item
        // (which may be null)
        CharList.DataItem itemPrev = item.Prev;
        
        // create a new item to insert
        CharList.DataItem newItem = new CharList.DataItem(value);
        newItem.Prev = itemPrev;      // link new item with preceeding item
        newItem.Next = item;          // link new item with current item

        if (itemPrev != null)
        {
          // if there is a preceeding item ...
          // update its next link
          itemPrev.Next = newItem;
        }
        // update the preceeding link of the current item
        item.Prev = newItem;

        if (index == 0)
        {
          // if the current index is at the head, the head link
          // needs updated
          _head = newItem;
        }
        // update the size
        _size++;
        
        // the current position is invalid
        _item = null;
        _index = 0;
      }
      else
      {
        // invalid index, just add to the tail
        Add(value);
        return;
      }
    }

    /// <summary>
    /// Head and tail are checked separately because a single-item list is both. An out-of-range
    /// index is ignored.
    /// </summary>
    internal void Remove(int index)
    {
      // Locate the item currently in the index position
      CharList.DataItem item = InternalItem(index);
      if (item != null)
      {
        // valid index - get the items preceeding and following the current item
        // (which may be null)
        CharList.DataItem itemPrev = item.Prev;
        CharList.DataItem itemNext = item.Next;
     
        if (itemPrev != null)
        {
          // there is an item preceeding the current item
          // so update preceedings items Next link
          itemPrev.Next = itemNext;
        }
       
        if (itemNext != null)
        {
          // there is an item following the current item
          // so update following items Prev link
          itemNext.Prev = itemPrev;
        }

        // check if the item to be removed is the head or tail
        if (index == 0)
        {
          // item is head (it doesn't have a preceeding item)
          _head = itemNext;
        }
        if (index == (_size -1))
        {
          // item is tail (it doesn't have an item following)
          _tail = itemPrev;
        }
        
        // update the size
        _size--;

        // the current position is invalid
        _item = null;
        _index = 0;
        
        if (_size == 0)
        {
          // the list is now empty - null out head and tail
          _head = null;
          _tail = null;
        }
      }
      else
      {
        // invalid index, just do nothing
        return;
      }
    }

    /// <summary>
    /// On an empty list this passes 0, InternalItem returns null, and nothing happens.
    /// </summary>
    internal void RemoveFist()
    {
      // Remove the head of the list via index 0
      Remove(0);
    }

    internal void RemoveLast()
    {
      // Remove the tail of the list via index (_size -1)
      Remove(_size -1);
    }

    internal void Clear()
    {
      // reset the whole list just by nulling out head, tail and size
      _head = null;
      _tail = null;
      _size = 0;

      _item = null;
      _index = 0;
    }
    #endregion
  }
}
