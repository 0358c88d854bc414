/*
 * Plain data holder for one listing entry: name, type, size and timestamps. Its setters reject
 * null names, sizes below -1 and undefined item types. A shared Empty instance, marked by IsEmpty,
 * lets parsers report that a line produced no entry yet without returning null.
 */
using System;

using Xceed.Utils.Exceptions;

namespace Xceed.Ftp
{
  public class FtpItemInfo
  {
    // Private Fields

    private static FtpItemInfo mg_empty = new FtpItemInfo( true );

    string m_name = string.Empty;
    DateTime m_lastWriteDateTime = DateTime.MinValue;
    DateTime m_createdDateTime = DateTime.MinValue;
    DateTime? m_dateTime;
    /// <summary>
    /// -1 is both the initial size and the lowest value the Size setter accepts.
    /// </summary>
    long m_size = -1;
    bool m_empty = false;
    FtpItemType m_type = default( FtpItemType );

    // Protected Constructors

    protected internal FtpItemInfo()
    {
    }

    // Private Constructors

    private FtpItemInfo( bool empty )
    {
      if( !empty )
        throw new ArgumentException( "This constructor can only be passed a \"true\" value." );

      m_empty = true;
    }

    // Public Properties

    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Name" );

        m_name = value;
      }
    }

    public DateTime LastWrite
    {
      get
      {
        return m_lastWriteDateTime;
      }
      set
      {
        m_lastWriteDateTime = value;
      }
    }

    public DateTime Created
    {
      get
      {
        return m_createdDateTime;
      }
      set
      {
        m_createdDateTime = value;
      }
    }

    public DateTime DateTime
    {
      get
      {
        // Until DateTime is set explicitly it reports LastWrite, so a parser that fills only
        // LastWrite still supplies a DateTime.
        if( !m_dateTime.HasValue )
          return m_lastWriteDateTime;
        else
          return m_dateTime.Value;
      }
      set
      {
        m_dateTime = value;
      }
    }

    public long Size
    {
      get
      {
        return m_size;
      }
      set
      {
        if( value < -1 )
          ThrowException.ThrowArgumentOutOfRangeException( "Size", value, "The size cannot be less than -1." );

        m_size = value;
      }
    }

    public FtpItemType Type
    {
      get
      {
        return m_type;
      }
      set
      {
        // Enum.IsDefined refuses integers cast to FtpItemType that match none of its declared
        // values.
        if( ! Enum.IsDefined( typeof( FtpItemType ), value ) )
          throw new ArgumentException( "The item type is invalid.", "Type" );

        m_type = value;
      }
    }

    public static FtpItemInfo Empty
    {
      get
      {
        return mg_empty;
      }
    }

    public bool IsEmpty
    {
      get
      {
        return m_empty;
      }
    }
  }
}
