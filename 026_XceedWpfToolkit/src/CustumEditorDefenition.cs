using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

/// <summary>
/// Describes one custom editor: the name of the attribute that selects it, the editor type, and the
/// property type or interface it may be applied to. At least one of PropertyType and
/// PropertyTypeInterface should be set.
/// </summary>
public class CustumEditorDefenition
{

    /// <summary>
    /// Название будущего атрибута с помощью которого будет применятся данный редактор
    /// </summary>
    public string EditorName { get; set; }
    /// <summary>
    /// Тип Редактора, должен быть наследником Xceed.Wpf.Toolkit.PropertyGrid.Editors.ITypeEditor
    /// </summary>
    public Type EditorType { get; set; }
    /// <summary>
    /// Тип свойства к которому можно применять данный редактор конкретнго типа, можно использовать вместо <see cref="PropertyTypeInterface" />, главное чтоб он был указан
    /// </summary>
    public Type PropertyType { get; set; }
    /// <summary>
    /// Тип свойство(типы свойств) к котороым можно применять данный редактор если этот тип являетя интерфейсом. можно использовать одновременно с <see cref="PropertyType" />
    /// </summary>
    public Type PropertyTypeInterface { get; set; }
}
