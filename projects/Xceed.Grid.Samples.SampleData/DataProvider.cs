using System;
using System.Data;
using System.IO;

namespace Xceed.Grid.Samples.SampleData
{
  /// <summary>
  /// Gives the grid samples their Northwind data: Categories, Suppliers, Products, Customers,
  /// Employees, Shippers, Orders and OrderDetails with their relations (CategoriesProducts,
  /// ShippersOrders, OrdersOrderDetails ...), read from the embedded Northwind.xml.
  /// </summary>
  public static class DataProvider
  {
    private const string ResourceName = "Xceed.Grid.Samples.SampleData.Northwind.xml";

    /// <summary>Returns a new data set filled with the sample rows; the callers may change it freely.</summary>
    public static DataSet GetNorthwindDataSet()
    {
      using( Stream stream = typeof( DataProvider ).Assembly.GetManifestResourceStream( ResourceName ) )
      {
        if( stream == null )
          throw new InvalidOperationException( "The resource " + ResourceName + " is missing." );

        DataSet dataSet = new DataSet();
        dataSet.ReadXml( stream, XmlReadMode.ReadSchema );
        dataSet.AcceptChanges();
        return dataSet;
      }
    }
  }
}
