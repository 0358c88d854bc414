using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using Xceed.Grid.Editors;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Expands an object's properties in the property grid without text on its own line.
  /// </summary>
  internal class BlankExpandableObjectConverter : ExpandableObjectConverter
  {
    public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
    {
      if( destinationType == typeof( string ) )
        return string.Empty;

      return base.ConvertTo( context, culture, value, destinationType );
    }
  }

  /// <summary>
  /// The editor types offered as instances for a column's cell editor manager in the property grid.
  /// </summary>
  internal class CellEditorManagerTypeConverter : InstanceTypeConverter
  {
    public CellEditorManagerTypeConverter()
      : base(
        new System.Type[]{
          typeof(CheckBoxEditor),
          typeof(ComboBoxEditor),
          typeof(DateEditor),
          typeof(NumericEditor),
          typeof(TextEditor),
        }
    )
    {
    }
  }

  /// <summary>
  /// The image member of a combo box viewer: "(none)" stands for no member, as for the value member.
  /// </summary>
  internal class ImageMemberConverter : ValueMemberConverter
  {
  }

  /// <summary>
  /// The image indexes of a row selector pane, listed from its ImageList.
  /// </summary>
  internal class RowSelectorPaneImageIndexConverter : System.Windows.Forms.ImageIndexConverter
  {
  }

  /// <summary>
  /// Designer of a stateless style (a style that is not a data row template style): no verbs.
  /// </summary>
  internal class StatelessVisualGridElementStyleDesigner : ComponentDesigner
  {
  }
}

namespace Xceed.Editors.Design
{
  /// <summary>
  /// The image member of a combo box editor: "(none)" stands for no member.
  /// </summary>
  internal class ImageMemberConverter : Xceed.Grid.Design.ValueMemberConverter
  {
  }
}
