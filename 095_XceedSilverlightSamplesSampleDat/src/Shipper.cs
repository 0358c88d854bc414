/*
 * Builds shipper records with sequential IDs and random sample company and phone values, and tells
 * bindings about changes through PropertyChanged. The constructor takes the next ID from a static
 * counter shared by every instance. CreateShipper then fills the other properties from the
 * caller's Random.
 */
using System;
using System.ComponentModel;

namespace Xceed.Silverlight.Samples.SampleData
{
  public sealed class Shipper : INotifyPropertyChanged
  {
    /// <summary>
    /// Counter shared by all Shipper instances; it only grows, so IDs follow creation order within
    /// the process.
    /// </summary>
    private static int ShipperIDIDCache;
    private int m_shipperID;
    private string m_companyName;
    private string m_phone;

    #region Constructor 

    public Shipper()
    {
      // Pre-increment means the first shipper gets ID 1 and the second gets ID 2.
      ShipperID = ++ShipperIDIDCache;
    }

    #endregion Constructor

    #region ShipperID

    public int ShipperID
    {
      get
      {
        return m_shipperID;
      }
      internal set
      {
        if( m_shipperID != value )
        {
          m_shipperID = value;
          RaisePropertyChanged( "ShipperID" );
        }
      }
    }

    #endregion

    #region CompanyName

    public string CompanyName
    {
      get
      {
        return m_companyName;
      }

      set
      {
        if( m_companyName != value )
        {
          m_companyName = value;
          RaisePropertyChanged( "CompanyName" );
        }
      }
    }

    #endregion

    #region Phone

    public string Phone
    {
      get
      {
        return m_phone;
      }

      set
      {
        if( m_phone != value )
        {
          m_phone = value;
          RaisePropertyChanged( "Phone" );
        }
      }
    }

    #endregion

    public static Shipper CreateShipper( Random random )
    {
      Shipper item = new Shipper();
      item.CompanyName = string.Format( "Company {0}", random.Next( 0, 10 ) );
      // Next(999) yields 0 to 998 and Next(9999) yields 0 to 9998, each zero-padded; for example,
      // 7, 45 and 12 give 007-045-0012.
      item.Phone = string.Format( "{0:D3}-{1:D3}-{2:D4}", random.Next( 999 ), random.Next( 999 ), random.Next( 9999 ) );
      return item;
    }

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged( string propertyName )
    {
      if( propertyName == null )
        propertyName = string.Empty;

      if( PropertyChanged == null )
        return;

      PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion Events
  }
}
