using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

using Solribex.Data;
using Solribex.Controller;
using Solribex.Desktop.Controls.Helpers;
using Solribex.Internationalization;

using Solribex.VirtualizingCollection;

namespace Solribex.Desktop.ViewModel
{
    /// <summary>
    /// Contains all bussiness logic from a model list grid. Must be implemented in a regular MVVM pattern.
    /// </summary>
    public abstract class GenericSelectorViewModel<TModel, TModelKey, TItem, TParentControl> : EditableViewModel<TModel, TModelKey>, IGenericSelectorViewModel
        where TModel : class, TModelKey, new()
        where TModelKey : class, ICloneable, IDisposable, System.Runtime.Serialization.ISerializable, DbReadable, new()
        where TItem : FrameworkElement
        where TParentControl : Selector
    {
        #region Handled Events

        /// <summary>
        /// Event triggered when an item is selected in the grid.
        /// </summary>
        public event SelectorViewModelActionHandler GenericGridViewModelEditEvent;

        /// <summary>
        /// Raises a new event with the OnSelectedModelChangedRNLEventArgs() and informs that a row has been selected on the DataGrid.
        /// </summary>
        /// <param name="selectedModelInfo">Model information object</param>
        /// <param name="selectedModel">Selected Model</param>
        /// <param name="gridViewAcion">Performed Grid Action</param>
        public void OnGenericGridViewModelEdit(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion = EnumViewModelActionType.Update)
        {
            // Does nothing when no handler is registered.
            if (GenericGridViewModelEditEvent != null)
            {
                // Raises a new event with the model that has been selected.
                GenericGridViewModelEditEvent(selectedModelInfo, selectedModel, gridViewAcion);
            }
        }

        /// <summary>
        /// Registers a method on the handler when the OnGenericGridViewModelEdit() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        public void RegisterOnGenericGridViewModelEdit(SelectorViewModelActionHandler handler)
        {
            // Adding to an empty event needs no duplicate check.
            if (GenericGridViewModelEditEvent == null)
            {
                GenericGridViewModelEditEvent += handler;
            }
            else
            {
                // Handlers are deduplicated by Target only, so a second method from the same
                // object is not added.
                if (IsNotGenericGridViewModelEditHandlerRegistered(handler))
                    GenericGridViewModelEditEvent += handler;
            }
        }

        /// <summary>
        /// Unregisters a method on the handler when the OnGenericGridViewModelEdit() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        public void UnregisterOnGenericGridViewModelEdit(SelectorViewModelActionHandler handler)
        {
            if (GenericGridViewModelEditEvent != null)
            {
                foreach (Delegate @delegate in GenericGridViewModelEditEvent.GetInvocationList())
                {
                    // Matches by Target, then removes the given handler itself once for each
                    // delegate whose Target matches.
                    if (@delegate.Target == handler.Target)
                        GenericGridViewModelEditEvent -= handler;
                }
            }
        }

        /// <summary>
        /// States if a method is not registered on the handler when the OnGenericGridViewModelEdit() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        /// <returns>True if the method is not registered, false otherwise.</returns>
        public bool IsNotGenericGridViewModelEditHandlerRegistered(SelectorViewModelActionHandler handler)
        {
            if (GenericGridViewModelEditEvent != null)
            {
                foreach (Delegate @delegate in GenericGridViewModelEditEvent.GetInvocationList())
                {
                    // Two static handlers both have a null Target, so any static handler counts as
                    // already registered when another one is.
                    if (@delegate.Target == handler.Target)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Event triggered when an item is inserted in the grid.
        /// </summary>
        public event SelectorViewModelActionHandler GenericGridViewModelInsertEvent;

        /// <summary>
        /// Raises a new event with the OnSelectedModelChangedRNLEventArgs() and informs that a row has been inserted on the DataGrid.
        /// </summary>
        /// <param name="selectedModelInfo">Model information object</param>
        /// <param name="selectedModel">Selected Model</param>
        /// <param name="gridViewAcion">Performed Grid Action</param>
        public void OnGenericGridViewModelInsert(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion = EnumViewModelActionType.Insert)
        {
            // Does nothing when no handler is registered.
            if (GenericGridViewModelInsertEvent != null)
            {
                // Raises a new event with the model that has been inserted.
                GenericGridViewModelInsertEvent(selectedModelInfo, selectedModel, gridViewAcion);
            }
        }

        /// <summary>
        /// Registers a method on the handler when the OnGenericGridViewModelInsert() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        public void RegisterOnGenericGridViewModelInsert(SelectorViewModelActionHandler handler)
        {
            if (GenericGridViewModelInsertEvent == null)
            {
                GenericGridViewModelInsertEvent += handler;
            }
            else
            {
                if (IsNotGenericGridViewModelInsertHandlerRegistered(handler))
                    GenericGridViewModelInsertEvent += handler;
            }
        }

        /// <summary>
        /// Unregisters a method on the handler when the OnGenericGridViewModelInsert() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        public void UnregisterOnGenericGridViewModelInsert(SelectorViewModelActionHandler handler)
        {
            if (GenericGridViewModelInsertEvent != null)
            {
                foreach (Delegate @delegate in GenericGridViewModelInsertEvent.GetInvocationList())
                {
                    if (@delegate.Target == handler.Target)
                        GenericGridViewModelInsertEvent -= handler;
                }
            }
        }

        /// <summary>
        /// States if a method is not registered on the handler when the OnGenericGridViewModelInsert() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        /// <returns>True if the method is not registered, false otherwise.</returns>
        public bool IsNotGenericGridViewModelInsertHandlerRegistered(SelectorViewModelActionHandler handler)
        {
            if (GenericGridViewModelInsertEvent != null)
            {
                foreach (Delegate @delegate in GenericGridViewModelInsertEvent.GetInvocationList())
                {
                    if (@delegate.Target == handler.Target)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Event triggered when the details of an item are requested in the grid.
        /// </summary>
        public event SelectorViewModelActionHandler GenericGridViewModelDetailsEvent;

        /// <summary>
        /// Raises a new event and informs that the details of a row have been requested on the DataGrid.
        /// </summary>
        /// <param name="selectedModelInfo">Model information object</param>
        /// <param name="selectedModel">Selected Model</param>
        /// <param name="gridViewAcion">Performed Grid Action</param>
        public void OnGenericGridViewModelDetails(ModelInfo selectedModelInfo, object selectedModel, EnumViewModelActionType gridViewAcion = EnumViewModelActionType.Details)
        {
            // Does nothing when no handler is registered.
            if (GenericGridViewModelDetailsEvent != null)
            {
                // Raises a new event with the model that has been selected.
                GenericGridViewModelDetailsEvent(selectedModelInfo, selectedModel, gridViewAcion);
            }
        }

        /// <summary>
        /// Registers a method on the handler when the OnGenericGridViewModelDetails() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        public void RegisterOnGenericGridViewModelDetails(SelectorViewModelActionHandler handler)
        {
            if (GenericGridViewModelDetailsEvent == null)
            {
                GenericGridViewModelDetailsEvent += handler;
            }
            else
            {
                if (IsNotGenericGridViewModelDetailsHandlerRegistered(handler))
                    GenericGridViewModelDetailsEvent += handler;
            }
        }

        /// <summary>
        /// Unregisters a method on the handler when the OnGenericGridViewModelDetails() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        public void UnregisterOnGenericGridViewModelDetails(SelectorViewModelActionHandler handler)
        {
            if (GenericGridViewModelDetailsEvent != null)
            {
                foreach (Delegate @delegate in GenericGridViewModelDetailsEvent.GetInvocationList())
                {
                    if (@delegate.Target == handler.Target)
                        GenericGridViewModelDetailsEvent -= handler;
                }
            }
        }

        /// <summary>
        /// States if a method is not registered on the handler when the OnGenericGridViewModelDetails() event is raised.
        /// </summary>
        /// <param name="handler">Method</param>
        /// <returns>True if the method is not registered, false otherwise.</returns>
        public bool IsNotGenericGridViewModelDetailsHandlerRegistered(SelectorViewModelActionHandler handler)
        {
            if (GenericGridViewModelDetailsEvent != null)
            {
                foreach (Delegate @delegate in GenericGridViewModelDetailsEvent.GetInvocationList())
                {
                    if (@delegate.Target == handler.Target)
                        return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Created lazily on first read of VirtualItems, because SelectedModelInfo must be set
        /// before its items provider can be asked for.
        /// </summary>
        private AsyncVirtualizingCollection<EditableItemWrapper<TModel>> _lVirtualItems;

        public AsyncVirtualizingCollection<EditableItemWrapper<TModel>> VirtualItems
        {
            get
            {
                if (_lVirtualItems == null)
                {
                    // SelectedModelInfo is cast to ModelInfo here, so reading VirtualItems before
                    // a model info is assigned fails.
                    _lVirtualItems = new AsyncVirtualizingCollection<EditableItemWrapper<TModel>>(SelectedModelInfo.GetItemsProvider());
                    // Any change in the loaded rows re-raises the VirtualItems notification so
                    // bindings re-read the collection.
                    _lVirtualItems.CollectionChanged += _lVirtualItems_CollectionChanged;
                    _lVirtualItems.RegisterOnPropertyChanged(this.ViewModel_PropertyChanged);
                }

                return _lVirtualItems;
            }
        }

        /// <summary>
        /// Forwards every collection change, whatever its action, as a full VirtualItems refresh.
        /// </summary>
        void _lVirtualItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshVirtualItems();
        }

        public BaseItemWrapper<TModel> SelectedItem
        {
            get
            {
                return SelectedModel;
            }

            set
            {
                // The assignment and notification run only when the value differs from the
                // current model.
                if (!Equals(SelectedModel, value))
                {
                    SelectedModel = value;
                    SetChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Minus one means no row is selected.
        /// </summary>
        private int _iSelectedItemIndex = -1;

        /// <summary>
        /// Selected Index Property
        /// </summary>
        public int SelectedItemIndex
        {
            get
            {
                return _iSelectedItemIndex;
            }

            set
            {
                // Setting the same index again does nothing and raises no notification.
                if (_iSelectedItemIndex != value)
                {
                    // An index outside 0 to Count - 1, such as -1, clears the selected model
                    // instead of throwing; with 10 rows, index 10 clears it.
                    if (value > -1 && value < VirtualItems.Count)
                    {
                        SelectedModel = VirtualItems[value];
                    }
                    else
                    {
                        SelectedModel = null;
                    }

                    // The index is stored even when it was out of range, so the property keeps the
                    // value the view gave it.
                    _iSelectedItemIndex = value;
                    SetChanged("SelectedItemIndex");
                }
            }
        }

        public GenericSelectorViewModel()
            : base()
        {
        }

        public GenericSelectorViewModel(ModelInfo selectedModelInfo)
            : base(selectedModelInfo)
        {
        }

        public GenericSelectorViewModel(ModelInfo selectedModelInfo, TModel selectedModel)
            : base(selectedModelInfo, selectedModel)
        {
        }

        public GenericSelectorViewModel(bool isNew, bool isEdit)
            : base(isNew, isEdit)
        {
        }

        public GenericSelectorViewModel(ModelInfo selectedModelInfo, TModel selectedModel, bool isNew, bool isEdit)
            : base(selectedModelInfo, selectedModel, isNew, isEdit)
        {
            // Only this constructor refreshes at once, since it is the one that receives both
            // model info and a selected model.
            RefreshVirtualItems();
        }

        /// <summary>
        /// Updates model field related to property changes on the model view.
        /// </summary>
        /// <param name="sender">ModelViewModel</param>
        /// <param name="e">PropertyChanged</param>
        public override void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same filter as the list view-model: these three property names never reach the base
            // handler.
            if (e.PropertyName == "HasParents" || e.PropertyName == "Parents" || e.PropertyName == "SelectedIndex")
                return;

            base.ViewModel_PropertyChanged(sender, e);
        }

        /// <summary>
        /// Handles the ViewModel Loaded event and initialize variables.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        public override void ViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            base.ViewModel_Loaded(sender, e);
        }

        /// <summary>
        /// Handles Grid Items Refresh
        /// </summary>
        public virtual void RefreshVirtualItems()
        {
            // FromThread returns null for threads that never created a dispatcher, such as thread
            // pool threads.
            var threadDispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (threadDispatcher != null)
            {
                try
                {
                    ExecuteRefreshItems();
                }
                catch (InvalidOperationException)
                {
                    Dispatcher.BeginInvoke(new System.Action(ExecuteRefreshItems), new object[0]);
                }
            }
            else
            {
                Dispatcher.BeginInvoke(new System.Action(ExecuteRefreshItems), new object[0]);
            }
        }

        /// <summary>
        /// Raises the VirtualItems change notification.
        /// </summary>
        private void ExecuteRefreshItems()
        {
            SetChanged("VirtualItems");
        }

        /// <summary>
        /// Gets the selected container used by Delete and Details sub methods.
        /// </summary>
        /// <param name="sender">Selector ViewModel Instance</param>
        /// <returns>Selected Container</returns>
        public virtual TItem GetSelectedContainer(Visual sender)
        {
            var element = VisualHelpers.FindParent<Grid>(sender);
            TItem container = null;

            if (element != null)
            {
                var listView = VisualHelpers.FindChild<TParentControl>(element);

                while (listView == null)
                {
                    element = VisualHelpers.FindParent<Grid>(element);

                    if (element == null)
                        break;

                    listView = VisualHelpers.FindChild<TParentControl>(element);
                }

                if (listView != null)
                {
                    // The control's SelectedItem must be an IBaseItemWrapper and SelectedItem must
                    // be non-null; when the control shows a different model, its model is copied
                    // into SelectedModel so later actions act on what the user sees.
                    if (((IBaseItemWrapper)listView.SelectedItem).ModelInstance != (object)SelectedItem.ModelInstance)
                    {
                        SelectedModel.ModelInstance = (TModel)((IBaseItemWrapper)listView.SelectedItem).ModelInstance;
                    }

                    // Returns null when the row has no generated container, for example when it is
                    // virtualized out of view.
                    container = listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as TItem;
                }
            }

            return container;
        }

        /// <summary>
        /// Handles the Delete button Click event.
        /// </summary>
        /// <param name="sender">The Source Object</param>
        /// <param name="e">The MouseButton event.</param>
        public override void Delete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // With no row chosen, a warning is shown and the event is marked handled so no further
            // handler deletes anything.
            if (SelectedModel == null || SelectedModel.IsModelInstanceNullOrEmpty)
            {
                MessageBox.Show(StringTable.GenericSelectorViewModel_Delete_MessageBox_Text, StringTable.GenericSelectorViewModel_Delete_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                e.Handled = true;

                return;
            }

            // The parent control is looked up before the base delete runs, so focus can be given
            // back to it once the row is gone.
            var tTempControl = VisualHelpers.FindParent<TParentControl>(GetSelectedContainer(sender as Visual));

            base.Delete_PreviewMouseLeftButtonUp(sender, e);

            // The lookup returns null when no container was found, in which case focus is left as
            // it is.
            if (tTempControl != null)
            {
                tTempControl.Focus();
            }
        }

        /// <summary>
        /// Handles the Edit button Click event.
        /// </summary>
        /// <param name="sender">The Source Object</param>
        /// <param name="e">The MouseButton event.</param>
        public override void Edit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Edit requires a selected row with a model instance; otherwise a warning is shown and
            // the event stops here.
            if (SelectedModel == null || SelectedModel.IsModelInstanceNullOrEmpty)
            {
                MessageBox.Show(StringTable.GenericSelectorViewModel_Edit_MessageBox_Text, StringTable.GenericSelectorViewModel_Edit_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                e.Handled = true;

                return;
            }

            // Buttons are shown before listeners are told, so the edit view opens with its action
            // buttons visible.
            SelectedModel.ShowButtons();

            OnGenericGridViewModelEdit(SelectedModelInfo, SelectedModel.ModelInstance, EnumViewModelActionType.Update);
        }

        /// <summary>
        /// Handles the Insert button Click event.
        /// </summary>
        /// <param name="sender">The Source Object</param>
        /// <param name="e">The MouseButton event.</param>
        public override void Insert_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Insert needs no selected row; ShowButtons runs only when SelectedModel is set.
            if (SelectedModel != null)
                SelectedModel.ShowButtons();

            // A fresh TModel from its parameterless constructor is sent, never the selected row.
            OnGenericGridViewModelInsert(SelectedModelInfo, Activator.CreateInstance<TModel>(), EnumViewModelActionType.Insert);
        }

        /// <summary>
        /// Handles the Details button Click event.
        /// </summary>
        /// <param name="sender">The Source Object</param>
        /// <param name="e">The MouseButton event.</param>
        public virtual void Details_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Details requires a selected row with a model instance; otherwise a warning is shown
            // and the event stops here.
            if (SelectedModel == null || SelectedModel.IsModelInstanceNullOrEmpty)
            {
                MessageBox.Show(StringTable.GenericSelectorViewModel_Details_MessageBox_Text, StringTable.GenericSelectorViewModel_Details_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                e.Handled = true;

                return;
            }

            // Buttons are hidden because the details view is read-only.
            SelectedModel.HideButtons();

            OnGenericGridViewModelDetails(SelectedModelInfo, SelectedModel.ModelInstance, EnumViewModelActionType.Details);
        }

    }
}
