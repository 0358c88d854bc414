/*
 * Modal list editor for strings: the constructor wraps each incoming string in a StringValueItem
 * inside an observable collection bound to the list box, and the buttons add, delete and reorder
 * entries by moving those wrappers. Row buttons identify their entry through Tag. After OK the
 * caller reads SelectedStrings, which rebuilds an array in the displayed order.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    /// <summary>
    /// Логика взаимодействия для StringArrayEditorWindow.xaml
    /// </summary>
    public partial class StringArrayEditorWindow : Window
    {
        /// <summary>
        /// Mutable wrapper so each row can edit its text in place; a plain string in the collection
        /// could not be changed through a binding.
        /// </summary>
        public class StringValueItem
        {
            public string Value { get; set; }
        }

        /// <summary>
        /// The array must not be null; each element becomes one row, in the same order.
        /// </summary>
        public StringArrayEditorWindow(string[] strings)
        {
            InitializeComponent();
            foreach (var s in strings)
            {
                Strings.Add(new StringValueItem() { Value = s });
            }
            this.StringsListBox.ItemsSource = Strings;
        }

        /// <summary>
        /// Rows whose Value is null are dropped but empty strings are kept, so rows "a", null and
        /// "" come back as ["a", ""].
        /// </summary>
        public string[] SelectedStrings => Strings.Select(v => v.Value).Where(s => s != null).ToArray();

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }



        /// <summary>
        /// The field initialiser runs before the constructor body, so the collection already exists
        /// when strings are added.
        /// </summary>
        ObservableCollection<StringValueItem> Strings = new ObservableCollection<StringValueItem>();

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            Strings.Add(new StringValueItem() { Value = "" });
            // Reaches the ScrollViewer assuming the list box template's first child is a Border
            // wrapping it, then scrolls so the new row is visible; before the template is applied
            // there are no children and scrolling is skipped.
            if (VisualTreeHelper.GetChildrenCount(this.StringsListBox) > 0)
            {
                Border border = (Border)VisualTreeHelper.GetChild(this.StringsListBox, 0);
                var scrollV = (ScrollViewer)VisualTreeHelper.GetChild(border, 0);
                scrollV.ScrollToBottom();
            }
            this.StringsListBox.SelectedIndex = this.StringsListBox.Items.Count - 1;

        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var item = ((Button)sender)?.Tag as StringValueItem;
            // Removal is by reference, so rows with the same text do not affect each other; an
            // item not in the collection is ignored.
            this.Strings.Remove(item);
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                if (btn.Tag is StringValueItem item)
                {
                    var index = this.Strings.IndexOf(item);
                    // Index 0 cannot move up, and an item that is not found gives -1, which also
                    // fails this test.
                    if (index > 0)
                        this.Strings.Move(index, index - 1);
                }
            }
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                if (btn.Tag is StringValueItem item)
                {
                    var index = Strings.IndexOf(item);
                    // The last row cannot move further down.
                    if (index < this.Strings.Count - 1)
                        this.Strings.Move(index, index + 1);
                }
            }
        }
    }
}
