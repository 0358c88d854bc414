/*
 * Shows a string property inline with the item as data context, and opens a wide dialog for longer
 * edits.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    /// <summary>
    /// Логика взаимодействия для LongStringPropertyEditorControl.xaml
    /// </summary>
    public partial class LongStringPropertyEditorControl : UserControl
    {
        public LongStringPropertyEditorControl(PropertyItem propertyItem)
        {
            InitializeComponent();
            this.PropertyItem = propertyItem;
            this.DataContext = this.PropertyItem;
        }

        public PropertyItem PropertyItem { get; }

        /// <summary>
        /// Opens a 900 by 200 dialog with font size 20, seeded with the current value; only OK
        /// writes the text back, and Cancel leaves the property untouched.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            var win = new BigStringEditorWindow(this.PropertyItem.Value?.ToString());
            win.Title = this.PropertyItem.DisplayName;
            win.Owner = Window.GetWindow(this);
            win.Height = 200;
            win.Width = 900;
            win.SetTextFontSize(20);
            if (win.ShowDialog().GetValueOrDefault())
            {
                this.PropertyItem.Value = win.SelectedText;
            }

        }
    }
}
