/*
 * Maps string keys to byte values, held as DataItem entries in an Array that Insert keeps sorted
 * by key. Insert finds its position with SeekIndex, a binary search that returns the insertion
 * point. Lookups, Contains and key removal use FindIndex, a binary search that returns -1 on a
 * miss. Add appends without regard to order, so mixing it with Insert or lookups needs keys added
 * already in sorted order. KeepUnique decides whether Insert replaces an entry with an equal key
 * or adds another.
 */
namespace Xceed.Pdf.Utils.Collections
{
  internal class ByteCatalog
  {
    /// <summary>
    /// One key and value pair stored in the catalog's Array.
    /// </summary>
    internal class DataItem
    {
      private System.String _key;
      private System.Byte _value;

      internal DataItem() :
        this(null, 0)
      {
      }

      internal DataItem( string key, byte value)
      {
        _key = key;
        _value = value;
      }

      internal System.String Key
      {
        get
        {
          return _key;
        }

        set
        {
          _key = value;
        }
      }

      internal System.Byte Value
      {
        get
        {
          return _value;
        }

        set
        {
          _value = value;
        }
      }

    }

    private Array _buffer;
    /// <summary>
    /// When true, Insert overwrites an entry with an equal key instead of adding a second one.
    /// </summary>
    private System.Boolean _keepUnique;

    internal ByteCatalog() :
      this(10)
    {
    }

    internal ByteCatalog( int capacity)
    {
      _buffer = new Array(capacity);
      _keepUnique = false;
    }

    internal Array Buffer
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
        return _buffer.Size;
      }
    }

    internal System.Boolean KeepUnique
    {
      get
      {
        return _keepUnique;
      }

      set
      {
        _keepUnique = value;
      }
    }

    internal System.String Key(int index)
    {
      DataItem dataItem = ( DataItem )_buffer[index];
      return dataItem.Key;
    }

    internal System.Byte Value(int index)
    {
      DataItem dataItem = ( DataItem )_buffer[index];
      return dataItem.Value;
    }

    /// <summary>
    /// Returns 0 when the key is absent, which cannot be told apart from a stored 0; Contains makes
    /// that distinction.
    /// </summary>
    internal System.Byte Value(string key)
    {
      System.Int32 index = FindIndex(key);
      if (index >= 0)
      {
        DataItem dataItem = ( DataItem )_buffer[index];
        return dataItem.Value;
      }
      return 0;
    }

    internal System.Int32 Add( string key, byte value)
    {
      DataItem data = new DataItem(key, value);
      _buffer.Add(data);
      return _buffer.Size - 1;
    }

    /// <summary>
    /// Returns the position used. With KeepUnique off, a new entry with an equal key is inserted at
    /// the matched slot, so the existing entry shifts one place right.
    /// </summary>
    internal System.Int32 Insert( string key, byte value)
    {
      DataItem data = new DataItem(key, value);
      System.Boolean matchFound = false;
      System.Int32 index = SeekIndex(key, out matchFound);
      if (index >= 0)
      {
        if (_keepUnique)
        {
          if (matchFound)
          {
            // The key is already present, so the entry in that slot is replaced and the size stays
            // the same.
            _buffer[index] = data;
          }
          else
          {
            _buffer.Insert(data, index);
          }
        }
        else
        {
          _buffer.Insert(data, index);
        }
      }
      return index;
    }

    internal void Remove( int index)
    {
      _buffer.Remove( index );
    }

    internal void Remove( string key)
    {
      System.Int32 index = FindIndex(key);
      if (index >= 0)
      {
        _buffer.Remove( index );
      }
    }

    internal void Clear()
    {
      _buffer.Clear();
    }

    internal System.Boolean Contains( string key)
    {
      System.Int32 index = this.FindIndex( key );
      return index >= 0;
    }

    /// <summary>
    /// Binary search using string.CompareTo, which compares by the current culture; results are
    /// folded to -1, 0 or 1 before the switch. Keys must be sorted by that same comparison.
    /// </summary>
    private int FindIndex( string key)
    {
      System.Int32 index = -1;
      System.Int32 size = _buffer.Size;
      if (size > 0)
      {
        System.Int32 first = 0;
        System.Int32 last = size - 1;
        bool done = false;
        while (!done)
        {
          index = (first + last) / 2;
          DataItem dataItem = (DataItem) _buffer[index];
          System.Int32 comparison = key.CompareTo(dataItem.Key);
          if (comparison < 0)
          {
            comparison = -1;
          }
          if (comparison > 0)
          {
            comparison = 1;
          }
          switch (comparison)
          {
            case -1:
            {
              last = index - 1;
              break;
            }

            case 0:
            {
              done = true;
              break;
            }

            case 1:
            {
              first = index + 1;
              break;
            }

            case 2:
            {
              done = true;
              index = -1;
              break;
            }
          }
          // The search range is empty, so the key is absent.
          if (last < first)
          {
            done = true;
            index = -1;
          }
        }
      }
      return index;
    }

    /// <summary>
    /// Returns where key belongs: the index of an equal key, with matchFound set to true, or the
    /// position that keeps the order on insert. For keys b and d, seeking c first checks slot 0 (c
    /// &gt; b, so first becomes 1 and index 1). It then checks slot 1 (c &lt; d, so last becomes 0)
    /// and returns 1.
    /// </summary>
    private int SeekIndex( string key, out bool matchFound)
    {
      System.Int32 index = -1;
      matchFound = false;
      System.Int32 size = _buffer.Size;
      if (size > 0)
      {
        System.Int32 first = 0;
        System.Int32 last = size - 1;
        bool done = false;
        while (!done)
        {
          index = (first + last) / 2;
          DataItem dataItem = (DataItem) _buffer[index];
          System.Int32 comparison = key.CompareTo(dataItem.Key);
          if (comparison < 0)
          {
            comparison = -1;
          }
          if (comparison > 0)
          {
            comparison = 1;
          }
          switch (comparison)
          {
            case -1:
            {
              // Keeps the middle item as a candidate upper bound on the first narrowing, then
              // steps past it once last already equals it.
              if (last != index)
              {
                last = index;
              }
              else
              {
                last = index - 1;
              }
              break;
            }

            case 0:
            {
              done = true;
              matchFound = true;
              break;
            }

            case 1:
            {
              if (first != index)
              {
                first = index;
              }
              else
              {
                first = index + 1;
              }
              // The insertion point moves past any key smaller than the one sought.
              index++;
              break;
            }

            case 2:
            {
              done = true;
              index = -1;
              break;
            }
          }
          if (last < first)
          {
            done = true;
            if (index < 0)
            {
              index = 0;
            }
          }
        }
      }
      else
      {
        // An empty catalog inserts at 0.
        index = 0;
      }
      return index;
    }
  }
}
