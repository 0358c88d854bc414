/*
 * Public chart series kinds grouped by family: area, bar, column, line, pie, doughnut, radar and
 * scatter. Name suffixes such as Stacked, Stacked_100, Markers, Filled or SmoothedLine mark
 * variants within a family.
 */
namespace Xceed.Document.NET
{
    public enum SeriesChartType
    {
        Area,
        Area_Stacked,
        Area_Stacked_100,
        Bar,
        Bar_Clustered,
        Bar_Stacked,
        Bar_Stacked_100,
        Column_Clustered,
        Column_Stacked,
        Column_Stacked_100,
        Line,
        Line_Markers,
        Line_Stacked,
        Line_Stacked_100,
        Line_Markers_Stacked,
        Line_Markers_Stacked_100,
        Pie,
        PieOfPie,
        Pie_Bar,
        Doughnut,
        Radar,
        Radar_Markers,
        Radar_Filled,
        Scatter,
        Scatter_Markers,
        Scatter_Line,
        Scatter_Line_Markers,
        Scatter_SmoothedLine,
        Scatter_SmoothedLine_Markers
    }
}
