/*
 * Supplies design-time metadata for the grid library to the WPF designer framework by implementing
 * IProvideAttributeTable. Each read of AttributeTable creates an AttributeTableBuilder, passes it
 * through nine static passes, and returns the table the builder produces. The passes register
 * toolbox visibility, descriptions read from an embedded resource, property-grid browsability,
 * attached-property visibility, categories, a default value, advanced-member states, custom
 * editors and type converters. Nearly every pass goes through DesignTimeHelper.SetAttribute, which
 * takes a target type, one attribute instance and an array that mixes dependency-property
 * identifiers with plain property-name strings. The builder is the only state the passes share,
 * and the constructor sets a static license key before any table is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

using Xceed.Utils.Wpf;
using Xceed.Utils.Wpf.Design;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

namespace Xceed.Wpf.DataGrid.Design
{
  /// <summary>
  /// Entry point the designer finds through IProvideAttributeTable. It has no fields, so instances
  /// differ only in having run the constructor, and the table it hands out is rebuilt from nothing
  /// on every request.
  /// </summary>
  public class DataGridAttributesTable : IProvideAttributeTable
  {
    /// <summary>
    /// Because the designer must create an instance before it can read AttributeTable, setting the
    /// static Licenser.LicenseKey here puts the key in place before any metadata is built. Every
    /// new instance writes the same value again.
    /// </summary>
    public DataGridAttributesTable()
    {
      Licenser.LicenseKey = @"LICENSE-KEY-PLACEHOLDER";
    }

    #region AttributeTable Property

    /// <summary>
    /// Read by the designer to obtain the metadata. The getter has no backing field, so two reads
    /// return two separately built tables, and each read repeats all nine passes, including opening
    /// the embedded description resource.
    /// </summary>
    public AttributeTable AttributeTable
    {
      get
      {
        return this.BuildAttributeTable();
      }
    }

    #endregion

    /// <summary>
    /// Runs the passes in a fixed sequence against one shared builder and then seals the result
    /// with CreateTable. Several members receive attributes from more than one pass.
    /// TableView.CanScrollHorizontallyProperty, for example, gets an inline description, Browsable
    /// No, the Layout category and the Advanced editor-browsable state from four different passes.
    /// Removing a member from one pass's list therefore leaves the attributes it gets from the
    /// other passes.
    /// </summary>
    private AttributeTable BuildAttributeTable()
    {
      AttributeTableBuilder builder = new AttributeTableBuilder();

      // Toolbox visibility comes first. This pass and the description pass walk every exported
      // type of the runtime assembly. The browsability and category passes target hand-picked
      // types and members.
      SetToolboxBrowsableAttributes( builder );
      // Descriptions come next. It is the only pass that reads outside data: an embedded resource
      // of this design assembly, opened once per build.
      SetDescriptionAttributes( builder );
      SetBrowsableAttributes( builder );
      SetAttachedPropertiesBrowsableAttributes( builder );
      SetCategoryAttributes( builder );
      SetDefaultValueAttributes( builder );
      SetAdvancedAttributes( builder );
      SetEditorAttributes( builder );
      // Type converters are added last. The editor pass just before it pairs
      // FlagsEnumExtendedEditor with the CellEditorDisplayConditions and EditTriggers properties,
      // and those properties receive FlagsEnumConverter here.
      SetTypeConverterAttributes( builder );

      // CreateTable turns the accumulated entries into the AttributeTable that the getter returns.
      // Nothing is stored on the instance afterwards.
      return builder.CreateTable();
    }

    /// <summary>
    /// Decides, for each public type of the assembly that defines DataGridControl, whether the
    /// designer toolbox may offer it. The test is Type.Equals, which is an exact match, so a public
    /// subclass of DataGridControl in that assembly would still get No. Example: if the exported
    /// types are DataGridControl, Column and Row, the loop adds Yes, No, No, one entry per type.
    /// </summary>
    private static void SetToolboxBrowsableAttributes( AttributeTableBuilder builder )
    {
      Type dataGridControlType = typeof( DataGridControl );

      // GetExportedTypes returns only types visible outside the assembly. Internal helper types
      // get no toolbox entry from this loop.
      foreach( Type type in dataGridControlType.Assembly.GetExportedTypes() )
      {
        ToolboxBrowsableAttribute toolboxBrowsableAttribute = type.Equals( dataGridControlType )
          ? ToolboxBrowsableAttribute.Yes
          : ToolboxBrowsableAttribute.No;

        // Each type gets its own one-element array. The static Yes and No instances are reused
        // instead of creating a new attribute per type.
        builder.AddCustomAttributes( type, new Attribute[] { toolboxBrowsableAttribute } );
      }
    }


    /// <summary>
    /// Loads descriptions from an embedded resource and applies them to most public types of the
    /// runtime assembly, then adds one description written inline. DesignTimeHelper is built over
    /// both the builder and the stream, so the stream has to stay open while the helper is in use.
    /// The using block closes it only after the loop and the inline attribute are done.
    /// </summary>
    private static void SetDescriptionAttributes( AttributeTableBuilder builder )
    {

      // The resource is looked up in this design assembly, not in the runtime assembly that holds
      // DataGridControl. The name must match the embedded manifest name exactly.
      // GetManifestResourceStream returns null when no resource has that name, and the using
      // statement then has nothing to dispose.
      using( Stream descriptionStream = typeof( DataGridAttributesTable ).Assembly.GetManifestResourceStream( "Xceed.Wpf.DataGrid.Design.Xceed.Wpf.DataGrid.dxc" ) )
      {
        // A single helper instance serves every type in the loop below, together with the one
        // stream it was given.
        DesignTimeHelper helper = new DesignTimeHelper( builder, descriptionStream );

        // Starts empty and is passed by ref into every SetClassDescriptionAttribute call. Whatever
        // value the helper leaves in it during one iteration is what the next iteration receives.
        // Declaring it outside the loop is what carries that value from one type to the next.
        string DataGridDescription = string.Empty;

        // Walks the same set of public types as the toolbox pass. The filter below drops whole
        // kinds of types before the helper sees them.
        foreach( Type type in typeof( DataGridControl ).Assembly.GetExportedTypes() )
        {
          // Skip interfaces, enumerables, markup extensions, event args, exceptions and attributes.
          if( type.IsInterface ||
            typeof( IEnumerable ).IsAssignableFrom( type ) ||
            typeof( System.Windows.Markup.MarkupExtension ).IsAssignableFrom( type ) ||
            typeof( EventArgs ).IsAssignableFrom( type ) ||
            typeof( Exception ).IsAssignableFrom( type ) ||
            typeof( Attribute ).IsAssignableFrom( type ) )
            continue;

          // The filters use IsAssignableFrom, so they exclude derived types and implementers too,
          // not only the named bases. A collection class that gets IEnumerable through
          // ObservableCollection is skipped. A type such as Cell reaches this call unless it
          // derives from, or implements, one of the filtered types.
          helper.SetClassDescriptionAttribute( ref DataGridDescription, type );
        }

        // Applied after the loop, with its text written inline instead of read from the resource.
        // The one identifier goes in a one-element array, the same shape every SetAttribute call
        // uses. Later passes also hide this member, put it under Layout and mark it Advanced.
        DesignTimeHelper.SetAttribute( builder, typeof( Views.TableView ), new DescriptionAttribute( "Gets or sets a value indicating if the item to which the property is attached can scroll with the content of a grid." ), new object[] { Views.TableView.CanScrollHorizontallyProperty } );
      }
    }

    /// <summary>
    /// Hides members from the property grid by attaching BrowsableAttribute.No, type by type.
    /// Entries are either dependency-property identifiers or plain strings. The compiler checks
    /// identifiers, so renaming or removing a field breaks the build. It does not check strings, so
    /// renaming a CLR property leaves a stale string here. One call, for Column, uses
    /// BrowsableAttribute.Yes instead, to list members as browsable.
    /// </summary>
    private static void SetBrowsableAttributes( AttributeTableBuilder builder )
    {
      // Nine identifiers plus the string DistinctValuesHost, which shows both entry forms mixed in
      // one array. AutoFilterColumnProperty is hidden here but also gets the Content category and
      // the Advanced state in later passes.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), BrowsableAttribute.No
        , new object[] { 
          AutoFilterControl.AutoFilterColumnProperty, 
          AutoFilterControl.AutoFilterContextProperty, 
          AutoFilterControl.AutoFilterIndexProperty, 
          AutoFilterControl.DistinctValueItemContainerStyleProperty, 
          AutoFilterControl.DistinctValueItemContainerStyleSelectorProperty, 
          AutoFilterControl.DistinctValueItemTemplateProperty, 
          AutoFilterControl.DistinctValueItemTemplateSelectorProperty, 
          AutoFilterControl.HasAutoFilterValuesProperty, 
          AutoFilterControl.HasDistinctValuesProperty, 
          "DistinctValuesHost" } );

      // The title templates, title brushes and HideEmptyCells hidden here are the same members the
      // category pass files under Appearance, Brushes and Behavior. The four title templates are
      // also marked Advanced. Each pass attaches its own attribute kind independently of the
      // others.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.CardView ), BrowsableAttribute.No
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.CardView.CardTitleBackgroundProperty, 
          Xceed.Wpf.DataGrid.Views.CardView.CardTitleForegroundProperty, 
          Xceed.Wpf.DataGrid.Views.CardView.CardTitleTemplateProperty, 
          Xceed.Wpf.DataGrid.Views.CardView.FilterCardTitleTemplateProperty, 
          Xceed.Wpf.DataGrid.Views.CardView.HideEmptyCellsProperty, 
          Xceed.Wpf.DataGrid.Views.CardView.InsertionCardTitleTemplateProperty, 
          Xceed.Wpf.DataGrid.Views.CardView.StatCardTitleTemplateProperty } );

      // These nine names are the properties of WPF's IScrollInfo interface. The same list is
      // repeated for TableViewItemsHost, VirtualizingCardPanel and VirtualizingStackPanel, and
      // PrintVirtualizingStackPanel adds Orientation. Because they are strings, nothing checks
      // them against the target type at compile time.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.CardViewItemsHost ), BrowsableAttribute.No
        , new object[] { 
          "CanHorizontallyScroll", 
          "CanVerticallyScroll", 
          "ExtentHeight", 
          "ExtentWidth", 
          "HorizontalOffset", 
          "ScrollOwner", 
          "VerticalOffset", 
          "ViewportHeight", 
          "ViewportWidth" } );

      // Mostly state flags: current, selected, dirty, being edited, and validation error.
      // FieldName and IsCellEditorDisplayed are named by string. IsCellFocusScopeProperty is
      // hidden here on Cell itself, but the attached-property pass makes it browsable for elements
      // nested inside a Cell.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), BrowsableAttribute.No
        , new object[] { 
          Cell.CoercedContentTemplateProperty, 
          "FieldName", 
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
          Cell.ValidationErrorProperty } );

      // Column gets two separate Browsable entries. This one hides two string-named members, and
      // the next one lists three others as browsable.
      DesignTimeHelper.SetAttribute( builder, typeof( Column ), BrowsableAttribute.No
        , new object[] { 
          "DisplayMemberBindingInfo", 
          "IsAutoCreated" } );

      // AllowAutoFilter, AllowGroup and AllowSort are No on ColumnBase and UnboundColumn below,
      // but Yes here on Column. The designer therefore gets opposite browsability for the same
      // names depending on the concrete column type. The category pass also files these three
      // under Behavior for Column.
      DesignTimeHelper.SetAttribute( builder, typeof( Column ), BrowsableAttribute.Yes
        , new object[] {
          "AllowAutoFilter", 
          "AllowGroup", 
          "AllowSort" } );

      // Hides layout and sort state such as ActualWidth, the first and last visible flags,
      // SortDirection and SortIndex, plus the three Allow flags that Column lists as browsable.
      // VisiblePositionProperty is hidden here even though the category pass files it under Common
      // Properties for ColumnBase.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), BrowsableAttribute.No
        , new object[] { 
          ColumnBase.ActualWidthProperty, 
          "AllowAutoFilter",
          "AllowGroup",
          "AllowSort",
          "DataGridControl", 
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
          ColumnBase.VisiblePositionProperty } );

      // Only the Columns identifier is hidden on the context menu. Its SortOrderProperty is filed
      // under Common Properties by the category pass.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserContextMenu ), BrowsableAttribute.No
        , new object[] { 
          ColumnChooserContextMenu.ColumnsProperty } );

      // The control base declares its own ColumnsProperty field, separate from the context menu's,
      // so it needs its own entry.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserControlBase ), BrowsableAttribute.No
        , new object[] { 
          ColumnChooserControlBase.ColumnsProperty } );

      // The header cell's drag and press state, given as two identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerCell ), BrowsableAttribute.No
        , new object[] { 
          ColumnManagerCell.IsBeingDraggedProperty, 
          ColumnManagerCell.IsPressedProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerRow ), BrowsableAttribute.No
        , new object[] { 
          ColumnManagerRow.ColumnChooserColumnsProperty } );

      // Hides the editing, validation, grouping, sorting and filtering members on UnboundColumn.
      // Most entries use ColumnBase identifiers, four are strings, and only ReadOnly uses
      // UnboundColumn's own ReadOnlyProperty field. This list repeats names already hidden on
      // ColumnBase, but it is a separate entry on a separate type.
      DesignTimeHelper.SetAttribute( builder, typeof( UnboundColumn ), BrowsableAttribute.No
        , new object[] { 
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
          ColumnBase.SortIndexProperty } );

      // Three collection members of the view source, all named by string.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSource ), BrowsableAttribute.No
        , new object[] 
          { 
            "GroupDescriptions", 
            "SortDescriptions",
            "StatFunctions"
          } );

       // WPF's CollectionViewSource identifiers for CollectionViewType and Source sit next to the
       // class's own ItemTypeProperty and three strings.
       DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSourceBase ), BrowsableAttribute.No
         , new object[] { 
           CollectionViewSource.CollectionViewTypeProperty, 
           "Culture", 
           "DetailDescriptions", 
           "ItemProperties", 
           DataGridCollectionViewSourceBase.ItemTypeProperty, 
           CollectionViewSource.SourceProperty } );

      // The longest list: current-item, selection, grouping, detail and connection state, plus
      // GroupStyleSelector, IsGrouping and ItemsPanel taken from WPF's ItemsControl. SelectedItem
      // and SelectedItems are hidden. SelectedIndexProperty is not in this list; the category pass
      // files it under Common Properties and the advanced pass marks it Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), BrowsableAttribute.No
         , new object[] { 
           "ClipboardExporters", 
           "CurrentColumn", 
           "CurrentContext", 
           "CurrentItem", 
           DataGridControl.DataGridContextProperty, 
           "DefaultCellEditors", 
           DataGridControl.DeferInitialLayoutPassProperty,
           "GlobalCurrentColumn", 
           "GlobalCurrentItem", 
           "GlobalSelectedItems", 
           DataGridControl.GroupConfigurationSelectorProperty, 
           DataGridControl.GroupLevelDescriptionsProperty, 
           "GroupStyle", 
           ItemsControl.GroupStyleSelectorProperty, 
           "HasDetails", 
           DataGridControl.HasExpandedDetailsProperty, 
           DataGridControl.HasValidationErrorProperty, 
           DataGridControl.IsBeingEditedProperty,
           DataGridControl.IsFixedFootersHostProperty,
           DataGridControl.IsFixedHeadersHostProperty, 
           ItemsControl.IsGroupingProperty, 
           ItemsControl.ItemsPanelProperty,  
           DataGridControl.ItemsPrimaryAxisProperty,  
           DataGridControl.ParentDataGridControlProperty, 
           DataGridControl.PrintViewProperty,
           "SelectedContexts", 
           DataGridControl.SelectedCellRangesProperty, 
           DataGridControl.SelectedItemRangesProperty, 
           DataGridControl.SelectedItemProperty, 
           DataGridControl.SelectedItemsProperty, 
           DataGridControl.StatCellConfigurationsProperty, 
           DataGridControl.StatContextProperty, 
           DataGridControl.VisibleColumnsProperty, 
           DataGridControl.ConnectionErrorProperty, 
           DataGridControl.ConnectionStateProperty } 
        );

      // A single string-named comparer on the group description.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridGroupDescription ), BrowsableAttribute.No
        , new object[] 
          { 
            "SortComparer" 
          } 
        );

      // Comparer and criterion members of the item-property base, all given as strings. The
      // derived DataGridItemProperty gets its own entry just below.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemPropertyBase ), BrowsableAttribute.No
        , new object[] { 
          "DistinctValuesEqualityComparer", 
          "DistinctValuesSortComparer", 
          "FilterCriterion", 
          "SortComparer" } );

      // DataGridItemProperty hides IsAutoCreated, the same string that Column hides above.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemProperty ), BrowsableAttribute.No
        , new object[] { 
          "IsAutoCreated" } );

      // Two string members and the ItemIndex identifier of the virtualizing panel.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingPanel ), BrowsableAttribute.No
        , new object[] { 
          "CustomItemContainerGenerator", 
          "ItemCount", 
          DataGridVirtualizingPanel.ItemIndexProperty 
        } );

      // The queryable-source identifier of the virtualizing queryable view source.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingQueryableCollectionViewSource ), BrowsableAttribute.No
        , new object[]
          { 
             DataGridVirtualizingQueryableCollectionViewSource.QueryableSourceProperty
          } 
        );

      DesignTimeHelper.SetAttribute( builder, typeof( DataRelationDetailDescription ), BrowsableAttribute.No
        , new object[] { 
          "DataRelation" } );

      // DefaultDetailConfiguration declares its own header, footer, selector and container-style
      // identifiers, separate from DetailConfiguration's, so each type needs its own list.
      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), BrowsableAttribute.No
        , new object[] { 
          DefaultDetailConfiguration.FootersProperty, 
          DefaultDetailConfiguration.GroupConfigurationSelectorProperty, 
          DefaultDetailConfiguration.HeadersProperty, 
          DefaultDetailConfiguration.ItemContainerStyleProperty, 
          DefaultDetailConfiguration.ItemContainerStyleSelectorProperty } );

      // Parallel to the list above, plus GroupLevelDescriptions, StatCellConfigurations and
      // VisibleColumns, which appear only here.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), BrowsableAttribute.No
        , new object[] { 
          DetailConfiguration.FootersProperty, 
          DetailConfiguration.GroupConfigurationSelectorProperty, 
          DetailConfiguration.GroupLevelDescriptionsProperty, 
          DetailConfiguration.HeadersProperty, 
          DetailConfiguration.ItemContainerStyleProperty, 
          DetailConfiguration.ItemContainerStyleSelectorProperty, 
          DetailConfiguration.StatCellConfigurationsProperty, 
          DetailConfiguration.VisibleColumnsProperty } );

      // The field-name selector and its item mirror the level selector pair further down:
      // SelectorItems is hidden on the selector and IsSealed on the item.
      DesignTimeHelper.SetAttribute( builder, typeof( FieldNameGroupConfigurationSelector ), BrowsableAttribute.No
        , new object[] { 
          "SelectorItems" } );

      DesignTimeHelper.SetAttribute( builder, typeof( FieldNameGroupConfigurationSelectorItem ), BrowsableAttribute.No
        , new object[] { 
          "IsSealed" } );

      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), BrowsableAttribute.No
        , new object[] { 
          FilterCell.HasFilterProperty } );

      // Column-stretch, fixed-cell and splitter identifiers of the panel. TableView declares
      // similarly named identifiers, and the category pass files those under Common Properties and
      // Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( Views.FixedCellPanel ), BrowsableAttribute.No
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.FixedCellPanel.ColumnStretchMinWidthProperty, 
          Xceed.Wpf.DataGrid.Views.FixedCellPanel.ColumnStretchModeProperty, 
          Xceed.Wpf.DataGrid.Views.FixedCellPanel.FixedCellCountProperty, 
          Xceed.Wpf.DataGrid.Views.FixedCellPanel.FixedColumnDropMarkPenProperty, 
          Xceed.Wpf.DataGrid.Views.FixedCellPanel.ShowSplitterProperty, 
          Xceed.Wpf.DataGrid.Views.FixedCellPanel.SplitterStyleProperty, 
          Xceed.Wpf.DataGrid.Views.FixedCellPanel.SplitterWidthProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( FlexibleCell ), BrowsableAttribute.No
        , new object[] { 
          FlexibleCell.DefaultContentProperty } );

      // Only the container-style pair is hidden on ForeignKeyConfiguration. Its path, converter
      // and source identifiers are filed under Common Properties later.
      DesignTimeHelper.SetAttribute( builder, typeof( ForeignKeyConfiguration ), BrowsableAttribute.No
        , new object[] { 
          ForeignKeyConfiguration.ItemContainerStyleProperty, 
          ForeignKeyConfiguration.ItemContainerStyleSelectorProperty } );

      // ItemsSource is given through the ItemsControl identifier, while GroupStyle and Items are
      // strings.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), BrowsableAttribute.No
        , new object[] { 
          "GroupStyle", 
          "Items", 
          ItemsControl.ItemsSourceProperty } );

      // Same shape as the HierarchicalGroupByItem entry below: a drag-state identifier and the
      // string SortDirection.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByItem ), BrowsableAttribute.No
        , new object[] { 
          GroupByItem.IsBeingDraggedProperty, 
          "SortDirection" } );

      // Header, footer and container-style members of the group configuration. Its
      // GroupLevelIndicatorStyle stays browsable and is put under Appearance and marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), BrowsableAttribute.No
        , new object[] { 
          GroupConfiguration.FootersProperty, 
          GroupConfiguration.HeadersProperty, 
          GroupConfiguration.ItemContainerStyleProperty, 
          GroupConfiguration.ItemContainerStyleSelectorProperty } );

      // Group is a string and SelectionState an identifier.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderControl ), BrowsableAttribute.No
        , new object[] { 
          "Group", 
          GroupHeaderControl.SelectionStateProperty } );

      // Both members named by string.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderFooterItem ), BrowsableAttribute.No
        , new object[] { 
          "Group",
          "Template" } );

      // Five state identifiers of the indicator pane. Its IndentedProperty is not listed and gets
      // Layout and Advanced in later passes.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupLevelIndicatorPane ), BrowsableAttribute.No
        , new object[] { 
          GroupLevelIndicatorPane.CurrentIndicatorCountProperty, 
          GroupLevelIndicatorPane.GroupLevelProperty, 
          GroupLevelIndicatorPane.IsLeafProperty, 
          GroupLevelIndicatorPane.ShowIndicatorsProperty, 
          GroupLevelIndicatorPane.ShowVerticalBorderProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), BrowsableAttribute.No
        , new object[] { 
          "HasGroups" } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByItem ), BrowsableAttribute.No
        , new object[] { 
          HierarchicalGroupByItem.IsBeingDraggedProperty, 
          "SortDirection" } );

      DesignTimeHelper.SetAttribute( builder, typeof( LevelGroupConfigurationSelector ), BrowsableAttribute.No
        , new object[] { 
          "SelectorItems" } );

      DesignTimeHelper.SetAttribute( builder, typeof( LevelGroupConfigurationSelectorItem ), BrowsableAttribute.No
        , new object[] { 
          "IsSealed" } );

      // Hides most per-cell, editing, grouping and width members on MergedColumn using ColumnBase
      // identifiers. Strings cover members such as ChildColumns and VisibleChildColumns.
      // MergedColumn.ChildColumnNamesProperty is not here and is filed under Common Properties
      // later.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumn ), BrowsableAttribute.No
        , new object[] { 
          ColumnBase.AutoFilterControlStyleProperty,
          ColumnBase.CanBeCurrentWhenReadOnlyProperty,
          ColumnBase.CellContentStringFormatProperty, 
          ColumnBase.CellContentTemplateProperty, 
          ColumnBase.CellContentTemplateSelectorProperty,
          ColumnBase.CellEditorDisplayConditionsProperty,
          ColumnBase.CellEditorProperty, 
          ColumnBase.CellErrorStyleProperty, 
          "CellValidationRules", 
          "ChildColumns",
          ColumnBase.DefaultCultureProperty, 
          ColumnBase.GroupConfigurationProperty,
          ColumnBase.GroupDescriptionProperty,
          ColumnBase.GroupValueStringFormatProperty,
          ColumnBase.GroupValueTemplateProperty,
          ColumnBase.GroupValueTemplateSelectorProperty, 
          "IsMainColumn", 
          ColumnBase.MaxWidthProperty,
          ColumnBase.MinWidthProperty,
          "NextVisibleColumn", 
          ColumnBase.OverrideReadOnlyForInsertionProperty,
          "ParentMergedHeader", 
          "PreviousVisibleColumn", 
          ColumnBase.ReadOnlyProperty, 
          ColumnBase.WidthProperty,
          "VisibleChildColumns" } );

      // Lists LevelProperty and also the string Level, so the same member is named in both forms
      // in one array.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumnManagerRow ), BrowsableAttribute.No
        , new object[] 
          { 
            MergedColumnManagerRow.LevelProperty, 
            "Level" 
          } );

      // Three string members on one line.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedHeader ), BrowsableAttribute.No
        , new object[] { 
          "ColumnChooserMergedColumns", "Level", "VisibleMergedColumns" } );

      // The trailing comma after the last identifier is allowed in a C# array initializer and adds
      // no element. The array holds two entries.
      DesignTimeHelper.SetAttribute( builder, typeof( Views.Surfaces.MultiSurfaceViewBase ), BrowsableAttribute.No
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.Surfaces.MultiSurfaceViewBase.CoercedSurfaceConfigurationProperty, 
          Xceed.Wpf.DataGrid.Views.Surfaces.MultiSurfaceViewBase.SurfaceConfigurationContextProperty, 
        }
        );

      // Hidden here, yet the category pass files these same grid-line, splitter, indicator and
      // fixed-column identifiers under Appearance, Brushes, Common Properties and Layout.
      // CanSpanHorizontally is also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( Views.PrintTableView ), BrowsableAttribute.No
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.PrintTableView.CanSpanHorizontallyProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.FixedColumnSplitterStyleProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.DetailIndicatorWidthProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.FixedColumnCountProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.FixedColumnSplitterWidthProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.GroupLevelIndicatorWidthProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.HorizontalGridLineBrushProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.HorizontalGridLineThicknessProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.ShowFixedColumnSplitterProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.VerticalGridLineBrushProperty, 
          Xceed.Wpf.DataGrid.Views.PrintTableView.VerticalGridLineThicknessProperty } );

      // Page-number, first- and last-page flags, and the page header and footer identifiers of the
      // print view base.
      DesignTimeHelper.SetAttribute( builder, typeof( Views.PrintViewBase ), BrowsableAttribute.No
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.PrintViewBase.CurrentPageNumberProperty, 
          Xceed.Wpf.DataGrid.Views.PrintViewBase.IsPrintingFirstPageProperty, 
          Xceed.Wpf.DataGrid.Views.PrintViewBase.IsPrintingLastPageProperty, 
          Xceed.Wpf.DataGrid.Views.PrintViewBase.PageFootersProperty, 
          Xceed.Wpf.DataGrid.Views.PrintViewBase.PageHeadersProperty } );

      // The same nine scroll names as the items hosts, plus Orientation.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Print.PrintVirtualizingStackPanel ), BrowsableAttribute.No
        , new object[] { 
          "CanHorizontallyScroll", 
          "CanVerticallyScroll", 
          "ExtentHeight", 
          "ExtentWidth", 
          "HorizontalOffset", 
          "Orientation", 
          "ScrollOwner", 
          "VerticalOffset", 
          "ViewportHeight", 
          "ViewportWidth" } );


      DesignTimeHelper.SetAttribute( builder, typeof( PropertyDetailDescription ), BrowsableAttribute.No
        , new object[] { 
          "PropertyDescriptor" } );

      // Only IsCellsHost is hidden. The presenter's stretch, default-region and read-only
      // identifiers get Common Properties later.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.Surfaces.RegionPresenter ), BrowsableAttribute.No
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.Surfaces.RegionPresenter.IsCellsHostProperty } );

      // Row hides, through its own identifiers, the same state flags Cell hides, plus
      // CellsProperty.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), BrowsableAttribute.No
        , new object[] { 
          Row.CellsProperty, 
          Row.IsValidationErrorRestrictiveProperty,
          Row.HasValidationErrorProperty,
          Row.IsBeingEditedProperty,
          Row.IsCurrentProperty,
          Row.IsDirtyProperty,
          Row.IsSelectedProperty,
          Row.ParentForegroundProperty,
          Row.ValidationErrorProperty } );

      // Position, press and edit state of the row selector. Its OrientationProperty is filed under
      // Layout later.
      DesignTimeHelper.SetAttribute( builder, typeof( RowSelector ), BrowsableAttribute.No
        , new object[] {
          RowSelector.ContainerRectProperty,
          RowSelector.HasValidationErrorProperty,
          RowSelector.IsBeingEditedProperty,
          RowSelector.IsCurrentProperty,
          RowSelector.IsPressedProperty,
          RowSelector.ItemIndexProperty,
          RowSelector.RowTypeProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( StatCell ), BrowsableAttribute.No
        , new object[] { 
          StatCell.IsContentBindingAliveProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Views.SynchronizedScrollViewer ), BrowsableAttribute.No
        , new object[] { 
          "ScrollOrientation" } );

      // Thirteen TableView identifiers. CanScrollHorizontallyProperty already received an inline
      // description and later gets Layout and Advanced. FixedColumnCountProperty is also filed
      // under Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( Views.TableView ), BrowsableAttribute.No
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.TableView.AutoFillLastPageProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.CanScrollHorizontallyProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.FixedColumnSplitterStyleProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.DetailIndicatorWidthProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.FixedColumnCountProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.FixedColumnDropMarkPenProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.FixedColumnSplitterWidthProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.GroupLevelIndicatorWidthProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.HorizontalGridLineBrushProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.HorizontalGridLineThicknessProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.ShowFixedColumnSplitterProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.VerticalGridLineBrushProperty, 
          Xceed.Wpf.DataGrid.Views.TableView.VerticalGridLineThicknessProperty } );

      // The nine IScrollInfo names again, for the table items host.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableViewItemsHost ), BrowsableAttribute.No
        , new object[] { 
          "CanHorizontallyScroll", 
          "CanVerticallyScroll", 
          "ExtentHeight",
          "ExtentWidth", 
          "HorizontalOffset", 
          "ScrollOwner", 
          "VerticalOffset", 
          "ViewportHeight",
          "ViewportWidth" } ); 

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableViewScrollViewer ), BrowsableAttribute.No
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.TableViewScrollViewer.HorizontalScrollBarVisibilityHintProperty } );

      // Cursor, drop-mark and scroll-tip selector identifiers of UIViewBase. The blank line and
      // trailing comma add no element. ScrollTipContentTemplateSelectorProperty is also filed
      // under Appearance and marked Advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.UIViewBase ), BrowsableAttribute.No
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.UIViewBase.ScrollTipContentTemplateSelectorProperty, 

          Xceed.Wpf.DataGrid.Views.UIViewBase.BusyCursorProperty, 
          Xceed.Wpf.DataGrid.Views.UIViewBase.CannotDropDraggedElementCursorProperty, 
          Xceed.Wpf.DataGrid.Views.UIViewBase.ColumnResizeWestEastCursorProperty,
          Xceed.Wpf.DataGrid.Views.UIViewBase.RemovingGroupCursorProperty, 
          Xceed.Wpf.DataGrid.Views.UIViewBase.DropMarkOrientationProperty, 
          Xceed.Wpf.DataGrid.Views.UIViewBase.DropMarkPenProperty, 
        }
        );

      // The first of two Browsable No calls for ViewBase. It hides general element members such as
      // AllowDrop, ContextMenu, Cursor and DataContext through WPF's ContentElement and
      // FrameworkContentElement identifiers, plus the view's four header and footer collections.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.ViewBase ), BrowsableAttribute.No
        , new object[] { 
          ContentElement.AllowDropProperty, 
          "CommandBindings", 
          FrameworkContentElement.ContextMenuProperty, 
          FrameworkContentElement.CursorProperty, 
          FrameworkContentElement.DataContextProperty, 
          ContentElement.FocusableProperty, 
          FrameworkContentElement.FocusVisualStyleProperty, 
          FrameworkContentElement.ForceCursorProperty, 
          FrameworkContentElement.InputScopeProperty, 
          ContentElement.IsEnabledProperty, 
          Xceed.Wpf.DataGrid.Views.ViewBase.IsLastItemProperty, 
          FrameworkContentElement.LanguageProperty, 
          "Resources", 
          FrameworkContentElement.ToolTipProperty, 
          Xceed.Wpf.DataGrid.Views.ViewBase.FixedHeadersProperty, 
          Xceed.Wpf.DataGrid.Views.ViewBase.HeadersProperty, 
          Xceed.Wpf.DataGrid.Views.ViewBase.FootersProperty, 
          Xceed.Wpf.DataGrid.Views.ViewBase.FixedFootersProperty} );

      // The second list for ViewBase: focus, mouse, stylus and keyboard state identifiers from
      // ContentElement, and three strings.
      DesignTimeHelper.SetAttribute( builder, typeof( Views.ViewBase ), BrowsableAttribute.No
        , new object[] { 
          "HasAnimatedProperties", 
          ContentElement.IsFocusedProperty,
          "IsInputMethodEnabled", 
          ContentElement.IsKeyboardFocusedProperty, 
          ContentElement.IsKeyboardFocusWithinProperty,
          ContentElement.IsMouseCapturedProperty, 
          ContentElement.IsMouseCaptureWithinProperty, 
          ContentElement.IsMouseDirectlyOverProperty,
          ContentElement.IsMouseOverProperty,
          "IsSealed", 
          ContentElement.IsStylusCapturedProperty, 
          ContentElement.IsStylusCaptureWithinProperty, 
          ContentElement.IsStylusDirectlyOverProperty, 
          ContentElement.IsStylusOverProperty } );

      // The same nine scroll names, written on one line.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), BrowsableAttribute.No
        , new object[] { "CanHorizontallyScroll", "CanVerticallyScroll", "ExtentHeight", "ExtentWidth", "HorizontalOffset", "ScrollOwner", "VerticalOffset", "ViewportHeight", "ViewportWidth" } );
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), BrowsableAttribute.No
        , new object[] { "CanHorizontallyScroll", "CanVerticallyScroll", "ExtentHeight", "ExtentWidth", "HorizontalOffset", "ScrollOwner", "VerticalOffset", "ViewportHeight", "ViewportWidth" } );
    }


    /// <summary>
    /// Makes Cell.IsCellFocusScopeProperty appear in the property grid of elements placed inside a
    /// Cell. IncludeDescendants set to true extends this from direct children to every descendant,
    /// so an element nested several levels below a Cell also shows it. The attribute is configured
    /// before it is registered, and the browsability pass hides the same identifier on Cell itself.
    /// </summary>
    private static void SetAttachedPropertiesBrowsableAttributes( AttributeTableBuilder builder )
    {
      AttachedPropertyBrowsableForChildrenAttribute attachedPropertyBrowsableForChildrenAttribute = new AttachedPropertyBrowsableForChildrenAttribute();
      attachedPropertyBrowsableForChildrenAttribute.IncludeDescendants = true;

      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), attachedPropertyBrowsableForChildrenAttribute, new object[] { Cell.IsCellFocusScopeProperty } );
    }

    #region CategoryAttribute Members

    /// <summary>
    /// Groups members into property-grid categories. Three custom categories are built once from
    /// literal names and shared by every call that uses them. Appearance, Behavior and Layout come
    /// from CategoryAttribute's predefined static instances. Some types are split over several
    /// calls, and Cell even has two separate Brushes calls.
    /// </summary>
    private static void SetCategoryAttributes( AttributeTableBuilder builder )
    {
      // The string is the exact category name the designer shows. Every Common Properties call
      // below reuses this one instance, so changing the text here renames the category for all of
      // them.
      CategoryAttribute commonCategoryAttribute = new CategoryAttribute( "Common Properties" );
      // Shared by the AutoFilterControl, ColumnBase and RegionPresenter calls.
      CategoryAttribute contentCategoryAttribute = new CategoryAttribute( "Content" );
      // Shared by every brush-valued member below, across CardView, Cell, GroupHeaderControl, Row,
      // PrintTableView, TableView and VirtualizingStackPanel.
      CategoryAttribute brushesCategoryAttribute = new CategoryAttribute( "Brushes" );

      // The two operand members of the And criterion, named by string. OrFilterCriterion gets the
      // same two names further down, and both are also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.FilterCriteria.AndFilterCriterion ), commonCategoryAttribute, new object[] {
        "FirstFilterCriterion", 
        "SecondFilterCriterion" } );

      // AutoFilterControl is split between Appearance for its two text identifiers and Content for
      // the field name and column.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), CategoryAttribute.Appearance
        , new object[] { 
          AutoFilterControl.ClearAutoFilterTextProperty, 
          AutoFilterControl.SelectAllAutoFilterTextProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), contentCategoryAttribute
        , new object[] { 
          AutoFilterControl.AutoFilterFieldNameProperty, 
          AutoFilterControl.AutoFilterColumnProperty } );

      // CardView uses three categories in a row: Appearance for templates, width and separator
      // pen, Behavior for resize and empty cells, and Brushes for the title colours.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.CardView ), CategoryAttribute.Appearance
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.CardView.CardTitleTemplateProperty, 
          Xceed.Wpf.DataGrid.Views.CardView.CardWidthProperty, 
          Xceed.Wpf.DataGrid.Views.CardView.FilterCardTitleTemplateProperty,
          Xceed.Wpf.DataGrid.Views.CardView.InsertionCardTitleTemplateProperty,
          Xceed.Wpf.DataGrid.Views.CardView.SeparatorLinePenProperty,
          Xceed.Wpf.DataGrid.Views.CardView.StatCardTitleTemplateProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.CardView ), CategoryAttribute.Behavior
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.CardView.AllowCardResizeProperty,
          Xceed.Wpf.DataGrid.Views.CardView.HideEmptyCellsProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.CardView ), brushesCategoryAttribute
        , new object[] { 
        Xceed.Wpf.DataGrid.Views.CardView.CardTitleBackgroundProperty, 
        Xceed.Wpf.DataGrid.Views.CardView.CardTitleForegroundProperty} );

      // CardViewItemsHost spreads its four identifiers over Appearance, Layout and Common
      // Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.CardViewItemsHost ), CategoryAttribute.Appearance
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.CardViewItemsHost.SeparatorLinePenProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.CardViewItemsHost ), CategoryAttribute.Layout
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.CardViewItemsHost.OrientationProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.CardViewItemsHost ), commonCategoryAttribute
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.CardViewItemsHost.AllowCardResizeProperty, 
          Xceed.Wpf.DataGrid.Views.CardViewItemsHost.FixedSizeProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), CategoryAttribute.Appearance
        , new object[] { 
          Cell.CellErrorStyleProperty } );

      // Cell's brushes come from two calls: this one for the current-item colours, and a later one
      // for the selection colours. Both use the same Brushes instance.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), brushesCategoryAttribute
        , new object[] { 
          Cell.CurrentBackgroundProperty, 
          Cell.CurrentForegroundProperty } );

      // CellValidationRules is a string here and is also marked Advanced for Cell.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), commonCategoryAttribute
        , new object[] { 
          "CellValidationRules", 
          Cell.ReadOnlyProperty } );

      // The activation gestures and edit template of a cell editor, both given as strings.
      DesignTimeHelper.SetAttribute( builder, typeof( CellEditor ), commonCategoryAttribute
        , new object[] { 
          "ActivationGestures", 
          "EditTemplate" } );

      // ForeignKeyConfiguration and the three Allow flags that Column lists as browsable.
      DesignTimeHelper.SetAttribute( builder, typeof( Column ), CategoryAttribute.Behavior
        , new object[] { 
          Column.ForeignKeyConfigurationProperty, 
          "AllowAutoFilter", 
          "AllowGroup", 
          "AllowSort" } );

      // ColumnBase is split across five categories in consecutive calls: Appearance, Behavior,
      // Layout, Common Properties and Content.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), CategoryAttribute.Appearance,
        new object[] { 
          ColumnBase.AutoFilterControlStyleProperty, 
          ColumnBase.CellErrorStyleProperty, 
          ColumnBase.TextTrimmingProperty, 
          ColumnBase.TextWrappingProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), CategoryAttribute.Behavior,
        new object[] { 
          ColumnBase.CellEditorDisplayConditionsProperty, 
          ColumnBase.OverrideReadOnlyForInsertionProperty } );

      // The width trio and the two cell alignment identifiers. MergedColumn hides the same width
      // identifiers on itself.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), CategoryAttribute.Layout,
        new object[] { 
          ColumnBase.CellHorizontalContentAlignmentProperty, 
          ColumnBase.CellVerticalContentAlignmentProperty, 
          ColumnBase.MaxWidthProperty,
          ColumnBase.MinWidthProperty,
          ColumnBase.WidthProperty } );

      // IsMainColumn is a string here and also gets DefaultValue false in its own pass.
      // DefaultCultureProperty also receives CultureInfoConverter, and TitleProperty receives
      // StringConverter.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), commonCategoryAttribute,
        new object[] { 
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
          ColumnBase.VisiblePositionProperty } );

      // Templates, the cell editor and converters. The three DisplayedValueConverter members are
      // strings, and the group-value and title templates are also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), contentCategoryAttribute,
        new object[] { 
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
          ColumnBase.TitleTemplateSelectorProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserContextMenu ), commonCategoryAttribute
        , new object[] { 
          ColumnChooserContextMenu.SortOrderProperty } );

      // The column manager row's four Allow flags go under Behavior, and its column chooser
      // template goes under Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerRow ), CategoryAttribute.Behavior
        , new object[] { 
          ColumnManagerRow.AllowAutoFilterProperty, 
          ColumnManagerRow.AllowColumnReorderProperty, 
          ColumnManagerRow.AllowColumnResizeProperty, 
          ColumnManagerRow.AllowSortProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerRow ), CategoryAttribute.Appearance
        , new object[] { 
          ColumnManagerRow.ColumnChooserTemplateProperty} );

      // Each surface configuration type lists the region-configuration identifiers it declares.
      // This one has image, data and title, and the Image, ImageAndData, ImageAndTitle, Data,
      // Title and TitleAndData calls below list their own subsets.
      DesignTimeHelper.SetAttribute( builder, typeof( Views.Surfaces.CompleteSurfaceConfiguration ), commonCategoryAttribute
        , new object[] { 
          Xceed.Wpf.DataGrid.Views.Surfaces.CompleteSurfaceConfiguration.ImageRegionConfigurationProperty, 
          Xceed.Wpf.DataGrid.Views.Surfaces.CompleteSurfaceConfiguration.DataRegionConfigurationProperty, 
          Xceed.Wpf.DataGrid.Views.Surfaces.CompleteSurfaceConfiguration.TitleRegionConfigurationProperty } );

      // A single string member of the count function.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Stats.CountFunction ), commonCategoryAttribute, new object[] { 
        "IncludeNullValues" } );

      // View and CellErrorStyle go under Appearance. ViewProperty also gets ViewConverter in the
      // converter pass.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), CategoryAttribute.Appearance, new object[] { 
        DataGridControl.CellErrorStyleProperty, 
        DataGridControl.ViewProperty } );

      // Twenty-two interaction settings. Of these, HideSelection, NavigationBehavior,
      // PagingBehavior and UpdateSourceTrigger are also marked Advanced.
      // CellEditorDisplayConditions and EditTriggers also get FlagsEnumExtendedEditor and
      // FlagsEnumConverter.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), CategoryAttribute.Behavior, new object[] { 
        DataGridControl.AllowDragProperty, 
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
        DataGridControl.SynchronizeCurrentProperty } );

      // ItemsSourceName is a string here and also gets StringConverter. ColumnsProperty is the
      // collection whose editor may create Column or UnboundColumn. Most of these identifiers are
      // also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), commonCategoryAttribute, new object[] { 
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
        DataGridControl.SelectedIndexProperty } );

      // The four source, path and converter identifiers of the foreign-key description.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridForeignKeyDescription ), commonCategoryAttribute, new object[] { 
        DataGridForeignKeyDescription.ForeignKeyConverterProperty,
        DataGridForeignKeyDescription.ItemsSourceProperty, 
        DataGridForeignKeyDescription.ValuePathProperty,
        DataGridForeignKeyDescription.DisplayMemberPathProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridGroupDescription ), commonCategoryAttribute, new object[] { 
        "GroupConfiguration", 
        "PropertyName" } );

      // Two string members go under Common Properties for the collection view itself.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionView ), commonCategoryAttribute, new object[] { 
        "ItemProperties",
        "StatFunctions"} );

      // UpdateChangedPropertyStatsOnly goes under Behavior by string, on the view here and on the
      // view source in the next call.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionView ), CategoryAttribute.Behavior, new object[] { 
        "UpdateChangedPropertyStatsOnly"} );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSource ), CategoryAttribute.Behavior, new object[] { 
        "UpdateChangedPropertyStatsOnly"} );

      // Eight auto-create, filter and distinct-value identifiers of the view source base.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSourceBase ), CategoryAttribute.Behavior, new object[] { 
        DataGridCollectionViewSourceBase.AutoCreateDetailDescriptionsProperty,
        DataGridCollectionViewSourceBase.AutoCreateForeignKeyDescriptionsProperty, 
        DataGridCollectionViewSourceBase.AutoCreateItemPropertiesProperty, 
        DataGridCollectionViewSourceBase.AutoFilterModeProperty,
        DataGridCollectionViewSourceBase.DefaultCalculateDistinctValuesProperty,
        DataGridCollectionViewSourceBase.DistinctValuesConstraintProperty,
        DataGridCollectionViewSourceBase.DistinctValuesUpdateModeProperty,
        DataGridCollectionViewSourceBase.FilterCriteriaModeProperty
        } );

      // Path and descriptor strings of DataGridItemProperty. PropertyDescriptor is also hidden and
      // marked Advanced on this type.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemProperty ), commonCategoryAttribute, new object[] { 
        "PropertyDescriptor", 
        "ValuePath", 
        "ValueXPath" } );

      // Fourteen string members of the item-property base, from CalculateDistinctValues to the
      // group-sort stat members.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemPropertyBase ), commonCategoryAttribute, new object[] { 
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
        "GroupSortStatResultComparer" } );

      // Commit mode, page size, preemptive query ratio and realized-item limit. The advanced pass
      // marks the same four identifiers Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingCollectionViewSourceBase ), CategoryAttribute.Behavior, new object[] { 
        DataGridVirtualizingCollectionViewSourceBase.CommitModeProperty, 
        DataGridVirtualizingCollectionViewSourceBase.PageSizeProperty, 
        DataGridVirtualizingCollectionViewSourceBase.PreemptivePageQueryRatioProperty,
        DataGridVirtualizingCollectionViewSourceBase.MaxRealizedItemCountProperty
        } );

      DesignTimeHelper.SetAttribute( builder, typeof( DataTableForeignKeyDescription ), commonCategoryAttribute, new object[] { 
        DataTableForeignKeyDescription.ForeignKeyConstraintProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), CategoryAttribute.Appearance, new object[] { 
        DefaultDetailConfiguration.DetailIndicatorStyleProperty } );

      // The delete-command flag and the group and sort level limits of the default detail
      // configuration.
      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), CategoryAttribute.Behavior, new object[] { 
        DefaultDetailConfiguration.IsDeleteCommandEnabledProperty, 
        DefaultDetailConfiguration.MaxGroupLevelsProperty,
        DefaultDetailConfiguration.MaxSortLevelsProperty} );

      // The foreign-key entry in this list is
      // DataGridControl.AutoCreateForeignKeyConfigurationsProperty, not a field declared on
      // DefaultDetailConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), commonCategoryAttribute, new object[] { 
        DefaultDetailConfiguration.AllowDetailToggleProperty, 
        DataGridControl.AutoCreateForeignKeyConfigurationsProperty,
        DefaultDetailConfiguration.DefaultGroupConfigurationProperty,
        DefaultDetailConfiguration.UseDefaultHeadersFootersProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), CategoryAttribute.Appearance, new object[] { 
        DetailConfiguration.DetailIndicatorStyleProperty } );

      // Same Behavior members as above, plus AutoRemoveColumnsAndDetailConfigurations.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), CategoryAttribute.Behavior, new object[] {
        DetailConfiguration.IsDeleteCommandEnabledProperty, 
        DetailConfiguration.MaxGroupLevelsProperty, 
        DetailConfiguration.MaxSortLevelsProperty,
        DetailConfiguration.AutoRemoveColumnsAndDetailConfigurationsProperty
      } );

      // Fourteen configuration identifiers. Several of them, including Columns,
      // DetailConfigurations and TitleTemplate, are also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), commonCategoryAttribute, new object[] { 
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
        DetailConfiguration.VisibleProperty } );

      // Both selector-item members given as strings on one line.
      DesignTimeHelper.SetAttribute( builder, typeof( FieldNameGroupConfigurationSelectorItem ), commonCategoryAttribute, new object[] { 
        "FieldName", "GroupConfiguration" } );

      // FilterEditorTemplate goes under Behavior and is also marked Advanced, while
      // ClearFilterButtonVisibility goes under Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), CategoryAttribute.Behavior, new object[] { 
        FilterCell.FilterEditorTemplateProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), commonCategoryAttribute, new object[] { 
        FilterCell.ClearFilterButtonVisibilityProperty } );

      // The filter row's apply delay and clear-button visibility, on one line.
      DesignTimeHelper.SetAttribute( builder, typeof( FilterRow ), commonCategoryAttribute, new object[] { 
        FilterRow.ApplyFilterDelayProperty, FilterRow.ClearFilterButtonVisibilityProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( FlexibleRow ), commonCategoryAttribute, new object[] { 
        FlexibleRow.ContentProperty } );

      // Nine path, source, converter and filter identifiers of the foreign-key configuration.
      DesignTimeHelper.SetAttribute( builder, typeof( ForeignKeyConfiguration ), commonCategoryAttribute, new object[] { 
        ForeignKeyConfiguration.DisplayMemberPathProperty, 
        ForeignKeyConfiguration.ForeignKeyConverterProperty,
        ForeignKeyConfiguration.ValuePathProperty,
        ForeignKeyConfiguration.ItemsSourceProperty,
        ForeignKeyConfiguration.ForeignKeyValueConverterProperty,
        ForeignKeyConfiguration.ForeignKeyValueConverterParameterProperty,
        ForeignKeyConfiguration.ForeignKeyValueConverterCultureProperty,
        ForeignKeyConfiguration.UseDefaultFilterCriterionProperty,
        ForeignKeyConfiguration.UseDisplayedValueWhenExportingProperty} );

      // GroupByControl uses four categories. HierarchicalGroupByControl and
      // HierarchicalGroupByControlNode repeat the same split with their own identifiers, and the
      // four Layout identifiers of all three types are also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), CategoryAttribute.Appearance, new object[] { 
        GroupByControl.ConnectionLinePenProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), CategoryAttribute.Behavior, new object[] { 
        GroupByControl.AllowGroupingModificationProperty, GroupByControl.AllowSortProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), CategoryAttribute.Layout, new object[] { 
        GroupByControl.ConnectionLineAlignmentProperty, 
        GroupByControl.ConnectionLineOffsetProperty, 
        GroupByControl.StairHeightProperty, 
        GroupByControl.StairSpacingProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), commonCategoryAttribute, new object[] {
        GroupByControl.NoGroupContentProperty } );

      // GroupLevelIndicatorStyle and UseDefaultHeadersFooters are also marked Advanced, while
      // InitiallyExpanded is only categorized.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), CategoryAttribute.Appearance, new object[] {
        GroupConfiguration.GroupLevelIndicatorStyleProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), CategoryAttribute.Behavior, new object[] {
        GroupConfiguration.InitiallyExpandedProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), commonCategoryAttribute, new object[] {
        GroupConfiguration.UseDefaultHeadersFootersProperty } );

      // The active and inactive selection colours of the group header.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderControl ), brushesCategoryAttribute, new object[] { 
        GroupHeaderControl.InactiveSelectionBackgroundProperty, 
        GroupHeaderControl.InactiveSelectionForegroundProperty, 
        GroupHeaderControl.SelectionBackgroundProperty, 
        GroupHeaderControl.SelectionForegroundProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderControl ), CategoryAttribute.Behavior, new object[] { 
        GroupHeaderControl.SelectionBehaviorProperty } );

      // Template and VisibleWhenCollapsed as strings. Template is also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderFooterItemTemplate ), commonCategoryAttribute,
        new object[] { 
          "Template", 
          "VisibleWhenCollapsed" } );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupLevelIndicatorPane ), CategoryAttribute.Layout,
        new object[] { 
          GroupLevelIndicatorPane.IndentedProperty } );

      // Same pattern as GroupByControl: pen under Appearance, Allow flags under Behavior, stair
      // geometry under Layout, NoGroupContent under Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), CategoryAttribute.Appearance, new object[] { 
        HierarchicalGroupByControl.ConnectionLinePenProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), CategoryAttribute.Behavior, new object[] { 
        HierarchicalGroupByControl.AllowGroupingModificationProperty, HierarchicalGroupByControl.AllowSortProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), CategoryAttribute.Layout, new object[] { 
        HierarchicalGroupByControl.ConnectionLineAlignmentProperty, 
        HierarchicalGroupByControl.ConnectionLineOffsetProperty, 
        HierarchicalGroupByControl.StairHeightProperty, 
        HierarchicalGroupByControl.StairSpacingProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), commonCategoryAttribute, new object[] {
        HierarchicalGroupByControl.NoGroupContentProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), CategoryAttribute.Appearance, new object[] { 
        HierarchicalGroupByControlNode.ConnectionLinePenProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), CategoryAttribute.Behavior, new object[] { 
        HierarchicalGroupByControlNode.AllowGroupingModificationProperty, 
        HierarchicalGroupByControlNode.AllowSortProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), CategoryAttribute.Layout, new object[] { 
        HierarchicalGroupByControlNode.ConnectionLineAlignmentProperty, 
        HierarchicalGroupByControlNode.ConnectionLineOffsetProperty, 
        HierarchicalGroupByControlNode.StairHeightProperty, 
        HierarchicalGroupByControlNode.StairSpacingProperty } );

      // The node adds TitleProperty to the Common Properties entries its parent controls have.
      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), commonCategoryAttribute, new object[] {
        HierarchicalGroupByControlNode.NoGroupContentProperty, 
        HierarchicalGroupByControlNode.TitleProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Views.Surfaces.ImageAndDataSurfaceConfiguration ), commonCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.Surfaces.ImageAndDataSurfaceConfiguration.ImageRegionConfigurationProperty, 
        Xceed.Wpf.DataGrid.Views.Surfaces.ImageAndDataSurfaceConfiguration.DataRegionConfigurationProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Views.Surfaces.ImageAndTitleSurfaceConfiguration ), commonCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.Surfaces.ImageAndTitleSurfaceConfiguration.ImageRegionConfigurationProperty, 
        Xceed.Wpf.DataGrid.Views.Surfaces.ImageAndTitleSurfaceConfiguration.TitleRegionConfigurationProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Views.Surfaces.ImageSurfaceConfiguration ), commonCategoryAttribute, new object[] {
        Xceed.Wpf.DataGrid.Views.Surfaces.ImageSurfaceConfiguration.ImageRegionConfigurationProperty } );

      // InsertionMode of the insertion row goes under Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( InsertionRow ), CategoryAttribute.Behavior, new object[] { 
        InsertionRow.InsertionModeProperty } );

      // Key, Modifiers and SystemKey of a key gesture, all as strings.
      DesignTimeHelper.SetAttribute( builder, typeof( KeyActivationGesture ), commonCategoryAttribute, new object[] { 
        "Key", 
        "Modifiers", 
        "SystemKey" } );

      DesignTimeHelper.SetAttribute( builder, typeof( LevelGroupConfigurationSelectorItem ), commonCategoryAttribute, new object[] { 
        "GroupConfiguration", 
        "Level" } );

      DesignTimeHelper.SetAttribute( builder, typeof( Views.Surfaces.DataSurfaceConfiguration ), commonCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.Surfaces.DataSurfaceConfiguration.DataRegionConfigurationProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Stats.ModeFunction ), commonCategoryAttribute, new object[] { 
        "AllowMultimodal" } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Converters.MultimodalResultConverter ), commonCategoryAttribute, new object[] { 
        "Separator" } );

      // The single operand of the Not criterion by string. It is also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.FilterCriteria.NotFilterCriterion ), commonCategoryAttribute, new object[] {
        "FilterCriterion" } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.FilterCriteria.OrFilterCriterion ), commonCategoryAttribute, new object[] {
        "FirstFilterCriterion", 
        "SecondFilterCriterion" } );

      // The merged column's one Common Properties identifier. Most of its other members are hidden
      // by the browsability pass.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumn ), commonCategoryAttribute, new object[] { 
        MergedColumn.ChildColumnNamesProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( MergedHeader ), commonCategoryAttribute, new object[] { 
        "MergedColumns" } );

      // The decorator's AxisProperty goes under Layout and is also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PassiveLayoutDecorator ), CategoryAttribute.Layout, new object[] { 
        Xceed.Wpf.DataGrid.Views.PassiveLayoutDecorator.AxisProperty } );

      // PrintTableView is split over Appearance, Brushes, Common Properties and Layout, even
      // though the browsability pass hides most of these identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PrintTableView ), CategoryAttribute.Appearance, new object[] { 
        Xceed.Wpf.DataGrid.Views.PrintTableView.DetailIndicatorWidthProperty,
        Xceed.Wpf.DataGrid.Views.PrintTableView.FixedColumnSplitterStyleProperty, 
        Xceed.Wpf.DataGrid.Views.PrintTableView.FixedColumnSplitterWidthProperty,
        Xceed.Wpf.DataGrid.Views.PrintTableView.GroupLevelIndicatorWidthProperty, 
        Xceed.Wpf.DataGrid.Views.PrintTableView.HorizontalGridLineThicknessProperty,
        Xceed.Wpf.DataGrid.Views.PrintTableView.IsAlternatingRowStyleEnabledProperty,
        Xceed.Wpf.DataGrid.Views.PrintTableView.ShowFixedColumnSplitterProperty, 
        Xceed.Wpf.DataGrid.Views.PrintTableView.VerticalGridLineThicknessProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PrintTableView ), brushesCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.PrintTableView.HorizontalGridLineBrushProperty, 
        Xceed.Wpf.DataGrid.Views.PrintTableView.VerticalGridLineBrushProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PrintTableView ), commonCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.PrintTableView.FixedColumnCountProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PrintTableView ), CategoryAttribute.Layout, new object[] { 
        Xceed.Wpf.DataGrid.Views.PrintTableView.CanSpanHorizontallyProperty } );

      // Page style and progress-window members of the print view. ProgressWindowDescription also
      // gets StringConverter, and ProgressWindowContentTemplate is marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PrintViewBase ), CategoryAttribute.Appearance, new object[] { 
        Xceed.Wpf.DataGrid.Views.PrintViewBase.PageStyleProperty,
        Xceed.Wpf.DataGrid.Views.PrintViewBase.ProgressWindowContentTemplateProperty, 
        Xceed.Wpf.DataGrid.Views.PrintViewBase.ProgressWindowDescriptionProperty, 
        Xceed.Wpf.DataGrid.Views.PrintViewBase.ProgressWindowStyleProperty, 
        Xceed.Wpf.DataGrid.Views.PrintViewBase.ProgressWindowTitleProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PrintViewBase ), CategoryAttribute.Layout, new object[] { 
        Xceed.Wpf.DataGrid.Views.PrintViewBase.PagePrintOrderProperty } );

      // ShowCellTitles is the only string among the region configuration's six entries.
      // TemplateProperty is also marked Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.Surfaces.RegionConfiguration ), commonCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionConfiguration.FieldNamesProperty, 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionConfiguration.ImageStretchProperty, 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionConfiguration.ImageStretchDirectionProperty, 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionConfiguration.ReadOnlyProperty, 
        "ShowCellTitles", 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionConfiguration.TemplateProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.Surfaces.RegionPresenter ), commonCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionPresenter.ImageStretchProperty, 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionPresenter.ImageStretchDirectionProperty, 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionPresenter.IsDefaultRegionProperty, 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionPresenter.ReadOnlyProperty } );

      // The presenter's Content goes under the shared Content category by string.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.Surfaces.RegionPresenter ), contentCategoryAttribute, new object[] { 
        "Content" } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.FilterCriteria.RelationalFilterCriterion ), commonCategoryAttribute, new object[] {
        "Value" } );

      // The second Brushes call for Cell, holding the active and inactive selection colours.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), brushesCategoryAttribute, new object[] { 
        Cell.InactiveSelectionBackgroundProperty, 
        Cell.InactiveSelectionForegroundProperty, 
        Cell.SelectionBackgroundProperty, 
        Cell.SelectionForegroundProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), CategoryAttribute.Appearance,
        new object[] { 
          Row.CellErrorStyleProperty } );

      // Row's Behavior list uses DataGridControl.CellEditorDisplayConditionsProperty instead of an
      // identifier declared on Row. The editor and converter passes use the same DataGridControl
      // field for Row, so all three entries depend on it. NavigationBehavior is also marked
      // Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), CategoryAttribute.Behavior,
        new object[] { 
          DataGridControl.CellEditorDisplayConditionsProperty, 
          Row.EditTriggersProperty,
          Row.NavigationBehaviorProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), brushesCategoryAttribute,
        new object[] { 
          Row.InactiveSelectionBackgroundProperty, 
          Row.InactiveSelectionForegroundProperty, 
          Row.SelectionBackgroundProperty, 
          Row.SelectionForegroundProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), commonCategoryAttribute,
        new object[] { 
          Row.ReadOnlyProperty } );

      // RowSelector and RowSelectorPane each put their own OrientationProperty under Layout.
      DesignTimeHelper.SetAttribute( builder, typeof( RowSelector ), CategoryAttribute.Layout, new object[] { 
        RowSelector.OrientationProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( RowSelectorPane ), CategoryAttribute.Layout, new object[] { 
        RowSelectorPane.OrientationProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Converters.SourceDataConverter ), commonCategoryAttribute, new object[] {
        "SourceSupportsDBNull" } );

      // StaircasePanel puts its ConnectionLinePen under Layout together with the alignment, offset
      // and stair geometry. The group-by controls place their own pen under Appearance instead.
      DesignTimeHelper.SetAttribute( builder, typeof( StaircasePanel ), CategoryAttribute.Layout, new object[] {
        StaircasePanel.ConnectionLineAlignmentProperty, 
        StaircasePanel.ConnectionLineOffsetProperty,
        StaircasePanel.ConnectionLinePenProperty,
        StaircasePanel.StairHeightProperty, 
        StaircasePanel.StairSpacingProperty } );

      // EntirePopulation by string. VarianceFunction gets the same entry further down.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Stats.StandardDeviationFunction ), commonCategoryAttribute, new object[] {
        "EntirePopulation" } );

      // ResultConverterParameterProperty also gets StringConverter in the converter pass.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCell ), commonCategoryAttribute, new object[] { 
        StatCell.ResultConverterProperty, 
        StatCell.ResultConverterCultureProperty, 
        StatCell.ResultConverterParameterProperty, 
        StatCell.ResultPropertyNameProperty } );

      // StringFormatCultureProperty also gets CultureInfoConverter in the converter pass.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCellConfiguration ), commonCategoryAttribute, new object[] { 
        StatCellConfiguration.ExportFieldNameProperty, 
        StatCellConfiguration.ResultPropertyNameProperty, 
        StatCellConfiguration.StringFormatProperty, 
        StatCellConfiguration.StringFormatCultureProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Stats.StatFunction ), commonCategoryAttribute, new object[] { 
        "ResultPropertyName", 
        "SourcePropertyName" } );

      // The three message strings of the stat result converter.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Converters.StatResultConverter ), commonCategoryAttribute, new object[] { 
        "DivisionByZeroMessage", 
        "InvalidValueMessage",
        "OverflowMessage" } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Converters.StringFormatConverter ), commonCategoryAttribute, new object[] {
        "FormatProvider" } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.Surfaces.SurfaceConfiguration ), commonCategoryAttribute, new object[] {
        Xceed.Wpf.DataGrid.Views.Surfaces.SurfaceConfiguration.AutoFillDefaultRegionProperty} );

      // Fourteen identifiers including splitter, grid-line, row-selector and cursor members.
      // DetailIndicatorWidth, the splitter members and the grid-line thicknesses are also hidden
      // by the browsability pass.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableView ), CategoryAttribute.Appearance, new object[] { 
        Xceed.Wpf.DataGrid.Views.TableView.DetailIndicatorWidthProperty, 
        Xceed.Wpf.DataGrid.Views.TableView.FixedColumnSplitterDraggedCursorProperty, 
        Xceed.Wpf.DataGrid.Views.TableView.FixedColumnDropMarkPenProperty,
        Xceed.Wpf.DataGrid.Views.TableView.FixedColumnSplitterStyleProperty, 
        Xceed.Wpf.DataGrid.Views.TableView.FixedColumnSplitterWidthProperty,
        Xceed.Wpf.DataGrid.Views.TableView.GroupLevelIndicatorWidthProperty,
        Xceed.Wpf.DataGrid.Views.TableView.HorizontalGridLineThicknessProperty,
        Xceed.Wpf.DataGrid.Views.TableView.IsAlternatingRowStyleEnabledProperty,
        Xceed.Wpf.DataGrid.Views.TableView.RowSelectorResizeNorthSouthCursorProperty, 
        Xceed.Wpf.DataGrid.Views.TableView.RowSelectorResizeWestEastCursorProperty, 
        Xceed.Wpf.DataGrid.Views.TableView.RowSelectorPaneWidthProperty,
        Xceed.Wpf.DataGrid.Views.TableView.ShowFixedColumnSplitterProperty, 
        Xceed.Wpf.DataGrid.Views.TableView.ShowRowSelectorPaneProperty, 
        Xceed.Wpf.DataGrid.Views.TableView.VerticalGridLineThicknessProperty } );

      // Resize and column-virtualization behavior. ColumnVirtualizationModeProperty is also marked
      // Advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableView ), CategoryAttribute.Behavior, new object[] { 
        Xceed.Wpf.DataGrid.Views.TableView.RemoveColumnStretchingOnResizeProperty,
        Xceed.Wpf.DataGrid.Views.TableView.ColumnVirtualizationModeProperty,
        Xceed.Wpf.DataGrid.Views.TableView.AllowRowResizeProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableView ), brushesCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.TableView.HorizontalGridLineBrushProperty, 
        Xceed.Wpf.DataGrid.Views.TableView.VerticalGridLineBrushProperty } );

      // FixedColumnCountProperty is filed here, although the browsability pass also hides it on
      // TableView.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableView ), commonCategoryAttribute, new object[] {
        Xceed.Wpf.DataGrid.Views.TableView.ColumnStretchMinWidthProperty,
        Xceed.Wpf.DataGrid.Views.TableView.ColumnStretchModeProperty,
        Xceed.Wpf.DataGrid.Views.TableView.FixedColumnCountProperty
      } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableView ), CategoryAttribute.Layout, new object[] {
        Xceed.Wpf.DataGrid.Views.TableView.CanScrollHorizontallyProperty } );

      // Nine TableflowView identifiers, including the two animation durations and the
      // sticky-header and sticky-footer flags, are all filed under Layout.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableflowView ), CategoryAttribute.Layout, new object[] {
        Xceed.Wpf.DataGrid.Views.TableflowView.RowFadeInAnimationDurationProperty,
        Xceed.Wpf.DataGrid.Views.TableflowView.ScrollingAnimationDurationProperty,
        Xceed.Wpf.DataGrid.Views.TableflowView.AreFootersStickyProperty,
        Xceed.Wpf.DataGrid.Views.TableflowView.AreGroupFootersStickyProperty,
        Xceed.Wpf.DataGrid.Views.TableflowView.AreGroupHeadersStickyProperty,
        Xceed.Wpf.DataGrid.Views.TableflowView.AreHeadersStickyProperty,
        Xceed.Wpf.DataGrid.Views.TableflowView.AreParentRowsStickyProperty,
        Xceed.Wpf.DataGrid.Views.TableflowView.AreGroupsFlattenedProperty,
        Xceed.Wpf.DataGrid.Views.TableflowView.IsDeferredLoadingEnabledProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableflowView ), CategoryAttribute.Appearance, new object[] {
        Xceed.Wpf.DataGrid.Views.TableflowView.ContainerHeightProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableflowView ), CategoryAttribute.Behavior, new object[] {
        Xceed.Wpf.DataGrid.Views.TableflowView.IsAnimatedColumnReorderingEnabledProperty} );

      // The row-selector pane width and visibility of the scroll viewer.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableViewScrollViewer ), CategoryAttribute.Appearance, new object[] { 
        Xceed.Wpf.DataGrid.Views.TableViewScrollViewer.RowSelectorPaneWidthProperty, 
        Xceed.Wpf.DataGrid.Views.TableViewScrollViewer.ShowRowSelectorPaneProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Converters.ThicknessConverter ), commonCategoryAttribute, new object[] {
        "InverseValue"} );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.Surfaces.TitleAndDataSurfaceConfiguration ), commonCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.Surfaces.TitleAndDataSurfaceConfiguration.DataRegionConfigurationProperty, 
        Xceed.Wpf.DataGrid.Views.Surfaces.TitleAndDataSurfaceConfiguration.TitleRegionConfigurationProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.Surfaces.TitleSurfaceConfiguration ), commonCategoryAttribute, new object[] {
        Xceed.Wpf.DataGrid.Views.Surfaces.TitleSurfaceConfiguration.TitleRegionConfigurationProperty} );

      // Two string members of the type-to-visibility converter.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Converters.TypeToVisibilityConverter ), commonCategoryAttribute, new object[] {
        "SetVisibilityWhenTrue",
        "Visibility"} );

      // Fifteen glyph, drop-mark and scroll-tip identifiers. Eleven of them are also marked
      // Advanced by the advanced pass, leaving the drop-mark pair, ShowScrollTip and
      // IsConnectionStateGlyphEnabled only categorized.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.UIViewBase ), CategoryAttribute.Appearance, new object[] { 
        Xceed.Wpf.DataGrid.Views.UIViewBase.AutoFilterDropDownGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ClearFilterButtonGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.CurrentItemGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.DefaultDropMarkOrientationProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.DefaultDropMarkPenProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.EditingRowGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.InsertionRowGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ScrollTipContentTemplateProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ScrollTipContentTemplateSelectorProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ShowScrollTipProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ValidationErrorGlyphProperty,
        Xceed.Wpf.DataGrid.Views.UIViewBase.IsConnectionStateGlyphEnabledProperty,
        Xceed.Wpf.DataGrid.Views.UIViewBase.ConnectionStateLoadingGlyphProperty,
        Xceed.Wpf.DataGrid.Views.UIViewBase.ConnectionStateCommittingGlyphProperty,
        Xceed.Wpf.DataGrid.Views.UIViewBase.ConnectionStateErrorGlyphProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.UIViewBase ), commonCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.UIViewBase.AllowColumnChooserProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ColumnChooserSortOrderProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Stats.VarianceFunction ), commonCategoryAttribute, new object[] {
        "EntirePopulation"} );

      // Seven glyph identifiers and ThemeProperty. The seven glyphs are also marked Advanced.
      // ThemeProperty is not, but it receives ExpandableObjectConverter in the converter pass.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.ViewBase ), CategoryAttribute.Appearance, new object[] { 
        Xceed.Wpf.DataGrid.Views.ViewBase.AscendingSortGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.AutoFilterGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.CollapseGroupGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.DescendingSortGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.ExpandGroupGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.FilterRowGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.SortIndexGlyphProperty,
        Xceed.Wpf.DataGrid.Views.ViewBase.ThemeProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.ViewBase ), commonCategoryAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.ViewBase.ShowSortIndexProperty,
        Xceed.Wpf.DataGrid.Views.ViewBase.UseDefaultHeadersFootersProperty} );

      // VirtualizingCardPanel uses three calls: separator pen, sizing and orientation, and card
      // resizing.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), CategoryAttribute.Appearance, new object[] { 
        VirtualizingCardPanel.SeparatorLinePenProperty} );
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), CategoryAttribute.Layout, new object[] { 
        VirtualizingCardPanel.FixedSizeProperty,
        VirtualizingCardPanel.OrientationProperty} );
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), commonCategoryAttribute, new object[] { 
        VirtualizingCardPanel.AllowCardResizeProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), CategoryAttribute.Appearance, new object[] { 
        VirtualizingStackPanel.ContentBorderThicknessProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), CategoryAttribute.Layout, new object[] { 
        VirtualizingStackPanel.OrientationProperty } );

      // The two stable-scrolling identifiers of VirtualizingStackPanel go under Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), commonCategoryAttribute, new object[] { 
        VirtualizingStackPanel.StableScrollingEnabledProperty, 
        VirtualizingStackPanel.StableScrollingProportionProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), brushesCategoryAttribute, new object[] { 
        VirtualizingStackPanel.ContentBorderBrushProperty } );
    }

    #endregion CategoryAttribute Members

    #region AdvancedAttribute Members

    /// <summary>
    /// Sets an editor-browsable state on members. The first and larger part of the method shares
    /// one instance holding EditorBrowsableState.Advanced, not Never. The last four calls, from
    /// GroupNavigationControl on, switch to BrowsableAttribute.No and so hide their members in the
    /// way the browsability pass does.
    /// </summary>
    private static void SetAdvancedAttributes( AttributeTableBuilder builder )
    {
      // Advanced members are the ones a property grid shows only when it is set to show advanced
      // properties. This single instance is passed to every call up to the VirtualizingCardPanel
      // entry.
      EditorBrowsableAttribute notBrowsableAttribute = new EditorBrowsableAttribute( EditorBrowsableState.Advanced );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.FilterCriteria.AndFilterCriterion ), notBrowsableAttribute, new object[] {
        "FirstFilterCriterion", 
        "SecondFilterCriterion" } );

      // AutoFilterColumnProperty now carries Browsable No, the Content category and the Advanced
      // state, each from a different pass.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), notBrowsableAttribute, new object[] { 
        AutoFilterControl.AutoFilterColumnProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.CardView ), notBrowsableAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.CardView.CardResizeNorthSouthCursorProperty, 
        Xceed.Wpf.DataGrid.Views.CardView.CardResizeWestEastCursorProperty, 
        Xceed.Wpf.DataGrid.Views.CardView.CardTitleTemplateProperty, 
        Xceed.Wpf.DataGrid.Views.CardView.FilterCardTitleTemplateProperty,
        Xceed.Wpf.DataGrid.Views.CardView.InsertionCardTitleTemplateProperty,
        Xceed.Wpf.DataGrid.Views.CardView.StatCardTitleTemplateProperty } );

      // Validation rules by string, plus the style and template identifiers that the category pass
      // files under Appearance and Content.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), notBrowsableAttribute, new object[] { 
        ColumnBase.AutoFilterControlStyleProperty, 
        "CellValidationRules",
        ColumnBase.GroupValueTemplateProperty,
        ColumnBase.GroupValueTemplateSelectorProperty,
        ColumnBase.TitleTemplateProperty,
        ColumnBase.TitleTemplateSelectorProperty } );

      // Items is a string here. The other twelve identifiers are ones the category pass already
      // filed under Common Properties or Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), notBrowsableAttribute, new object[] { 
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
        "Items"} );

      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), notBrowsableAttribute, new object[] { 
        "CellValidationRules"} );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemProperty ), notBrowsableAttribute, new object[] { 
        "PropertyDescriptor"} );

      // The same four identifiers that the category pass files under Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingCollectionViewSourceBase ), notBrowsableAttribute, new object[] { 
        DataGridVirtualizingCollectionViewSourceBase.CommitModeProperty, 
        DataGridVirtualizingCollectionViewSourceBase.PageSizeProperty, 
        DataGridVirtualizingCollectionViewSourceBase.PreemptivePageQueryRatioProperty,
        DataGridVirtualizingCollectionViewSourceBase.MaxRealizedItemCountProperty
        } );

      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), notBrowsableAttribute, new object[] { 
        DefaultDetailConfiguration.DetailIndicatorStyleProperty,
        DefaultDetailConfiguration.DefaultGroupConfigurationProperty} );

      // Six identifiers that the category pass files under Appearance or Common Properties for
      // DetailConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), notBrowsableAttribute, new object[] { 
        DetailConfiguration.AutoCreateColumnsProperty,
        DetailConfiguration.DetailIndicatorStyleProperty, 
        DetailConfiguration.ColumnsProperty, 
        DetailConfiguration.DefaultDetailConfigurationProperty,
        DetailConfiguration.DetailConfigurationsProperty,
        DetailConfiguration.TitleTemplateProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), notBrowsableAttribute, new object[] { 
        FilterCell.FilterEditorTemplateProperty } );

      // The four Layout identifiers of GroupByControl. The two hierarchical group-by types get the
      // same treatment below.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), notBrowsableAttribute, new object[] { 
        GroupByControl.ConnectionLineAlignmentProperty, 
        GroupByControl.ConnectionLineOffsetProperty, 
        GroupByControl.StairHeightProperty, 
        GroupByControl.StairSpacingProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), notBrowsableAttribute, new object[] {
        GroupConfiguration.GroupLevelIndicatorStyleProperty,
        GroupConfiguration.UseDefaultHeadersFootersProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderFooterItemTemplate ), notBrowsableAttribute,
        new object[] { 
          "Template"} );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupLevelIndicatorPane ), notBrowsableAttribute,
        new object[] { 
          GroupLevelIndicatorPane.IndentedProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), notBrowsableAttribute, new object[] { 
        HierarchicalGroupByControl.ConnectionLineAlignmentProperty, 
        HierarchicalGroupByControl.ConnectionLineOffsetProperty, 
        HierarchicalGroupByControl.StairHeightProperty, 
        HierarchicalGroupByControl.StairSpacingProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), notBrowsableAttribute, new object[] { 
        HierarchicalGroupByControlNode.ConnectionLineAlignmentProperty, 
        HierarchicalGroupByControlNode.ConnectionLineOffsetProperty, 
        HierarchicalGroupByControlNode.StairHeightProperty, 
        HierarchicalGroupByControlNode.StairSpacingProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.FilterCriteria.NotFilterCriterion ), notBrowsableAttribute, new object[] {
        "FilterCriterion" } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.FilterCriteria.OrFilterCriterion ), notBrowsableAttribute, new object[] {
        "FirstFilterCriterion", 
        "SecondFilterCriterion" } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PassiveLayoutDecorator ), notBrowsableAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.PassiveLayoutDecorator.AxisProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PrintViewBase ), notBrowsableAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.PrintViewBase.ProgressWindowContentTemplateProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PrintTableView ), notBrowsableAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.PrintTableView.CanSpanHorizontallyProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.Surfaces.RegionConfiguration ), notBrowsableAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.Surfaces.RegionConfiguration.TemplateProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), notBrowsableAttribute, new object[] { 
        Row.NavigationBehaviorProperty } );

      // Three TableView identifiers. CanScrollHorizontallyProperty ends up with four attribute
      // kinds across the passes.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.TableView ), notBrowsableAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.TableView.CanScrollHorizontallyProperty, 
        Xceed.Wpf.DataGrid.Views.TableView.FixedColumnDropMarkPenProperty,
        Xceed.Wpf.DataGrid.Views.TableView.ColumnVirtualizationModeProperty } );

      // Eleven of the fifteen UIViewBase Appearance identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.UIViewBase ), notBrowsableAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.UIViewBase.AutoFilterDropDownGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ClearFilterButtonGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.CurrentItemGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.EditingRowGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.InsertionRowGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ScrollTipContentTemplateProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ScrollTipContentTemplateSelectorProperty, 
        Xceed.Wpf.DataGrid.Views.UIViewBase.ValidationErrorGlyphProperty,
        Xceed.Wpf.DataGrid.Views.UIViewBase.ConnectionStateLoadingGlyphProperty,
        Xceed.Wpf.DataGrid.Views.UIViewBase.ConnectionStateCommittingGlyphProperty,
        Xceed.Wpf.DataGrid.Views.UIViewBase.ConnectionStateErrorGlyphProperty} );

      // The seven sort, filter and group glyphs plus UseDefaultHeadersFooters. ThemeProperty is
      // not included.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.ViewBase ), notBrowsableAttribute, new object[] { 
        Xceed.Wpf.DataGrid.Views.ViewBase.AscendingSortGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.AutoFilterGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.CollapseGroupGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.DescendingSortGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.ExpandGroupGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.FilterRowGlyphProperty, 
        Xceed.Wpf.DataGrid.Views.ViewBase.SortIndexGlyphProperty,
        Xceed.Wpf.DataGrid.Views.ViewBase.UseDefaultHeadersFootersProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), notBrowsableAttribute, new object[] {
        VirtualizingCardPanel.FixedSizeProperty, 
        VirtualizingCardPanel.OrientationProperty} );


      // From here the method uses BrowsableAttribute.No instead of the Advanced instance, so these
      // members are hidden. Being inside this pass does not change which attribute they get.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupNavigationControl ), BrowsableAttribute.No
        , new object[] { 
          GroupNavigationControl.GroupProperty,
          GroupNavigationControl.MainItemTemplateProperty,
          GroupNavigationControl.MainItemTemplateSelectorProperty,
          GroupNavigationControl.MaxDropDownHeightProperty,
          GroupNavigationControl.IsDropDownOpenProperty } );

      // Index, length and emptiness members of the selection range, by string.
      DesignTimeHelper.SetAttribute( builder, typeof( SelectionRange ), BrowsableAttribute.No
        , new object[] { 
          "StartIndex",
          "EndIndex",
          "Length",
          "IsEmpty" } );

      // The cell range's item and column sub-ranges and its size members, by string.
      DesignTimeHelper.SetAttribute( builder, typeof( SelectionCellRange ), BrowsableAttribute.No
        , new object[] { 
          "ItemRange",
          "ColumnRange",
          "Length",
          "IsEmpty" } );

      // The last browsability entry of the whole build. It hides the Group identifier on the
      // navigation item.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupNavigationControlItem ), BrowsableAttribute.No
        , new object[] { 
          GroupNavigationControlItem.GroupProperty
        } );
    }

    #endregion

    #region DefaultValueAttribute Members

    /// <summary>
    /// Declares false as the default of ColumnBase's IsMainColumn, so the designer can compare the
    /// current value with false to decide whether the property has been changed. The bool
    /// constructor of DefaultValueAttribute is used, so the stored default is a bool, not a string.
    /// It is the only DefaultValueAttribute this class registers.
    /// </summary>
    private static void SetDefaultValueAttributes( AttributeTableBuilder builder )
    {
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), new DefaultValueAttribute( false ), new object[] { 
        "IsMainColumn"} );
    }

    #endregion DefaultValueAttribute Members

    #region EditorAttribute Members

    /// <summary>
    /// Assigns custom property-grid editors. PropertyValueEditor.CreateEditorAttribute wraps
    /// FlagsEnumExtendedEditor in an attribute the designer uses to pick the editor, and each call
    /// creates a new attribute instead of sharing one. The flag-enum editor goes on
    /// CellEditorDisplayConditions and EditTriggers, which also receive FlagsEnumConverter in the
    /// converter pass.
    /// </summary>
    private static void SetEditorAttributes( AttributeTableBuilder builder )
    {
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ), new object[] {
        ColumnBase.CellEditorDisplayConditionsProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ), new object[] {
        DataGridControl.CellEditorDisplayConditionsProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ), new object[] {
        DataGridControl.EditTriggersProperty} );

      // Lists exactly two types, Column and UnboundColumn, that the collection editor for
      // DataGridControl.ColumnsProperty may create. A column type not in this array, MergedColumn
      // for example, is not offered there. Offering another type means adding it to this array.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new NewItemTypesAttribute( new Type[] { 
        typeof( Column ),
        typeof( UnboundColumn )
      } ), new object[] { 
        DataGridControl.ColumnsProperty } );

      // Both Row editor entries use DataGridControl identifiers, the same
      // CellEditorDisplayConditions field as Row's Behavior category entry.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ), new object[] {
        DataGridControl.CellEditorDisplayConditionsProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ), new object[] {
        DataGridControl.EditTriggersProperty} );
    }

    #endregion EditorAttribute Members

    #region TypeConverterAttribute Members

    /// <summary>
    /// Attaches type converters that the designer uses to turn property-grid or XAML text into
    /// values and back. FlagsEnumConverter is closed over a specific enum each time,
    /// CellEditorDisplayConditions or EditTriggers, to match the property's enum. StringConverter
    /// goes on text properties, CultureInfoConverter on culture properties, ViewConverter on View,
    /// and ExpandableObjectConverter lets Theme expand into sub-properties.
    /// </summary>
    private static void SetTypeConverterAttributes( AttributeTableBuilder builder )
    {
      // Pairs with the FlagsEnumExtendedEditor registered on the same ColumnBase identifier.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), new TypeConverterAttribute( typeof( FlagsEnumConverter<CellEditorDisplayConditions> ) ), new object[] { 
        ColumnBase.CellEditorDisplayConditionsProperty } );

      // DefaultCultureProperty is also filed under Common Properties and hidden on MergedColumn.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), new TypeConverterAttribute( typeof( CultureInfoConverter ) ), new object[] { 
        ColumnBase.DefaultCultureProperty} );

      // The same StringConverter is given to ColumnBase through its identifier and to
      // DetailConfiguration through the string Title in the next call.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), new TypeConverterAttribute( typeof( StringConverter ) ), new object[] {
        ColumnBase.TitleProperty } );

      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), new TypeConverterAttribute( typeof( StringConverter ) ), new object[] {
        "Title"} );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new TypeConverterAttribute( typeof( FlagsEnumConverter<CellEditorDisplayConditions> ) ), new object[] { 
        DataGridControl.CellEditorDisplayConditionsProperty } );

      // EditTriggers on DataGridControl is closed over the EditTriggers enum instead of
      // CellEditorDisplayConditions.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new TypeConverterAttribute( typeof( FlagsEnumConverter<EditTriggers> ) ), new object[] { 
        DataGridControl.EditTriggersProperty} );

      // ViewConverter is attached only to DataGridControl.ViewProperty, which the category pass
      // files under Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new TypeConverterAttribute( typeof( ViewConverter ) ), new object[] {
        DataGridControl.ViewProperty } );

      // ItemsSourceName is named by string in both this call and its Common Properties entry.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new TypeConverterAttribute( typeof( StringConverter ) ), new object[] {
        "ItemsSourceName"} );

      // ProgressWindowDescriptionProperty is also filed under Appearance for the print view base.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.PrintViewBase ), new TypeConverterAttribute( typeof( StringConverter ) ), new object[] {
        Xceed.Wpf.DataGrid.Views.PrintViewBase.ProgressWindowDescriptionProperty} );

      // Row's CellEditorDisplayConditions converter uses DataGridControl's identifier, matching
      // Row's editor and category entries.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), new TypeConverterAttribute( typeof( FlagsEnumConverter<CellEditorDisplayConditions> ) ), new object[] {
        DataGridControl.CellEditorDisplayConditionsProperty} );

      // Row's EditTriggers converter uses Row.EditTriggersProperty, while Row's editor entry above
      // names DataGridControl.EditTriggersProperty.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), new TypeConverterAttribute( typeof( FlagsEnumConverter<EditTriggers> ) ), new object[] {
        Row.EditTriggersProperty} );

      DesignTimeHelper.SetAttribute( builder, typeof( StatCell ), new TypeConverterAttribute( typeof( StringConverter ) ), new object[] {
        StatCell.ResultConverterParameterProperty} );

      // CultureInfoConverter on the stat cell configuration's culture, matching how
      // ColumnBase.DefaultCultureProperty is handled above.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCellConfiguration ), new TypeConverterAttribute( typeof( CultureInfoConverter ) ), new object[] {
        StatCellConfiguration.StringFormatCultureProperty} );

      // ThemeProperty is filed under Appearance and is not marked Advanced, so it stays visible in
      // the property grid, and this converter lets it expand there.
      DesignTimeHelper.SetAttribute( builder, typeof( Xceed.Wpf.DataGrid.Views.ViewBase ), new TypeConverterAttribute( typeof( ExpandableObjectConverter ) ), new object[] {
        Xceed.Wpf.DataGrid.Views.ViewBase.ThemeProperty } );
    }

    #endregion TypeConverterAttribute Members
  }
}
