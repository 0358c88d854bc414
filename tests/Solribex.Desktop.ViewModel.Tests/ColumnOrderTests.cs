using System.Collections.Generic;
using System.Linq;
using Solribex.Data;
using Solribex.Reflection;
using Xunit;

namespace Solribex.Desktop.ViewModel.Tests
{
  /// <summary>
  /// GenericGridViewModel orders the model's columns with ModelPropertiesSortComparer: the own
  /// primary key first, then a primary key that is also a foreign key, then the foreign keys, then
  /// the other columns by name.
  /// </summary>
  public class ColumnOrderTests
  {
    /// <summary>
    /// Properties are declared in the reverse of the expected order, so a result that just kept
    /// declaration order would fail.
    /// </summary>
    private class Order
    {
      [Column] public string Zone { get; set; }
      [Column] public string Amount { get; set; }
      /// <summary>
      /// A foreign key only, which puts it after both keys.
      /// </summary>
      [Column, Association( ForeignType = typeof( string ), UnitType = typeof( string ) )] public int CustomerId { get; set; }
      /// <summary>
      /// A primary key that is also a foreign key comes after the plain primary key Id.
      /// </summary>
      [Column( PrimaryKey = true ), Association( ForeignType = typeof( string ), UnitType = typeof( string ) )] public int ShopId { get; set; }
      [Column( PrimaryKey = true )] public int Id { get; set; }
    }

    [Fact]
    public void KeysComeFirstThenForeignKeysThenColumnsByName()
    {
      List<PropertyInfoAndAttribute<ColumnAttribute>> properties = AttributeExplorer.QueryProperties<ColumnAttribute>( typeof( Order ) ).ToList();
      properties.Sort( new ModelPropertiesSortComparer() );

      Assert.Equal( new[] { "Id", "ShopId", "CustomerId", "Amount", "Zone" }, properties.Select( p => p.Property.Name ).ToArray() );
    }

    /// <summary>
    /// LineNo is declared after OrderId but sorts first by name.
    /// </summary>
    private class OrderLine
    {
      [Column] public string Product { get; set; }
      [Column( PrimaryKey = true )] public int OrderId { get; set; }
      [Column( PrimaryKey = true )] public int LineNo { get; set; }
    }

    [Fact]
    public void TwoPlainKeysComeFirstByName()
    {
      List<PropertyInfoAndAttribute<ColumnAttribute>> properties = AttributeExplorer.QueryProperties<ColumnAttribute>( typeof( OrderLine ) ).ToList();
      properties.Sort( new ModelPropertiesSortComparer() );

      Assert.Equal( new[] { "LineNo", "OrderId", "Product" }, properties.Select( p => p.Property.Name ).ToArray() );
    }
  }
}
