/*
 * Suggests the system's current serial port names in an editable combo box, which still accepts
 * typed text.
 */
using System.Collections;
using System.IO.Ports;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class ComPortEditor : EditableComboBoxEditorBase
    {
        protected override IEnumerable GetItemsSource(PropertyItem propertyItem)
        {
            return SerialPort.GetPortNames();
        }
    }
}
