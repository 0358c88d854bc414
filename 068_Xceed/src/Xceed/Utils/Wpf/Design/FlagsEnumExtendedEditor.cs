/*
 * Supplies a property-grid editor for flags enums whose inline and extended templates are looked
 * up by key in an EditorResources dictionary; a missing key leaves that template null.
 */
namespace Xceed.Utils.Wpf.Design
{
  using Microsoft.Windows.Design.PropertyEditing;

  public class FlagsEnumExtendedEditor : ExtendedPropertyValueEditor
  {
    EditorResources m_res = new Design.EditorResources();

    public FlagsEnumExtendedEditor()
    {
      this.InlineEditorTemplate = m_res["flagsEnumInlineEditorTemplate"] as System.Windows.DataTemplate;
      this.ExtendedEditorTemplate = m_res["flagsEnumExtendedEditorTemplate"] as System.Windows.DataTemplate;
    }
  }
}
