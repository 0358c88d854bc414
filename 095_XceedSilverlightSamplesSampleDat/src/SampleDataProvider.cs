/*
 * Supplies repeatable sample data for the Silverlight samples: fixed tables of names, countries,
 * companies and quote values, plus generators that build observable collections of employees,
 * customers, shippers, contacts, quotes and orders. Each generator starts from a Random created
 * with the same fixed seed, so repeated calls with the same arguments consume the same random
 * draws. Northwind collections are built once through a lazily created singleton and returned as
 * the same objects by the Shared properties. GetOrders and GetProducts instead wrap clones of the
 * shared items in new collections. The cities dictionary is derived from cloned orders and cached
 * in a static field on first access.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Xceed.Silverlight.Samples.SampleData
{
  /// <summary>
  /// Sealed, with a private constructor, so the only instance is the one the Instance property
  /// creates; callers go through the static members.
  /// </summary>
  public sealed class SampleDataProvider
  {
    /// <summary>
    /// Source tables for generated people; readonly fixes only the array reference, so any code in
    /// the assembly can still overwrite individual elements.
    /// </summary>
    internal static readonly String[] MaleFirstNames = { "Albert", "Andrew", "Bob", "Ben", "Carl", "Chris", "Denis", "Eric", "Frank", 
      "Glen", "Gladis", "Jay", "Homer", "Hubert", "Ken", "Kyle",  "Mark", "Mike", "Norbert", "Nick", "Paul", "Peter", "Richard", 
      "Roy", "Stephan", "Steven", "Stewe", "Wilson", "Walace", "Xavier" };
    internal static readonly String[] FemaleFirstNames = { "Annick", "Amelia", "Cassandra", "Carla", "Diana", "Erika", "Ele", "Eve",
      "France", "Elizabeth", "Jannis", "Juliet", "Monica", "Natalia", "Paula", "Rachel", "Stephany", "Sylvia", "Tulip", "Tania" };

    /// <summary>
    /// Internal like the other tables, so other types in the assembly can read it directly.
    /// </summary>
    internal static readonly String[] LastNames = { "Smith", "Johnson", "Williams", "Jones", "Brown", "Davis", "Miller", "Wilson", "Moore",
    "Taylor", "Anderson", "Thomas", "Jackson", 	"White", "Harris", "Martin", "Thompson", "Garcia", "Martinez", "Robinson",
    "Clark", "Rodriguez", 	"Lewis", "Lee", 	"Walker", "Hall", "Allen", "Young", "Hernandez", "King", "Wright", "Lopez", "Hill",
    "Scott", 	"Green",  "Adams", "Baker", "Gonzalez", "Nelson", "Carter", "Mitchell", "Perez", "Roberts", "Turner", "Philips", "Campbell",
    "Parker", "Evans", "Edwards", "Simpson", "Collins" };

    /// <summary>
    /// Two road types for building street addresses elsewhere in the assembly.
    /// </summary>
    internal static readonly String[] RoadTypes = { "Street", "Avenue" };

    /// <summary>
    /// The 27 entries here set the default maxCountries in the two shorter GenerateContactList
    /// overloads.
    /// </summary>
    internal static readonly String[] Countries =
    {
      "Argentina", "Australia", "Austria", "Belgium", "Brazil", "Canada",
      "Denmark", "Finland", "France", "Germany", "Ireland", "Italy",
      "Japan", "Mexico", "Netherlands", "Norway", "Poland", "Portugal",
      "Russia", "Singapore", "Spain", "Sudan", "Sweden", "Switzerland",
      "UK", "USA", "Venezuela"
    };

    /// <summary>
    /// Quote generation walks this array in order, so its order fixes which company each QuoteID
    /// maps to and which companies survive a smaller maxQuoteCount.
    /// </summary>
    internal static readonly CompanyInfo[] Companies = new CompanyInfo[] {
      new CompanyInfo {Symbol="ALFU", CompanyName="Alfreds Futterkiste"},
      new CompanyInfo {Symbol="ATEH", CompanyName="Ana Trujillo Emparedados y helados"},
      new CompanyInfo {Symbol="ANMT", CompanyName="Antonio Moreno Taquería"},
      new CompanyInfo {Symbol="ARHN", CompanyName="Around the Horn"},
      new CompanyInfo {Symbol="BRGS", CompanyName="Berglunds snabbköp"},
      new CompanyInfo {Symbol="BRSD", CompanyName="Blauer See Delikatessen"},
      new CompanyInfo {Symbol="BLPF", CompanyName="Blondel père et fils"},
      new CompanyInfo {Symbol="BOCP", CompanyName="Bólido Comidas preparadas"},
      new CompanyInfo {Symbol="BNAP", CompanyName="Bon app'"},
      new CompanyInfo {Symbol="BTMDM", CompanyName="Bottom-Dollar Markets"},
      new CompanyInfo {Symbol="BBRV", CompanyName="B's Beverages"},
      new CompanyInfo {Symbol="CCPL", CompanyName="Cactus Comidas para llevar"},
      new CompanyInfo {Symbol="CCLM", CompanyName="Centro comercial Moctezuma"},
      new CompanyInfo {Symbol="CSYC", CompanyName="Chop-suey Chinese"},
      new CompanyInfo {Symbol="COMO", CompanyName="Comércio Mineiro"},
      new CompanyInfo {Symbol="CONH", CompanyName="Consolidated Holdings"},
      new CompanyInfo {Symbol="DRDEL", CompanyName="Drachenblut Delikatessen"},
      new CompanyInfo {Symbol="MOEN", CompanyName="Du monde entier"},
      new CompanyInfo {Symbol="ESTC", CompanyName="Eastern Connection"},
      new CompanyInfo {Symbol="ERNH", CompanyName="Ernst Handel"},
      new CompanyInfo {Symbol="FAMA", CompanyName="Familia Arquibaldo"},
      new CompanyInfo {Symbol="FISSA", CompanyName="FISSA Fabrica Inter. Salchichas S.A."},
      new CompanyInfo {Symbol="FOLG", CompanyName="Folies gourmandes"},
      new CompanyInfo {Symbol="FOLK", CompanyName="Folk och fä HB"},
      new CompanyInfo {Symbol="FRANK", CompanyName="Frankenversand"},
      new CompanyInfo {Symbol="FRRES", CompanyName="France restauration"},
      new CompanyInfo {Symbol="FSPA", CompanyName="Franchi S.p.A."},
      new CompanyInfo {Symbol="FBFM", CompanyName="Furia Bacalhau e Frutos do Mar"},
      new CompanyInfo {Symbol="GALG", CompanyName="Galería del gastrónomo"},
      new CompanyInfo {Symbol="GODO", CompanyName="Godos Cocina Típica"},
      new CompanyInfo {Symbol="GOUR", CompanyName="Gourmet Lanchonetes"},
      new CompanyInfo {Symbol="GLFM", CompanyName="Great Lakes Food Market"},
      new CompanyInfo {Symbol="GROS", CompanyName="GROSELLA-Restaurante"},
      new CompanyInfo {Symbol="HANC", CompanyName="Hanari Carnes"},
      new CompanyInfo {Symbol="HILA", CompanyName="HILARIÓN-Abastos"},
      new CompanyInfo {Symbol="HCIS", CompanyName="Hungry Coyote Import Store"},
      new CompanyInfo {Symbol="HOANG", CompanyName="Hungry Owl All-Night Grocers"},
      new CompanyInfo {Symbol="ISLT", CompanyName="Island Trading"},
      new CompanyInfo {Symbol="KONI", CompanyName="Königlich Essen"},
      new CompanyInfo {Symbol="COAB", CompanyName="La corne d'abondance"},
      new CompanyInfo {Symbol="MAIS", CompanyName="La maison d'Asie"},
      new CompanyInfo {Symbol="LAUG", CompanyName="Laughing Bacchus Wine Cellars"},
      new CompanyInfo {Symbol="LAZYK", CompanyName="Lazy K Kountry Store"},
      new CompanyInfo {Symbol="LEHN", CompanyName="Lehmanns Marktstand"},
      new CompanyInfo {Symbol="LSNS", CompanyName="Let's Stop N Shop"},
      new CompanyInfo {Symbol="LILA", CompanyName="LILA-Supermercado"},
      new CompanyInfo {Symbol="LINO", CompanyName="LINO-Delicateses"},
      new CompanyInfo {Symbol="LONE", CompanyName="Lonesome Pine Restaurant"},
      new CompanyInfo {Symbol="MGAR", CompanyName="Magazzini Alimentari Riuniti"},
      new CompanyInfo {Symbol="MADY", CompanyName="Maison Dewey"},
      new CompanyInfo {Symbol="MPAD", CompanyName="Mère Paillarde"},
      new CompanyInfo {Symbol="MORG", CompanyName="Morgenstern Gesundkost"},
      new CompanyInfo {Symbol="NHSH", CompanyName="North/South"},
      new CompanyInfo {Symbol="OCAT", CompanyName="Océano Atlántico Ltda."},
      new CompanyInfo {Symbol="OLDWD", CompanyName="Old World Delicatessen"},
      new CompanyInfo {Symbol="OTTI", CompanyName="Ottilies Käseladen"},
      new CompanyInfo {Symbol="PARIS", CompanyName="Paris spécialités"},
      new CompanyInfo {Symbol="PERCC", CompanyName="Pericles Comidas clásicas"},
      new CompanyInfo {Symbol="PICO", CompanyName="Piccolo und mehr"},
      new CompanyInfo {Symbol="PRINC", CompanyName="Princesa Isabel Vinhos"},
      new CompanyInfo {Symbol="QUED", CompanyName="Que Delícia"},
      new CompanyInfo {Symbol="QUECZ", CompanyName="Queen Cozinha"},
      new CompanyInfo {Symbol="QUKS", CompanyName="QUICK-Stop"},
      new CompanyInfo {Symbol="RANCH", CompanyName="Rancho grande"},
      new CompanyInfo {Symbol="RATT", CompanyName="Rattlesnake Canyon Grocery"},
      new CompanyInfo {Symbol="REGG", CompanyName="Reggiani Caseifici"},
      new CompanyInfo {Symbol="RICA", CompanyName="Ricardo Adocicados"},
      new CompanyInfo {Symbol="RICH", CompanyName="Richter Supermarkt"},
      new CompanyInfo {Symbol="ROME", CompanyName="Romero y tomillo"},
      new CompanyInfo {Symbol="SANT", CompanyName="Santé Gourmet"},
      new CompanyInfo {Symbol="SVALT", CompanyName="Save-a-lot Markets"},
      new CompanyInfo {Symbol="SSEA", CompanyName="Seven Seas Imports"},
      new CompanyInfo {Symbol="SIMB", CompanyName="Simons bistro"},
      new CompanyInfo {Symbol="SPEC", CompanyName="Spécialités du monde"},
      new CompanyInfo {Symbol="SPLT", CompanyName="Split Rail Beer &amp; Ale"},
      new CompanyInfo {Symbol="SUPD", CompanyName="Suprêmes délices"},
      new CompanyInfo {Symbol="BIGC", CompanyName="The Big Cheese"},
      new CompanyInfo {Symbol="CRKRB", CompanyName="The Cracker Box"},
      new CompanyInfo {Symbol="TOMS", CompanyName="Toms Spezialitäten"},
      new CompanyInfo {Symbol="TORTR", CompanyName="Tortuga Restaurante"},
      new CompanyInfo {Symbol="TRAD", CompanyName="Tradição Hipermercados"},
      new CompanyInfo {Symbol="TRAIL", CompanyName="Trail's Head Gourmet Provisioners"},
      new CompanyInfo {Symbol="VAFF", CompanyName="Vaffeljernet"},
      new CompanyInfo {Symbol="VICTS", CompanyName="Victuailles en stock"},
      new CompanyInfo {Symbol="VINCH", CompanyName="Vins et alcools Chevalier"},
      new CompanyInfo {Symbol="DIEWK", CompanyName="Die Wandernde Kuh"},
      new CompanyInfo {Symbol="WARTH", CompanyName="Wartian Herkku"},
      new CompanyInfo {Symbol="WELL", CompanyName="Wellington Importadora"},
      new CompanyInfo {Symbol="WHTCM", CompanyName="White Clover Markets"},
      new CompanyInfo {Symbol="WILKA", CompanyName="Wilman Kala"},
      new CompanyInfo {Symbol="WOLKS", CompanyName="Wolski Zajazd"} };

    /// <summary>
    /// Six market names, readable by any code in the assembly.
    /// </summary>
    internal static readonly string[] ExchangeMarkets = { "New York","Toronto","Tokyo","Nasdaq","London","Frankfurt" };

    //prices are "realistic" for the normalized prices
    internal static readonly QuoteValueInfo[] QuoteValues = {
      new QuoteValueInfo {  High=208.21,  Low=156.78, Open=164.99, Price=151.29, PERatio=5.37, OutstandingShares=12973013, HighWeek=223.87, LowWeek=132.34, HighMonth=225.11, LowMonth=130.43, HighYtd=231.56, LowYtd=120.88},
      new QuoteValueInfo {  High=75.66,  Low=71.24, Open=72.33,   Price=74.69,  PERatio=12.21, OutstandingShares=1974082,   HighWeek=80.32,  LowWeek=70.45,  HighMonth=82.30,  LowMonth=65.36,  HighYtd=82.30,  LowYtd=50.21},
      new QuoteValueInfo {  High=23.16,  Low=17.83, Open=20.55,   Price=22.91,  PERatio=2.34,  OutstandingShares=1284376,   HighWeek=26.89,  LowWeek=15.50,  HighMonth=29.45,  LowMonth=15.50,  HighYtd=30.01,  LowYtd=15.15},
      new QuoteValueInfo {  High=55.84,  Low=42.69, Open=43.23,   Price=55.84,  PERatio=15.72, OutstandingShares=2684789,   HighWeek=56.91,  LowWeek=40.58,  HighMonth=58.33,  LowMonth=40.02,  HighYtd=59.77,  LowYtd=38.77},
      new QuoteValueInfo {  High=155.11, Low=145.69,Open=152.68,  Price=153.44, PERatio=10.25, OutstandingShares=1586472,   HighWeek=160.88, LowWeek=143.51, HighMonth=168.99, LowMonth=143.51, HighYtd=189.42, LowYtd=135.64},
      new QuoteValueInfo {  High=122.47, Low=110.47,Open=111.89,  Price=121.55, PERatio=9.88,  OutstandingShares=1862168,   HighWeek=124.11, LowWeek=105.46, HighMonth=126.56, LowMonth=103.81, HighYtd=130.47, LowYtd=102.55} };

    //used to make sure we can open multiple windows with the same generated data
    static SampleDataProvider InstanceCache;

    /// <summary>
    /// Lazily creates the single instance on first read and returns that same object afterwards;
    /// there is no locking around the null check.
    /// </summary>
    static SampleDataProvider Instance
    {
      get 
      {
        // Only the first access reaches the constructor; later reads return the cached object.
        if (SampleDataProvider.InstanceCache == null)
        {
          SampleDataProvider.InstanceCache = new SampleDataProvider();
        }

        return SampleDataProvider.InstanceCache;
      }
    }

    /// <summary>
    /// Private, so no code outside this class can create a second provider that would hold a
    /// separate set of shared collections.
    /// </summary>
    private SampleDataProvider()
    {
    }

    //note : we have some code that needs to keep the same collections sparsed in different window (ex: checking if the instance of someone was correctly updated ect), this is why we keep the same collection
    // or the same data (ex :orders) for all our window, since its simpler than reloading, etc. For the moment, working with the same instance without checking if values are
    // equals will do.

    NorthwindCollections SharedNorthwindCollections
    {
      get;
      set;
    }

    /// <summary>
    /// Builds the NorthwindCollections only on first request, so every Shared property and
    /// GetOrders/GetProducts read from the same underlying collections.
    /// </summary>
    static NorthwindCollections GetNorthwindCollections()
    {
      // Both the Instance read and this null check happen on every call, but the constructor runs
      // only once for the process.
      if (SampleDataProvider.Instance.SharedNorthwindCollections == null)
        SampleDataProvider.Instance.SharedNorthwindCollections = new NorthwindCollections();

      return SampleDataProvider.Instance.SharedNorthwindCollections;
    }

    /// <summary>
    /// Null until SharedCitiesByCountries first runs; after that it holds the dictionary that every
    /// later read returns.
    /// </summary>
    static Dictionary<string, List<City>> m_citiesByCountry = null;

    /// <summary>
    /// Builds a country-to-cities map from the ship country and ship city of each order, then
    /// caches it, so later reads return the same dictionary and list objects.
    /// </summary>
    public static Dictionary<string, List<City>> SharedCitiesByCountries
    {
      get
      {
        if (m_citiesByCountry != null)
          return m_citiesByCountry;

        // A fresh generator with the fixed seed, so the numbers given to each City come out the
        // same whenever the orders are the same.
        Random random = GetNewRandomNumberGenerator();
        // Reads orders through GetOrders, so the map is built from clones and not from the shared
        // order collection.
        ObservableCollection<Order> orders = GetOrders();

        m_citiesByCountry = new Dictionary<string, List<City>>();

        // Orders are visited in collection order, so within a country the cities appear in the
        // order of their first shipment.
        foreach (var order in orders)
        {
          List<City> citiesForCountry;

          //create a list of city in the entry for the current country
          if (!m_citiesByCountry.TryGetValue(order.ShipCountry, out citiesForCountry))
          {
            // The first order for a country creates that country's list with its ship city as the
            // first entry.
            citiesForCountry = new List<City>();
            // random.Next(999) returns a value from 0 to 998 inclusive; each new city consumes one
            // draw.
            citiesForCountry.Add(new City(order.ShipCity, random.Next(999)));
            m_citiesByCountry.Add(order.ShipCountry, citiesForCountry);
          }
          else
          {
            //check if we already have this city, otherwise create a new City
            bool cityAlreadyExists = false;
            // A linear search by name; a city repeated in later orders is skipped, so the first
            // City built for a name is the one kept, with its first number.
            foreach (var city in citiesForCountry)
            {
              if (city.Name == order.ShipCity)
              {
                cityAlreadyExists = true;
                break;
              }
            }

            // Only unseen names add a City and consume a random draw, so duplicates do not shift
            // the numbers given to later cities.
            if (!cityAlreadyExists)
              citiesForCountry.Add(new City(order.ShipCity, random.Next(999)));

          }
        }

        return m_citiesByCountry;
      }
    }

    /// <summary>
    /// Returns the shared collection object itself, so changes made through it are seen by every
    /// caller of this property.
    /// </summary>
    public static ObservableCollection<Employee> SharedEmployees
    {
      get
      {
        return SampleDataProvider.GetNorthwindCollections().Employees;
      }
    }

    public static ObservableCollection<Customer> SharedCustomers
    {
      get
      {
        return SampleDataProvider.GetNorthwindCollections().Customers;
      }
    }

    public static ObservableCollection<Shipper> SharedShippers
    {
      get
      {
        return SampleDataProvider.GetNorthwindCollections().Shippers;
      }
    }

    public static ObservableCollection<Supplier> SharedSuppliers
    {
      get
      {
        return SampleDataProvider.GetNorthwindCollections().Suppliers;
      }
    }

    public static ObservableCollection<Category> SharedCategories
    {
      get
      {
        return SampleDataProvider.GetNorthwindCollections().Categories;
      }
    }

    /// <summary>
    /// Returns a new collection holding Order.Clone() of each shared order, so adding or removing
    /// items in the result does not change the shared collection.
    /// </summary>
    public static ObservableCollection<Order> GetOrders()
    {
      ObservableCollection<Order> sharedOrders = SampleDataProvider.GetNorthwindCollections().Orders;
      ObservableCollection<Order> orders = new ObservableCollection<Order>();

      // Clones keep the order of the shared collection.
      foreach (Order order in sharedOrders)
      {
        orders.Add(order.Clone());
      }
      return orders;
    }

    /// <summary>
    /// Same pattern as GetOrders: a fresh collection of Product.Clone() results in the shared
    /// order.
    /// </summary>
    public static ObservableCollection<Product> GetProducts()
    {
      ObservableCollection<Product> sharedProducts = SampleDataProvider.GetNorthwindCollections().Products;
      ObservableCollection<Product> products = new ObservableCollection<Product>();

      foreach (Product product in sharedProducts)
      {
        products.Add(product.Clone());
      }

      return products;
    }

    /// <summary>
    /// Builds 25 objects for default-editor samples; the seed fixes the random draws, but dates are
    /// offset from DateTime.Now, so they change between runs.
    /// </summary>
    public static ObservableCollection<DefaultEditorBusinessObject> GetDefaultEditorBusinessObjects()
    {
      Random random = SampleDataProvider.GetNewRandomNumberGenerator();
      DateTime baseDate = DateTime.Now;
      ObservableCollection<DefaultEditorBusinessObject> list = new ObservableCollection<DefaultEditorBusinessObject>();

      for (int i = 0; i < 25; i++)
      {
        DefaultEditorBusinessObject obj = new DefaultEditorBusinessObject();
        // Next(0, 2) returns 0 or 1, so the flag is true about half the time.
        obj.BooleanField = (random.Next(0, 2) > 0);
        // Adds 0 to 364 whole days to the current moment, keeping the time of day.
        obj.DateTimeField = baseDate.AddDays(random.Next(0, 365));
        // Next(1000, 9999) yields 1000 to 9998; adding NextDouble() and rounding gives, for
        // example, 4321 + 0.4567 = 4321.46.
        obj.DoubleField = Math.Round((double)random.Next(1000, 9999) + random.NextDouble(), 2);
        // Only 0 or 1 is drawn, so the field is SelectionMode.Single or SelectionMode.Multiple,
        // never Extended.
        obj.EnumField = (SelectionMode)random.Next(0, 2);
        // D4 pads the non-negative draw to at least four digits, so 42 becomes "GUID-0042", while
        // large draws print all their digits.
        obj.TextField = string.Format("GUID-{0:D4}", random.Next());

        list.Add(obj);
      }

      return list;
    }

    /// <summary>
    /// Each call reseeds, so two calls with the same count produce the same generated values.
    /// </summary>
    public static ObservableCollection<Employee> GenerateEmployeesCollection(int employeeCount) //perf test scenario
    {
      Random random = SampleDataProvider.GetNewRandomNumberGenerator();

      return SampleDataProvider.GenerateRandomEmployees(random, employeeCount);
    }

    /// <summary>
    /// Remote validation simulation off and every country allowed.
    /// </summary>
    public static ObservableCollection<Contact> GenerateContactList(int contactCount)
    {
      return SampleDataProvider.GenerateContactList(contactCount, false);
    }

    public static ObservableCollection<Contact> GenerateContactList(int contactCount, bool isRemoteValidationSimulationEnabled)
    {
      // Passes Countries.Length, so all 27 countries are available.
      return SampleDataProvider.GenerateContactList(contactCount, isRemoteValidationSimulationEnabled, SampleDataProvider.Countries.Length);
    }

    /// <summary>
    /// The full overload; the other two fill in defaults and end here with a freshly seeded
    /// generator.
    /// </summary>
    public static ObservableCollection<Contact> GenerateContactList(int contactCount, bool isRemoteValidationSimulationEnabled, int maxCountries)
    {
      Random random = SampleDataProvider.GetNewRandomNumberGenerator();

      return SampleDataProvider.GenerateRandomContacts(random, contactCount, isRemoteValidationSimulationEnabled, maxCountries);
    }

    /// <summary>
    /// Requests one quote per company in the Companies table.
    /// </summary>
    public static ObservableCollection<Quote> GenerateQuoteList()
    {
      return SampleDataProvider.GenerateQuoteList(SampleDataProvider.Companies.Length);
    }

    public static ObservableCollection<Quote> GenerateQuoteList(int maxQuoteCount)
    {
      Random random = SampleDataProvider.GetNewRandomNumberGenerator();

      // The count is clamped to Companies.Length inside GenerateRandomQuotes.
      return SampleDataProvider.GenerateRandomQuotes(random, maxQuoteCount);
    }

    /// <summary>
    /// A freshly seeded generator per call, with the default related counts applied by the
    /// two-argument GenerateRandomOrders.
    /// </summary>
    ObservableCollection<Order> GenerateOrdersCollection(int orderCount) //perf test scenario
    {
      Random random = SampleDataProvider.GetNewRandomNumberGenerator();

      return SampleDataProvider.GenerateRandomOrders(random, orderCount);
    }

    /// <summary>
    /// Returns the orders together with the employees, customers and shippers generated for them
    /// through the out parameters.
    /// </summary>
    ObservableCollection<Order> GenerateOrdersAndRelationCollections(int orderCount, out ObservableCollection<Employee> employees, int employeeCount,
      out ObservableCollection<Customer> customers, int customerCount, out ObservableCollection<Shipper> shippers, int shipperCount)
    {
      Random random = SampleDataProvider.GetNewRandomNumberGenerator();

      return SampleDataProvider.GenerateRandomOrders(random, orderCount, out employees, employeeCount, out customers, customerCount, out shippers, shipperCount);
    }

    /// <summary>
    /// The seed is constant, so each caller gets an identical sequence of draws; sharing one
    /// generator across steps keeps later values depending on earlier draws.
    /// </summary>
    static Random GetNewRandomNumberGenerator()
    {
      return new Random(123456);
    }

    /// <summary>
    /// IDs are the loop index as text, "0" up to customerCount - 1; Customer.CreateCustomer
    /// consumes draws from the shared generator.
    /// </summary>
    static ObservableCollection<Customer> GenerateRandomCustomers(Random random, int customerCount)
    {
      ObservableCollection<Customer> customers = new ObservableCollection<Customer>();

      for (int i = 0; i < customerCount; i++)
      {
        Customer customer = Customer.CreateCustomer(random);
        // Overwrites any ID that CreateCustomer set, so IDs follow collection position.
        customer.CustomerID = i.ToString();

        customers.Add(customer);
      }

      return customers;
    }

    /// <summary>
    /// EmployeeID is the zero-based position, 0 to employeeCount - 1; a count of zero or less
    /// yields an empty collection.
    /// </summary>
    static ObservableCollection<Employee> GenerateRandomEmployees(Random random, int employeeCount)
    {
      ObservableCollection<Employee> employees = new ObservableCollection<Employee>();

      for (int i = 0; i < employeeCount; i++)
      {
        Employee employee = Employee.CreateEmployee(random);
        employee.EmployeeID = i;

        employees.Add(employee);
      }

      return employees;
    }

    /// <summary>
    /// Each contact is built from the same generator in turn, with ContactID set to its position.
    /// </summary>
    static ObservableCollection<Contact> GenerateRandomContacts(Random random, int contactCount,
      bool isRemoteValidationSimulationEnabled, int maxCountries)
    {
      ObservableCollection<Contact> contacts = new ObservableCollection<Contact>();

      for (int i = 0; i < contactCount; i++)
      {
        Contact contact = Contact.CreateContact(random, isRemoteValidationSimulationEnabled, maxCountries);
        contact.ContactID = i;

        contacts.Add(contact);
      }

      return contacts;
    }

    /// <summary>
    /// Uses fixed counts of 10 employees, 50 customers and 4 shippers, and discards those related
    /// collections once the orders are built.
    /// </summary>
    static ObservableCollection<Order> GenerateRandomOrders(Random random, int orderCount)
    {
      ObservableCollection<Employee> employees;
      int employeeCount = 10;
      ObservableCollection<Customer> customers;
      int customerCount = 50;
      ObservableCollection<Shipper> shippers;
      int shipperCount = 4;

      return SampleDataProvider.GenerateRandomOrders(random, orderCount, out employees, employeeCount, out customers, customerCount, out shippers, shipperCount);
    }

    /// <summary>
    /// Related collections are generated first and in this order from one generator, so reordering
    /// these calls would change every generated value after them.
    /// </summary>
    static ObservableCollection<Order> GenerateRandomOrders(Random random, int orderCount, out ObservableCollection<Employee> employees, int employeeCount,
      out ObservableCollection<Customer> customers, int customerCount, out ObservableCollection<Shipper> shippers, int shipperCount)
    {
      ObservableCollection<Order> orders = new ObservableCollection<Order>();

      employees = SampleDataProvider.GenerateRandomEmployees(random, employeeCount);
      customers = SampleDataProvider.GenerateRandomCustomers(random, customerCount);
      shippers = SampleDataProvider.GenerateRandomShippers(random, shipperCount);
      // The three indexes are passed to Order.CreateOrder as each order's employee, customer and
      // shipper positions.
      Int32 empIndex = 0;
      Int32 custIndex = 0;
      Int32 shipIndex = 0;
      DateTime baseDate = DateTime.Now;

      for (int i = 0; i < orderCount; i++)
      {
        // Cycles the shipper index, so with 4 shippers the orders get 0, 1, 2, 3, 0, ...; the
        // guard keeps a zero count from reaching the modulo.
        shipIndex = (shipperCount > 0) ? i % shipperCount : 0;
        Order order = Order.CreateOrder(random, empIndex, custIndex, shipIndex);
        order.OrderID = i;

        // Advances the customer index through a wrap that skips 0 after the first order: with 50
        // customers the sequence is 0, 1, 2, ..., 50, then 51 % 51 = 0 raised to 1, and then 2
        // onward.
        custIndex = Math.Max(1, (custIndex = custIndex + 1) % (customerCount + 1));
        // The employee index follows the same pattern: with 10 employees it runs 0, 1, ..., 10,
        // then back to 1.
        empIndex = Math.Max(1, (empIndex = empIndex + 1) % (employeeCount + 1));

        orders.Add(order);
      }
      return orders;
    }

    /// <summary>
    /// Shipper IDs are the zero-based positions, and each CreateShipper call draws from the shared
    /// generator.
    /// </summary>
    static ObservableCollection<Shipper> GenerateRandomShippers(Random random, int shipperCount)
    {
      ObservableCollection<Shipper> shippers = new ObservableCollection<Shipper>();
      DateTime baseDate = DateTime.Now;
      for (int i = 0; i < shipperCount; i++)
      {
        Shipper shipper = Shipper.CreateShipper(random);
        shipper.ShipperID = i;
        shippers.Add(shipper);
      }
      return shippers;
    }

    /// <summary>
    /// Pairs the first maxQuoteCount companies, in table order, with generated quotes whose IDs
    /// match their positions.
    /// </summary>
    static ObservableCollection<Quote> GenerateRandomQuotes(Random random, int maxQuoteCount)
    {
      ObservableCollection<Quote> quotes = new ObservableCollection<Quote>();

      // Caps the count at the table size, so asking for more quotes than companies gives one quote
      // per company; zero or a negative count gives an empty list.
      if (maxQuoteCount > SampleDataProvider.Companies.Length)
        maxQuoteCount = SampleDataProvider.Companies.Length;

      for (int i = 0; i < maxQuoteCount; i++)
      {
        CompanyInfo companyInfo = SampleDataProvider.Companies[i];

        // Symbol and name come from the table, and the other quote values come from the generator.
        Quote quote = Quote.CreateQuote(random, companyInfo.Symbol, companyInfo.CompanyName);
        quote.QuoteID = i;

        quotes.Add(quote);
      }

      return quotes;
    }

    /// <summary>
    /// A value type holding a ticker-style symbol and a display name; copies of entries are
    /// independent.
    /// </summary>
    internal struct CompanyInfo
    {
      public string Symbol;
      public string CompanyName;
    }

    /// <summary>
    /// Holds one row of quote figures: session high, low and open, current price, P/E ratio, share
    /// count, and high/low pairs for the week, month and year to date.
    /// </summary>
    internal struct QuoteValueInfo
    {
      public double High;
      public double Low;
      public double Open;
      public double Price;
      public double PERatio;
      /// <summary>
      /// Stored as a double, like the other figures, although the table entries are whole numbers.
      /// </summary>
      public double OutstandingShares;
      public double HighWeek;
      public double LowWeek;
      public double HighMonth;
      public double LowMonth;
      public double HighYtd;
      public double LowYtd;
    }

  }
}
