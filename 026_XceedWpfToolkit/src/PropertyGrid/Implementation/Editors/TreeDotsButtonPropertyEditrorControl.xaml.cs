/*
 * Displays a property's value text from a supplied formatter and runs a supplied click action,
 * then recomputes the text so the cell shows whatever the action wrote.
 */
using System;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    /// <summary>
    /// Логика взаимодействия для TreeDotsButtonPropertyEditrorControl.xaml
    /// </summary>
    public partial class TreeDotsButtonPropertyEditrorControl : UserControl
    {
        /// <summary>
        /// Leaves the item and both delegates null, so the edit button must not be used on an
        /// instance built this way.
        /// </summary>
        public TreeDotsButtonPropertyEditrorControl()
        {
            InitializeComponent();
        }
        public TreeDotsButtonPropertyEditrorControl(PropertyItem propertyItem, Func<object, string> getValueText, Action<PropertyItem, TreeDotsButtonPropertyEditrorControl> onButtonClick)
        {
            InitializeComponent();
            this.PropertyItem = propertyItem;
            this.GetValueText = getValueText;
            this.OnButtonClick = onButtonClick;
            this.ValueTextBlock.Text = this.GetValueText(propertyItem.Value);
        }

        public PropertyItem PropertyItem { get; }
        public Func<object, string> GetValueText { get; }
        public Action<PropertyItem, TreeDotsButtonPropertyEditrorControl> OnButtonClick { get; }

        private void EditButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.OnButtonClick(this.PropertyItem, this);
            // Re-reading after the action picks up any value the dialog assigned; the text is
            // recomputed whether or not it changed.
            this.ValueTextBlock.Text = this.GetValueText(this.PropertyItem.Value);
        }
    }
}
