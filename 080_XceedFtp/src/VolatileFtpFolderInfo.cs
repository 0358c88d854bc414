using System;
using System.Collections;

namespace Xceed.Ftp
{
  /// <summary>
  /// CAUTION. This collection expires quickly. Use it only for quick, repeated
  /// access. Never use it to access the complete list of items, since it will
  /// not be aware of any item added or deleted on the server.
  /// </summary>
  internal class VolatileFtpFolderInfo
  {
    private object m_lock = new object();
    private Hashtable m_itemInfos = new Hashtable();
    private DateTime m_expiration = DateTime.MinValue;

    public VolatileFtpFolderInfo( FtpItemInfoList items, TimeSpan duration )
    {
      this.Update( items, duration );
    }

    public bool Expired
    {
      get 
      {
        // MinValue makes a discarded lookup report expired.
        return ( m_expiration <= DateTime.Now );
      }
    }

    public FtpItemInfo GetItemInfo( string name )
    {
      if( name == null )
      {
        throw new ArgumentNullException( "name" );
      }

      if( name.Length == 0 )
      {
        // An empty name yields FtpItemInfo.Empty rather than null.
        return FtpItemInfo.Empty;
      }

      lock( m_lock )
      {
        if( m_itemInfos.Contains( name ) )
        {
          return m_itemInfos[ name ] as FtpItemInfo;
        }
      }

      // Null means the name is not in this snapshot, not that it is absent on the server.
      return null;
    }

    public void Update( FtpItemInfoList items, TimeSpan duration )
    {
      if( duration <= TimeSpan.Zero )
      {
        throw new ArgumentException( 
          "The duration must be greater than zero.", "duration" );
      }

      // Set the new expiration date.
      m_expiration = DateTime.Now.Add( duration );

      // Refresh the item informations.
      lock( m_lock )
      {
        m_itemInfos.Clear();

        if( items != null )
        {
          foreach( FtpItemInfo item in items )
          {
            // Item names must be unique within items, because a repeated name makes Hashtable.Add
            // throw ArgumentException after the table was already cleared.
            m_itemInfos.Add( item.Name, item );
          }
        }
      }
    }

    public void Discard()
    {
      // Only the expiration is reset, so GetItemInfo still answers from the old entries until
      // Update is called.
      m_expiration = DateTime.MinValue;
    }

  }
}
