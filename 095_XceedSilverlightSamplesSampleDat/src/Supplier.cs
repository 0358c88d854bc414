/*
 * Holds a supplier's identity, contact and address details as a bindable object. Each property
 * setter stores a new value and raises PropertyChanged with that property's name, and raises
 * nothing when the value is equal. The parameterless constructor assigns nothing, so a new
 * instance has SupplierID 0 and every string property null until set. SupplierID can only be
 * assigned within its own assembly, while the other properties are public.
 */
using System.ComponentModel;

namespace Xceed.Silverlight.Samples.SampleData
{
	public class Supplier : INotifyPropertyChanged
  {
    #region Fields

    /// <summary>
    /// Backing fields; each one is written only through its property setter, which is what ties a
    /// change notification to every update.
    /// </summary>
    private int m_supplierID;
    private string m_companyName;
    private string m_contactName;
    private string m_contactTitle;
    private string m_address;
    private string m_city;
    private string m_region;
    private string m_postalCode;
    private string m_country;
    private string m_phone;
    private string m_fax;
    private string m_homePage;
    #endregion Fields

    #region Constructor

    public Supplier()
    {
    }

    #endregion Constructor

    #region SupplierID

    public int SupplierID
    {
      get
      {
        return m_supplierID;
      }
      // The internal setter keeps the identifier read-only for code outside the assembly; the
      // event still fires when the value changes.
      internal set
      {
        if( m_supplierID != value )
        {
          m_supplierID = value;
          RaisePropertyChanged( "SupplierID" );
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
        // String != compares contents, so assigning null over null, or an equal string, leaves the
        // field and listeners untouched; replacing null with a value does raise the event.
        if( m_companyName != value )
        {
          m_companyName = value;
          RaisePropertyChanged( "CompanyName" );
        }
      }
    }

    #endregion

    #region ContactName

    public string ContactName
    {
      get
      {
        return m_contactName;
      }

      set
      {
        if( m_contactName != value )
        {
          m_contactName = value;
          RaisePropertyChanged( "ContactName" );
        }
      }
    }

    #endregion


    #region ContactTitle

    public string ContactTitle
    {
      get
      {
        return m_contactTitle;
      }

      set
      {
        if( m_contactTitle != value )
        {
          m_contactTitle = value;
          RaisePropertyChanged( "ContactTitle" );
        }
      }
    }

    #endregion

    #region Address

    public string Address
    {
      get
      {
        return m_address;
      }

      set
      {
        if( m_address != value )
        {
          m_address = value;
          RaisePropertyChanged( "Address" );
        }
      }
    }

    #endregion

    #region City

    public string City
    {
      get
      {
        return m_city;
      }

      set
      {
        if( m_city != value )
        {
          m_city = value;
          RaisePropertyChanged( "City" );
        }
      }
    }

    #endregion

    #region Region

    public string Region
    {
      get
      {
        return m_region;
      }

      set
      {
        if( m_region != value )
        {
          m_region = value;
          RaisePropertyChanged( "Region" );
        }
      }
    }

    #endregion

    #region PostalCode

    public string PostalCode
    {
      get
      {
        return m_postalCode;
      }

      set
      {
        if( m_postalCode != value )
        {
          m_postalCode = value;
          RaisePropertyChanged( "PostalCode" );
        }
      }
    }

    #endregion

    #region Country

    public string Country
    {
      get
      {
        return m_country;
      }

      set
      {
        if( m_country != value )
        {
          m_country = value;
          RaisePropertyChanged( "Country" );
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

    #region Fax

    public string Fax
    {
      get
      {
        return m_fax;
      }

      set
      {
        if( m_fax != value )
        {
          m_fax = value;
          RaisePropertyChanged( "Fax" );
        }
      }
    }

    #endregion

    #region Home Page

    /// <summary>
    /// The region label is "Home Page", but the property and notification name is HomePage;
    /// bindings must use HomePage.
    /// </summary>
    public string HomePage
    {
      get
      {
        return m_homePage;
      }

      set
      {
        if( m_homePage != value )
        {
          m_homePage = value;
          RaisePropertyChanged( "HomePage" );
        }
      }
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised by RaisePropertyChanged after the backing field is already updated, so handlers that
    /// read the property see the new value.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged( string propertyName )
    {
      // A null name is turned into an empty string before the event args are built; the setters
      // here always pass literal names, so this only guards against a null argument.
      if( propertyName == null )
        propertyName = string.Empty;

      // With no subscribers, no event args are built and nothing is raised.
      if( PropertyChanged == null )
        return;

      PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion Events
  }
}
