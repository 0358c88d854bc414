/*
 * Picks the tree's data template from a view type: Advanced gets AdvancedView, while Basic, an
 * unknown enum value or any item that is not a view type gets BasicView.
 */
using System.Windows;
using System.Windows.Controls;

using Solribex.Desktop.View.Helpers;

namespace Solribex.Desktop.View.TemplateSelector
{
    class TreeViewTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Null until assigned; an unassigned template is returned as null.
        /// </summary>
        public DataTemplate BasicView
        {
            get;
            set;
        }

        public DataTemplate AdvancedView
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EnumViewType)
            {
                switch ((EnumViewType)item)
                {
                    case EnumViewType.Basic:
                        return BasicView;
                    case EnumViewType.Advanced:
                        return AdvancedView;
                    default:
                        return BasicView;
                }
            }

            return BasicView;
        }
    }
}
