/*
 * Typed list of FtpItemInfo built on ListBase, with fixed-size and read-only flags set at
 * construction or together by Freeze. Each typed member forwards to a ListBase List* helper, and
 * OnValidate refuses any value that is not an FtpItemInfo.
 */
using System;

using Xceed.Utils.Collections;

namespace Xceed.Ftp
{

  public class FtpItemInfoList : ListBase
  {
    // Private Fields

    bool m_fixedSize;
    bool m_readOnly;

    // Internal Constructors

    internal FtpItemInfoList()
    {
    }

    internal FtpItemInfoList( bool fixedSize, bool readOnly )
    {
      m_fixedSize = fixedSize;
      m_readOnly = readOnly;
    }

    /// <summary>
    /// The flags are assigned only after AddRange, so while the values are being added the list is
    /// neither fixed-size nor read-only.
    /// </summary>
    internal FtpItemInfoList( FtpItemInfo[] values, bool fixedSize, bool readOnly )
    {
      this.AddRange( values );
      m_fixedSize = fixedSize;
      m_readOnly = readOnly;
    }

    /// <summary>
    /// Both flags stay false here, whatever the template list reports.
    /// </summary>
    internal FtpItemInfoList( FtpItemInfoList template )
      : base( template )
    {
    }

    // Public Properties

    public override bool IsFixedSize
    {
      get
      {
        return m_fixedSize;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return m_readOnly;
      }
    }

    // Public Methods

    public bool Contains( FtpItemInfo value )
    {
      return this.ListContains( value );
    }

    public int IndexOf( FtpItemInfo value )
    {
      return this.ListIndexOf( value );
    }

    public FtpItemInfo this[ int index ]
    {
      get
      {
        return ( FtpItemInfo )this.ListGetItem( index );
      }
      set
      {
        this.ListSetItem( index, value );
      }
    }

    public void RemoveAt( int index )
    {
      this.ListRemoveAt( index );
    }

    public void Insert( int index, FtpItemInfo value )
    {
      this.ListInsert( index, value );
    }

    public void Remove( FtpItemInfo value )
    {
      this.ListRemove( value );
    }

    public void Clear()
    {
      // if fixed size, the items are replaced by empty ones instead of being removed
      if( this.IsFixedSize )
      {
        // Count is read once; the loop only replaces items, so the count does not change while it
        // runs.
        int count = this.Count;

        for( int i = 0; i < count; i++ )
        {
          this[ i ] = FtpItemInfo.Empty;
        }
      }
      else
      {
        this.ListClear();
      }
    }

    public int Add( FtpItemInfo value )
    {
      return this.ListAdd( value );
    }

    public void AddRange( FtpItemInfo[] values )
    {
      // A null array throws NullReferenceException from the foreach.
      foreach( FtpItemInfo value in values )
      {
        this.Add( value );
      }
    }

    // Internal Methods

    internal void Freeze()
    {
      // ParseListing calls this on its result, after which the list reports itself as both
      // fixed-size and read-only.
      m_fixedSize = true;
      m_readOnly = true;
    }

    // Overrides

    protected override void OnValidate( object value )
    {
      base.OnValidate( value );

      // A null value also fails the is check and throws here.
      if( !( value is FtpItemInfo ) )
        throw new ArgumentException( "Only FtpItemInfo types can be added to an FtpItemInfoList.", "value" );
    }
  }
}
