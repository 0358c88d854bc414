/*
 * Builds a WPF data grid view for a model type and keeps it in step with a virtualized item
 * collection. InitializeGrid decodes three header icons, derives one text column per attributed
 * property, wraps a top action bar and the grid in an AdornedControl that shows a loading overlay,
 * and places that control as Content on the first Loaded event. When the base raises "Count", a
 * background thread fetches the first page, hands each loaded item to the association converters,
 * and assigns ItemsSource once every fetched item is loaded. Header buttons open a shared filter
 * popup or a per-column popup that adds or removes foreign child columns. Sorting is pushed to the
 * items provider, and CSV export reads the realized cell text. _lDataGridColumns,
 * _lDataGridHeaderContents and ModelDataGrid.Columns must stay aligned by index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Solribex.Data;
using Solribex.Reflection;
using Solribex.UI;
using Solribex.VirtualizingCollection;
using Solribex.Controller;
using System.Drawing.Imaging;
using Solribex.SOA.Search;
using Solribex.Internationalization;
using Solribex.Desktop.Controls;
using Solribex.Desktop.Controls.Helpers;
using Solribex.Desktop.Controls.Converter;

namespace Solribex.Desktop.ViewModel
{
    /// <summary>
    /// The grid view over the selector base. The row container is DataGridRow and the items control
    /// is DataGrid. TModel also serves as its own key type, so it must satisfy the key constraints
    /// as well.
    /// </summary>
    public class GenericGridViewModel<TModel, TModelKey> : GenericSelectorViewModel<TModel, TModelKey, DataGridRow, DataGrid>, IGenericGridViewModel
        where TModel : class, TModelKey, new()
        where TModelKey : class, ICloneable, IDisposable, System.Runtime.Serialization.ISerializable, DbReadable, new()
    {
        /// <summary>
        /// The two lists are parallel. The entry at index i of _lDataGridHeaderContents is the
        /// visible header text of _lDataGridColumns[i]. Every insert and removal in this class
        /// touches both lists and ModelDataGrid.Columns at the same index. The CSV export depends
        /// on this: it takes its header row from the strings and its column count from the columns.
        /// </summary>
        protected List<DataGridColumn> _lDataGridColumns;
        protected List<string> _lDataGridHeaderContents;

        private Grid _oModelGrid;

        private DataGrid _oModelDataGrid;

        private SelectorViewActions _oModelSelectorViewActions;

        private ConvertToCSVButton _oModelConvertToCSVButton;

        /// <summary>
        /// Frozen icons decoded in InitializeGrid. They are shared by every header template and
        /// assigned to filter button images when a filter is applied or cleared.
        /// </summary>
        private BitmapImage oFilterBitmapSource;

        private BitmapImage oFilterSelectedBitmapSource;

        private BitmapImage oPlusBitmapSource;

        /// <summary>
        /// A single filter popup is created on the first filter click and reused for every column.
        /// Its content is reconfigured whenever the user clicks a different column's button.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup _oPopupFilter;

        /// <summary>
        /// The plus popup currently shown. It is closed before another plus button opens its own
        /// popup, so at most one plus popup tracked here is open at a time.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup _oOpenedPopupPlus;

        /// <summary>
        /// The number of header grids that have received their column layout. Once it reaches
        /// ModelDataGrid.Columns.Count, later Loaded events on header grids only refresh their
        /// layout.
        /// </summary>
        private int _iColumnHeadersInitilized = 0;

        /// <summary>
        /// The number of first-page items still waiting for IsLoaded. ItemsSource is assigned only
        /// when this falls to zero.
        /// </summary>
        private int _countItemsLoaded = 0;

        /// <summary>
        /// Holds the last thread started for DoVirtualItemsInitialization. A new thread replaces it
        /// on each qualifying "Count" notification.
        /// </summary>
        private Thread _tVirtualItemsInitialization;

        /// <summary>
        /// Assigning a new list raises "DataGridColumns" only when the reference changes.
        /// ModelDataGrid.Columns is not rebuilt, and the list must stay parallel to
        /// DataGridHeaderContents.
        /// </summary>
        public List<DataGridColumn> DataGridColumns
        {
            get
            {
                return _lDataGridColumns;
            }
            set
            {
                if (_lDataGridColumns != value)
                {
                    _lDataGridColumns = value;
                    SetChanged("DataGridColumns");
                }
            }
        }

        public List<string> DataGridHeaderContents
        {
            get
            {
                return _lDataGridHeaderContents;
            }
            set
            {
                if (_lDataGridHeaderContents != value)
                {
                    _lDataGridHeaderContents = value;
                    SetChanged("DataGridHeaderContents");
                }
            }
        }

        public Grid ModelGrid
        {
            get
            {
                return _oModelGrid;
            }
            set
            {
                _oModelGrid = value;
            }
        }

        public DataGrid ModelDataGrid
        {
            get
            {
                return _oModelDataGrid;
            }
            set
            {
                _oModelDataGrid = value;
            }
        }

        public SelectorViewActions ModelSelectorViewActions
        {
            get
            {
                return _oModelSelectorViewActions;
            }
            set
            {
                _oModelSelectorViewActions = value;
            }
        }

        public ConvertToCSVButton ModelConvertToCSVButton
        {
            get
            {
                return _oModelConvertToCSVButton;
            }
            set
            {
                _oModelConvertToCSVButton = value;
            }
        }
        /// <summary>
        /// Holds one converter per association column, created in InitializeGrid. The same instance
        /// is the Converter of that column's binding. It is also passed every loaded first-page
        /// item through Init before the grid receives its items.
        /// </summary>
        private List<ModelAssociationConverter> _lModelAssociationConverter = new List<ModelAssociationConverter>();

        #region construction

        /// <summary>
        /// Each constructor lets the base set up the selection state, then builds the grid.
        /// InitializeGrid calls SelectedModel.GetType() and reads SelectedModelInfo, so the base
        /// constructor must leave both set. Because InitializeGrid is virtual, an override runs
        /// here before any derived constructor body.
        /// </summary>
        public GenericGridViewModel() : base()
        {
            InitializeGrid();
        }

        public GenericGridViewModel(ModelInfo selectedModelInfo) : base(selectedModelInfo)
        {
            InitializeGrid();
        }

        public GenericGridViewModel(ModelInfo selectedModelInfo, TModel selectedModel) : base(selectedModelInfo, selectedModel)
        {
            InitializeGrid();
        }

        public GenericGridViewModel(bool isNew, bool isEdit) : base(isNew, isEdit)
        {
            InitializeGrid();
        }

        public GenericGridViewModel(ModelInfo selectedModelInfo, TModel selectedModel, bool isNew, bool isEdit) : base(selectedModelInfo, selectedModel, isNew, isEdit)
        {
            InitializeGrid();
        }

        #endregion construction

        public override void EnableEditMode(object sender)
        {
            base.EnableEditMode(sender);
        }

        /// <summary>
        /// Filters base property notifications before passing them on. Parent and selected index
        /// changes return early, so they never reach the base handler. Item changes rebuild the
        /// data source. A "Count" change starts the first-page initialization.
        /// </summary>
        public override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Returning here skips base.ViewModel_PropertyChanged for these three names.
            if (e.PropertyName == "HasParents" || e.PropertyName == "Parents" || e.PropertyName == "SelectedIndex")
            {
                return;
            }

            // ItemsSource is set to null before Reload, so the grid holds no rows while the
            // collection refills. The grid stays empty until SetDataGridItemsSource runs again,
            // which in this class happens only at the end of DoVirtualItemsInitialization or
            // VirtualItem_PropertyChanged.
            if (e.PropertyName == "ItemRemoved" || e.PropertyName == "ItemUpdated" || e.PropertyName == "ItemAdded")
            {
                CleanDataSource();
                VirtualItems.Reload();
                SetChanged("VirtualItems");
            }
            else if (e.PropertyName == "Count")
            {
                // The initialization runs only when no load is in progress.
                // DoVirtualItemsInitialization is async, so the thread returns at its first await,
                // and the remainder continues wherever the awaited fetch completes.
                if (!VirtualItems.IsLoading)
                {
                    _tVirtualItemsInitialization = new Thread(DoVirtualItemsInitialization);
                    _tVirtualItemsInitialization.Priority = ThreadPriority.Highest;
                    _tVirtualItemsInitialization.Start();
                }
            }

            base.ViewModel_PropertyChanged(sender, e);
        }


        /// <summary>
        /// Attaches VirtualItems to the grid inside BeginInit/EndInit, so the change is applied as
        /// one batch. It then hands the loading overlay to the collection's own IsLoading flag.
        /// Callers off the UI thread queue this method through the Dispatcher.
        /// </summary>
        private void SetDataGridItemsSource()
        {
            _oModelDataGrid.BeginInit();
            _oModelDataGrid.ItemsSource = VirtualItems;
            _oModelDataGrid.EndInit();

            // The overlay is hidden first, then bound one way to VirtualItems.IsLoading with this
            // view model as source. From now on, later loads such as sort reloads show and hide
            // the overlay automatically.
            _oModelAdornedControl.IsAdornerVisible = false;
            var oAdornedControlBinding = new Binding("VirtualItems.IsLoading")
            {
                Source = this,
                Mode = BindingMode.OneWay,
                NotifyOnSourceUpdated = true,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            _oModelAdornedControl.SetBinding(AdornedControl.IsAdornerVisibleProperty, oAdornedControlBinding);

        }

        /// <summary>
        /// Detaches the grid from VirtualItems inside BeginInit/EndInit, so no row reads items
        /// while the collection reloads.
        /// </summary>
        private void CleanDataSource()
        {
            _oModelDataGrid.BeginInit();
            _oModelDataGrid.ItemsSource = null;
            _oModelDataGrid.EndInit();
        }

        public override void RefreshVirtualItems()
        {
            base.RefreshVirtualItems();
        }

        #region DataGrid code behind events
        
        /// <summary>
        /// Cancels a cell edit when the clicked element's DataContext is an IEditableItemWrapper
        /// whose IsEdit is false. If the original source is not a FrameworkElement, or its
        /// DataContext is not a wrapper, the edit proceeds.
        /// </summary>
        protected void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            FrameworkElement oElement = e.EditingEventArgs.OriginalSource as FrameworkElement;

            if (oElement != null && oElement.DataContext is IEditableItemWrapper)
            {
                if (!((IEditableItemWrapper)oElement.DataContext).IsEdit)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Handles every header filter button. It creates the shared popup on first use and then
        /// decides whether to open or close it. The popup is placed under the clicked button, and
        /// the content is reconfigured only when the column has changed. For example, if column A's
        /// popup is open, a click on A closes it, while a click on B closes it and reopens it for
        /// B.
        /// </summary>
        protected virtual void FilterButton_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Button oButton = sender as Button;
            
            if (oButton != null)
            {
                DataGridPopupFilter oPopupFilterContent = null;
                DataGridColumnHeader oColumnHeader = VisualHelpers.FindParent<DataGridColumnHeader>(oButton);

                // Lazy creation registers PopupFilterContent_PropertyChanged and passes
                // VirtualItems exactly once. Later clicks reuse this child.
                if (_oPopupFilter == null)
                {
                    _oPopupFilter = new System.Windows.Controls.Primitives.Popup();
                    _oPopupFilter.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    _oPopupFilter.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Fade;
                    _oPopupFilter.StaysOpen = false;
                    _oPopupFilter.Width = 200;
                    _oPopupFilter.MaxHeight = 350;

                    oPopupFilterContent = new DataGridPopupFilter();
                    oPopupFilterContent.RegisterOnPropertyChanged(PopupFilterContent_PropertyChanged);
                    oPopupFilterContent.SetValue(DataGridPopupFilter.VirtualItemsProperty, VirtualItems);
                    _oPopupFilter.Child = oPopupFilterContent;
                }

                oPopupFilterContent = _oPopupFilter.Child as DataGridPopupFilter;
                // The popup should end up open when it was closed, or when it is open for a
                // different column than the clicked header. The header's Content is the column
                // Header, which InitializeGrid sets to the property name.
                bool bShouldOpen = !_oPopupFilter.IsOpen || (_oPopupFilter.IsOpen && oPopupFilterContent != null && oColumnHeader != null && oPopupFilterContent.ColumnHeader != oColumnHeader.Content.ToString());

                if (_oPopupFilter.IsOpen)
                {
                    _oPopupFilter.IsOpen = false;
                }

                if (bShouldOpen)
                {
                    // Reconfiguration is skipped when the content already targets this column, so
                    // reopening the same column keeps its settings.
                    if (oColumnHeader != null && oPopupFilterContent != null && oPopupFilterContent.ColumnHeader != oColumnHeader.Content.ToString())
                    {
                        // To specify foreign data for filter if column is foreign
                        ModelInfo selectedModelInfo = this.SelectedModelInfo;
                        if (oColumnHeader.Column is DataGridTextColumn && oColumnHeader.Column.Header != null)
                        {
                            Binding oBinding = ((DataGridTextColumn)oColumnHeader.Column).Binding as System.Windows.Data.Binding;
                            // A ModelAssociationConverter marks a foreign column. The popup then
                            // filters against the associated model info with its foreign and unit
                            // types. Any other column clears both types, so settings from a
                            // previous foreign column do not carry over.
                            if (oBinding != null && oBinding.Converter is ModelAssociationConverter)
                            {
                                // This is a foreign column, then set the popup options with associated info for select foreign unit
                                selectedModelInfo = ((ModelAssociationConverter)oBinding.Converter).SelectedModelInfo;
                                oPopupFilterContent.SetValue(DataGridPopupFilter.ForeignTypeProperty, ((ModelAssociationConverter)oBinding.Converter).PropertyAssociationAttribute.ForeignType);
                                oPopupFilterContent.SetValue(DataGridPopupFilter.UnitTypeProperty, ((ModelAssociationConverter)oBinding.Converter).PropertyAssociationAttribute.UnitType);

                            }
                            // is not a foreign column, reset popup options
                            else
                            {
                                selectedModelInfo = this.SelectedModelInfo;
                                oPopupFilterContent.SetValue(DataGridPopupFilter.ForeignTypeProperty, null);
                                oPopupFilterContent.SetValue(DataGridPopupFilter.UnitTypeProperty, null);
                            }

                            // Column Name for filtering
                            oPopupFilterContent.SetValue(DataGridPopupFilter.ColumnHeaderProperty, oColumnHeader.Content.ToString());
                        }

                        // The model info is passed even for non-text columns. In that case it
                        // stays the view's own SelectedModelInfo.
                        oPopupFilterContent.SetValue(DataGridPopupFilter.SelectedModelInfoProperty, selectedModelInfo);
                    }

                    // Show popup
                    _oPopupFilter.PlacementTarget = oButton;
                    // PlacementTarget is set before the popup opens.
                    // PopupFilterContent_PropertyChanged later uses it to find the button whose
                    // icon to update.
                    _oPopupFilter.IsOpen = true;

                    if (oPopupFilterContent != null)
                        oPopupFilterContent.SetFocus();
                }
            }
        }

        /// <summary>
        /// Closes the hosting Popup when filter content loses focus. It acts only when the sender
        /// is a DataGridPopupFilter directly parented by a Popup.
        /// </summary>
        private void PopupFilterContent_LostFocus(object sender, RoutedEventArgs e)
        {
            DataGridPopupFilter oPopupFilterContent = sender as DataGridPopupFilter;
            if (oPopupFilterContent != null && oPopupFilterContent.Parent is System.Windows.Controls.Primitives.Popup)
            {
                ((System.Windows.Controls.Primitives.Popup)oPopupFilterContent.Parent).IsOpen = false;
            }
        }

        /// <summary>
        /// After a filter runs, the icon of the button the popup is anchored to shows whether a
        /// filter now exists for that column. It shows the selected icon when
        /// ModelsFilters.HasFilter is true for the column name, and the plain icon otherwise.
        /// </summary>
        void PopupFilterContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FilterExecuted")
            {
                DataGridPopupFilter oPopupFilterContent = sender as DataGridPopupFilter;
                if (oPopupFilterContent != null && oPopupFilterContent.Parent is System.Windows.Controls.Primitives.Popup)
                {
                    Button oButtonFilter = ((System.Windows.Controls.Primitives.Popup)oPopupFilterContent.Parent).PlacementTarget as Button;
                    if (oButtonFilter != null)
                    {
                        Image oImage = VisualHelpers.FindChild<Image>(oButtonFilter);
                        if (oImage != null)
                        {
                            // The check uses the popup's ColumnHeader, which is the property name
                            // set in FilterButton_PreviewMouseLeftButtonUp, not the displayed
                            // header text.
                            if (oPopupFilterContent.ModelsFilters.HasFilter(oPopupFilterContent.ColumnHeader))
                                oImage.Source = oFilterSelectedBitmapSource;
                            else
                                oImage.Source = oFilterBitmapSource;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each plus button on a foreign column owns one popup, kept in the button's Tag after the
        /// first click. The first click builds it, and later clicks reuse it. Any plus popup that
        /// is already open is closed first. If that popup belongs to this same button, the else
        /// branch below finds it closed and opens it again.
        /// </summary>
        protected virtual void PlusButton_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This clears the record of the open plus popup before this click decides what to
            // show.
            if (_oOpenedPopupPlus != null && _oOpenedPopupPlus.IsOpen)
            {
                _oOpenedPopupPlus.IsOpen = false;
                _oOpenedPopupPlus = null;
            }

            Button oButton = sender as Button;
            if (oButton != null)
            {
                // An empty Tag means first use. The popup content is configured with the foreign
                // model type and its item wrapper type, taken from the column's converter.
                if (oButton.Tag == null)
                {
                    System.Windows.Controls.Primitives.Popup oPopupFilter = new System.Windows.Controls.Primitives.Popup();
                    oPopupFilter.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                    oPopupFilter.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Fade;
                    oPopupFilter.StaysOpen = false;
                    oPopupFilter.Width = 200;
                    oPopupFilter.MaxHeight = 350;

                    DataGridForeignColumnChild oPopupFilterContent = new DataGridForeignColumnChild();
                    oPopupFilterContent.RegisterOnOnUpdateForeignChildren(PopupPlusContent_UpdateForeignChildrenEvent);

                    // To specify foreign unit columns to insert or remove
                    DataGridColumnHeader oColumnHeader = VisualHelpers.FindParent<DataGridColumnHeader>(oButton);
                    if (oColumnHeader != null)
                    {
                        DataGridTextColumn oColumn = oColumnHeader.Column as DataGridTextColumn;
                        if (oColumn != null && oColumn.Binding != null && oColumn.Binding is Binding && ((Binding)oColumn.Binding).Converter is ModelAssociationConverter)
                        {
                            ModelAssociationConverter converter = (ModelAssociationConverter)((Binding)oColumn.Binding).Converter;
                            if (converter != null && converter.SelectedModelInfo != null && converter.PropertyAssociationAttribute != null && converter.PropertyAssociationAttribute.UnitType != null)
                            {
                                // The foreign model is the parent info of the converter's model
                                // matching the association's UnitType. Its items provider supplies
                                // the wrapper type the child chooser needs.
                                ModelInfo oForeignModelInfo = converter.SelectedModelInfo.GetParentInfoByType(converter.PropertyAssociationAttribute.UnitType);
                                oPopupFilterContent.SetValue(DataGridForeignColumnChild.ForeignTypeProperty, oForeignModelInfo.ModelType);
                                oPopupFilterContent.SetValue(DataGridForeignColumnChild.ForeignItemWrapperTypeProperty, oForeignModelInfo.GetItemsProvider().ItemWrapperType);
                            }
                        }
                    }

                    // Storing the popup in Tag lets later clicks skip construction and reuse the
                    // same content and its registered handler.
                    oButton.Tag = oPopupFilter;
                    oPopupFilter.Child = oPopupFilterContent;
                    oPopupFilter.PlacementTarget = oButton;
                    oPopupFilter.IsOpen = true;
                    _oOpenedPopupPlus = oPopupFilter;
                }
                else
                {
                    // On a reused popup, an open popup is closed, and a closed one is reanchored,
                    // opened, recorded and given focus.
                    if (oButton.Tag is System.Windows.Controls.Primitives.Popup)
                    {
                        System.Windows.Controls.Primitives.Popup oPopupFilter = (System.Windows.Controls.Primitives.Popup)oButton.Tag;
                        if (oPopupFilter.IsOpen)
                        {
                            oPopupFilter.IsOpen = false;
                        }
                        else
                        {
                            oPopupFilter.PlacementTarget = oButton;
                            oPopupFilter.IsOpen = true;
                            _oOpenedPopupPlus = oPopupFilter;

                            if (oPopupFilter.Child is DataGridForeignColumnChild)
                                ((DataGridForeignColumnChild)oPopupFilter.Child).SetFocus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the plus popup's result by adding columns for chosen foreign child properties
        /// directly after the foreign column, and by removing deselected ones. The foreign column
        /// is found from the popup's PlacementTarget, which is the plus button inside that column's
        /// header.
        /// </summary>
        void PopupPlusContent_UpdateForeignChildrenEvent(object sender, IList<ForeignColumnChild> childrenToInsert, IList<ForeignColumnChild> childrenToRemove)
        {
            DataGridForeignColumnChild oPopupFilterContent = sender as DataGridForeignColumnChild;
            if (oPopupFilterContent != null)
            {
                System.Windows.Controls.Primitives.Popup oPopupFilter = oPopupFilterContent.Parent as System.Windows.Controls.Primitives.Popup;
                if (oPopupFilter != null)
                {
                    DataGridColumnHeader oColumnHeader = VisualHelpers.FindParent<DataGridColumnHeader>(oPopupFilter.PlacementTarget);
                    if (oColumnHeader != null)
                    {
                        DataGridTextColumn oHeaderColumn = oColumnHeader.Column as DataGridTextColumn;
                        // Computed before the null check. IndexOf returns -1 when the header
                        // column is not a text column, but nothing below runs in that case.
                        int iInsertColumnIndex = _lDataGridColumns.IndexOf(oHeaderColumn);

                        if (oHeaderColumn != null)
                        {
                            Binding oBinding = oHeaderColumn.Binding as System.Windows.Data.Binding;
                            if (oBinding != null && oBinding.Converter is ModelAssociationConverter)
                            {
                                var modelAssociationConverter = (ModelAssociationConverter)oBinding.Converter;
                                var scanner = modelAssociationConverter.Scanner;
                                var association = modelAssociationConverter.PropertyAssociationAttribute;
                                var parent = modelAssociationConverter.SelectedModelInfo;

                                // create new columns for foreign unit children
                                foreach (var oChild in childrenToInsert)
                                {
                                    // Children are matched by Header text. A child whose header
                                    // already exists is skipped, and the insert position does not
                                    // advance for it.
                                    if (_lDataGridColumns.FirstOrDefault(oColumn => oColumn.Header.ToString() == oChild.PropertyHeader) == null)
                                    {
                                        // Incrementing before each insert keeps children in
                                        // selection order after the foreign column. For example,
                                        // with the foreign column at index 2, children A and B go
                                        // to 3 and 4.
                                        iInsertColumnIndex++;

                                        DataGridTextColumn oChildColumn = new DataGridTextColumn()
                                        {
                                            Header = oChild.PropertyHeader,
                                            HeaderTemplate = CreateColumnHeaderTemplate(oChild.PropertyHeader, false, true),
                                            Binding = new Binding("OriginalInstance")
                                            {
                                                Mode = BindingMode.OneWay,
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                Converter = new DataGridForeignColumnChildConverter(oChild.PropertyName, association, oChild.ForeignType, scanner, parent)
                                            }
                                        };

                                        // The same index is used on all three collections to keep
                                        // the header strings, the column list and the grid's
                                        // Columns parallel. The child column binds to the whole
                                        // OriginalInstance and reads its value through
                                        // DataGridForeignColumnChildConverter.
                                        _lDataGridHeaderContents.Insert(iInsertColumnIndex, oChild.PropertyHeader);
                                        _lDataGridColumns.Insert(iInsertColumnIndex, oChildColumn);
                                        this.ModelDataGrid.Columns.Insert(iInsertColumnIndex, oChildColumn);
                                    }
                                }

                                // remove columns of foreign unit children
                                foreach (var oChild in childrenToRemove)
                                {
                                    // The first column whose Header equals the child's header is
                                    // removed. A header with no matching column is ignored.
                                    DataGridColumn oChildColumn = _lDataGridColumns.FirstOrDefault(oColumn => oColumn.Header.ToString() == oChild.PropertyHeader);

                                    if (oChildColumn != null)
                                    {
                                        var iRemovedColumnIndex = _lDataGridColumns.IndexOf(oChildColumn);

                                        // The index is taken before removal, so the header string
                                        // at the column's position is dropped together with the
                                        // column.
                                        _lDataGridHeaderContents.RemoveAt(iRemovedColumnIndex);
                                        _lDataGridColumns.Remove(oChildColumn);
                                        this.ModelDataGrid.Columns.Remove(oChildColumn);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the hosting Popup when the sender is a DataGridPopupFilter directly inside a
        /// Popup.
        /// </summary>
        private void PopupPlusContent_LostFocus(object sender, RoutedEventArgs e)
        {
            DataGridPopupFilter oPopupFilterContent = sender as DataGridPopupFilter;
            if (oPopupFilterContent != null && oPopupFilterContent.Parent is System.Windows.Controls.Primitives.Popup)
            {
                ((System.Windows.Controls.Primitives.Popup)oPopupFilterContent.Parent).IsOpen = false;
            }
        }

        #endregion DataGrid code behind events

        /// <summary>
        /// Builds a header template: a stretched Grid holding the header text, a filter button
        /// unless the column is a foreign child, and a plus button for foreign columns. Foreign
        /// columns and their children get a light yellow background. Button handlers are attached
        /// through the factories, so every realized header routes clicks to this view model.
        /// </summary>
        public DataTemplate CreateColumnHeaderTemplate(string header, bool isForeignColumn = false, bool isForeignColumnChild = false)
        {
            // The DataType given to the constructor is replaced at once with DataGridColumnHeader.
            DataTemplate oTemplate = new DataTemplate(SelectedModel.GetType());
            oTemplate.DataType = typeof(DataGridColumnHeader);

            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
            grid.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            // Children get no Grid.Column here. CreateColumnHeaderTemplateGrid_Loaded adds column
            // definitions and positions once each header grid is loaded.
            grid.AddHandler(Grid.LoadedEvent, new RoutedEventHandler(CreateColumnHeaderTemplateGrid_Loaded));

            if (isForeignColumn || isForeignColumnChild) {
                grid.SetValue(BackgroundProperty, Brushes.LightYellow);
            }

            FrameworkElementFactory txt = new FrameworkElementFactory(typeof(TextBlock));
            txt.SetValue(TextBlock.TextProperty, header);
            txt.SetValue(MarginProperty, new Thickness(3));
            txt.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);

            FrameworkElementFactory img = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
            // The icon must already be decoded. InitializeGrid creates the bitmaps before it
            // builds any column, otherwise the images would get a null source.
            img.SetValue(System.Windows.Controls.Image.SourceProperty, oFilterBitmapSource);
            img.SetValue(System.Windows.Controls.Image.WidthProperty, (double)10);
            img.SetValue(System.Windows.Controls.Image.HeightProperty, (double)10);

            DataTemplate oTemplateImage = new DataTemplate();
            oTemplateImage.VisualTree = img;

            grid.AppendChild(txt);

            // Foreign child columns get no filter button, and ModelDataGrid_Sorting also skips
            // them, so they display only.
            if (!isForeignColumnChild)
            {
                FrameworkElementFactory btn = new FrameworkElementFactory(typeof(Button));
                btn.SetValue(MarginProperty, new Thickness(3));
                btn.SetValue(ContentControl.ContentTemplateProperty, oTemplateImage);
                btn.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
                btn.AddHandler(Button.PreviewMouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(FilterButton_PreviewMouseLeftButtonUp));
                grid.AppendChild(btn);
            }

            // The plus button is added only for association columns and opens the child column
            // chooser.
            if (isForeignColumn)
            {
                FrameworkElementFactory img2 = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
                img2.SetValue(System.Windows.Controls.Image.SourceProperty, oPlusBitmapSource);
                img2.SetValue(System.Windows.Controls.Image.WidthProperty, (double)10);
                img2.SetValue(System.Windows.Controls.Image.HeightProperty, (double)10);

                DataTemplate oPlusTemplateImage = new DataTemplate();
                oPlusTemplateImage.VisualTree = img2;

                FrameworkElementFactory btn2 = new FrameworkElementFactory(typeof(Button));
                btn2.SetValue(MarginProperty, new Thickness(3));
                btn2.SetValue(ContentControl.ContentTemplateProperty, oPlusTemplateImage);
                btn2.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
                btn2.AddHandler(Button.PreviewMouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(PlusButton_PreviewMouseLeftButtonUp));
                grid.AppendChild(btn2);
            }

            oTemplate.VisualTree = grid;

            return oTemplate;
        }

        /// <summary>
        /// Lays out a header grid when it first loads. There is a star column for the text and an
        /// auto column for each button, and child i is placed in grid column i.
        /// </summary>
        private void CreateColumnHeaderTemplateGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Grid oGridFilter = sender as Grid;
            if (oGridFilter != null)
            {
                // Only the first ModelDataGrid.Columns.Count loads are laid out. After that, the
                // counter is at or above the column count, and a load only triggers UpdateLayout.
                if (_iColumnHeadersInitilized < ModelDataGrid.Columns.Count)
                {
                    oGridFilter.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    oGridFilter.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    // Children are text, filter and plus for a foreign column, giving Star, Auto,
                    // Auto. A plain column has text and filter, giving Star, Auto. A foreign child
                    // has text only, still with Star and Auto columns.
                    if (oGridFilter.Children.Count == 3)
                    {
                        oGridFilter.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    }

                    // Child order matches the order in which CreateColumnHeaderTemplate appended
                    // the factories.
                    for (var i = 0; i < oGridFilter.Children.Count; i++)
                    {
                        oGridFilter.Children[i].SetValue(Grid.ColumnProperty, i);
                    }

                    // Alignment stretch to a fixed width item, in this case a grid. Another way can be to realize the movement/position of all items manually, using Margin
                    DataGridColumnHeader oColumnHeader = VisualHelpers.FindParent<DataGridColumnHeader>(oGridFilter);
                    if (oColumnHeader != null)
                    {
                        oColumnHeader.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    }

                    // The count rises once per laid-out header grid.
                    _iColumnHeadersInitilized++;
                }
                else
                {
                    oGridFilter.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Builds a text column bound directly to the property name on the row item. The binding is
        /// TwoWay when the property has a setter and OneWay otherwise. The header text is the
        /// localized Display name.
        /// </summary>
        private DataGridColumn CreateDefaultColumn(PropertyInfoAndAttribute<DisplayAttribute> oProperty)
        {
            return new DataGridTextColumn()
            {
                HeaderTemplate = CreateColumnHeaderTemplate(oProperty.Attribute.GetLocalizedDisplayName(), false, false),
                Binding = new Binding(string.Format("{0}", oProperty.Property.Name))
                {
                    Mode = oProperty.Property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                }
            };
        }

        /// <summary>
        /// Builds the whole visual tree in a fixed order: icons, column definitions, action bar and
        /// CSV button, the configured DataGrid, the two-row layout grid and the overlay wrapper.
        /// Content is deferred to the Loaded event. Column building needs SelectedModel and
        /// SelectedModelInfo to be set.
        /// </summary>
        public virtual void InitializeGrid()
        {
            // Each resource image is saved to a PNG MemoryStream and loaded as a BitmapImage. The
            // same steps are repeated for the filter, selected filter and plus icons.
            MemoryStream oFilterStream = new MemoryStream();
            Solribex.Desktop.Controls.Properties.Resources.filter.Save(oFilterStream, ImageFormat.Png);
            oFilterBitmapSource = new BitmapImage();
            oFilterBitmapSource.BeginInit();
            oFilterBitmapSource.StreamSource = oFilterStream;
            oFilterBitmapSource.EndInit();
            // Freezing makes each bitmap read-only, so one instance can be shared by every header
            // template and used from any thread.
            oFilterBitmapSource.Freeze();

            oFilterStream = new MemoryStream();
            Solribex.Desktop.Controls.Properties.Resources.filterSelected.Save(oFilterStream, ImageFormat.Png);
            oFilterSelectedBitmapSource = new BitmapImage();
            oFilterSelectedBitmapSource.BeginInit();
            oFilterSelectedBitmapSource.StreamSource = oFilterStream;
            oFilterSelectedBitmapSource.EndInit();
            oFilterSelectedBitmapSource.Freeze();

            oFilterStream = new MemoryStream();
            Solribex.Desktop.Controls.Properties.Resources.plus.Save(oFilterStream, ImageFormat.Png);
            oPlusBitmapSource = new BitmapImage();
            oPlusBitmapSource.BeginInit();
            oPlusBitmapSource.StreamSource = oFilterStream;
            oPlusBitmapSource.EndInit();
            oPlusBitmapSource.Freeze();

            // Generate th Columns
            if (_lDataGridColumns == null)
            {
                // The lists are created only when absent. Columns are appended to whatever they
                // already hold.
                _lDataGridColumns = new List<DataGridColumn>();
            }

            if (_lDataGridHeaderContents == null)
            {
                _lDataGridHeaderContents = new List<string>();
            }

            // get column properties with display attribute
            DataGridColumn oDataColumn = null;
            // The first strategy uses properties carrying DisplayAttribute on the model's runtime
            // type, ordered by Order. Only when there are none does the else branch use
            // ColumnAttribute properties of TModel.
            var displayProperties = AttributeExplorer.QueryProperties<DisplayAttribute>(this.SelectedModel.GetType()).OrderBy(oItem => oItem.Attribute.Order).ToList();

            if (displayProperties.Count > 0)
            {
                foreach (var oProperty in displayProperties)
                {
                    string strHeaderContent = oProperty.Attribute.GetLocalizedDisplayName();

                    // The Column attribute is looked up by property name on
                    // SelectedModelInfo.ModelType. A property without one becomes a plain bound
                    // column.
                    var oColumnAttri = AttributeExplorer.QueryPropertyByName<ColumnAttribute>(this.SelectedModelInfo.ModelType, oProperty.Property.Name);
                    if (oColumnAttri != null)
                    {
                        // is an association property, so a converter binding is required
                        var oAssociateAttr = AttributeExplorer.QueryFirstOrNullByTarget<AssociationAttribute>(oColumnAttri.Property, ModelInfo.DeviceTarget);
                        // An association applies only if it targets ModelInfo.DeviceTarget, and
                        // the foreign model can be found among the parents by UnitType. Otherwise
                        // the property falls back to a plain column.
                        if (oAssociateAttr != null)
                        {
                            ModelInfo oForeignModelInfo = this.SelectedModelInfo.GetParentInfoByType(oAssociateAttr.UnitType);

                            if (oForeignModelInfo != null)
                            {
                                DisplayAttribute oForeignDisplayAttribute = AttributeExplorer.QueryFirstOrNull<DisplayAttribute>(oForeignModelInfo.ModelType);
                                // The new converter becomes the column's binding converter through
                                // the last element of the list. The header text becomes the
                                // foreign type's Display name, or ModelName when that type has
                                // none.
                                _lModelAssociationConverter.Add(new ModelAssociationConverter(oColumnAttri, oAssociateAttr, this.SelectedModelInfo, oColumnAttri.Property.Name));
                                strHeaderContent = oForeignDisplayAttribute != null ? oForeignDisplayAttribute.GetLocalizedDisplayName() : oForeignModelInfo.ModelName;

                                oDataColumn = new DataGridTextColumn()
                                {
                                    HeaderTemplate = CreateColumnHeaderTemplate(strHeaderContent, true, false),
                                    Binding = new Binding("OriginalInstance")
                                    {
                                        Mode = BindingMode.OneWay,
                                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                        Converter = _lModelAssociationConverter[_lModelAssociationConverter.Count - 1]
                                    }
                                };
                            }
                            else
                            {
                                oDataColumn = CreateDefaultColumn(oProperty);
                            }
                        }
                        else
                        {
                            oDataColumn = CreateDefaultColumn(oProperty);
                        }
                    }
                    else
                    {
                        oDataColumn = CreateDefaultColumn(oProperty);
                    }

                    // Header holds the property name, while the visible text lives in the template
                    // and in _lDataGridHeaderContents. Sorting and the filter popup use this name
                    // as the field identifier.
                    _lDataGridHeaderContents.Add(strHeaderContent);
                    oDataColumn.Header = oProperty.Property.Name;
                    _lDataGridColumns.Add(oDataColumn);
                }
            }
            else
            {
                // get all properties with column attribute
                var propertiesQuery = AttributeExplorer.QueryProperties<ColumnAttribute>(typeof(TModel));
                // The fallback path uses ColumnAttribute properties of TModel, ordered by
                // ModelPropertiesSortComparer. Its visible header text is the raw property name.
                var properties = propertiesQuery.ToList();
                properties.Sort(new ModelPropertiesSortComparer());

                foreach (var oProperty in properties)
                {
                    // This value is replaced only when an association column is built.
                    string strHeaderContent = oProperty.Property.Name;

                    // is an association property, so a converter binding is required
                    var oAssociateAttr = AttributeExplorer.QueryFirstOrNullByTarget<AssociationAttribute>(oProperty.Property, ModelInfo.DeviceTarget);
                    if (oAssociateAttr != null)
                    {
                        ModelInfo oForeignModelInfo = this.SelectedModelInfo.GetParentInfoByType(oAssociateAttr.UnitType);

                        if (oForeignModelInfo != null)
                        {
                            DisplayAttribute oForeignDisplayAttribute = AttributeExplorer.QueryFirstOrNull<DisplayAttribute>(oForeignModelInfo.ModelType);
                            _lModelAssociationConverter.Add(new ModelAssociationConverter(oProperty, oAssociateAttr, this.SelectedModelInfo, oProperty.Property.Name));
                            strHeaderContent = oForeignDisplayAttribute != null ? oForeignDisplayAttribute.GetLocalizedDisplayName() : oForeignModelInfo.ModelName;
                            oDataColumn = new DataGridTextColumn()
                            {
                                HeaderTemplate = CreateColumnHeaderTemplate(strHeaderContent, true, false),
                                Binding = new Binding("OriginalInstance")
                                {
                                    Mode = BindingMode.OneWay,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                    Converter = _lModelAssociationConverter[_lModelAssociationConverter.Count - 1]
                                }
                            };
                        }
                        else
                        {
                            // Non-association columns in this branch bind through ClonedInstance
                            // rather than to the row item itself, unlike CreateDefaultColumn.
                            oDataColumn = new DataGridTextColumn()
                            {
                                HeaderTemplate = CreateColumnHeaderTemplate(oProperty.Property.Name, false, false),
                                Binding = new Binding(string.Format("ClonedInstance.{0}", oProperty.Property.Name))
                                {
                                    Mode = oProperty.Property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                }
                            };
                        }
                    }
                    else
                    {
                        oDataColumn = new DataGridTextColumn()
                        {
                            HeaderTemplate = CreateColumnHeaderTemplate(oProperty.Property.Name, false, false),
                            Binding = new Binding(string.Format("ClonedInstance.{0}", oProperty.Property.Name))
                            {
                                Mode = oProperty.Property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay,
                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                            }
                        };
                    }

                    _lDataGridHeaderContents.Add(strHeaderContent);
                    oDataColumn.Header = oProperty.Property.Name;
                    _lDataGridColumns.Add(oDataColumn);
                }
            }

            // The action bar's details, edit, delete and insert events are routed to the base
            // handlers.
            _oModelSelectorViewActions = new SelectorViewActions();
            _oModelSelectorViewActions.SelectorViewActions_DetailsEvent += new MouseButtonEventHandler(Details_PreviewMouseLeftButtonUp);
            _oModelSelectorViewActions.SelectorViewActions_EditEvent += new MouseButtonEventHandler(Edit_PreviewMouseLeftButtonUp);
            _oModelSelectorViewActions.SelectorViewActions_DeleteEvent += new MouseButtonEventHandler(Delete_PreviewMouseLeftButtonUp);
            _oModelSelectorViewActions.SelectorViewActions_InsertEvent += new MouseButtonEventHandler(Insert_PreviewMouseLeftButtonUp);

            _oModelConvertToCSVButton = new ConvertToCSVButton();
            _oModelConvertToCSVButton.HorizontalAlignment = HorizontalAlignment.Right;
            _oModelConvertToCSVButton.ConvertToCSVInitializedEvent += new ConvertToCSVButton.ConvertToCSVInitializedHandler(_oModelConvertToCSVButton_ConvertToCSVInitializedEvent);
            _oModelConvertToCSVButton.ConvertToCSVExecuteEvent += new ConvertToCSVButton.ConvertToCSVExecuteHandler(_oModelConvertToCSVButton_ConvertToCSVExecuteEvent);
            _oModelConvertToCSVButton.ConvertToCSVFinalizedEvent += new ConvertToCSVButton.ConvertToCSVFinalizedHandler(_oModelConvertToCSVButton_ConvertToCSVFinalizedEvent);
            this._oModelConvertToCSVButton.SetValue(ConvertToCSVButton.SelectedModelInfoProperty, this.SelectedModelInfo);

            // Single selection, no user-added rows, and automatic sizing by NaN width and height.
            _oModelDataGrid = new DataGrid();
            _oModelDataGrid.SelectionMode = DataGridSelectionMode.Single;
            _oModelDataGrid.Margin = new Thickness(5);
            _oModelDataGrid.Height = double.NaN;
            _oModelDataGrid.Width = double.NaN;
            _oModelDataGrid.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;
            _oModelDataGrid.VerticalContentAlignment = VerticalAlignment.Center;
            _oModelDataGrid.CanUserAddRows = false;

            var startIndex = this.VirtualItems.Count;
            // set the SelectedItemIndex to the DataGrid 'SelectedIndex' Property
            Binding oBinding = new Binding("SelectedItemIndex");
            // SelectedIndex is bound TwoWay to SelectedItemIndex on the nearest UserControl
            // ancestor. Setting AncestorType makes this a FindAncestor lookup.
            oBinding.Mode = BindingMode.TwoWay;
            oBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            oBinding.RelativeSource = new RelativeSource { AncestorType = typeof(System.Windows.Controls.UserControl) };
            _oModelDataGrid.SetBinding(DataGrid.SelectedIndexProperty, oBinding);

            // Recycling virtualization reuses row containers. Deferred scrolling updates content
            // only when the scroll thumb is released, which limits page fetches while dragging.
            _oModelDataGrid.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, true);
            _oModelDataGrid.SetValue(VirtualizingStackPanel.VirtualizationModeProperty, VirtualizationMode.Recycling);
            _oModelDataGrid.SetValue(ScrollViewer.IsDeferredScrollingEnabledProperty, true);

            _oModelDataGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            _oModelDataGrid.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            // To set the AutoGenerateColumns property into False before populate the columns
            _oModelDataGrid.AutoGenerateColumns = false;

            // To apply the Stretch a row data grid
            _oModelDataGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            _oModelDataGrid.VerticalAlignment = VerticalAlignment.Stretch;

            // To avoid the item wrappers are in edit mode by default if it is created inside an edit form
            _oModelDataGrid.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(DataGrid_BeginningEdit);

            // To handler the sorting event
            _oModelDataGrid.Sorting += ModelDataGrid_Sorting;

            // Add columns to the data grid
            foreach (DataGridColumn oCol in _lDataGridColumns)
            {
                // Columns are added in list order, which makes ModelDataGrid.Columns parallel to
                // _lDataGridColumns and to the header strings.
                this.ModelDataGrid.Columns.Add(oCol);
            }

            // init top part of the  grid
            Border border = new Border();
            border.HorizontalAlignment = HorizontalAlignment.Stretch;
            border.VerticalAlignment = VerticalAlignment.Stretch;

            border.BorderBrush = Brushes.LightGray;
            border.BorderThickness = new Thickness(0, 0, 0, 1);

            Grid grid = new Grid();
            border.Child = grid;

            // The top bar uses two equal star columns: actions on the left and the right-aligned
            // CSV button on the right. A bottom border line separates it from the grid.
            ColumnDefinition columnAction = new ColumnDefinition();
            columnAction.Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions.Add(columnAction);

            ColumnDefinition columnActionOptions = new ColumnDefinition();
            columnActionOptions.Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions.Add(columnActionOptions);

            grid.Children.Add(_oModelSelectorViewActions);
            Grid.SetColumn(_oModelSelectorViewActions, 0);

            grid.Children.Add(_oModelConvertToCSVButton);
            Grid.SetColumn(_oModelConvertToCSVButton, 1);

            // add the grid component invoker to the grid
            _oModelGrid = new Grid();

            // add the grid component actions
            RowDefinition rowInfo = new RowDefinition();
            // The outer grid has an auto-height row for the top bar and a star row that gives the
            // data grid the remaining height.
            rowInfo.Height = new GridLength(1, GridUnitType.Auto);
            _oModelGrid.RowDefinitions.Add(rowInfo);

            _oModelGrid.Children.Add(border);
            Grid.SetRow(border, 0);

            rowInfo = new RowDefinition();
            rowInfo.Height = new GridLength(1, GridUnitType.Star);
            _oModelGrid.RowDefinitions.Add(rowInfo);

            _oModelGrid.Children.Add(_oModelDataGrid);
            Grid.SetRow(this.ModelDataGrid, 1);

            // The overlay starts visible and stays so until SetDataGridItemsSource hides it and
            // binds it to IsLoading.
            _oModelAdornedControl = new AdornedControl();
            _oModelAdornedControl.AdornerContent = new LoadingWait();
            _oModelAdornedControl.IsAdornerVisible = true;

            _oModelAdornedControl.Content = ModelGrid;

            // Content is not set here. GridViewModel_Loaded places the adorned control on the
            // first load.
            this.Loaded += GridViewModel_Loaded;
        }

        /// <summary>
        /// The loading overlay is shown when an export starts. The finalize handler hides it.
        /// </summary>
        private void _oModelConvertToCSVButton_ConvertToCSVInitializedEvent()
        {
            _oModelAdornedControl.IsAdornerVisible = true;
        }

        /// <summary>
        /// Writes a CSV file of the header strings and the displayed text of each grid cell. It
        /// returns false when the file cannot be opened or written. The body is built in memory
        /// first, so file errors are found only after every cell has been read. Exceptions raised
        /// while reading cells are not caught here.
        /// </summary>
        private bool _oModelConvertToCSVButton_ConvertToCSVExecuteEvent(string fileName)
        {
            bool success = true;

            List<string> rowData = new List<string>();
            // The header row is the visible header text of each column, in
            // _lDataGridHeaderContents order.
            foreach (var headerContent in _lDataGridHeaderContents)
            {
                rowData.Add(headerContent);
            }

            List<object> oItems = new List<object>();
            StringBuilder sw = new StringBuilder();

            // There is one line per item index up to VirtualItems.Count, and one field per entry
            // in _lDataGridColumns. Grid column indices therefore match list indices only while
            // the lists stay parallel.
            for (int rowIndex = 0; rowIndex < this.VirtualItems.Count; rowIndex++)
            {
                List<string> rowData2 = new List<string>();
                for(int columnIndex = 0; columnIndex < _lDataGridColumns.Count; columnIndex++)
                {
                    string strContent = "";
                    
                    // Dispatcher.Invoke runs the cell lookup synchronously on the UI thread, so
                    // this loop can touch the visual tree whichever thread calls it. A TextBlock
                    // gives its Text, and other content gives DataContext.ToString(). A missing
                    // cell leaves an empty field.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        DataGridCell dataGridCell = DataGridHelper.GetCell(_oModelDataGrid, rowIndex, columnIndex);

                        if (dataGridCell != null && dataGridCell.Content != null)
                        {
                            if (dataGridCell.Content is TextBlock)
                            {
                                strContent = ((TextBlock)dataGridCell.Content).Text;
                            }
                            else if (dataGridCell.DataContext != null)
                            {
                                strContent = dataGridCell.DataContext.ToString();
                            }
                        }

                    }));
                    
                    // Every field is quoted, and embedded quotes are doubled. For example, Say
                    // "hi" becomes "Say ""hi""". A null or empty value becomes "".
                    strContent = string.Format("\"{0}\"", (strContent ?? "").Replace("\"", "\"\""));

                    rowData2.Add(strContent);
                }

                // Fields are joined with the current culture's list separator, for example ","
                // under en-US and ";" in many European cultures, so the file opens in column form
                // in local spreadsheet settings.
                sw.AppendLine(string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, rowData2));

                rowData2.Clear();
                rowData2 = null;
            }

            StreamWriter myWriter = null;

            try
            {
                // The file is overwritten, not appended, and is written as UTF-8. The header line
                // is written first, then the buffered rows.
                myWriter = new StreamWriter(fileName, false, Encoding.UTF8);

                myWriter.WriteLine(string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, rowData));
                myWriter.Write(sw);
            }
            catch
            {
                // Any failure to create or write the file only sets the result to false. The
                // finally block still closes the writer when it was opened.
                success = false;
            }
            finally
            {
                if (myWriter != null)
                {
                    myWriter.Close();
                    myWriter.Dispose();
                    myWriter = null;
                }
            }

            sw.Clear();
            sw = null;
            rowData.Clear();
            rowData = null;

            oItems.Clear();
            oItems = null;

            // The buffers are cleared and released before a full collection is forced.
            GC.Collect();

            return success;
        }

        /// <summary>
        /// Ends an export by hiding the overlay and showing the result message, whichever thread
        /// raises it. Dispatcher.FromThread returns null for a thread with no dispatcher. That
        /// case, and an InvalidOperationException from touching the overlay on a foreign dispatcher
        /// thread, fall back to BeginInvoke on this view's Dispatcher.
        /// </summary>
        private void _oModelConvertToCSVButton_ConvertToCSVFinalizedEvent(bool success = true, string filePath = "")
        {
            // On the direct path, the modal message is shown before the overlay is hidden. The
            // queued paths hide the overlay first.
            if (System.Windows.Threading.Dispatcher.FromThread(Thread.CurrentThread) != null)
            {
                try
                {
                    ShowCSVMessage(success, filePath);

                    _oModelAdornedControl.IsAdornerVisible = false;
                }
                catch (InvalidOperationException)
                {
                    // The fallback queues both steps asynchronously, so this handler returns
                    // without waiting for the message box.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _oModelAdornedControl.IsAdornerVisible = false;

                        ShowCSVMessage(success, filePath);
                    }));
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() => 
                {
                    _oModelAdornedControl.IsAdornerVisible = false;

                    ShowCSVMessage(success, filePath);
                }));
            }
        }

        /// <summary>
        /// A success message asks Yes or No. Yes opens Explorer with the exported file selected. A
        /// failure shows an error box. Both captions are formatted with the file path.
        /// </summary>
        private void ShowCSVMessage(bool success, string filePath)
        {
            if (success)
            {
                if (System.Windows.MessageBox.Show(string.Format(StringTable.ConvertToCSVFile_SuccessCaption, filePath), StringTable.ConvertToCSVFile_SuccessTitle, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    // Explorer's "/select," argument with the quoted path opens the containing
                    // folder and highlights the file.
                    System.Diagnostics.Process.Start("explorer.exe", string.Format("/select,\"{0}\"", filePath));
                }
            }
            else
            {
                System.Windows.MessageBox.Show(string.Format(StringTable.ConvertToCSVFile_ErrorCaption, filePath), StringTable.ConvertToCSVFile_ErrorTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Replaces the DataGrid's in-memory sort with server-side sorting through the items
        /// provider, then reloads the virtual items. The column's SortDirection cycles from none to
        /// ascending to descending and back to none.
        /// </summary>
        private void ModelDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            var oBinding = ((DataGridTextColumn)e.Column).Binding as System.Windows.Data.Binding;
            // Foreign child columns and non-Binding columns are excluded. The cast assumes every
            // column is a DataGridTextColumn, which holds for all columns created here.
            if (oBinding != null && !(oBinding.Converter is DataGridForeignColumnChildConverter))
            {
                IBaseItemsProvider itemsProvider = this.VirtualItems.ItemsProvider as IBaseItemsProvider;
                if (itemsProvider != null)
                {
                    // The sort field is the column Header, which is the property name and not the
                    // displayed text.
                    if (e.Column.SortDirection == null)
                    {
                        e.Column.SortDirection = ListSortDirection.Ascending;
                        itemsProvider.SortDirection = new MatchSort(e.Column.Header.ToString(), Solribex.SOA.Search.SortOrder.Asc);
                    }
                    else if (e.Column.SortDirection == ListSortDirection.Ascending)
                    {
                        e.Column.SortDirection = ListSortDirection.Descending;
                        itemsProvider.SortDirection = new MatchSort(e.Column.Header.ToString(), Solribex.SOA.Search.SortOrder.Desc);
                    }
                    else if (e.Column.SortDirection == ListSortDirection.Descending)
                    {
                        e.Column.SortDirection = null;
                        // Clearing the sort sends an empty field name with ascending order.
                        itemsProvider.SortDirection = new MatchSort("", Solribex.SOA.Search.SortOrder.Asc);
                    }

                    // The overlay is shown directly before the reload starts.
                    _oModelAdornedControl.IsAdornerVisible = true;

                    VirtualItems.Reload();
                }
            }

            // Always handled, so the grid's built-in sort never runs. Excluded columns therefore
            // do not sort at all.
            e.Handled = true;
        }

        /// <summary>
        /// The handler unsubscribes itself, so only the first Loaded event places the adorned grid
        /// as this view's Content.
        /// </summary>
        public void GridViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= GridViewModel_Loaded;

            this.Content = _oModelAdornedControl;
        }

        /// <summary>
        /// Prepares the first page before showing rows. It fetches up to one page and passes each
        /// loaded item to every association converter. It counts down items that are still loading,
        /// and queues SetDataGridItemsSource when none remain. For example, with PageSize 100 and
        /// Count 37, it fetches 37 items.
        /// </summary>
        private async void DoVirtualItemsInitialization(object args)
        {
            // When the count is zero, nothing is fetched. _countItemsLoaded keeps its value, so
            // from the initial 0 the empty grid is shown immediately.
            int iItemsCount = Math.Min(VirtualItems.PageSize, VirtualItems.Count);
            if (iItemsCount > 0)
            {
                // Fetches the range from index 0 through the items provider asynchronously. The
                // rest of the method continues when the fetch completes.
                IEnumerable<EditableItemWrapper<TModel>> oItems = await VirtualItems.ItemsProvider.FetchRangeAsync(0, iItemsCount);

                // Without association converters no item has to be waited for. _countItemsLoaded
                // is not reset, so the grid is attached below as long as it is zero.
                if (_lModelAssociationConverter.Count == 0)
                {
                    foreach (var oItem in oItems)
                    {
                        // do not init converter wait until all have benn updated
                    }
                }
                else
                {
                    // The counter starts at the number of requested items. Each item that is
                    // already loaded decrements it here, and each pending item decrements it in
                    // VirtualItem_PropertyChanged.
                    _countItemsLoaded = iItemsCount;
                    foreach (var oItem in oItems)
                    {
                        // Loaded items initialize every converter under the list lock. The same
                        // lock serializes this with VirtualItem_PropertyChanged callbacks, which
                        // may run concurrently.
                        if (oItem.IsLoaded)
                        {
                            lock (_lModelAssociationConverter)
                            {
                                foreach (var oAssociationConverter in _lModelAssociationConverter)
                                {
                                    oAssociationConverter.Init(oItem.OriginalInstance);
                                }
                            }
                            Interlocked.Decrement(ref _countItemsLoaded);
                        }
                        else
                        {
                            // Pending items are watched for IsLoaded. The last one to load
                            // triggers SetDataGridItemsSource from VirtualItem_PropertyChanged.
                            oItem.RegisterOnPropertyChanged(VirtualItem_PropertyChanged);
                        }
                    }
                }
            }

            // A zero here means every fetched item was already loaded, or none had to be waited
            // for. The UI work is queued through the Dispatcher because this code may not run on
            // the UI thread.
            if (_countItemsLoaded == 0)
            {
                await this.Dispatcher.BeginInvoke(new Action(() => 
                { 
                    SetDataGridItemsSource(); 
                }));
            }
        }

        /// <summary>
        /// Completes the wait for one first-page item. On its first "IsLoaded" notification, the
        /// item passes its instance to every converter and decrements the pending count. When the
        /// count falls to zero or below, the grid's ItemsSource is assigned on the UI thread.
        /// </summary>
        private void VirtualItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var oVirtualItem = sender as IEditableItemWrapper;
         
            if (e.PropertyName != "IsLoaded" || oVirtualItem == null)
            {
                return;
            }

            // Unregistering first means each item is counted only once, even if IsLoaded is raised
            // again.
            oVirtualItem.UnregisterOnPropertyChanged(VirtualItem_PropertyChanged);

            lock (_lModelAssociationConverter)
            {
                // The decrement and the converter initialization run under the same lock as the
                // initial pass, so Init is never called concurrently. For example, with 3 pending
                // items, the third IsLoaded brings the count to 0.
                Interlocked.Decrement(ref _countItemsLoaded);

                foreach (var oAssociationConverter in _lModelAssociationConverter)
                {
                    oAssociationConverter.Init(oVirtualItem.OriginalInstance);
                }

                // The comparison is less than or equal to, so the grid is still attached if the
                // count has already passed below zero.
                if (_countItemsLoaded <= 0)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { SetDataGridItemsSource(); }));
                }
            }
        }
    }
}
