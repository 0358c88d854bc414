using System;

namespace Xceed.Pdf.Utils.Collections
{
  /// <summary>
  /// Hash table from int keys to chars, built on a fixed array of buckets chained through
  /// DataItem.Next. The bucket count never changes, so chains only get longer as items are added.
  /// </summary>
  internal class CharHash
  {
    #region class DataItem
    /// <summary>
    /// One chain node. A Key of -1 marks an empty head node that was left in the bucket so it can
    /// be reused.
    /// </summary>
    internal class DataItem
    {
      #region Private fields ////////////////////////////////////////////////
      private int _key;
      private char _value;
      private CharHash.DataItem _next;
      #endregion

      #region Constructors //////////////////////////////////////////////////
      /// <summary>
      /// Builds the empty marker (-1, '\0') that Add places in a fresh bucket before filling it.
      /// </summary>
      internal DataItem()
        : this(-1, '\0')
      {
      }

      internal DataItem(int key, char value)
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

      internal char Value
      {
        get { return _value; }
        set { _value = value; }
      }

      internal CharHash.DataItem Next
      {
        get { return _next; }
        set { _next = value; }
      }
      #endregion
    }
    #endregion

    #region Private fields /////////////////////////////////////////////////
    private CharHash.DataItem[] _buffer;
    private int _size;
    private int _capacity;
    #endregion

    #region Constructors ///////////////////////////////////////////////////
    internal CharHash()
      : this(10)
    {
    }

    /// <summary>
    /// The capacity must be positive: every lookup computes key % capacity, and a capacity of 0
    /// throws DivideByZeroException.
    /// </summary>
    internal CharHash(int capacity)
    {
      _capacity = capacity;
      _buffer = new DataItem[capacity];
      _size = 0;
    }
    #endregion

    #region Internal properties ////////////////////////////////////////////
    internal CharHash.DataItem[] Buffer
    {
      get { return _buffer; }
    }

    internal int Size
    {
      get { return _size; }
    }
    #endregion

    #region Internal methods ///////////////////////////////////////////////
    /// <summary>
    /// Returns '\0' for a missing key, so a stored '\0' cannot be told apart from an absent key.
    /// Use Contains to check.
    /// </summary>
    internal char Value(int key)
    {
      // A negative key gives a negative remainder and the array index throws, so keys must be 0 or
      // greater. For example, key 23 with capacity 10 lands in bucket 3.
      int hashKey = key % _capacity;
      CharHash.DataItem item = _buffer[hashKey];

      // There is no data item at the computed hashKey, 
      // that means there is no match.
      if (item == null)
        return '\0';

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
      return '\0';
    }

    /// <summary>
    /// Adds the key, or overwrites its value if the key is already present. Size only grows when a
    /// new key is added.
    /// </summary>
    internal void Add(int key, char value)
    {
      int hashKey = key % _capacity;
      CharHash.DataItem item = _buffer[hashKey];
      
      // There is no data item at the computed hashKey, so
      // no keys may have already been assigned here.
      if (item == null)
      {
        item = new CharHash.DataItem();
        _buffer[hashKey] = item;
      }

      // There was already a data item in the bucket.
      // We don't know if it contains a previously added key 
      // or if it is simply a free location for storage.
      CharHash.DataItem prevItem = null;
      // An empty head node (Key -1) is filled in place. A used head is walked to the tail, and the
      // new node is linked there.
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
        
        CharHash.DataItem newItem = new CharHash.DataItem(key, value);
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
    /// A removed head is never unlinked. The second node is copied into it, or it is reset to the
    /// empty marker, so the bucket slot stays non-null.
    /// </summary>
    internal void Remove(int key)
    {
      int hashKey = key % _capacity;
      CharHash.DataItem item = _buffer[hashKey];
      
      // if there is no item, there is nothing to remove.
      if (item == null)
        return;
      
      // There was already a data item in the bucket.
      // We don't know if it contains a previously added key 
      // or if it is simply a free location for storage.
      CharHash.DataItem prevItem = null;
      if (item.Key >= 0)
      {
        // look thru the bucket until a match is found
        bool keyFound = false;
        CharHash.DataItem tmpItem = item;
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
              item.Value = '\0';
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

    /// <summary>
    /// Keeps the head objects and only resets them to the empty marker. Dropping Next discards the
    /// rest of each chain.
    /// </summary>
    internal void Clear()
    {
      for (int index = 0; index < _capacity; index++)
      {
        CharHash.DataItem item = _buffer[index];
        if (item != null)
        {
          item.Key = -1;
          item.Value = '\0';
          item.Next = null;
        }
      }
      _size = 0;
    }

    internal bool Contains(int key)
    {
      int hashKey = key % _capacity;
      CharHash.DataItem item = _buffer[hashKey];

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

    /// <summary>
    /// Keys come out in bucket order and then chain order, not in insertion or numeric order. The
    /// +10 is only spare starting capacity.
    /// </summary>
    internal IntArray Keys()
    {
      IntArray array = new IntArray(_size + 10);
      CharHash.DataItem item;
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
    /// Values come out in the same order as Keys(), so the two results line up index for index.
    /// </summary>
    internal CharArray Values()
    {
      CharArray array = new CharArray(_size + 10);
      CharHash.DataItem item;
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
