/*
 * Edits a property as free text through a TypeConverter: ResolveEditor fills a TextBox with the
 * converter's string form and subscribes to its changes, and each change is parsed back into the
 * PropertyItem given to the constructor. The converter and target item come only from the
 * two-argument constructor; the parameterless one leaves both null. The instance keeps only the
 * most recent TextBox, which the change handler reads.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    public class TextBoxEditorTypeConverter : ITypeEditor
    {
        public TextBoxEditorTypeConverter()
        {
        }
        /// <summary>
        /// Context passed to the converter when formatting; nothing in this class sets it, so it
        /// stays null unless a caller assigns it.
        /// </summary>
        public EditorTypeDescriptorContext Context { get; set; }

        public PropertyItem PropertyItem { get; }
        public TypeConverter TypeConverter { get; }

        private TextBox TextBox { get; set; }

        public TextBoxEditorTypeConverter(PropertyItem propertyItem, TypeConverter typeConverter)
        {
            this.PropertyItem = propertyItem;
            this.TypeConverter = typeConverter;
        }
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            // The displayed text comes from the item passed here, whereas edits are written to the
            // item stored by the constructor.
            this.TextBox = new TextBox()
            {
                Text = this.TypeConverter.ConvertToString(context: Context, propertyItem.Value)
            };
            this.TextBox.TextChanged += TextBox_TextChanged;
            return this.TextBox;
        }

        /// <summary>
        /// Each text change is parsed at once. Text the converter cannot parse yet leaves the value
        /// as it was.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A fresh context carries the edited item's instance and descriptor, giving the
            // converter what it needs to parse.
            var ctext = new MyTypeDescriptorContext() { Instance = this.PropertyItem.Instance, PropertyDescriptor = this.PropertyItem.PropertyDescriptor };

            try
            {
                this.PropertyItem.Value = this.TypeConverter.ConvertFromString(context: ctext, this.TextBox.Text);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Minimal context that holds only Instance and PropertyDescriptor; Container, GetService
        /// and both change notifications throw NotImplementedException if a converter calls them.
        /// </summary>
        public class MyTypeDescriptorContext : ITypeDescriptorContext
        {
            public IContainer Container => throw new NotImplementedException();

            public object Instance { get; set; }

            public PropertyDescriptor PropertyDescriptor { get; set; }

            public object GetService(Type serviceType)
            {
                throw new NotImplementedException();
            }

            public void OnComponentChanged()
            {
                throw new NotImplementedException();
            }

            public bool OnComponentChanging()
            {
                throw new NotImplementedException();
            }
        }
    }
}
