/*
 * Builds a property grid's rows from PropertyItem objects that a subclass creates, and keeps those
 * rows filtered, sorted, configured and supplied with editors. A change of instance, editor
 * definitions or property definitions runs ApplyChangesForItemsSource. That method asks
 * CreatePropertyItems for fresh items, copies each item's PropertyItemSettings onto it in
 * ConfigureItem, swaps the items into one shared PropertyItemCollection and re-subscribes to their
 * PropertyChanged events. A filter or categorization change only re-filters or re-sorts that same
 * collection. Editors are built lazily in UpdateItemEditor, and a flag makes item changes raised
 * during that work skip the re-sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using App.Utilities;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace PropertyGridModel
{
    /// <summary>
    /// Subclasses decide which items exist (CreatePropertyItems) and which one is selected after a
    /// rebuild (GetItemName); the rest of the presentation logic lives here.
    /// </summary>
    internal abstract class PropertyGridPresenter : PropertyGridBase
    {
        /// <summary>
        /// True only while UpdateItemEditor runs, so OnItemPropertyChanged does not call
        /// UpdateProperties during editor creation or assignment.
        /// </summary>
        private bool _ignorePropertyModifications = false;
        /// <summary>
        /// Holds the PropertyItemCollection created in the constructor; it is typed as object and
        /// cast back wherever Properties, GetPropertyItems and SortItems use it.
        /// </summary>
        private object _syncProperties;

        /// <summary>
        /// Gives the descriptor name of the property to select after items are rebuilt; null means
        /// no selection.
        /// </summary>
        protected abstract string GetItemName();
        /// <summary>
        /// The result is enumerated twice in ApplyChangesForItemsSource, once to configure and once
        /// to store, so the stored items are the configured ones only if both passes yield the same
        /// objects.
        /// </summary>
        protected abstract IEnumerable<PropertyItem> CreatePropertyItems();

        public PropertyGridPresenter(PropertyGridControl propertyGrid)
          : base(propertyGrid)
        {
            // Filter and sort are set on a collection that is still empty; items arrive later
            // through ApplyChangesForItemsSource, for example via InitializeIfEmpty.
            _syncProperties = new PropertyItemCollection(new ObservableCollection<PropertyItem>());
            ApplyChangesForProperties();
            // false because there are no items yet, so there are no child collections to sort.
            SortItems(false);
        }


        public override IList Properties
        {
            get
            {
                // Returns the same collection that GetPropertyItems and SortItems work on, seen as
                // an IList.
                return _syncProperties as IList;
            }
        }


        /// <summary>
        /// Compares GetItemName with each item's descriptor name using object.Equals and takes the
        /// first match; a null name, or a name no item has, gives null.
        /// </summary>
        private PropertyItem GetSelectedPropertyItem()
        {
            string name = GetItemName();

            if (name == null)
                return null;

            return ((IEnumerable<PropertyItem>)_syncProperties).FirstOrDefault(prop => object.Equals(name, prop.PropertyDescriptor.Name));
        }

        protected PropertyItemCollection GetPropertyItems()
        {
            return _syncProperties as PropertyItemCollection;
        }

        /// <summary>
        /// Takes either a PropertyItem, returned as is, or a property name, looked up among the
        /// current items by descriptor name; null and any other type give null. Example: "Width"
        /// returns the first item whose descriptor is named Width, or null if none is.
        /// </summary>
        public override PropertyItemBase ResolveItem(object item)
        {
            if (item == null)
                return null;

            var propertyItem = item as PropertyItem;

            if (propertyItem != null)
                return propertyItem;

            string propertyName = item as string;
            if (propertyName == null)
                return null;

            return GetPropertyItems().FirstOrDefault(p => p.PropertyDescriptor.Name == propertyName);
        }

        /// <summary>
        /// Returns the descriptor name, which is the form of key ResolveItem accepts, so the two
        /// methods round-trip for PropertyItem rows; non-PropertyItem input gives null.
        /// </summary>
        public override object GetPropertyName(PropertyItemBase Pictureitem)
        {
            PropertyItem propertyItem = Pictureitem as PropertyItem;

            if (propertyItem == null)
                return null;
            
            return propertyItem.PropertyDescriptor.Name;
        }

        /// <summary>
        /// Each top-level item re-reads its value from its settings, then its child presenter
        /// refreshes in turn, so nested rows update recursively.
        /// </summary>
        public override void RefreshItems()
        {
            foreach (PropertyItem item in GetPropertyItems())
            {
                item.GetPropertySettings().UpdateValue();
                item.GetChildrenPresenter().RefreshItems();
            }
        }

        /// <summary>
        /// Rebuilds only when the collection is empty, so repeated calls are cheap once items
        /// exist; if CreatePropertyItems yields nothing, the next call tries again.
        /// </summary>
        public void InitializeIfEmpty()
        {
            if (GetPropertyItems().Count != 0)
                return;

            ApplyChangesForItemsSource();
        }

        protected override void OnFilterChanged()
        {
            // A filter change only re-filters the existing items; nothing is recreated.
            ApplyChangesForProperties();
        }

        protected override void OnCategorizationChanged()
        {
            // true so that, on a switch of categorization, each item's child collection is
            // re-sorted along with the top level.
            SortItems(true);
        }

        protected override void OnInstanceChanged()
        {
            ApplyChangesForItemsSource();
        }

        protected override void OnEditorDefinitionsChanged()
        {
            ApplyChangesForItemsSource();
        }

        protected override void OnPropertyDefinitionsChanged()
        {
            ApplyChangesForItemsSource();
        }

        private void ApplyChangesForProperties()
        {
            FilterInfoData filterInfo = ((PropertyGridControl)PropertyGrid).FilterInfo;

            // A filter given explicitly in FilterInfo takes precedence; without one, the
            // collection's read-only filter for the current mode is used.
            GetPropertyItems().Filter(filterInfo.Filter ?? PropertyItemCollection.FilterNoReadOnly(filterInfo.Mode));

        }

        /// <summary>
        /// Sorts the top level with the current grouping, and with sortChildren also sorts each
        /// item's own Properties when that is a PropertyItemCollection; this goes only one level
        /// deep.
        /// </summary>
        private void SortItems(bool sortChildren)
        {
            (_syncProperties as PropertyItemCollection).Sort(GetGroupDescription(), ((PropertyGridControl)PropertyGrid).IsCategorized);

            if (!sortChildren)
                return;

            // An empty collection has no children to sort.
            if (((PropertyItemCollection)_syncProperties).Count < 1)
                return;

            foreach (PropertyItem propertyItem in (PropertyItemCollection)_syncProperties)
            {
                if (propertyItem.Properties is PropertyItemCollection properties)
                {
                    properties.Sort(GetGroupDescription(), ((PropertyGridControl)PropertyGrid).IsCategorized);
                }
            }
        }

        /// <summary>
        /// Grouping by the category property applies only in categorized mode; null yields a flat
        /// list. Each call creates a new description.
        /// </summary>
        private GroupDescription GetGroupDescription()
        {
            if (((PropertyGridControl)PropertyGrid).IsCategorized == false)
                return null;

            return new PropertyGroupDescription(PropertyItemCollection.CategoryProperty);
        }


        /// <summary>
        /// OnItemPropertyChanged compares this name against changed property names; it is null when
        /// the grid is not categorized.
        /// </summary>
        private string GetGroupPropertyName()
        {
            PropertyGroupDescription groupDescription = GetGroupDescription() as PropertyGroupDescription;
            if (groupDescription == null)
                return null;

            return groupDescription.PropertyName;
        }

        /// <summary>
        /// Re-orders only for changes that affect ordering or grouping: one of the names
        /// IsOrderingProperty accepts, or the category property in categorized mode. Outside
        /// categorized mode the group name is null, so an event whose PropertyName is null also
        /// gets past this first test.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsOrderingProperty(e.PropertyName) && GetGroupPropertyName() != e.PropertyName)
                return;

            // Changes raised while the items control is still generating containers are ignored.
            if (GetItemsControl().ItemContainerGenerator.Status == GeneratorStatus.GeneratingContainers)
                return;

            if (_ignorePropertyModifications)
                return;

            GetPropertyItems().UpdateProperties();
        }

        /// <summary>
        /// Order matters here. Items are configured before they enter the collection. Handlers come
        /// off the old contents before UpdateItems and go onto the new contents after it. An item
        /// kept across the swap therefore ends with one subscription, and items that leave are
        /// unsubscribed.
        /// </summary>
        private void ApplyChangesForItemsSource()
        {
            IEnumerable<PropertyItem> items = CreatePropertyItems();

            foreach (PropertyItem item in items)
                ConfigureItem(item);

            foreach (PropertyItem item in GetPropertyItems())
                item.PropertyChanged -= OnItemPropertyChanged;

            GetPropertyItems().UpdateItems(items);

            foreach (PropertyItem item in GetPropertyItems())
                item.PropertyChanged += OnItemPropertyChanged;

            // Selection is restored only when the grid is the toolkit's PropertyGrid; for any
            // other grid the method ends here.
            var propertyGrid = PropertyGrid as Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid;
            if (propertyGrid == null)
                return;

            propertyGrid.SelectedPropertyItem = GetSelectedPropertyItem();
        }

        /// <summary>
        /// Takes browsable descriptors from the first source that applies: a TypeConverter that
        /// supports properties, then ICommonObject (which also gets UpdateCommomObject called),
        /// then ICustomTypeDescriptor, then TypeDescriptor on the runtime type. The result is null
        /// only when the chosen source returns null.
        /// </summary>
        protected static List<PropertyDescriptor> GetBrowsableProperties(object obj)
        {
            PropertyDescriptorCollection propertyDescriptorCollection = null;
            TypeConverter converter = TypeDescriptor.GetConverter(obj);
            if (converter != null && converter.GetPropertiesSupported() != false)
            {
                propertyDescriptorCollection = converter.GetProperties(null, obj, new Attribute[] { BrowsableAttribute.Yes });
            }
            else
            {
                Kernel.Helpers.ICommonObject commonObject = obj as Kernel.Helpers.ICommonObject;

                if (commonObject != null)
                {
                    propertyDescriptorCollection = commonObject.GetSelectionCommonProperties();
                    commonObject.UpdateCommomObject();
                }
                else
                {
                    if (obj is ICustomTypeDescriptor)
                    {
                        ICustomTypeDescriptor descriptor = (ICustomTypeDescriptor)obj;
                        propertyDescriptorCollection = descriptor.GetProperties(new Attribute[] { BrowsableAttribute.Yes });
                    }
                    else
                    {
                        propertyDescriptorCollection = TypeDescriptor.GetProperties(obj.GetType(), new Attribute[] { BrowsableAttribute.Yes });
                    }
                }
            }

            // Runs whichever source supplied the descriptors. For ICommomProperties objects, every
            // browsable property value that is an ICommonProperty gets its common-equal flag set.
            // Values marked with either ExpandableObjectAttribute type also have their nested
            // ICommonProperty values flagged, one level deep.
            if (obj is Kernel.Helpers.ICommomProperties)
            {
                #region Commom Property Variable Extended
                foreach (PropertyDescriptor item in TypeDescriptor.GetProperties(obj.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
                {
                    Kernel.Helpers.ICommonProperty commonProperty = item.GetValue(obj) as Kernel.Helpers.ICommonProperty;
                    if (commonProperty != null)
                    {
                        // Values under these three display names keep their current flag, but when
                        // they are expandable their nested values are still flagged below.
                        if (item.DisplayName != "On Open" && item.DisplayName != "On While" && item.DisplayName != "On Close")
                        {
                            commonProperty.IsCommonPropertyEqual = true;
                        }
                        if (item.Attributes.OfType<Microsoft.Windows.Controls.PropertyGrid.Attributes.ExpandableObjectAttribute>().ToList().Count > 0 || item.Attributes.OfType<Xceed.Wpf.Toolkit.PropertyGrid.Attributes.ExpandableObjectAttribute>().ToList().Count > 0)
                        {
                            foreach (PropertyDescriptor nestedItem in TypeDescriptor.GetProperties(commonProperty.GetType(), new Attribute[] { BrowsableAttribute.Yes }))
                            {
                                Kernel.Helpers.ICommonProperty nestedCommonProperty = nestedItem.GetValue(commonProperty) as Kernel.Helpers.ICommonProperty;
                                if (nestedCommonProperty != null)
                                {
                                    nestedCommonProperty.IsCommonPropertyEqual = true;
                                    nestedCommonProperty = null;
                                }
                            }
                        }
                        commonProperty = null;
                    }
                }
                #endregion
            }

            // No descriptor source gave a collection, so there is no list to build.
            if (propertyDescriptorCollection == null)
                return null;

            return propertyDescriptorCollection.Cast<PropertyDescriptor>().ToList();
        }

        /// <summary>
        /// Copies only the non-null parts of a PropertyDefinition onto the settings, so fields the
        /// definition leaves unset keep their previous values. A null definition changes nothing,
        /// while null settings throw.
        /// </summary>
        internal void ApplyDefinition(PropertyItemSettings attr, PropertyDefinition pd)
        {
            if (attr == null)
                throw new ArgumentNullException("descriptorDef");

            if (pd != null)
            {
                if (pd.Category != null)
                {
                    attr.Category = pd.Category;
                    attr.UpdateCategory(pd.Category);
                }

                if (pd.Description != null)
                    attr.Description = pd.Description;

                if (pd.DisplayName != null)
                    attr.DisplayName = pd.DisplayName;

                if (pd.DisplayOrder != null)
                    attr.SetDisplayOrder(pd.DisplayOrder.Value);

                if (pd.IsExpandable != null)
                    attr.SetIsExpandable(pd.IsExpandable.Value);
            }
        }

        /// <summary>
        /// Plain values are copied from the settings once, so later changes to them in the settings
        /// do not show on the item. The values set up with BindItemProperty below keep following
        /// the settings.
        /// </summary>
        private void ConfigureItem(PropertyItem propertyItem)
        {
            PropertyItemSettings settings = propertyItem.GetPropertySettings();

            propertyItem.PropertyDescriptor = settings.PropertyDescriptor;
            propertyItem.IsReadOnly = settings.IsReadOnly;
            propertyItem.DisplayName = settings.DisplayName;
            propertyItem.Description = settings.Description;
            propertyItem.DisplayTooltip = settings.DisplayTooltip;
            propertyItem.Category = settings.Category;
            propertyItem.PropertyOrder = settings.GetPropertyOrder();

            // Items whose property type has one of these short names start expanded. A "Toggle
            // Button" item expands only when its instance implements IExpandProperty and returns
            // true from ExpandProperty.
            if ((propertyItem.Category == "Tag" && propertyItem.PropertyType.Name == "TProperty")
                || propertyItem.PropertyType.Name == "GAlarmPropertiesConfiguration")
            {
                propertyItem.IsExpanded = true;
            }
            else if (propertyItem.DisplayName == "Toggle Button")
            {
                Kernel.Helpers.IExpandProperty expandProperty = propertyItem.Instance as Kernel.Helpers.IExpandProperty;
                if (expandProperty != null && expandProperty.ExpandProperty)
                {
                    propertyItem.IsExpanded = true;
                }
            }

            if (propertyItem.PropertyType == typeof(WPFHelpers.Collections.PHIObservableCollectionWpf<RecipeEditor.Objects.Properties.SmartItem>))
            {
                propertyItem.NameColumnWidth = 0d;
            }
            else
            {
                // Matching is on the type's short Name, so a type with the same name in another
                // namespace gets the same name column width.
                switch (propertyItem.PropertyType.Name)
                {
                    case "GSetTags":
                    case "PropComm":
                    case "GBrushes":
                    case "GHotKeys":
                    case "GItemList":
                    case "GTabConfig":
                    case "GMenuConfig":
                    case "GAlarmTagEdit":
                    case "GBitmapConfig":
                    case "GAlarmPropEdit":
                    case "GMultiTagViewer":
                    case "PropCommDynamic":
                    case "GTrendConverter":
                    case "PropChartConfig":
                    case "GAlarmFilterType":
                    case "GPropChartConfig":
                    case "GAlarmEventFilter":
                    case "GTrendDefinitions":
                    case "AlarmNotification":
                    case "PropDataGridConfig":
                    case "GPropDataGridConfig":
                    case "GTrendShownSettings":
                    case "GPropCachePreCachedList":
                    case "GPropSmartMessageSettings":
                        propertyItem.NameColumnWidth = 0d;
                        break;
                    default:
                        propertyItem.NameColumnWidth = 150d;
                        break;
                }
            }

            // Display-only settings bind OneWay; Value and IsCommonPropertyEqual bind TwoWay, so
            // edits on the item write back to the settings. The lambda only supplies the path,
            // e.g. () => settings.Value becomes path "Value" with settings as the source.
            BindItemProperty<bool>(propertyItem, PropertyItemBase.IsExpandableProperty, settings, () => settings.IsExpandable, BindingMode.OneWay);
            BindItemProperty<ImageSource>(propertyItem, PropertyItemBase.AdvancedOptionsIconProperty, settings, () => settings.AdvancedOptionsIcon, BindingMode.OneWay);
            BindItemProperty<object>(propertyItem, PropertyItemBase.AdvancedOptionsTooltipProperty, settings, () => settings.AdvancedOptionsTooltip, BindingMode.OneWay);
            BindItemProperty<object>(propertyItem, CustomPropertyItem.ValueProperty, settings, () => settings.Value, BindingMode.TwoWay);
            BindItemProperty<bool>(propertyItem, PropertyItemBase.IsCommonPropertyEqualProperty, settings, () => settings.IsCommonPropertyEqual, BindingMode.TwoWay);

            // A value implementing IPGVisibility that reports Collapsed hides the row outright,
            // and IsVisible is then left unbound.
            WPFHelpers.InterfacesWpf.IPGVisibility pgVisibility = propertyItem.Value as WPFHelpers.InterfacesWpf.IPGVisibility;

            if (pgVisibility != null && pgVisibility.Visibility == Visibility.Collapsed)
            {
                propertyItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Otherwise the row is hidden and moved to the info category in two cases: a
                // security row on one of three instance types, or a configuration row that
                // IRbsPG.ShowPG rejects. Only rows that stay visible get IsVisible bound, so the
                // settings cannot later show a hidden row.
                bool hide = false;

                // Category is dereferenced here, so it must not be null at this point.
                if (propertyItem.Category.Equals(ConfigSuite.Internationalization.StringTable.Category_Security))
                {
                    // The instance type is recognised by comparing its ToString text with three
                    // fixed names.
                    hide = propertyItem.Instance.ToString().Equals("Graphics.Objects.GBrowserCtrl")
                        || propertyItem.Instance.ToString().Equals("Graphics.Objects.GDashboard")
                        || propertyItem.Instance.ToString().Equals("Graphics.Objects.GVideoPlayer");
                }

                if (!hide && propertyItem.Category.Equals(ConfigSuite.Internationalization.StringTable.Category_Configuration))
                {
                    Kernel.Helpers.IRbsPG rbs = propertyItem.Instance as Kernel.Helpers.IRbsPG;
                    hide = rbs != null && !rbs.ShowPG(propertyItem.DisplayName);
                }

                if (hide)
                {
                    propertyItem.Visibility = Visibility.Collapsed;
                    propertyItem.Category = ConfigSuite.Internationalization.StringTable.Category_Info;
                }
                else
                {
                    BindItemProperty<Visibility>(propertyItem, PropertyItemBase.IsVisibleProperty, settings, () => settings.IsVisible, BindingMode.TwoWay);
                }
            }

            // Each command binding the settings provide is added to the item's own
            // CommandBindings; null means there are none to add.
            if (settings.GetCommandBindings() != null)
            {
                foreach (CommandBinding cBinding in settings.GetCommandBindings())
                {
                    propertyItem.CommandBindings.Add(cBinding);
                }
            }
        }

        /// <summary>
        /// ReflectionHelper turns the lambda into a member name, which becomes the binding path on
        /// the settings object for the given dependency property.
        /// </summary>
        private void BindItemProperty<TProperty>(PropertyItem Item, DependencyProperty dp, PropertyItemSettings pd, Expression<Func<TProperty>> exp, BindingMode bindingMode)
        {
            var nameExp = ReflectionHelper.GetMemberNameFromExpression(exp);
            var binding = new Binding(nameExp) { Source = pd, Mode = bindingMode };
            Item.SetBinding(dp, binding);
        }

        /// <summary>
        /// Tries editor sources in order: the attribute editor from the settings, then
        /// ResolveByAttributes by property name, then by type, then the settings' default editor.
        /// The first non-null editor wins.
        /// </summary>
        internal FrameworkElement CreateEditor(PropertyItem propertyItem)
        {
            FrameworkElement editor = null;
            PropertyItemSettings pd = propertyItem.GetPropertySettings();
            ITypeEditor itypeEditor = pd.CreateAttributeEditor();

            if (itypeEditor != null)
            {
                editor = itypeEditor.ResolveEditor(propertyItem);
            }

            if (editor == null)
            {
                editor = ResolveByAttributes(propertyItem.PropertyDescriptor.Name, propertyItem);
            }

            if (editor == null)
            {
                Type t = propertyItem.PropertyType;

                // A property declared as object is looked up by its value's runtime type; for
                // example, an object property holding an int is resolved as Int32.
                if (t == typeof(object) && propertyItem.Value != null)
                {
                    t = propertyItem.Value.GetType();
                }

                editor = ResolveByAttributes(t, propertyItem);
            }

            if (editor == null)
            {
                // Reuses the attribute editor when one exists, asking it again, so the default
                // editor is created only when the settings offered no attribute editor.
                if (itypeEditor == null)
                {
                    itypeEditor = pd.CreateDefaultEditor();
                }

                editor = itypeEditor.ResolveEditor(propertyItem);
            }

            return editor;
        }

        /// <summary>
        /// Looks up by descriptor name first, then falls back to a definition matched on property
        /// type; the result is null when the grid has no definitions or nothing matches.
        /// </summary>
        internal PropertyDefinition FindPropertyDefinition(PropertyDescriptor descriptor)
        {
            PropertyDefinition pd = null;
            PropertyDefinitionCollection pdic = ((PropertyGridControl)PropertyGrid).PropertyDefinitions;
            if (pdic != null)
            {
                pd = pdic[descriptor.Name];

                if (pd == null)
                {
                    pd = pdic.FindPropertyDefinition(descriptor.PropertyType);
                }
            }

            return pd;
        }

        public override void UpdateItemEditor(PropertyItemBase propertyItemBase, object newValue)
        {
            FrameworkElement editor = null;

            // This flag brackets both the base update and editor creation, so property changes
            // raised meanwhile do not re-sort the collection.
            _ignorePropertyModifications = true;
            base.UpdateItemEditor(propertyItemBase, newValue);

            // An item that still has an editor keeps it; a new one is built only after ClearEditor
            // or when none was ever set.
            if (propertyItemBase.Editor == null)
            {
                editor = CreateEditor((PropertyItem)propertyItemBase);

                if (editor != null)
                {
                    // The editor is marked with a browsing context before it is attached to the
                    // item.
                    PropertyGridBase.SetBrowsingContext(editor, true);

                    propertyItemBase.Editor = editor;
                }
            }

            _ignorePropertyModifications = false;
        }

        /// <summary>
        /// When reusing containers (PropertyItems), clears the existing editor.
        /// </summary>
        public override void ClearEditor(PropertyItemBase propertyItemBase, object newValue)
        {
            // The editor is removed only while it is still in a visual tree; an editor without a
            // visual parent stays on the item, so UpdateItemEditor will reuse it.
            if (propertyItemBase.Editor != null)
            {
                if (PropertyGridBase.HasVisualParent(propertyItemBase.Editor))
                {
                    propertyItemBase.Editor = null;
                }
            }

            base.ClearEditor(propertyItemBase, newValue);
        }

        public override Binding CreateValueBinding(PropertyItemBase propItem)
        {
            // No Source is set, so the path resolves against the target's data context; read-only
            // items get OneWay so their editors cannot write back.
            var newValueBinding = new Binding("Value")
            {
                Mode = ((PropertyItem)propItem).IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay
            };

            return newValueBinding;
        }

        #region Lookless Properties
        /// <summary>
        /// Reads DefaultPropertyAttribute through TypeDescriptor, so attributes supplied by a
        /// custom descriptor count too; the result is null when the attribute is absent.
        /// </summary>
        protected static string GetDefaultPropertyName(object instance)
        {
            DefaultPropertyAttribute defaultProp = (DefaultPropertyAttribute)
                TypeDescriptor.GetAttributes(instance)[typeof(DefaultPropertyAttribute)];

            if (defaultProp == null)
                return null;

            return defaultProp.Name;
        }

        /// <summary>
        /// The argument is cast to string, so a null name passes and matches none of the three
        /// ordering names unless one of them is itself null.
        /// </summary>
        private static bool IsOrderingProperty(object a)
        {
            return string.Equals((string)a, PropertyItemCollection.CommonName) ||
                string.Equals((string)a, PropertyItemCollection.ExpandableObjectName) ||
                string.Equals((string)a, PropertyItemCollection.AttributeArgumentObjectName);
        }


        #endregion Lookless Properties
    }
}
