using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.DataGrid.FilterCriteria;

namespace Xceed.Wpf.DataGrid.Converters
{
  // A check box filter cell: true or false is "equal to" that value; unchecked-indeterminate (null) is no filter.
  internal sealed class FilterCriterionToNullableBoolConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      var criterion = value as EqualToFilterCriterion;
      return ( criterion != null && criterion.Value is bool ) ? ( bool? )criterion.Value : null;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      return ( value is bool ) ? new EqualToFilterCriterion( value ) : null;
    }
  }

  // A foreign key combo box filter cell: the chosen key is "equal to" it.
  internal sealed class FilterCriterionComboBoxToForeignKeyConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      var criterion = value as EqualToFilterCriterion;
      return ( criterion != null ) ? criterion.Value : null;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      return ( value != null ) ? new EqualToFilterCriterion( value ) : null;
    }
  }

  // A foreign key text box filter cell (the parameter is the column's ForeignKeyConfiguration): the text shows the
  // key's displayed value; typed text is read as a filter expression on the key's type.
  internal sealed class FilterCriterionTextBoxToForeignKeyConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      var criterion = value as FilterCriterion;
      if( criterion == null )
        return string.Empty;

      var configuration = parameter as ForeignKeyConfiguration;
      var equalTo = criterion as EqualToFilterCriterion;
      if( configuration != null && equalTo != null )
        return System.Convert.ToString( configuration.GetDisplayMemberValue( equalTo.Value ), culture );

      return criterion.ToExpression( culture );
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      var text = value as string;
      var configuration = parameter as ForeignKeyConfiguration;
      if( string.IsNullOrWhiteSpace( text ) || configuration == null )
        return null;

      return FilterParser.TryParse( text, configuration.ValuePathDataType ?? typeof( string ), culture );
    }
  }
}

namespace Xceed.Wpf.DataGrid.ValidationRules
{
  // A filter cell's text must read as a filter expression on the column's type (through the cell's displayed
  // value converter when the column has one).
  internal sealed class FilterExpressionValidationRule : ValidationRule
  {
    internal FilterExpressionValidationRule( Type dataType, FilterCell filterCell )
    {
      m_dataType = dataType;
      m_filterCell = filterCell;
    }

    public override ValidationResult Validate( object value, CultureInfo cultureInfo )
    {
      var expression = value as string;
      if( string.IsNullOrWhiteSpace( expression ) )
        return ValidationResult.ValidResult;

      expression = expression.Trim();

      var column = m_filterCell.ParentColumn;
      FilterCriterion criterion = ( column != null && column.DisplayedValueConverter != null )
        ? m_filterCell.BuildCriterionWithConverter( expression, true )
        : FilterParser.TryParse( expression, m_dataType ?? typeof( string ), cultureInfo );

      return ( criterion != null ) ? ValidationResult.ValidResult : new ValidationResult( false, "The filter expression is not valid." );
    }

    private readonly Type m_dataType;
    private readonly FilterCell m_filterCell;
  }
}
