/*
 * Type converter that limits the choice of cell viewer to six viewer types, passing the list to
 * InstanceTypeConverter.
 */
using Xceed.Grid.Viewers;

namespace Xceed.Grid.Design
{
  internal class CellViewerManagerTypeConverter : InstanceTypeConverter
  {
    public CellViewerManagerTypeConverter()
      : base(
        new System.Type[]{
          typeof(CheckBoxViewer),
          typeof(ComboBoxViewer),
          typeof(DateViewer),
          typeof(ImageViewer),
          typeof(NumericViewer),
          typeof(TextViewer),
        }
    )
    {
    }
  }
}
