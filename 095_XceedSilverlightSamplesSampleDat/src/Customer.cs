/*
 * Generates sample customer records and reports edits through INotifyPropertyChanged so that bound
 * views can refresh. Each new instance takes its identifier from a shared static counter. Every
 * public setter stores the value and raises PropertyChanged only when the value actually differs.
 * CreateCustomer builds a filled-in instance by drawing names, country and company from the
 * SampleDataProvider tables and formatting random numbers into address, phone, fax and postal code
 * text.
 */
using System;
using System.ComponentModel;
using Xceed.Silverlight.Compatibility;

namespace Xceed.Silverlight.Samples.SampleData
{
  public sealed class Customer : INotifyPropertyChanged
  {
    /// <summary>
    /// Shared by all instances and read-then-incremented in the constructor, so identifiers follow
    /// creation order: the first customer gets "0", the next "1", and so on.
    /// </summary>
    static int CustomerIDCache = 0;

    string m_customerID;
    string m_companyName;
    string m_contactName;
    string m_contactTitle;
    string m_address;
    string m_city;
    string m_region;
    string m_postalCode;
    string m_country;
    string m_phone;
    string m_fax;

    public Customer()
    {
      this.CustomerID = ( CustomerIDCache++ ).ToString();
    }

    public string CustomerID
    {
      get
      {
        return m_customerID;
      }
      internal set //not settable outside of the library
      {
        // Strings compare by value here, so assigning an equal string raises no event, while null
        // replacing a non-null value, or the reverse, counts as a change.
        if( m_customerID != value )
        {
          m_customerID = value;
          RaisePropertyChanged( "CustomerID" );
        }
      }
    }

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

    /// <summary>
    /// The customer is created before its properties are assigned, and nothing can subscribe in
    /// between, so the notifications raised here reach no handler. A caller passing a seeded Random
    /// gets the same customers again.
    /// </summary>
    public static Customer CreateCustomer( Random random )
    {
      // Next(2) yields 0 or 1, and the modulo leaves that unchanged; 0 picks the female name table
      // and title, and 1 picks the male ones.
      var gender = ( random.Next( 2 ) % 2 == 0 ) ? Genders.Female : Genders.Male;
      string firstName = ( gender == Genders.Female ) ? SampleDataProvider.FemaleFirstNames[ random.Next( SampleDataProvider.FemaleFirstNames.Length - 1 ) ] : SampleDataProvider.MaleFirstNames[ random.Next( SampleDataProvider.MaleFirstNames.Length - 1 ) ];
      string lastName = SampleDataProvider.LastNames[ random.Next( SampleDataProvider.LastNames.Length - 1 ) ];
      string title = ( gender == Genders.Female ) ? "Mrs" : "Mr";
      string country = SampleDataProvider.Countries[ random.Next( SampleDataProvider.Countries.Length - 1 ) ];
      string companyName = SampleDataProvider.Companies[ random.Next( SampleDataProvider.Companies.Length - 1 ) ].CompanyName;

      var customer = new Customer();
      // Next(9999) gives 0 through 9998 with no padding, producing text such as "42 Main Street".
      customer.Address = string.Format( "{0:D} Main Street", random.Next( 9999 ) );
      customer.City = string.Format( "{0}'s City", country );
      customer.CompanyName = companyName;
      customer.ContactName = string.Format( "{0} {1}", firstName, lastName );
      customer.ContactTitle = title;
      customer.Country = country;
      // D3 and D4 pad with leading zeros, so draws of 7, 42 and 305 format as "007-042-0305";
      // Phone below repeats the pattern with its own three draws.
      customer.Fax = string.Format( "{0:D3}-{1:D3}-{2:D4}", random.Next( 999 ), random.Next( 999 ), random.Next( 9999 ) );
      customer.Phone = string.Format( "{0:D3}-{1:D3}-{2:D4}", random.Next( 999 ), random.Next( 999 ), random.Next( 9999 ) );
      // Pads to five digits, so a draw of 123 becomes "00123".
      customer.PostalCode = string.Format( "{0:D5}", random.Next( 99999 ) );
      // The backing field starts as null, so assigning an empty string still counts as a change
      // and raises a notification.
      customer.Region = string.Empty;

      return customer;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Turns a null name into an empty string and copies the delegate to a local first, so a
    /// handler removed between the null check and the call cannot leave a null delegate to invoke.
    /// </summary>
    void RaisePropertyChanged( string propertyName )
    {
      if( propertyName == null )
        propertyName = string.Empty;

      var propChanged = PropertyChanged;

      if( propChanged == null )
        return;

      propChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }
  }
}
