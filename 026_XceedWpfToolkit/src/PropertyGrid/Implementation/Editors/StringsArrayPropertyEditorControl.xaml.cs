/*
 * Shows how many strings a string[] or List<string> property holds and edits them in a modal list
 * dialog. The dialog works on an XML-serialized copy, so Cancel leaves the original collection
 * untouched. On OK a new collection of the property's original kind replaces the value and the
 * count is refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    /// <summary>
    /// Логика взаимодействия для StringsArrayPropertyEditorControl.xaml
    /// </summary>
    public partial class StringsArrayPropertyEditorControl : UserControl
    {
        public StringsArrayPropertyEditorControl(PropertyItem propertyItem)
        {
            InitializeComponent();
            this.PropertyItem = propertyItem;
            UpdateCount();

            this.DataContext = this;
        }

        /// <summary>
        /// Matches any culture name starting with "ru", such as ru-RU; every other culture gets the
        /// English label.
        /// </summary>
        public static bool IsRussian => Thread.CurrentThread.CurrentCulture.ToString().ToLower().StartsWith("ru");
        public string CountTextLocalized => IsRussian ? "Количество:" : "Count:";

        /// <summary>
        /// Any other value type, including null, leaves the count text as it was.
        /// </summary>
        void UpdateCount()
        {
            if (this.PropertyItem.Value is string[])
            {
                this.CountTextBlock.Text = ((string[])this.PropertyItem.Value).Length.ToString();

            }
            else if (this.PropertyItem.Value is List<string>)
            {
                this.CountTextBlock.Text = ((List<string>)this.PropertyItem.Value).Count.ToString();
            }
        }

        public PropertyItem PropertyItem { get; set; }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.PropertyItem?.Value != null)
            {
                string[] strings = null;
                if (this.PropertyItem.Value is string[])
                {
                    // The copy is separate from the current value, so rows edited in the dialog
                    // never touch the property's own collection.
                    strings =  this.PropertyItem.Value.CloneXml() as string[];

                }
                else if (this.PropertyItem.Value is List<string>)
                {
                    strings = ((List<string>)this.PropertyItem.Value.CloneXml()).ToArray();
                }
                if (strings != null)
                {
                    var win = new StringArrayEditorWindow(strings);
                    win.Title = this.PropertyItem.DisplayName;
                    win.Owner = Window.GetWindow(this);
                    if (win.ShowDialog().GetValueOrDefault())
                    {
                        // The type is checked again on the current value, so a List<string>
                        // property stays a list and an array stays an array.
                        if (this.PropertyItem.Value is string[])
                        {
                            this.PropertyItem.Value = win.SelectedStrings;
                        }
                        else if (this.PropertyItem.Value is List<string>)
                        {
                            this.PropertyItem.Value = win.SelectedStrings.ToList();
                        }
                        UpdateCount();
                    }
                }
            }
        }
    }
}
