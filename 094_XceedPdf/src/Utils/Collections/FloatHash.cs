using System;

namespace Xceed.Pdf.Utils.Collections
{

  /// <summary>
  /// Int-keyed float hash with the same layout and rules as CharHash. Missing keys read as 0, so a
  /// stored 0 cannot be told apart from an absent key.
  /// </summary>
  internal class FloatHash
  {
    #region class DataItem
    internal class DataItem
    {
      #region Private fields ////////////////////////////////////////////////
      private int _key;
      private float _value;
      private FloatHash.DataItem _next;
      #endregion

      #region Constructors //////////////////////////////////////////////////
      internal DataItem()
        : this(-1, 0)
      {
      }

      internal DataItem(int key, float value)
      {
        _key = key;
        _value = value;
        _next = null;
      }
      #endregion

      #region Internal properties ///////////////////////////////////////////
      internal int Key
      {
        get { return _key; }
        set { _key = value; }
      }

      internal float Value
      {
        get { return _value; }
        set { _value = value; }
      }

      internal FloatHash.DataItem Next
      {
        get { return _next; }
        set { _next = value; }
      }
      #endregion
    }
    #endregion
    
    #region Private fields /////////////////////////////////////////////////
    private FloatHash.DataItem[] _buffer;
    private int _size;
    private int _capacity;
    #endregion

    #region Constructors ///////////////////////////////////////////////////
    internal FloatHash()
      : this(10)
    {
    }

    internal FloatHash(int capacity)
    {
      _capacity = capacity;
      _buffer = new DataItem[capacity];
      _size = 0;
    }
    #endregion

    #region Internal properties ////////////////////////////////////////////
    internal FloatHash.DataItem[] Buffer
    {
      get { return _buffer; }
    }

    internal int Size
    {
      get { return _size; }
    }
    #endregion

    #region Internal methods ///////////////////////////////////////////////
    internal float Value(int key)
    {
      // The key must be 0 or greater: a negative remainder gives an invalid bucket index and the
      // access throws.
      int hashKey = key % _capacity;
      FloatHash.DataItem item = _buffer[hashKey];

      // There is no data item at the computed hashKey, 
      // that means there is no match.
      if (item == null)
        return 0;

      // if there is a valid (used) data item in the bucket ...
      if (item.Key >= 0)
      {
        // ... look thru the bucket until a match is found
        while (item != null)
        {
          if (key == item.Key)
            return item.Value;

          item = item.Next;
        }
      }

      // No matching key found
      return 0;
    }

    /// <summary>
    /// Overwrites an existing key. A new key fills the empty head node in place or is chained at
    /// the tail.
    /// </summary>
    internal void Add(int key, float value)
    {
      int hashKey = key % _capacity;
      FloatHash.DataItem item = _buffer[hashKey];
      
      // There is no data item at the computed hashKey, so
      // no keys may have already been assigned here.
      if (item == null)
      {
        item = new FloatHash.DataItem();
        _buffer[hashKey] = item;
      }

      // There was already a data item in the bucket.
      // We don't know if it contains a previously added key 
      // or if it is simply a free location for storage.
      FloatHash.DataItem prevItem = null;
      if (item.Key >= 0)
      {
        // look thru the bucket until a match is found
        bool keyFound = false;
        while (!keyFound && (item != null))
        {
          // if a match is found, we are done
          if (key == item.Key)
            keyFound = true;
          else
          {
            // no match, so save our state and continue checking
            prevItem = item;
            item = item.Next;
          }
        }

        // if the key is already in use in the hash,
        // we change its value and return
        if (keyFound)
        {
          item.Value = value;
          // no new item was add so we do not need
          // to increment _size;
          return;
        }
        // ... it is safe to add our item (either chained or as a
        // standalone entry in the bucket)
        
        FloatHash.DataItem newItem = new FloatHash.DataItem(key, value);
        // item is null, prevItem points to the tail of the list
        prevItem.Next = newItem;
        _size++;
      }
      else
      {
        // ... it is safe to add our item (either chained or as a
        // standalone entry in the bucket)
        item.Key = key;
        item.Value = value;
        _size++;
      }
    }

    /// <summary>
    /// The head node stays in its bucket. The next node's data is pulled into it, or it is reset to
    /// the -1 marker.
    /// </summary>
    internal void Remove(int key)
    {
      int hashKey = key % _capacity;
      FloatHash.DataItem item = _buffer[hashKey];
      
      // if there is no item, there is nothing to remove.
      if (item == null)
        return;
      
      // There was already a data item in the bucket.
      // We don't know if it contains a previously added key 
      // or if it is simply a free location for storage.
      FloatHash.DataItem prevItem = null;
      if (item.Key >= 0)
      {
        // look thru the bucket until a match is found
        bool keyFound = false;
        FloatHash.DataItem tmpItem = item;
        while (!keyFound && (tmpItem != null))
        {
          // if a match is found, we are done
          if (key == tmpItem.Key)
            keyFound = true;
          else
          {
            // no match, so save our state and continue checking
            prevItem = tmpItem;
            tmpItem = tmpItem.Next;
          }
        }

        if (keyFound)
        {
          // reset the bucket list
          if (tmpItem != item)
          {
            // replace the pointer to the removed item with the 
            // removed item's next pointer
            prevItem.Next = tmpItem.Next;
          }
          else
          {
            tmpItem = item.Next;
            if (tmpItem != null)
            {
              // the removed item is the head of the list. Simply
              // pop the second item in the list to the head
              item.Key = tmpItem.Key;
              item.Value = tmpItem.Value;
              item.Next = tmpItem.Next;
            }
            else
            {
              // the removed item is the only item in the list
              item.Key = -1;
              item.Value = 0;
              item.Next = null;
            }
          }
          _size--;
        }
        // ... else not item was found to be removed from the hash
      }
      // ... else there are no items to be removed since the designated
      // bucket in the hash is empty.
    }

    internal void Clear()
    {
      for (int index = 0; index < _capacity; index++)
      {
        FloatHash.DataItem item = _buffer[index];
        if (item != null)
        {
          item.Key = -1;
          item.Value = 0;
          item.Next = null;
        }
      }
      _size = 0;
    }

    internal bool Contains(int key)
    {
      int hashKey = key % _capacity;
      FloatHash.DataItem item = _buffer[hashKey];

      // There is no data item at the computed hashKey, 
      // that means there is no match.
      if (item == null)
        return false;

      // if there is a valid (used) data item in the bucket ...
      if (item.Key >= 0)
      {
        // ... look thru the bucket until a match is found
        while (item != null)
        {
          if (key == item.Key)
            return true;

          item = item.Next;
        }
      }

      // No matching key found
      return false;
    }

    internal IntArray Keys()
    {
      IntArray array = new IntArray(_size + 10);
      FloatHash.DataItem item;
      for (int index = 0; index < _capacity; index++)
      {
        item = _buffer[index];
        if ((item != null) && (item.Key >= 0))
        {
          array.Add(item.Key);
          item = item.Next;
          while (item != null)
          {
            array.Add(item.Key);
            item = item.Next;
          }
        }
      }
      return array;
    }

    /// <summary>
    /// Values come out in the same bucket/chain order as Keys(), so the two results line up.
    /// </summary>
    internal FloatArray Values()
    {
      FloatArray array = new FloatArray(_size + 10);
      FloatHash.DataItem item;
      for (int index = 0; index < _capacity; index++)
      {
        item = _buffer[index];
        if ((item != null) && (item.Key >= 0))
        {
          array.Add(item.Value);
          item = item.Next;
          while (item != null)
          {
            array.Add(item.Value);
            item = item.Next;
          }
        }
      }
      return array;
    }
    #endregion
  }
}
