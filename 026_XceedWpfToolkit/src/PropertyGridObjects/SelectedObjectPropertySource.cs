/*
 * Supplies the property grid with entries for one selected object. GetProperties enumerates the
 * object's PropertyDescriptors and filters them by browsability. It then reads custom attributes
 * to give each entry a category, a category order, a property order and a categorized flag, and
 * CreatePropertyItem uses these to build a PropertyItem tied to the object. GetClassName delegates
 * to a base helper and yields null when no object is set. Exceptions raised while reading
 * descriptors are swallowed, so a failing property is skipped instead of breaking the grid.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
namespace PropertyGridObjects
{
    internal class SelectedObjectPropertySource : vBnNddiGUoaUjkXxhPYD.q0NVD4iGa3l7uwtpYyIg
    {
        /// <summary>
        /// Set only in the constructor; every member reads it through SelectedObject.
        /// </summary>
        private object _selectedObject;
        public SelectedObjectPropertySource(Dv3ehniZMPlpPgTYrOQR.ARfpoOiZnVvxf3C6W91v propertyGrid, object selectedObject)
            : base(propertyGrid)
        {
            _selectedObject = selectedObject;
        }
        public object SelectedObject => _selectedObject;
        protected override string GetClassName()
        {
            if (SelectedObject != null)
            {
                return vBnNddiGUoaUjkXxhPYD.q0NVD4iGa3l7uwtpYyIg.qm3iGlk2lmt(SelectedObject);
            }
            return null;
        }
        protected override IEnumerable<Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem> GetProperties()
        {
            List<Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem> items = new List<Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem>();
            if (SelectedObject != null)
            {
                try
                {
                    foreach (PropertyDescriptor item in vBnNddiGUoaUjkXxhPYD.q0NVD4iGa3l7uwtpYyIg.UA2iGjYXNwg(SelectedObject))
                    {
                        try
                        {
                            // A user object marked as a child hides its security-category
                            // properties. A null Category throws here, and the inner catch then
                            // skips that property.
                            if (SelectedObject is IPGUserObject && (SelectedObject as IPGUserObject).IsUserObjectChild && item.Category.Equals(StringTable.Category_Security))
                            {
                                continue;
                            }
                            Xceed.Wpf.Toolkit.PropertyGrid.PropertyDefinition propertyDefinition = vBoiGIAHr1F(item);
                            // The descriptor's own flag counts only when automatic generation is
                            // on. A definition with a non-null IsBrowsable overrides both: a
                            // descriptor with IsBrowsable false but a definition saying true is
                            // still shown.
                            bool isBrowsable = item.IsBrowsable && I4Zi0l6Aoew.AutoGenerateProperties;
                            if (propertyDefinition != null)
                            {
                                isBrowsable = (propertyDefinition.IsBrowsable ?? isBrowsable);
                            }
                            if (isBrowsable)
                            {
                                // Defaults for a property without attributes: no category, orders
                                // of int.MaxValue so it sorts after ordered ones, and categorized.
                                // For each attribute type only the first instance is read.
                                string category = "";
                                int categoryOrder = int.MaxValue;
                                int propertyOrder = int.MaxValue;
                                bool isCategorized = true;
                                List<AttributeCategory> categoryAttributes = item.Attributes.OfType<AttributeCategory>().ToList();
                                if (categoryAttributes.Count > 0)
                                {
                                    category = categoryAttributes[0].Category;
                                }
                                List<OrderCategory> categoryOrderAttributes = item.Attributes.OfType<OrderCategory>().ToList();
                                if (categoryOrderAttributes.Count > 0)
                                {
                                    categoryOrder = categoryOrderAttributes[0].Order;
                                }
                                List<OrderAttribute> orderAttributes = item.Attributes.OfType<OrderAttribute>().ToList();
                                if (orderAttributes.Count > 0)
                                {
                                    propertyOrder = orderAttributes[0].Order;
                                }
                                List<IsChildCategorized> childCategorizedAttributes = item.Attributes.OfType<IsChildCategorized>().ToList();
                                if (childCategorizedAttributes.Count > 0)
                                {
                                    isCategorized = childCategorizedAttributes[0].Show;
                                }
                                // An exception from any attribute read or from CreatePropertyItem
                                // lands in the inner catch, so only this property is dropped.
                                items.Add(CreatePropertyItem(item, propertyDefinition, category, categoryOrder, propertyOrder, isCategorized));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Empty when no object is selected. If enumeration itself throws, the items gathered
            // so far are returned.
            return items;
        }
        private Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem CreatePropertyItem(PropertyDescriptor descriptor, Xceed.Wpf.Toolkit.PropertyGrid.PropertyDefinition definition, string category, int categoryOrder, int propertyOrder, bool isCategorized)
        {
            // The flag is stored on shared state before the descriptor is built and is read back
            // from there, so the order matters, and the value from the last item built remains
            // afterwards.
            I4Zi0l6Aoew.IsCategorized = isCategorized;
            IKwfgxi0fw6UujbVVRde.QMYSmYi0TyYXolQ2CfDt itemDescriptor = new IKwfgxi0fw6UujbVVRde.QMYSmYi0TyYXolQ2CfDt(descriptor, SelectedObject, I4Zi0l6Aoew.IsCategorized);
            // Both calls run on the descriptor before it is wrapped, so the PropertyItem receives
            // the prepared descriptor.
            itemDescriptor.pfTxwvvOL46();
            zqniG8GSdk6(itemDescriptor, definition);
            return new Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem(itemDescriptor)
            {
                Instance = SelectedObject,
                Category = category,
                CategoryOrder = categoryOrder,
                PropertyOrder = propertyOrder
            };
        }
        /// <summary>
        /// A null value gives int.MaxValue. Otherwise the object's type attributes, including
        /// inherited ones, are searched for one whose Order equals the value: passing 3 with an
        /// attribute of Order 3 returns 3, and with no match the result is int.MaxValue.
        /// </summary>
        private int GetCategoryOrder(object categoryValue)
        {
            if (categoryValue == null)
            {
                return int.MaxValue;
            }
            Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrderAttribute[] customAttributes = new Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrderAttribute[0];
            if (SelectedObject != null)
            {
                customAttributes = (Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrderAttribute[])SelectedObject.GetType().GetCustomAttributes(typeof(Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrderAttribute), inherit: true);
            }
            Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrderAttribute categoryOrderAttribute = customAttributes.FirstOrDefault((Xceed.Wpf.Toolkit.PropertyGrid.Attributes.CategoryOrderAttribute cat) => object.Equals(cat.Order, categoryValue));
            if (categoryOrderAttribute != null)
            {
                return categoryOrderAttribute.Order;
            }
            return int.MaxValue;
        }
    }
}
