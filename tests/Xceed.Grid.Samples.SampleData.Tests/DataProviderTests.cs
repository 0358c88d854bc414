using System;
using System.Data;
using System.Drawing;
using System.IO;
using Xceed.Grid.Samples.SampleData;
using Xunit;

namespace Xceed.Grid.Samples.SampleData.Tests
{
  public class DataProviderTests
  {
    // The tables and columns the samples bind to or read by name.
    [Theory]
    [InlineData( "Categories", "CategoryID,CategoryName,Description,Picture" )]
    [InlineData( "Products", "ProductID,ProductName,SupplierID,CategoryID,QuantityPerUnit,UnitPrice,UnitsInStock,UnitsOnOrder,ReorderLevel,Discontinued" )]
    [InlineData( "Suppliers", "SupplierID,CompanyName" )]
    [InlineData( "Customers", "CustomerID,CompanyName" )]
    [InlineData( "Employees", "EmployeeID,FirstName,LastName,Photo" )]
    [InlineData( "Shippers", "ShipperID,CompanyName" )]
    [InlineData( "Orders", "OrderID,CustomerID,EmployeeID,OrderDate,RequiredDate,ShippedDate,ShipVia,Freight,ShipName,ShipAddress,ShipCity,ShipRegion,ShipPostalCode,ShipCountry" )]
    [InlineData( "OrderDetails", "OrderID,ProductID,UnitPrice,Quantity,Discount" )]
    public void TablesHoldTheColumnsTheSamplesRead( string table, string columns )
    {
      // Each call builds a new data set, as EachCallGivesItsOwnDataSet checks.
      DataSet dataSet = DataProvider.GetNorthwindDataSet();

      Assert.True( dataSet.Tables.Contains( table ), table );
      // Every listed table must have rows, not only its schema.
      Assert.NotEmpty( dataSet.Tables[ table ].Rows );
      foreach( string column in columns.Split( ',' ) )
        Assert.True( dataSet.Tables[ table ].Columns.Contains( column ), table + "." + column );
    }

    [Fact]
    public void ColumnTypesAreThoseTheSamplesUnbox()
    {
      DataTable products = DataProvider.GetNorthwindDataSet().Tables[ "Products" ];

      // GridReporting unboxes the stock figures as Int16.
      Assert.IsType<short>( products.Rows[ 0 ][ "UnitsInStock" ] );
      Assert.IsType<short>( products.Rows[ 0 ][ "UnitsOnOrder" ] );
      Assert.IsType<short>( products.Rows[ 0 ][ "ReorderLevel" ] );
      // The price is unboxed as decimal and the flag as bool.
      Assert.IsType<decimal>( products.Rows[ 0 ][ "UnitPrice" ] );
      Assert.IsType<bool>( products.Rows[ 0 ][ "Discontinued" ] );
    }

    [Fact]
    public void RelationsResolveTheirRows()
    {
      DataSet dataSet = DataProvider.GetNorthwindDataSet();

      // MasterDetail binds Shippers.ShippersOrders.OrdersOrderDetails and needs >= 4 orders for the first shipper.
      DataRow shipper = dataSet.Tables[ "Shippers" ].Rows[ 0 ];
      DataRow[] orders = shipper.GetChildRows( "ShippersOrders" );
      Assert.True( orders.Length >= 4 );
      foreach( DataRow order in orders )
      {
        // ShipVia holds the shipper's ID, so the child rows of a relation share its key.
        Assert.Equal( shipper[ "ShipperID" ], order[ "ShipVia" ] );
        Assert.NotEmpty( order.GetChildRows( "OrdersOrderDetails" ) );
      }

      // Every product must have a category and every detail a product, so no parent lookup comes
      // back null.
      foreach( DataRow product in dataSet.Tables[ "Products" ].Rows )
        Assert.NotNull( product.GetParentRow( "CategoriesProducts" ) );

      foreach( DataRow detail in dataSet.Tables[ "OrderDetails" ].Rows )
        Assert.NotNull( detail.GetParentRow( "ProductsOrderDetails" ) );
    }

    [Fact]
    public void EmployeePhotosAreImages()
    {
      DataTable employees = DataProvider.GetNorthwindDataSet().Tables[ "Employees" ];

      // RichCellEditors shows the fourth employee's photo.
      Assert.True( employees.Rows.Count >= 4 );
      // Index 3 is the fourth employee; the photo must be raw bytes that decode as an image.
      byte[] photo = Assert.IsType<byte[]>( employees.Rows[ 3 ][ "Photo" ] );
      using( Image image = Image.FromStream( new MemoryStream( photo ) ) )
        Assert.True( image.Width > 0 );
    }

    [Fact]
    public void EachCallGivesItsOwnDataSet()
    {
      DataSet first = DataProvider.GetNorthwindDataSet();
      // The value is a short to match the Quantity column's Int16 type.
      first.Tables[ "OrderDetails" ].Rows[ 0 ][ "Quantity" ] = ( short )-999;

      Assert.NotEqual( ( short )-999, DataProvider.GetNorthwindDataSet().Tables[ "OrderDetails" ].Rows[ 0 ][ "Quantity" ] );
      // A new set has no pending changes, so no edit carries over from the set changed above.
      Assert.False( DataProvider.GetNorthwindDataSet().HasChanges() );
    }
  }
}
