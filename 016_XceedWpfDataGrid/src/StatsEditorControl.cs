/*
 * Provides the dialog body for editing the statistic cells of a grid's stat row, such as which
 * column shows a result, which column feeds it, the function used and the label and its placement.
 * OnApplyTemplate finds the grid context and the target configuration item through the hosting
 * StatsEditorWindow. InitCollections then builds the working list of entries and the choice lists,
 * and the template parts are wired to those lists. Selecting an entry loads its values into the
 * editors, and editor changes write back into that entry unless m_busyCount shows the change is
 * being made by the code itself. Apply stores the working list on the window's configuration and
 * Cancel does not; both raise the closed event, and ShowStatsEditorWindow returns whatever
 * NewStatConfig holds once the modal window returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Markup;
using Xceed.Wpf.DataGrid.Settings;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Wpf.Controls;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// The template is expected to supply these named parts; each one that is missing is left null
  /// and is simply not wired up.
  /// </summary>
  [TemplatePart( Name = "PART_SourceColumns", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_StatLabel", Type = typeof( TextBox ) )]
  [TemplatePart( Name = "PART_LabelPlacement", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_CurrentStats", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_DisplayColumns", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_StatFunctions", Type = typeof( Selector ) )]
  public sealed class StatsEditorControl : Control
  {
    /// <summary>
    /// Registers a theme key tied to TableflowView, so the default template is resolved from that
    /// view's theme resources.
    /// </summary>
    static StatsEditorControl()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( StatsEditorControl ), new FrameworkPropertyMetadata( new ThemeKey( typeof(TableflowView), typeof( StatsEditorControl ) ) ) );
    }

    #region Commands

    /// <summary>
    /// Routed commands that the template's buttons can target; each is bound to a handler pair in
    /// the instance constructor.
    /// </summary>
    public static readonly RoutedCommand AddStat = new RoutedCommand( "AddStat", typeof( StatsEditorControl ) );
    public static readonly RoutedCommand DeleteStat = new RoutedCommand( "DeleteStat", typeof( StatsEditorControl ) );
    public static readonly RoutedCommand ApplyChanges = new RoutedCommand( "ApplyChanges", typeof( StatsEditorControl ) );
    public static readonly RoutedCommand CancelChanges = new RoutedCommand( "CancelChanges", typeof( StatsEditorControl ) );

    #endregion

    #region Properties
    /// <summary>
    /// Display texts for the template, typed as object so they can hold any content, with English
    /// defaults that can be replaced by setting the properties.
    /// </summary>
    public static readonly DependencyProperty HeaderTextProperty =
      DependencyProperty.Register( "HeaderText", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "Statistical Editor" ) );

    public static readonly DependencyProperty ColumnsSectionTextProperty =
      DependencyProperty.Register( "ColumnsSectionText", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "Columns" ) );

    public static readonly DependencyProperty SettingsSectionTextProperty =
      DependencyProperty.Register( "SettingsSectionText", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "Settings" ) );

    public static readonly DependencyProperty DisplayColumnTextProperty =
      DependencyProperty.Register( "DisplayColumnText", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "Display Column:" ) );

    public static readonly DependencyProperty SourceColumnTextProperty =
      DependencyProperty.Register( "SourceColumnText", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "Source Column:" ) );

    public static readonly DependencyProperty StatisticTextProperty =
      DependencyProperty.Register( "StatisticText", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "Statistic:" ) );

    public static readonly DependencyProperty LabelPlacementTextProperty =
      DependencyProperty.Register( "LabelPlacementText", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "Label Placement:" ) );

    public static readonly DependencyProperty LabelTextProperty =
      DependencyProperty.Register( "LabelText", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "Label:" ) );

    public static readonly DependencyProperty OkButtonContentProperty =
      DependencyProperty.Register( "OkButtonContent", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "OK" ) );

    public static readonly DependencyProperty CancelButtonContentProperty =
      DependencyProperty.Register( "CancelButtonContent", typeof( object ), typeof( StatsEditorControl ), new UIPropertyMetadata( "Cancel" ) );


    public object HeaderText
    {
      get
      {
        return this.GetValue( HeaderTextProperty );
      }

      set
      {
        this.SetValue( HeaderTextProperty, value );
      }
    }

    public object ColumnsSectionText
    {
      get
      {
        return this.GetValue( ColumnsSectionTextProperty );
      }

      set
      {
        this.SetValue( ColumnsSectionTextProperty, value );
      }
    }

    public object SettingsSectionText
    {
      get
      {
        return this.GetValue( SettingsSectionTextProperty );
      }

      set
      {
        this.SetValue( SettingsSectionTextProperty, value );
      }
    }

    public object DisplayColumnText
    {
      get
      {
        return this.GetValue( DisplayColumnTextProperty );
      }

      set
      {
        this.SetValue( DisplayColumnTextProperty, value );
      }
    }

    public object SourceColumnText
    {
      get
      {
        return this.GetValue( SourceColumnTextProperty );
      }

      set
      {
        this.SetValue( SourceColumnTextProperty, value );
      }
    }

    public object StatisticText
    {
      get
      {
        return this.GetValue( StatisticTextProperty );
      }

      set
      {
        this.SetValue( StatisticTextProperty, value );
      }
    }

    public object LabelPlacementText
    {
      get
      {
        return this.GetValue( LabelPlacementTextProperty );
      }

      set
      {
        this.SetValue( LabelPlacementTextProperty, value );
      }
    }

    public object LabelText
    {
      get
      {
        return this.GetValue( LabelTextProperty );
      }

      set
      {
        this.SetValue( LabelTextProperty, value );
      }
    }

    public object OkButtonContent
    {
      get
      {
        return this.GetValue( OkButtonContentProperty );
      }

      set
      {
        this.SetValue( OkButtonContentProperty, value );
      }
    }

    public object CancelButtonContent
    {
      get
      {
        return this.GetValue( CancelButtonContentProperty );
      }

      set
      {
        this.SetValue( CancelButtonContentProperty, value );
      }
    }

    #endregion

    /// <summary>
    /// Binds the four commands on the control itself, so commands raised from elements inside its
    /// template bubble up to these handlers.
    /// </summary>
    public StatsEditorControl()
    {
      this.CommandBindings.Add( new CommandBinding( DeleteStat, OnDeleteStat, OnCanDeleteStat ) );
      this.CommandBindings.Add( new CommandBinding( AddStat, OnAddStat, OnCanAddStat ) );
      this.CommandBindings.Add( new CommandBinding( ApplyChanges, OnApplyChanges, OnCanApplyChanges ) );
      this.CommandBindings.Add( new CommandBinding( CancelChanges, OnCancelChanges, OnCanCancelChanges ) );
    }

    /// <summary>
    /// Wiring goes in a fixed order: resolve the context, load the target row once, rebuild the
    /// working collections, and then attach each template part to its collection. Each part's
    /// previous handler is detached first so that reapplying a template never leaves an old element
    /// still writing into the current entry.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Without a grid context there is no column or statistic data, so every part reference is
      // dropped and nothing is wired.
      m_dataGridContext = DataGridControl.GetDataGridContext(this);
      if(m_dataGridContext == null)
      {
        ClearObjects();
        return;
      }

      // The target row is loaded only on the first successful pass, and later template
      // applications reuse the cached row and configuration item.
      if (m_targetStatRow == null)
      {
        // The control expects to be the content of a StatsEditorWindow, reached as the templated
        // parent of its ContentPresenter.
        var cpTarget = this.VisualParent as ContentPresenter;
        m_configWindow = cpTarget.TemplatedParent as StatsEditorWindow;
        m_targetConfigItem = m_configWindow.Configuration.TargetItem;

        if (m_targetConfigItem == null)
        {
          ClearObjects();
          return;
        }

        m_targetStatRowDT = m_targetConfigItem.Template;
        // Instantiates the row's data template so that its existing stat cells can be read.
        m_targetStatRow = ( StatRow )m_targetStatRowDT.LoadContent();
        if(m_targetStatRow == null)
        {
          ClearObjects();
          return;
        }
      }

      m_dataGridCollectionView = m_dataGridContext.DataGridControl.ItemsSource as DataGridCollectionView;

      // This runs on every template application, so the working list of entries is rebuilt from
      // the configuration or from the row each time.
      InitCollections();

      if(m_currentStats != null)
      {
        m_currentStats.SelectionChanged -= CurrentStats_SelectionChanged;
        m_currentStats = null;
      }

      m_currentStats = this.GetTemplateChild( "PART_CurrentStats" ) as Selector;
      if( m_currentStats != null )
      {
        m_currentStats.ItemsSource = m_colCurrentStats;
        m_currentStats.SelectionChanged += CurrentStats_SelectionChanged;
      }

      if( m_displayColumns != null )
      {
        m_displayColumns.SelectionChanged -= DisplayColumn_SelectionChangedEvent;
        m_displayColumns = null;
      }

      m_displayColumns = this.GetTemplateChild( "PART_DisplayColumns" ) as Selector;
      if( m_displayColumns != null )
      {
        m_displayColumns.ItemsSource = m_colDisplayColumns;
        // SelectedValue becomes the field name and the displayed text the title; the path strings
        // are taken from ColumnBase property names, and they have to match FieldStruct's FieldName
        // and Title properties.
        m_displayColumns.SelectedValuePath = ColumnBase.FieldNameProperty.Name;
        m_displayColumns.DisplayMemberPath = ColumnBase.TitleProperty.Name;
        m_displayColumns.SelectionChanged += DisplayColumn_SelectionChangedEvent;
      }

      if( m_sourceColumns != null )
      {
        m_sourceColumns.SelectionChanged -= SourceColumn_SelectionChangedEvent;
        m_sourceColumns = null;
      }

      m_sourceColumns = this.GetTemplateChild( "PART_SourceColumns" ) as Selector;
      if( m_sourceColumns != null )
      {
        m_sourceColumns.ItemsSource = m_colSourceColumns;
        m_sourceColumns.SelectedValuePath = ColumnBase.FieldNameProperty.Name;
        m_sourceColumns.DisplayMemberPath = ColumnBase.TitleProperty.Name;
        m_sourceColumns.SelectionChanged += SourceColumn_SelectionChangedEvent;
      }

      if( m_statFunctions != null )
      {
        m_statFunctions.SelectionChanged -= StatFunction_SelectionChangedEvent;
        m_statFunctions = null;
      }

      m_statFunctions = this.GetTemplateChild( "PART_StatFunctions" ) as Selector;
      if( m_statFunctions != null )
      {
        m_statFunctions.ItemsSource = m_colStatFunctions;
        // With no SelectedValuePath set, SelectedValue is the function-name string itself, so an
        // entry's FunctionName must equal one of these strings for it to be shown as selected.
        m_statFunctions.SelectionChanged += StatFunction_SelectionChangedEvent;
      }

      if( m_statLabel != null )
      {
        m_statLabel.TextChanged -= StatLabel_TextChanged;
        m_statLabel = null;
      }

      m_statLabel = this.GetTemplateChild( "PART_StatLabel" ) as TextBox;
      if( m_statLabel != null )
      {
        // The label box has no ItemsSource; its text is written into the current entry as the user
        // types.
        m_statLabel.TextChanged += StatLabel_TextChanged;
      }

      if( m_labelPlacement != null )
      {
        m_labelPlacement.SelectionChanged -= LabelPlacement_SelectionChangedEvent;
        m_labelPlacement = null;
      }

      m_labelPlacement = this.GetTemplateChild( "PART_LabelPlacement" ) as Selector;
      if( m_labelPlacement != null )
      {
        m_labelPlacement.ItemsSource = m_colLabelPlacement;
        // These paths refer to LabelPlacementStruct's Id and Name, so SelectedValue is the
        // CellLabelPlacement enum value.
        m_labelPlacement.SelectedValuePath = "Id";
        m_labelPlacement.DisplayMemberPath = "Name";
        m_labelPlacement.SelectionChanged += LabelPlacement_SelectionChangedEvent;
      }
    }

    /// <summary>
    /// Only drops the part references; event handlers that are already attached are not detached
    /// here.
    /// </summary>
    private void ClearObjects()
    {
      m_currentStats = null;
      m_displayColumns = null;
      m_sourceColumns = null;
      m_statFunctions = null;
      m_statLabel = null;
      m_labelPlacement = null;
    }

    /// <summary>
    /// Builds the editable entry list: shallow copies of a configuration that was applied earlier,
    /// or otherwise entries made from the row's existing cells. It then rebuilds both column lists
    /// from the visible columns. The function and placement lists are built only on the first call
    /// and kept afterwards.
    /// </summary>
    private void InitCollections()
    {
      m_colCurrentStats = new System.Collections.ObjectModel.ObservableCollection<StatRowConfigItem>();
      StatRowConfigItem item;

      if( m_targetConfigItem.NewStatConfig != null )
      {
        foreach (StatRowConfigItem statItem in m_targetConfigItem.NewStatConfig)
        {
          m_colCurrentStats.Add( statItem.ShallowCopy() );
        }
      }
      else
      {
        // Only cells that have a ResultPropertyName become entries; each one's function is looked
        // up by that name in the collection view's StatFunctions, and the source column title
        // comes from that function's SourcePropertyName.
        foreach (StatCell statItem in m_targetStatRow.ExistingCells)
        {
          if( statItem.ResultPropertyName != null )
          {
            item = new StatRowConfigItem( statItem, m_dataGridCollectionView.StatFunctions[statItem.ResultPropertyName] );
            item.DisplayColumnTitle = m_dataGridContext.DataGridControl.Columns[statItem.FieldName].Title.ToString();
            item.SourceColumnTitle = m_dataGridContext.DataGridControl.Columns[m_dataGridCollectionView.StatFunctions[statItem.ResultPropertyName].SourcePropertyName].Title.ToString();
            m_colCurrentStats.Add( item );
          }
        }
      }

      m_colDisplayColumns = new System.Collections.ObjectModel.ObservableCollection<FieldStruct>();
      m_colSourceColumns = new System.Collections.ObjectModel.ObservableCollection<FieldStruct>();

      // The display and source lists start out identical; the display list is later narrowed by
      // ReloadDisplayColumns each time the selection changes.
      foreach (var col in m_dataGridContext.DataGridControl.VisibleColumns)
      {
        m_colDisplayColumns.Add( new FieldStruct( col.FieldName, col.Title.ToString() ) );
        m_colSourceColumns.Add( new FieldStruct( col.FieldName, col.Title.ToString() ) );
      }

      if( m_firstInit )
      {
        m_colStatFunctions = new System.Collections.ObjectModel.ObservableCollection<string>();
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.AverageFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.CountFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.MinimumFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.MaximumFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.SumFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.MedianFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.ModeFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.CumulativeStatFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.GeometricMeanFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.HarmonicMeanFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.PreCovarianceFunction));
        m_colStatFunctions.Add(StatisticsSettingsHelper.GetFunctionName(StatFunctionType.RootMeanSquareFunction));

        m_colLabelPlacement = new System.Collections.ObjectModel.ObservableCollection<LabelPlacementStruct>();

        m_colLabelPlacement.Add( new LabelPlacementStruct( CellLabelPlacement.Left, CellLabelPlacement.Left.ToString() ) );
        m_colLabelPlacement.Add( new LabelPlacementStruct( CellLabelPlacement.Right, CellLabelPlacement.Right.ToString() ) );
        m_colLabelPlacement.Add( new LabelPlacementStruct( CellLabelPlacement.PreviousCell, CellLabelPlacement.PreviousCell.ToString() ) );
        m_colLabelPlacement.Add( new LabelPlacementStruct( CellLabelPlacement.FollowingCell, CellLabelPlacement.FollowingCell.ToString() ) );

        m_firstInit = false;
      }
    }

    /// <summary>
    /// The busy counter stays raised while the editors are filled, so their change handlers do not
    /// write the loaded values back into the entry. It is lowered before editability is set, and an
    /// entry is editable if it allows editing or was created or modified in this dialog.
    /// </summary>
    private void CurrentStats_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      var selector = ( Selector )sender;

      m_busyCount++;

      var selItem = ( StatRowConfigItem )selector.SelectedItem;

      if( selItem == null )
      {
        ClearFields();
        m_busyCount--;
        return;
      }

      ReloadDisplayColumns( selItem );
      LoadFields( selItem );

      m_busyCount--;

      CanEditFields( selItem.CanEdit || selItem.IsNewStat );
    }

    /// <summary>
    /// Lists each visible column that no other entry already uses as its display column, so a
    /// column shows at most one statistic. Example: visible columns A, B, C and entries displaying
    /// A and B; selecting the B entry gives the list B, C, because A is taken and B belongs to the
    /// selection itself.
    /// </summary>
    private void ReloadDisplayColumns( StatRowConfigItem newSelection )
    {
      m_colDisplayColumns = new System.Collections.ObjectModel.ObservableCollection<FieldStruct>();
      bool canAdd;

      foreach (ColumnBase col in m_dataGridContext.DataGridControl.VisibleColumns)
      {
        canAdd = true;

        foreach (StatRowConfigItem item in m_colCurrentStats)
        {
          if( item != newSelection && item.DisplayFieldName == col.FieldName )
          {
            canAdd = false;
            break;
          }
        }

        if( canAdd )
        {
          m_colDisplayColumns.Add( new FieldStruct( col.FieldName, col.Title.ToString() ) );
        }
      }

      // Replaces the ItemsSource, since a new collection was built rather than the old one being
      // changed in place.
      m_displayColumns.ItemsSource = m_colDisplayColumns;
    }

    /// <summary>
    /// Raises the busy counter on its own account, so it also works when it is called from a
    /// handler that already holds it; the counter nests.
    /// </summary>
    private void ClearFields()
    {
      m_busyCount++;
      m_displayColumns.SelectedIndex = -1;
      m_sourceColumns.SelectedIndex = -1;
      m_statFunctions.SelectedIndex = -1;
      m_labelPlacement.SelectedIndex = -1;
      m_statLabel.Text = "";
      CanEditFields( false );
      m_busyCount--;
    }

    /// <summary>
    /// Sets each editor from the entry and makes that entry the target of later edits; by default
    /// it also asks the entry to revalidate, which refreshes its error state for the Apply
    /// command's check.
    /// </summary>
    private void LoadFields( StatRowConfigItem item, Boolean validate = true )
    {
      m_displayColumns.SelectedValue = item.DisplayFieldName;
      m_sourceColumns.SelectedValue = item.SourceFieldName;
      m_statFunctions.SelectedValue = item.FunctionName;
      m_labelPlacement.SelectedValue = item.LabelPlacement;
      m_statLabel.Text = item.Label;
      m_currentStat = item;

      if( validate )
        m_currentStat.Validate();
    }

    /// <summary>
    /// Handles a user pick of the display column and marks the entry as changed. When the entry has
    /// no source yet, the same column is used as the source and the editors are reloaded under the
    /// busy counter. Example: choosing a column with an empty source sets both the display and the
    /// source field to that column's name.
    /// </summary>
    void DisplayColumn_SelectionChangedEvent( object sender, SelectionChangedEventArgs e )
    {
      var item = new FieldStruct();

      if( m_busyCount > 0 )
        return;

      var selector = ( Selector )sender;
      item = ( FieldStruct )selector.SelectedItem;
      m_currentStat.DisplayFieldName = item.FieldName;
      m_currentStat.DisplayColumnTitle = item.Title;
      m_currentStat.IsNewStat = true;

      if( string.IsNullOrEmpty( m_currentStat.SourceFieldName ) )
      {
        m_busyCount++;
        m_currentStat.SourceFieldName = item.FieldName;
        m_currentStat.SourceColumnTitle = item.Title;
        LoadFields( m_currentStat );
        m_busyCount--;
      }
    }

    void SourceColumn_SelectionChangedEvent( object sender, SelectionChangedEventArgs e )
    {
      if( m_busyCount > 0 )
        return;
      var selector = ( Selector )sender;
      // SelectedValue is the field name, because of SelectedValuePath; validation runs right away,
      // since a new source can change whether the entry is valid.
      m_currentStat.SourceFieldName = selector.SelectedValue.ToString();
      m_currentStat.IsNewStat = true;
      m_currentStat.Validate();
    }

    void StatFunction_SelectionChangedEvent( object sender, SelectionChangedEventArgs e )
    {
      if( m_busyCount > 0 )
        return;
      var selector = ( Selector )sender;
      m_currentStat.FunctionName = selector.SelectedValue.ToString();
      m_currentStat.IsNewStat = true;
      m_currentStat.Validate();
    }

    void LabelPlacement_SelectionChangedEvent( object sender, SelectionChangedEventArgs e )
    {
      if( m_busyCount > 0 )
        return;

      var selector = ( Selector )sender;
      // The unboxing cast relies on SelectedValuePath being Id, which yields a CellLabelPlacement.
      m_currentStat.LabelPlacement = ( CellLabelPlacement )selector.SelectedValue;

    }

    void StatLabel_TextChanged( object sender, TextChangedEventArgs e )
    {
      if( m_busyCount > 0 )
        return;

      var statLabel = ( TextBox )sender;
      m_currentStat.Label = statLabel.Text;
      // Placement only matters when there is a label, so the placement selector is enabled only
      // while the text is non-empty.
      m_labelPlacement.IsEnabled = !string.IsNullOrEmpty( statLabel.Text );
    }

    /// <summary>
    /// Enables or disables all editors together; placement also requires label text, which keeps
    /// the same rule as StatLabel_TextChanged.
    /// </summary>
    private void CanEditFields( Boolean canEdit )
    {
      m_displayColumns.IsEnabled = canEdit;
      m_sourceColumns.IsEnabled = canEdit;
      m_statFunctions.IsEnabled = canEdit;
      m_statLabel.IsEnabled = canEdit;
      m_labelPlacement.IsEnabled = canEdit && !string.IsNullOrEmpty( m_statLabel.Text );
    }

    /// <summary>
    /// Add is available once the entry list selector and its collection exist, which means after a
    /// successful OnApplyTemplate.
    /// </summary>
    void OnCanAddStat( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      if( m_currentStats != null && m_colCurrentStats != null )
        e.CanExecute = true;
    }

    void OnAddStat( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      m_busyCount++;

      // The new entry is added and selected under the busy counter, so the selection change loads
      // it without writing back into it, and the fields are then enabled explicitly. The entry is
      // marked as new so its fields stay editable when it is reselected.
      var item = new StatRowConfigItem();
      item.IsNewStat = true;
      m_colCurrentStats.Add( item );
      m_currentStats.SelectedIndex = m_colCurrentStats.Count - 1;
      m_currentStats.Focus();

      m_busyCount--;
      CanEditFields( true );
    }

    /// <summary>
    /// Delete is blocked only while a programmatic update holds the busy counter; it does not
    /// depend on an entry being selected.
    /// </summary>
    void OnCanDeleteStat( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      if( m_busyCount == 0 )
        e.CanExecute = true;
    }

    void OnDeleteStat( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      // Removing the selected entry changes the selection, which clears or reloads the editors
      // through CurrentStats_SelectionChanged.
      m_colCurrentStats.Remove( ( StatRowConfigItem )m_currentStats.SelectedItem );
    }

    /// <summary>
    /// Apply is enabled only when the collection exists and none of its entries reports HasError; a
    /// single invalid entry disables it.
    /// </summary>
    void OnCanApplyChanges( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;
      var bCanExecute = false;

      if( m_colCurrentStats != null )
      {
        foreach (var item in m_colCurrentStats)
        {
          if (item.HasError)
          {
            bCanExecute = true;
            break;
          }
        }

        if( !bCanExecute )
          e.CanExecute = true;
      }
    }

    /// <summary>
    /// Hands the working collection itself to the window configuration, where ShowStatsEditorWindow
    /// reads it after the dialog returns.
    /// </summary>
    void OnApplyChanges( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;
      e.Handled = true;

      m_configWindow.Configuration.NewStatConfig = m_colCurrentStats;
      Close();
    }

    void OnCanCancelChanges( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;

      e.CanExecute = true;
    }

    /// <summary>
    /// Leaves the configuration's NewStatConfig as it was, so the caller gets back whatever value
    /// it held before.
    /// </summary>
    void OnCancelChanges( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled )
        return;

      e.Handled = true;
      Close();
    }

    /// <summary>
    /// Creates the control and its window and shows them modally. The call blocks until the window
    /// closes and then returns the configuration's NewStatConfig. It returns null at once when
    /// there is no context or no control.
    /// </summary>
    internal static System.Collections.ObjectModel.ObservableCollection<StatRowConfigItem> ShowStatsEditorWindow( DataGridContext dataGridContext,
      HeaderFooterConfigItem hfConfigItem )
    {
      if( dataGridContext == null )
        return null;

      StatsEditorControl element = CreateStatsEditorControl();
      if( element == null )
        return null;

      DataGridControl owner = dataGridContext.DataGridControl;

      // Equal minimum and maximum sizes fix the window at 600 by 450.
      var minSize = new Size( 600, 450 );
      var maxSize = new Size( 600, 450 );
      var configuration = new StatsEditorWindowConfiguration( dataGridContext, owner, minSize, maxSize, hfConfigItem );

      var statsEditor = new StatsEditorWindow( configuration );

      // Content, owner and placement are set inside an initialization batch; the finally block
      // makes sure EndInit runs even if one of those assignments throws.
      statsEditor.BeginInit();

      try
      {
        statsEditor.Content = element;
        // The owner is the window that contains the grid, which the centered startup location
        // needs.
        statsEditor.Owner = TreeHelper.FindParent<Window>( owner );
        statsEditor.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }
      finally
      {
        statsEditor.EndInit();
      }
      statsEditor.ShowDialog();
      return statsEditor.Configuration.NewStatConfig;
    }

    /// <summary>
    /// Binds the control's Style to the StatsEditorControlStyle of the grid's current view, reached
    /// through the attached DataGridContext. The indices (0), (1) and (2) in the path refer, in
    /// order, to the three properties in the array.
    /// </summary>
    private static StatsEditorControl CreateStatsEditorControl()
    {
      StatsEditorControl statsEditor = new StatsEditorControl();

      Binding binding = new Binding();
      binding.Path = new PropertyPath( "(0).DataGridControl.(1).(2)", new object[] { DataGridControl.DataGridContextProperty,
            DataGridControl.ViewProperty, TableView.StatsEditorControlStyleProperty } );
      binding.RelativeSource = RelativeSource.Self;
      BindingOperations.SetBinding( statsEditor, StyleProperty, binding );
      return statsEditor;
    }

    /// <summary>
    /// Does not close a window directly; it raises the routed closed event from this control so
    /// that an ancestor can handle it.
    /// </summary>
    private void Close()
    {
      this.RaiseEvent( new RoutedEventArgs( StatsEditorEvents.ClosedEvent ) );
    }

    #region Private structs
    /// <summary>
    /// An item of the placement list, pairing the enum value used as SelectedValue with its display
    /// name.
    /// </summary>
    private struct LabelPlacementStruct
    {
      public LabelPlacementStruct( CellLabelPlacement pID, String pName )
        : this()
      {
        this.Id = pID;
        this.Name = pName;
      }

      public string Name
      {
        get;
        set;
      }

      public CellLabelPlacement Id
      {
        get;
        set;
      }
    }

    /// <summary>
    /// A column entry for the display and source lists, holding the field name used as
    /// SelectedValue and the title shown to the user.
    /// </summary>
    private struct FieldStruct
    {
      public FieldStruct( String pFieldName, String pTitle )
        : this()
      {
        this.FieldName = pFieldName;
        this.Title = pTitle;
      }

      public string FieldName
      {
        get;
        set;
      }

      public string Title
      {
        get;
        set;
      }
    }
    #endregion

    /// <summary>
    /// The hosting window, whose Configuration supplies the target item and receives the applied
    /// entries.
    /// </summary>
    private StatsEditorWindow m_configWindow;
    private StatRow m_targetStatRow;
    private DataTemplate m_targetStatRowDT;
    private Xceed.Wpf.DataGrid.HeaderFooterConfigItem m_targetConfigItem;

    private DataGridCollectionView m_dataGridCollectionView;
    private DataGridContext m_dataGridContext;

    /// <summary>
    /// The entry that the editor change handlers write into; it is set by LoadFields.
    /// </summary>
    private StatRowConfigItem m_currentStat;
    /// <summary>
    /// A nesting counter; while it is above zero, the editor handlers ignore change events raised
    /// by the code itself, and Delete is disabled.
    /// </summary>
    private int m_busyCount;
    /// <summary>
    /// Makes sure the function and placement lists are built only once per control.
    /// </summary>
    private bool m_firstInit = true;

    private TextBox m_statLabel;
    private Selector m_currentStats;
    private Selector m_displayColumns;
    private Selector m_sourceColumns;
    private Selector m_statFunctions;
    private Selector m_labelPlacement;

    /// <summary>
    /// The working entries shown in the list selector; on Apply this collection becomes the
    /// configuration's NewStatConfig.
    /// </summary>
    private System.Collections.ObjectModel.ObservableCollection<StatRowConfigItem> m_colCurrentStats;
    private System.Collections.ObjectModel.ObservableCollection<FieldStruct> m_colDisplayColumns;
    private System.Collections.ObjectModel.ObservableCollection<FieldStruct> m_colSourceColumns;
    private System.Collections.ObjectModel.ObservableCollection<string> m_colStatFunctions;
    private System.Collections.ObjectModel.ObservableCollection<LabelPlacementStruct> m_colLabelPlacement;
  }
}
