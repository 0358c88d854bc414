/*
 * Builds the design-time metadata that a WPF designer reads for the assembly containing
 * DataGridControl, by answering IProvideAttributeTable with a complete AttributeTable. Each read
 * of the AttributeTable property creates a new AttributeTableBuilder and passes it, in a fixed
 * order, through nine static steps: toolbox visibility, descriptions, property-window visibility,
 * attached-property visibility, categories, default values, editor-browsable level, value editors
 * and type converters. The steps share nothing but that builder. Nearly all of them go through
 * DesignTimeHelper.SetAttribute with a target type, one attribute instance and members named
 * either by DependencyProperty field or by string. CreateTable then turns everything the steps
 * registered into the returned table.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.PropertyEditing;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Converters;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Print;
using Xceed.Wpf.DataGrid.Stats;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Wpf.DataGrid.Views.Surfaces;
using Xceed.Utils.Wpf.Design;
using ThicknessConverter = Xceed.Wpf.DataGrid.Converters.ThicknessConverter;

namespace Xceed.Wpf.DataGrid.Design
{
  /// <summary>
  /// Implements IProvideAttributeTable, whose only member is the AttributeTable getter. The class
  /// has no fields, so it carries no state between reads. Every table it returns comes from running
  /// all the static registration steps again on a new builder.
  /// </summary>
  public class DataGridAttributesTable : IProvideAttributeTable
  {
    /// <summary>
    /// Assigns the license key on the static Licenser type as soon as an instance exists, so it is
    /// in place before AttributeTable can be read through that instance. The same assignment runs
    /// again each time another instance is created.
    /// </summary>
    public DataGridAttributesTable()
    {
      Licenser.LicenseKey = "YOUR-LICENSE-KEY";
    }

    /// <summary>
    /// There is no caching. Every read calls BuildAttributeTable, which allocates a new builder,
    /// reflects over the grid assembly's exported types twice, reopens the embedded description
    /// resource and repeats every registration call. Two reads therefore return two separate table
    /// objects.
    /// </summary>
    public AttributeTable AttributeTable
    {
      get
      {
        return BuildAttributeTable();
      }
    }

    /// <summary>
    /// Runs the nine steps against one local builder and calls CreateTable only after the last one,
    /// so every registration must already be on the builder when the table is made. Some members
    /// collect attributes from several steps. For example, TableView.CanScrollHorizontallyProperty
    /// receives a description, Browsable No, the Layout category and the Advanced browsable state,
    /// each added by a different step to the same builder.
    /// </summary>
    AttributeTable BuildAttributeTable()
    {
      AttributeTableBuilder builder = new AttributeTableBuilder();

      // Runs first and works per type rather than per member. It gives every public type of the
      // grid assembly a toolbox attribute before any member-level registration begins.
      SetToolboxBrowsableAttributes( builder );
      // The description step is the only one that reads an external input, the embedded resource
      // stream. All the others use only literals, types and DependencyProperty fields written in
      // this file.
      SetDescriptionAttributes( builder );
      SetBrowsableAttributes( builder );
      SetAttachedPropertiesBrowsableAttributes( builder );
      SetCategoryAttributes( builder );
      SetDefaultValueAttributes( builder );
      SetAdvancedAttributes( builder );
      // The editor and type-converter steps come last. Both target the CellEditorDisplayConditions
      // and EditTriggers members, pairing a custom property-window editor with a converter for the
      // same property.
      SetEditorAttributes( builder );
      SetTypeConverterAttributes( builder );

      // CreateTable packages everything the steps registered. The builder is local and is dropped
      // when the method returns, which is why the next AttributeTable read has to rebuild
      // everything.
      return builder.CreateTable();
    }

    /// <summary>
    /// Leaves exactly one toolbox entry for the grid assembly. DataGridControl is marked Yes and
    /// every other exported type No, so TableView, Row or Cell each receive
    /// ToolboxBrowsableAttribute.No. GetExportedTypes lists only publicly visible types, so
    /// non-public types receive no toolbox attribute from this loop.
    /// </summary>
    static void SetToolboxBrowsableAttributes( AttributeTableBuilder builder )
    {
      // DataGridControl does two jobs here: its Assembly property picks which assembly is scanned,
      // and it is the single type compared against. Pointing this at a type from another assembly
      // would change both the scanned set and the one type kept.
      Type dataGridControlType = typeof( DataGridControl );
      foreach( Type type in dataGridControlType.Assembly.GetExportedTypes() )
      {
        // Equals compares the exact Type object, so a subclass of DataGridControl in the same
        // assembly still gets No. Only the type itself gets Yes. The two static instances Yes and
        // No are shared across all types instead of allocating one attribute per type.
        ToolboxBrowsableAttribute attribute =
            ( type.Equals( dataGridControlType ) )
            ? ToolboxBrowsableAttribute.Yes
            : ToolboxBrowsableAttribute.No;

        // Registers the attribute on the type itself, not on a member, because toolbox visibility
        // applies to the whole class.
        builder.AddCustomAttributes( type, attribute );
      }
    }

    /// <summary>
    /// Adds class descriptions drawn from an embedded resource for most exported grid types, then
    /// one hand-written property description. Every use of the stream happens inside the using
    /// block, so the DesignTimeHelper built over it does its work before the stream is disposed at
    /// the end of this method.
    /// </summary>
    static void SetDescriptionAttributes( AttributeTableBuilder builder )
    {
      // The name is the full manifest resource name, namespace prefix included, and the resource
      // is looked up in this design assembly, not in the grid assembly. GetManifestResourceStream
      // returns null when no resource has exactly that name, and a using statement accepts a null
      // resource without calling Dispose.
      using( Stream stream = typeof( DataGridAttributesTable ).Assembly.GetManifestResourceStream( "Xceed.Wpf.DataGrid.Design.Xceed.Wpf.DataGrid.dxc" ) )
      {
        // One helper is built from the builder and the stream, then reused for every type in the
        // loop instead of being created per type.
        DesignTimeHelper designTimeHelper = new DesignTimeHelper( builder, stream );
        // The same variable is passed by reference on every iteration. Whatever
        // SetClassDescriptionAttribute leaves in it is the value the next type's call starts with,
        // so it is state shared across the whole loop rather than per type.
        string description = string.Empty;

        // Declared outside the loop but assigned only once, after the loop, to name the type whose
        // single property receives a literal description.
        Type elementType;
        // Scans the grid assembly's exported types again, separately from the toolbox step, so
        // both steps see the same set of public types.
        foreach( Type type in typeof( DataGridControl ).Assembly.GetExportedTypes() )
        {
          // Skips interfaces and any type assignable to IEnumerable, MarkupExtension, EventArgs,
          // Exception or Attribute. IsAssignableFrom matches through inheritance and interface
          // implementation. So a collection class implementing IEnumerable, an EventArgs subclass
          // or a custom exception gets no class description, while a control such as TableView
          // passes all six tests.
          if( !type.IsInterface
              && !typeof( IEnumerable ).IsAssignableFrom( type )
              && !typeof( MarkupExtension ).IsAssignableFrom( type )
              && !typeof( EventArgs ).IsAssignableFrom( type )
              && !typeof( Exception ).IsAssignableFrom( type )
              && !typeof( Attribute ).IsAssignableFrom( type ) )
          {
            // Called only for types that passed all six filters, with the shared description
            // string first and the type second.
            designTimeHelper.SetClassDescriptionAttribute( ref description, type );
          }
        }

        // After the loop, TableView's CanScrollHorizontallyProperty gets its text from a literal
        // DescriptionAttribute instead of from the resource. It is the only member description
        // this method writes directly.
        elementType = typeof( TableView );
        // This is the static SetAttribute form used by every later step: it takes the builder
        // explicitly, then the target type, the attribute and one or more members. It is not the
        // instance helper used inside the loop.
        DesignTimeHelper.SetAttribute( builder,
                                       elementType,
                                       new DescriptionAttribute( "Gets or sets a value indicating if the item to which the property is attached can scroll with the content of a grid." ),
                                       TableView.CanScrollHorizontallyProperty );
      }
    }

    /// <summary>
    /// Marks members with BrowsableAttribute.No so property windows leave them out, working type by
    /// type in mostly alphabetical order. The Column call is the one exception and uses Yes.
    /// Members are given either as DependencyProperty fields, which the compiler confirms exist, or
    /// as plain strings. A misspelt or renamed string is not caught at build time. Some types, such
    /// as UnboundColumn and ViewBase, appear in more than one call, and each call adds its own
    /// members.
    /// </summary>
    static void SetBrowsableAttributes( AttributeTableBuilder builder )
    {
      // Three members of AsyncQueryInfoBase are named only by string. Nothing checks these names
      // against the type when this file compiles.
      DesignTimeHelper.SetAttribute( builder, typeof( AsyncQueryInfoBase ), BrowsableAttribute.No, "AsyncState",
                                     "Error", "ShouldAbort" );

      // Nine AutoFilterControl fields and the string DistinctValuesHost are hidden in a single
      // call. AutoFilterColumnProperty, hidden here, is later filed under the Content category and
      // marked Advanced, so it carries all three attributes.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), BrowsableAttribute.No,
                                     AutoFilterControl.AutoFilterColumnProperty,
                                     AutoFilterControl.AutoFilterContextProperty,
                                     AutoFilterControl.AutoFilterIndexProperty,
                                     AutoFilterControl.DistinctValueItemContainerStyleProperty,
                                     AutoFilterControl.DistinctValueItemContainerStyleSelectorProperty,
                                     AutoFilterControl.DistinctValueItemTemplateProperty,
                                     AutoFilterControl.DistinctValueItemTemplateSelectorProperty,
                                     AutoFilterControl.HasAutoFilterValuesProperty,
                                     AutoFilterControl.HasDistinctValuesProperty,
                                     "DistinctValuesHost" );

      // BindingProxy exposes only its value property to this table, and it is hidden.
      DesignTimeHelper.SetAttribute( builder, typeof( BindingProxy ), BrowsableAttribute.No, BindingProxy.ValueProperty );

      // The card title templates, title colors and HideEmptyCells are hidden here. The category
      // step still files several of them under Appearance, Behavior or Brushes, and the advanced
      // step marks the title templates Advanced, so those attributes are registered alongside
      // Browsable No.
      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), BrowsableAttribute.No,
                                     CardView.CardTitleBackgroundProperty,
                                     CardView.CardTitleForegroundProperty,
                                     CardView.CardTitleTemplateProperty,
                                     CardView.FilterCardTitleTemplateProperty,
                                     CardView.HideEmptyCellsProperty,
                                     CardView.InsertionCardTitleTemplateProperty,
                                     CardView.StatCardTitleTemplateProperty );

      // The nine names match the properties of WPF's IScrollInfo interface and are given as
      // strings. The same list appears again for TableViewItemsHost, VirtualizingCardPanel and
      // VirtualizingStackPanel, and for PrintVirtualizingStackPanel with Orientation added.
      DesignTimeHelper.SetAttribute( builder, typeof( CardViewItemsHost ), BrowsableAttribute.No,
                                     "CanHorizontallyScroll",
                                     "CanVerticallyScroll",
                                     "ExtentHeight",
                                     "ExtentWidth",
                                     "HorizontalOffset",
                                     "ScrollOwner",
                                     "VerticalOffset",
                                     "ViewportHeight",
                                     "ViewportWidth" );

      // Hides Cell's editing, selection, validation, search and parent-link state.
      // IsCellFocusScopeProperty is in this list, yet the attached-property step gives it
      // AttachedPropertyBrowsableForChildrenAttribute, so both registrations exist for that field.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), BrowsableAttribute.No,
                                     Cell.CoercedContentTemplateProperty,
                                     "FieldName",
                                     Cell.IsCurrentSearchMatchProperty,
                                     Cell.IsSearchMatchProperty,
                                     Cell.IsValidationErrorRestrictiveProperty,
                                     Cell.HasValidationErrorProperty,
                                     Cell.IsBeingEditedProperty,
                                     "IsCellEditorDisplayed",
                                     Cell.IsCellFocusScopeProperty,
                                     Cell.IsCurrentProperty,
                                     Cell.IsDirtyProperty,
                                     Cell.IsSelectedProperty,
                                     Cell.ParentColumnProperty,
                                     Cell.ParentForegroundProperty,
                                     Cell.ParentRowProperty,
                                     Cell.ValidationErrorProperty );

      // DisplayMemberBindingInfo and IsAutoCreated are hidden on Column itself, not on ColumnBase.
      DesignTimeHelper.SetAttribute( builder, typeof( Column ), BrowsableAttribute.No,
                                     "DisplayMemberBindingInfo",
                                     "IsAutoCreated" );

      // The only Browsable Yes entries in this method. ColumnBase, UnboundColumn and MergedColumn
      // each mark AllowAutoFilter, AllowGroup and AllowSort No, while this entry registers Yes for
      // the same three names with Column as the target type. The category step then groups these
      // three with ForeignKeyConfigurationProperty under Behavior for Column.
      DesignTimeHelper.SetAttribute( builder, typeof( Column ), BrowsableAttribute.Yes,
                                     "AllowAutoFilter",
                                     "AllowGroup",
                                     "AllowSort" );

      // Hides ColumnBase's computed and runtime members, such as ActualWidth, Index, the first and
      // last visible flags, the sort direction and index, and the neighbour-column links. It also
      // hides the three Allow names that the Column entry above marks Yes. VisiblePositionProperty
      // is hidden here but is still filed under Common Properties in the category step.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), BrowsableAttribute.No,
                                     ColumnBase.ActualWidthProperty,
                                     "AllowAutoFilter",
                                     "AllowGroup",
                                     "AllowSort",
                                     ColumnBase.CellEditorSelectorProperty,
                                     ColumnBase.CellSpanningDirectionProperty,
                                     "DataGridControl",
                                     ColumnBase.DescriptionProperty,
                                     ColumnBase.DraggableStatusProperty,
                                     ColumnBase.FilteringDistinctValuesProperty,
                                     ColumnBase.GroupDescriptionProperty,
                                     ColumnBase.GroupConfigurationProperty,
                                     ColumnBase.HasFixedWidthProperty,
                                     ColumnBase.HasValidationErrorProperty,
                                     "Index",
                                     ColumnBase.IsFirstVisibleProperty,
                                     ColumnBase.IsLastVisibleProperty,
                                     "ParentMergedColumn",
                                     "PreviousVisibleColumn",
                                     ColumnBase.SortDirectionCycleProperty,
                                     ColumnBase.SortDirectionProperty,
                                     ColumnBase.SortIndexProperty,
                                     ColumnBase.VisiblePositionProperty );

      // Only the context menu's Columns field is hidden; its SortOrderProperty is filed under
      // Common Properties in the category step.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserContextMenu ), BrowsableAttribute.No,
                                     ColumnChooserContextMenu.ColumnsProperty );

      // Hides the column chooser's ten text, title and tooltip properties. The Columns list comes
      // from ColumnChooserControlBase and is hidden by the entry after this one.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserControl ), BrowsableAttribute.No,
                                     ColumnChooserControl.CancelButtonContentProperty,
                                     ColumnChooserControl.HiddenColumnsSectionTitleProperty,
                                     ColumnChooserControl.HideColumnButtonToolTipProperty,
                                     ColumnChooserControl.MoveDownButtonToolTipProperty,
                                     ColumnChooserControl.MoveUpButtonToolTipProperty,
                                     ColumnChooserControl.NameColumnTitleProperty,
                                     ColumnChooserControl.OkButtonContentProperty,
                                     ColumnChooserControl.OrderColumnTitleProperty,
                                     ColumnChooserControl.ShowColumnButtonToolTipProperty,
                                     ColumnChooserControl.VisibleColumnsSectionTitleProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserControlBase ), BrowsableAttribute.No,
                                     ColumnChooserControlBase.ColumnsProperty );

      // The drag and press flags of a column header cell are transient interaction state and are
      // hidden.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerCell ), BrowsableAttribute.No,
                                     ColumnManagerCell.IsBeingDraggedProperty,
                                     ColumnManagerCell.IsPressedProperty );

      // Hides the chooser column list of ColumnManagerRow, while its AllowAutoFilter, reorder,
      // resize and sort fields are later filed under Behavior and its chooser template under
      // Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerRow ), BrowsableAttribute.No,
                                     ColumnManagerRow.ColumnChooserColumnsProperty );

      // Hides grouping, sorting, filtering, editor and validation members for UnboundColumn, plus
      // its own ReadOnlyProperty. Most entries are ColumnBase fields or strings, but the target
      // type argument is UnboundColumn, not ColumnBase. A second UnboundColumn call near the end
      // of this method adds CellEditorSelector, FilteringDistinctValues,
      // OverrideReadOnlyForInsertion and SortDirectionCycle.
      DesignTimeHelper.SetAttribute( builder, typeof( UnboundColumn ), BrowsableAttribute.No,
                                     "AllowAutoFilter",
                                     "AllowGroup",
                                     "AllowSort",
                                     ColumnBase.AutoFilterControlStyleProperty,
                                     ColumnBase.CellEditorProperty,
                                     ColumnBase.CellEditorDisplayConditionsProperty,
                                     ColumnBase.CellErrorStyleProperty,
                                     "CellValidationRules",
                                     ColumnBase.GroupConfigurationProperty,
                                     ColumnBase.GroupDescriptionProperty,
                                     ColumnBase.GroupValueStringFormatProperty,
                                     ColumnBase.GroupValueTemplateProperty,
                                     ColumnBase.GroupValueTemplateSelectorProperty,
                                     ColumnBase.HasValidationErrorProperty,
                                     UnboundColumn.ReadOnlyProperty,
                                     ColumnBase.SortDirectionProperty,
                                     ColumnBase.SortIndexProperty );

      // The three description collections are hidden by string on DataGridCollectionViewSource.
      // Its UpdateChangedPropertyStatsOnly is filed under Behavior in the category step.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSource ), BrowsableAttribute.No,
                                     "GroupDescriptions",
                                     "SortDescriptions",
                                     "StatFunctions" );

      // CollectionViewTypeProperty and SourceProperty are WPF CollectionViewSource fields, passed
      // here with DataGridCollectionViewSourceBase as the target type. They sit next to string
      // names for Culture, DetailDescriptions and ItemProperties and the base's own
      // ItemTypeProperty.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSourceBase ), BrowsableAttribute.No,
                                     CollectionViewSource.CollectionViewTypeProperty,
                                     "Culture",
                                     "DetailDescriptions",
                                     "ItemProperties",
                                     DataGridCollectionViewSourceBase.ItemTypeProperty,
                                     CollectionViewSource.SourceProperty );

      // The longest browsable list. It hides DataGridControl's current-item and current-column
      // state, selection collections and ranges, editing and grouping flags, detail, group and
      // spanned-cell selectors, stat settings, print view members and connection state. Members
      // such as GlobalSelectedItems, SelectedContexts and HasDetails are given as strings and have
      // no field reference here.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), BrowsableAttribute.No,
                                     "ClipboardExporters",
                                     DataGridControl.CurrentColumnProperty,
                                     DataGridControl.CurrentColumnFieldNameProperty,
                                     "CurrentContext",
                                     DataGridControl.CurrentItemProperty,
                                     DataGridControl.DataGridContextProperty,
                                     "DefaultCellEditors",
                                     DataGridControl.DeferInitialLayoutPassProperty,
                                     DataGridControl.DetailConfigurationSelectorProperty,
                                     "GlobalCurrentColumn",
                                     "GlobalCurrentItem",
                                     "GlobalSelectedItems",
                                     DataGridControl.GroupConfigurationSelectorProperty,
                                     DataGridControl.GroupLevelDescriptionsProperty,
                                     "GroupStyle",
                                     DataGridControl.GroupStyleSelectorProperty,
                                     "HasDetails",
                                     DataGridControl.HasExpandedDetailsProperty,
                                     "HasSearchControl",
                                     DataGridControl.HasValidationErrorProperty,
                                     DataGridControl.IsBeingEditedProperty,
                                     DataGridControl.IsFixedFootersHostProperty,
                                     DataGridControl.IsFixedHeadersHostProperty,
                                     DataGridControl.IsGroupingProperty,
                                     DataGridControl.ItemsPanelProperty,
                                     DataGridControl.ItemsPrimaryAxisProperty,
                                     DataGridControl.ParentDataGridControlProperty,
                                     DataGridControl.PrintPreviewTemplateProperty,
                                     DataGridControl.PrintViewProperty,
                                     DataGridControl.SearchTextProperty,
                                     "SelectedContexts",
                                     DataGridControl.SelectedCellRangesProperty,
                                     DataGridControl.SelectedItemRangesProperty,
                                     DataGridControl.SelectedItemProperty,
                                     DataGridControl.SelectedItemsProperty,
                                     DataGridControl.SelectedItemsSourceProperty,
                                     DataGridControl.SpannedCellConfigurationSelectorProperty,
                                     DataGridControl.SpannedCellConflictResolutionModeProperty,
                                     DataGridControl.SpannedCellSelectorProperty,
                                     DataGridControl.StatCellConfigurationsProperty,
                                     DataGridControl.StatContextProperty,
                                     DataGridControl.VisibleColumnsProperty,
                                     DataGridControl.ConnectionErrorProperty,
                                     DataGridControl.ConnectionStateProperty );

      // SortComparer is hidden on group descriptions. The category step later shows PropertyName
      // and GroupConfiguration under Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridGroupDescription ), BrowsableAttribute.No,
                                     "SortComparer" );

      // Comparers, the filter criterion and the nested ItemProperties list of item properties are
      // hidden by string. The category step files fourteen other string-named members of the same
      // base type under Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemPropertyBase ), BrowsableAttribute.No,
                                     "DistinctValuesEqualityComparer",
                                     "DistinctValuesSortComparer",
                                     "FilterCriterion",
                                     "IsDisplayable",
                                     "ItemProperties",
                                     "SortComparer" );

      // Hides IsAutoCreated on DataGridItemProperty, next to the same string hidden on Column
      // earlier.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemProperty ), BrowsableAttribute.No, "IsAutoCreated" );

      // Two string names and the panel's ItemIndexProperty field are hidden on
      // DataGridVirtualizingPanel.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingPanel ), BrowsableAttribute.No,
                                     "CustomItemContainerGenerator",
                                     "ItemCount",
                                     DataGridVirtualizingPanel.ItemIndexProperty );

      // QueryableSourceProperty is the only member this table hides on the queryable view source.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingQueryableCollectionViewSource ), BrowsableAttribute.No,
                                     DataGridVirtualizingQueryableCollectionViewSource.QueryableSourceProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataRelationDetailDescription ), BrowsableAttribute.No,
                                     "DataRelation" );

      // The default detail configuration hides its header, footer, group-selector and
      // container-style members. Its indicator style, delete command, level limits, detail toggle
      // and default headers and footers are filed into categories later.
      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), BrowsableAttribute.No,
                                     DefaultDetailConfiguration.FootersProperty,
                                     DefaultDetailConfiguration.GroupConfigurationSelectorProperty,
                                     DefaultDetailConfiguration.HeadersProperty,
                                     DefaultDetailConfiguration.ItemContainerStyleProperty,
                                     DefaultDetailConfiguration.ItemContainerStyleSelectorProperty );

      // DetailConfiguration hides the same five kinds of members as the default configuration
      // above, plus group-level descriptions, the three spanned-cell members, stat cell
      // configurations and visible columns.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), BrowsableAttribute.No,
                                     DetailConfiguration.FootersProperty,
                                     DetailConfiguration.GroupConfigurationSelectorProperty,
                                     DetailConfiguration.GroupLevelDescriptionsProperty,
                                     DetailConfiguration.HeadersProperty,
                                     DetailConfiguration.ItemContainerStyleProperty,
                                     DetailConfiguration.ItemContainerStyleSelectorProperty,
                                     DetailConfiguration.SpannedCellConfigurationSelectorProperty,
                                     DetailConfiguration.SpannedCellConflictResolutionModeProperty,
                                     DetailConfiguration.SpannedCellSelectorProperty,
                                     DetailConfiguration.StatCellConfigurationsProperty,
                                     DetailConfiguration.VisibleColumnsProperty );

      // SelectorItems is hidden on both group configuration selectors, this one and the level
      // selector further down. Their item types also share a hidden IsSealed.
      DesignTimeHelper.SetAttribute( builder, typeof( FieldNameGroupConfigurationSelector ), BrowsableAttribute.No,
                                     "SelectorItems" );

      DesignTimeHelper.SetAttribute( builder, typeof( FieldNameGroupConfigurationSelectorItem ), BrowsableAttribute.No,
                                     "IsSealed" );

      // HasFilterProperty is hidden. FilterCell's editor template goes under Behavior and its
      // clear-button visibility under Common Properties in the category step.
      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), BrowsableAttribute.No,
                                     FilterCell.HasFilterProperty );

      // All seven FixedCellPanel fields listed here are hidden. The matching stretch and
      // fixed-column settings are shown on TableView instead, where the category step files them
      // under Common Properties and Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( FixedCellPanel ), BrowsableAttribute.No,
                                     FixedCellPanel.ColumnStretchMinWidthProperty,
                                     FixedCellPanel.ColumnStretchModeProperty,
                                     FixedCellPanel.FixedCellCountProperty,
                                     FixedCellPanel.FixedColumnDropMarkPenProperty,
                                     FixedCellPanel.ShowSplitterProperty,
                                     FixedCellPanel.SplitterStyleProperty,
                                     FixedCellPanel.SplitterWidthProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( FlexibleCell ), BrowsableAttribute.No,
                                     FlexibleCell.DefaultContentProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ForeignKeyConfiguration ), BrowsableAttribute.No,
                                     ForeignKeyConfiguration.ItemContainerStyleProperty,
                                     ForeignKeyConfiguration.ItemContainerStyleSelectorProperty );

      // Hides the GroupByControl's Items and ItemsSource together with the string GroupStyle. Its
      // pen, flags, layout members and NoGroupContent are each filed into categories later.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), BrowsableAttribute.No,
                                     "GroupStyle",
                                     "Items",
                                     GroupByControl.ItemsSourceProperty );

      // GroupByItem and HierarchicalGroupByItem hide the same pair: the IsBeingDragged field and
      // the string SortDirection.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByItem ), BrowsableAttribute.No,
                                     GroupByItem.IsBeingDraggedProperty,
                                     "SortDirection" );

      // Hides GroupConfiguration's header, footer, default header-footer type and container-style
      // members. Its indicator style, InitiallyExpanded and UseDefaultHeadersFooters are
      // categorized later.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), BrowsableAttribute.No,
                                     GroupConfiguration.DefaultHeadersFootersTypeProperty,
                                     GroupConfiguration.FootersProperty,
                                     GroupConfiguration.HeadersProperty,
                                     GroupConfiguration.ItemContainerStyleProperty,
                                     GroupConfiguration.ItemContainerStyleSelectorProperty );

      // Hides the header's bound Group and its SelectionStateProperty. The selection brushes and
      // SelectionBehavior are categorized later.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderControl ), BrowsableAttribute.No,
                                     "Group",
                                     GroupHeaderControl.SelectionStateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderFooterItem ), BrowsableAttribute.No,
                                     "Group",
                                     "Template" );

      // All five GroupLevelIndicatorPane members listed are hidden. Its IndentedProperty is left
      // out of this list and is filed under Layout and marked Advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupLevelIndicatorPane ), BrowsableAttribute.No,
                                     GroupLevelIndicatorPane.CurrentIndicatorCountProperty,
                                     GroupLevelIndicatorPane.GroupLevelProperty,
                                     GroupLevelIndicatorPane.IsLeafProperty,
                                     GroupLevelIndicatorPane.ShowIndicatorsProperty,
                                     GroupLevelIndicatorPane.ShowVerticalBorderProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), BrowsableAttribute.No,
                                     "HasGroups" );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByItem ), BrowsableAttribute.No,
                                     HierarchicalGroupByItem.IsBeingDraggedProperty,
                                     "SortDirection" );

      // All three label members of LabeledCellPanel are hidden. Matching label members on StatCell
      // are filed under Common Properties instead.
      DesignTimeHelper.SetAttribute( builder, typeof( LabeledCellPanel ), BrowsableAttribute.No,
                                     LabeledCellPanel.HasLabelProperty,
                                     LabeledCellPanel.LabelPlacementProperty,
                                     LabeledCellPanel.LabelSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( LevelGroupConfigurationSelector ), BrowsableAttribute.No,
                                     "SelectorItems" );

      DesignTimeHelper.SetAttribute( builder, typeof( LevelGroupConfigurationSelectorItem ), BrowsableAttribute.No,
                                     "IsSealed" );

      // Hides nearly every cell, editor, grouping, sorting, width and culture member that
      // MergedColumn gets from ColumnBase, along with child-column, navigation and main-column
      // members given as strings. ChildColumnNamesProperty is not in this list, and the category
      // step files it under Common Properties, so it stays as the visible way to configure a
      // merged column.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumn ), BrowsableAttribute.No,
                                     "AllowAutoFilter",
                                     "AllowGroup",
                                     "AllowSort",
                                     ColumnBase.AutoFilterControlStyleProperty,
                                     ColumnBase.CanBeCurrentWhenReadOnlyProperty,
                                     ColumnBase.CellContentStringFormatProperty,
                                     ColumnBase.CellContentTemplateProperty,
                                     ColumnBase.CellContentTemplateSelectorProperty,
                                     ColumnBase.CellEditorDisplayConditionsProperty,
                                     ColumnBase.CellEditorProperty,
                                     ColumnBase.CellEditorSelectorProperty,
                                     ColumnBase.CellErrorStyleProperty,
                                     ColumnBase.CellSpanningDirectionProperty,
                                     "CellValidationRules",
                                     "ChildColumns",
                                     ColumnBase.DefaultCultureProperty,
                                     "DisplayedValueConverter",
                                     "DisplayedValueConverterParameter",
                                     "DisplayedValueConverterCulture",
                                     ColumnBase.FilteringDistinctValuesProperty,
                                     ColumnBase.GroupConfigurationProperty,
                                     ColumnBase.GroupDescriptionProperty,
                                     ColumnBase.GroupValueStringFormatProperty,
                                     ColumnBase.GroupValueTemplateProperty,
                                     ColumnBase.GroupValueTemplateSelectorProperty,
                                     ColumnBase.HasValidationErrorProperty,
                                     "IsMainColumn",
                                     ColumnBase.MaxWidthProperty,
                                     ColumnBase.MinWidthProperty,
                                     "NextVisibleColumn",
                                     ColumnBase.OverrideReadOnlyForInsertionProperty,
                                     "ParentMergedHeader",
                                     "PreviousVisibleColumn",
                                     ColumnBase.ReadOnlyProperty,
                                     ColumnBase.SortDirectionProperty,
                                     ColumnBase.SortDirectionCycleProperty,
                                     ColumnBase.SortIndexProperty,
                                     ColumnBase.WidthProperty,
                                     "VisibleChildColumns" );

      // Names Level twice in one call, once by the LevelProperty field and once by string.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumnManagerRow ), BrowsableAttribute.No,
                                     MergedColumnManagerRow.LevelProperty,
                                     "Level" );

      // Hides the merged-column editor's thirteen text, tooltip, permission and search properties.
      // The editor's merged-header list comes from its base type and is hidden in the next entry.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumnEditorControl ), BrowsableAttribute.No,
                                     MergedColumnEditorControl.AddButtonToolTipProperty,
                                     MergedColumnEditorControl.CanAddMergedColumnsProperty,
                                     MergedColumnEditorControl.CancelButtonContentProperty,
                                     MergedColumnEditorControl.CanRemoveMergedColumnsProperty,
                                     MergedColumnEditorControl.CanRenameMergedColumnsProperty,
                                     MergedColumnEditorControl.DeleteButtonToolTipProperty,
                                     MergedColumnEditorControl.MoveDownButtonToolTipProperty,
                                     MergedColumnEditorControl.MoveUpButtonToolTipProperty,
                                     MergedColumnEditorControl.OkButtonContentProperty,
                                     MergedColumnEditorControl.RemoveMergedColumnsPopupTextProperty,
                                     MergedColumnEditorControl.RenameButtonToolTipProperty,
                                     MergedColumnEditorControl.SearchTextProperty,
                                     MergedColumnEditorControl.VisibleButtonToolTipProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumnEditorControlBase ), BrowsableAttribute.No,
                                     MergedColumnEditorControlBase.MergedHeadersProperty );

      // Hides the two title properties of the editor's internal grid.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumnEditorDataGridControl ), BrowsableAttribute.No,
                                     MergedColumnEditorDataGridControl.ColumnTitleProperty,
                                     MergedColumnEditorDataGridControl.MergedColumnTitlesProperty );

      // Hides three string-named members of MergedHeader. Its MergedColumns collection stays
      // unhidden and is filed under Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedHeader ), BrowsableAttribute.No,
                                     "ColumnChooserMergedColumns",
                                     "Level",
                                     "VisibleMergedColumns" );

      // The coerced surface configuration and its context field are hidden on
      // MultiSurfaceViewBase.
      DesignTimeHelper.SetAttribute( builder, typeof( MultiSurfaceViewBase ), BrowsableAttribute.No,
                                     MultiSurfaceViewBase.CoercedSurfaceConfigurationProperty,
                                     MultiSurfaceViewBase.SurfaceConfigurationContextProperty );

      // Hides eleven grid-line, splitter, indicator and spanning members of the print table view.
      // The category step still files each of these fields: eight under Appearance, the two
      // brushes under Brushes, FixedColumnCount under Common Properties and CanSpanHorizontally
      // under Layout.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), BrowsableAttribute.No,
                                     PrintTableView.CanSpanHorizontallyProperty,
                                     PrintTableView.FixedColumnSplitterStyleProperty,
                                     PrintTableView.DetailIndicatorWidthProperty,
                                     PrintTableView.FixedColumnCountProperty,
                                     PrintTableView.FixedColumnSplitterWidthProperty,
                                     PrintTableView.GroupLevelIndicatorWidthProperty,
                                     PrintTableView.HorizontalGridLineBrushProperty,
                                     PrintTableView.HorizontalGridLineThicknessProperty,
                                     PrintTableView.ShowFixedColumnSplitterProperty,
                                     PrintTableView.VerticalGridLineBrushProperty,
                                     PrintTableView.VerticalGridLineThicknessProperty );

      // Page number, first and last page flags and the page header and footer collections are
      // hidden. The page style, progress window members and print order are categorized later.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ), BrowsableAttribute.No,
                                     PrintViewBase.CurrentPageNumberProperty,
                                     PrintViewBase.IsPrintingFirstPageProperty,
                                     PrintViewBase.IsPrintingLastPageProperty,
                                     PrintViewBase.PageFootersProperty,
                                     PrintViewBase.PageHeadersProperty );

      // The IScrollInfo-style names again, with Orientation added because this stack panel's list
      // hides it as well.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintVirtualizingStackPanel ), BrowsableAttribute.No,
                                     "CanHorizontallyScroll",
                                     "CanVerticallyScroll",
                                     "ExtentHeight",
                                     "ExtentWidth",
                                     "HorizontalOffset",
                                     "Orientation",
                                     "ScrollOwner",
                                     "VerticalOffset",
                                     "ViewportHeight",
                                     "ViewportWidth" );

      DesignTimeHelper.SetAttribute( builder, typeof( PropertyDetailDescription ), BrowsableAttribute.No,
                                     "PropertyDescriptor" );

      DesignTimeHelper.SetAttribute( builder, typeof( RegionPresenter ), BrowsableAttribute.No,
                                     RegionPresenter.IsCellsHostProperty );

      // Hides Row's cells, editing, validation, selection and parent-foreground state. Its error
      // style, edit triggers, navigation, selection brushes and ReadOnly are categorized later.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), BrowsableAttribute.No,
                                     Row.CellsProperty,
                                     Row.IsValidationErrorRestrictiveProperty,
                                     Row.HasValidationErrorProperty,
                                     Row.IsBeingEditedProperty,
                                     Row.IsCurrentProperty,
                                     Row.IsDirtyProperty,
                                     Row.IsSelectedProperty,
                                     Row.ParentForegroundProperty,
                                     Row.ValidationErrorProperty );

      // The string Cells is hidden next to three RowGroupHeaderControl fields.
      DesignTimeHelper.SetAttribute( builder, typeof( RowGroupHeaderControl ), BrowsableAttribute.No,
                                     "Cells",
                                     RowGroupHeaderControl.RowBackgroundProperty,
                                     RowGroupHeaderControl.RowForegroundProperty,
                                     RowGroupHeaderControl.ShowGroupLabelProperty );

      // Hides the row selector's geometry, state and item-index fields. Its OrientationProperty is
      // left out and is filed under Layout later.
      DesignTimeHelper.SetAttribute( builder, typeof( RowSelector ), BrowsableAttribute.No,
                                     RowSelector.ContainerRectProperty,
                                     RowSelector.HasValidationErrorProperty,
                                     RowSelector.IsBeingEditedProperty,
                                     RowSelector.IsCurrentProperty,
                                     RowSelector.IsPressedProperty,
                                     RowSelector.ItemIndexProperty,
                                     RowSelector.RowTypeProperty );

      // Hides the search control's state, delay and watermark members, including the string
      // IsDefaultControl.
      DesignTimeHelper.SetAttribute( builder, typeof( SearchControl ), BrowsableAttribute.No,
                                     SearchControl.HasSearchTextProperty,
                                     "IsDefaultControl",
                                     SearchControl.IsNextSearchEndedProperty,
                                     SearchControl.IsPreviousSearchEndedProperty,
                                     SearchControl.IsSearchingProperty,
                                     SearchControl.SearchStartDelayProperty,
                                     SearchControl.WatermarkProperty,
                                     SearchControl.WatermarkWhenNotFocusedProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( SpannedCell ), BrowsableAttribute.No,
                                     SpannedCell.CellContainerStyleProperty,
                                     SpannedCell.RowContainerStyleProperty );

      // The five content members are named only by string for SpannedCellConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( SpannedCellConfiguration ), BrowsableAttribute.No,
                                     "ContentTemplate",
                                     "ContentTemplateSelector",
                                     "ContentStringFormat",
                                     "HorizontalContentAlignment",
                                     "VerticalContentAlignment" );

      // All six SpannedCellFragment members listed are hidden by string, so these names rely on
      // matching the type's real member names.
      DesignTimeHelper.SetAttribute( builder, typeof( SpannedCellFragment ), BrowsableAttribute.No,
                                     "Cell",
                                     "Column",
                                     "Content",
                                     "DataGridContext",
                                     "DataItem",
                                     "Row" );

      DesignTimeHelper.SetAttribute( builder, typeof( StatCell ), BrowsableAttribute.No,
                                     StatCell.IsContentBindingAliveProperty );

      // StatGroupHeaderControl and StatRow each hide their own AutoCreateCellsProperty.
      DesignTimeHelper.SetAttribute( builder, typeof( StatGroupHeaderControl ), BrowsableAttribute.No,
                                     StatGroupHeaderControl.AutoCreateCellsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( StatRow ), BrowsableAttribute.No,
                                     StatRow.AutoCreateCellsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( SynchronizedScrollViewer ), BrowsableAttribute.No,
                                     "ScrollOrientation" );

      // Hides fifteen TableView fields. Among them is CanScrollHorizontallyProperty, which the
      // description step gave hand-written text and the category step files under Layout. The
      // grid-line brushes and thicknesses, FixedColumnCount and the splitter members here also
      // receive categories later.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), BrowsableAttribute.No,
                                     TableView.AllowCellSpanningProperty,
                                     TableView.AllowFixedColumnSplitterDragProperty,
                                     TableView.AutoFillLastPageProperty,
                                     TableView.CanScrollHorizontallyProperty,
                                     TableView.FixedColumnSplitterStyleProperty,
                                     TableView.DetailIndicatorWidthProperty,
                                     TableView.FixedColumnCountProperty,
                                     TableView.FixedColumnDropMarkPenProperty,
                                     TableView.FixedColumnSplitterWidthProperty,
                                     TableView.GroupLevelIndicatorWidthProperty,
                                     TableView.HorizontalGridLineBrushProperty,
                                     TableView.HorizontalGridLineThicknessProperty,
                                     TableView.ShowFixedColumnSplitterProperty,
                                     TableView.VerticalGridLineBrushProperty,
                                     TableView.VerticalGridLineThicknessProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TableViewItemsHost ), BrowsableAttribute.No,
                                     "CanHorizontallyScroll",
                                     "CanVerticallyScroll",
                                     "ExtentHeight",
                                     "ExtentWidth",
                                     "HorizontalOffset",
                                     "ScrollOwner",
                                     "VerticalOffset",
                                     "ViewportHeight",
                                     "ViewportWidth" );

      // Only the scroll-bar visibility hint is hidden. The row selector pane members of
      // TableViewScrollViewer go under Appearance later.
      DesignTimeHelper.SetAttribute( builder, typeof( TableViewScrollViewer ), BrowsableAttribute.No,
                                     TableViewScrollViewer.HorizontalScrollBarVisibilityHintProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TreeGridflowView ), BrowsableAttribute.No,
                                     TreeGridflowView.AllowMultiContextCellSpanningProperty );

      // Hides UIViewBase's cursor and drop-mark fields and the scroll-tip template selector. The
      // selector is still filed under Appearance and marked Advanced in later steps.
      DesignTimeHelper.SetAttribute( builder, typeof( UIViewBase ), BrowsableAttribute.No,
                                     UIViewBase.ScrollTipContentTemplateSelectorProperty,
                                     UIViewBase.BusyCursorProperty,
                                     UIViewBase.CannotDropDraggedElementCursorProperty,
                                     UIViewBase.ColumnResizeWestEastCursorProperty,
                                     UIViewBase.RemovingGroupCursorProperty,
                                     UIViewBase.DropMarkOrientationProperty,
                                     UIViewBase.DropMarkPenProperty );

      // The second UnboundColumn entry. It adds four members not listed in the first one, and both
      // sets are registered on the same builder.
      DesignTimeHelper.SetAttribute( builder, typeof( UnboundColumn ), BrowsableAttribute.No,
                                     ColumnBase.CellEditorSelectorProperty,
                                     ColumnBase.FilteringDistinctValuesProperty,
                                     ColumnBase.OverrideReadOnlyForInsertionProperty,
                                     ColumnBase.SortDirectionCycleProperty );

      // Hides ViewBase members named like WPF element properties, such as AllowDrop, Cursor,
      // DataContext, IsEnabled, Language and ToolTip, through ViewBase's own fields, plus the four
      // header and footer collections. The call after this one covers the focus, mouse and stylus
      // state.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), BrowsableAttribute.No,
                                     ViewBase.AllowDropProperty,
                                     "CommandBindings",
                                     ViewBase.ContextMenuProperty,
                                     ViewBase.CursorProperty,
                                     ViewBase.DataContextProperty,
                                     ViewBase.FocusableProperty,
                                     ViewBase.FocusVisualStyleProperty,
                                     ViewBase.ForceCursorProperty,
                                     ViewBase.InputScopeProperty,
                                     ViewBase.IsEnabledProperty,
                                     ViewBase.IsLastItemProperty,
                                     ViewBase.LanguageProperty,
                                     "Resources",
                                     ViewBase.ToolTipProperty,
                                     ViewBase.FixedHeadersProperty,
                                     ViewBase.HeadersProperty,
                                     ViewBase.FootersProperty,
                                     ViewBase.FixedFootersProperty );

      // A second ViewBase entry for transient input and capture state and two string names.
      // Together with the previous call, it leaves the glyphs, Theme and the two common flags as
      // the ViewBase members categorized later.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), BrowsableAttribute.No,
                                     "HasAnimatedProperties",
                                     ViewBase.IsFocusedProperty,
                                     "IsInputMethodEnabled",
                                     ViewBase.IsKeyboardFocusedProperty,
                                     ViewBase.IsKeyboardFocusWithinProperty,
                                     ViewBase.IsMouseCapturedProperty,
                                     ViewBase.IsMouseCaptureWithinProperty,
                                     ViewBase.IsMouseDirectlyOverProperty,
                                     ViewBase.IsMouseOverProperty,
                                     "IsSealed",
                                     ViewBase.IsStylusCapturedProperty,
                                     ViewBase.IsStylusCaptureWithinProperty,
                                     ViewBase.IsStylusDirectlyOverProperty,
                                     ViewBase.IsStylusOverProperty );

      // VirtualizingCardPanel and VirtualizingStackPanel each repeat the nine scrolling names.
      // Their orientation, size and border members are categorized later.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), BrowsableAttribute.No,
                                     "CanHorizontallyScroll",
                                     "CanVerticallyScroll",
                                     "ExtentHeight",
                                     "ExtentWidth",
                                     "HorizontalOffset",
                                     "ScrollOwner",
                                     "VerticalOffset",
                                     "ViewportHeight",
                                     "ViewportWidth" );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), BrowsableAttribute.No,
                                     "CanHorizontallyScroll",
                                     "CanVerticallyScroll",
                                     "ExtentHeight",
                                     "ExtentWidth",
                                     "HorizontalOffset",
                                     "ScrollOwner",
                                     "VerticalOffset",
                                     "ViewportHeight",
                                     "ViewportWidth" );
    }

    /// <summary>
    /// AttachedPropertyBrowsableForChildrenAttribute is the WPF attribute that limits where an
    /// attached property is offered to elements under its owner. Setting IncludeDescendants to true
    /// widens that from direct children to all descendants.
    /// </summary>
    static void SetAttachedPropertiesBrowsableAttributes( AttributeTableBuilder builder )
    {
      // One attribute instance is configured before use, because IncludeDescendants is a settable
      // property rather than a constructor argument.
      AttachedPropertyBrowsableForChildrenAttribute attachedPropertyBrowsableForChildren = new AttachedPropertyBrowsableForChildrenAttribute();
      attachedPropertyBrowsableForChildren.IncludeDescendants = true;

      // The only attached-property entry. Cell.IsCellFocusScopeProperty is also in Cell's
      // Browsable No list, so this field carries both attributes.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), attachedPropertyBrowsableForChildren, Cell.IsCellFocusScopeProperty );
    }

    /// <summary>
    /// Groups properties into property-window categories using three custom CategoryAttribute
    /// instances built here and the standard Appearance, Behavior and Layout ones. Each instance is
    /// created once and passed to many calls, so the same object is shared by every member in its
    /// group. Several members hidden in the browsable step, such as CardView's title templates and
    /// most TableView and PrintTableView grid-line members, still receive a category here.
    /// </summary>
    static void SetCategoryAttributes( AttributeTableBuilder builder )
    {
      // Common Properties is the group most entries use for core settings such as FieldName,
      // Title, Columns, ReadOnly and the stat and filter criterion members.
      CategoryAttribute commonCategory = new CategoryAttribute( "Common Properties" );
      // Content is used for AutoFilterControl's field name and column, ColumnBase's cell, editor,
      // group value and title templates and formats, and RegionPresenter's Content.
      CategoryAttribute contentCategory = new CategoryAttribute( "Content" );
      // Holds the background, foreground, selection and grid-line brush members of CardView, Cell,
      // GroupHeaderControl, PrintTableView, Row, TableView and VirtualizingStackPanel under the
      // name Brushes.
      CategoryAttribute nonPublicBrushesCategory = new CategoryAttribute( "Brushes" );

      // AndFilterCriterion and OrFilterCriterion both file their two criterion members under
      // Common Properties. The advanced step marks the same four names Advanced, and
      // NotFilterCriterion's single member is handled the same way in both steps.
      DesignTimeHelper.SetAttribute( builder, typeof( AndFilterCriterion ), commonCategory,
                                     "FirstFilterCriterion",
                                     "SecondFilterCriterion" );

      // A reusable local set to Appearance. It is set to Appearance again before the Cell entry,
      // so both uses refer to the same standard instance.
      CategoryAttribute category = CategoryAttribute.Appearance;

      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), category,
                                     AutoFilterControl.ClearAutoFilterTextProperty,
                                     AutoFilterControl.SelectAllAutoFilterTextProperty );

      // AutoFilterColumnProperty goes under Content even though the browsable step hides it and
      // the advanced step marks it Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), contentCategory,
                                     AutoFilterControl.AutoFilterFieldNameProperty,
                                     AutoFilterControl.AutoFilterColumnProperty );

      // The CardView title templates go under Appearance here, after the browsable step hid them.
      // CardWidth and SeparatorLinePen are in the same list but were not hidden.
      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), CategoryAttribute.Appearance,
                                     CardView.CardTitleTemplateProperty,
                                     CardView.CardWidthProperty,
                                     CardView.FilterCardTitleTemplateProperty,
                                     CardView.InsertionCardTitleTemplateProperty,
                                     CardView.SeparatorLinePenProperty,
                                     CardView.StatCardTitleTemplateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), CategoryAttribute.Behavior,
                                     CardView.AllowCardResizeProperty,
                                     CardView.HideEmptyCellsProperty );

      // CardView's title background and foreground go under Brushes, though the browsable step
      // also hid both.
      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), nonPublicBrushesCategory,
                                     CardView.CardTitleBackgroundProperty,
                                     CardView.CardTitleForegroundProperty );

      // CardViewItemsHost spreads three groups over three calls: the separator pen under
      // Appearance, Orientation under Layout, and the resize and fixed-size flags under Common
      // Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( CardViewItemsHost ), CategoryAttribute.Appearance,
                                     CardViewItemsHost.SeparatorLinePenProperty );
      DesignTimeHelper.SetAttribute( builder, typeof( CardViewItemsHost ), CategoryAttribute.Layout,
                                     CardViewItemsHost.OrientationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( CardViewItemsHost ), commonCategory,
                                     CardViewItemsHost.AllowCardResizeProperty,
                                     CardViewItemsHost.FixedSizeProperty );

      category = CategoryAttribute.Appearance;

      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), category,
                                     Cell.CellErrorStyleProperty );

      // The first of two Brushes entries for Cell. This one holds the current-cell colors, and a
      // later one adds the four selection colors.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), nonPublicBrushesCategory,
                                     Cell.CurrentBackgroundProperty,
                                     Cell.CurrentForegroundProperty );

      // CellValidationRules is given as a string both here and in ColumnBase's Common Properties
      // list, and both are marked Advanced in the advanced step.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), commonCategory,
                                     "CellValidationRules",
                                     Cell.ReadOnlyProperty );

      // ActivationGestures and EditTemplate are CellEditor's only categorized members, both given
      // by string.
      DesignTimeHelper.SetAttribute( builder, typeof( CellEditor ), commonCategory,
                                     "ActivationGestures",
                                     "EditTemplate" );

      // Files ForeignKeyConfigurationProperty next to the three string-named flags that the
      // browsable step made visible on Column, so all four share the Behavior group.
      DesignTimeHelper.SetAttribute( builder, typeof( Column ), CategoryAttribute.Behavior,
                                     Column.ForeignKeyConfigurationProperty,
                                     "AllowAutoFilter",
                                     "AllowGroup",
                                     "AllowSort" );

      // ColumnBase members are split over Appearance, Behavior, Layout, Common Properties and
      // Content in five calls, and no name appears in more than one of those five lists.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), CategoryAttribute.Appearance,
                                     ColumnBase.AutoFilterControlStyleProperty,
                                     ColumnBase.CellErrorStyleProperty,
                                     ColumnBase.TextTrimmingProperty,
                                     ColumnBase.TextWrappingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), CategoryAttribute.Behavior,
                                     ColumnBase.CellEditorDisplayConditionsProperty,
                                     ColumnBase.OverrideReadOnlyForInsertionProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), CategoryAttribute.Layout,
                                     ColumnBase.CellHorizontalContentAlignmentProperty,
                                     ColumnBase.CellVerticalContentAlignmentProperty,
                                     ColumnBase.MaxWidthProperty,
                                     ColumnBase.MinWidthProperty,
                                     ColumnBase.WidthProperty );

      // IsMainColumn is named by string here, gets a DefaultValueAttribute in a later step, and is
      // hidden on MergedColumn.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), commonCategory,
                                     "CellValidationRules",
                                     ColumnBase.ShowInColumnChooserProperty,
                                     ColumnBase.FieldNameProperty,
                                     "IsMainColumn",
                                     ColumnBase.CanBeCurrentWhenReadOnlyProperty,
                                     ColumnBase.CellRecyclingGroupProperty,
                                     ColumnBase.DefaultCultureProperty,
                                     ColumnBase.ReadOnlyProperty,
                                     ColumnBase.TitleProperty,
                                     ColumnBase.VisibleProperty,
                                     ColumnBase.VisiblePositionProperty );

      // The three DisplayedValueConverter names are strings, while the other nine entries are
      // ColumnBase fields.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), contentCategory,
                                     ColumnBase.CellContentStringFormatProperty,
                                     ColumnBase.CellContentTemplateProperty,
                                     ColumnBase.CellContentTemplateSelectorProperty,
                                     ColumnBase.CellEditorProperty,
                                     "DisplayedValueConverter",
                                     "DisplayedValueConverterParameter",
                                     "DisplayedValueConverterCulture",
                                     ColumnBase.GroupValueStringFormatProperty,
                                     ColumnBase.GroupValueTemplateProperty,
                                     ColumnBase.GroupValueTemplateSelectorProperty,
                                     ColumnBase.TitleTemplateProperty,
                                     ColumnBase.TitleTemplateSelectorProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserContextMenu ), commonCategory,
                                     ColumnChooserContextMenu.SortOrderProperty );

      // The four ColumnManagerRow permission fields go under Behavior, next to the chooser
      // template under Appearance in the call after this one.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerRow ), CategoryAttribute.Behavior,
                                     ColumnManagerRow.AllowAutoFilterProperty,
                                     ColumnManagerRow.AllowColumnReorderProperty,
                                     ColumnManagerRow.AllowColumnResizeProperty,
                                     ColumnManagerRow.AllowSortProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerRow ), CategoryAttribute.Appearance,
                                     ColumnManagerRow.ColumnChooserTemplateProperty );

      // Each of the surface configuration types below files its region configuration fields under
      // Common Properties. CompleteSurfaceConfiguration lists all three regions: image, data and
      // title.
      DesignTimeHelper.SetAttribute( builder, typeof( CompleteSurfaceConfiguration ), commonCategory,
                                     CompleteSurfaceConfiguration.ImageRegionConfigurationProperty,
                                     CompleteSurfaceConfiguration.DataRegionConfigurationProperty,
                                     CompleteSurfaceConfiguration.TitleRegionConfigurationProperty );

      // IncludeNullValues is the only categorized member of CountFunction, given by string.
      DesignTimeHelper.SetAttribute( builder, typeof( CountFunction ), commonCategory,
                                     "IncludeNullValues" );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), CategoryAttribute.Appearance,
                                     DataGridControl.CellErrorStyleProperty,
                                     DataGridControl.ViewProperty );

      // The longest Behavior list. Its last three fields come after a blank line inside the same
      // argument list, so they belong to this one call.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), CategoryAttribute.Behavior,
                                     DataGridControl.AllowDragProperty,
                                     DataGridControl.AllowSearchProperty,
                                     DataGridControl.AutoCreateForeignKeyConfigurationsProperty,
                                     DataGridControl.AutoScrollCurrentItemProperty,
                                     DataGridControl.CellEditorDisplayConditionsProperty,
                                     DataGridControl.DragBehaviorProperty,
                                     DataGridControl.EditTriggersProperty,
                                     DataGridControl.HideSelectionProperty,
                                     DataGridControl.IsCopyCommandEnabledProperty,
                                     DataGridControl.IsDeleteCommandEnabledProperty,
                                     DataGridControl.IsGroupSelectionEnabledProperty,
                                     DataGridControl.IsRefreshCommandEnabledProperty,
                                     DataGridControl.ItemScrollingBehaviorProperty,
                                     DataGridControl.NavigationBehaviorProperty,
                                     DataGridControl.MaxGroupLevelsProperty,
                                     DataGridControl.MaxSortLevelsProperty,
                                     DataGridControl.PagingBehaviorProperty,
                                     DataGridControl.SelectionModeProperty,
                                     DataGridControl.SelectionUnitProperty,
                                     DataGridControl.UpdateSourceTriggerProperty,

                                     DataGridControl.AutoRemoveColumnsAndDetailConfigurationsProperty,
                                     DataGridControl.SynchronizeSelectionWithCurrentProperty,
                                     DataGridControl.SynchronizeCurrentProperty );

      // Columns, AutoCreateColumns, the default and detail configurations,
      // ItemsSourceNameTemplate, AllowDetailToggle and SelectedIndex go under Common Properties
      // here, and the advanced step also marks them Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), commonCategory,
                                     DataGridControl.AllowDetailToggleProperty,
                                     DataGridControl.AutoCreateColumnsProperty,
                                     DataGridControl.AutoCreateDetailConfigurationsProperty,
                                     DataGridControl.ColumnsProperty,
                                     DataGridControl.DefaultDetailConfigurationProperty,
                                     DataGridControl.DefaultGroupConfigurationProperty,
                                     DataGridControl.DetailConfigurationsProperty,
                                     "ItemsSourceName",
                                     DataGridControl.ItemsSourceNameTemplateProperty,
                                     DataGridControl.MergedHeadersProperty,
                                     DataGridControl.ReadOnlyProperty,
                                     DataGridControl.SelectedIndexProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridForeignKeyDescription ), commonCategory,
                                     DataGridForeignKeyDescription.ForeignKeyConverterProperty,
                                     DataGridForeignKeyDescription.ItemsSourceProperty,
                                     DataGridForeignKeyDescription.ValuePathProperty,
                                     DataGridForeignKeyDescription.DisplayMemberPathProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridGroupDescription ), commonCategory,
                                     "GroupConfiguration",
                                     "PropertyName" );

      // DataGridCollectionView's ItemProperties and StatFunctions go under Common Properties.
      // UpdateChangedPropertyStatsOnly is filed under Behavior for both the view and the view
      // source.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionView ), commonCategory,
                                     "ItemProperties",
                                     "StatFunctions" );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionView ), CategoryAttribute.Behavior,
                                     "UpdateChangedPropertyStatsOnly" );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSource ), CategoryAttribute.Behavior,
                                     "UpdateChangedPropertyStatsOnly" );

      // Eight DataGridCollectionViewSourceBase fields controlling automatic creation, filtering
      // and distinct values share the Behavior group.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSourceBase ), CategoryAttribute.Behavior,
                                     DataGridCollectionViewSourceBase.AutoCreateDetailDescriptionsProperty,
                                     DataGridCollectionViewSourceBase.AutoCreateForeignKeyDescriptionsProperty,
                                     DataGridCollectionViewSourceBase.AutoCreateItemPropertiesProperty,
                                     DataGridCollectionViewSourceBase.AutoFilterModeProperty,
                                     DataGridCollectionViewSourceBase.DefaultCalculateDistinctValuesProperty,
                                     DataGridCollectionViewSourceBase.DistinctValuesConstraintProperty,
                                     DataGridCollectionViewSourceBase.DistinctValuesUpdateModeProperty,
                                     DataGridCollectionViewSourceBase.FilterCriteriaModeProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemProperty ), commonCategory,
                                     "PropertyDescriptor",
                                     "ValuePath",
                                     "ValueXPath" );

      // Fourteen string names on DataGridItemPropertyBase go under Common Properties. None are
      // compile-checked, and the browsable step hides six other strings on the same type.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemPropertyBase ), commonCategory,
                                     "CalculateDistinctValues",
                                     "Converter",
                                     "ConverterCulture",
                                     "ConverterParameter",
                                     "DataType",
                                     "ForeignKeyDescription",
                                     "IsReadOnly",
                                     "MaxDistinctValues",
                                     "Name",
                                     "OverrideReadOnlyForInsertion",
                                     "Title",
                                     "Synonym",
                                     "GroupSortStatResultPropertyName",
                                     "GroupSortStatResultComparer" );

      // The four paging and commit fields of the virtualizing view source go under Behavior here
      // and are marked Advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingCollectionViewSourceBase ), CategoryAttribute.Behavior,
                                     DataGridVirtualizingCollectionViewSourceBase.CommitModeProperty,
                                     DataGridVirtualizingCollectionViewSourceBase.PageSizeProperty,
                                     DataGridVirtualizingCollectionViewSourceBase.PreemptivePageQueryRatioProperty,
                                     DataGridVirtualizingCollectionViewSourceBase.MaxRealizedItemCountProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataTableForeignKeyDescription ), commonCategory,
                                     DataTableForeignKeyDescription.ForeignKeyConstraintProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), CategoryAttribute.Appearance,
                                     DefaultDetailConfiguration.DetailIndicatorStyleProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), CategoryAttribute.Behavior,
                                     DefaultDetailConfiguration.IsDeleteCommandEnabledProperty,
                                     DefaultDetailConfiguration.MaxGroupLevelsProperty,
                                     DefaultDetailConfiguration.MaxSortLevelsProperty );

      // Four fields share Common Properties for the default detail configuration. One of them is
      // taken from DataGridControl rather than from DefaultDetailConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), commonCategory,
                                     DefaultDetailConfiguration.AllowDetailToggleProperty,
                                     DataGridControl.AutoCreateForeignKeyConfigurationsProperty,
                                     DefaultDetailConfiguration.DefaultGroupConfigurationProperty,
                                     DefaultDetailConfiguration.UseDefaultHeadersFootersProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), CategoryAttribute.Appearance,
                                     DetailConfiguration.DetailIndicatorStyleProperty );

      // The DetailConfiguration Behavior group adds AutoRemoveColumnsAndDetailConfigurations to
      // the three members it shares with the default configuration.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), CategoryAttribute.Behavior,
                                     DetailConfiguration.IsDeleteCommandEnabledProperty,
                                     DetailConfiguration.MaxGroupLevelsProperty,
                                     DetailConfiguration.MaxSortLevelsProperty,
                                     DetailConfiguration.AutoRemoveColumnsAndDetailConfigurationsProperty );


      // DetailConfiguration's Common Properties list has fourteen fields. Columns,
      // AutoCreateColumns, the default and detail configurations, and TitleTemplate are also
      // marked Advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ),
                                     commonCategory,
                                     DetailConfiguration.AllowDetailToggleProperty,
                                     DetailConfiguration.AutoCreateColumnsProperty,
                                     DetailConfiguration.AutoCreateDetailConfigurationsProperty,
                                     DetailConfiguration.AutoCreateForeignKeyConfigurationsProperty,
                                     DetailConfiguration.ColumnsProperty,
                                     DetailConfiguration.DefaultDetailConfigurationProperty,
                                     DetailConfiguration.DefaultGroupConfigurationProperty,
                                     DetailConfiguration.DetailConfigurationsProperty,
                                     DetailConfiguration.MergedHeadersProperty,
                                     DetailConfiguration.RelationNameProperty,
                                     DetailConfiguration.TitleProperty,
                                     DetailConfiguration.TitleTemplateProperty,
                                     DetailConfiguration.UseDefaultHeadersFootersProperty,
                                     DetailConfiguration.VisibleProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( FieldNameGroupConfigurationSelectorItem ), commonCategory,
                                     "FieldName",
                                     "GroupConfiguration" );

      // FilterEditorTemplateProperty goes under Behavior here and is marked Advanced in the
      // advanced step.
      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), CategoryAttribute.Behavior,
                                     FilterCell.FilterEditorTemplateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), commonCategory,
                                     FilterCell.ClearFilterButtonVisibilityProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( FilterRow ), commonCategory,
                                     FilterRow.ApplyFilterDelayProperty,
                                     FilterRow.ClearFilterButtonVisibilityProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( FlexibleRow ), commonCategory,
                                     FlexibleRow.ContentProperty );

      // All nine ForeignKeyConfiguration fields listed here, including the value converter and its
      // parameter and culture, go under Common Properties. Its container style members were hidden
      // earlier.
      DesignTimeHelper.SetAttribute( builder, typeof( ForeignKeyConfiguration ), commonCategory,
                                     ForeignKeyConfiguration.DisplayMemberPathProperty,
                                     ForeignKeyConfiguration.ForeignKeyConverterProperty,
                                     ForeignKeyConfiguration.ValuePathProperty,
                                     ForeignKeyConfiguration.ItemsSourceProperty,
                                     ForeignKeyConfiguration.ForeignKeyValueConverterProperty,
                                     ForeignKeyConfiguration.ForeignKeyValueConverterParameterProperty,
                                     ForeignKeyConfiguration.ForeignKeyValueConverterCultureProperty,
                                     ForeignKeyConfiguration.UseDefaultFilterCriterionProperty,
                                     ForeignKeyConfiguration.UseDisplayedValueWhenExportingProperty );

      // GroupByControl is split four ways: pen under Appearance, permissions under Behavior, stair
      // and line geometry under Layout, and NoGroupContent under Common Properties.
      // HierarchicalGroupByControl and HierarchicalGroupByControlNode repeat the split below. The
      // Layout members of all three are also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), CategoryAttribute.Appearance,
                                     GroupByControl.ConnectionLinePenProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), CategoryAttribute.Behavior,
                                     GroupByControl.AllowGroupingModificationProperty,
                                     GroupByControl.AllowSortProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), CategoryAttribute.Layout,
                                     GroupByControl.ConnectionLineAlignmentProperty,
                                     GroupByControl.ConnectionLineOffsetProperty,
                                     GroupByControl.StairHeightProperty,
                                     GroupByControl.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), commonCategory,
                                     GroupByControl.NoGroupContentProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), CategoryAttribute.Appearance,
                                     GroupConfiguration.GroupLevelIndicatorStyleProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), CategoryAttribute.Behavior,
                                     GroupConfiguration.InitiallyExpandedProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), commonCategory,
                                     GroupConfiguration.UseDefaultHeadersFootersProperty );

      // The four selection brushes of GroupHeaderControl go under Brushes, while SelectionBehavior
      // goes under Behavior in the call after this one.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderControl ), nonPublicBrushesCategory,
                                     GroupHeaderControl.InactiveSelectionBackgroundProperty,
                                     GroupHeaderControl.InactiveSelectionForegroundProperty,
                                     GroupHeaderControl.SelectionBackgroundProperty,
                                     GroupHeaderControl.SelectionForegroundProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderControl ), CategoryAttribute.Behavior,
                                     GroupHeaderControl.SelectionBehaviorProperty );

      // The template and VisibleWhenCollapsed members of header-footer item templates are named by
      // string. Template is also marked Advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderFooterItemTemplate ), commonCategory,
                                     "Template",
                                     "VisibleWhenCollapsed" );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupLevelIndicatorPane ), CategoryAttribute.Layout,
                                     GroupLevelIndicatorPane.IndentedProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), CategoryAttribute.Appearance,
                                     HierarchicalGroupByControl.ConnectionLinePenProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), CategoryAttribute.Behavior,
                                     HierarchicalGroupByControl.AllowGroupingModificationProperty,
                                     HierarchicalGroupByControl.AllowSortProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), CategoryAttribute.Layout,
                                     HierarchicalGroupByControl.ConnectionLineAlignmentProperty,
                                     HierarchicalGroupByControl.ConnectionLineOffsetProperty,
                                     HierarchicalGroupByControl.StairHeightProperty,
                                     HierarchicalGroupByControl.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), commonCategory,
                                     HierarchicalGroupByControl.NoGroupContentProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), CategoryAttribute.Appearance,
                                     HierarchicalGroupByControlNode.ConnectionLinePenProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), CategoryAttribute.Behavior,
                                     HierarchicalGroupByControlNode.AllowGroupingModificationProperty,
                                     HierarchicalGroupByControlNode.AllowSortProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), CategoryAttribute.Layout,
                                     HierarchicalGroupByControlNode.ConnectionLineAlignmentProperty,
                                     HierarchicalGroupByControlNode.ConnectionLineOffsetProperty,
                                     HierarchicalGroupByControlNode.StairHeightProperty,
                                     HierarchicalGroupByControlNode.StairSpacingProperty );

      // The hierarchical node lists one member the two controls do not: TitleProperty, added next
      // to NoGroupContent.
      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), commonCategory,
                                     HierarchicalGroupByControlNode.NoGroupContentProperty,
                                     HierarchicalGroupByControlNode.TitleProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ImageAndDataSurfaceConfiguration ), commonCategory,
                                     ImageAndDataSurfaceConfiguration.ImageRegionConfigurationProperty,
                                     ImageAndDataSurfaceConfiguration.DataRegionConfigurationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ImageAndTitleSurfaceConfiguration ), commonCategory,
                                     ImageAndTitleSurfaceConfiguration.ImageRegionConfigurationProperty,
                                     ImageAndTitleSurfaceConfiguration.TitleRegionConfigurationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ImageSurfaceConfiguration ), commonCategory,
                                     ImageSurfaceConfiguration.ImageRegionConfigurationProperty );

      // InsertionModeProperty is the only InsertionRow member placed in a category.
      DesignTimeHelper.SetAttribute( builder, typeof( InsertionRow ), CategoryAttribute.Behavior,
                                     InsertionRow.InsertionModeProperty );

      // KeyActivationGesture's three key members are named by string and grouped as Common
      // Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( KeyActivationGesture ), commonCategory,
                                     "Key",
                                     "Modifiers",
                                     "SystemKey" );

      DesignTimeHelper.SetAttribute( builder, typeof( LevelGroupConfigurationSelectorItem ), commonCategory,
                                     "GroupConfiguration",
                                     "Level" );

      DesignTimeHelper.SetAttribute( builder, typeof( DataSurfaceConfiguration ), commonCategory,
                                     DataSurfaceConfiguration.DataRegionConfigurationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ModeFunction ), commonCategory,
                                     "AllowMultimodal" );

      DesignTimeHelper.SetAttribute( builder, typeof( MultimodalResultConverter ), commonCategory,
                                     "Separator" );

      DesignTimeHelper.SetAttribute( builder, typeof( NotFilterCriterion ), commonCategory,
                                     "FilterCriterion" );

      DesignTimeHelper.SetAttribute( builder, typeof( OrFilterCriterion ), commonCategory,
                                     "FirstFilterCriterion",
                                     "SecondFilterCriterion" );

      // ChildColumnNamesProperty stays visible for MergedColumn because the browsable step hid
      // only the string ChildColumns. It is filed under Common Properties here.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumn ), commonCategory,
                                     MergedColumn.ChildColumnNamesProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( MergedHeader ), commonCategory,
                                     "MergedColumns" );

      // The decorator's AxisProperty goes under Layout and is marked Advanced in the next step.
      DesignTimeHelper.SetAttribute( builder, typeof( PassiveLayoutDecorator ), CategoryAttribute.Layout,
                                     PassiveLayoutDecorator.AxisProperty );

      // Eight PrintTableView fields go under Appearance. IsAlternatingRowStyleEnabled is the only
      // one the browsable step did not hide.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), CategoryAttribute.Appearance,
                                     PrintTableView.DetailIndicatorWidthProperty,
                                     PrintTableView.FixedColumnSplitterStyleProperty,
                                     PrintTableView.FixedColumnSplitterWidthProperty,
                                     PrintTableView.GroupLevelIndicatorWidthProperty,
                                     PrintTableView.HorizontalGridLineThicknessProperty,
                                     PrintTableView.IsAlternatingRowStyleEnabledProperty,
                                     PrintTableView.ShowFixedColumnSplitterProperty,
                                     PrintTableView.VerticalGridLineThicknessProperty );

      // The two print grid-line brushes go under Brushes even though the browsable step hid them
      // on PrintTableView.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), nonPublicBrushesCategory,
                                                                     PrintTableView.HorizontalGridLineBrushProperty,
                                                                     PrintTableView.VerticalGridLineBrushProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), commonCategory,
                                     PrintTableView.FixedColumnCountProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), CategoryAttribute.Layout,
                                     PrintTableView.CanSpanHorizontallyProperty );

      // PrintViewBase's page style and progress window members go under Appearance.
      // ProgressWindowDescription also gets a StringConverter in the type-converter step.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ), CategoryAttribute.Appearance,
                                     PrintViewBase.PageStyleProperty,
                                     PrintViewBase.ProgressWindowContentTemplateProperty,
                                     PrintViewBase.ProgressWindowDescriptionProperty,
                                     PrintViewBase.ProgressWindowStyleProperty,
                                     PrintViewBase.ProgressWindowTitleProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ), CategoryAttribute.Layout,
                                     PrintViewBase.PagePrintOrderProperty );

      // Five RegionConfiguration fields and the string ShowCellTitles go under Common Properties,
      // and TemplateProperty is marked Advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( RegionConfiguration ), commonCategory,
                                     RegionConfiguration.FieldNamesProperty,
                                     RegionConfiguration.ImageStretchProperty,
                                     RegionConfiguration.ImageStretchDirectionProperty,
                                     RegionConfiguration.ReadOnlyProperty,
                                     "ShowCellTitles",
                                     RegionConfiguration.TemplateProperty );

      // RegionPresenter spreads its members over Common Properties and Content, and the browsable
      // step hides its IsCellsHostProperty.
      DesignTimeHelper.SetAttribute( builder, typeof( RegionPresenter ), commonCategory,
                                     RegionPresenter.ImageStretchProperty,
                                     RegionPresenter.ImageStretchDirectionProperty,
                                     RegionPresenter.IsDefaultRegionProperty,
                                     RegionPresenter.ReadOnlyProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( RegionPresenter ), contentCategory,
                                     "Content" );

      DesignTimeHelper.SetAttribute( builder, typeof( RelationalFilterCriterion ), commonCategory,
                                     "Value" );

      // The second Brushes entry for Cell adds the four selection colors to the current-cell
      // colors filed earlier in this method.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), nonPublicBrushesCategory,
                                     Cell.InactiveSelectionBackgroundProperty,
                                     Cell.InactiveSelectionForegroundProperty,
                                     Cell.SelectionBackgroundProperty,
                                     Cell.SelectionForegroundProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), CategoryAttribute.Appearance,
                                     Row.CellErrorStyleProperty );

      // Row's Behavior group takes the display-conditions field from DataGridControl and the
      // edit-trigger and navigation fields from Row.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), CategoryAttribute.Behavior,
                                     DataGridControl.CellEditorDisplayConditionsProperty,
                                     Row.EditTriggersProperty,
                                     Row.NavigationBehaviorProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), nonPublicBrushesCategory,
                                     Row.InactiveSelectionBackgroundProperty,
                                     Row.InactiveSelectionForegroundProperty,
                                     Row.SelectionBackgroundProperty,
                                     Row.SelectionForegroundProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), commonCategory,
                                     Row.ReadOnlyProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( RowSelector ), CategoryAttribute.Layout,
                                     RowSelector.OrientationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( RowSelectorPane ), CategoryAttribute.Layout,
                                     RowSelectorPane.OrientationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( SourceDataConverter ), commonCategory,
                                     "SourceSupportsDBNull" );

      // All five StaircasePanel layout members, including its connection-line pen, go under
      // Layout.
      DesignTimeHelper.SetAttribute( builder, typeof( StaircasePanel ), CategoryAttribute.Layout,
                                     StaircasePanel.ConnectionLineAlignmentProperty,
                                     StaircasePanel.ConnectionLineOffsetProperty,
                                     StaircasePanel.ConnectionLinePenProperty,
                                     StaircasePanel.StairHeightProperty,
                                     StaircasePanel.StairSpacingProperty );

      // StandardDeviationFunction and VarianceFunction share the string EntirePopulation under
      // Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( StandardDeviationFunction ), commonCategory,
                                     "EntirePopulation" );

      // StatCell files its label and result converter members under Common Properties.
      // ResultConverterParameter gets a StringConverter in the type-converter step.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCell ), commonCategory,
                                     StatCell.LabelProperty,
                                     StatCell.LabelPlacementProperty,
                                     StatCell.LabelSpacingProperty,
                                     StatCell.ResultConverterProperty,
                                     StatCell.ResultConverterCultureProperty,
                                     StatCell.ResultConverterParameterProperty,
                                     StatCell.ResultPropertyNameProperty );

      // StatCellConfiguration's export name, label, result name and string format members share
      // Common Properties. StringFormatCulture gets a CultureInfoConverter later.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCellConfiguration ), commonCategory,
                                     StatCellConfiguration.ExportFieldNameProperty,
                                     StatCellConfiguration.LabelProperty,
                                     StatCellConfiguration.LabelPlacementProperty,
                                     StatCellConfiguration.ResultPropertyNameProperty,
                                     StatCellConfiguration.StringFormatProperty,
                                     StatCellConfiguration.StringFormatCultureProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( StatFunction ), commonCategory,
                                     "ResultPropertyName",
                                     "SourcePropertyName" );

      // The three message properties of StatResultConverter are named by string.
      DesignTimeHelper.SetAttribute( builder, typeof( StatResultConverter ), commonCategory,
                                     "DivisionByZeroMessage",
                                     "InvalidValueMessage",
                                     "OverflowMessage" );

      DesignTimeHelper.SetAttribute( builder, typeof( StringFormatConverter ), commonCategory,
                                     "FormatProvider" );

      DesignTimeHelper.SetAttribute( builder, typeof( SurfaceConfiguration ), commonCategory,
                                     SurfaceConfiguration.AutoFillDefaultRegionProperty );

      // Twenty-one TableView fields go under Appearance, covering search glyphs, splitter and
      // indicator widths, grid-line thickness, cursors and the row selector pane. Several of the
      // glyph fields are also marked Advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), CategoryAttribute.Appearance,
                                     TableView.ClearSearchButtonGlyphProperty,
                                     TableView.CloseSearchButtonGlyphProperty,
                                     TableView.DetailIndicatorWidthProperty,
                                     TableView.FixedColumnSplitterDraggedCursorProperty,
                                     TableView.FixedColumnDropMarkPenProperty,
                                     TableView.FixedColumnSplitterStyleProperty,
                                     TableView.FixedColumnSplitterWidthProperty,
                                     TableView.GroupLevelIndicatorWidthProperty,
                                     TableView.HorizontalGridLineThicknessProperty,
                                     TableView.IsAlternatingRowStyleEnabledProperty,
                                     TableView.IsNextSearchEndedPresenterGlyphProperty,
                                     TableView.IsPreviousSearchEndedPresenterGlyphProperty,
                                     TableView.IsSearchingPresenterGlyphProperty,
                                     TableView.NextSearchButtonGlyphProperty,
                                     TableView.PreviousSearchButtonGlyphProperty,
                                     TableView.RowSelectorResizeNorthSouthCursorProperty,
                                     TableView.RowSelectorResizeWestEastCursorProperty,
                                     TableView.RowSelectorPaneWidthProperty,
                                     TableView.ShowFixedColumnSplitterProperty,
                                     TableView.ShowRowSelectorPaneProperty,
                                     TableView.VerticalGridLineThicknessProperty);

      // Column stretching on resize, column virtualization and row resizing form TableView's
      // Behavior group. ColumnVirtualizationModeProperty is also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof(TableView), CategoryAttribute.Behavior,
                                     TableView.RemoveColumnStretchingOnResizeProperty,
                                     TableView.ColumnVirtualizationModeProperty,
                                     TableView.AllowRowResizeProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), nonPublicBrushesCategory,
                                     TableView.HorizontalGridLineBrushProperty,
                                     TableView.VerticalGridLineBrushProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), commonCategory,
                                     TableView.ColumnStretchMinWidthProperty,
                                     TableView.ColumnStretchModeProperty,
                                     TableView.FixedColumnCountProperty );

      // CanScrollHorizontallyProperty goes under Layout, joining its literal description,
      // Browsable No and the Advanced state from other steps.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), CategoryAttribute.Layout,
                                     TableView.CanScrollHorizontallyProperty );

      // Animation durations, the sticky header and footer flags, group flattening and deferred
      // loading go under Layout for TableflowView.
      DesignTimeHelper.SetAttribute( builder, typeof( TableflowView ), CategoryAttribute.Layout,
                                     TableflowView.RowFadeInAnimationDurationProperty,
                                     TableflowView.ScrollingAnimationDurationProperty,
                                     TableflowView.AreFootersStickyProperty,
                                     TableflowView.AreGroupFootersStickyProperty,
                                     TableflowView.AreGroupHeadersStickyProperty,
                                     TableflowView.AreHeadersStickyProperty,
                                     TableflowView.AreParentRowsStickyProperty,
                                     TableflowView.AreGroupsFlattenedProperty,
                                     TableflowView.IsDeferredLoadingEnabledProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TableflowView ), CategoryAttribute.Appearance,
                                     TableflowView.ContainerHeightProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TableflowView ), CategoryAttribute.Behavior,
                                     TableflowView.IsAnimatedColumnReorderingEnabledProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TableViewScrollViewer ), CategoryAttribute.Appearance,
                                     TableViewScrollViewer.RowSelectorPaneWidthProperty,
                                     TableViewScrollViewer.ShowRowSelectorPaneProperty );

      // Resolves to the grid's own ThicknessConverter through the alias at the top of the file, so
      // InverseValue is registered on that type.
      DesignTimeHelper.SetAttribute( builder, typeof( ThicknessConverter ), commonCategory,
                                     "InverseValue" );

      DesignTimeHelper.SetAttribute( builder, typeof( TitleAndDataSurfaceConfiguration ), commonCategory,
                                     TitleAndDataSurfaceConfiguration.DataRegionConfigurationProperty,
                                     TitleAndDataSurfaceConfiguration.TitleRegionConfigurationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TitleSurfaceConfiguration ), commonCategory,
                                     TitleSurfaceConfiguration.TitleRegionConfigurationProperty );

      // The two visibility members of TypeToVisibilityConverter are named by string.
      DesignTimeHelper.SetAttribute( builder, typeof( TypeToVisibilityConverter ), commonCategory,
                                     "SetVisibilityWhenTrue",
                                     "Visibility" );

      // Fifteen UIViewBase glyph, drop-mark and scroll-tip fields go under Appearance. The
      // advanced step marks eleven of them Advanced, leaving the two drop-mark defaults,
      // ShowScrollTip and IsConnectionStateGlyphEnabled without that flag.
      DesignTimeHelper.SetAttribute( builder, typeof( UIViewBase ), CategoryAttribute.Appearance,
                                     UIViewBase.AutoFilterDropDownGlyphProperty,
                                     UIViewBase.ClearFilterButtonGlyphProperty,
                                     UIViewBase.CurrentItemGlyphProperty,
                                     UIViewBase.DefaultDropMarkOrientationProperty,
                                     UIViewBase.DefaultDropMarkPenProperty,
                                     UIViewBase.EditingRowGlyphProperty,
                                     UIViewBase.InsertionRowGlyphProperty,
                                     UIViewBase.ScrollTipContentTemplateProperty,
                                     UIViewBase.ScrollTipContentTemplateSelectorProperty,
                                     UIViewBase.ShowScrollTipProperty,
                                     UIViewBase.ValidationErrorGlyphProperty,
                                     UIViewBase.IsConnectionStateGlyphEnabledProperty,
                                     UIViewBase.ConnectionStateLoadingGlyphProperty,
                                     UIViewBase.ConnectionStateCommittingGlyphProperty,
                                     UIViewBase.ConnectionStateErrorGlyphProperty );

      // The column chooser permission and sort order are UIViewBase's Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( UIViewBase ), commonCategory,
                                     UIViewBase.AllowColumnChooserProperty,
                                     UIViewBase.ColumnChooserSortOrderProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VarianceFunction ), commonCategory,
                                     "EntirePopulation" );

      // ThemeProperty goes under Appearance with the seven ViewBase glyphs. The type-converter
      // step gives Theme an ExpandableObjectConverter.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), CategoryAttribute.Appearance,
                                     ViewBase.AscendingSortGlyphProperty,
                                     ViewBase.AutoFilterGlyphProperty,
                                     ViewBase.CollapseGroupGlyphProperty,
                                     ViewBase.DescendingSortGlyphProperty,
                                     ViewBase.ExpandGroupGlyphProperty,
                                     ViewBase.FilterRowGlyphProperty,
                                     ViewBase.SortIndexGlyphProperty,
                                     ViewBase.ThemeProperty );

      // ShowSortIndex and UseDefaultHeadersFooters are ViewBase's Common Properties.
      // UseDefaultHeadersFooters is also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), commonCategory,
                                     ViewBase.ShowSortIndexProperty,
                                     ViewBase.UseDefaultHeadersFootersProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), CategoryAttribute.Appearance,
                                     VirtualizingCardPanel.SeparatorLinePenProperty );

      // FixedSize and Orientation of VirtualizingCardPanel go under Layout and are both marked
      // Advanced in the next step.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), CategoryAttribute.Layout,
                                     VirtualizingCardPanel.FixedSizeProperty,
                                     VirtualizingCardPanel.OrientationProperty);

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), commonCategory,
                                     VirtualizingCardPanel.AllowCardResizeProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), CategoryAttribute.Appearance,
                                     VirtualizingStackPanel.ContentBorderThicknessProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), CategoryAttribute.Layout,
                                     VirtualizingStackPanel.OrientationProperty);

      // The two stable-scrolling fields are VirtualizingStackPanel's Common Properties. Its border
      // thickness, orientation and border brush each go to a different group.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), commonCategory,
                                     VirtualizingStackPanel.StableScrollingEnabledProperty,
                                     VirtualizingStackPanel.StableScrollingProportionProperty);
      
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), nonPublicBrushesCategory,
                                     VirtualizingStackPanel.ContentBorderBrushProperty );
    }

    /// <summary>
    /// Attaches EditorBrowsableState.Advanced to members that remain in property windows and
    /// categories. Code editors that honour EditorBrowsableAttribute may then leave these members
    /// out of completion lists, depending on user settings. The method ends with four
    /// BrowsableAttribute.No calls for group navigation and selection-range types, so those hidden
    /// members are registered in this step rather than in the browsable one.
    /// </summary>
    static void SetAdvancedAttributes( AttributeTableBuilder builder )
    {
      // Holds the Advanced state, not Never, and one shared instance is used for every call until
      // the closing BrowsableAttribute entries.
      EditorBrowsableAttribute hideFromIntellisense = new EditorBrowsableAttribute( EditorBrowsableState.Advanced );

      DesignTimeHelper.SetAttribute( builder, typeof( AndFilterCriterion ), hideFromIntellisense,
                                     "FirstFilterCriterion",
                                     "SecondFilterCriterion" );

      // AutoFilterColumnProperty is the only AutoFilterControl member marked Advanced. It also
      // carries Browsable No and the Content category from earlier steps.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), hideFromIntellisense,
                                     AutoFilterControl.AutoFilterColumnProperty );

      // Adds the two card resize cursors, which no earlier step categorizes, to the four title
      // templates already hidden and filed under Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), hideFromIntellisense,
                                     CardView.CardResizeNorthSouthCursorProperty,
                                     CardView.CardResizeWestEastCursorProperty,
                                     CardView.CardTitleTemplateProperty,
                                     CardView.FilterCardTitleTemplateProperty,
                                     CardView.InsertionCardTitleTemplateProperty,
                                     CardView.StatCardTitleTemplateProperty );

      // Six ColumnBase members are marked Advanced, including the string CellValidationRules,
      // which Cell also marks Advanced a few calls later.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), hideFromIntellisense,
                                     ColumnBase.AutoFilterControlStyleProperty,
                                     "CellValidationRules",
                                     ColumnBase.GroupValueTemplateProperty,
                                     ColumnBase.GroupValueTemplateSelectorProperty,
                                     ColumnBase.TitleTemplateProperty,
                                     ColumnBase.TitleTemplateSelectorProperty );

      // Thirteen DataGridControl members are marked Advanced, ending with the string Items, which
      // no other step in this class names for DataGridControl.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), hideFromIntellisense,
                                     DataGridControl.AllowDetailToggleProperty,
                                     DataGridControl.AutoCreateColumnsProperty,
                                     DataGridControl.ColumnsProperty,
                                     DataGridControl.DefaultDetailConfigurationProperty,
                                     DataGridControl.DefaultGroupConfigurationProperty,
                                     DataGridControl.DetailConfigurationsProperty,
                                     DataGridControl.HideSelectionProperty,
                                     DataGridControl.ItemsSourceNameTemplateProperty,
                                     DataGridControl.NavigationBehaviorProperty,
                                     DataGridControl.PagingBehaviorProperty,
                                     DataGridControl.SelectedIndexProperty,
                                     DataGridControl.UpdateSourceTriggerProperty,
                                     "Items" );

      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), hideFromIntellisense,
                                     "CellValidationRules" );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemProperty ), hideFromIntellisense,
                                     "PropertyDescriptor" );

      // Repeats the four virtualizing view source fields that the category step placed under
      // Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingCollectionViewSourceBase ), hideFromIntellisense,
                                     DataGridVirtualizingCollectionViewSourceBase.CommitModeProperty,
                                     DataGridVirtualizingCollectionViewSourceBase.PageSizeProperty,
                                     DataGridVirtualizingCollectionViewSourceBase.PreemptivePageQueryRatioProperty,
                                     DataGridVirtualizingCollectionViewSourceBase.MaxRealizedItemCountProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), hideFromIntellisense,
                                     DefaultDetailConfiguration.DetailIndicatorStyleProperty,
                                     DefaultDetailConfiguration.DefaultGroupConfigurationProperty );

      // Six DetailConfiguration fields are marked Advanced, all of which are also categorized
      // earlier.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), hideFromIntellisense,
                                     DetailConfiguration.AutoCreateColumnsProperty,
                                     DetailConfiguration.DetailIndicatorStyleProperty,
                                     DetailConfiguration.ColumnsProperty,
                                     DetailConfiguration.DefaultDetailConfigurationProperty,
                                     DetailConfiguration.DetailConfigurationsProperty,
                                     DetailConfiguration.TitleTemplateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), hideFromIntellisense,
                                     FilterCell.FilterEditorTemplateProperty );

      // The same four layout fields are marked Advanced for GroupByControl,
      // HierarchicalGroupByControl and HierarchicalGroupByControlNode, matching their Layout
      // category lists.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), hideFromIntellisense,
                                     GroupByControl.ConnectionLineAlignmentProperty,
                                     GroupByControl.ConnectionLineOffsetProperty,
                                     GroupByControl.StairHeightProperty,
                                     GroupByControl.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), hideFromIntellisense,
                                     GroupConfiguration.GroupLevelIndicatorStyleProperty,
                                     GroupConfiguration.UseDefaultHeadersFootersProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderFooterItemTemplate ), hideFromIntellisense,
                                     "Template" );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupLevelIndicatorPane ), hideFromIntellisense,
                                     GroupLevelIndicatorPane.IndentedProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), hideFromIntellisense,
                                     HierarchicalGroupByControl.ConnectionLineAlignmentProperty,
                                     HierarchicalGroupByControl.ConnectionLineOffsetProperty,
                                     HierarchicalGroupByControl.StairHeightProperty,
                                     HierarchicalGroupByControl.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), hideFromIntellisense,
                                     HierarchicalGroupByControlNode.ConnectionLineAlignmentProperty,
                                     HierarchicalGroupByControlNode.ConnectionLineOffsetProperty,
                                     HierarchicalGroupByControlNode.StairHeightProperty,
                                     HierarchicalGroupByControlNode.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( NotFilterCriterion ), hideFromIntellisense,
                                     "FilterCriterion" );

      DesignTimeHelper.SetAttribute( builder, typeof( OrFilterCriterion ), hideFromIntellisense,
                                     "FirstFilterCriterion",
                                     "SecondFilterCriterion" );

      DesignTimeHelper.SetAttribute( builder, typeof( PassiveLayoutDecorator ), hideFromIntellisense,
                                     PassiveLayoutDecorator.AxisProperty );

      // Only the progress window content template of PrintViewBase is marked Advanced, not its
      // other progress window members.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ), hideFromIntellisense,
                                     PrintViewBase.ProgressWindowContentTemplateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), hideFromIntellisense,
                                     PrintTableView.CanSpanHorizontallyProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( RegionConfiguration ), hideFromIntellisense,
                                     RegionConfiguration.TemplateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), hideFromIntellisense,
                                     Row.NavigationBehaviorProperty );

      // Ten TableView members are marked Advanced, mostly search glyphs, along with
      // CanScrollHorizontally, ColumnVirtualizationMode and FixedColumnDropMarkPen.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), hideFromIntellisense,
                                     TableView.CanScrollHorizontallyProperty,
                                     TableView.ClearSearchButtonGlyphProperty,
                                     TableView.CloseSearchButtonGlyphProperty,
                                     TableView.ColumnVirtualizationModeProperty,
                                     TableView.FixedColumnDropMarkPenProperty,
                                     TableView.IsNextSearchEndedPresenterGlyphProperty,
                                     TableView.IsPreviousSearchEndedPresenterGlyphProperty,
                                     TableView.IsSearchingPresenterGlyphProperty,
                                     TableView.NextSearchButtonGlyphProperty,
                                     TableView.PreviousSearchButtonGlyphProperty );

      // Eleven UIViewBase glyph and scroll-tip fields are marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( UIViewBase ), hideFromIntellisense,
                                     UIViewBase.AutoFilterDropDownGlyphProperty,
                                     UIViewBase.ClearFilterButtonGlyphProperty,
                                     UIViewBase.CurrentItemGlyphProperty,
                                     UIViewBase.EditingRowGlyphProperty,
                                     UIViewBase.InsertionRowGlyphProperty,
                                     UIViewBase.ScrollTipContentTemplateProperty,
                                     UIViewBase.ScrollTipContentTemplateSelectorProperty,
                                     UIViewBase.ValidationErrorGlyphProperty,
                                     UIViewBase.ConnectionStateLoadingGlyphProperty,
                                     UIViewBase.ConnectionStateCommittingGlyphProperty,
                                     UIViewBase.ConnectionStateErrorGlyphProperty );

      // Seven glyphs and UseDefaultHeadersFooters are marked Advanced on ViewBase. ThemeProperty
      // and ShowSortIndexProperty are not in this list.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), hideFromIntellisense,
                                     ViewBase.AscendingSortGlyphProperty,
                                     ViewBase.AutoFilterGlyphProperty,
                                     ViewBase.CollapseGroupGlyphProperty,
                                     ViewBase.DescendingSortGlyphProperty,
                                     ViewBase.ExpandGroupGlyphProperty,
                                     ViewBase.FilterRowGlyphProperty,
                                     ViewBase.SortIndexGlyphProperty,
                                     ViewBase.UseDefaultHeadersFootersProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), hideFromIntellisense,
                                     VirtualizingCardPanel.FixedSizeProperty,
                                     VirtualizingCardPanel.OrientationProperty );

      // Uses BrowsableAttribute.No rather than the shared Advanced instance, hiding the group
      // navigation control's group, template and drop-down fields.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupNavigationControl ), BrowsableAttribute.No,
                                     GroupNavigationControl.GroupProperty,
                                     GroupNavigationControl.MainItemTemplateProperty,
                                     GroupNavigationControl.MainItemTemplateSelectorProperty,
                                     GroupNavigationControl.MaxDropDownHeightProperty,
                                     GroupNavigationControl.IsDropDownOpenProperty );

      // SelectionRange and SelectionCellRange each hide four members by string. Length and IsEmpty
      // are named on both types.
      DesignTimeHelper.SetAttribute( builder, typeof( SelectionRange ), BrowsableAttribute.No,
                                     "StartIndex", "EndIndex", "Length", "IsEmpty" );

      DesignTimeHelper.SetAttribute( builder, typeof( SelectionCellRange ), BrowsableAttribute.No,
                                     "ItemRange", "ColumnRange", "Length", "IsEmpty" );

      // GroupNavigationControlItem hides only its GroupProperty.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupNavigationControlItem ), BrowsableAttribute.No,
                                     GroupNavigationControlItem.GroupProperty );
    }

    /// <summary>
    /// Declares false as the default of ColumnBase's string-named IsMainColumn. Tools that read
    /// DefaultValueAttribute, such as property windows, compare the current value against false
    /// when deciding whether it has been changed.
    /// </summary>
    static void SetDefaultValueAttributes( AttributeTableBuilder builder )
    {
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), new DefaultValueAttribute( false ), "IsMainColumn" );
    }

    /// <summary>
    /// Chooses custom property-window editors. FlagsEnumExtendedEditor, wrapped by
    /// PropertyValueEditor.CreateEditorAttribute, is used for the CellEditorDisplayConditions and
    /// EditTriggers members of ColumnBase, DataGridControl and Row. A NewItemTypesAttribute lists
    /// the item types offered when adding to DataGridControl's Columns.
    /// </summary>
    static void SetEditorAttributes( AttributeTableBuilder builder )
    {
      // CreateEditorAttribute is called separately for each entry, so each member gets its own
      // attribute instance rather than a shared one.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ),
                                     PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
                                     ColumnBase.CellEditorDisplayConditionsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ),
                                     PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
                                     DataGridControl.CellEditorDisplayConditionsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ),
                                     PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
                                     DataGridControl.EditTriggersProperty );

      // NewItemTypesAttribute tells the designer's collection editor which types to offer for new
      // items in Columns: Column and UnboundColumn. MergedColumn is not among the offered types.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ),
                                     new NewItemTypesAttribute( new Type[] { typeof( Column ), typeof( UnboundColumn ) } ),
                                     DataGridControl.ColumnsProperty );

      // Row's two editor entries take their DependencyProperty fields from DataGridControl while
      // naming Row as the target type.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ),
                                     PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
                                     DataGridControl.CellEditorDisplayConditionsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ),
                                     PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
                                     DataGridControl.EditTriggersProperty );
    }

    /// <summary>
    /// Assigns TypeConverterAttribute so designers can convert property values to and from text. It
    /// uses FlagsEnumConverter&lt;T&gt; for the two enumerations, CultureInfoConverter for culture
    /// members, StringConverter for title and text members, ViewConverter for the View property and
    /// ExpandableObjectConverter for the theme. It covers the same CellEditorDisplayConditions and
    /// EditTriggers members that received editors in the previous step.
    /// </summary>
    static void SetTypeConverterAttributes( AttributeTableBuilder builder )
    {
      // The generic argument picks the enumeration the converter works with.
      // CellEditorDisplayConditions is used here and for DataGridControl and Row, and EditTriggers
      // is used for DataGridControl and Row.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ),
                                     new TypeConverterAttribute( typeof( FlagsEnumConverter<CellEditorDisplayConditions> ) ),
                                     ColumnBase.CellEditorDisplayConditionsProperty );

      // CultureInfoConverter converts between CultureInfo objects and culture names, such as
      // en-US, so DefaultCulture can be entered as text.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ),
                                     new TypeConverterAttribute( typeof( CultureInfoConverter ) ),
                                     ColumnBase.DefaultCultureProperty );

      // StringConverter gives ColumnBase.Title plain string conversion. The same converter is used
      // for DetailConfiguration's Title, DataGridControl's ItemsSourceName, the print progress
      // description and StatCell's converter parameter.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ),
                                     new TypeConverterAttribute( typeof( StringConverter ) ),
                                     ColumnBase.TitleProperty );

      // DetailConfiguration's Title is named by string, while ColumnBase's Title above uses its
      // DependencyProperty field.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ),
                                     new TypeConverterAttribute( typeof( StringConverter ) ),
                                     "Title" );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ),
                                     new TypeConverterAttribute( typeof( FlagsEnumConverter<CellEditorDisplayConditions> ) ),
                                     DataGridControl.CellEditorDisplayConditionsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ),
                                     new TypeConverterAttribute( typeof( FlagsEnumConverter<EditTriggers> ) ),
                                     DataGridControl.EditTriggersProperty );

      // ViewConverter is attached to DataGridControl.ViewProperty, the same property the category
      // step files under Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ),
                                     new TypeConverterAttribute( typeof( ViewConverter ) ),
                                     DataGridControl.ViewProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ),
                                     new TypeConverterAttribute( typeof( StringConverter ) ),
                                     "ItemsSourceName" );

      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ),
                                     new TypeConverterAttribute( typeof( StringConverter ) ),
                                     PrintViewBase.ProgressWindowDescriptionProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ),
                                     new TypeConverterAttribute( typeof( FlagsEnumConverter<CellEditorDisplayConditions> ) ),
                                     DataGridControl.CellEditorDisplayConditionsProperty );
      
      // Row's edit-trigger converter uses Row.EditTriggersProperty, while Row's display-conditions
      // converter above uses DataGridControl's field.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ),
                                     new TypeConverterAttribute( typeof( FlagsEnumConverter<EditTriggers> ) ),
                                     Row.EditTriggersProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( StatCell ),
                                     new TypeConverterAttribute( typeof( StringConverter ) ),
                                     StatCell.ResultConverterParameterProperty );

      // StatCellConfiguration's format culture gets the same culture-name conversion as
      // ColumnBase's DefaultCulture.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCellConfiguration ),
                                     new TypeConverterAttribute( typeof( CultureInfoConverter ) ),
                                     StatCellConfiguration.StringFormatCultureProperty );

      // ExpandableObjectConverter lets a property grid expand Theme and edit its public properties
      // in place instead of treating it as a single opaque value.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ),
                                     new TypeConverterAttribute( typeof( ExpandableObjectConverter ) ),
                                     ViewBase.ThemeProperty );
    }
  }
}
