/*
 * Pairs string keys with float values, stored as DataItem entries in an Array kept in the order
 * they were placed. Insert places each entry at its position by key, found by the binary search in
 * SeekIndex, while Add simply appends. The key lookups (Value by key, Remove by key, Contains) use
 * the binary search in FindIndex, so they rely on the entries being in key order, as Insert keeps
 * them. KeepUnique decides whether Insert replaces an entry with an equal key or adds another one.
 */
using System;

namespace Xceed.Pdf.Utils.Collections
{
  internal class FloatCatalog
  {
    #region class DataItem
    internal class DataItem
    {
      #region Private fields ////////////////////////////////////////////////
      string _key;
      private float _value;
      #endregion

      #region Constructors //////////////////////////////////////////////////
      internal DataItem()
        : this(null, 0)
      {
      }

      internal DataItem(string key, float value)
      {
        _key = key;
        _value = value;
      }
      #endregion

      #region Internal properties ///////////////////////////////////////////
      internal string Key
      {
        get { return _key; }
        set { _key = value; }
      }

      internal float Value
      {
        get { return _value; }
        set { _value = value; }
      }
      #endregion
    }
    #endregion

    #region Private fields /////////////////////////////////////////////////
    private Array _buffer;
    /// <summary>
    /// When this is true, Insert replaces the entry for an existing equal key instead of adding a
    /// duplicate.
    /// </summary>
    private bool _keepUnique;
    #endregion

    #region Constructors ///////////////////////////////////////////////////
    internal FloatCatalog() : this(10)
    {
    }

    internal FloatCatalog(int capacity)
    {
      _buffer = new Array(capacity);
      _keepUnique = false;
    }
    #endregion

    #region Internal properties ////////////////////////////////////////////
    internal Array Buffer
    {
      get { return _buffer; }
    }
    
    internal int Size
    {
      get { return _buffer.Size; }
    }

    internal bool KeepUnique
    {
      get { return _keepUnique; }
      set { _keepUnique = value; }
    }
    #endregion

    #region Internal methods ///////////////////////////////////////////////
    internal string Key(int index)
    {
      FloatCatalog.DataItem item = (FloatCatalog.DataItem) _buffer[index];
      return item.Key;
    }

    internal float Value(int index)
    {
      FloatCatalog.DataItem item = (FloatCatalog.DataItem) _buffer[index];
      return item.Value;
    }

    /// <summary>
    /// A missing key returns 0, the same as a stored 0; Contains tells the two cases apart.
    /// </summary>
    internal float Value(string key)
    {
      int index = FindIndex(key);
      if (index >= 0)
      {
        FloatCatalog.DataItem item = (FloatCatalog.DataItem) _buffer[index];
        return item.Value;
      }
      else
        return 0;
    }

    /// <summary>
    /// Appends without regard to key order, so a key added this way can be found by key only if the
    /// keys arrive already in order.
    /// </summary>
    internal int Add(string key, float value)
    {
      // create a new item
      FloatCatalog.DataItem newItem = new FloatCatalog.DataItem(key, value);
      
      // add the item at the end
      _buffer.Add(newItem);

      return (_buffer.Size -1);
    }

    internal int Insert(string key, float value)
    {
      // create a new item
      FloatCatalog.DataItem newItem = new FloatCatalog.DataItem(key, value);
      
      bool matchFound = false;
      int index = SeekIndex(key, ref matchFound);
      if (index >= 0)
      {
        // With KeepUnique and a match, the entry at that index is replaced. Otherwise index is the
        // insertion point, and an equal key gets a new entry placed ahead of the one found.
        if (_keepUnique)
        {
          if (matchFound)
            _buffer[index] = newItem;
          else
            _buffer.Insert(newItem, index);
        }
        else
          _buffer.Insert(newItem, index);
      }
      return index;
    }

    internal void Remove(int index)
    {
      _buffer.Remove(index);
    }

    internal void Remove(string key)
    {
      int index = FindIndex(key);
      if (index >= 0)
      {
        _buffer.Remove(index);
      }
    }

    internal void Clear()
    {
      _buffer.Clear();
    }

    internal bool Contains(string key)
    {
      int index = FindIndex(key);
      if (index >= 0)
        return true;
      else
        return false;
    }
    #endregion

    #region Private methods ////////////////////////////////////////////////
    /// <summary>
    /// Binary search over [start, last] that returns the matching index, or -1 if there is none.
    /// Example with keys a, c, e and key b: it checks c and narrows last to 0, then checks a and
    /// moves start to 1; now last &lt; start, so it returns -1. Keys are compared with
    /// string.CompareTo, a culture-sensitive ordering.
    /// </summary>
    private int FindIndex(string key)
    {
      int index = -1;
      int size = _buffer.Size;
      if (size > 0)
      {
        int start = 0;
        int last = size -1;
        bool done = false;
        while (!done)
        {
          index = (start + last) /2;

          FloatCatalog.DataItem item = (FloatCatalog.DataItem) _buffer[index];
          // The result is reduced to -1, 0 or 1 so the switch can branch on it.
          int compare = key.CompareTo(item.Key); 
          if (compare < 0)
            compare = -1;
          if (compare > 0)
            compare = 1;
          switch (compare)
          {
            case -1:
              // key is smaller than item.Key
              last = index -1;
              break;

            case 0:
              // key is equal to the item.Key
              done = true;
              break;

            case 1:
              // key is bigger than item.Key
              start = index +1;
              break;

            case 2:
              // can't compare
              done = true;
              index = -1;
              break;
          }

          if (last < start)
          {
            done = true;
            index = -1;
          }
        }
      }
      return index;
    }

    /// <summary>
    /// Returns the insertion index for key, or the index of an equal key with matchFound set; an
    /// empty catalog gives 0. The bounds step past the midpoint only once it repeats, and a larger
    /// key reports index+1, so a key beyond every entry lands at the end. Example with a, c, e and
    /// key d: midpoint 1 (c) sets start to 1 and index to 2. Midpoint 1 comes again and sets start
    /// to 2. Midpoint 2 (e) drops last to 1, so last &lt; start and it returns 2.
    /// </summary>
    private int SeekIndex(string key, ref bool matchFound)
    {
      int index = -1;
      matchFound = false;
      int size = _buffer.Size;
      if (size > 0)
      {
        int start = 0;
        int last = size -1;
        bool done = false;
        while (!done)
        {
          index = (start + last) /2;

          FloatCatalog.DataItem item = (FloatCatalog.DataItem) _buffer[index];
          int compare = key.CompareTo(item.Key); 
          if (compare < 0)
            compare = -1;
          if (compare > 0)
            compare = 1;
          switch (compare)
          {
            case -1:
              // key is smaller than item.Key
              if (last != index)
                last = index;
              else
                last = index -1;

              break;

            case 0:
              // key is equal to the item.Key
              done = true;
              matchFound = true;
              break;

            case 1:
              // key is bigger than item.Key
              if (start != index)
                start = index;
              else
                start = index +1;

              index += 1;
              break;

            case 2:
              // can't compare
              done = true;
              index = -1;
              break;
          }

          if (last < start)
          {
            // when we are here, we have our insertion point.
            done = true;
            if (index < 0)
              index = 0;
          }
        }
      }
      else
        index = 0;

      return index;
    }
    #endregion
  }
}
