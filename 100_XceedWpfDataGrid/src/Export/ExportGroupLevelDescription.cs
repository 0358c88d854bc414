/*
 * Wraps a GroupLevelDescription for export, exposing its field name alongside the source
 * description it came from.
 */
namespace Xceed.Wpf.DataGrid.Export
{
  internal class ExportGroupLevelDescription
  {
    internal ExportGroupLevelDescription( GroupLevelDescription groupLevelDescription )
    {
      // FieldName is read once here and is not re-read on later access.
      this.FieldName = groupLevelDescription.FieldName;
      this.SourceGroupLevelDescription = groupLevelDescription;
    }

    internal string FieldName { get; private set; }

    internal GroupLevelDescription SourceGroupLevelDescription { get; private set; }
  }
}
