using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Xceed.Wpf.DataGrid.Stats;
using Xunit;

namespace Xceed.Wpf.DataGrid.Tests
{
  public class StatFunctionTests
  {
    /// <summary>
    /// The last row has no X and a Y of 100, so any function that did not skip it would give a
    /// visibly wrong result.
    /// </summary>
    private static readonly Dictionary<string, object>[] Rows =
    {
      Row( 2, 1 ), Row( 4, 3 ), Row( 4, 2 ), Row( 4, 5 ), Row( 5, 4 ), Row( 5, 6 ), Row( 7, 8 ), Row( 9, 7 ), Row( null, 100 )
    };

    private static Dictionary<string, object> Row( int? x, int y )
    {
      return new Dictionary<string, object> { { "X", x }, { "Y", y } };
    }

    private static object Calculate( StatFunction function )
    {
      return function.Calculate( Rows, ( item, name ) => ( ( Dictionary<string, object> )item )[ name ] );
    }

    [Fact]
    public void FunctionsOfOneSourceSkipEmptyValues()
    {
      // X: 2 4 4 4 5 5 7 9 (the null row is skipped).
      Assert.Equal( 8L, Calculate( new CountFunction( "c", "X" ) ) );
      Assert.Equal( 40d, Calculate( new SumFunction( "s", "X" ) ) );
      Assert.Equal( 5d, Calculate( new AverageFunction( "a", "X" ) ) );
      // Minimum and Maximum keep the source type (int), while Count gives long and Sum and Average
      // give double.
      Assert.Equal( 2, Calculate( new MinimumFunction( "min", "X" ) ) );
      Assert.Equal( 9, Calculate( new MaximumFunction( "max", "X" ) ) );
      // Eight values: the median averages the 4th and 5th, (4 + 5) / 2 = 4.5.
      Assert.Equal( 4.5d, Calculate( new MedianFunction( "med", "X" ) ) );
      Assert.Equal( 4, Calculate( new ModeFunction( "mode", "X" ) ) );
      // Squared deviations from 5 add up to 9+1+1+1+0+0+4+16 = 32, divided by n - 1 = 7.
      Assert.Equal( 32d / 7d, ( double )Calculate( new VarianceFunction( "var", "X" ) ), 10 );
      Assert.Equal( Math.Sqrt( 32d / 7d ), ( double )Calculate( new StandardDeviationFunction( "sd", "X" ) ), 10 );
      // The squares add up to 4 + 3*16 + 2*25 + 49 + 81 = 232, over 8 values.
      Assert.Equal( Math.Sqrt( 232d / 8d ), ( double )Calculate( new RootMeanSquareFunction( "rms", "X" ) ), 10 );
      Assert.Equal( Math.Pow( 2d * 4 * 4 * 4 * 5 * 5 * 7 * 9, 1d / 8d ), ( double )Calculate( new GeometricMeanFunction( "g", "X" ) ), 10 );
      // The three 4s give 3/4 and the two 5s give 2/5.
      Assert.Equal( 8d / ( 1d / 2 + 3d / 4 + 2d / 5 + 1d / 7 + 1d / 9 ), ( double )Calculate( new HarmonicMeanFunction( "h", "X" ) ), 10 );
    }

    [Fact]
    public void FunctionsOfTwoSourcesUseTheRowsWhereBothHaveValues()
    {
      // The row with the null X is dropped on both sides, taking Y's 100 with it.
      double[] x = { 2, 4, 4, 4, 5, 5, 7, 9 };
      double[] y = { 1, 3, 2, 5, 4, 6, 8, 7 };
      double mx = x.Average(), my = y.Average();
      double products = x.Zip( y, ( a, b ) => ( a - mx ) * ( b - my ) ).Sum();
      double r = products / Math.Sqrt( x.Sum( a => ( a - mx ) * ( a - mx ) ) * y.Sum( b => ( b - my ) * ( b - my ) ) );

      // PreCovariance is the bare sum of products of deviations; Covariance divides it by n - 1 =
      // 7.
      Assert.Equal( products, ( double )Calculate( new PreCovarianceFunction( "p", "X,Y" ) ), 10 );
      Assert.Equal( products / 7d, ( double )Calculate( new CovarianceFunction( "cov", "X,Y" ) ), 10 );
      // Sources are split at the comma, with or without a space after it.
      Assert.Equal( r, ( double )Calculate( new CorrelationCoefficientFunction( "r", "X, Y" ) ), 10 );
      // Covariance needs two sources; naming one throws.
      Assert.Throws<InvalidOperationException>( () => Calculate( new CovarianceFunction( "cov", "X" ) ) );
    }

    [Fact]
    public void MeansRefuseValuesOutOfTheirDomain()
    {
      var rows = new[] { new Dictionary<string, object> { { "X", 0 } } };
      Func<object, string, object> get = ( item, name ) => ( ( Dictionary<string, object> )item )[ name ];

      // A zero is out of the domain of the geometric and harmonic means, which throw; the variance
      // of a single value is null instead.
      Assert.Throws<InvalidOperationException>( () => new GeometricMeanFunction( "g", "X" ).Calculate( rows, get ) );
      Assert.Throws<InvalidOperationException>( () => new HarmonicMeanFunction( "h", "X" ).Calculate( rows, get ) );
      Assert.Null( new VarianceFunction( "v", "X" ).Calculate( rows, get ) );
    }

    [Fact]
    public void CollectionHoldsOneFunctionPerResultName()
    {
      // Result names are the keys: a repeated or null name is refused, and an unknown name gives
      // null.
      var functions = new StatFunctionCollection { new SumFunction( "total", "X" ) };

      Assert.True( functions.Contains( "total" ) );
      Assert.IsType<SumFunction>( functions[ "total" ] );
      Assert.Null( functions[ "other" ] );
      Assert.Throws<ArgumentException>( () => functions.Add( new AverageFunction( "total", "Y" ) ) );
      Assert.Throws<ArgumentException>( () => functions.Add( new AverageFunction( null, "Y" ) ) );

      // Equivalence compares the kind of function and its source, not the result name.
      Assert.True( new SumFunction( "a", "X" ).IsEquivalent( new SumFunction( "b", "X" ) ) );
      Assert.False( new SumFunction( "a", "X" ).IsEquivalent( new AverageFunction( "a", "X" ) ) );
      Assert.NotEmpty( new StandardDeviationFunction( "sd", "X" ).PrerequisiteFunctions );
    }

    [Fact]
    public void StatRowTemplatesHaveAPrefixForTheGridNamespace()
    {
      // StatRowTemplateBuilder.CreateTemplate writes StatRow and StatCell with the assembly's XmlnsPrefix and
      // parses them back with it. Read from the metadata: the assembly's ThemeInfo is of PresentationFramework,
      // which Mono lacks, so its attributes can't be made here.
      using( var pe = new PEReader( File.OpenRead( typeof( StatFunction ).Assembly.Location ) ) )
      {
        var reader = pe.GetMetadataReader();
        var prefixes = reader.GetAssemblyDefinition().GetCustomAttributes().Select( reader.GetCustomAttribute )
          .Where( a => a.Constructor.Kind == HandleKind.MemberReference
            && reader.GetString( reader.GetTypeReference( ( TypeReferenceHandle )reader.GetMemberReference( ( MemberReferenceHandle )a.Constructor ).Parent ).Name ) == "XmlnsPrefixAttribute" )
          .Select( a =>
          {
            var blob = reader.GetBlobReader( a.Value );
            // The blob starts with a 16-bit prolog; the constructor's two string arguments follow,
            // namespace then prefix.
            blob.ReadUInt16();
            return new[] { blob.ReadSerializedString(), blob.ReadSerializedString() };
          } ).ToList();

        var prefix = Assert.Single( prefixes );
        Assert.Equal( "http://schemas.xceed.com/wpf/xaml/datagrid", prefix[ 0 ] );
        Assert.False( string.IsNullOrEmpty( prefix[ 1 ] ) );
      }
    }
  }
}
