/*
 * Converts a grid's header and footer DataTemplates to and from serializable XmlHeaderFooter
 * records. Saving records each template's row type in order, plus stat-cell settings for stat
 * rows. Loading rebuilds the template list in the saved order. Existing templates are reused by
 * row type, stat rows are regenerated from their saved cells, and missing rows get a default
 * template. GetRowType is the shared key both ways: it classifies a template by the exact type of
 * the content it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using Xceed.Wpf.DataGrid.Stats;

namespace Xceed.Wpf.DataGrid.Settings
{
    internal static class HeadersFootersSettingsHelper
    {
        #region SaveHeadersFooters internal methods

        /// <summary>
        /// A null context, or an ItemsSourceCollection that is not a DataGridCollectionView, leaves
        /// statFunctions or columns null. Stat rows are then still saved, but without cell content.
        /// </summary>
        internal static XmlHeaderFooter[] SaveHeadersFooters( DataGridContext dataGridContext, IEnumerable<DataTemplate> templates )
        {
            var statFunctions = ( dataGridContext?.ItemsSourceCollection as DataGridCollectionView )?.StatFunctions;
            var columns = dataGridContext?.Columns;

            return SaveHeadersFooters( statFunctions, columns, templates );
        }

        internal static XmlHeaderFooter[] SaveHeadersFooters( DetailConfiguration detailConfiguration, IEnumerable<DataTemplate> templates )
        {
            var statFunctions = detailConfiguration?.DetailDescription?.StatFunctions;
            var columns = detailConfiguration?.Columns;

            return SaveHeadersFooters( statFunctions, columns, templates );
        }

        /// <summary>
        /// Returns null only when templates is null. Otherwise it returns one record per template
        /// in enumeration order, so the array can be replayed by UpdateHeadersFooters in the same
        /// order.
        /// </summary>
        internal static XmlHeaderFooter[] SaveHeadersFooters( StatFunctionCollection statFunctions, ColumnCollection columns, IEnumerable<DataTemplate> templates )
        {
            if( templates == null )
                return null;

            var newHeadersFooters = new List<XmlHeaderFooter>();

            foreach( var template in templates )
            {
                var rowType = GetRowType( template );

                var xmlHeaderFooter = new XmlHeaderFooter( rowType );
                // Stat content needs both the stat functions and the columns. If the builder
                // cannot be created, SaveStatRow returns null and the record keeps only its row
                // type.
                if( ( rowType == RowType.StatRow ) && ( statFunctions != null ) && ( columns != null ) )
                {
                    var xmlStatRow = SaveStatRow( StatRowTemplateBuilder.Create( statFunctions, columns, template ) );
                    if( xmlStatRow.HasValue )
                    {
                        xmlHeaderFooter.Content = xmlStatRow.Value;
                    }
                }

                newHeadersFooters.Add( xmlHeaderFooter );
            }

            return newHeadersFooters.ToArray();
        }

        /// <summary>
        /// Stores the builder's AutoCreateCells flag with the row. Only explicitly defined cells
        /// are kept as XmlStatCell entries.
        /// </summary>
        private static XmlStatRow? SaveStatRow( StatRowTemplateBuilder builder )
        {
            if( builder == null )
                return null;

            var xmlStatRow = new XmlStatRow( builder.AutoCreateCells );
            var xmlStatCells = new List<XmlStatCell>();

            foreach( var statCell in builder.StatCells )
            {
                // Auto-created cells and cells with no result property are skipped. For example, a
                // row with three cells where one is auto-created saves two entries.
                if( !string.IsNullOrEmpty( statCell.ResultPropertyName ) && !statCell.IsAutoCreated )
                {
                    string label = string.Empty;
                    CellLabelPlacement labelPlacement = CellLabelPlacement.Left;
                    string resultConverterParameter = string.Empty;

                    // A null converter parameter or label is saved as an empty string. The label
                    // placement is taken from the cell only when a label exists; otherwise it
                    // stays Left.
                    if( !string.IsNullOrEmpty( statCell.ResultConverterParameter ) )
                    {
                        resultConverterParameter = statCell.ResultConverterParameter;
                    }

                    if( !string.IsNullOrEmpty( statCell.Label ) )
                    {
                        label = statCell.Label;
                        labelPlacement = statCell.LabelPlacement;
                    }

                    xmlStatCells.Add( new XmlStatCell( statCell.DisplayFieldName, statCell.ResultPropertyName, resultConverterParameter, label, labelPlacement ) );
                }
            }

            xmlStatRow.StatCells = xmlStatCells.ToArray();
            return xmlStatRow;
        }
        #endregion

        #region LoadHeaders internal methods
        /// <summary>
        /// Unlike the save overloads, these load wrappers dereference their argument without null
        /// checks. A null control, view or configuration throws.
        /// </summary>
        internal static void LoadFixedHeaders( DataGridControl dataGridControl, IEnumerable<XmlHeaderFooter> newValues )
        {
            LoadHeadersFooters( dataGridControl.View.FixedHeaders, newValues );
        }

        internal static void LoadFixedFooters( DataGridControl dataGridControl, IEnumerable<XmlHeaderFooter> newValues )
        {
            LoadHeadersFooters( dataGridControl.View.FixedFooters, newValues );
        }

        internal static void LoadHeaders( DataGridControl dataGridControl, IEnumerable<XmlHeaderFooter> newValues )
        {
            LoadHeadersFooters( dataGridControl.View.Headers, newValues );
        }

        internal static void LoadHeaders( DetailConfiguration detailConfiguration, IEnumerable<XmlHeaderFooter> newValues )
        {
            LoadHeadersFooters( detailConfiguration.Headers, newValues );
        }

        internal static void LoadFooters( DataGridControl dataGridControl, IEnumerable<XmlHeaderFooter> newValues )
        {
            LoadHeadersFooters( dataGridControl.View.Footers, newValues );
        }

        internal static void LoadFooters( DetailConfiguration detailConfiguration, IEnumerable<XmlHeaderFooter> newValues )
        {
            LoadHeadersFooters( detailConfiguration.Footers, newValues );
        }

        /// <summary>
        /// A null newValues leaves the collection untouched. This differs from an empty sequence,
        /// which clears every template.
        /// </summary>
        internal static void LoadHeadersFooters( IList<DataTemplate> templates, IEnumerable<XmlHeaderFooter> newValues )
        {
            if( newValues == null )
                return;

            // The replacement list must be built before Clear, because UpdateHeadersFooters reuses
            // the current templates and would find none after clearing.
            var newHeadersFooters = UpdateHeadersFooters( templates, newValues );

            templates.Clear();

            if( newHeadersFooters != null )
            {
                foreach( DataTemplate newHeaderFooter in newHeadersFooters )
                {
                    templates.Add( newHeaderFooter );
                }
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Returns an empty list when newValues is null. Existing templates that no saved record
        /// claims are left out of the result, so loading removes them.
        /// </summary>
        internal static IList<DataTemplate> UpdateHeadersFooters( IList<DataTemplate> templates, IEnumerable<XmlHeaderFooter> newValues )
        {
            var newHeadersFooters = new List<DataTemplate>();

            if( newValues == null )
                return newHeadersFooters;

            // Each template's row type is computed once here. GetRowType instantiates the
            // template's content, so repeating it per record would create that content again.
            var templateRowTypes = ( from template in templates
                                     select new { template, rowType = GetRowType( template ) } ).ToList().Select( a => new Tuple<DataTemplate, RowType>( a.template, a.rowType ) ).ToList();

            foreach( var newItem in newValues )
            {
                // Records are matched by row type only, to the first remaining template of that
                // type. Duplicates such as two ColumnManagerRow records pair with the existing
                // ones in their current order.
                int index = templateRowTypes.FindIndex( ( item ) => item.Item2 == newItem.Type );

                if( index >= 0 )
                {
                    DataTemplate dataTemplate = templateRowTypes[ index ].Item1;

                    //we want to create the StatRow with the new settings.
                    if( newItem.Type == RowType.StatRow )
                    {
                        if( newItem.Content is XmlStatRow xmlStatRow )
                        {
                            // If generation returns null, the existing stat row template is kept
                            // unchanged.
                            dataTemplate = StatisticsSettingsHelper.GenerateStatRowDataTemplate( xmlStatRow ) ?? dataTemplate;
                        }
                    }

                    newHeadersFooters.Add( dataTemplate );
                    // Removing the matched entry stops a later record of the same type from
                    // reusing the same template.
                    templateRowTypes.RemoveAt( index );
                }
                else
                {
                    //add only statRow from settings.
                    if( newItem.Type == RowType.StatRow )
                    {
                        if( newItem.Content is XmlStatRow xmlStatRow )
                        {
                            var newStatRow = StatisticsSettingsHelper.GenerateStatRowDataTemplate( xmlStatRow );
                            if( newStatRow != null )
                                newHeadersFooters.Add( newStatRow );
                        }
                    }
                    else
                    {
                        // For an unmatched record of type Other, GetDefaultTemplate returns null
                        // and the record produces nothing.
                        var defaultTemplate = GetDefaultTemplate( newItem.Type );
                        if( defaultTemplate != null )
                            newHeadersFooters.Add( defaultTemplate );
                    }
                }
            }

            return newHeadersFooters;
        }

        /// <summary>
        /// Calls LoadContent, which builds the template's root element just to read its type. The
        /// comparisons use exact type equality, so content whose type is a subclass of a listed
        /// type, or any unlisted type, yields Other.
        /// </summary>
        internal static RowType GetRowType( DataTemplate dataTemplate )
        {
            var rowType = dataTemplate.LoadContent().GetType();

            if( typeof( GroupHeaderControl ) == rowType )
                return RowType.GroupHeaderRow;
            if( typeof( FilterRow ) == rowType )
                return RowType.FilterRow;
            if( typeof( InsertionRow ) == rowType )
                return RowType.InsertionRow;
            if( typeof( HierarchicalGroupByControl ) == rowType )
                return RowType.HierarchicalGroupByRow;
            if( typeof( GroupByControl ) == rowType )
                return RowType.GroupByRow;
            if( typeof( MergedColumnManagerRow ) == rowType )
                return RowType.MergedColumnManagerRow;
            if( typeof( ColumnManagerRow ) == rowType )
                return RowType.ColumnManagerRow;
            if( typeof( StatRow ) == rowType )
                return RowType.StatRow;

            return RowType.Other;
        }

        /// <summary>
        /// Builds a template whose visual tree is a single element of the given row's control type,
        /// with a fixed element name. Returns null for any row type without a case here, which
        /// includes Other.
        /// </summary>
        internal static DataTemplate GetDefaultTemplate( RowType rowType )
        {
            var dataTemplate = new DataTemplate();

            switch( rowType )
            {
                case RowType.HierarchicalGroupByRow:
                    dataTemplate.DataType = typeof( HierarchicalGroupByControl );
                    dataTemplate.VisualTree = new FrameworkElementFactory( typeof( HierarchicalGroupByControl ) )
                    {
                        Name = "myHierarchicalGroupByControl"
                    };
                    return dataTemplate;
                case RowType.GroupByRow:
                    dataTemplate.DataType = typeof( GroupByControl );
                    dataTemplate.VisualTree = new FrameworkElementFactory( typeof( GroupByControl ) )
                    {
                        Name = "myGroupByControl"
                    };
                    return dataTemplate;
                case RowType.MergedColumnManagerRow:
                    dataTemplate.DataType = typeof( MergedColumnManagerRow );
                    dataTemplate.VisualTree = new FrameworkElementFactory( typeof( MergedColumnManagerRow ) )
                    {
                        Name = "myMergedColumnManagerRow"
                    };
                    return dataTemplate;
                case RowType.ColumnManagerRow:
                    dataTemplate.DataType = typeof( ColumnManagerRow );
                    dataTemplate.VisualTree = new FrameworkElementFactory( typeof( ColumnManagerRow ) )
                    {
                        Name = "myColumnManagerRow"
                    };
                    return dataTemplate;
                case RowType.GroupHeaderRow:
                    // The default template for GroupHeaderRow hosts a GroupNavigationControl,
                    // while GetRowType classifies GroupHeaderControl content as GroupHeaderRow.
                    dataTemplate.DataType = typeof( GroupNavigationControl );
                    dataTemplate.VisualTree = new FrameworkElementFactory( typeof( GroupNavigationControl ) )
                    {
                        Name = "myGroupNavigationControl"
                    };
                    return dataTemplate;
                case RowType.InsertionRow:
                    dataTemplate.DataType = typeof( InsertionRow );
                    dataTemplate.VisualTree = new FrameworkElementFactory( typeof( InsertionRow ) )
                    {
                        Name = "myInsertionRow"
                    };
                    return dataTemplate;
                case RowType.FilterRow:
                    dataTemplate.DataType = typeof( FilterRow );
                    dataTemplate.VisualTree = new FrameworkElementFactory( typeof( FilterRow ) )
                    {
                        Name = "myFilterRow"
                    };
                    return dataTemplate;
                case RowType.StatRow:
                    dataTemplate.DataType = typeof( StatRow );
                    dataTemplate.VisualTree = new FrameworkElementFactory( typeof( StatRow ) )
                    {
                        Name = "myStatRow"
                    };
                    return dataTemplate;
                default:
                    return null;
            }
        }
        #endregion
    }
}
