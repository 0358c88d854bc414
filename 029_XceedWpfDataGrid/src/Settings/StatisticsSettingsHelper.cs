/*
 * Converts a grid's statistics setup into serializable records and back again. A stat function is
 * saved as its StatFunctionType plus its source and result property names. The type is found by
 * exact runtime-type comparison and rebuilt on load by a factory switch, and a record whose type
 * the factory does not build is dropped. Collection views whose runtime type is not exactly
 * DataGridCollectionView are skipped both when saving and when loading. Loading only adds
 * functions to the existing collection and skips result names already present. Stat-row records
 * are turned into a DataTemplate through StatRowTemplateBuilder, and the structs at the end are
 * plain holders for the saved data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Stats;

namespace Xceed.Wpf.DataGrid.Settings
{
  internal static class StatisticsSettingsHelper
  {
    #region Save Methods

    internal static XmlStatFunction[] SaveStatFunctions( DataGridCollectionViewBase collectionView )
    {
      // GetType compares the exact runtime type, so a subclass of DataGridCollectionView also
      // returns null here.
      if( collectionView.GetType() != typeof( DataGridCollectionView ) )
        return null;

      return StatisticsSettingsHelper.SaveStatFunctions( ( ( DataGridCollectionView )collectionView ).StatFunctions );
    }

    internal static XmlStatFunction[] SaveStatFunctions( DataGridDetailDescription detailDescription )
    {
      return StatisticsSettingsHelper.SaveStatFunctions( detailDescription.StatFunctions );
    }

    /// <summary>
    /// Returns null for a null collection and an empty array for an empty one, with records in the
    /// collection's enumeration order.
    /// </summary>
    internal static XmlStatFunction[] SaveStatFunctions( StatFunctionCollection statFunctions )
    {
      if( statFunctions == null )
        return null;

      List<XmlStatFunction> data = new List<XmlStatFunction>();

      XmlStatFunction xmlStatFunction;
      foreach( StatFunction statFunction in statFunctions )
      {
        // The XmlStatFunction constructor takes source before result, whereas CreateStatFuntion
        // takes result before source, so keep each call's argument order as it stands.
        xmlStatFunction = new XmlStatFunction( StatisticsSettingsHelper.GetStatFunctionType( statFunction ), statFunction.SourcePropertyName, statFunction.ResultPropertyName );
        data.Add( xmlStatFunction );
      }

      return data.ToArray();
    }

    #endregion

    #region Load Methods

    internal static void LoadStatFunctions( DataGridCollectionViewBase collectionView, IEnumerable<XmlStatFunction> newValues )
    {
      // The same exact-type rule as saving applies, so other view types keep their stat functions
      // unchanged.
      if( collectionView.GetType() != typeof( DataGridCollectionView ) )
        return;

      StatisticsSettingsHelper.LoadStatFunctions( ( ( DataGridCollectionView )collectionView ).StatFunctions, newValues );
    }

    internal static void LoadStatFunctions( DataGridDetailDescription detailDescription, IEnumerable<XmlStatFunction> newValues )
    {
      StatisticsSettingsHelper.LoadStatFunctions( detailDescription.StatFunctions, newValues );
    }

    /// <summary>
    /// A null newValues does nothing. Any other sequence needs a non-null statFunctions, and
    /// existing functions are kept.
    /// </summary>
    internal static void LoadStatFunctions( StatFunctionCollection statFunctions, IEnumerable<XmlStatFunction> newValues )
    {
      if( newValues == null )
        return;

      StatFunction statFunction;
      foreach( var newValue in newValues )
      {
        // You can't have 2 functions with the same ResultPropertyName in a StatFunctionCollection
        if( statFunctions.Contains( newValue.ResultPropertyName ) )
          continue;

        // CreateStatFuntion returns null for Other, CumulativeStatFunction and any unlisted type,
        // so such records are silently skipped.
        statFunction = StatisticsSettingsHelper.CreateStatFuntion( newValue );
        if( statFunction != null )
          statFunctions.Add( statFunction );
      }
    }

    #endregion

    #region StatFunction Serialization Helper Methods

    /// <summary>
    /// Matching uses the exact runtime type, so a subclass of, say, SumFunction maps to Other, as
    /// does a null function. Adding a new function type needs a case here and one in
    /// CreateStatFuntion.
    /// </summary>
    internal static StatFunctionType GetStatFunctionType( StatFunction statFunction )
    {
      if( statFunction == null )
        return StatFunctionType.Other;

      var type = statFunction.GetType();

      if( type == typeof( AverageFunction ) )
        return StatFunctionType.AverageFunction;

      if( type == typeof( CorrelationCoefficientFunction ) )
        return StatFunctionType.CorrelationCoefficientFunction;

      if( type == typeof( CountFunction ) )
        return StatFunctionType.CountFunction;

      if( type == typeof( CovarianceFunction ) )
        return StatFunctionType.CovarianceFunction;

      if( type == typeof( CumulativeStatFunction ) )
        return StatFunctionType.CumulativeStatFunction;

      if( type == typeof( GeometricMeanFunction ) )
        return StatFunctionType.GeometricMeanFunction;

      if( type == typeof( HarmonicMeanFunction ) )
        return StatFunctionType.HarmonicMeanFunction;

      if( type == typeof( MaximumFunction ) )
        return StatFunctionType.MaximumFunction;

      if( type == typeof( MedianFunction ) )
        return StatFunctionType.MedianFunction;

      if( type == typeof( MinimumFunction ) )
        return StatFunctionType.MinimumFunction;

      if( type == typeof( ModeFunction ) )
        return StatFunctionType.ModeFunction;

      if( type == typeof( PreCovarianceFunction ) )
        return StatFunctionType.PreCovarianceFunction;

      if( type == typeof( RootMeanSquareFunction ) )
        return StatFunctionType.RootMeanSquareFunction;

      if( type == typeof( StandardDeviationFunction ) )
        return StatFunctionType.StandardDeviationFunction;

      if( type == typeof( SumFunction ) )
        return StatFunctionType.SumFunction;

      if( type == typeof( VarianceFunction ) )
        return StatFunctionType.VarianceFunction;

      return StatFunctionType.Other;
    }

    /// <summary>
    /// Gives a readable name for each type. Any value without a case, including Other, gives
    /// "Other".
    /// </summary>
    internal static string GetFunctionName( StatFunctionType type )
    {
      switch( type )
      {
        case StatFunctionType.AverageFunction: return "Average";
        case StatFunctionType.CorrelationCoefficientFunction: return "Correlation Coefficient";
        case StatFunctionType.CountFunction: return "Count";
        case StatFunctionType.CovarianceFunction: return "Covariance";
        case StatFunctionType.CumulativeStatFunction: return "Cumulative Stat";
        case StatFunctionType.GeometricMeanFunction: return "Geometric Mean";
        case StatFunctionType.HarmonicMeanFunction: return "Harmonic Mean";
        case StatFunctionType.MaximumFunction: return "Maximum";
        case StatFunctionType.MedianFunction: return "Median";
        case StatFunctionType.MinimumFunction: return "Minimum";
        case StatFunctionType.ModeFunction: return "Mode";
        case StatFunctionType.PreCovarianceFunction: return "Pre Covariance";
        case StatFunctionType.RootMeanSquareFunction: return "Root Mean Square";
        case StatFunctionType.StandardDeviationFunction: return "Standard Deviation";
        case StatFunctionType.SumFunction: return "Sum";
        case StatFunctionType.VarianceFunction: return "Variance";
        default: return "Other";
      }
    }

    /// <summary>
    /// Unpacks the record and reorders its fields to match the (result, source) parameter order of
    /// the overload below.
    /// </summary>
    internal static StatFunction CreateStatFuntion( XmlStatFunction value )
    {
      return StatisticsSettingsHelper.CreateStatFuntion( value.Type, value.ResultPropertyName, value.SourcePropertyName );
    }

    /// <summary>
    /// Builds a new function from its type and property names. Other, CumulativeStatFunction and
    /// any unlisted value fall to default and return null, so callers must check for null.
    /// </summary>
    internal static StatFunction CreateStatFuntion( StatFunctionType type, string resultPropertyName, string sourcePropertyName )
    {
      switch( type )
      {
        case StatFunctionType.AverageFunction:
          return new AverageFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.CorrelationCoefficientFunction:
          return new CorrelationCoefficientFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.CountFunction:
          return new CountFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.CovarianceFunction:
          return new CovarianceFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.GeometricMeanFunction:
          return new GeometricMeanFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.HarmonicMeanFunction:
          return new HarmonicMeanFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.MaximumFunction:
          return new MaximumFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.MedianFunction:
          return new MedianFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.MinimumFunction:
          return new MinimumFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.ModeFunction:
          return new ModeFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.PreCovarianceFunction:
          return new PreCovarianceFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.RootMeanSquareFunction:
          return new RootMeanSquareFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.StandardDeviationFunction:
          return new StandardDeviationFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.SumFunction:
          return new SumFunction( resultPropertyName, sourcePropertyName );

        case StatFunctionType.VarianceFunction:
          return new VarianceFunction( resultPropertyName, sourcePropertyName );

        default:
          return null;
      }
    }

    #endregion StatFunction Serialization Helper Methods

    #region StatRow Serialization Helper Methods

    /// <summary>
    /// A null StatCells gives an empty cell list, and AutoCreateCells goes straight to the template
    /// builder. Each cell is passed with null and false as the last two StatRowConfigItem
    /// arguments.
    /// </summary>
    internal static DataTemplate GenerateStatRowDataTemplate( XmlStatRow statRow )
    {
      var statCells = new List<StatRowConfigItem>();

      if( statRow.StatCells != null )
      {
        foreach( XmlStatCell statCell in statRow.StatCells )
        {
          // StatRowConfigItem takes field, result, label, placement, then converter parameter,
          // which differs from the XmlStatCell constructor order of field, result, converter
          // parameter, label, placement.
          statCells.Add( new StatRowConfigItem( statCell.FieldName, statCell.ResultPropertyName, statCell.Label, statCell.LabelPlacement, statCell.ResultConverterParameter, null, false ) );
        }
      }

      return StatRowTemplateBuilder.CreateTemplate( statCells, statRow.AutoCreateCells );
    }

    #endregion StatRow Serialization Helper Methods
  }

  /// <summary>
  /// Represents an HeaderFooter used to serialize the state of a DataGridControl.
  /// </summary>
  public struct XmlHeaderFooter
  {
    /// <summary>
    /// Content starts as null and is set by the caller after construction.
    /// </summary>
    public XmlHeaderFooter( RowType rowType )
    {
      this.Type = rowType;
      this.Content = null;
    }

    public RowType Type { get; set; }
    public Object Content { get; set; }
  }

  /// <summary>
  /// Represents an StatCell used to serialize the state of a DataGridControl.
  /// </summary>
  public struct XmlStatCell
  {
    /// <summary>
    /// The parameter order (field, result, converter parameter, label, placement) differs from the
    /// order GenerateStatRowDataTemplate uses when reading these fields.
    /// </summary>
    public XmlStatCell( string fieldName, string resultPropertyName, string resultConverterParameter, string label, CellLabelPlacement labelPlacement )
    {
      this.FieldName = fieldName;
      this.ResultPropertyName = resultPropertyName;
      this.ResultConverterParameter = resultConverterParameter;
      this.Label = label;
      this.LabelPlacement = labelPlacement;
    }

    public string FieldName { get; set; }
    public string ResultPropertyName { get; set; }
    public string ResultConverterParameter { get; set; }
    public string Label { get; set; }
    public CellLabelPlacement LabelPlacement { get; set; }
  }


  /// <summary>
  /// Represents an StatFunction used to serialize the state of a DataGridControl.
  /// </summary>
  public struct XmlStatFunction
  {
    /// <summary>
    /// Type is the value from GetStatFunctionType, and the names are copied from the live function
    /// so CreateStatFuntion can rebuild it.
    /// </summary>
    public XmlStatFunction( StatFunctionType statFunctionType, string sourcePropertyName, string resultPropertyName )
    {
      this.Type = statFunctionType;
      this.SourcePropertyName = sourcePropertyName;
      this.ResultPropertyName = resultPropertyName;
    }

    public StatFunctionType Type { get; set; }
    public string SourcePropertyName { get; set; }
    public string ResultPropertyName { get; set; }
  }

  /// <summary>
  /// Represents an StatRow used to serialize the state of a DataGridControl.
  /// </summary>
  public struct XmlStatRow
  {
    /// <summary>
    /// StatCells starts as null, which GenerateStatRowDataTemplate treats as a row with no saved
    /// cells.
    /// </summary>
    public XmlStatRow( bool autoCreateCells )
    {
      this.AutoCreateCells = autoCreateCells;
      this.StatCells = null;
    }

    public bool AutoCreateCells { get; set; }
    public XmlStatCell[] StatCells { get; set; }
  }
}
