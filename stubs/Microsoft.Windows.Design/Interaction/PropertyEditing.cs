// Stand-in: the members of the WPF designer's interaction assembly (Microsoft.Windows.Design.Interaction) that
// Xceed.Wpf.DataGrid.Design (068) calls: the property value editors its attribute table names and the button its
// editor template shows. On no registry; only a designer host loads them. Plain: an editor holds its templates;
// the button switches the host's property row to the extended editor through its command.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Windows.Design.Interaction
{
  internal static class Namespace { }
}

namespace Microsoft.Windows.Design.PropertyEditing
{
  public class PropertyValueEditor
  {
    public DataTemplate InlineEditorTemplate { get; set; }

    public static EditorAttribute CreateEditorAttribute( Type editorType )
    {
      return new EditorAttribute( editorType, typeof( PropertyValueEditor ) );
    }
  }

  public class ExtendedPropertyValueEditor : PropertyValueEditor
  {
    public DataTemplate ExtendedEditorTemplate { get; set; }
  }

  // The button of an inline editor that opens the extended editor: it raises the host's command.
  public class EditModeSwitchButton : Button
  {
    public static readonly RoutedCommand ShowExtendedEditorCommand = new RoutedCommand( "ShowExtendedEditor", typeof( EditModeSwitchButton ) );

    public EditModeSwitchButton()
    {
      this.Command = ShowExtendedEditorCommand;
      this.Content = "...";
    }
  }

  [AttributeUsage( AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true )]
  public sealed class NewItemTypesAttribute : Attribute
  {
    public NewItemTypesAttribute( params Type[] types )
    {
      this.Types = types;
    }

    public Type[] Types { get; private set; }
  }
}
