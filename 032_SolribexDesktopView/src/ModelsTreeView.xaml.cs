/*
 * Tree panel that lists model infos and their records, and opens docked documents for them in an
 * AvalonDock DockingManager. Clicks, expansion, key presses and context menus all pass through
 * SetSelectedTreeItem. It records the clicked TreeViewItem and derives SelectedModelInfo and
 * SelectedModel from the data contexts found up the visual tree. The open, new, edit and
 * double-click handlers then build a grid or field view by reflection, give it a title, hook its
 * callbacks back into this control and add it to the first LayoutDocumentPane in the layout.
 * ViewType decides which kind of view an open produces and gates edit and delete. Property changes
 * go out through a custom PropertyChanged event that holds each handler at most once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Solribex.Controller;
using Solribex.Desktop.Controls.Helpers;
using Solribex.Desktop.View.Helpers;
using Solribex.Desktop.ViewModel;
using Xceed.Wpf.AvalonDock.Layout;

namespace Solribex.Desktop.View
{
	/// <summary>
	/// Interaction logic for ModelsTreeView.xaml
	/// </summary>
	public partial class ModelsTreeView : UserControl, ISpecializedNotifyPropertyChanged
	{
		#region Dependency Objects

		#region ValidModelInfos

		/// <summary>
		/// The default collection in the metadata is a single instance, so every ModelsTreeView
		/// that never sets this property reads that same collection.
		/// </summary>
		public static readonly DependencyProperty ValidModelInfosProperty = DependencyProperty.Register("ValidModelInfos", typeof(ObservableCollection<Object>), typeof(ModelsTreeView), new FrameworkPropertyMetadata(new ObservableCollection<Object>(), ValidModelInfosChanged, CoerceValidModelInfos));

		public ObservableCollection<Object> ValidModelInfos
		{
			get { return (ObservableCollection<Object>)GetValue(ValidModelInfosProperty); }
			set { SetValue(ValidModelInfosProperty, value); }
		}

		/// <summary>
		/// Raises PropertyChanged only when the new value is a non-empty collection; assigning null
		/// or an empty collection notifies no one. Items added to the collection later do not come
		/// through here, because only replacing the property value calls this callback.
		/// </summary>
		public static void ValidModelInfosChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ModelsTreeView oModelsTreeView = d as ModelsTreeView;

			if (oModelsTreeView != null)
			{
				if ((oModelsTreeView.ValidModelInfos != null) && (oModelsTreeView.ValidModelInfos.Count > 0))
				{
					oModelsTreeView.SetChanged("ValidModelInfos");
				}
			}
		}

		/// <summary>
		/// Passes the value through unchanged, so any collection, including null, is accepted.
		/// </summary>
		public static Object CoerceValidModelInfos(DependencyObject d, Object baseValue)
		{
			return baseValue;
		}

		#endregion

		#region DockManager

		public static readonly DependencyProperty DockManagerProperty = DependencyProperty.Register("DockManager", typeof(Xceed.Wpf.AvalonDock.DockingManager), typeof(ModelsTreeView), new FrameworkPropertyMetadata(null, DockManagerChanged, CoerceDockManager));

		/// <summary>
		/// Every method that opens a document dereferences DockManager.Layout without a null check,
		/// so this must be set before the user can open, create or edit anything.
		/// </summary>
		public Xceed.Wpf.AvalonDock.DockingManager DockManager
		{
			get { return (Xceed.Wpf.AvalonDock.DockingManager)GetValue(DockManagerProperty); }
			set { SetValue(DockManagerProperty, value); }
		}

		public static void DockManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ModelsTreeView oModelsTreeView = d as ModelsTreeView;

			if( oModelsTreeView != null )
			{
				var oAux = oModelsTreeView.DockManager;
			}
		}

		public static Object CoerceDockManager(DependencyObject d, Object baseValue)
		{
			return baseValue;
		}

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Raises a change only when the assigned value differs, so selecting the same model info
		/// twice sends no second notification.
		/// </summary>
		public ModelInfo SelectedModelInfo
		{
			get { return _oSelectedModelInfo; }
			set
			{
				if (_oSelectedModelInfo != value)
				{
					_oSelectedModelInfo = value;
					SetChanged("SelectedModelInfo");
				}
			}
		}
		ModelInfo _oSelectedModelInfo;


		/// <summary>
		/// Holds the record behind the selected child node; it is null while a model-info node
		/// itself is selected. Basic-view open, edit and delete do nothing while it is null.
		/// </summary>
		public ICloneable SelectedModel
		{
			get { return _oSelectedModel; }
			set
			{
				if (_oSelectedModel != value)
				{
					_oSelectedModel = value;
					SetChanged("SelectedModel");
				}
			}
		}
		ICloneable _oSelectedModel;

		/// <summary>
		/// Read-only from outside; only SetSelectedTreeItem assigns the backing field. The keyboard
		/// handler uses it as the target of its shortcuts.
		/// </summary>
		public TreeViewItem SelectedTreeViewItem
		{
			get { return _oSelectedTreeViewItem; }
		}
		TreeViewItem _oSelectedTreeViewItem;

		/// <summary>
		/// Advanced opens a grid of all records for the selected model info; Basic opens a field
		/// view of the selected record and is the only mode that allows edit and delete.
		/// </summary>
		public Helpers.EnumViewType ViewType
		{
			get { return _eViewType; }
			set
			{
				if (_eViewType != value)
				{
					_eViewType = value;
					SetChanged("ViewType");
				}
			}
		}
		Helpers.EnumViewType _eViewType = Helpers.EnumViewType.Advanced;

		public int FilterSelectedModelInfoIndex
		{
			get { return _oFilterSelectedModelInfoIndex; }
			set
			{
				if (_oFilterSelectedModelInfoIndex != value)
				{
					_oFilterSelectedModelInfoIndex = value;
					SetChanged("FilterSelectedModelInfoIndex");
				}
			}
		}
		int _oFilterSelectedModelInfoIndex = -1;

		#endregion

		#region Constructor

		public ModelsTreeView()
		{
			InitializeComponent();
		}
		#endregion

		#region Methods

		#region ISpecializedNotifyPropertyChanged

		/// <summary>
		/// Custom accessors keep duplicates out: add registers a handler only when an equal
		/// delegate is not already in the invocation list.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				if (IsNotPropertyChangedHandlerRegistered(value))
				{
					this._ePropertyChanged += value;
				}
			}
			remove
			{
				if (this._ePropertyChanged != null)
					this._ePropertyChanged -= value;
			}
		}
		private System.ComponentModel.PropertyChangedEventHandler _ePropertyChanged;

		/// <summary>
		/// While this is true, SetChanged returns at once and no property notifications are raised.
		/// </summary>
		protected bool _bSupressChangedEvent;
		public bool SupressChangedEvent
		{
			get { return _bSupressChangedEvent; }
		}

		/// <summary>
		/// Every property setter and the ValidModelInfos callback route through here, so
		/// suppression and the handler list apply to all of them alike.
		/// </summary>
		public void SetChanged(string propertyName)
		{
			if (_bSupressChangedEvent) return;
			if (_ePropertyChanged != null)
			{
				_ePropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
		{
			this.PropertyChanged += handler;
		}

		public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
		{
			this.PropertyChanged -= handler;
		}

		/// <summary>
		/// Delegate equality compares target and method, so a second subscription of the same
		/// instance method is treated as already registered. A multicast handler is compared whole
		/// against single entries and so never matches.
		/// </summary>
		public bool IsNotPropertyChangedHandlerRegistered(System.ComponentModel.PropertyChangedEventHandler handler)
		{
			if (_ePropertyChanged != null)
			{
				foreach (var del in _ePropertyChanged.GetInvocationList())
				{
					if (del == handler)
					{
						return false;
					}
				}
			}

			return true;
		}

		#endregion

		#region MouseClick

		/// <summary>
		/// Expanding a model-info node also selects it. Setting IsSelected raises the Selected
		/// event first, which populates that node's items, and only then does SetSelectedTreeItem
		/// update the selection properties. Nodes bound to anything else are ignored here.
		/// </summary>
		private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
		{
			object oOriginalSource = e.OriginalSource;

			if (oOriginalSource is TreeViewItem && ((TreeViewItem)oOriginalSource).DataContext is TreeViewModelInfo)
			{
				((TreeViewItem)oOriginalSource).IsSelected = true;
				SetSelectedTreeItem(oOriginalSource);
			}
		}

		/// <summary>
		/// Mirrors the expand handler, so collapsing a model-info node selects it as well.
		/// </summary>
		private void TreeViewItem_Collapsed(object sender, RoutedEventArgs e)
		{
			object oOriginalSource = e.OriginalSource;

			if (oOriginalSource is TreeViewItem && ((TreeViewItem)oOriginalSource).DataContext is TreeViewModelInfo)
			{
				((TreeViewItem)oOriginalSource).IsSelected = true;
				SetSelectedTreeItem(oOriginalSource);
			}
		}

		/// <summary>
		/// Runs for every selected element whose data context is a TreeViewModelInfo and asks its
		/// ModelInfo to populate its items. It does not touch the selection properties.
		/// </summary>
		private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
		{
			object oOriginalSource = e.OriginalSource;

			if (oOriginalSource is FrameworkElement && ((FrameworkElement)oOriginalSource).DataContext is TreeViewModelInfo)
			{
				((TreeViewModelInfo)((FrameworkElement)oOriginalSource).DataContext).ModelInfo.PopulateItems();
			}
		}

		/// <summary>
		/// The sender may be a TreeViewItem or an element inside an item's header, so the stored
		/// item is either the sender itself or its nearest TreeViewItem ancestor.
		/// </summary>
		private void SetSelectedTreeItem(Object sender)
		{
			if (sender is TreeViewItem)
				_oSelectedTreeViewItem = (sender as TreeViewItem);
			else
				_oSelectedTreeViewItem = Solribex.Desktop.Controls.Helpers.VisualHelpers.FindParent<TreeViewItem>(sender as System.Windows.Media.Visual);

			// Only a FrameworkElement has a DataContext. For any other sender, the stored item may
			// change while SelectedModelInfo and SelectedModel keep their previous values.
			if (sender is FrameworkElement)
			{
				var oTreeViewItem = Controls.Helpers.VisualHelpers.FindParent<TreeViewItem>(sender as FrameworkElement);

				if (oTreeViewItem != null && oTreeViewItem.DataContext is TreeViewModelInfo)
				{
					if (!oTreeViewItem.IsSelected)
					{
						oTreeViewItem.IsSelected = true;
					}
				}

				// A null data context leaves both selection properties as they were.
				var oDataContext = ((FrameworkElement)sender).DataContext;

				if (oDataContext != null)
				{
					// A model-info node selects its ModelInfo and clears the record, so Basic-mode
					// actions stay disabled until a record node is chosen.
					if (oDataContext is TreeViewModelInfo)
					{
						SelectedModelInfo = ((TreeViewModelInfo)oDataContext).ModelInfo;
						SelectedModel = null;
					}
					else
					{
						// A record node has to be traced up to its owning model-info node. For
						// example, clicking a record under a "Customers" node walks up to that
						// node, making SelectedModelInfo the Customers info and SelectedModel that
						// record.
						while (oTreeViewItem != null && !(oTreeViewItem.DataContext is TreeViewModelInfo))
						{
							oTreeViewItem = Controls.Helpers.VisualHelpers.FindParent<TreeViewItem>(oTreeViewItem);
						}

						if (oTreeViewItem != null && oTreeViewItem.DataContext is TreeViewModelInfo)
						{
							SelectedModelInfo = ((TreeViewModelInfo)oTreeViewItem.DataContext).ModelInfo;
							// This cast assumes that any data context which is not a
							// TreeViewModelInfo is a TreeViewModel; any other type throws here.
							SelectedModel = ((TreeViewModel)oDataContext).Model;
						}
						else
						{
							// No owning model-info node was found, so both selections are cleared.
							SelectedModelInfo = null;
							SelectedModel = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// A single click only updates the selection. By the time the second click of a double
		/// click arrives, the first click has already run SetSelectedTreeItem, so the selection
		/// reflects the clicked item.
		/// </summary>
		private void SelectedItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is FrameworkElement)
			{
				if (e.ClickCount < 2)
				{
					SetSelectedTreeItem(sender);
				}
				else
				{
					// Documents always go into the first LayoutDocumentPane found in the layout;
					// if the layout has none, the double click opens nothing.
					var oLayoutDocumentPane = DockManager.Layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();

					if (oLayoutDocumentPane != null)
					{
						LayoutDocument oNewLayoutDocument = null;

						// In Advanced mode, the content is the grid view for the whole model info,
						// so no record has to be selected.
						if (_eViewType == Helpers.EnumViewType.Advanced)
						{
							oNewLayoutDocument = new LayoutDocument();

							if (SelectedModelInfo != null)
							{
								oNewLayoutDocument.Content = CreateAdvancedDocumentContent(SelectedModelInfo);

								// The grid's details, edit and insert actions are wired back to
								// OnGenericGridViewModelActionExecuted, so those actions open
								// field views in the same pane.
								if (oNewLayoutDocument.Content is IGenericSelectorViewModel)
								{
									((IGenericSelectorViewModel)oNewLayoutDocument.Content).RegisterOnGenericGridViewModelDetails(OnGenericGridViewModelActionExecuted);
									((IGenericSelectorViewModel)oNewLayoutDocument.Content).RegisterOnGenericGridViewModelEdit(OnGenericGridViewModelActionExecuted);
									((IGenericSelectorViewModel)oNewLayoutDocument.Content).RegisterOnGenericGridViewModelInsert(OnGenericGridViewModelActionExecuted);
								}

								// The title prefers the localized display name from the view
								// model's display attribute and falls back to the raw ModelName.
								// The advanced and basic open paths below use this same choice.
								if (oNewLayoutDocument.Content is IBaseViewModel && ((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute != null)
								{
									oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_AdvancedView, Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName(((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute));
								}
								else
								{
									oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_AdvancedView, SelectedModelInfo.ModelName);
								}
							}
						}
						else if (_eViewType == Helpers.EnumViewType.Basic)
						{
							// In Basic mode, a document opens only when a record is selected; on a
							// model-info node a double click does nothing.
							if (SelectedModel != null)
							{
								oNewLayoutDocument = new LayoutDocument();
								oNewLayoutDocument.Content = CreateBasicDocumentContent(SelectedModelInfo, SelectedModel);
								
								if (oNewLayoutDocument.Content is IBaseViewModel && ((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute != null)
								{
									oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_BasicView, Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName(((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute));
								}
								else
								{
									oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_BasicView, SelectedModelInfo.ModelName);
								}

								// When the shown record is removed, the field view calls back so
								// the document can be closed.
								if (oNewLayoutDocument.Content is IGenericFieldViewModel)
								{
									((IGenericFieldViewModel)oNewLayoutDocument.Content).RegisterOnSelectedModelRemoved(ModelsTreeView_CancelEditOrSelectedModelRemovedEvent);
								}
							}
						}

						// The new document is added to the pane and then made active, so it comes
						// to the front.
						if (oNewLayoutDocument != null)
						{
							oLayoutDocumentPane.Children.Add(oNewLayoutDocument);
							DockManager.ActiveContent = oNewLayoutDocument;
						}
					}
				}
			}
		}

		/// <summary>
		/// Every shortcut acts on the stored TreeViewItem, which is passed as the sender so that
		/// the handlers' FrameworkElement checks succeed. Nothing happens until a click, expand or
		/// context menu has stored an item.
		/// </summary>
		private void SelectedItem_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (_oSelectedTreeViewItem != null)
			{
				// Return is tested before the Ctrl combinations, so Ctrl+Return also opens. Delete
				// and Ctrl+D delete, and Ctrl+E edits, only in Basic mode.
				if (e.Key == Key.Return)
				{
					Open_Click(_oSelectedTreeViewItem, e);
				}
				else if (e.Key == Key.Delete && _eViewType == Helpers.EnumViewType.Basic)
				{
					Delete_Click(_oSelectedTreeViewItem, e);
				}
				else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
				{
					if (e.Key == Key.O)
					{
						Open_Click(_oSelectedTreeViewItem, e);
					}
					else if (e.Key == Key.D && _eViewType == Helpers.EnumViewType.Basic)
					{
						Delete_Click(_oSelectedTreeViewItem, e);
					}
					else if( e.Key == Key.E && _eViewType == Helpers.EnumViewType.Basic)
					{
						Edit_Click(_oSelectedTreeViewItem, e);
					}
				}
			}
		}

		/// <summary>
		/// Updates the selection before the menu appears, so its commands act on the item that was
		/// right-clicked. Marking the event handled stops the default opening, and the menu is then
		/// opened by hand.
		/// </summary>
		private void TreeItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			SetSelectedTreeItem(sender);
			e.Handled = true;

			if (sender is FrameworkElement && ((FrameworkElement)sender).ContextMenu != null)
			{
				((FrameworkElement)sender).ContextMenu.IsOpen = true;
			}
		}

		/// <summary>
		/// Requires SelectedModelInfo to be set, because its ModelType is read without a null
		/// check. ViewType is not checked, so New works in both modes.
		/// </summary>
		private void New_Click(object sender, RoutedEventArgs e)
		{
			var oLayoutDocumentPane = DockManager.Layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();

			if (oLayoutDocumentPane != null)
			{
				LayoutDocument oNewLayoutDocument = new LayoutDocument();
				// Activator.CreateInstance(Type) needs a public parameterless constructor on the
				// model type, and throws if there is none. The new instance is opened with isNew
				// and isEdit both set to true.
				oNewLayoutDocument.Content = CreateBasicDocumentContent(SelectedModelInfo, Activator.CreateInstance(SelectedModelInfo.ModelType), true, true);

				if (oNewLayoutDocument.Content is IBaseViewModel && ((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute != null)
				{
					oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_BasicView_New, Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName(((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute));
				}
				else
				{
					oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_BasicView_New, SelectedModelInfo.ModelName);
				}

				// Cancelling or confirming the edit closes the document through the shared close
				// handler.
				if (oNewLayoutDocument.Content is IEditableViewModel)
				{
					((IEditableViewModel)oNewLayoutDocument.Content).RegisterOnCancelOrConfirmEditModel(ModelsTreeView_CancelEditOrSelectedModelRemovedEvent);
				}

				oLayoutDocumentPane.Children.Add(oNewLayoutDocument);
				DockManager.ActiveContent = oNewLayoutDocument;
			}
		}

		/// <summary>
		/// Follows the same steps as the double-click branch of
		/// SelectedItem_PreviewMouseLeftButtonDown; it is used by the context menu and by the
		/// Return and Ctrl+O keys.
		/// </summary>
		private void Open_Click(object sender, RoutedEventArgs e)
		{
			if (sender is FrameworkElement)
			{
				var oLayoutDocumentPane = DockManager.Layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();

				if (oLayoutDocumentPane != null)
				{
					LayoutDocument oNewLayoutDocument = null;

					if (_eViewType == Helpers.EnumViewType.Advanced)
					{
						oNewLayoutDocument = new LayoutDocument();

						if (SelectedModelInfo != null)
						{
							oNewLayoutDocument.Content = CreateAdvancedDocumentContent(SelectedModelInfo);

							if (oNewLayoutDocument.Content is IGenericSelectorViewModel)
							{
								((IGenericSelectorViewModel)oNewLayoutDocument.Content).RegisterOnGenericGridViewModelDetails(OnGenericGridViewModelActionExecuted);
								((IGenericSelectorViewModel)oNewLayoutDocument.Content).RegisterOnGenericGridViewModelEdit(OnGenericGridViewModelActionExecuted);
								((IGenericSelectorViewModel)oNewLayoutDocument.Content).RegisterOnGenericGridViewModelInsert(OnGenericGridViewModelActionExecuted);
							}

							if (oNewLayoutDocument.Content is IBaseViewModel && ((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute != null)
							{
								oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_AdvancedView, Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName(((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute));
							}
							else
							{
								oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_AdvancedView, SelectedModelInfo.ModelName);
							}
						}
					}
					else if (_eViewType == Helpers.EnumViewType.Basic)
					{
						if (SelectedModel != null)
						{
							oNewLayoutDocument = new LayoutDocument();
							oNewLayoutDocument.Content = CreateBasicDocumentContent(SelectedModelInfo, SelectedModel);

							if (oNewLayoutDocument.Content is IBaseViewModel && ((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute != null)
							{
								oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_BasicView, Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName(((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute));
							}
							else
							{
								oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_BasicView, SelectedModelInfo.ModelName);
							}

							if (oNewLayoutDocument.Content is IGenericFieldViewModel)
							{
								((IGenericFieldViewModel)oNewLayoutDocument.Content).RegisterOnSelectedModelRemoved(ModelsTreeView_CancelEditOrSelectedModelRemovedEvent);
							}
						}
					}

					if (oNewLayoutDocument != null)
					{
						oLayoutDocumentPane.Children.Add(oNewLayoutDocument);
						DockManager.ActiveContent = oNewLayoutDocument;
					}
				}
			}
		}

		/// <summary>
		/// Basic mode only. The selected record opens with isNew false and isEdit true, so the
		/// field view starts in edit mode.
		/// </summary>
		private void Edit_Click(object sender, RoutedEventArgs e)
		{
			if (_eViewType == Helpers.EnumViewType.Basic)
			{
				if (sender is FrameworkElement)
				{
					var oLayoutDocumentPane = DockManager.Layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();

					if (oLayoutDocumentPane != null)
					{
						LayoutDocument oNewLayoutDocument = null;

						if (SelectedModel != null)
						{
							oNewLayoutDocument = new LayoutDocument();
							oNewLayoutDocument.Content = CreateBasicDocumentContent(SelectedModelInfo, SelectedModel, false, true);

							if (oNewLayoutDocument.Content is IBaseViewModel && ((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute != null)
							{
								oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_BasicView, Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName(((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute));
							}
							else
							{
								oNewLayoutDocument.Title = String.Format(StringTable.DocumentTitle_BasicView, SelectedModelInfo.ModelName);
							}

							if (oNewLayoutDocument.Content is IGenericFieldViewModel)
							{
								((IGenericFieldViewModel)oNewLayoutDocument.Content).RegisterOnSelectedModelRemoved(ModelsTreeView_CancelEditOrSelectedModelRemovedEvent);
							}
						}

						if (oNewLayoutDocument != null)
						{
							oLayoutDocumentPane.Children.Add(oNewLayoutDocument);
							DockManager.ActiveContent = oNewLayoutDocument;
						}
					}
				}
			}
		}

		/// <summary>
		/// Basic mode only, and both a model info and a record must be selected. The user must
		/// answer Yes in the confirmation box before anything is removed.
		/// </summary>
		private void Delete_Click(object sender, RoutedEventArgs e)
		{
			if (_eViewType == Helpers.EnumViewType.Basic)
			{
				if (sender is FrameworkElement)
				{
					if (SelectedModelInfo != null && SelectedModel != null)
					{
						if (System.Windows.MessageBox.Show(StringTable.ModelsTreeView_MessageBox_Text, StringTable.ModelsTreeView_MessageBox_Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
						{
							// The record is deleted through its ModelInfo before it is removed
							// from the list, so if the delete throws, the list stays unchanged.
							SelectedModelInfo.Delete(SelectedModel);
							SelectedModelInfo.RemoveItemFromList(SelectedModel);
							// Clearing the record means a later open, edit or delete does nothing
							// until another record is selected.
							SelectedModel = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Receives the details, edit and insert actions from grid documents; any other action type
		/// is ignored. Unlike the tree handlers, it uses the model info and record passed by the
		/// grid, not the current tree selection.
		/// </summary>
		public void OnGenericGridViewModelActionExecuted(ModelInfo selectedModelInfo, Object selectedModel, EnumViewModelActionType gridViewAcion)
		{
			if (gridViewAcion == EnumViewModelActionType.View || gridViewAcion == EnumViewModelActionType.Edit || gridViewAcion == EnumViewModelActionType.Insert)
			{
				var oLayoutDocumentPane = DockManager.Layout.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();

				if (oLayoutDocumentPane != null)
				{
					LayoutDocument oNewLayoutDocument = new LayoutDocument();
					// The flags come from the action: Insert gives isNew and isEdit true, Edit
					// gives only isEdit true, and View gives both false. Insert also selects the
					// "new" title format.
					oNewLayoutDocument.Content = CreateBasicDocumentContent(selectedModelInfo, selectedModel, gridViewAcion == EnumViewModelActionType.Insert, (gridViewAcion == EnumViewModelActionType.Insert || gridViewAcion == EnumViewModelActionType.Edit));

					if (oNewLayoutDocument.Content is IBaseViewModel && ((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute != null)
					{
						oNewLayoutDocument.Title = String.Format(gridViewAcion == EnumViewModelActionType.Insert ? StringTable.DocumentTitle_BasicView_New : StringTable.DocumentTitle_BasicView, Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName(((IBaseViewModel)oNewLayoutDocument.Content).ModelDisplayAttribute));
					}
					else
					{
						oNewLayoutDocument.Title = String.Format(gridViewAcion == EnumViewModelActionType.Insert ? StringTable.DocumentTitle_BasicView_New : StringTable.DocumentTitle_BasicView, selectedModelInfo.ModelName);
					}

					if (oNewLayoutDocument.Content is IEditableViewModel)
					{
						((IEditableViewModel)oNewLayoutDocument.Content).RegisterOnCancelOrConfirmEditModel(ModelsTreeView_CancelEditOrSelectedModelRemovedEvent);
					}

					if (oNewLayoutDocument.Content is IGenericFieldViewModel)
					{
						// The removed-record callback is wired only for View and Edit, because an
						// inserted record is not yet in the list.
						if (gridViewAcion == EnumViewModelActionType.View || gridViewAcion == EnumViewModelActionType.Edit)
						{
							((IGenericFieldViewModel)oNewLayoutDocument.Content).RegisterOnSelectedModelRemoved(ModelsTreeView_CancelEditOrSelectedModelRemovedEvent);

							if (gridViewAcion == EnumViewModelActionType.View)
							{
								// This cast assumes that the field view model also implements
								// IEditableViewModel. In View mode, the editable model's buttons
								// are hidden, so the document is read-only.
								if (((IEditableViewModel)((IGenericFieldViewModel)oNewLayoutDocument.Content)).EditableModel != null)
								{
									((IEditableViewModel)((IGenericFieldViewModel)oNewLayoutDocument.Content)).EditableModel.HideButtons();
								}
							}
						}
					}

					if (oNewLayoutDocument != null)
					{
						oLayoutDocumentPane.Children.Add(oNewLayoutDocument);
						DockManager.ActiveContent = oNewLayoutDocument;
					}
				}
			}
		}

		/// <summary>
		/// Shared close handler for the cancel, confirm and record-removed callbacks.
		/// </summary>
		void ModelsTreeView_CancelEditOrSelectedModelRemovedEvent(Object sender)
		{
			if (sender is IEditableViewModel)
			{
				// An editable view model is treated as a UserControl, and its Tag is what gets
				// passed on as the content to close; any other sender is passed as received.
				sender = ((UserControl)sender).Tag;
			}

			DockManager.CloseActiveContent(sender);
		}

		public UserControl CreateAdvancedDocumentContent(ModelInfo oModelInfo)
		{
			// The view is looked up by name in this class's namespace, for example
			// Solribex.Desktop.View.GridView. The name has no assembly qualifier, so Type.GetType
			// searches only the calling assembly and mscorlib.
			String sType = String.Format("{0}.GridView", this.GetType().Namespace);
			Type oTypeOfView = Type.GetType(sType);

			// When the type cannot be found, an error box names the searched type and null is
			// returned. The callers then add a document with no content.
			if (oTypeOfView == null)
			{
				MessageBox.Show(String.Format(StringTable.TypeNotFoundMessage_Caption, sType), StringTable.TypeNotFoundMessage_Title, MessageBoxButton.OK, MessageBoxImage.Error);
				return null;
			}

			// GridView needs a public constructor that takes a ModelInfo. If the created object is
			// not a UserControl, the as cast yields null.
			return (Activator.CreateInstance(oTypeOfView, oModelInfo) as UserControl);
		}

		/// <summary>
		/// Looks up FieldView the same way the grid view is looked up, with the same search scope,
		/// and shows the same error and returns null when the type is missing.
		/// </summary>
		public UserControl CreateBasicDocumentContent(ModelInfo oModelInfo, Object selectedModel, Boolean isNew = false, Boolean isEdit = false)
		{
			String sType = String.Format("{0}.FieldView", this.GetType().Namespace);
			Type oTypeOfView = Type.GetType(sType);

			if (oTypeOfView == null)
			{
				MessageBox.Show(String.Format(StringTable.TypeNotFoundMessage_Caption, sType), StringTable.TypeNotFoundMessage_Title, MessageBoxButton.OK, MessageBoxImage.Error);
				return null;
			}

			// FieldView must have a public constructor whose parameters match (ModelInfo, object,
			// bool, bool); the two flags choose between new, edit and read-only display.
			return (Activator.CreateInstance(oTypeOfView, oModelInfo, selectedModel, isNew, isEdit) as UserControl);
		}
		#endregion

		#endregion
	}
}
