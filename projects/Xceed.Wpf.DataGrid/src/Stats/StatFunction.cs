using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Xceed.Wpf.DataGrid.Stats
{
  // The kinds of statistic the settings save and StatRowTemplateBuilder names results after.
  public enum StatFunctionType
  {
    None,
    AverageFunction,
    CorrelationCoefficientFunction,
    CountFunction,
    CovarianceFunction,
    CumulativeStatFunction,
    GeometricMeanFunction,
    HarmonicMeanFunction,
    MaximumFunction,
    MedianFunction,
    MinimumFunction,
    ModeFunction,
    PreCovarianceFunction,
    RootMeanSquareFunction,
    StandardDeviationFunction,
    SumFunction,
    VarianceFunction,
    Other
  }

  // A statistic over the values of SourcePropertyName (two names, "X,Y", for covariance and correlation), given
  // under ResultPropertyName. Calculate runs the PrerequisiteFunctions first (a variance needs the average),
  // hands their results to InitializeFromPrerequisites, then feeds every row's source values to Accumulate.
  public abstract class StatFunction : DependencyObject
  {
    public static readonly DependencyProperty ResultPropertyNameProperty = DependencyProperty.Register( "ResultPropertyName",
      typeof( string ), typeof( StatFunction ), new PropertyMetadata( null ) );

    public static readonly DependencyProperty SourcePropertyNameProperty = DependencyProperty.Register( "SourcePropertyName",
      typeof( string ), typeof( StatFunction ), new PropertyMetadata( null ) );

    protected StatFunction()
    {
    }

    protected StatFunction( string resultPropertyName, string sourcePropertyName )
    {
      this.ResultPropertyName = resultPropertyName;
      this.SourcePropertyName = sourcePropertyName;
    }

    public string ResultPropertyName
    {
      get { return ( string )GetValue( ResultPropertyNameProperty ); }
      set { SetValue( ResultPropertyNameProperty, value ); }
    }

    public string SourcePropertyName
    {
      get { return ( string )GetValue( SourcePropertyNameProperty ); }
      set { SetValue( SourcePropertyNameProperty, value ); }
    }

    public string[] SourcePropertyNames
    {
      get
      {
        var names = this.SourcePropertyName;
        if( string.IsNullOrEmpty( names ) )
          return new string[ 0 ];

        // Names are trimmed and empty entries dropped, so "X, Y" and "X,,Y" both give two names
        // and "X," gives one.
        return names.Split( ',' ).Select( name => name.Trim() ).Where( name => name.Length > 0 ).ToArray();
      }
    }

    // How many source names the function reads.
    protected internal virtual int SourcePropertyNameCount
    {
      get
      {
        return 1;
      }
    }

    // The functions whose results this one is computed from; null when none.
    protected internal virtual StatFunction[] PrerequisiteFunctions
    {
      get
      {
        return null;
      }
    }

    public virtual bool IsEquivalent( StatFunction statFunction )
    {
      // Compares only the type and the normalized source names. ResultPropertyName plays no part,
      // and "X, Y" is equivalent to "X,Y".
      return ( statFunction != null ) && ( statFunction.GetType() == this.GetType() )
        && string.Equals( string.Join( ",", statFunction.SourcePropertyNames ), string.Join( ",", this.SourcePropertyNames ), StringComparison.Ordinal );
    }

    // The result over items; getValue reads an item's value of a source property name.
    public object Calculate( IEnumerable items, Func<object, string, object> getValue )
    {
      // The items are read into a list once because each prerequisite makes its own pass over them
      // before this function's pass.
      var list = items.Cast<object>().ToList();
      var names = this.SourcePropertyNames;

      // This is checked before prerequisites run, since PreCovarianceFunction's prerequisites
      // index the second name.
      if( names.Length != this.SourcePropertyNameCount )
        throw new InvalidOperationException( string.Format( CultureInfo.InvariantCulture,
          "{0} takes {1} source property name(s).", this.GetType().Name, this.SourcePropertyNameCount ) );

      var prerequisites = this.PrerequisiteFunctions;
      if( prerequisites != null )
        this.InitializeFromPrerequisites( prerequisites.Select( function => function.Calculate( list, getValue ) ).ToArray() );

      // Reset comes after the prerequisites and before every pass, so the same instance can be
      // calculated again.
      this.Reset();
      foreach( var item in list )
      {
        var values = names.Select( name => getValue( item, name ) ).ToArray();
        // A row missing any source value is skipped whole. Two-source functions see only rows
        // where both values exist, the same rows PairAverageFunction averages.
        if( values.Any( value => value == null || value == DBNull.Value ) )
          continue;

        this.Accumulate( values );
      }

      return this.GetResult();
    }

    protected internal virtual void InitializeFromPrerequisites( object[] prerequisitesResults )
    {
    }

    protected internal abstract void Reset();

    protected internal abstract void Accumulate( object[] values );

    protected internal abstract object GetResult();

    // A prerequisite of this function on the given source names.
    internal T Prerequisite<T>( string sourcePropertyName ) where T : StatFunction, new()
    {
      // For a result named "Total", an AverageFunction prerequisite is named
      // "Total_AverageFunction".
      return new T { ResultPropertyName = this.ResultPropertyName + "_" + typeof( T ).Name, SourcePropertyName = sourcePropertyName };
    }

    internal static double ToDouble( object value )
    {
      // Strings convert in invariant form, whatever the grid's culture.
      return Convert.ToDouble( value, CultureInfo.InvariantCulture );
    }
  }

  // Functions carried by running totals over numeric values (sum, count, mean-like).
  public abstract class CumulativeStatFunction : StatFunction
  {
    protected CumulativeStatFunction() { }
    protected CumulativeStatFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override void Reset()
    {
      this.Count = 0;
      this.Total = 0d;
    }

    protected internal override void Accumulate( object[] values )
    {
      // Count is the number of accumulated values, whatever Term makes of them.
      this.Count++;
      this.Total += this.Term( ToDouble( values[ 0 ] ) );
    }

    // What each value adds to the total.
    protected virtual double Term( double value )
    {
      return value;
    }

    protected long Count { get; private set; }
    protected double Total { get; private set; }
  }

  public class CountFunction : StatFunction
  {
    public CountFunction() { }
    public CountFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override void Reset() { m_count = 0; }
    protected internal override void Accumulate( object[] values ) { m_count++; }
    /// <summary>
    /// Counts rows that have a value, not all items. The result is 0 rather than null when there
    /// are none.
    /// </summary>
    protected internal override object GetResult() { return m_count; }

    private long m_count;
  }

  public class SumFunction : CumulativeStatFunction
  {
    public SumFunction() { }
    public SumFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }
    /// <summary>
    /// The result is 0 rather than null when no value was accumulated.
    /// </summary>
    protected internal override object GetResult() { return this.Total; }
  }

  public class AverageFunction : CumulativeStatFunction
  {
    public AverageFunction() { }
    public AverageFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }
    protected internal override object GetResult() { return ( this.Count == 0 ) ? ( object )null : this.Total / this.Count; }
  }

  // n-th root of the product, computed through logarithms; values must be positive.
  public class GeometricMeanFunction : CumulativeStatFunction
  {
    public GeometricMeanFunction() { }
    public GeometricMeanFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    /// <summary>
    /// Example: 2 and 8 give logs totalling ln 16; over 2 that is ln 4, so the result is 4. A value
    /// of zero or less throws out of Calculate.
    /// </summary>
    protected override double Term( double value )
    {
      if( value <= 0d )
        throw new InvalidOperationException( "The geometric mean takes positive values only." );

      return Math.Log( value );
    }

    protected internal override object GetResult() { return ( this.Count == 0 ) ? ( object )null : Math.Exp( this.Total / this.Count ); }
  }

  // n over the sum of the inverses; values must not be zero.
  public class HarmonicMeanFunction : CumulativeStatFunction
  {
    public HarmonicMeanFunction() { }
    public HarmonicMeanFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    /// <summary>
    /// Example: 1 and 4 give 1 + 0.25 = 1.25, so the result is 2 / 1.25 = 1.6.
    /// </summary>
    protected override double Term( double value )
    {
      if( value == 0d )
        throw new InvalidOperationException( "The harmonic mean takes no zero value." );

      return 1d / value;
    }

    protected internal override object GetResult() { return ( this.Count == 0 ) ? ( object )null : this.Count / this.Total; }
  }

  public class RootMeanSquareFunction : CumulativeStatFunction
  {
    public RootMeanSquareFunction() { }
    public RootMeanSquareFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }
    /// <summary>
    /// Example: 3 and 4 give (9 + 16) / 2 = 12.5, so the result is about 3.54.
    /// </summary>
    protected override double Term( double value ) { return value * value; }
    protected internal override object GetResult() { return ( this.Count == 0 ) ? ( object )null : Math.Sqrt( this.Total / this.Count ); }
  }

  // Functions keeping the values themselves (order statistics), compared as given.
  public abstract class ValueListStatFunction : StatFunction
  {
    protected ValueListStatFunction() { }
    protected ValueListStatFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override void Reset() { this.Values = new List<object>(); }
    /// <summary>
    /// Values are kept as given, not converted to double.
    /// </summary>
    protected internal override void Accumulate( object[] values ) { this.Values.Add( values[ 0 ] ); }

    protected List<object> Values { get; private set; }
  }

  public class MinimumFunction : ValueListStatFunction
  {
    public MinimumFunction() { }
    public MinimumFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }
    /// <summary>
    /// Comparer&lt;object&gt;.Default needs the values to be mutually comparable, and mixed types
    /// throw. The result keeps its original type and is null when there are no values.
    /// </summary>
    protected internal override object GetResult() { return this.Values.OrderBy( value => value, Comparer<object>.Default ).FirstOrDefault(); }
  }

  public class MaximumFunction : ValueListStatFunction
  {
    public MaximumFunction() { }
    public MaximumFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }
    protected internal override object GetResult() { return this.Values.OrderByDescending( value => value, Comparer<object>.Default ).FirstOrDefault(); }
  }

  // The middle value; the mean of the two middle ones for an even count.
  public class MedianFunction : ValueListStatFunction
  {
    public MedianFunction() { }
    public MedianFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override object GetResult()
    {
      if( this.Values.Count == 0 )
        return null;

      // Unlike minimum and maximum, the median converts to double. Example: 1, 3, 5, 7 give (3 +
      // 5) / 2 = 4.
      var sorted = this.Values.Select( ToDouble ).OrderBy( value => value ).ToList();
      int middle = sorted.Count / 2;
      return ( sorted.Count % 2 == 1 ) ? sorted[ middle ] : ( sorted[ middle - 1 ] + sorted[ middle ] ) / 2d;
    }
  }

  // The most frequent value; of equally frequent ones, the first met.
  public class ModeFunction : ValueListStatFunction
  {
    public ModeFunction() { }
    public ModeFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override object GetResult()
    {
      // Values group by Equals, so a boxed 1 and 1L count apart. A tie goes to the group whose
      // first value came earliest.
      return this.Values.Select( ( value, index ) => new { value, index } ).GroupBy( item => item.value )
        .OrderByDescending( group => group.Count() ).ThenBy( group => group.First().index ).Select( group => group.Key ).FirstOrDefault();
    }
  }

  // Sample variance: the squared deviations from the average (a prerequisite), over n - 1.
  public class VarianceFunction : StatFunction
  {
    public VarianceFunction() { }
    public VarianceFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override StatFunction[] PrerequisiteFunctions
    {
      get { return new StatFunction[] { this.Prerequisite<AverageFunction>( this.SourcePropertyName ) }; }
    }

    protected internal override void InitializeFromPrerequisites( object[] prerequisitesResults )
    {
      m_average = prerequisitesResults[ 0 ];
    }

    protected internal override void Reset()
    {
      m_count = 0;
      m_squares = 0d;
    }

    protected internal override void Accumulate( object[] values )
    {
      // The average comes from the same non-null rows, so when it is null no row reaches
      // Accumulate.
      double deviation = ToDouble( values[ 0 ] ) - ToDouble( m_average );
      m_squares += deviation * deviation;
      m_count++;
    }

    protected internal override object GetResult()
    {
      // Example: 2, 4, 6 around average 4 give squares 4 + 0 + 4 = 8, and 8 over 2 = 4. Fewer than
      // two values give null.
      return ( m_count < 2 ) ? ( object )null : m_squares / ( m_count - 1 );
    }

    private object m_average;
    private long m_count;
    private double m_squares;
  }

  public class StandardDeviationFunction : StatFunction
  {
    public StandardDeviationFunction() { }
    public StandardDeviationFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override StatFunction[] PrerequisiteFunctions
    {
      get { return new StatFunction[] { this.Prerequisite<VarianceFunction>( this.SourcePropertyName ) }; }
    }

    protected internal override void InitializeFromPrerequisites( object[] prerequisitesResults ) { m_variance = prerequisitesResults[ 0 ]; }
    /// <summary>
    /// Needs no pass of its own: the result is the root of the variance prerequisite, and null when
    /// that is null.
    /// </summary>
    protected internal override void Reset() { }
    protected internal override void Accumulate( object[] values ) { }
    protected internal override object GetResult() { return ( m_variance == null ) ? null : ( object )Math.Sqrt( ToDouble( m_variance ) ); }

    private object m_variance;
  }

  // The sum of the products of both sources' deviations from their averages (covariance before division).
  public class PreCovarianceFunction : StatFunction
  {
    public PreCovarianceFunction() { }
    public PreCovarianceFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override int SourcePropertyNameCount { get { return 2; } }

    protected internal override StatFunction[] PrerequisiteFunctions
    {
      get
      {
        var names = this.SourcePropertyNames;
        // Passing "X,Y" and "Y,X" makes each average cover only rows where both values exist. The
        // swap puts Y first, so the second prerequisite averages Y.
        return new StatFunction[] { this.Prerequisite<PairAverageFunction>( names[ 0 ] + "," + names[ 1 ] ), this.Prerequisite<PairAverageFunction>( names[ 1 ] + "," + names[ 0 ] ) };
      }
    }

    protected internal override void InitializeFromPrerequisites( object[] prerequisitesResults )
    {
      m_averageX = prerequisitesResults[ 0 ];
      m_averageY = prerequisitesResults[ 1 ];
    }

    protected internal override void Reset()
    {
      this.Count = 0;
      m_products = 0d;
    }

    protected internal override void Accumulate( object[] values )
    {
      // Example: pairs (1, 2) and (3, 6), with averages 2 and 4, give (-1)(-2) + (1)(2) = 4.
      m_products += ( ToDouble( values[ 0 ] ) - ToDouble( m_averageX ) ) * ( ToDouble( values[ 1 ] ) - ToDouble( m_averageY ) );
      this.Count++;
    }

    protected internal override object GetResult()
    {
      return ( this.Count == 0 ) ? ( object )null : m_products;
    }

    internal long Count { get; private set; }

    /// <summary>
    /// These hold the results of the two PairAverageFunction prerequisites, in the order they are
    /// listed.
    /// </summary>
    private object m_averageX;
    private object m_averageY;
    private double m_products;
  }

  // The average of the first source over the rows where both sources have a value (the pairs covariance reads).
  internal sealed class PairAverageFunction : StatFunction
  {
    protected internal override int SourcePropertyNameCount { get { return 2; } }
    protected internal override void Reset() { m_count = 0; m_total = 0d; }
    protected internal override void Accumulate( object[] values ) { m_count++; m_total += ToDouble( values[ 0 ] ); }
    protected internal override object GetResult() { return ( m_count == 0 ) ? ( object )null : m_total / m_count; }

    private long m_count;
    private double m_total;
  }

  // Sample covariance of two sources: the pre-covariance over n - 1.
  public class CovarianceFunction : StatFunction
  {
    public CovarianceFunction() { }
    public CovarianceFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override int SourcePropertyNameCount { get { return 2; } }

    protected internal override StatFunction[] PrerequisiteFunctions
    {
      get { return new StatFunction[] { this.Prerequisite<PreCovarianceFunction>( this.SourcePropertyName ) }; }
    }

    protected internal override void InitializeFromPrerequisites( object[] prerequisitesResults ) { m_preCovariance = prerequisitesResults[ 0 ]; }
    protected internal override void Reset() { m_count = 0; }
    protected internal override void Accumulate( object[] values ) { m_count++; }
    /// <summary>
    /// Continuing the example, 4 over 2 - 1 gives 4.
    /// </summary>
    protected internal override object GetResult() { return ( m_count < 2 || m_preCovariance == null ) ? ( object )null : ToDouble( m_preCovariance ) / ( m_count - 1 ); }

    private object m_preCovariance;
    private long m_count;
  }

  // Pearson's r: the covariance over the product of both standard deviations.
  public class CorrelationCoefficientFunction : StatFunction
  {
    public CorrelationCoefficientFunction() { }
    public CorrelationCoefficientFunction( string resultPropertyName, string sourcePropertyName ) : base( resultPropertyName, sourcePropertyName ) { }

    protected internal override int SourcePropertyNameCount { get { return 2; } }

    protected internal override StatFunction[] PrerequisiteFunctions
    {
      get { return new StatFunction[] { this.Prerequisite<PreCovarianceFunction>( this.SourcePropertyName ) }; }
    }

    protected internal override void InitializeFromPrerequisites( object[] prerequisitesResults ) { m_preCovariance = prerequisitesResults[ 0 ]; }

    protected internal override void Reset()
    {
      m_pairs = new List<Tuple<double, double>>();
    }

    protected internal override void Accumulate( object[] values )
    {
      m_pairs.Add( Tuple.Create( ToDouble( values[ 0 ] ), ToDouble( values[ 1 ] ) ) );
    }

    protected internal override object GetResult()
    {
      if( m_pairs.Count < 2 || m_preCovariance == null )
        return null;

      // The averages are recomputed over the same rows PreCovarianceFunction summed, so both use
      // one set of pairs.
      double averageX = m_pairs.Average( pair => pair.Item1 );
      double averageY = m_pairs.Average( pair => pair.Item2 );
      double squaresX = m_pairs.Sum( pair => ( pair.Item1 - averageX ) * ( pair.Item1 - averageX ) );
      double squaresY = m_pairs.Sum( pair => ( pair.Item2 - averageY ) * ( pair.Item2 - averageY ) );

      // A constant source has no spread, so the result is null rather than a division by zero.
      if( squaresX == 0d || squaresY == 0d )
        return null;

      // Example: pairs (1, 2) and (3, 6) give 4 / sqrt(2 × 8) = 1.
      return ToDouble( m_preCovariance ) / Math.Sqrt( squaresX * squaresY );
    }

    private object m_preCovariance;
    private List<Tuple<double, double>> m_pairs;
  }

  // The functions of a view or detail description, one per ResultPropertyName.
  public class StatFunctionCollection : ObservableCollection<StatFunction>
  {
    public StatFunction this[ string resultPropertyName ]
    {
      get
      {
        // This is a linear search. EnsureNew keeps names unique, so there is at most one match.
        return this.FirstOrDefault( function => function.ResultPropertyName == resultPropertyName );
      }
    }

    public bool Contains( string resultPropertyName )
    {
      return this[ resultPropertyName ] != null;
    }

    protected override void InsertItem( int index, StatFunction item )
    {
      this.EnsureNew( item, -1 );
      base.InsertItem( index, item );
    }

    protected override void SetItem( int index, StatFunction item )
    {
      this.EnsureNew( item, index );
      base.SetItem( index, item );
    }

    /// <summary>
    /// replacedIndex exempts the slot being replaced, so SetItem may put a function with the same
    /// name at that index. InsertItem passes -1 so every item is checked.
    /// </summary>
    private void EnsureNew( StatFunction item, int replacedIndex )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      if( string.IsNullOrEmpty( item.ResultPropertyName ) )
        throw new ArgumentException( "A StatFunction needs a ResultPropertyName.", "item" );

      for( int i = 0; i < this.Count; i++ )
      {
        if( i != replacedIndex && this[ i ].ResultPropertyName == item.ResultPropertyName )
          throw new ArgumentException( "A StatFunction with the same ResultPropertyName is already in the collection.", "item" );
      }
    }
  }

  // Names the ExcelFormulaConverter that exports a function as a formula (ExcelExporterBase.GetExcelFormulaConverter).
  [AttributeUsage( AttributeTargets.Class, AllowMultiple = true, Inherited = true )]
  public sealed class StatFunctionExporterAttribute : Attribute
  {
    public StatFunctionExporterAttribute( Type exporterType, Type converterType )
    {
      this.ExporterType = exporterType;
      this.ConverterType = converterType;
    }

    public Type ExporterType { get; private set; }

    public Type ConverterType { get; private set; }
  }
}
