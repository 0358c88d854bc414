using System.Linq;

namespace Xceed.Wpf.DataGrid.Export
{
  // Used to cache info about GroupLevelDescription that would otherwise be
  // lost in the translation from GroupLevelDescriptions to Groups that are
  // actually generated. Serves as a lightweight version of GroupLevelDescription.
  internal class ExportGroupLevelDescription
  {
    internal ExportGroupLevelDescription( GroupLevelDescription groupLevelDescription )
    {
      this.FieldName = groupLevelDescription.FieldName;
      this.SourceGroupLevelDescription = groupLevelDescription;
    }

    internal string FieldName
    {
      get;
      private set;
    }
 
    internal GroupLevelDescription SourceGroupLevelDescription
    {
      get;
      private set;
    }
  }
}
