using System;
using System.Collections;
using System.Data;
using Xceed.Grid;
using Xceed.Utils.Data;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class RuleTests
  {
    [Fact]
    public void TypedDataStoresSortNullsFirstAndRefuseOtherTypes()
    {
      // Three slots; slot 1 holds a null, and slot 2 a negative value, so null ordering is tested
      // against a value below zero.
      IntDataStore store = new IntDataStore( 3 );
      store.SetData( 0, 5 );
      store.SetData( 1, DBNull.Value );
      store.SetData( 2, -7 );

      Assert.Null( store.GetData( 1 ) );
      // A null sorts before every value, even -7, and two nulls compare equal.
      Assert.True( store.Compare( 1, 2 ) < 0 );
      Assert.True( store.Compare( 2, 1 ) > 0 );
      Assert.True( store.Compare( 2, 0 ) < 0 );
      Assert.Equal( 0, store.Compare( 1, 1 ) );
      // The store takes int only: a long is refused even when its value fits in an int.
      Assert.Throws<ArgumentException>( () => store.SetData( 0, 5L ) );

      // Growing keeps the values and adds nulls.
      store.SetCapacity( 5 );
      Assert.Equal( 5, store.GetData( 0 ) );
      Assert.Null( store.GetData( 4 ) );
    }

    [Fact]
    public void SummaryPlaceholdersAndStatisticsFollowTheirRules()
    {
      string function, parameters, format;
      int level = -1;
      // Colon form "function:field:format:level": the function name comes back upper-cased and the
      // fourth field sets the level.
      SummaryRow.ExtractParameters( "sum:UnitPrice:c:1", out function, out parameters, out format, ref level );
      Assert.Equal( "SUM", function );
      Assert.Equal( "UnitPrice", parameters );
      Assert.Equal( "c", format );
      Assert.Equal( 1, level );

      // The level is passed by ref and kept when the text has no level field, so it is reset
      // before each call.
      level = -1;
      // Parenthesised form "FUNC(field):format": there is no level field, so the -1 passed in
      // comes back unchanged.
      SummaryRow.ExtractParameters( "AVG(Freight):0.00", out function, out parameters, out format, ref level );
      Assert.Equal( "AVG", function );
      Assert.Equal( "Freight", parameters );
      Assert.Equal( "0.00", format );
      Assert.Equal( -1, level );

      Assert.Equal( StatFunction.Average, SummaryRow.GetStatFunctionFromName( "avg" ) );
      // A placeholder name that is not a statistic maps to None rather than throwing.
      Assert.Equal( StatFunction.None, SummaryRow.GetStatFunctionFromName( "GROUPTITLE" ) );

      // Worked numbers: count 8 and sum 40 give a mean of 5. The sorted middle pair is 4 and 5, so
      // the median is 4.5. The value 4 occurs three times, so it is the mode. The squared
      // deviations sum to 9+1+1+1+0+0+4+16 = 32, so the population variance is 32/8 = 4, the
      // deviation is 2, and the sample variance is 32/7.
      ArrayList values = new ArrayList { 2m, 4m, 4m, 4m, 5m, 5m, 7m, 9m };
      Assert.Equal( 8, GroupBase.ComputeStat( StatFunction.Count, values ) );
      Assert.Equal( 5m, GroupBase.ComputeStat( StatFunction.Average, values ) );
      // Result types differ by function: Average and Maximum keep decimal, while Median and the
      // deviations return double. Assert.Equal compares types, so changing a return type breaks
      // these asserts.
      Assert.Equal( 4.5d, GroupBase.ComputeStat( StatFunction.Median, values ) );
      Assert.Equal( 4m, GroupBase.ComputeStat( StatFunction.Mode, values ) );
      Assert.Equal( 2d, GroupBase.ComputeStat( StatFunction.StandardDeviationPopulation, values ) );
      Assert.Equal( 32d / 7d, ( double )GroupBase.ComputeStat( StatFunction.Variance, values ), 10 );
      Assert.Equal( 9m, GroupBase.ComputeStat( StatFunction.Maximum, values ) );

      // No value: no average, a sample variance needs two.
      Assert.Null( GroupBase.ComputeStat( StatFunction.Average, new ArrayList() ) );
      // A sample variance divides by n - 1, so one value gives null rather than a division by
      // zero.
      Assert.Null( GroupBase.ComputeStat( StatFunction.Variance, new ArrayList { 1d } ) );
      // Sum of no values is 0, not null as with Average.
      Assert.Equal( 0m, GroupBase.ComputeStat( StatFunction.Sum, new ArrayList() ) );
    }

    [Fact]
    public void GridRefusesWhatItCannotHold()
    {
      using( GridForm form = new GridForm() )
      {
        GridControl grid = form.Grid;

        // A plain object is not a list or table and is refused as a data source.
        Assert.Throws<ArgumentException>( () => grid.DataSource = new object() );

        grid.Columns.Add( new Column( "A", typeof( int ) ) );
        // Field names are unique per grid: a second "A" is refused even with another type.
        Assert.Throws<ArgumentException>( () => grid.Columns.Add( new Column( "A", typeof( string ) ) ) );

        using( GridForm other = new GridForm() )
        {
          other.Grid.Columns.Add( new Column( "A", typeof( int ) ) );
          Xceed.Grid.DataRow row = other.Grid.DataRows.AddNew();
          row.EndEdit();
          // A row belonging to another grid cannot become this grid's current row.
          Assert.Throws<ArgumentException>( () => grid.CurrentRow = row );
        }

        // A bound grid's rows come from its source: they cannot be cleared in code.
        grid.DataSource = GridForm.CreateProducts();
        Assert.Throws<InvalidOperationException>( () => grid.DataRows.Clear() );
      }
    }
  }
}
