/*
 * Builds, per data-grid column, a list of checkable distinct values and turns the checked ones
 * into match criteria on the grid's items provider, reloading the virtualized items when those
 * criteria change. Setting ColumnHeader or VirtualItems fills ModelsFilters with CheckedListItem
 * entries for the current column. Checking an item or committing filter text reaches
 * PopupFilter_PropertyChanged, which syncs the check states and calls ExecuteFilter. UpdateFilters
 * then adds or removes criteria. _bSupressPropertyChanged blocks this control's own handler while
 * it changes check states in bulk, so ExecuteFilter does not run once per item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Solribex.Controller;
using Solribex.Desktop.Controls.Helpers;
using Solribex.SOA.Search;
using Solribex.VirtualizingCollection;

namespace Solribex.Desktop.Controls
{
    public partial class DataGridPopupFilter : UserControl, ISpecializedNotifyPropertyChanged
    {
        /// <summary>
        /// The value is handed to every CheckedListItem built for the column. Its change and coerce
        /// callbacks leave the value untouched and trigger nothing.
        /// </summary>
        public static readonly DependencyProperty SelectedModelInfoProperty = DependencyProperty.Register("SelectedModelInfo", typeof(ModelInfo), typeof(DataGridPopupFilter), new FrameworkPropertyMetadata(null, SelectedModelInfoChanged, CoerceSelectedModelInfo));

        public ModelInfo SelectedModelInfo
        {
            get { return (ModelInfo)GetValue(SelectedModelInfoProperty); }
            set { SetValue(SelectedModelInfoProperty, value); }
        }

        public static void SelectedModelInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static object CoerceSelectedModelInfo(DependencyObject d, object baseValue)
        {
            return baseValue;
        }


        /// <summary>
        /// Defaults to an empty string, which the filter members treat as no column:
        /// VisualModelsFilters is empty, FilterText is "" and its setter does nothing.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderProperty = DependencyProperty.Register("ColumnHeader", typeof(string), typeof(DataGridPopupFilter), new FrameworkPropertyMetadata("", ColumnHeaderChanged, CoerceColumnHeader));
        public string ColumnHeader
        {
            get { return (string)GetValue(ColumnHeaderProperty); }
            set { SetValue(ColumnHeaderProperty, value); }
        }

        /// <summary>
        /// Adds the column's list to ModelsFilters and fills it from VirtualItems when those are
        /// already set. If VirtualItems is set later, VirtualItemsChanged fills it instead, so
        /// either order of assignment yields a filled list.
        /// </summary>
        private static void ColumnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridPopupFilter oDataGridPopupFilter = d as DataGridPopupFilter;
            if (oDataGridPopupFilter != null)
            {
                // Creating the key here lets VisualModelsFilters, PopupFilter_PropertyChanged and
                // CleanFilter index Filters[ColumnHeader] without a missing-key exception once a
                // non-empty header is set.
                if (!(oDataGridPopupFilter.ModelsFilters.Filters.ContainsKey(oDataGridPopupFilter.ColumnHeader)) && !String.IsNullOrEmpty(oDataGridPopupFilter.ColumnHeader))
                {
                    oDataGridPopupFilter.ModelsFilters.Filters.Add(oDataGridPopupFilter.ColumnHeader, new List<CheckedListItem>());
                }
                if (oDataGridPopupFilter.VirtualItems != null && !String.IsNullOrEmpty(oDataGridPopupFilter.ColumnHeader))
                {
                    IVirtualizingCollection oItems = oDataGridPopupFilter.VirtualItems;

                    List<CheckedListItem> oItemObj = oDataGridPopupFilter.ModelsFilters.Filters[oDataGridPopupFilter.ColumnHeader];

                    System.Collections.IEnumerable oItemDistincted = null;
                    // A header containing a dot enumerates the provider as it is, with no Distinct
                    // call. Each element in either branch must be a Tuple<object, string>, because
                    // the foreach casts to that type and any other element throws.
                    if (oDataGridPopupFilter.ColumnHeader.Contains("."))
                    {
                        oItemDistincted = oItems.ItemsProvider;
                    }
                    else
                    {
                        oItemDistincted = (oItems.ItemsProvider).Distinct(oDataGridPopupFilter.ColumnHeader, oDataGridPopupFilter.ForeignType, oDataGridPopupFilter.UnitType);
                    }

                    foreach (Tuple<object, string> item in oItemDistincted)
                    {
                        CheckedListItem oCheckedListItem = new CheckedListItem(oDataGridPopupFilter.SelectedModelInfo, oDataGridPopupFilter.ColumnHeader, item.Item1, item.Item2, false);
                        // The handler is registered before the duplicate check, so checking a box
                        // in the list raises IsChecked into PopupFilter_PropertyChanged.
                        oCheckedListItem.RegisterOnPropertyChanged(oDataGridPopupFilter.PopupFilter_PropertyChanged);
                        // Merges rather than replaces: items already in the list keep their
                        // IsChecked state, and items absent from the new data stay in the list.
                        // Equality is decided by CheckedListItemEqualityComparer.
                        if (!oItemObj.Contains(oCheckedListItem, new CheckedListItemEqualityComparer()))
                        {
                            oItemObj.Add(oCheckedListItem);
                        }
                    }
                }
                oDataGridPopupFilter.SetChanged("VisualModelsFilters");
                // The FilterText notification still refreshes bindings on other subscribers, but
                // the flag makes this control's own handler return early, so the stored text is
                // not re-applied to the new items and no filter runs.
                oDataGridPopupFilter._bSupressPropertyChanged = true;
                oDataGridPopupFilter.SetChanged("FilterText");
                oDataGridPopupFilter._bSupressPropertyChanged = false;
            }
        }

        private static object CoerceColumnHeader(DependencyObject d, object baseValue)
        {
            return baseValue;
        }


        public static readonly DependencyProperty VirtualItemsProperty = DependencyProperty.Register("VirtualItems", typeof(IVirtualizingCollection), typeof(DataGridPopupFilter), new FrameworkPropertyMetadata(null, VirtualItemsChanged, CoerceVirtualItems));
        public IVirtualizingCollection VirtualItems
        {
            get { return (IVirtualizingCollection)GetValue(VirtualItemsProperty); }
            set { SetValue(VirtualItemsProperty, value); }
        }
        /// <summary>
        /// Same list building as ColumnHeaderChanged, but the flag covers both notifications and is
        /// set before the work starts. The flag is cleared on every path, including a null
        /// VirtualItems or an empty header.
        /// </summary>
        private static void VirtualItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridPopupFilter oDataGridPopupFilter = d as DataGridPopupFilter;
            if (oDataGridPopupFilter != null)
            {
                oDataGridPopupFilter._bSupressPropertyChanged = true;
                if (oDataGridPopupFilter.VirtualItems != null && !String.IsNullOrEmpty(oDataGridPopupFilter.ColumnHeader))
                {
                    if (!(oDataGridPopupFilter.ModelsFilters.Filters.ContainsKey(oDataGridPopupFilter.ColumnHeader)))
                    {
                        oDataGridPopupFilter.ModelsFilters.Filters.Add(oDataGridPopupFilter.ColumnHeader, new List<CheckedListItem>());
                    }
                    IVirtualizingCollection oItems = oDataGridPopupFilter.VirtualItems;

                    List<CheckedListItem> oItemObj = oDataGridPopupFilter.ModelsFilters.Filters[oDataGridPopupFilter.ColumnHeader];

                    System.Collections.IEnumerable oItemDistincted = null;
                    if (oDataGridPopupFilter.ColumnHeader.Contains("."))
                    {
                        oItemDistincted = oItems.ItemsProvider;
                    }
                    else
                    {
                        oItemDistincted = (oItems.ItemsProvider).Distinct(oDataGridPopupFilter.ColumnHeader, oDataGridPopupFilter.ForeignType, oDataGridPopupFilter.UnitType);
                    }

                    foreach (Tuple<object, string> item in oItemDistincted)
                    {
                        CheckedListItem oCheckedListItem = new CheckedListItem(oDataGridPopupFilter.SelectedModelInfo, oDataGridPopupFilter.ColumnHeader, item.Item1, item.Item2, false);
                        oCheckedListItem.RegisterOnPropertyChanged(oDataGridPopupFilter.PopupFilter_PropertyChanged);
                        if (!oItemObj.Contains(oCheckedListItem, new CheckedListItemEqualityComparer()))
                        {
                            oItemObj.Add(oCheckedListItem);
                        }
                    }
                    oDataGridPopupFilter.SetChanged("VisualModelsFilters");
                    oDataGridPopupFilter.SetChanged("FilterText");
                }
                oDataGridPopupFilter._bSupressPropertyChanged = false;
            }
        }
        private static object CoerceVirtualItems(DependencyObject d, object baseValue)
        {
            return baseValue;
        }


        /// <summary>
        /// ForeignType and UnitType are only forwarded to Distinct when the column list is built.
        /// Their change and coerce callbacks do nothing.
        /// </summary>
        public static readonly DependencyProperty ForeignTypeProperty = DependencyProperty.Register("ForeignType", typeof(Type), typeof(DataGridPopupFilter), new FrameworkPropertyMetadata(null, ForeignTypeChanged, CoerceForeignType));
        public Type ForeignType
        {
            get { return GetValue(ForeignTypeProperty) as Type; }
            set { SetValue(ForeignTypeProperty, value); }
        }
        private static void ForeignTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        private static object CoerceForeignType(DependencyObject d, object baseValue)
        {
            return baseValue;
        }


        public static readonly DependencyProperty UnitTypeProperty = DependencyProperty.Register("UnitType", typeof(Type), typeof(DataGridPopupFilter), new FrameworkPropertyMetadata(null, UnitTypeChanged, CoerceUnitType));
        public Type UnitType
        {
            get { return GetValue(UnitTypeProperty) as Type; }
            set { SetValue(UnitTypeProperty, value); }
        }
        private static void UnitTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        private static object CoerceUnitType(DependencyObject d, object baseValue)
        {
            return baseValue;
        }


        /// <summary>
        /// Created on first access and never replaced, so each column's item list and text survive
        /// switching ColumnHeader back and forth.
        /// </summary>
        private ModelsFilter _lModelsFilters = null;
        public ModelsFilter ModelsFilters
        {
            get
            {
                if (_lModelsFilters == null)
                {
                    _lModelsFilters = new ModelsFilter();
                }
                return _lModelsFilters;
            }
        }

        /// <summary>
        /// Returns a new list sorted by FilterHeader on each read, so callers cannot change the
        /// stored order. For a non-empty header, it relies on ColumnHeaderChanged having created
        /// the key.
        /// </summary>
        public IList<CheckedListItem> VisualModelsFilters
        {
            get
            {
                if (!String.IsNullOrEmpty(ColumnHeader))
                    return ModelsFilters.Filters[ColumnHeader].OrderBy(oItem => oItem.FilterHeader).ToList();
                else
                    return new List<CheckedListItem>();
            }
        }

        /// <summary>
        /// Text is stored per column in ModelsFilters.FiltersText. The getter inserts an empty
        /// entry the first time a column is read.
        /// </summary>
        public String FilterText
        {
            get
            {
                if (String.IsNullOrEmpty(ColumnHeader))
                    return "";
                else
                {
                    if (!ModelsFilters.FiltersText.ContainsKey(ColumnHeader))
                    {
                        ModelsFilters.FiltersText.Add(ColumnHeader, "");
                    }
                    return ModelsFilters.FiltersText[ColumnHeader];
                }
            }
            set
            {
                if (!String.IsNullOrEmpty(ColumnHeader))
                {
                    // An unchanged value raises nothing. A changed one goes through SetChanged to
                    // PopupFilter_PropertyChanged, which re-checks the items against the text and
                    // runs the filter.
                    if (FilterText != value)
                    {
                        ModelsFilters.FiltersText[ColumnHeader] = value;
                        SetChanged("FilterText");
                    }
                }
            }
        }

        /// <summary>
        /// Custom accessors store handlers in _ePropertyChanged and skip a handler that is already
        /// registered, so adding the same delegate twice does not invoke it twice.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                if (IsNotPropertyChangedHandlerRegistered(value))
                {
                    _ePropertyChanged += value;
                }
            }
            remove
            {
                if (_ePropertyChanged != null)
                {
                    _ePropertyChanged -= value;
                }
            }
        }

        private PropertyChangedEventHandler _ePropertyChanged = null;
        /// <summary>
        /// _bSupressChangedEvent silences SetChanged for all subscribers. _bSupressPropertyChanged
        /// only makes PopupFilter_PropertyChanged and ExecuteFilter skip their work.
        /// </summary>
        protected bool _bSupressChangedEvent = false;
        private bool _bSupressPropertyChanged = false;
        public bool SupressChangedEvent
        {
            get { return _bSupressChangedEvent; }
        }
        /// <summary>
        /// Raises PropertyChanged with the given name. It is also used for the FILTER_EXECUTED
        /// notice, which is not a real property name.
        /// </summary>
        public void SetChanged(string propertyName)
        {
            /* Sets a property as changed */
            if (_bSupressChangedEvent)
            {
                return;
            }
            if (_ePropertyChanged != null)
            {
                _ePropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            this.PropertyChanged += handler;
        }
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            this.PropertyChanged -= handler;
        }
        /// <summary>
        /// Delegate equality compares target and method, so a second subscription of the same
        /// instance method on the same object is reported as registered.
        /// </summary>
        public bool IsNotPropertyChangedHandlerRegistered(PropertyChangedEventHandler handler)
        {
            if (_ePropertyChanged != null)
            {
                foreach (Delegate existingHandler in _ePropertyChanged.GetInvocationList())
                {
                    if (existingHandler == handler)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Name passed to SetChanged after a filter change. PopupFilter_PropertyChanged ignores it,
        /// so only outside subscribers react.
        /// </summary>
        public const string FILTER_EXECUTED = "FilterExecuted";
        public DataGridPopupFilter()
        {
            InitializeComponent();
            // Routes this control's own FilterText notifications into PopupFilter_PropertyChanged.
            // Without it, committing text would neither check items nor filter.
            RegisterOnPropertyChanged(this.PopupFilter_PropertyChanged);
            this.LostFocus += DataGridPopupFilter_LostFocus;
            this.PreviewKeyDown += DataGridPopupFilter_PreviewKeyDown;
        }

        private void DataGridPopupFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// LostFocus bubbles from children, so this runs whenever focus leaves any element inside
        /// the control. The popup stays open while the newly focused element resolves to a
        /// DataGridPopupFilter through FindParent.
        /// </summary>
        private void DataGridPopupFilter_LostFocus(object sender, RoutedEventArgs e)
        {
            DataGridPopupFilter oDataGridPopupFilter = VisualHelpers.FindParent<DataGridPopupFilter>(Keyboard.FocusedElement as DependencyObject);
            if (oDataGridPopupFilter == null)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Sets logical focus and then keyboard focus on the text box, so typing goes to the filter
        /// text right away.
        /// </summary>
        public void SetFocus()
        {
            txtFilter.Focus();
            Keyboard.Focus(txtFilter);
        }

        /// <summary>
        /// Does nothing unless the control is the direct child of a Popup.
        /// </summary>
        private void Close()
        {
            if (this.Parent is Popup)
            {
                ((Popup)this.Parent).IsOpen = false;
            }
        }

        /// <summary>
        /// Only IsChecked from a CheckedListItem and FilterText are acted on. Other names,
        /// including FILTER_EXECUTED, pass through, and nothing happens while the flag is set.
        /// </summary>
        private void PopupFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_bSupressPropertyChanged)
            {
                return;
            }

            if (e.PropertyName == "IsChecked")
            {
                if (sender is CheckedListItem)
                {

                    _bSupressPropertyChanged = true;
                    CheckedListItem oCheckedListItem = (CheckedListItem)sender;
                    // Entries in the column that share the sender's FilterHeader take its state.
                    // For example, with two "Red" entries, checking one checks the other, while
                    // the flag keeps their own notifications from re-entering.
                    var oCheckedListItems = ModelsFilters.Filters[ColumnHeader].Where(oItem => oItem != oCheckedListItem && oItem.FilterHeader == oCheckedListItem.FilterHeader).ToList();
                    for (int x = 0; x < oCheckedListItems.Count; x++)
                    {
                        oCheckedListItems[x].IsChecked = oCheckedListItem.IsChecked;
                    }
                    _bSupressPropertyChanged = false;
                }
                // Runs after the flag is cleared, since ExecuteFilter skips its work while the
                // flag is set.
                ExecuteFilter();
            }
            else if (e.PropertyName == "FilterText")
            {
                _bSupressPropertyChanged = true;
                // Each item is checked when its FilterHeader contains the text as an ordinal,
                // case-sensitive substring. For example, "ab" checks "abc" and "xab" but not "Ab".
                // Empty text unchecks every item.
                ModelsFilters.Filters[ColumnHeader].ToList().ForEach(oItem => 
                {
                    if (!String.IsNullOrEmpty(FilterText))
                    {
                        if (oItem.FilterHeader.Contains(FilterText))
                        {
                            oItem.IsChecked = true;
                        }
                        else
                        {
                            oItem.IsChecked = false;
                        }
                    }
                    else
                    {
                        oItem.IsChecked = false;
                    }
                });
                _bSupressPropertyChanged = false;
                ExecuteFilter();
            }
        }

        /// <summary>
        /// Removes the criteria of every item in the current column, unchecks them and clears the
        /// text. Other columns keep their criteria.
        /// </summary>
        private void CleanFilter_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (VirtualItems.ItemsProvider is IBaseItemsProvider)
            {
                IBaseItemsProvider oBaseItemsProvider = (IBaseItemsProvider)VirtualItems.ItemsProvider;
                _bSupressPropertyChanged = true;
                Boolean needRefreshItems = false;
                ModelsFilters.Filters[ColumnHeader].ToList().ForEach(oItem =>
                {
                    if (oItem.OriginalHeader == null || oItem.OriginalHeader.GetType() == typeof(string))
                    {
                        if (oItem.FilterHeader.Contains("<Empty>"))
                        {
                            UpdateFilters(new MatchCriteria(oItem.ColumnHeader, "", MatchOperator.Equal), false, ref needRefreshItems);
                            UpdateFilters(new MatchCriteria(oItem.ColumnHeader, null, MatchOperator.IsNull), false, ref needRefreshItems);
                        }
                        else
                        {
                            UpdateFilters(new MatchCriteria(oItem.ColumnHeader, oItem.OriginalHeader, MatchOperator.Equal), false, ref needRefreshItems);
                        }
                    }
                    else
                    {
                        UpdateFilters(new MatchCriteria(oItem.ColumnHeader, oItem.OriginalHeader, MatchOperator.Equal), false, ref needRefreshItems);
                    }

                    oItem.IsChecked = false;
                });
                // Set while the flag is on, so the setter's notification does not re-run the text
                // matching or ExecuteFilter.
                FilterText = "";
                _bSupressPropertyChanged = false;
                // FILTER_EXECUTED is raised before the reload here, whereas ExecuteFilter reloads
                // first.
                if (needRefreshItems)
                {
                    SetChanged(FILTER_EXECUTED);
                    VirtualItems.Reload();
                }
            }
        }

        /// <summary>
        /// Rebuilds the criteria from the check state of every column, not only the current one.
        /// needRefreshItems ends true if any single add or remove happened, and then one reload
        /// serves all the changes.
        /// </summary>
        private void ExecuteFilter()
        {
            if (!_bSupressPropertyChanged)
            {
                if (VirtualItems.ItemsProvider is IBaseItemsProvider)
                {
                    // Every column is visited. Unchecked items are passed with false, which
                    // removes their criteria, so a column with no checked item is cleared.
                    var oActiveFilters = ModelsFilters.Filters;
                    Boolean needRefreshItems = false;
                    foreach (var oItemsFilters in oActiveFilters)
                    {
                        foreach (var oItemsFilter in oItemsFilters.Value)
                        {
                            String FilterHeader = oItemsFilter.FilterHeader;
                            // A null or string original value whose header contains "<Empty>"
                            // stands for both an empty-string Equal and an IsNull criterion. Any
                            // other value gives one Equal criterion on the original value.
                            if (oItemsFilter.OriginalHeader == null || oItemsFilter.OriginalHeader.GetType() == typeof(string))
                            {
                                if (FilterHeader.Contains("<Empty>"))
                                {
                                    UpdateFilters(new MatchCriteria(oItemsFilters.Key, "", MatchOperator.Equal), oItemsFilter.IsChecked, ref needRefreshItems);
                                    UpdateFilters(new MatchCriteria(oItemsFilters.Key, null, MatchOperator.IsNull), oItemsFilter.IsChecked, ref needRefreshItems);
                                }
                                else
                                {
                                    UpdateFilters(new MatchCriteria(oItemsFilters.Key, oItemsFilter.OriginalHeader, MatchOperator.Equal), oItemsFilter.IsChecked, ref needRefreshItems);
                                }
                            }
                            else
                            {
                                UpdateFilters(new MatchCriteria(oItemsFilters.Key, oItemsFilter.OriginalHeader, MatchOperator.Equal), oItemsFilter.IsChecked, ref needRefreshItems);
                            }
                        }
                    }

                    if (needRefreshItems)
                    {
                        VirtualItems.Reload();
                        SetChanged(FILTER_EXECUTED);
                    }
                }
            }
        }

        /// <summary>
        /// Updates only the criteria of the one item behind the clicked checkbox and reloads if
        /// they changed. Unlike ExecuteFilter, it raises no FILTER_EXECUTED notice.
        /// </summary>
        private void FilterOptionCheckedUnchecked(object sender, RoutedEventArgs e)
        {
            if (VirtualItems.ItemsProvider is IBaseItemsProvider)
            {
                IBaseItemsProvider oBaseItemsProvider = (IBaseItemsProvider)VirtualItems.ItemsProvider;
                if (!_bSupressPropertyChanged)
                {
                    CheckBox oCheckBox = sender as CheckBox;
                    if (oCheckBox != null)
                    {
                        if (oCheckBox.DataContext is CheckedListItem)
                        {
                            CheckedListItem oCheckedListItem = (CheckedListItem)oCheckBox.DataContext;
                            Boolean needRefreshItems = false;
                            // A null (indeterminate) checkbox state counts as unchecked and
                            // removes the criterion. The placeholder header maps to the same
                            // empty-string Equal and IsNull pair that ExecuteFilter uses.
                            if ((oCheckedListItem.OriginalHeader == null || oCheckedListItem.OriginalHeader.GetType() == typeof(string)) && oCheckedListItem.FilterHeader.Contains("<Empty>"))
                            {
                                UpdateFilters(new MatchCriteria(oCheckedListItem.ColumnHeader, "", MatchOperator.Equal), oCheckBox.IsChecked.HasValue ? oCheckBox.IsChecked.Value : false, ref needRefreshItems);
                                UpdateFilters(new MatchCriteria(oCheckedListItem.ColumnHeader, null, MatchOperator.IsNull), oCheckBox.IsChecked.HasValue ? oCheckBox.IsChecked.Value : false, ref needRefreshItems);
                            }
                            else
                            {
                                UpdateFilters(new MatchCriteria(oCheckedListItem.ColumnHeader, oCheckedListItem.OriginalHeader, MatchOperator.Equal), oCheckBox.IsChecked.HasValue ? oCheckBox.IsChecked.Value : false, ref needRefreshItems);
                            }
                            if (needRefreshItems)
                            {
                                VirtualItems.Reload();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// needRefreshItems is only ever set to true, never reset, so across several calls it ends
        /// true when at least one call changed FilterCriteria. Assumes VirtualItems.ItemsProvider
        /// is an IBaseItemsProvider, as every caller checks first.
        /// </summary>
        private void UpdateFilters(MatchCriteria criteria, Boolean isChecked, ref Boolean needRefreshItems)
        {
            IBaseItemsProvider oBaseItemsProvider = (IBaseItemsProvider)VirtualItems.ItemsProvider;
            if (isChecked)
            {
                // Duplicate criteria are detected with MatchCriteriaEqualityComparer, so checking
                // an item whose criterion is already present changes nothing and does not request
                // a reload.
                if (!(oBaseItemsProvider.FilterCriteria.Contains(criteria, new MatchCriteriaEqualityComparer())))
                {
                    oBaseItemsProvider.FilterCriteria.Add(criteria);
                    needRefreshItems = true;
                }
            }
            else
            {
                if (isChecked == false)
                {
                    // The criterion is located and removed through its own Equals, not through
                    // MatchCriteriaEqualityComparer. needRefreshItems is set only when a matching
                    // criterion was present.
                    if (oBaseItemsProvider.FilterCriteria.FindIndex(oCriteria => oCriteria.Equals(criteria)) > -1)
                    {
                        oBaseItemsProvider.FilterCriteria.Remove(criteria);
                        needRefreshItems = true;
                    }
                }
            }
        }

        /// <summary>
        /// Escape discards the typed text by restoring the stored FilterText. Return commits the
        /// text through the FilterText setter, which filters. PreviewKeyDown tunnels, so the
        /// control's own Escape handler, which closes the popup, runs before this one.
        /// </summary>
        private void txtFilter_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox oTextBox = sender as TextBox;
            if (oTextBox != null)
            {
                if (e.Key == Key.Escape)
                {
                    oTextBox.Text = this.FilterText;
                }
                else if (e.Key == Key.Return)
                {
                    FilterText = oTextBox.Text;
                }
            }
        }
    }
}
