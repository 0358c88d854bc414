/*
 * Suggests file names for a property from a folder relative to the running executable's directory.
 * Search settings come by reflection from an attribute found by its type name: Path picks the
 * folder, Ext filters files, and ShowExt decides whether names keep their extension.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class FileListEditor : EditableComboBoxEditorBase
    {
        protected override IEnumerable GetItemsSource(PropertyItem propertyItem)
        {
            var attr = propertyItem.PropertyDescriptor.Attributes.Cast<Attribute>().FirstOrDefault(a => a.GetType().Name == "FileSearсhAttribute");

            var path = GetPropVal<string>("Path", attr);
            var ext = GetPropVal<string>("Ext", attr);
            var showExt = GetPropVal<bool>("ShowExt", attr);
            var priborNameInPath = GetPropVal<bool>("PriborNameInPath", attr);
            var items = new System.Collections.Generic.List<string>();
            var exeFilePath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            // Path.Combine returns the second path alone when it is rooted, so an absolute Path
            // ignores the executable folder.
            var realPath = Path.Combine(exeFilePath, path);
            if (Directory.Exists(realPath))
            {
                // The pattern is "*" plus Ext, so an Ext of ".xml" gives "*.xml"; a missing folder
                // gives an empty list.
                foreach (var filename in Directory.GetFiles(realPath, "*" + ext))
                {
                    var fixName = showExt ? Path.GetFileName(filename) : Path.GetFileNameWithoutExtension(filename);
                    items.Add(fixName);
                }
            }
            return items;
        }

        /// <summary>
        /// Reads a named public property of the attribute by reflection; when no such property
        /// exists the type's default comes back, for example false for ShowExt.
        /// </summary>
        T GetPropVal<T>(string name, Attribute attr)
        {
            var property = attr.GetType().GetProperties().FirstOrDefault(p => p.Name == name);
            if (property != null) return (T)property.GetValue(attr);
            return default(T);
        }
    }
}
