using System;
using System.Linq;
using Solribex.Controller;
using Solribex.SOA.Search;
using Solribex.VirtualizingCollection;
using Xunit;

namespace Solribex.Desktop.ViewModel.Tests
{
  /// <summary>
  /// The grid's rows as GenericSelectorViewModel.VirtualItems holds them: a paged collection over the model info's
  /// items provider, filtered by the criteria DataGridPopupFilter adds and reloaded by GenericGridViewModel when the
  /// model info announces an added, updated or removed item (the view models are WPF controls Mono cannot load).
  /// </summary>
  public class GridItemsTests
  {
    private class Customer : IEquatable<Customer>
    {
      public int Id { get; set; }
      public string Country { get; set; }

      public bool Equals( Customer other ) { return other != null && other.Id == this.Id; }
      public override bool Equals( object obj ) { return this.Equals( obj as Customer ); }
      public override int GetHashCode() { return this.Id; }
    }

    private static ModelInfo<Customer, Customer> CreateModelInfo( params string[] countries )
    {
      var info = new ModelInfo<Customer, Customer>();
      for( int i = 0; i < countries.Length; i++ )
        info.Items.Add( new Customer { Id = i + 1, Country = countries[ i ] } );
      return info;
    }

    [Fact]
    public void CheckingAValueInThePopupFilterKeepsItsRows()
    {
      var rows = new AsyncVirtualizingCollection<EditableItemWrapper<Customer>>( CreateModelInfo( "FR", "DE", "IT" ).GetItemsProvider() );

      ( ( IBaseItemsProvider )rows.ItemsProvider ).FilterCriteria.Add( new MatchCriteria( "Country", "FR", MatchOperator.Equal ) );
      rows.Reload();

      Assert.Equal( "FR", Assert.Single( rows ).ModelInstance.Country );
    }

    [Fact]
    public void AnOpenGridShowsAddedChangedAndRemovedItems()
    {
      ModelInfo<Customer, Customer> info = CreateModelInfo( "FR", "DE" );
      var rows = new AsyncVirtualizingCollection<EditableItemWrapper<Customer>>( info.GetItemsProvider() );
      info.RegisterOnPropertyChanged( ( sender, e ) =>
      {
        if( e.PropertyName == "ItemRemoved" || e.PropertyName == "ItemUpdated" || e.PropertyName == "ItemAdded" )
          rows.Reload();
      } );

      Assert.True( info.Insert( new Customer { Id = 3, Country = "IT" } ) );
      Assert.Equal( new[] { "FR", "DE", "IT" }, rows.Select( row => row.ModelInstance.Country ) );

      Assert.True( info.Update( new Customer { Id = 1, Country = "ES" } ) );
      Assert.Equal( new[] { "ES", "DE", "IT" }, rows.Select( row => row.ModelInstance.Country ) );

      Assert.True( info.Delete( info.Items[ 1 ] ) );
      Assert.Equal( new[] { "ES", "IT" }, rows.Select( row => row.ModelInstance.Country ) );
    }
  }
}
