namespace Xceed.Pdf.Utils.Collections
{
  /// <summary>
  /// String-to-byte table kept sorted by key with ordinal-agnostic string CompareTo, so lookups can
  /// use binary search.
  /// </summary>
  internal class ByteCatalog
  {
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
    /// A missing key returns 0, which cannot be told apart from a stored 0.
    /// </summary>
    internal System.Byte Value(string key)
    {
      System.Int32 num = FindIndex(key);
      if (num >= 0)
      {
        DataItem dataItem = ( DataItem )_buffer[num];
        return dataItem.Value;
      }
      return 0;
    }

    /// <summary>
    /// Appends without keeping order, so later binary searches are only valid if keys are added in
    /// sorted order.
    /// </summary>
    internal System.Int32 Add( string key, byte value)
    {
      DataItem value2 = new DataItem(key, value);
      _buffer.Add(value2);
      return _buffer.Size - 1;
    }

    /// <summary>
    /// Inserts at the sorted position; with KeepUnique an equal key has its item replaced,
    /// otherwise duplicates sit next to each other.
    /// </summary>
    internal System.Int32 Insert( string key, byte value)
    {
      DataItem value2 = new DataItem(key, value);
      System.Boolean flag = false;
      System.Int32 num = SeekIndex(key, out flag);
      if (num >= 0)
      {
        if (_keepUnique)
        {
          if (flag)
          {
            _buffer[num] = value2;
          }
          else
          {
            _buffer.Insert(value2, num);
          }
        }
        else
        {
          _buffer.Insert(value2, num);
        }
      }
      return num;
    }

    internal void Remove( int index)
    {
      _buffer.Remove( index );
    }

    internal void Remove( string key)
    {
      System.Int32 num = FindIndex(key);
      if (num >= 0)
      {
        _buffer.Remove( num );
      }
    }

    internal void Clear()
    {
      _buffer.Clear();
    }

    internal System.Boolean Contains( string key)
    {
      System.Int32 num = this.FindIndex( key );
      return num >= 0;
    }

    /// <summary>
    /// Binary search returning the index of some item with an equal key, or -1; a null key throws.
    /// </summary>
    private int FindIndex( string key)
    {
      System.Int32 num = -1;
      System.Int32 size = _buffer.Size;
      if (size > 0)
      {
        System.Int32 num2 = 0;
        System.Int32 num3 = size - 1;
        bool flag = false;
        while (!flag)
        {
          num = (num2 + num3) / 2;
          DataItem dataItem = (DataItem) _buffer[num];
          System.Int32 num4 = key.CompareTo(dataItem.Key);
          if (num4 < 0)
          {
            num4 = -1;
          }
          if (num4 > 0)
          {
            num4 = 1;
          }
          switch (num4)
          {
            case -1:
            {
              num3 = num - 1;
              break;
            }

            case 0:
            {
              flag = true;
              break;
            }

            case 1:
            {
              num2 = num + 1;
              break;
            }

            case 2:
            {
              flag = true;
              num = -1;
              break;
            }
          }
          if (num3 < num2)
          {
            flag = true;
            num = -1;
          }
        }
      }
      return num;
    }

    /// <summary>
    /// Binary search returning the sorted insertion position for key, 0 when empty, with matchFound
    /// set when an equal key is found at that index.
    /// </summary>
    private int SeekIndex( string key, out bool matchFound)
    {
      System.Int32 num = -1;
      matchFound = false;
      System.Int32 size = _buffer.Size;
      if (size > 0)
      {
        System.Int32 num2 = 0;
        System.Int32 num3 = size - 1;
        bool flag = false;
        while (!flag)
        {
          num = (num2 + num3) / 2;
          DataItem dataItem = (DataItem) _buffer[num];
          System.Int32 num4 = key.CompareTo(dataItem.Key);
          if (num4 < 0)
          {
            num4 = -1;
          }
          if (num4 > 0)
          {
            num4 = 1;
          }
          switch (num4)
          {
            case -1:
            {
              if (num3 != num)
              {
                num3 = num;
              }
              else
              {
                num3 = num - 1;
              }
              break;
            }

            case 0:
            {
              flag = true;
              matchFound = true;
              break;
            }

            case 1:
            {
              if (num2 != num)
              {
                num2 = num;
              }
              else
              {
                num2 = num + 1;
              }
              // The candidate moves past the smaller item, so ending here gives the slot after it.
              num++;
              break;
            }

            case 2:
            {
              flag = true;
              num = -1;
              break;
            }
          }
          if (num3 < num2)
          {
            flag = true;
            if (num < 0)
            {
              num = 0;
            }
          }
        }
      }
      else
      {
        num = 0;
      }
      return num;
    }
  }
}
