// Stand-in: the grid types and dependency properties that Xceed.Wpf.DataGrid.Design's (068) attribute table names
// beyond what 029 calls (views and surfaces, panels, group-by and navigation parts, collection view sources,
// descriptions, converters), one-liners kept by hand (each name is one the table uses): each type with its base,
// each property registered under its name so that the designer can attach attributes to it. Plain: nothing here
// lays out or converts.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
  [Flags] public enum EditTriggers { None = 0, BeginEditCommand = 1, ClickOnCurrentCell = 2, SingleClick = 4, CellIsCurrent = 8, ActivationGesture = 16, RowIsCurrent = 32 }

  [Flags] public enum CellEditorDisplayConditions { None = 0, RowIsBeingEdited = 1, MouseOverCell = 2, MouseOverRow = 4, RowIsCurrent = 8, CellIsCurrent = 16, Always = 32 }

  public class FlagsEnumConverter<T> : EnumConverter { public FlagsEnumConverter() : base( typeof( T ) ) { } }

  public class ViewConverter : TypeConverter { }

  public partial class UnboundColumn : ColumnBase { }

  public partial class FlexibleRow : Row { }

  public partial class FlexibleCell : Cell { }

  public partial class RowSelector : ContentControl { }

  public partial class RowSelectorPane : Panel { }

  public partial class GroupLevelIndicatorPane : Panel { }

  public partial class GroupByItem : ContentControl { }

  public partial class HierarchicalGroupByItem : ContentControl { }

  public partial class HierarchicalGroupByControlNode : ItemsControl { }

  public partial class GroupNavigationControlItem : ContentControl { }

  public partial class StaircasePanel : Panel { }

  public partial class VirtualizingCardPanel : Panel { }

  public partial class VirtualizingStackPanel : Panel { }

  public partial class ColumnChooserControlBase : Control { }

  public partial class ColumnChooserContextMenu : ContextMenu { }

  public partial class DataGridCollectionViewSourceBase : CollectionViewSource { }

  public partial class DataGridCollectionViewSource : DataGridCollectionViewSourceBase { }

  public partial class DataGridVirtualizingCollectionViewSourceBase : DataGridCollectionViewSourceBase { }

  public partial class DataGridVirtualizingQueryableCollectionViewSource : DataGridVirtualizingCollectionViewSourceBase { }

  public partial class DataGridForeignKeyDescription : DependencyObject { }

  public partial class DataTableForeignKeyDescription : DataGridForeignKeyDescription { }

  public partial class DataGridGroupDescription : PropertyGroupDescription { }

  public partial class PropertyDetailDescription : DataGridDetailDescription { }

  public partial class DataRelationDetailDescription : DataGridDetailDescription { }

  public partial class GroupHeaderFooterItemTemplate : DataTemplate { }

  public struct GroupHeaderFooterItem { }

  public partial class LevelGroupConfigurationSelector : GroupConfigurationSelector { }

  public partial class LevelGroupConfigurationSelectorItem : DependencyObject { }

  public partial class FieldNameGroupConfigurationSelector : GroupConfigurationSelector { }

  public partial class FieldNameGroupConfigurationSelectorItem : DependencyObject { }

  public partial class KeyActivationGesture : DependencyObject { }

  public struct SelectionRange { }

  public struct SelectionCellRange { }

  partial class AutoFilterControl
  {
    /// <summary>
    /// Every property in this file is registered as object, with no default value or change
    /// callback, unlike the library's typed properties. Setting one only stores the value; nothing
    /// is laid out, coerced or validated.
    /// </summary>
    public static readonly DependencyProperty AutoFilterContextProperty = DependencyProperty.Register( "AutoFilterContext", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty AutoFilterFieldNameProperty = DependencyProperty.Register( "AutoFilterFieldName", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty AutoFilterIndexProperty = DependencyProperty.Register( "AutoFilterIndex", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty ClearAutoFilterTextProperty = DependencyProperty.Register( "ClearAutoFilterText", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty DistinctValueItemContainerStyleProperty = DependencyProperty.Register( "DistinctValueItemContainerStyle", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty DistinctValueItemContainerStyleSelectorProperty = DependencyProperty.Register( "DistinctValueItemContainerStyleSelector", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty DistinctValueItemTemplateProperty = DependencyProperty.Register( "DistinctValueItemTemplate", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty DistinctValueItemTemplateSelectorProperty = DependencyProperty.Register( "DistinctValueItemTemplateSelector", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty HasAutoFilterValuesProperty = DependencyProperty.Register( "HasAutoFilterValues", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty HasDistinctValuesProperty = DependencyProperty.Register( "HasDistinctValues", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty SelectAllAutoFilterTextProperty = DependencyProperty.Register( "SelectAllAutoFilterText", typeof( object ), typeof( AutoFilterControl ) );
  }

  partial class Cell
  {
    public static readonly DependencyProperty CellErrorStyleProperty = DependencyProperty.Register( "CellErrorStyle", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty CoercedContentTemplateProperty = DependencyProperty.Register( "CoercedContentTemplate", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty CurrentBackgroundProperty = DependencyProperty.Register( "CurrentBackground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty CurrentForegroundProperty = DependencyProperty.Register( "CurrentForeground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty InactiveSelectionBackgroundProperty = DependencyProperty.Register( "InactiveSelectionBackground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty InactiveSelectionForegroundProperty = DependencyProperty.Register( "InactiveSelectionForeground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsBeingEditedProperty = DependencyProperty.Register( "IsBeingEdited", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsCellFocusScopeProperty = DependencyProperty.Register( "IsCellFocusScope", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register( "IsCurrent", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register( "IsDirty", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register( "IsSelected", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsValidationErrorRestrictiveProperty = DependencyProperty.Register( "IsValidationErrorRestrictive", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty ParentForegroundProperty = DependencyProperty.Register( "ParentForeground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register( "SelectionBackground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register( "SelectionForeground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty ValidationErrorProperty = DependencyProperty.Register( "ValidationError", typeof( object ), typeof( Cell ) );
  }

  partial class ColumnBase
  {
    public static readonly DependencyProperty ActualWidthProperty = DependencyProperty.Register( "ActualWidth", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty AutoFilterControlStyleProperty = DependencyProperty.Register( "AutoFilterControlStyle", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CanBeCurrentWhenReadOnlyProperty = DependencyProperty.Register( "CanBeCurrentWhenReadOnly", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellContentStringFormatProperty = DependencyProperty.Register( "CellContentStringFormat", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellContentTemplateProperty = DependencyProperty.Register( "CellContentTemplate", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellContentTemplateSelectorProperty = DependencyProperty.Register( "CellContentTemplateSelector", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellEditorDisplayConditionsProperty = DependencyProperty.Register( "CellEditorDisplayConditions", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellErrorStyleProperty = DependencyProperty.Register( "CellErrorStyle", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellHorizontalContentAlignmentProperty = DependencyProperty.Register( "CellHorizontalContentAlignment", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellRecyclingGroupProperty = DependencyProperty.Register( "CellRecyclingGroup", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellVerticalContentAlignmentProperty = DependencyProperty.Register( "CellVerticalContentAlignment", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty DefaultCultureProperty = DependencyProperty.Register( "DefaultCulture", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty FilteringDistinctValuesProperty = DependencyProperty.Register( "FilteringDistinctValues", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupConfigurationProperty = DependencyProperty.Register( "GroupConfiguration", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupDescriptionProperty = DependencyProperty.Register( "GroupDescription", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupValueStringFormatProperty = DependencyProperty.Register( "GroupValueStringFormat", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupValueTemplateProperty = DependencyProperty.Register( "GroupValueTemplate", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupValueTemplateSelectorProperty = DependencyProperty.Register( "GroupValueTemplateSelector", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty HasFixedWidthProperty = DependencyProperty.Register( "HasFixedWidth", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty IsFirstVisibleProperty = DependencyProperty.Register( "IsFirstVisible", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty IsLastVisibleProperty = DependencyProperty.Register( "IsLastVisible", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register( "MaxWidth", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register( "MinWidth", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty OverrideReadOnlyForInsertionProperty = DependencyProperty.Register( "OverrideReadOnlyForInsertion", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty ShowInColumnChooserProperty = DependencyProperty.Register( "ShowInColumnChooser", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty SortDirectionCycleProperty = DependencyProperty.Register( "SortDirectionCycle", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty SortIndexProperty = DependencyProperty.Register( "SortIndex", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register( "TextTrimming", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register( "TextWrapping", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register( "TitleTemplate", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TitleTemplateSelectorProperty = DependencyProperty.Register( "TitleTemplateSelector", typeof( object ), typeof( ColumnBase ) );
  }

  partial class ColumnManagerCell
  {
    public static readonly DependencyProperty IsBeingDraggedProperty = DependencyProperty.Register( "IsBeingDragged", typeof( object ), typeof( ColumnManagerCell ) );
    public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register( "IsPressed", typeof( object ), typeof( ColumnManagerCell ) );
  }

  partial class ColumnManagerRow
  {
    public static readonly DependencyProperty AllowColumnReorderProperty = DependencyProperty.Register( "AllowColumnReorder", typeof( object ), typeof( ColumnManagerRow ) );
    public static readonly DependencyProperty AllowColumnResizeProperty = DependencyProperty.Register( "AllowColumnResize", typeof( object ), typeof( ColumnManagerRow ) );
    public static readonly DependencyProperty ColumnChooserColumnsProperty = DependencyProperty.Register( "ColumnChooserColumns", typeof( object ), typeof( ColumnManagerRow ) );
    public static readonly DependencyProperty ColumnChooserTemplateProperty = DependencyProperty.Register( "ColumnChooserTemplate", typeof( object ), typeof( ColumnManagerRow ) );
  }

  partial class DataGridControl
  {
    /// <summary>
    /// These registrations are not backed by the control's CLR properties here, unlike the library.
    /// ReadOnly, SelectedItem, AutoCreateColumns and the others in Core.cs store plain fields, so a
    /// value set through one of these properties is never seen by the CLR property of the same
    /// name, and the reverse.
    /// </summary>
    public static readonly DependencyProperty AllowDetailToggleProperty = DependencyProperty.Register( "AllowDetailToggle", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AllowDragProperty = DependencyProperty.Register( "AllowDrag", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AutoCreateColumnsProperty = DependencyProperty.Register( "AutoCreateColumns", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AutoCreateDetailConfigurationsProperty = DependencyProperty.Register( "AutoCreateDetailConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AutoCreateForeignKeyConfigurationsProperty = DependencyProperty.Register( "AutoCreateForeignKeyConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AutoRemoveColumnsAndDetailConfigurationsProperty = DependencyProperty.Register( "AutoRemoveColumnsAndDetailConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AutoScrollCurrentItemProperty = DependencyProperty.Register( "AutoScrollCurrentItem", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty CellEditorDisplayConditionsProperty = DependencyProperty.Register( "CellEditorDisplayConditions", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty CellErrorStyleProperty = DependencyProperty.Register( "CellErrorStyle", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register( "Columns", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ConnectionErrorProperty = DependencyProperty.Register( "ConnectionError", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ConnectionStateProperty = DependencyProperty.Register( "ConnectionState", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DefaultDetailConfigurationProperty = DependencyProperty.Register( "DefaultDetailConfiguration", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DefaultGroupConfigurationProperty = DependencyProperty.Register( "DefaultGroupConfiguration", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DeferInitialLayoutPassProperty = DependencyProperty.Register( "DeferInitialLayoutPass", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DetailConfigurationsProperty = DependencyProperty.Register( "DetailConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DragBehaviorProperty = DependencyProperty.Register( "DragBehavior", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty EditTriggersProperty = DependencyProperty.Register( "EditTriggers", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty GroupConfigurationSelectorProperty = DependencyProperty.Register( "GroupConfigurationSelector", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty GroupLevelDescriptionsProperty = DependencyProperty.Register( "GroupLevelDescriptions", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty HasExpandedDetailsProperty = DependencyProperty.Register( "HasExpandedDetails", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty HideSelectionProperty = DependencyProperty.Register( "HideSelection", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsBeingEditedProperty = DependencyProperty.Register( "IsBeingEdited", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsCopyCommandEnabledProperty = DependencyProperty.Register( "IsCopyCommandEnabled", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsDeleteCommandEnabledProperty = DependencyProperty.Register( "IsDeleteCommandEnabled", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsFixedFootersHostProperty = DependencyProperty.Register( "IsFixedFootersHost", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsFixedHeadersHostProperty = DependencyProperty.Register( "IsFixedHeadersHost", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsGroupSelectionEnabledProperty = DependencyProperty.Register( "IsGroupSelectionEnabled", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsRefreshCommandEnabledProperty = DependencyProperty.Register( "IsRefreshCommandEnabled", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ItemScrollingBehaviorProperty = DependencyProperty.Register( "ItemScrollingBehavior", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ItemsPrimaryAxisProperty = DependencyProperty.Register( "ItemsPrimaryAxis", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ItemsSourceNameTemplateProperty = DependencyProperty.Register( "ItemsSourceNameTemplate", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty MaxGroupLevelsProperty = DependencyProperty.Register( "MaxGroupLevels", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty MaxSortLevelsProperty = DependencyProperty.Register( "MaxSortLevels", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty MergedHeadersProperty = DependencyProperty.Register( "MergedHeaders", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty NavigationBehaviorProperty = DependencyProperty.Register( "NavigationBehavior", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty PagingBehaviorProperty = DependencyProperty.Register( "PagingBehavior", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty PrintViewProperty = DependencyProperty.Register( "PrintView", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedCellRangesProperty = DependencyProperty.Register( "SelectedCellRanges", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register( "SelectedIndex", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register( "SelectedItem", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedItemRangesProperty = DependencyProperty.Register( "SelectedItemRanges", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register( "SelectedItems", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectionUnitProperty = DependencyProperty.Register( "SelectionUnit", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty StatCellConfigurationsProperty = DependencyProperty.Register( "StatCellConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty StatContextProperty = DependencyProperty.Register( "StatContext", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SynchronizeCurrentProperty = DependencyProperty.Register( "SynchronizeCurrent", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SynchronizeSelectionWithCurrentProperty = DependencyProperty.Register( "SynchronizeSelectionWithCurrent", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty UpdateSourceTriggerProperty = DependencyProperty.Register( "UpdateSourceTrigger", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register( "VisibleColumns", typeof( object ), typeof( DataGridControl ) );
  }

  partial class DataGridVirtualizingPanel
  {
    public static readonly DependencyProperty ItemIndexProperty = DependencyProperty.Register( "ItemIndex", typeof( object ), typeof( DataGridVirtualizingPanel ) );
  }

  partial class DefaultDetailConfiguration
  {
    public static readonly DependencyProperty AllowDetailToggleProperty = DependencyProperty.Register( "AllowDetailToggle", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty DefaultGroupConfigurationProperty = DependencyProperty.Register( "DefaultGroupConfiguration", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty DetailIndicatorStyleProperty = DependencyProperty.Register( "DetailIndicatorStyle", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty FootersProperty = DependencyProperty.Register( "Footers", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty GroupConfigurationSelectorProperty = DependencyProperty.Register( "GroupConfigurationSelector", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register( "Headers", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty IsDeleteCommandEnabledProperty = DependencyProperty.Register( "IsDeleteCommandEnabled", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register( "ItemContainerStyleSelector", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty MaxGroupLevelsProperty = DependencyProperty.Register( "MaxGroupLevels", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty MaxSortLevelsProperty = DependencyProperty.Register( "MaxSortLevels", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty UseDefaultHeadersFootersProperty = DependencyProperty.Register( "UseDefaultHeadersFooters", typeof( object ), typeof( DefaultDetailConfiguration ) );
  }

  partial class DetailConfiguration
  {
    public static readonly DependencyProperty AllowDetailToggleProperty = DependencyProperty.Register( "AllowDetailToggle", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty AutoCreateColumnsProperty = DependencyProperty.Register( "AutoCreateColumns", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty AutoCreateDetailConfigurationsProperty = DependencyProperty.Register( "AutoCreateDetailConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty AutoCreateForeignKeyConfigurationsProperty = DependencyProperty.Register( "AutoCreateForeignKeyConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty AutoRemoveColumnsAndDetailConfigurationsProperty = DependencyProperty.Register( "AutoRemoveColumnsAndDetailConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register( "Columns", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty DefaultDetailConfigurationProperty = DependencyProperty.Register( "DefaultDetailConfiguration", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty DefaultGroupConfigurationProperty = DependencyProperty.Register( "DefaultGroupConfiguration", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty DetailConfigurationsProperty = DependencyProperty.Register( "DetailConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty DetailIndicatorStyleProperty = DependencyProperty.Register( "DetailIndicatorStyle", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty FootersProperty = DependencyProperty.Register( "Footers", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty GroupConfigurationSelectorProperty = DependencyProperty.Register( "GroupConfigurationSelector", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty GroupLevelDescriptionsProperty = DependencyProperty.Register( "GroupLevelDescriptions", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register( "Headers", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty IsDeleteCommandEnabledProperty = DependencyProperty.Register( "IsDeleteCommandEnabled", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register( "ItemContainerStyleSelector", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty MaxGroupLevelsProperty = DependencyProperty.Register( "MaxGroupLevels", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty MaxSortLevelsProperty = DependencyProperty.Register( "MaxSortLevels", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty MergedHeadersProperty = DependencyProperty.Register( "MergedHeaders", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty RelationNameProperty = DependencyProperty.Register( "RelationName", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty StatCellConfigurationsProperty = DependencyProperty.Register( "StatCellConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( "Title", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register( "TitleTemplate", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty UseDefaultHeadersFootersProperty = DependencyProperty.Register( "UseDefaultHeadersFooters", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register( "VisibleColumns", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register( "Visible", typeof( object ), typeof( DetailConfiguration ) );
  }

  partial class FilterRow
  {
    public static readonly DependencyProperty ApplyFilterDelayProperty = DependencyProperty.Register( "ApplyFilterDelay", typeof( object ), typeof( FilterRow ) );
  }

  partial class ForeignKeyConfiguration
  {
    public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register( "DisplayMemberPath", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ForeignKeyConverterProperty = DependencyProperty.Register( "ForeignKeyConverter", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ForeignKeyValueConverterCultureProperty = DependencyProperty.Register( "ForeignKeyValueConverterCulture", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ForeignKeyValueConverterParameterProperty = DependencyProperty.Register( "ForeignKeyValueConverterParameter", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ForeignKeyValueConverterProperty = DependencyProperty.Register( "ForeignKeyValueConverter", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register( "ItemContainerStyleSelector", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register( "ItemsSource", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty UseDefaultFilterCriterionProperty = DependencyProperty.Register( "UseDefaultFilterCriterion", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty UseDisplayedValueWhenExportingProperty = DependencyProperty.Register( "UseDisplayedValueWhenExporting", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register( "ValuePath", typeof( object ), typeof( ForeignKeyConfiguration ) );
  }

  partial class GroupByControl
  {
    public static readonly DependencyProperty AllowGroupingModificationProperty = DependencyProperty.Register( "AllowGroupingModification", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register( "AllowSort", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty ConnectionLineAlignmentProperty = DependencyProperty.Register( "ConnectionLineAlignment", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty ConnectionLineOffsetProperty = DependencyProperty.Register( "ConnectionLineOffset", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty ConnectionLinePenProperty = DependencyProperty.Register( "ConnectionLinePen", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty NoGroupContentProperty = DependencyProperty.Register( "NoGroupContent", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty StairHeightProperty = DependencyProperty.Register( "StairHeight", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty StairSpacingProperty = DependencyProperty.Register( "StairSpacing", typeof( object ), typeof( GroupByControl ) );
  }

  partial class GroupConfiguration
  {
    public static readonly DependencyProperty FootersProperty = DependencyProperty.Register( "Footers", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty GroupLevelIndicatorStyleProperty = DependencyProperty.Register( "GroupLevelIndicatorStyle", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register( "Headers", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty InitiallyExpandedProperty = DependencyProperty.Register( "InitiallyExpanded", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register( "ItemContainerStyleSelector", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty UseDefaultHeadersFootersProperty = DependencyProperty.Register( "UseDefaultHeadersFooters", typeof( object ), typeof( GroupConfiguration ) );
  }

  partial class GroupHeaderControl
  {
    public static readonly DependencyProperty InactiveSelectionBackgroundProperty = DependencyProperty.Register( "InactiveSelectionBackground", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty InactiveSelectionForegroundProperty = DependencyProperty.Register( "InactiveSelectionForeground", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register( "SelectionBackground", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty SelectionBehaviorProperty = DependencyProperty.Register( "SelectionBehavior", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register( "SelectionForeground", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty SelectionStateProperty = DependencyProperty.Register( "SelectionState", typeof( object ), typeof( GroupHeaderControl ) );
  }

  partial class GroupNavigationControl
  {
    public static readonly DependencyProperty GroupProperty = DependencyProperty.Register( "Group", typeof( object ), typeof( GroupNavigationControl ) );
    public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register( "IsDropDownOpen", typeof( object ), typeof( GroupNavigationControl ) );
    public static readonly DependencyProperty MainItemTemplateProperty = DependencyProperty.Register( "MainItemTemplate", typeof( object ), typeof( GroupNavigationControl ) );
    public static readonly DependencyProperty MainItemTemplateSelectorProperty = DependencyProperty.Register( "MainItemTemplateSelector", typeof( object ), typeof( GroupNavigationControl ) );
    public static readonly DependencyProperty MaxDropDownHeightProperty = DependencyProperty.Register( "MaxDropDownHeight", typeof( object ), typeof( GroupNavigationControl ) );
  }

  partial class HierarchicalGroupByControl
  {
    public static readonly DependencyProperty AllowGroupingModificationProperty = DependencyProperty.Register( "AllowGroupingModification", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register( "AllowSort", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty ConnectionLineAlignmentProperty = DependencyProperty.Register( "ConnectionLineAlignment", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty ConnectionLineOffsetProperty = DependencyProperty.Register( "ConnectionLineOffset", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty ConnectionLinePenProperty = DependencyProperty.Register( "ConnectionLinePen", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty NoGroupContentProperty = DependencyProperty.Register( "NoGroupContent", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty StairHeightProperty = DependencyProperty.Register( "StairHeight", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty StairSpacingProperty = DependencyProperty.Register( "StairSpacing", typeof( object ), typeof( HierarchicalGroupByControl ) );
  }

  partial class InsertionRow
  {
    public static readonly DependencyProperty InsertionModeProperty = DependencyProperty.Register( "InsertionMode", typeof( object ), typeof( InsertionRow ) );
  }

  partial class MergedColumn
  {
    public static readonly DependencyProperty ChildColumnNamesProperty = DependencyProperty.Register( "ChildColumnNames", typeof( object ), typeof( MergedColumn ) );
  }

  partial class Row
  {
    public static readonly DependencyProperty CellErrorStyleProperty = DependencyProperty.Register( "CellErrorStyle", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty CellsProperty = DependencyProperty.Register( "Cells", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty EditTriggersProperty = DependencyProperty.Register( "EditTriggers", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty InactiveSelectionBackgroundProperty = DependencyProperty.Register( "InactiveSelectionBackground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty InactiveSelectionForegroundProperty = DependencyProperty.Register( "InactiveSelectionForeground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty IsBeingEditedProperty = DependencyProperty.Register( "IsBeingEdited", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register( "IsCurrent", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register( "IsDirty", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register( "IsSelected", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty IsValidationErrorRestrictiveProperty = DependencyProperty.Register( "IsValidationErrorRestrictive", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty NavigationBehaviorProperty = DependencyProperty.Register( "NavigationBehavior", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty ParentForegroundProperty = DependencyProperty.Register( "ParentForeground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register( "SelectionBackground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register( "SelectionForeground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty ValidationErrorProperty = DependencyProperty.Register( "ValidationError", typeof( object ), typeof( Row ) );
  }

  partial class StatCell
  {
    public static readonly DependencyProperty IsContentBindingAliveProperty = DependencyProperty.Register( "IsContentBindingAlive", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty ResultConverterCultureProperty = DependencyProperty.Register( "ResultConverterCulture", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty ResultConverterProperty = DependencyProperty.Register( "ResultConverter", typeof( object ), typeof( StatCell ) );
  }

  partial class VirtualizingStackPanel
  {
    public static readonly DependencyProperty ContentBorderBrushProperty = DependencyProperty.Register( "ContentBorderBrush", typeof( object ), typeof( VirtualizingStackPanel ) );
    public static readonly DependencyProperty ContentBorderThicknessProperty = DependencyProperty.Register( "ContentBorderThickness", typeof( object ), typeof( VirtualizingStackPanel ) );
    public static readonly DependencyProperty StableScrollingEnabledProperty = DependencyProperty.Register( "StableScrollingEnabled", typeof( object ), typeof( VirtualizingStackPanel ) );
    public static readonly DependencyProperty StableScrollingProportionProperty = DependencyProperty.Register( "StableScrollingProportion", typeof( object ), typeof( VirtualizingStackPanel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( VirtualizingStackPanel ) );
  }

  partial class ColumnChooserContextMenu
  {
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register( "Columns", typeof( object ), typeof( ColumnChooserContextMenu ) );
    public static readonly DependencyProperty SortOrderProperty = DependencyProperty.Register( "SortOrder", typeof( object ), typeof( ColumnChooserContextMenu ) );
  }

  partial class ColumnChooserControlBase
  {
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register( "Columns", typeof( object ), typeof( ColumnChooserControlBase ) );
  }

  partial class DataGridCollectionViewSourceBase
  {
    public static readonly DependencyProperty AutoCreateDetailDescriptionsProperty = DependencyProperty.Register( "AutoCreateDetailDescriptions", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty AutoCreateForeignKeyDescriptionsProperty = DependencyProperty.Register( "AutoCreateForeignKeyDescriptions", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty AutoCreateItemPropertiesProperty = DependencyProperty.Register( "AutoCreateItemProperties", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty AutoFilterModeProperty = DependencyProperty.Register( "AutoFilterMode", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty DefaultCalculateDistinctValuesProperty = DependencyProperty.Register( "DefaultCalculateDistinctValues", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty DistinctValuesConstraintProperty = DependencyProperty.Register( "DistinctValuesConstraint", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty DistinctValuesUpdateModeProperty = DependencyProperty.Register( "DistinctValuesUpdateMode", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty FilterCriteriaModeProperty = DependencyProperty.Register( "FilterCriteriaMode", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty ItemTypeProperty = DependencyProperty.Register( "ItemType", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
  }

  partial class DataGridForeignKeyDescription
  {
    public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register( "DisplayMemberPath", typeof( object ), typeof( DataGridForeignKeyDescription ) );
    public static readonly DependencyProperty ForeignKeyConverterProperty = DependencyProperty.Register( "ForeignKeyConverter", typeof( object ), typeof( DataGridForeignKeyDescription ) );
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register( "ItemsSource", typeof( object ), typeof( DataGridForeignKeyDescription ) );
    public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register( "ValuePath", typeof( object ), typeof( DataGridForeignKeyDescription ) );
  }

  partial class DataGridVirtualizingCollectionViewSourceBase
  {
    public static readonly DependencyProperty CommitModeProperty = DependencyProperty.Register( "CommitMode", typeof( object ), typeof( DataGridVirtualizingCollectionViewSourceBase ) );
    public static readonly DependencyProperty MaxRealizedItemCountProperty = DependencyProperty.Register( "MaxRealizedItemCount", typeof( object ), typeof( DataGridVirtualizingCollectionViewSourceBase ) );
    public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register( "PageSize", typeof( object ), typeof( DataGridVirtualizingCollectionViewSourceBase ) );
    public static readonly DependencyProperty PreemptivePageQueryRatioProperty = DependencyProperty.Register( "PreemptivePageQueryRatio", typeof( object ), typeof( DataGridVirtualizingCollectionViewSourceBase ) );
  }

  partial class DataGridVirtualizingQueryableCollectionViewSource
  {
    public static readonly DependencyProperty QueryableSourceProperty = DependencyProperty.Register( "QueryableSource", typeof( object ), typeof( DataGridVirtualizingQueryableCollectionViewSource ) );
  }

  partial class DataTableForeignKeyDescription
  {
    public static readonly DependencyProperty ForeignKeyConstraintProperty = DependencyProperty.Register( "ForeignKeyConstraint", typeof( object ), typeof( DataTableForeignKeyDescription ) );
  }

  partial class FlexibleCell
  {
    public static readonly DependencyProperty DefaultContentProperty = DependencyProperty.Register( "DefaultContent", typeof( object ), typeof( FlexibleCell ) );
  }

  partial class FlexibleRow
  {
    public static readonly DependencyProperty ContentProperty = DependencyProperty.Register( "Content", typeof( object ), typeof( FlexibleRow ) );
  }

  partial class GroupByItem
  {
    public static readonly DependencyProperty IsBeingDraggedProperty = DependencyProperty.Register( "IsBeingDragged", typeof( object ), typeof( GroupByItem ) );
  }

  partial class GroupLevelIndicatorPane
  {
    public static readonly DependencyProperty CurrentIndicatorCountProperty = DependencyProperty.Register( "CurrentIndicatorCount", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty GroupLevelProperty = DependencyProperty.Register( "GroupLevel", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty IndentedProperty = DependencyProperty.Register( "Indented", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty IsLeafProperty = DependencyProperty.Register( "IsLeaf", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty ShowIndicatorsProperty = DependencyProperty.Register( "ShowIndicators", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty ShowVerticalBorderProperty = DependencyProperty.Register( "ShowVerticalBorder", typeof( object ), typeof( GroupLevelIndicatorPane ) );
  }

  partial class GroupNavigationControlItem
  {
    public static readonly DependencyProperty GroupProperty = DependencyProperty.Register( "Group", typeof( object ), typeof( GroupNavigationControlItem ) );
  }

  partial class HierarchicalGroupByControlNode
  {
    public static readonly DependencyProperty AllowGroupingModificationProperty = DependencyProperty.Register( "AllowGroupingModification", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register( "AllowSort", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty ConnectionLineAlignmentProperty = DependencyProperty.Register( "ConnectionLineAlignment", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty ConnectionLineOffsetProperty = DependencyProperty.Register( "ConnectionLineOffset", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty ConnectionLinePenProperty = DependencyProperty.Register( "ConnectionLinePen", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty NoGroupContentProperty = DependencyProperty.Register( "NoGroupContent", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty StairHeightProperty = DependencyProperty.Register( "StairHeight", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty StairSpacingProperty = DependencyProperty.Register( "StairSpacing", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( "Title", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
  }

  partial class HierarchicalGroupByItem
  {
    public static readonly DependencyProperty IsBeingDraggedProperty = DependencyProperty.Register( "IsBeingDragged", typeof( object ), typeof( HierarchicalGroupByItem ) );
  }

  partial class RowSelector
  {
    public static readonly DependencyProperty ContainerRectProperty = DependencyProperty.Register( "ContainerRect", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty IsBeingEditedProperty = DependencyProperty.Register( "IsBeingEdited", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register( "IsCurrent", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register( "IsPressed", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty ItemIndexProperty = DependencyProperty.Register( "ItemIndex", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty RowTypeProperty = DependencyProperty.Register( "RowType", typeof( object ), typeof( RowSelector ) );
  }

  partial class RowSelectorPane
  {
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( RowSelectorPane ) );
  }

  partial class StaircasePanel
  {
    public static readonly DependencyProperty ConnectionLineAlignmentProperty = DependencyProperty.Register( "ConnectionLineAlignment", typeof( object ), typeof( StaircasePanel ) );
    public static readonly DependencyProperty ConnectionLineOffsetProperty = DependencyProperty.Register( "ConnectionLineOffset", typeof( object ), typeof( StaircasePanel ) );
    public static readonly DependencyProperty ConnectionLinePenProperty = DependencyProperty.Register( "ConnectionLinePen", typeof( object ), typeof( StaircasePanel ) );
    public static readonly DependencyProperty StairHeightProperty = DependencyProperty.Register( "StairHeight", typeof( object ), typeof( StaircasePanel ) );
    public static readonly DependencyProperty StairSpacingProperty = DependencyProperty.Register( "StairSpacing", typeof( object ), typeof( StaircasePanel ) );
  }

  partial class VirtualizingCardPanel
  {
    public static readonly DependencyProperty AllowCardResizeProperty = DependencyProperty.Register( "AllowCardResize", typeof( object ), typeof( VirtualizingCardPanel ) );
    public static readonly DependencyProperty FixedSizeProperty = DependencyProperty.Register( "FixedSize", typeof( object ), typeof( VirtualizingCardPanel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( VirtualizingCardPanel ) );
    public static readonly DependencyProperty SeparatorLinePenProperty = DependencyProperty.Register( "SeparatorLinePen", typeof( object ), typeof( VirtualizingCardPanel ) );
  }
}

namespace Xceed.Wpf.DataGrid.Views
{
  public partial class CardViewItemsHost : Panel { }

  public partial class TableViewItemsHost : DataGridItemsHost { }

  public partial class TableViewScrollViewer : DataGridScrollViewer { }

  public partial class SynchronizedScrollViewer : ScrollViewer { }

  public partial class FixedCellPanel : Panel
  {
    internal double GetFixedWidth() { return 0d; }
  }

  partial class CardView
  {
    public static readonly DependencyProperty AllowCardResizeProperty = DependencyProperty.Register( "AllowCardResize", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardResizeNorthSouthCursorProperty = DependencyProperty.Register( "CardResizeNorthSouthCursor", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardResizeWestEastCursorProperty = DependencyProperty.Register( "CardResizeWestEastCursor", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardTitleBackgroundProperty = DependencyProperty.Register( "CardTitleBackground", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardTitleForegroundProperty = DependencyProperty.Register( "CardTitleForeground", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardTitleTemplateProperty = DependencyProperty.Register( "CardTitleTemplate", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardWidthProperty = DependencyProperty.Register( "CardWidth", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty FilterCardTitleTemplateProperty = DependencyProperty.Register( "FilterCardTitleTemplate", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty HideEmptyCellsProperty = DependencyProperty.Register( "HideEmptyCells", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty InsertionCardTitleTemplateProperty = DependencyProperty.Register( "InsertionCardTitleTemplate", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty SeparatorLinePenProperty = DependencyProperty.Register( "SeparatorLinePen", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty StatCardTitleTemplateProperty = DependencyProperty.Register( "StatCardTitleTemplate", typeof( object ), typeof( CardView ) );
  }

  partial class PassiveLayoutDecorator
  {
    public static readonly DependencyProperty AxisProperty = DependencyProperty.Register( "Axis", typeof( object ), typeof( PassiveLayoutDecorator ) );
  }

  partial class PrintTableView
  {
    public static readonly DependencyProperty CanSpanHorizontallyProperty = DependencyProperty.Register( "CanSpanHorizontally", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty DetailIndicatorWidthProperty = DependencyProperty.Register( "DetailIndicatorWidth", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty FixedColumnCountProperty = DependencyProperty.Register( "FixedColumnCount", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty FixedColumnSplitterStyleProperty = DependencyProperty.Register( "FixedColumnSplitterStyle", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty FixedColumnSplitterWidthProperty = DependencyProperty.Register( "FixedColumnSplitterWidth", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty GroupLevelIndicatorWidthProperty = DependencyProperty.Register( "GroupLevelIndicatorWidth", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty HorizontalGridLineBrushProperty = DependencyProperty.Register( "HorizontalGridLineBrush", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty HorizontalGridLineThicknessProperty = DependencyProperty.Register( "HorizontalGridLineThickness", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty IsAlternatingRowStyleEnabledProperty = DependencyProperty.Register( "IsAlternatingRowStyleEnabled", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty ShowFixedColumnSplitterProperty = DependencyProperty.Register( "ShowFixedColumnSplitter", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty VerticalGridLineBrushProperty = DependencyProperty.Register( "VerticalGridLineBrush", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty VerticalGridLineThicknessProperty = DependencyProperty.Register( "VerticalGridLineThickness", typeof( object ), typeof( PrintTableView ) );
  }

  partial class TableView
  {
    public static readonly DependencyProperty AllowRowResizeProperty = DependencyProperty.Register( "AllowRowResize", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty AutoFillLastPageProperty = DependencyProperty.Register( "AutoFillLastPage", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty CanScrollHorizontallyProperty = DependencyProperty.Register( "CanScrollHorizontally", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ColumnStretchMinWidthProperty = DependencyProperty.Register( "ColumnStretchMinWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ColumnVirtualizationModeProperty = DependencyProperty.Register( "ColumnVirtualizationMode", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty DetailIndicatorWidthProperty = DependencyProperty.Register( "DetailIndicatorWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnDropMarkPenProperty = DependencyProperty.Register( "FixedColumnDropMarkPen", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnSplitterDraggedCursorProperty = DependencyProperty.Register( "FixedColumnSplitterDraggedCursor", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnSplitterStyleProperty = DependencyProperty.Register( "FixedColumnSplitterStyle", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnSplitterWidthProperty = DependencyProperty.Register( "FixedColumnSplitterWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty GroupLevelIndicatorWidthProperty = DependencyProperty.Register( "GroupLevelIndicatorWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty HorizontalGridLineBrushProperty = DependencyProperty.Register( "HorizontalGridLineBrush", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty HorizontalGridLineThicknessProperty = DependencyProperty.Register( "HorizontalGridLineThickness", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty IsAlternatingRowStyleEnabledProperty = DependencyProperty.Register( "IsAlternatingRowStyleEnabled", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty RowSelectorPaneWidthProperty = DependencyProperty.Register( "RowSelectorPaneWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty RowSelectorResizeNorthSouthCursorProperty = DependencyProperty.Register( "RowSelectorResizeNorthSouthCursor", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty RowSelectorResizeWestEastCursorProperty = DependencyProperty.Register( "RowSelectorResizeWestEastCursor", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ShowFixedColumnSplitterProperty = DependencyProperty.Register( "ShowFixedColumnSplitter", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ShowRowSelectorPaneProperty = DependencyProperty.Register( "ShowRowSelectorPane", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty VerticalGridLineBrushProperty = DependencyProperty.Register( "VerticalGridLineBrush", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty VerticalGridLineThicknessProperty = DependencyProperty.Register( "VerticalGridLineThickness", typeof( object ), typeof( TableView ) );
  }

  partial class TableflowView
  {
    public static readonly DependencyProperty AreFootersStickyProperty = DependencyProperty.Register( "AreFootersSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreGroupFootersStickyProperty = DependencyProperty.Register( "AreGroupFootersSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreGroupHeadersStickyProperty = DependencyProperty.Register( "AreGroupHeadersSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreGroupsFlattenedProperty = DependencyProperty.Register( "AreGroupsFlattened", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreHeadersStickyProperty = DependencyProperty.Register( "AreHeadersSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreParentRowsStickyProperty = DependencyProperty.Register( "AreParentRowsSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty ContainerHeightProperty = DependencyProperty.Register( "ContainerHeight", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty IsAnimatedColumnReorderingEnabledProperty = DependencyProperty.Register( "IsAnimatedColumnReorderingEnabled", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty IsDeferredLoadingEnabledProperty = DependencyProperty.Register( "IsDeferredLoadingEnabled", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty RowFadeInAnimationDurationProperty = DependencyProperty.Register( "RowFadeInAnimationDuration", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty ScrollingAnimationDurationProperty = DependencyProperty.Register( "ScrollingAnimationDuration", typeof( object ), typeof( TableflowView ) );
  }

  partial class UIViewBase
  {
    public static readonly DependencyProperty AllowColumnChooserProperty = DependencyProperty.Register( "AllowColumnChooser", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty AutoFilterDropDownGlyphProperty = DependencyProperty.Register( "AutoFilterDropDownGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty BusyCursorProperty = DependencyProperty.Register( "BusyCursor", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty CannotDropDraggedElementCursorProperty = DependencyProperty.Register( "CannotDropDraggedElementCursor", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ClearFilterButtonGlyphProperty = DependencyProperty.Register( "ClearFilterButtonGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ColumnChooserSortOrderProperty = DependencyProperty.Register( "ColumnChooserSortOrder", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ColumnResizeWestEastCursorProperty = DependencyProperty.Register( "ColumnResizeWestEastCursor", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ConnectionStateCommittingGlyphProperty = DependencyProperty.Register( "ConnectionStateCommittingGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ConnectionStateErrorGlyphProperty = DependencyProperty.Register( "ConnectionStateErrorGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ConnectionStateLoadingGlyphProperty = DependencyProperty.Register( "ConnectionStateLoadingGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty CurrentItemGlyphProperty = DependencyProperty.Register( "CurrentItemGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty DefaultDropMarkOrientationProperty = DependencyProperty.Register( "DefaultDropMarkOrientation", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty DefaultDropMarkPenProperty = DependencyProperty.Register( "DefaultDropMarkPen", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty DropMarkOrientationProperty = DependencyProperty.Register( "DropMarkOrientation", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty DropMarkPenProperty = DependencyProperty.Register( "DropMarkPen", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty EditingRowGlyphProperty = DependencyProperty.Register( "EditingRowGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty InsertionRowGlyphProperty = DependencyProperty.Register( "InsertionRowGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty IsConnectionStateGlyphEnabledProperty = DependencyProperty.Register( "IsConnectionStateGlyphEnabled", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty RemovingGroupCursorProperty = DependencyProperty.Register( "RemovingGroupCursor", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ScrollTipContentTemplateProperty = DependencyProperty.Register( "ScrollTipContentTemplate", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ScrollTipContentTemplateSelectorProperty = DependencyProperty.Register( "ScrollTipContentTemplateSelector", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ShowScrollTipProperty = DependencyProperty.Register( "ShowScrollTip", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ValidationErrorGlyphProperty = DependencyProperty.Register( "ValidationErrorGlyph", typeof( object ), typeof( UIViewBase ) );
  }

  partial class ViewBase
  {
    public static readonly DependencyProperty AscendingSortGlyphProperty = DependencyProperty.Register( "AscendingSortGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty AutoFilterGlyphProperty = DependencyProperty.Register( "AutoFilterGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty CollapseGroupGlyphProperty = DependencyProperty.Register( "CollapseGroupGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty DescendingSortGlyphProperty = DependencyProperty.Register( "DescendingSortGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty ExpandGroupGlyphProperty = DependencyProperty.Register( "ExpandGroupGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty FilterRowGlyphProperty = DependencyProperty.Register( "FilterRowGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty FixedFootersProperty = DependencyProperty.Register( "FixedFooters", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty FixedHeadersProperty = DependencyProperty.Register( "FixedHeaders", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty FootersProperty = DependencyProperty.Register( "Footers", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register( "Headers", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty IsLastItemProperty = DependencyProperty.Register( "IsLastItem", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty ShowSortIndexProperty = DependencyProperty.Register( "ShowSortIndex", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty SortIndexGlyphProperty = DependencyProperty.Register( "SortIndexGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty UseDefaultHeadersFootersProperty = DependencyProperty.Register( "UseDefaultHeadersFooters", typeof( object ), typeof( ViewBase ) );
  }

  partial class CardViewItemsHost
  {
    public static readonly DependencyProperty AllowCardResizeProperty = DependencyProperty.Register( "AllowCardResize", typeof( object ), typeof( CardViewItemsHost ) );
    public static readonly DependencyProperty FixedSizeProperty = DependencyProperty.Register( "FixedSize", typeof( object ), typeof( CardViewItemsHost ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( CardViewItemsHost ) );
    public static readonly DependencyProperty SeparatorLinePenProperty = DependencyProperty.Register( "SeparatorLinePen", typeof( object ), typeof( CardViewItemsHost ) );
  }

  partial class FixedCellPanel
  {
    public static readonly DependencyProperty ColumnStretchMinWidthProperty = DependencyProperty.Register( "ColumnStretchMinWidth", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty ColumnStretchModeProperty = DependencyProperty.Register( "ColumnStretchMode", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty FixedCellCountProperty = DependencyProperty.Register( "FixedCellCount", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty FixedColumnDropMarkPenProperty = DependencyProperty.Register( "FixedColumnDropMarkPen", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty ShowSplitterProperty = DependencyProperty.Register( "ShowSplitter", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty SplitterStyleProperty = DependencyProperty.Register( "SplitterStyle", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty SplitterWidthProperty = DependencyProperty.Register( "SplitterWidth", typeof( object ), typeof( FixedCellPanel ) );
  }

  partial class TableViewScrollViewer
  {
    public static readonly DependencyProperty HorizontalScrollBarVisibilityHintProperty = DependencyProperty.Register( "HorizontalScrollBarVisibilityHint", typeof( object ), typeof( TableViewScrollViewer ) );
    public static readonly DependencyProperty RowSelectorPaneWidthProperty = DependencyProperty.Register( "RowSelectorPaneWidth", typeof( object ), typeof( TableViewScrollViewer ) );
    public static readonly DependencyProperty ShowRowSelectorPaneProperty = DependencyProperty.Register( "ShowRowSelectorPane", typeof( object ), typeof( TableViewScrollViewer ) );
  }
}

namespace Xceed.Wpf.DataGrid.Views.Surfaces
{
  public partial class MultiSurfaceViewBase : UIViewBase { }

  public partial class RegionPresenter : ContentPresenter { }

  public partial class RegionConfiguration : DependencyObject { }

  public partial class SurfaceConfiguration : DependencyObject { }

  public partial class CompleteSurfaceConfiguration : SurfaceConfiguration { }

  public partial class DataSurfaceConfiguration : SurfaceConfiguration { }

  public partial class ImageSurfaceConfiguration : SurfaceConfiguration { }

  public partial class ImageAndDataSurfaceConfiguration : SurfaceConfiguration { }

  public partial class ImageAndTitleSurfaceConfiguration : SurfaceConfiguration { }

  public partial class TitleSurfaceConfiguration : SurfaceConfiguration { }

  public partial class TitleAndDataSurfaceConfiguration : SurfaceConfiguration { }

  partial class CompleteSurfaceConfiguration
  {
    public static readonly DependencyProperty DataRegionConfigurationProperty = DependencyProperty.Register( "DataRegionConfiguration", typeof( object ), typeof( CompleteSurfaceConfiguration ) );
    public static readonly DependencyProperty ImageRegionConfigurationProperty = DependencyProperty.Register( "ImageRegionConfiguration", typeof( object ), typeof( CompleteSurfaceConfiguration ) );
    public static readonly DependencyProperty TitleRegionConfigurationProperty = DependencyProperty.Register( "TitleRegionConfiguration", typeof( object ), typeof( CompleteSurfaceConfiguration ) );
  }

  partial class DataSurfaceConfiguration
  {
    public static readonly DependencyProperty DataRegionConfigurationProperty = DependencyProperty.Register( "DataRegionConfiguration", typeof( object ), typeof( DataSurfaceConfiguration ) );
  }

  partial class ImageAndDataSurfaceConfiguration
  {
    public static readonly DependencyProperty DataRegionConfigurationProperty = DependencyProperty.Register( "DataRegionConfiguration", typeof( object ), typeof( ImageAndDataSurfaceConfiguration ) );
    public static readonly DependencyProperty ImageRegionConfigurationProperty = DependencyProperty.Register( "ImageRegionConfiguration", typeof( object ), typeof( ImageAndDataSurfaceConfiguration ) );
  }

  partial class ImageAndTitleSurfaceConfiguration
  {
    public static readonly DependencyProperty ImageRegionConfigurationProperty = DependencyProperty.Register( "ImageRegionConfiguration", typeof( object ), typeof( ImageAndTitleSurfaceConfiguration ) );
    public static readonly DependencyProperty TitleRegionConfigurationProperty = DependencyProperty.Register( "TitleRegionConfiguration", typeof( object ), typeof( ImageAndTitleSurfaceConfiguration ) );
  }

  partial class ImageSurfaceConfiguration
  {
    public static readonly DependencyProperty ImageRegionConfigurationProperty = DependencyProperty.Register( "ImageRegionConfiguration", typeof( object ), typeof( ImageSurfaceConfiguration ) );
  }

  partial class MultiSurfaceViewBase
  {
    public static readonly DependencyProperty CoercedSurfaceConfigurationProperty = DependencyProperty.Register( "CoercedSurfaceConfiguration", typeof( object ), typeof( MultiSurfaceViewBase ) );
    public static readonly DependencyProperty SurfaceConfigurationContextProperty = DependencyProperty.Register( "SurfaceConfigurationContext", typeof( object ), typeof( MultiSurfaceViewBase ) );
  }

  partial class RegionConfiguration
  {
    public static readonly DependencyProperty FieldNamesProperty = DependencyProperty.Register( "FieldNames", typeof( object ), typeof( RegionConfiguration ) );
    public static readonly DependencyProperty ImageStretchDirectionProperty = DependencyProperty.Register( "ImageStretchDirection", typeof( object ), typeof( RegionConfiguration ) );
    public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register( "ImageStretch", typeof( object ), typeof( RegionConfiguration ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( RegionConfiguration ) );
    public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register( "Template", typeof( object ), typeof( RegionConfiguration ) );
  }

  partial class RegionPresenter
  {
    public static readonly DependencyProperty ImageStretchDirectionProperty = DependencyProperty.Register( "ImageStretchDirection", typeof( object ), typeof( RegionPresenter ) );
    public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register( "ImageStretch", typeof( object ), typeof( RegionPresenter ) );
    public static readonly DependencyProperty IsCellsHostProperty = DependencyProperty.Register( "IsCellsHost", typeof( object ), typeof( RegionPresenter ) );
    public static readonly DependencyProperty IsDefaultRegionProperty = DependencyProperty.Register( "IsDefaultRegion", typeof( object ), typeof( RegionPresenter ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( RegionPresenter ) );
  }

  partial class SurfaceConfiguration
  {
    public static readonly DependencyProperty AutoFillDefaultRegionProperty = DependencyProperty.Register( "AutoFillDefaultRegion", typeof( object ), typeof( SurfaceConfiguration ) );
  }

  partial class TitleAndDataSurfaceConfiguration
  {
    public static readonly DependencyProperty DataRegionConfigurationProperty = DependencyProperty.Register( "DataRegionConfiguration", typeof( object ), typeof( TitleAndDataSurfaceConfiguration ) );
    public static readonly DependencyProperty TitleRegionConfigurationProperty = DependencyProperty.Register( "TitleRegionConfiguration", typeof( object ), typeof( TitleAndDataSurfaceConfiguration ) );
  }

  partial class TitleSurfaceConfiguration
  {
    public static readonly DependencyProperty TitleRegionConfigurationProperty = DependencyProperty.Register( "TitleRegionConfiguration", typeof( object ), typeof( TitleSurfaceConfiguration ) );
  }
}

namespace Xceed.Wpf.DataGrid.Converters
{
  public partial class MultimodalResultConverter : DependencyObject { }

  public partial class SourceDataConverter : DependencyObject { }

  public partial class StatResultConverter : DependencyObject { }

  public partial class StringFormatConverter : DependencyObject { }

  public partial class ThicknessConverter : DependencyObject { }

  public partial class TypeToVisibilityConverter : DependencyObject { }
}

namespace Xceed.Wpf.DataGrid.Print
{
  public partial class PrintVirtualizingStackPanel : DataGridVirtualizingPanel { }
}
