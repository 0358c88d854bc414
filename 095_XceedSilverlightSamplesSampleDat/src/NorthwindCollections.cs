/*
 * Parses Northwind sample data from an XML resource embedded in the assembly into seven observable
 * collections and links the records to one another. Each public property is lazy: the first read
 * of any of them runs one full parse that fills every cache at once, so later reads of the others
 * return the stored collections. Parsing runs in two passes. The first builds each record from its
 * own element subtree, and the second matches ID fields through per-type dictionaries to set
 * object references such as an order's customer or a product's supplier. Nothing is cached until
 * the whole file has been read, so a failed read leaves every property free to retry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Xceed.Silverlight.Samples.SampleData
{
  public class NorthwindCollections
  {
    /// <summary>
    /// Null until the first parse; all seven are assigned together in ExtractFromNorthwindXmlFile,
    /// so once that assignment runs none of them is null again.
    /// </summary>
    ObservableCollection<Customer> m_customersCache;
    ObservableCollection<Employee> m_employeesCache;
    ObservableCollection<Product> m_productsCache;
    ObservableCollection<Order> m_ordersCache;
    ObservableCollection<Shipper> m_shippersCache;
    ObservableCollection<Supplier> m_suppliersCache;
		ObservableCollection<Category> m_categoriesCache;
		/// <summary>
		/// Bytes of the placeholder product image, loaded on the first product without a photo and
		/// then shared by reference by every such product.
		/// </summary>
		byte[] m_productUnavailableBytes;

    /// <summary>
    /// Reading Orders first, for instance, triggers the full parse, and a later read of Customers
    /// then finds m_customersCache set and skips parsing; the other properties follow the same
    /// pattern.
    /// </summary>
    public ObservableCollection<Customer> Customers
    {
      get
      {
        if( m_customersCache == null )
        {
          m_customersCache = GenerateCustomersFromXml();
        }

        return m_customersCache;
      }
    }

    public ObservableCollection<Employee> Employees
    {
      get
      {
        if( m_employeesCache == null )
        {
          m_employeesCache = GenerateEmployeesFromXml();
        }

        return m_employeesCache;
      }
    }

    public ObservableCollection<Product> Products
    {
      get
      {
        if( m_productsCache == null )
        {
          m_productsCache = GenerateProductsFromXml();
        }

        return m_productsCache;
      }

    }

    public ObservableCollection<Order> Orders
    {
      get
      {
        if( m_ordersCache == null )
        {
          m_ordersCache = GenerateOrdersFromXml();
        }

        return m_ordersCache;
      }
    }

    public ObservableCollection<Shipper> Shippers
    {
      get
      {
        if( m_shippersCache == null )
        {
          m_shippersCache = GenerateShippersFromXml();
        }

        return m_shippersCache;
      }
    }

    public ObservableCollection<Supplier> Suppliers
    {
      get
      {
        if( m_suppliersCache == null )
        {
          m_suppliersCache = GenerateSuppliersFromXml();
        }

        return m_suppliersCache;
      }
    }

		public ObservableCollection<Category> Categories
    {
      get
      {
				if( m_categoriesCache == null )
        {
          m_categoriesCache = GenerateCategoriesFromXml();
        }

				return m_categoriesCache;
      }
    }

    /// <summary>
    /// Runs the single full parse behind every lazy property; a second call on the same instance
    /// throws.
    /// </summary>
    private void ExtractFromNorthwindXmlFile()
    {
      // A non-null cache means a parse already got past the read, since all caches are assigned in
      // one block below.
      if( ( m_ordersCache != null ) ||
          ( m_employeesCache != null ) ||
          ( m_customersCache != null ) ||
          ( m_shippersCache != null ) ||
          ( m_suppliersCache != null ) ||
          ( m_categoriesCache != null ) )
      {
        throw new InvalidOperationException( "Cached lists are already created..." );
      }

      // Results go into locals first, so an exception while reading the XML leaves every cache
      // null and the next property read starts over.
      ObservableCollection<Order> orders = new ObservableCollection<Order>();
      ObservableCollection<Employee> employees = new ObservableCollection<Employee>();
      ObservableCollection<Customer> customers = new ObservableCollection<Customer>();
      ObservableCollection<Shipper> shippers = new ObservableCollection<Shipper>();
      ObservableCollection<Supplier> suppliers = new ObservableCollection<Supplier>();
      ObservableCollection<Product> products = new ObservableCollection<Product>();
			ObservableCollection<Category> categories = new ObservableCollection<Category>();

			ExtractFromNorthwindXmlFile( orders, employees, customers, shippers, suppliers, products, categories );

      // The caches must be set before linking, because PopulateSpecialPropertiesFromCollections
      // reads the m_...Cache fields rather than these locals.
      m_ordersCache = orders;
      m_employeesCache = employees;
      m_customersCache = customers;
      m_shippersCache = shippers;
      m_suppliersCache = suppliers;
      m_productsCache = products;
			m_categoriesCache = categories;

			PopulateSpecialPropertiesFromCollections();
    }

    /// <summary>
    /// Second pass that turns stored foreign-key values into object references. It indexes
    /// employees, customers, shippers, categories and suppliers by ID, then walks employees, orders
    /// and products and sets each reference whose key is found; a key with no match leaves that
    /// property untouched.
    /// </summary>
    private void PopulateSpecialPropertiesFromCollections()
    {
      // Dictionary.Add throws ArgumentException on a repeated key, so two records of one type
      // sharing an ID make this pass throw after the caches are already assigned, leaving them
      // filled but unlinked.
      Dictionary<int, Employee> employeesDictionary = new Dictionary<int, Employee>();
      Dictionary<string, Customer> customersDictionary = new Dictionary<string, Customer>();
      Dictionary<int, Shipper> shippersDictionary = new Dictionary<int, Shipper>();
      Dictionary<int, Category> categoriesDictionary = new Dictionary<int, Category>();
      Dictionary<int, Supplier> suppliersDictionary = new Dictionary<int, Supplier>();

	    foreach( Employee employee in m_employeesCache )
	    {
		    employeesDictionary.Add( employee.EmployeeID, employee );
	    }

      foreach( Customer customer in m_customersCache )
	    {
		    customersDictionary.Add( customer.CustomerID, customer );
	    }

      foreach( Shipper shipper in m_shippersCache )
      {
        shippersDictionary.Add( shipper.ShipperID, shipper );
      }

      foreach( Category category in m_categoriesCache )
      {
        categoriesDictionary.Add( category.CategoryID, category );
      }

      foreach( Supplier supplier in m_suppliersCache )
      {
        suppliersDictionary.Add( supplier.SupplierID, supplier );
      }

	    Employee reportsToEmployee;
	    // Links each employee to a manager in the same collection, e.g. an employee with ReportsTo
	    // 2 gets the employee whose EmployeeID is 2.
	    foreach( Employee employee in m_employeesCache )
	    {
		    if( employeesDictionary.TryGetValue( employee.ReportsTo, out reportsToEmployee ) )
		    {
			    employee.ReportsToEmployee = reportsToEmployee;
		    }
	    }

	    Employee employeeFromOrder;
      Customer customerFromOrder;
      Shipper shipperFromOrder;
	    // Customers are keyed by the string CustomerID, employees and shippers by int; ShipVia
	    // holds a shipper's ID, so ShipVia 3 selects the shipper with ShipperID 3.
	    foreach( Order order in m_ordersCache )
	    {
        if( employeesDictionary.TryGetValue( order.EmployeeID, out employeeFromOrder ) )
        {
          order.Employee = employeeFromOrder;
        }

        if( customersDictionary.TryGetValue( order.CustomerID, out customerFromOrder ) )
        {
          order.Customer = customerFromOrder;
        }

        if( shippersDictionary.TryGetValue( order.ShipVia, out shipperFromOrder ) )
        {
          order.Shipper = shipperFromOrder;
        }
	    }

	    Category categoryFromProduct;
      Supplier supplierFromProduct;
	    // Products hold CategoryID and SupplierID as ints and receive the matching Category and
	    // Supplier objects.
	    foreach( Product product in m_productsCache )
	    {
        if( categoriesDictionary.TryGetValue( product.CategoryID, out categoryFromProduct ) )
        {
          product.Category = categoryFromProduct;
        }

        if( suppliersDictionary.TryGetValue( product.SupplierID, out supplierFromProduct ) )
        {
          product.Supplier = supplierFromProduct;
        }
	    }
    }

    /// <summary>
    /// First pass: streams the XML once and, for each element named after one of the seven record
    /// types, hands a reader limited to that element's subtree to the matching Create method and
    /// appends the result to the given collection. Elements with other names are read past without
    /// being stored.
    /// </summary>
    private void ExtractFromNorthwindXmlFile( ObservableCollection<Order> orders,
                                              ObservableCollection<Employee> employees,
                                              ObservableCollection<Customer> customers,
                                              ObservableCollection<Shipper> shippers,
                                              ObservableCollection<Supplier> suppliers,
                                              ObservableCollection<Product> products,
																							ObservableCollection<Category> categories )
    {
      try
      {
        // GetManifestResourceStream returns null for an unknown resource name, and
        // XmlReader.Create then throws ArgumentNullException.
        Stream stream = GetNorthwindFileStream();
        XmlReader xmlReader = XmlReader.Create( stream );

        while( xmlReader.Read() )
        {
          XmlNodeType xmlNodeType = xmlReader.NodeType;

          // Only start tags are matched; text, whitespace and end tags fall through to the next
          // Read.
          if( xmlNodeType == XmlNodeType.Element )
          {
						if( xmlReader.Name == "Employees" )
            {
              // Each record element carries a plural name such as Employees, and the Create method
              // reads its subtree to the end before the outer loop resumes.
              employees.Add( CreateEmployeeFromXml( xmlReader.ReadSubtree() ) );
            }
            else if( xmlReader.Name == "Orders" )
            {
              orders.Add( CreateOrderFromXml( xmlReader.ReadSubtree() ) );
            }
            else if( xmlReader.Name == "Customers" )
            {
              customers.Add( CreateCustomerFromXml( xmlReader.ReadSubtree() ) );
            }
            else if( xmlReader.Name == "Shippers" )
            {
              shippers.Add( CreateShipperFromXml( xmlReader.ReadSubtree() ) );
            }
            else if( xmlReader.Name == "Suppliers" )
            {
              suppliers.Add( CreateSupplierFromXml( xmlReader.ReadSubtree() ) );
            }
            else if( xmlReader.Name == "Products" )
            {
              products.Add( CreateProductFromXml( xmlReader.ReadSubtree() ) );
						}
						else if( xmlReader.Name == "Categories" )
            {
              categories.Add( CreateCategoryFromXml( xmlReader.ReadSubtree() ) );
            }
          }
        }
      }
      catch( Exception )
      {
        // The exception is rethrown unchanged, so parse and format errors reach the property
        // getter that started the parse.
        throw;
      }
    }

    /// <summary>
    /// Manifest resource lookup needs the exact namespace-qualified name of the embedded file.
    /// </summary>
    private Stream GetNorthwindFileStream()
    {
      return GetType().Assembly.GetManifestResourceStream( "Xceed.Silverlight.Samples.SampleData.northwind.xml" );
    }
    
    /// <summary>
    /// Each Create method follows one pattern: Read walks every node of the record's subtree until
    /// it ends, and when a node's name matches a known field, ReadInnerXml takes the field's
    /// content and moves the reader past its end tag. Names not listed, such as the record element
    /// itself or unknown fields, are skipped and the property keeps its default.
    /// </summary>
    private Customer CreateCustomerFromXml( XmlReader xmlReader )
    {
      Customer customer = new Customer();

      while( xmlReader.Read() )
      {
        // Text and whitespace nodes have an empty Name and match no case.
        switch( xmlReader.Name )
        {
          case "CustomerID":
            customer.CustomerID = xmlReader.ReadInnerXml();
            break;

          case "CompanyName":
            customer.CompanyName = xmlReader.ReadInnerXml();
            break;

          case "ContactName":
            customer.ContactName = xmlReader.ReadInnerXml();
            break;

          case "ContactTitle":
            customer.ContactTitle = xmlReader.ReadInnerXml();
            break;

          case "Address":
            customer.Address = xmlReader.ReadInnerXml();
            break;

          case "City":
            customer.City = xmlReader.ReadInnerXml();
            break;

          case "PostalCode":
            customer.PostalCode = xmlReader.ReadInnerXml();
            break;

          case "Phone":
            customer.Phone = xmlReader.ReadInnerXml();
            break;
        }
      }

      return customer;
    }

    /// <summary>
    /// Besides text fields, employees carry integer IDs, dates, Base64 photos and a boolean, each
    /// converted as it is read; a malformed value throws and aborts the whole parse.
    /// </summary>
    private Employee CreateEmployeeFromXml( XmlReader xmlReader )
    {
      Employee employee = new Employee();

      while( xmlReader.Read() )
      {
        switch( xmlReader.Name )
        {
          case "EmployeeID":
            // Numbers and dates are parsed with the invariant culture, so the meaning of the
            // file's values does not depend on the user's locale settings.
            employee.EmployeeID = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "FirstName":
            employee.FirstName = xmlReader.ReadInnerXml();
            break;

          case "LastName":
            employee.LastName = xmlReader.ReadInnerXml();
            break;

          case "Title":
            employee.Title = xmlReader.ReadInnerXml();
            break;

          case "TitleOfCourtesy":
            employee.TitleOfCourtesy = xmlReader.ReadInnerXml();
            break;

          case "BirthDate":
            employee.BirthDate = DateTime.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "HireDate":
            employee.HireDate = DateTime.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "Address":
            employee.Address = xmlReader.ReadInnerXml();
            break;

          case "City":
            employee.City = xmlReader.ReadInnerXml();
            break;

          case "Region":
            employee.Region = xmlReader.ReadInnerXml();
            break;

          case "PostalCode":
            employee.PostalCode = xmlReader.ReadInnerXml();
            break;

          case "Country":
            employee.Country = xmlReader.ReadInnerXml();
            break;

          case "HomePhone":
            employee.HomePhone = xmlReader.ReadInnerXml();
            break;

          case "Notes":
            employee.Notes = xmlReader.ReadInnerXml();
            break;

          case "Photo":
            // Photo fields hold Base64 text that is decoded into raw image bytes; invalid Base64
            // throws FormatException.
            employee.Photo = Convert.FromBase64String( xmlReader.ReadInnerXml() );
            break;

          case "SmallPhoto":
            employee.SmallPhoto = Convert.FromBase64String( xmlReader.ReadInnerXml() );
            break;

          case "StillEmployed":
            // bool.Parse accepts True or False in any letter case, ignoring surrounding
            // whitespace, and throws on anything else such as 1 or 0.
            employee.StillEmployed = bool.Parse( xmlReader.ReadInnerXml() );
            break;

          case "ReportsTo":
            // Stored as a plain int here; it becomes a ReportsToEmployee reference only in the
            // linking pass.
            employee.ReportsTo = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;
        }
      }

      return employee;
    }

    /// <summary>
    /// CustomerID, EmployeeID and ShipVia read here are the keys the linking pass uses to attach
    /// the order's Customer, Employee and Shipper.
    /// </summary>
    private Order CreateOrderFromXml( XmlReader xmlReader )
    {
      Order order = new Order();

      while( xmlReader.Read() )
      {
        switch( xmlReader.Name )
        {
          case "OrderID":
            order.OrderID = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "CustomerID":
            order.CustomerID = xmlReader.ReadInnerXml();
            break;

          case "EmployeeID":
            order.EmployeeID = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "OrderDate":
            order.OrderDate = DateTime.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "RequiredDate":
            order.RequiredDate = DateTime.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "ShippedDate":
            order.ShippedDate = DateTime.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "ShipVia":
            order.ShipVia = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "Freight":
            // Freight is parsed as a double with the invariant culture, so the file must use a
            // period as the decimal separator, e.g. 12.5.
            order.Freight = double.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "ShipName":
            order.ShipName = xmlReader.ReadInnerXml();
            break;

          case "ShipAddress":
            order.ShipAddress = xmlReader.ReadInnerXml();
            break;

          case "ShipCity":
            order.ShipCity = xmlReader.ReadInnerXml();
            break;

          case "ShipPostalCode":
            order.ShipPostalCode = xmlReader.ReadInnerXml();
            break;

          case "ShipCountry":
            order.ShipCountry = xmlReader.ReadInnerXml();
            break;

          case "ShipRegion":
            order.ShipRegion = xmlReader.ReadInnerXml();
            break;
        }
      }

      return order;
    }

    /// <summary>
    /// Shipper IDs read here are matched against each order's ShipVia in the linking pass.
    /// </summary>
    private Shipper CreateShipperFromXml( XmlReader xmlReader )
    {
      Shipper shipper = new Shipper();

      while( xmlReader.Read() )
      {
        switch( xmlReader.Name )
        {
          case "ShipperID":
            shipper.ShipperID = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "CompanyName":
            shipper.CompanyName = xmlReader.ReadInnerXml();
            break;

          case "Phone":
            shipper.Phone = xmlReader.ReadInnerXml();
            break;
        }
      }

      return shipper;
    }

    /// <summary>
    /// All supplier fields except SupplierID are kept as text; SupplierID is the key products refer
    /// to.
    /// </summary>
    private Supplier CreateSupplierFromXml( XmlReader xmlReader )
    {
      Supplier supplier = new Supplier();

      while( xmlReader.Read() )
      {
        switch( xmlReader.Name )
        {
          case "SupplierID":
            supplier.SupplierID = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "CompanyName":
            supplier.CompanyName = xmlReader.ReadInnerXml();
            break;

          case "ContactName":
            supplier.ContactName = xmlReader.ReadInnerXml();
            break;

          case "ContactTitle":
            supplier.ContactTitle = xmlReader.ReadInnerXml();
            break;

          case "Address":
            supplier.Address = xmlReader.ReadInnerXml();
            break;

          case "City":
            supplier.City = xmlReader.ReadInnerXml();
            break;

          case "Region":
            supplier.Region = xmlReader.ReadInnerXml();
            break;

          case "PostalCode":
            supplier.PostalCode = xmlReader.ReadInnerXml();
            break;

          case "Country":
            supplier.Country = xmlReader.ReadInnerXml();
            break;

          case "Phone":
            supplier.Phone = xmlReader.ReadInnerXml();
            break;

          case "Fax":
            supplier.Fax = xmlReader.ReadInnerXml();
            break;

          case "HomePage":
            supplier.HomePage = xmlReader.ReadInnerXml();
            break;
        }
      }

      return supplier;
    }

    /// <summary>
    /// After the fields are read, a product with no photo or an empty one receives the shared
    /// placeholder image bytes instead.
    /// </summary>
    private Product CreateProductFromXml( XmlReader xmlReader )
    {
      Product product = new Product();

      while( xmlReader.Read() )
      {
        switch( xmlReader.Name )
        {
          case "ProductID":
            product.ProductID = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "ProductName":
            product.ProductName = xmlReader.ReadInnerXml();
            break;

          case "SupplierID":
            product.SupplierID = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "CategoryID":
            product.CategoryID = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "QuantityPerUnit":
            product.QuantityPerUnit = xmlReader.ReadInnerXml();
            break;

          case "UnitPrice":
            product.UnitPrice = double.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "UnitsInStock":
            product.UnitsInStock = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "UnitsOnOrder":
            product.UnitsOnOrder = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "ReorderLevel":
            product.ReorderLevel = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "Discontinued":
            product.Discontinued = bool.Parse( xmlReader.ReadInnerXml() );
            break;

          case "ReorderDate":
            product.ReorderDate = DateTime.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "Photo":
            product.Photo = Convert.FromBase64String( xmlReader.ReadInnerXml() );
            break;
        }
      }

			// Covers both a Photo that was never set and an empty Base64 value, which decodes to a
			// zero-length array.
			if( product.Photo == null || product.Photo.Length == 0 )
			{
				// The placeholder is read from resources once per instance; later products reuse
				// the same array, so changing its bytes would change every product that shares it.
				if( m_productUnavailableBytes == null )
				{
					// If the stream is null the field stays null, the product's Photo is set to
					// null, and the next product without a photo tries the lookup again.
					Stream productUnavailableStream = ImagesProvider.Instance.GetImageStreamFromResourceName( "productunavailable.jpg" );
					//This assumes that the product image is smaller than Int32.MaxValue !
					if( productUnavailableStream != null )
					{
						int Length = (int)productUnavailableStream.Length;
						m_productUnavailableBytes = new byte[ Length ];
						productUnavailableStream.Read( m_productUnavailableBytes, 0, Length );
					}
				}

				product.Photo = m_productUnavailableBytes;
			}

      return product;
    }

		/// <summary>
		/// Category IDs read here are matched against each product's CategoryID in the linking
		/// pass.
		/// </summary>
		private Category CreateCategoryFromXml( XmlReader xmlReader )
    {
			Category category = new Category();

      while( xmlReader.Read() )
      {
        switch( xmlReader.Name )
        {
          case "CategoryID":
						category.CategoryID = int.Parse( xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture );
            break;

          case "CategoryName":
            category.CategoryName = xmlReader.ReadInnerXml();
            break;

          case "Description":
            category.Description = xmlReader.ReadInnerXml();
            break;
        }
      }

			return category;
    }

    /// <summary>
    /// Each Generate method runs the full parse and returns just its own cache; the getters call
    /// one only while their cache is null, and since the parse fills every cache, at most one
    /// Generate call succeeds per instance.
    /// </summary>
    private ObservableCollection<Customer> GenerateCustomersFromXml()
    {
      ExtractFromNorthwindXmlFile();
      return m_customersCache;
    }

    private ObservableCollection<Employee> GenerateEmployeesFromXml()
    {
      ExtractFromNorthwindXmlFile();
      return m_employeesCache;
    }

    private ObservableCollection<Product> GenerateProductsFromXml()
    {
      ExtractFromNorthwindXmlFile();
      return m_productsCache;
    }

    private ObservableCollection<Order> GenerateOrdersFromXml()
    {
      ExtractFromNorthwindXmlFile();
      return m_ordersCache;
    }

    private ObservableCollection<Shipper> GenerateShippersFromXml()
    {
      ExtractFromNorthwindXmlFile();
      return m_shippersCache;
    }

    private ObservableCollection<Supplier> GenerateSuppliersFromXml()
    {
      ExtractFromNorthwindXmlFile();
      return m_suppliersCache;
    }

		/// <summary>
		/// Like the other Generate methods, the category list comes from the one shared parse.
		/// </summary>
		private ObservableCollection<Category> GenerateCategoriesFromXml()
    {
      ExtractFromNorthwindXmlFile();
			return m_categoriesCache;
    }
  }
}
