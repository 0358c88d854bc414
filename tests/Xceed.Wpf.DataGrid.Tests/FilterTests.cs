using System;
using System.Globalization;
using System.Linq;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xunit;

namespace Xceed.Wpf.DataGrid.Tests
{
  public class FilterTests
  {
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>
    /// Asserting the parse here makes an unreadable expression fail the test at once, not at
    /// IsMatch.
    /// </summary>
    private static int[] Matching( string expression, params int[] values )
    {
      var criterion = FilterParser.TryParse( expression, typeof( int ), Invariant );
      Assert.NotNull( criterion );
      return values.Where( v => criterion.IsMatch( v ) ).ToArray();
    }

    [Fact]
    public void RelationalOperatorsAndPrecedence()
    {
      var values = Enumerable.Range( 0, 10 ).ToArray();

      Assert.Equal( new[] { 0, 1, 2 }, Matching( "<3", values ) );
      Assert.Equal( new[] { 8, 9 }, Matching( ">=8", values ) );
      // A bare value means equality, the same as "=4".
      Assert.Equal( new[] { 4 }, Matching( "4", values ) );
      Assert.Equal( new[] { 4 }, Matching( "=4", values ) );
      // Not-equal keeps nine of the ten values 0..9.
      Assert.Equal( 9, Matching( "<>4", values ).Length );
      // AND binds before OR; parentheses change it.
      Assert.Equal( new[] { 2, 3, 4, 7 }, Matching( ">=2 AND <5 OR 7", values ) );
      // Nothing in 0..9 is above 20, so only 2..4 remain.
      Assert.Equal( new[] { 2, 3, 4 }, Matching( ">=2 AND (<5 OR >20)", values ) );
    }

    [Fact]
    public void TextWildcardsQuotesAndWords()
    {
      var criterion = FilterParser.TryParse( "*an* OR \"New York\" OR Old Town", typeof( string ), Invariant );
      string[] cities = { "Montreal", "Banff", "new york", "New York City", "Old Town", "Boston" };

      // Matching ignores case ("new york"), and a quoted value must equal the whole text, so "New
      // York City" is left out; "Montreal" holds no "an".
      Assert.Equal( new[] { "Banff", "new york", "Old Town" }, cities.Where( c => criterion.IsMatch( c ) ) );
      Assert.IsType<StartsWithFilterCriterion>( FilterParser.TryParse( "Bo*", typeof( string ), Invariant ) );
      Assert.IsType<EndsWithFilterCriterion>( FilterParser.TryParse( "*ton", typeof( string ), Invariant ) );
      // A star inside quotes, or inside a word, is text.
      Assert.True( FilterParser.TryParse( "\"a*b\"", typeof( string ), Invariant ).IsMatch( "a*b" ) );
      Assert.True( FilterParser.TryParse( "a*b", typeof( string ), Invariant ).IsMatch( "A*B" ) );
    }

    [Fact]
    public void ExpressionsThatDoNotReadGiveNoCriterion()
    {
      // Each of these fails to read and gives null instead of throwing: text for an int, a
      // dangling AND, an open parenthesis, wildcards on a number, an open quote, blank input.
      Assert.Null( FilterParser.TryParse( "abc", typeof( int ), Invariant ) );
      Assert.Null( FilterParser.TryParse( "<3 AND", typeof( int ), Invariant ) );
      Assert.Null( FilterParser.TryParse( "(<3", typeof( int ), Invariant ) );
      Assert.Null( FilterParser.TryParse( "*3*", typeof( int ), Invariant ) );
      Assert.Null( FilterParser.TryParse( "\"open", typeof( string ), Invariant ) );
      Assert.Null( FilterParser.TryParse( "  ", typeof( string ), Invariant ) );

      FilterCriterion criterion;
      // 9999999999 is beyond the range of int, so it does not read as a value.
      Assert.False( FilterCriterion.TryParse( "9999999999", typeof( int ), Invariant, out criterion ) );
    }

    [Fact]
    public void ValuesReadInTheCultureAndNullableTypes()
    {
      var french = CultureInfo.GetCultureInfo( "fr-FR" );
      // In fr-FR the comma is the decimal separator, so this means greater than 2.5.
      var criterion = FilterParser.TryParse( ">2,5", typeof( double? ), french );

      Assert.True( criterion.IsMatch( 3d ) );
      Assert.False( criterion.IsMatch( 2d ) );
      Assert.False( criterion.IsMatch( null ) );
      // Writing back in the same culture gives the comma again.
      Assert.Equal( ">2,5", criterion.ToExpression( french ) );
    }

    [Fact]
    public void ExpressionsReadBackToTheSameCriteria()
    {
      foreach( var expression in new[] { ">=2 AND <5 OR 7", "<>3", "(1 OR 2) AND <>2" } )
      {
        var criterion = FilterParser.TryParse( expression, typeof( int ), Invariant );
        // Reading a written expression must give the same expression again and the same matches
        // over 0..9.
        var again = FilterParser.TryParse( criterion.ToExpression( Invariant ), typeof( int ), Invariant );
        Assert.Equal( criterion.ToExpression( Invariant ), again.ToExpression( Invariant ) );
        Assert.Equal( Enumerable.Range( 0, 10 ).Where( v => criterion.IsMatch( v ) ), Enumerable.Range( 0, 10 ).Where( v => again.IsMatch( v ) ) );
      }

      // Quotes and the word AND inside the text must be written so they read back as part of one
      // value.
      var text = new ContainsFilterCriterion( "say \"hi\" AND" );
      var textAgain = FilterParser.TryParse( text.ToExpression( Invariant ), typeof( string ), Invariant );
      Assert.True( textAgain.IsMatch( "they say \"hi\" and go" ) );
    }

    // (Mono's WindowsBase calls no property changed callbacks and refuses a null value, so the passing on of
    // changes is not run here and the criterion is cleared.)
    [Fact]
    public void NotCriterionInvertsItsCriterion()
    {
      var not = new NotFilterCriterion { FilterCriterion = new GreaterThanFilterCriterion( 5 ) };
      Assert.Equal( new[] { 3, 4, 5 }, new[] { 3, 4, 5, 6 }.Where( v => not.IsMatch( v ) ).ToArray() );

      not.ClearValue( NotFilterCriterion.FilterCriterionProperty );
      // With its criterion cleared, the NOT criterion matches 6.
      Assert.True( not.IsMatch( 6 ) );
    }

    [Fact]
    public void EmptyCriterionObjectMatchesNothing()
    {
      // An EmptyCriterionObject matches neither empty text nor other text.
      var criterion = new ContainsFilterCriterion( new EmptyCriterionObject() );
      Assert.False( criterion.IsMatch( "" ) );
      Assert.False( criterion.IsMatch( "anything" ) );
    }

    [Fact]
    public void ConsecutiveIntegerValuesBecomeRanges()
    {
      // The helper keeps its state in static fields, so they are reset before building an
      // expression.
      FilterExpressionHelper.LastValue = long.MaxValue;
      FilterExpressionHelper.IsConsecutive = false;
      FilterExpressionHelper.GreaterThanAdded = false;

      string expression = string.Empty;
      foreach( long value in new long[] { 1, 2, 3, 7, 9, 10 } )
        expression = FilterExpressionHelper.BuildExpressionFromIntValue( expression, value );

      // A run still open after the last value needs its upper bound added here: 9, 10 gives "AND
      // <11".
      if( FilterExpressionHelper.IsConsecutive )
        expression += " AND <" + ( FilterExpressionHelper.LastValue + 1 );

      // Runs 1..3 and 9..10 become half-open ranges; the lone 7 stays a plain value.
      Assert.Equal( ">=1 AND <4 OR 7 OR >=9 AND <11", expression );
      var criterion = FilterParser.TryParse( expression, typeof( long ), Invariant );
      Assert.Equal( new long[] { 1, 2, 3, 7, 9, 10 }, Enumerable.Range( 0, 15 ).Select( v => ( long )v ).Where( v => criterion.IsMatch( v ) ) );
      // A nullable int counts as an integer type; double does not.
      Assert.True( FilterExpressionHelper.GetIsIntValuePathType( typeof( int? ) ) );
      Assert.False( FilterExpressionHelper.GetIsIntValuePathType( typeof( double ) ) );
    }
  }
}
