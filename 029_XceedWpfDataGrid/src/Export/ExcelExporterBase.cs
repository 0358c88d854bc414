/*
 * Holds the settings and helpers shared by Excel exporters. The constructor sets the defaults:
 * stat functions are exported as values, the header is frozen, and the fixed column count is
 * copied from the grid's view. GenerateGroupHeaderValue builds a group header's text. It counts
 * the data items under the group, turns the group name into display text through the matching
 * column's converters, and fills the chosen header format. GetExcelFormulaConverter finds the
 * formula converter that a stat function's attributes assign to a given exporter type.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Xceed.Wpf.DataGrid.Atomic;
using Xceed.Wpf.DataGrid.Stats;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid.Export
{
  public abstract class ExcelExporterBase : ExporterBase
  {
    protected ExcelExporterBase( DataGridControl dataGridControl )
      : base( dataGridControl )
    {
      this.ExportStatFunctionsAsFormulas = false;
      this.GroupHeaderFormat = new GroupHeaderFormat();
      this.IsHeaderFixed = true;

      // Only a TableView supplies a fixed column count; under any other view FixedColumnCount
      // keeps its default of 0.
      TableView tableView = dataGridControl.GetView() as TableView;

      if( tableView != null )
      {
        this.FixedColumnCount = tableView.FixedColumnCount;
      }
    }

    public bool ExportStatFunctionsAsFormulas { get; set; }
    public int FixedColumnCount { get; set; }
    public GroupHeaderFormat GroupHeaderFormat { get; private set; }
    public bool IsHeaderFixed { get; set; }

    protected bool AlignDetailsWithParent( ExportContext exportContext )
    {
      // A null context counts as not flattened, so callers need no null check of their own.
      return ( exportContext != null && exportContext.AreDetailsFlatten );
    }

    protected string GenerateGroupHeaderValue( ExportContext exportContext, System.Windows.Data.CollectionViewGroup group, GroupLevelDescription groupLevelDescription, string fieldName, string title )
    {
      int groupDataItemsCount = this.GetGroupDataItemsCount( group );
      // Only a count above 1 picks MultipleItemsFormat. A group with subgroups of 3 and 4 items
      // counts 7 and uses it, while 0 or 1 item uses SingleItemFormat.
      string format = ( groupDataItemsCount > 1 ) ? this.GroupHeaderFormat.MultipleItemsFormat : this.GroupHeaderFormat.SingleItemFormat;

      object valueObject = group.Name;

      if( valueObject != null )
      {
        Boolean valueMatched = false;

        // If no export column matches the field name, no converter can apply, and the value falls
        // through to the group level's string format.
        ExportColumn asso_exportColumn = exportContext.FindExportColumnForFieldName( fieldName );
        Column asso_column = ( asso_exportColumn != null ) ? asso_exportColumn.SourceColumn : null;

        if( asso_column != null )
        {
          // Use the ForeignKeyConfiguration DropDown. This has precedence over Column.DisplayConverter
          ForeignKeyConfiguration fkConfig = asso_column.ForeignKeyConfiguration;

          // A foreign key configuration that opts into displayed values wins, and the column's
          // DisplayedValueConverter is then never consulted.
          if( fkConfig != null && fkConfig.UseDisplayedValueWhenExporting )
          {
            valueObject = fkConfig.GetDisplayMemberValue( valueObject );
            valueMatched = true;
          }
          else
          {
            System.Windows.Data.IValueConverter converter = asso_column.DisplayedValueConverter;

            if( converter != null )
            {
              valueObject = converter.Convert( valueObject, typeof( object ), asso_column.DisplayedValueConverterParameter, asso_column.GetCulture( asso_column.DisplayedValueConverterCulture ) );
              valueMatched = true;
            }
          }
        }

        if( !valueMatched )
        {
          string groupLevelValueStringFormat = null;
          CultureInfo groupLevelValueStringFormatCulture = null;

          if( groupLevelDescription != null )
          {
            groupLevelValueStringFormat = groupLevelDescription.ValueStringFormat;
            groupLevelValueStringFormatCulture = groupLevelDescription.ValueStringFormatCulture;
          }

          // Value doesn't match any converter : fallback with the group level's ValueStringFormat
          if( !string.IsNullOrEmpty( groupLevelValueStringFormat ) )
          {
            // A ValueStringFormat given without a culture is applied with the current culture.
            if( groupLevelValueStringFormatCulture == null )
            {
              groupLevelValueStringFormatCulture = CultureInfo.CurrentCulture;
            }

            valueObject = string.Format( groupLevelValueStringFormatCulture, groupLevelValueStringFormat, valueObject );
          }
        }
      }

      // The header format receives {0} as the title, {1} as the converted group name, and {2} as
      // the recursive item count. A null group name is passed unconverted.
      return string.Format( format, title, valueObject, groupDataItemsCount );
    }

    protected virtual ExcelFormulaConverter GetExcelFormulaConverter( StatFunction statFunction, Type exporterType )
    {
      if( statFunction == null || exporterType == null )
      {
        return null;
      }

      // Passing true also returns StatFunctionExporterAttribute instances declared on base classes
      // of the stat function's type.
      object[] customAttributes = statFunction.GetType().GetCustomAttributes( typeof( StatFunctionExporterAttribute ), true );

      if( ( customAttributes == null ) || ( customAttributes.Length == 0 ) )
        return null;

      // The exporter type must match exactly, not by inheritance, and the first matching attribute
      // wins.
      StatFunctionExporterAttribute exporterAttribute = customAttributes.Select( item => new { candidate = ( StatFunctionExporterAttribute )item } ).Where( a => ( a.candidate.ExporterType == exporterType ) ).Select( a => a.candidate ).FirstOrDefault();

      if( exporterAttribute == null )
        return null;

      Type converterType = exporterAttribute.ConverterType;

      // A registered converter type that isn't an ExcelFormulaConverter throws instead of
      // returning null. Activator.CreateInstance also needs a public parameterless constructor.
      if( !typeof( ExcelFormulaConverter ).IsAssignableFrom( converterType ) )
        throw new ApplicationException( string.Format( "A converter specified for the {0} must derive from ExcelFormulaConverter.", exporterType.Name ) );

      return ( Activator.CreateInstance( converterType ) as ExcelFormulaConverter );
    }

    private int GetGroupDataItemsCount( System.Windows.Data.CollectionViewGroup group )
    {
      if( group.IsBottomLevel )
      {
        return group.GetItemCount();
      }
      else
      {
        int count = 0;

        // Each item of a non-bottom group is cast to CollectionViewGroup, so Cast throws if a
        // non-group item appears at that level.
        foreach( System.Windows.Data.CollectionViewGroup subGroup in group.GetItems().Cast<System.Windows.Data.CollectionViewGroup>() )
        {
          count += this.GetGroupDataItemsCount( subGroup );
        }

        return count;
      }
    }
  }
}
