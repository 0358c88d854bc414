/*
 * Keeps a list of single-line strings. The hiding members reject values containing CR or LF, Add
 * splits multi-line text into one entry per line, and ToString joins entries with a CRLF after
 * each. The fixed-size and read-only flags are reported, set by Freeze and consulted by Clear.
 * Because the members use new rather than override, calls made through a List<string> reference
 * bypass these checks and behaviours.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.IO;

namespace Xceed.SSH.Client
{
  internal class StringList : List<string>
  {
    private bool m_fixedSize;
    private bool m_readOnly;

    public StringList()
    {
    }

    public StringList( bool fixedSize, bool readOnly )
    {
      m_fixedSize = fixedSize;
      m_readOnly = readOnly;
    }

    /// <summary>
    /// this.Add resolves to the splitting Add below, so a multi-line value becomes several entries.
    /// </summary>
    public StringList( string value, bool fixedSize, bool readOnly )
    {
      this.Add( value );

      m_fixedSize = fixedSize;
      m_readOnly = readOnly;
    }

    public StringList( string value )
      : this( value, true, true )
    {
    }

    public StringList( string[] values, bool fixedSize, bool readOnly )
    {
      this.AddRange( values );

      m_fixedSize = fixedSize;
      m_readOnly = readOnly;
    }

    public StringList( string[] values )
      : this( values, true, true )
    {
    }

    public StringList( StringList template )
      : base( template )
    {
    }

    public bool IsFixedSize
    {
      get
      {
        return m_fixedSize;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return m_readOnly;
      }
    }

    public new bool Contains( string value )
    {
      if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
      {
        throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
      }

      return base.Contains( value );
    }

    public new int IndexOf( string value )
    {
      if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
      {
        throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
      }

      return base.IndexOf( value );
    }

    public new string this[ int index ]
    {
      get
      {
        return base[ index ];
      }
      set
      {
        if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
        {
          throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
        }

        base[ index ] = value;
      }
    }

    public new void Insert( int index, string value )
    {
      if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
      {
        throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
      }

      base.Insert( index, value );
    }

    public new void Remove( string value )
    {
      if( ( value != null ) && ( value.IndexOfAny( new char[] { '\r', '\n' } ) != -1 ) )
      {
        throw new ArgumentException( "The value cannot contain a line feed or carriage return." );
      }

      base.Remove( value );
    }

    /// <summary>
    /// A fixed-size list keeps its Count and blanks each entry to an empty string instead of
    /// removing it.
    /// </summary>
    public new void Clear()
    {
      if( this.IsFixedSize == true )
      {
        for( int fixedIndex = 0; fixedIndex < this.Count; fixedIndex++ )
        {
          this[ fixedIndex ] = string.Empty;
        }
        return;
      }

      base.Clear();
    }

    public int AddOne( string value )
    {
      base.Add( value );

      return this.Count - 1;
    }

    /// <summary>
    /// Reads value line by line with StringReader, adds each line, and returns the index of the
    /// first line added, or -1 when value is empty. Adding "a\r\nb" to a two-item list creates
    /// entries 2 and 3 and returns 2. A null value makes StringReader throw ArgumentNullException.
    /// </summary>
    public int Add( string value )
    {
      int ret = -1;

      using( StringReader reader = new StringReader( value ) )
      {
        string line = null;
        while( ( line = reader.ReadLine() ) != null )
        {
          int index = this.AddOne( line );

          if( ret == -1 )
            ret = index;
        }
      }

      return ret;
    }

    /// <summary>
    /// Sizes the builder up front at each entry's length plus two for the CRLF. ["ab", "c"] gives a
    /// capacity of 7 and the result "ab\r\nc\r\n".
    /// </summary>
    public override string ToString()
    {
      int length = 0;

      for( int index = 0; index < this.Count; index++ )
      {
        length += this[ index ].Length + 2;  // Extra two bytes for carriage return and line feed.
      }

      StringBuilder stringBuilder = new StringBuilder( length );
      for( int index = 0; index < this.Count; index++ )
      {
        stringBuilder.Append( this[ index ] );
        stringBuilder.Append( '\r' );
        stringBuilder.Append( '\n' );
      }

      return stringBuilder.ToString();
    }

    /// <summary>
    /// Sets both flags to true; no member here sets them back to false.
    /// </summary>
    internal void Freeze()
    {
      m_fixedSize = true;
      m_readOnly = true;
    }
  }
}
