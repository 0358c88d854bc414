/*
 * Models a sales order whose ID comes from a static counter, with change notification on every
 * property and two ways to produce instances. CreateOrder builds a random order together with a
 * fresh Employee, Customer and Shipper whose IDs are set from its arguments, while Clone copies an
 * existing order field by field. Each setter compares with the stored value and calls
 * RaisePropertyChanged only on a change. Both paths go through the constructor, so each advances
 * the shared counter.
 */
using System;
using System.ComponentModel;

namespace Xceed.Silverlight.Samples.SampleData
{
  public sealed class Order : INotifyPropertyChanged
  {
    /// <summary>
    /// Last ID handed out, shared by all Order instances; starts at 0.
    /// </summary>
    private static int OrderIDCache;

    private int m_orderID;
    private int m_employeeID;
    private Employee m_employee;
    private string m_customerID;
    private Customer m_customer;
    private DateTime m_orderDate;
    private DateTime m_requiredDate;
    private DateTime? m_shippedDate;
    private int m_shipVia;
    private Shipper m_shipper;
    private double m_freight;
    private string m_shipName;
    private string m_shipAddress;
    private string m_shipCity;
    private string m_shipRegion;
    private string m_shipPostalCode;
    private string m_shipCountry;

    public Order()
    {
      // Pre-increment means the first order gets ID 1, the second 2, and so on; no handler can be
      // attached yet, so this notification reaches nobody.
      this.OrderID = ++OrderIDCache;
    }

    public int OrderID
    {
      get { return m_orderID; }
      // Internal setter: code outside this assembly can read the ID but not reassign it.
      internal set
      {
        if( m_orderID != value )
        {
          m_orderID = value;
          RaisePropertyChanged( "OrderID" );
        }
      }
    }

    public int EmployeeID
    {
      get { return m_employeeID; }
      set
      {
        if( m_employeeID != value )
        {
          m_employeeID = value;
          RaisePropertyChanged( "EmployeeID" );
        }
      }
    }

    public Employee Employee
    {
      get { return m_employee; }
      set
      {
        if( m_employee != value )
        {
          m_employee = value;
          RaisePropertyChanged( "Employee" );
        }
      }
    }

    public string CustomerID
    {
      get { return m_customerID; }
      set
      {
        if( m_customerID != value )
        {
          m_customerID = value;
          RaisePropertyChanged( "CustomerID" );
        }
      }
    }

    public Customer Customer
    {
      get { return m_customer; }
      set
      {
        if( m_customer != value )
        {
          m_customer = value;
          RaisePropertyChanged( "Customer" );
        }
      }
    }

    public DateTime OrderDate
    {
      get { return m_orderDate; }
      set
      {
        if( m_orderDate != value )
        {
          m_orderDate = value;
          RaisePropertyChanged( "OrderDate" );
        }
      }
    }

    public DateTime RequiredDate
    {
      get { return m_requiredDate; }
      set
      {
        if( m_requiredDate != value )
        {
          m_requiredDate = value;
          RaisePropertyChanged( "RequiredDate" );
        }
      }
    }

    /// <summary>
    /// Nullable comparison: null to null raises nothing, while null to a date or back raises
    /// ShippedDate.
    /// </summary>
    public DateTime? ShippedDate
    {
      get { return m_shippedDate; }
      set
      {
        if( m_shippedDate != value )
        {
          m_shippedDate = value;
          RaisePropertyChanged( "ShippedDate" );
        }
      }
    }

    public int ShipVia
    {
      get { return m_shipVia; }
      set
      {
        if( m_shipVia != value )
        {
          m_shipVia = value;
          RaisePropertyChanged( "ShipVia" );
        }
      }
    }

    public Shipper Shipper
    {
      get { return m_shipper; }
      set
      {
        if( m_shipper != value )
        {
          m_shipper = value;
          RaisePropertyChanged( "Shipper" );
        }
      }
    }

    public double Freight
    {
      get { return m_freight; }
      set
      {
        if( m_freight != value )
        {
          m_freight = value;
          RaisePropertyChanged( "Freight" );
        }
      }
    }

    public string ShipName
    {
      get { return m_shipName; }
      set
      {
        if( m_shipName != value )
        {
          m_shipName = value;
          RaisePropertyChanged( "ShipName" );
        }
      }
    }

    public string ShipAddress
    {
      get { return m_shipAddress; }
      set
      {
        if( m_shipAddress != value )
        {
          m_shipAddress = value;
          RaisePropertyChanged( "ShipAddress" );
        }
      }
    }

    public string ShipCity
    {
      get { return m_shipCity; }
      set
      {
        if( m_shipCity != value )
        {
          m_shipCity = value;
          RaisePropertyChanged( "ShipCity" );
        }
      }
    }

    public string ShipRegion
    {
      get { return m_shipRegion; }
      set
      {
        if( m_shipRegion != value )
        {
          m_shipRegion = value;
          RaisePropertyChanged( "ShipRegion" );
        }
      }
    }

    public string ShipPostalCode
    {
      get { return m_shipPostalCode; }
      set
      {
        if( m_shipPostalCode != value )
        {
          m_shipPostalCode = value;
          RaisePropertyChanged( "ShipPostalCode" );
        }
      }
    }

    public string ShipCountry
    {
      get { return m_shipCountry; }
      set
      {
        if( m_shipCountry != value )
        {
          m_shipCountry = value;
          RaisePropertyChanged( "ShipCountry" );
        }
      }
    }

    /// <summary>
    /// Copies every backing field directly, so the clone raises no PropertyChanged while being
    /// filled and gets no subscribers from the source. Creating it through new Order() still
    /// advances OrderIDCache, but that fresh ID is then overwritten, so source and clone share one
    /// OrderID while the counter moves on by one.
    /// </summary>
    public Order Clone()
    {
      Order _clone = new Order();
      _clone.m_orderID = this.m_orderID;
      _clone.m_customerID = this.m_customerID;
      // Customer, Employee and Shipper are assigned as they are, not recreated, so the clone
      // refers to the same related objects.
      _clone.m_customer = this.m_customer;
      _clone.m_employeeID = this.m_employeeID;
      _clone.m_employee = this.m_employee;
      _clone.m_freight = this.m_freight;
      _clone.m_orderDate = this.m_orderDate;
      _clone.m_requiredDate = this.m_requiredDate;
      _clone.m_shipAddress = this.m_shipAddress;
      _clone.m_shipCity = this.m_shipCity;
      _clone.m_shipCountry = this.m_shipCountry;
      _clone.m_shipName = this.m_shipName;
      _clone.m_shippedDate = this.m_shippedDate;
      _clone.m_shipPostalCode = this.m_shipPostalCode;
      _clone.m_shipRegion = this.m_shipRegion;
      _clone.m_shipVia = this.m_shipVia;
      _clone.m_shipper = this.m_shipper;

      return _clone;
    }

    /// <summary>
    /// Builds one random order; each call also makes a new Order, so OrderIDCache advances once per
    /// call. The employeeID, customerID and shipperID arguments become both the order's foreign
    /// keys and the IDs of the freshly created related objects, with customerID turned into a
    /// string.
    /// </summary>
    public static Order CreateOrder( Random random, int employeeID, int customerID, int shipperID )
    {
      DateTime _current = DateTime.Now;
      // random.Next(1, 365) yields 1 to 364 and scales every date below.
      int _diff = random.Next( 1, 365 );
      string _country = SampleDataProvider.Countries[ random.Next( SampleDataProvider.Countries.Length - 1 ) ];

      Employee _emp = Employee.CreateEmployee( random );
      _emp.EmployeeID = employeeID;

      Customer _cust = Customer.CreateCustomer( random );
      _cust.CustomerID = customerID.ToString();

      Shipper _shipper = Shipper.CreateShipper( random );
      _shipper.ShipperID = shipperID;

      // fabricate an order
      Order _product = new Order();
      _product.CustomerID = customerID.ToString();
      _product.Customer = _cust;
      _product.EmployeeID = employeeID;
      _product.Employee = _emp;
      // Whole part 5 to 99 plus a fraction in [0, 1), so freight lies in [5, 100).
      _product.Freight = random.Next( 5, 100 ) + random.NextDouble();
      // With _diff = 3: OrderDate is 30 days back, RequiredDate 30 days ahead and ShippedDate 3
      // days ahead of now, so the order date always precedes the shipped date, which precedes the
      // required date.
      _product.OrderDate = _current.AddDays( -10 * _diff );
      _product.RequiredDate = _current.AddDays( 10 * _diff );
      // Street number from 0 to 9998; ShipName below ranges from Company 0 to Company 9, and
      // ShipPostalCode is left null.
      _product.ShipAddress = string.Format( "{0:D} Main Street", random.Next( 9999 ) );
      _product.ShipCountry = _country;
      _product.ShipCity = string.Format( "{0}'s City", _country );
      _product.ShipName = string.Format( "Company {0}", random.Next( 0, 10 ) );
      _product.ShippedDate = _current.AddDays( _diff );
      _product.ShipRegion = string.Empty;
      _product.ShipVia = shipperID;
      _product.Shipper = _shipper;

      return _product;
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    private void RaisePropertyChanged( string propertyName )
    {
      // Null names are sent as an empty string, read by binding clients as all properties changed.
      if( propertyName == null )
        propertyName = string.Empty;

      if( PropertyChanged == null )
        return;

      this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }
    #endregion
  }
}
