/*
 * Computes a horizontal scale factor so that a detail grid's visible columns, plus the side
 * margins of its group levels, fill the page's margin width. CreatingElementRenderer is an event
 * handler. It zeroes AutoFitMargin on the shared PropertyManager and then calls CalculateRatio,
 * which adds each group level's margin into AutoFitMargin and stores the resulting factor in
 * AutoFitRatio.
 */
using System;
 using Xceed.Reporting.Paper;
 using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Grid.Reporting
{
  internal class AutoFitHandler
  {
    private GridControl m_gridControl;
    private PropertyManager m_properties;

    public AutoFitHandler( GridControl gridControl, PropertyManager properties )
    {
      m_gridControl = gridControl;
      m_properties = properties;
    }

    public void CreatingElementRenderer(
      object sender,
      ElementRendererEventArgs eventArgs )
    {
      // CalculateRatio only adds to AutoFitMargin, so the margin must be reset first or margins
      // from an earlier render would pile up.
      m_properties.AutoFitMargin = 0;

      CalculateRatio(
        m_gridControl.DataRowTemplate.ParentGrid,
        m_properties,
        eventArgs.Environment );
    }

    public static void CalculateRatio(
      DetailGrid detailGrid,
      PropertyManager properties,
      Environment environment )
    {
      double columnsWidth = 0;
      int availableWidth = environment.MarginBounds.Width - 1; //cells are drawn 0 to width included.

      // Starts at the default side margin. A group level with no margin of its own reuses the
      // value carried from the level above it.
      int detailGridGroupLevel = Report.GroupReportStyleDefaults.SideMarginWidth;
      
      GroupBase currentGroup = detailGrid.Groups.Count > 0 ? detailGrid.Groups[ 0 ] : null;
      // Follows only the first subgroup at each depth and adds one margin per level, so two nested
      // levels add two margins.
      while( currentGroup != null )
      {
        if(    properties.GridReportStyle.GroupLevelCount > currentGroup.Level
            && properties.GridReportStyle.GroupLevels[ currentGroup.Level ].IsSideMarginWidthDefined )
        {
          detailGridGroupLevel = properties.GridReportStyle.GroupLevels[ currentGroup.Level ].SideMarginWidth;
        }

        GroupReportStyle groupReportStyle = currentGroup.GetReportStyleCore() as GroupReportStyle;
        if( groupReportStyle != null
          && groupReportStyle.IsSideMarginWidthDefined )
        {
          detailGridGroupLevel = groupReportStyle.SideMarginWidth;
        }

        properties.AutoFitMargin += detailGridGroupLevel;
        currentGroup = currentGroup.Groups.Count > 0 ? currentGroup.Groups[ 0 ] : null;
      }

      for( int i = 0; i < detailGrid.Columns.Count; i++ )
      {
        Column column = detailGrid.Columns.GetColumnAtVisibleIndex( i );
        bool isVisible = column.Visible;
        ColumnReportStyle columnReportStyle =
          column.GetReportStyleCore() as ColumnReportStyle;

        if( ( columnReportStyle != null )
          && columnReportStyle.IsVisibleDefined )
        {
          isVisible = columnReportStyle.Visible;
        }

        if( isVisible )
        {
          // Spacing is subtracted only once earlier visible columns have added some width, so n
          // such columns cost n-1 spacings.
          if( columnsWidth > 0 )
            availableWidth -= ReportRow.DefaultSpacing;

          // If the column is visible in both the ColumnReportStyle and the Column,
          // then add the ColumnReportStyle's width.

          if( ( columnReportStyle != null )
            && ( columnReportStyle.IsWidthDefined ) )
          {
            columnsWidth += columnReportStyle.Width;
          }
          else
          {
            // If the ColumnReportStyle is not defined or has no width,
            // add the Column's width.
            
            columnsWidth += Report.ConvertWidth( column.Width );
          }
        }
      }

      // Example: a MarginBounds width of 601, one visible column of width 280 and an AutoFitMargin
      // of 40 give (600 - 40) / 280 = 2.0. When no visible width is found, AutoFitRatio keeps its
      // previous value.
      if( columnsWidth > 0 )
      {
        properties.AutoFitRatio = ( availableWidth - properties.AutoFitMargin ) / columnsWidth;
      }
    }
  }
}
