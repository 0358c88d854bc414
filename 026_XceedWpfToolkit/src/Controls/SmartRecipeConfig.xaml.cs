/*
 * Edits a bound list of smart items, each with an anchored value and anchor slots shown in a data
 * grid inside its list entry. The constructor registers RecipeView callbacks so the editor can
 * select, highlight and refresh entries here. Button handlers change the selected item or raise
 * Events calls. They then find that item's data grid through its generated list box container,
 * refresh it and recompute which anchor buttons are enabled. Edits that rewrite anchors sit
 * between begin and end property-changed notifications.
 */
using Editors.Controls;
using Kernel;
using Kernel.Messages;
using RecipeEditor;
using RecipeEditor.Objects;
using RecipeEditor.Objects.Properties;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.Utils;

namespace Xceed.Wpf.Toolkit.Controls
{
	public partial class SmartRecipeConfig : UserControl
	{
		/// <summary>
		/// Registered under the name "SmartConfiguration" with default metadata, so the collection
		/// is null until a binding or caller sets it.
		/// </summary>
		public static readonly DependencyProperty SmartConfigProperty =
			DependencyProperty.Register("SmartConfiguration",
				typeof(PHIObservableCollectionWpf<SmartItem>), typeof(SmartRecipeConfig),
				new FrameworkPropertyMetadata());

		/// <summary>
		/// Set on unload so that the next Loaded re-registers the highlight callback exactly once.
		/// </summary>
		private bool highlightUnregistered;

		#region Constructors
		public SmartRecipeConfig()
		{

			InitializeComponent();

			RecipeView.RegisterSelectSmartItemEvent(SelectItem);
			RecipeView.RegisterHighlightSmartItemEvent(HighlightItem);
			RecipeView.RegisterUpdateRecipeDatagridEvent(UpdateDataGridFromEditor);

			// The Loaded and Unloaded pair keeps the highlight callback attached only while the
			// list is in the visual tree.
			lbItems.Loaded += Control_Loaded;
			lbItems.Unloaded += Control_Unloaded;
		}

		/// <summary>
		/// The editor line is used directly as a list index; -1 clears the selection.
		/// </summary>
		void SelectItem(int line)
		{
			lbItems.SelectedIndex = line;
		}
		#endregion

		#region Properties
		public PHIObservableCollectionWpf<SmartItem> SmartConfiguration
		{
			get { return (PHIObservableCollectionWpf<SmartItem>)GetValue(SmartConfigProperty); }
			set { SetValue(SmartConfigProperty, value); }
		}
		#endregion

		#region Button handlers
		private void btAnchorValue_Click(object sender, RoutedEventArgs e)
		{
			// Held as object because the event takes it by ref and may swap it, so the container
			// lookup below uses whatever reference comes back.
			object item = lbItems.SelectedItem as SmartItem;

			if (item == null)
				return;

			Events.RaiseSetAnchorValueEvent(ref item);

			// ContainerFromItem gives null when no container has been generated for the item, and
			// then the grid and buttons are left as they are.
			ListBoxItem oListBoxItem = (ListBoxItem)lbItems.ItemContainerGenerator
				.ContainerFromItem(item);

			if (oListBoxItem == null)
				return;

			DataGrid datagrid = WPFHelper.FindVisualChild<DataGrid>(oListBoxItem);

			if (datagrid != null)
				datagrid.Items.Refresh();

			UpdateAnchorButtons();
		}

		private void btAddItem_Click(object sender, RoutedEventArgs e)
		{
			SmartConfiguration.Add(new(true));
			// Selecting the new last entry fires lbItems_SelectionChanged, which marks it selected
			// and updates the buttons.
			lbItems.SelectedIndex = lbItems.Items.Count - 1;
		}

		private void btAddAnchor_Click(object sender, RoutedEventArgs e)
		{
			Button bt = sender as Button;

			int idx = -1;

			// Maps the clicked button to an anchor slot, e.g. btAddSecondAnchor gives 1; any other
			// name keeps -1.
			if (bt.Name == "btAddFisrtAnchor")
				idx = 0;
			else if (bt.Name == "btAddSecondAnchor")
				idx = 1;
			else if (bt.Name == "btAddThirdAnchor")
				idx = 2;

			object item = lbItems.SelectedItem as SmartItem;

			if (item == null)
				return;

			ListBoxItem oListBoxItem = (ListBoxItem)lbItems.ItemContainerGenerator
				.ContainerFromItem(item);

			if (oListBoxItem == null)
				return;

			DataGrid datagrid = WPFHelper.FindVisualChild<DataGrid>(oListBoxItem);

			if (datagrid != null)
			{
				// After the event fills slot idx, the grid row is selected only when that slot now
				// holds anchor text.
				Events.RaiseAnchorItemEvent(idx, ref item);

				datagrid.Items.Refresh();

				if (!string.IsNullOrEmpty(((datagrid.Items[idx] as AnchorItem)).Anchor))
					datagrid.SelectedIndex = idx;
			}

			UpdateAnchorButtons();
		}

		private void OnRemove(object sender, RoutedEventArgs e)
		{
			SmartItem item = lbItems.SelectedItem as SmartItem;

			if (item != null)
				SmartConfiguration.Remove(item);

			// If removal left nothing selected, selection falls back to the first entry.
			if (lbItems.SelectedIndex != -1)
				return;

			lbItems.SelectedIndex = 0;
		}

		#endregion

		// Update buttons state based on the selected item
		private void UpdateAnchorButtons()
		{
			// Enabling is a chain: with no selection everything is off, and with no anchored value
			// only the anchor-value button is on.
			SmartItem item = lbItems.SelectedItem as SmartItem;

			if (item == null)
			{
				btAddFisrtAnchor.IsEnabled = false;
				btAddSecondAnchor.IsEnabled = false;
				btAddThirdAnchor.IsEnabled = false;
				btAnchorValue.IsEnabled = false;
				return;
			}

			if (string.IsNullOrEmpty(item.ValueAnchored))
			{
				btAddFisrtAnchor.IsEnabled = false;
				btAddSecondAnchor.IsEnabled = false;
				btAddThirdAnchor.IsEnabled = false;
				btAnchorValue.IsEnabled = true;
				return;
			}

			// Once a value is anchored, the first slot is always available; each later slot opens
			// only when the slot before it has text, e.g. Anchors[0] filled and Anchors[1] empty
			// enables the first and second buttons but not the third.
			btAnchorValue.IsEnabled = true;
			btAddFisrtAnchor.IsEnabled = true;
			if (item.Anchors.Count <= 0 || item.Anchors[0] == null)
				btAddSecondAnchor.IsEnabled = false;
			else if (!string.IsNullOrEmpty(item.Anchors[0].Anchor))
				btAddSecondAnchor.IsEnabled = true;
			else
				btAddSecondAnchor.IsEnabled = false;

			if (item.Anchors.Count > 1 && item.Anchors[1] != null)
			{
				btAddThirdAnchor.IsEnabled = true;
				if (string.IsNullOrEmpty(item.Anchors[1].Anchor))
					btAddThirdAnchor.IsEnabled = false;
			}
			else
				btAddThirdAnchor.IsEnabled = false;
		}

		/// <summary>
		/// Mirrors grid selection into each AnchorItem's IsSel; only the first added and first
		/// removed item are handled.
		/// </summary>
		private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			AnchorItem item = null;
			if (e.AddedItems.Count > 0)
			{
				item = e.AddedItems[0] as AnchorItem;
				if (item != null)
					item.IsSel = true;
			}

			if (e.RemovedItems.Count > 0)
			{
				item = e.RemovedItems[0] as AnchorItem;
				if (item != null)
					item.IsSel = false;
			}
		}

		private void lbItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SmartItem item = null;
			if (e.AddedItems.Count > 0)
			{
				item = e.AddedItems[0] as SmartItem;
				if (item != null)
					item.IsSel = true;
			}

			if (e.RemovedItems.Count > 0)
			{
				item = e.RemovedItems[0] as SmartItem;
				if (item != null)
					item.IsSel = false;
			}

			UpdateAnchorButtons();
		}

		#region Remove data button handlers
		private void btRemove_Click(object sender, RoutedEventArgs e)
		{
			// The remove button lives inside a grid row, so the grid is found by walking up the
			// visual tree.
			DataGrid currdatagrid = WPFHelper.GetVisualParent<DataGrid>(sender as Visual);

			RemoveAnchor(currdatagrid);
		}
		#endregion Remove data button handlers

		private void btResetToken_Click(object sender, RoutedEventArgs e)
		{
			SmartItem item = lbItems.SelectedItem as SmartItem;

			if (item == null)
				return;

			if (string.IsNullOrEmpty(item.ValueAnchored))
				return;

			AnchorItem anchorItem;

			// Notify controller
			Events.RaiseBeginPropertiesChanged(true);

			item.ValueAnchored = "";

			item.Token = 0;
			item.Line = -1;

			foreach (AnchorItem anc in item.Anchors)
			{
				anchorItem = anc;
				anchorItem.Anchor = "";
				anchorItem.Line = 0;
				anchorItem.Token = 0;
			}

			// No return sits between the begin and end notifications, so each begin is matched by
			// an end.
			ListBoxItem oListBoxItem = (ListBoxItem)lbItems.ItemContainerGenerator
				.ContainerFromItem(item);

			if (oListBoxItem != null)
			{
				DataGrid datagrid = WPFHelper.FindVisualChild<DataGrid>(oListBoxItem);

				if (datagrid != null)
					datagrid.Items.Refresh();

				UpdateAnchorButtons();
			}

			// Notify controller
			Events.RaiseEndPropertiesChanged(true);
		}

		#region Handlers to update the selected SmartItem by the selected anchor
		private void datagridSmart_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Delete)
				return;

			RemoveAnchor(sender as DataGrid);
		}

		/// <summary>
		/// Removal compacts the slots: the chosen slot is cleared and every later slot moves up one
		/// place. For example, [A,B,C] with A removed becomes [B,C,empty].
		/// </summary>
		private void RemoveAnchor(DataGrid datagrid)
		{
			if (datagrid == null)
				return;

			AnchorItem selectedAnchor = datagrid.SelectedItem as AnchorItem;

			if (selectedAnchor == null)
				return;

			int selIdx = lbItems.SelectedIndex;

			if (selIdx < 0 || selIdx >= SmartConfiguration.Count)
				return;

			SmartItem selectedItem = SmartConfiguration[selIdx];

			int selectedAnchorIndex = selectedItem.Anchors.IndexOf(selectedAnchor);

			// An empty anchor has nothing to remove, so the collection and notifications are left
			// alone.
			if (selectedAnchor.IsEmpty())
				return;

			// The shifted list is built in a separate collection and assigned back as a whole
			// inside the notification bracket.
			PHIObservableCollectionWpf<AnchorItem> moveableItems = selectedItem.Anchors.Clone() as PHIObservableCollectionWpf<AnchorItem>;

			moveableItems[selectedAnchorIndex].Clear(true);

			for (int idx = selectedAnchorIndex; idx < moveableItems.Count - 1; ++idx)
			{
				moveableItems[idx].SetAnchorItemProps(moveableItems[idx + 1]);
				moveableItems[idx + 1].Clear(false);
			}

			Events.RaiseBeginPropertiesChanged(true);

			selectedItem.Anchors = moveableItems;

			selectedItem.SetNotificationChanges();

			// Notify controller
			Events.RaiseEndPropertiesChanged(true);

			datagrid.Items.Refresh();

			// Refreshing can drop the grid selection, so it falls back to the first row.
			if (datagrid.SelectedIndex == -1)
				datagrid.SelectedIndex = 0;

			UpdateAnchorButtons();
		}

		/// <summary>
		/// Gives each newly loaded anchor grid a selected row when none is set.
		/// </summary>
		private void datagrid_Loaded(object sender, RoutedEventArgs e)
		{
			DataGrid currdatagrid = sender as DataGrid;

			if (currdatagrid == null)
				return;

			if (currdatagrid.SelectedIndex != -1)
				return;

			currdatagrid.SelectedIndex = 0;
		}
		#endregion

		private void HighlightItem(EditorReference reference)
		{
			// An "UndoRedo" reference carries its list line directly. Any other reference selects
			// the first item whose Tag occurs in its info string, and -1 is kept when nothing
			// matches.
			int line = -1;

			if (reference.GetReferenceInfo() == "UndoRedo")
				line = ((RecipeEditorReference)reference).Line;
			else
			{
				for (int idx = 0; idx < lbItems.Items.Count; idx++)
				{
					SmartItem smartItem = lbItems.Items[idx] as SmartItem;

					if (smartItem != null && reference.GetReferenceInfo().Contains(smartItem.Tag))
					{
						line = idx;
						break;
					}
				}
			}

			lbItems.SelectedIndex = line;

			if (lbItems.SelectedIndex <= -1)
				return;

			// The item is scrolled into view before the container lookup so that its container
			// exists.
			lbItems.ScrollIntoView(lbItems.SelectedItem);

			ListBoxItem oListBoxItem = lbItems.ItemContainerGenerator.ContainerFromItem(lbItems.SelectedItem) as ListBoxItem;

			if (oListBoxItem == null)
				return;

			Expander expanderGr = WPFHelper.FindVisualChild<Expander>(oListBoxItem);

			if (expanderGr == null)
				return;

			expanderGr.Focus();

			expanderGr.IsExpanded = true;

			// The expander's content is taken from the presenter whose Content is a Grid, and the
			// tag picker is searched inside that grid.
			ContentPresenter presenter = WPFHelper.FindAllVisualChild<ContentPresenter>(expanderGr)
				.Find(oControl => oControl.Content is Grid);

			if (presenter == null)
				return;

			Grid contentGrid = presenter.Content as Grid;

			if (contentGrid == null)
				return;

			TagPicker pSmartParamsTxt = WPFHelper.FindVisualChild<TagPicker>(contentGrid);

			if (pSmartParamsTxt != null)
			{
				// If the first focus attempt fails, a layout pass is forced and focus is tried
				// once more.
				if (!pSmartParamsTxt.GetFocus())
				{
					pSmartParamsTxt.UpdateLayout();

					pSmartParamsTxt.GetFocus();
				}

				pSmartParamsTxt.SelectAllText();

				// When the picker's name tag differs from its text value, a one-shot handler
				// reselects the text after NameTag changes.
				if (pSmartParamsTxt.TPNameTag != pSmartParamsTxt.GetTextObj().Valor)
					pSmartParamsTxt.RegisterOnPropertyChanged(new PropertyChangedEventHandler(SmartParamsTxt_PropertyChanged));
			}
		}

		void SmartParamsTxt_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!(sender is TagPicker))
				return;

			if (e.PropertyName == "NameTag")
			{
				((TagPicker)sender).SelectAllText();

				((TagPicker)sender).UnregisterOnPropertyChanged(new PropertyChangedEventHandler(SmartParamsTxt_PropertyChanged));
			}
		}

		private void Control_Loaded(object sender, RoutedEventArgs e)
		{
			if (highlightUnregistered)
			{
				RecipeView.RegisterHighlightSmartItemEvent(HighlightItem);
				highlightUnregistered = false;
			}

			// A highlight that arrived while the control was unloaded is applied once here and
			// then cleared.
			if (Events.LateHighlight != null)
			{
				HighlightItem(Events.LateHighlight);
				Events.LateHighlight = null;
			}

			if (lbItems.Items == null)
				return;

			// An empty list raises no selection change, so the buttons are disabled directly.
			if (lbItems.Items.Count == 0)
			{
				btAnchorValue.IsEnabled = false;
				btAddFisrtAnchor.IsEnabled = false;
				btAddSecondAnchor.IsEnabled = false;
				btAddThirdAnchor.IsEnabled = false;
			}
		}

		private void Control_Unloaded(object sender, RoutedEventArgs e)
		{
			// Only the highlight callback is dropped; the select and refresh callbacks stay
			// registered.
			RecipeView.UnregisterHighlightSmartItemEvent(HighlightItem);
			highlightUnregistered = true;
		}

		#region icommand implementations
		private void UpdateDataGridFromEditor(int line)
		{
			SmartItem item = lbItems.SelectedItem as SmartItem;

			if (item == null)
				return;

			ListBoxItem oListBoxItem = lbItems.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;

			if (oListBoxItem == null)
				return;

			DataGrid datagrid = WPFHelper.FindVisualChild<DataGrid>(oListBoxItem);

			if (datagrid != null)
			{
				datagrid.Items.Refresh();

				if (datagrid.Items.Count > line && !string.IsNullOrEmpty((datagrid.Items[line] as AnchorItem).Anchor))
					datagrid.SelectedIndex = line;
			}

			UpdateAnchorButtons();
		}
		#endregion
	}
}
