using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Settings;
using Xceed.Wpf.DataGrid.Stats;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  // The statistics editor that StatsEditorWindow.Show hosts, 016's editor ported onto 029's StatRowConfigItem and
  // StatRowTemplateBuilder. It edits copies of the builder's stat cells (PART_CurrentStats): selecting one loads its
  // display column, source column, function, label and placement into the other parts, where each change is written
  // back to the copy and validated. AddStat adds a blank stat, DeleteStat removes the selected one. ApplyChanges
  // (allowed while no stat has an error) puts the copies in the builder and closes applying; CancelChanges closes
  // and leaves the builder as it was.
  [TemplatePart( Name = "PART_SourceColumns", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_StatLabel", Type = typeof( TextBox ) )]
  [TemplatePart( Name = "PART_LabelPlacement", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_CurrentStats", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_DisplayColumns", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_StatFunctions", Type = typeof( Selector ) )]
  public class StatsEditorControl : StatsEditorControlBase
  {
    static StatsEditorControl()
    {
      // Without this override the control keeps the base class's default style key and does not
      // pick up a StatsEditorControl style.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( StatsEditorControl ), new FrameworkPropertyMetadata( typeof( StatsEditorControl ) ) );
    }

    #region Commands

    public static readonly RoutedCommand AddStat = new RoutedCommand( "AddStat", typeof( StatsEditorControl ) );
    public static readonly RoutedCommand DeleteStat = new RoutedCommand( "DeleteStat", typeof( StatsEditorControl ) );
    public static readonly RoutedCommand ApplyChanges = new RoutedCommand( "ApplyChanges", typeof( StatsEditorControl ) );
    public static readonly RoutedCommand CancelChanges = new RoutedCommand( "CancelChanges", typeof( StatsEditorControl ) );

    #endregion

    #region Properties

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
      get { return this.GetValue( HeaderTextProperty ); }
      set { this.SetValue( HeaderTextProperty, value ); }
    }

    public object ColumnsSectionText
    {
      get { return this.GetValue( ColumnsSectionTextProperty ); }
      set { this.SetValue( ColumnsSectionTextProperty, value ); }
    }

    public object SettingsSectionText
    {
      get { return this.GetValue( SettingsSectionTextProperty ); }
      set { this.SetValue( SettingsSectionTextProperty, value ); }
    }

    public object DisplayColumnText
    {
      get { return this.GetValue( DisplayColumnTextProperty ); }
      set { this.SetValue( DisplayColumnTextProperty, value ); }
    }

    public object SourceColumnText
    {
      get { return this.GetValue( SourceColumnTextProperty ); }
      set { this.SetValue( SourceColumnTextProperty, value ); }
    }

    public object StatisticText
    {
      get { return this.GetValue( StatisticTextProperty ); }
      set { this.SetValue( StatisticTextProperty, value ); }
    }

    public object LabelPlacementText
    {
      get { return this.GetValue( LabelPlacementTextProperty ); }
      set { this.SetValue( LabelPlacementTextProperty, value ); }
    }

    public object LabelText
    {
      get { return this.GetValue( LabelTextProperty ); }
      set { this.SetValue( LabelTextProperty, value ); }
    }

    public object OkButtonContent
    {
      get { return this.GetValue( OkButtonContentProperty ); }
      set { this.SetValue( OkButtonContentProperty, value ); }
    }

    public object CancelButtonContent
    {
      get { return this.GetValue( CancelButtonContentProperty ); }
      set { this.SetValue( CancelButtonContentProperty, value ); }
    }

    #endregion

    public StatsEditorControl()
    {
      this.CommandBindings.Add( new CommandBinding( DeleteStat, this.OnDeleteStat, this.OnCanDeleteStat ) );
      this.CommandBindings.Add( new CommandBinding( AddStat, this.OnAddStat, this.OnCanAddStat ) );
      this.CommandBindings.Add( new CommandBinding( ApplyChanges, this.OnApplyChanges, this.OnCanApplyChanges ) );
      // Cancel needs no check: it closes without touching the builder.
      this.CommandBindings.Add( new CommandBinding( CancelChanges, ( s, e ) => this.Close( false ) ) );
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Without a context or a builder there is nothing to edit.
      m_dataGridContext = DataGridControl.GetDataGridContext( this );
      if( m_dataGridContext == null || this.StatRowTemplateBuilder == null )
      {
        // With the parts forgotten, AddStat and DeleteStat report that they can't execute, since
        // both test the stat list part.
        this.ClearObjects();
        return;
      }

      // This runs before the parts are looked up, because they take these collections as
      // ItemsSource. Every template application makes fresh copies, so edits that were not applied
      // are dropped.
      this.InitCollections();

      // Each part is unhooked from the previous template before the lookup.
      if( m_currentStats != null )
        m_currentStats.SelectionChanged -= this.CurrentStats_SelectionChanged;

      m_currentStats = this.GetTemplateChild( "PART_CurrentStats" ) as Selector;
      if( m_currentStats != null )
      {
        m_currentStats.ItemsSource = m_colCurrentStats;
        m_currentStats.SelectionChanged += this.CurrentStats_SelectionChanged;
      }

      if( m_displayColumns != null )
        m_displayColumns.SelectionChanged -= this.DisplayColumn_SelectionChangedEvent;

      m_displayColumns = this.GetTemplateChild( "PART_DisplayColumns" ) as Selector;
      if( m_displayColumns != null )
      {
        m_displayColumns.ItemsSource = m_colColumns;
        // The value is the field name, which lets LoadFields select a column by the stat's
        // DisplayFieldName string. The title is only what is shown.
        m_displayColumns.SelectedValuePath = ColumnBase.FieldNameProperty.Name;
        m_displayColumns.DisplayMemberPath = ColumnBase.TitleProperty.Name;
        m_displayColumns.SelectionChanged += this.DisplayColumn_SelectionChangedEvent;
      }

      if( m_sourceColumns != null )
        m_sourceColumns.SelectionChanged -= this.SourceColumn_SelectionChangedEvent;

      m_sourceColumns = this.GetTemplateChild( "PART_SourceColumns" ) as Selector;
      if( m_sourceColumns != null )
      {
        m_sourceColumns.ItemsSource = m_colColumns;
        m_sourceColumns.SelectedValuePath = ColumnBase.FieldNameProperty.Name;
        m_sourceColumns.DisplayMemberPath = ColumnBase.TitleProperty.Name;
        m_sourceColumns.SelectionChanged += this.SourceColumn_SelectionChangedEvent;
      }

      if( m_statFunctions != null )
        m_statFunctions.SelectionChanged -= this.StatFunction_SelectionChangedEvent;

      m_statFunctions = this.GetTemplateChild( "PART_StatFunctions" ) as Selector;
      if( m_statFunctions != null )
      {
        // SelectedValue is the StatFunctionType key, which LoadFields sets and the handler casts
        // back.
        m_statFunctions.ItemsSource = StatFunctionNames;
        m_statFunctions.SelectedValuePath = "Key";
        m_statFunctions.DisplayMemberPath = "Value";
        m_statFunctions.SelectionChanged += this.StatFunction_SelectionChangedEvent;
      }

      if( m_statLabel != null )
        m_statLabel.TextChanged -= this.StatLabel_TextChanged;

      m_statLabel = this.GetTemplateChild( "PART_StatLabel" ) as TextBox;
      if( m_statLabel != null )
        m_statLabel.TextChanged += this.StatLabel_TextChanged;

      if( m_labelPlacement != null )
        m_labelPlacement.SelectionChanged -= this.LabelPlacement_SelectionChangedEvent;

      m_labelPlacement = this.GetTemplateChild( "PART_LabelPlacement" ) as Selector;
      if( m_labelPlacement != null )
      {
        // The items are boxed enum values. LoadFields matches them through SelectedItem, not
        // SelectedValue.
        m_labelPlacement.ItemsSource = Enum.GetValues( typeof( CellLabelPlacement ) );
        m_labelPlacement.SelectionChanged += this.LabelPlacement_SelectionChangedEvent;
      }

      // The editor starts with no stat loaded and every field disabled.
      this.ClearFields();
    }

    protected override void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( StatsEditorControl ), DefaultStyleKeyProperty );
    }

    private void ClearObjects()
    {
      m_currentStats = null;
      m_displayColumns = null;
      m_sourceColumns = null;
      m_statFunctions = null;
      m_statLabel = null;
      m_labelPlacement = null;
    }

    // The stats are copies of the builder's, so that nothing changes before ApplyChanges; the columns are the
    // visible ones, in their visible order.
    private void InitCollections()
    {
      m_colCurrentStats = new ObservableCollection<StatRowConfigItem>( this.StatRowTemplateBuilder.StatCells.Select( item => item.ShallowCopy() ) );
      m_colColumns = new ObservableCollection<ColumnBase>( m_dataGridContext.DataGridControl.VisibleColumns );
    }

    private void CurrentStats_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      // The busy count keeps the field handlers from writing back while the fields are loaded.
      m_busyCount++;

      var selItem = m_currentStats.SelectedItem as StatRowConfigItem;
      if( selItem == null )
      {
        this.ClearFields();
        m_busyCount--;
        return;
      }

      // This must come before LoadFields. The display column can only be selected once it is in
      // the filtered list, and replacing ItemsSource fires the display handler while the busy
      // count still holds it off.
      this.ReloadDisplayColumns( selItem );
      this.LoadFields( selItem );

      m_busyCount--;

      // A stat that can't be edited stays read-only unless it was added or changed here.
      this.CanEditFields( selItem.CanEdit || selItem.IsNew );
    }

    // The display columns offered are those no other stat shows in; the selected stat keeps its own.
    private void ReloadDisplayColumns( StatRowConfigItem newSelection )
    {
      if( m_displayColumns == null )
        return;

      // Say three stats show in columns A, B and C. When B's stat is selected, the list offers B
      // and every column no stat shows in, but not A or C. The source selector keeps the full
      // m_colColumns list.
      m_displayColumns.ItemsSource = m_colColumns.Where( column => !m_colCurrentStats.Any( item => item != newSelection && item.DisplayFieldName == column.FieldName ) ).ToList();
    }

    private void ClearFields()
    {
      // Resetting the selectors and the text fires their handlers. Those return early because of
      // the busy count, and because m_currentStat is null.
      m_busyCount++;
      m_currentStat = null;

      if( m_displayColumns != null )
        m_displayColumns.SelectedIndex = -1;

      if( m_sourceColumns != null )
        m_sourceColumns.SelectedIndex = -1;

      if( m_statFunctions != null )
        m_statFunctions.SelectedIndex = -1;

      if( m_labelPlacement != null )
        m_labelPlacement.SelectedIndex = -1;

      if( m_statLabel != null )
        m_statLabel.Text = string.Empty;

      // The fields stay disabled until a stat is selected or added.
      this.CanEditFields( false );
      m_busyCount--;
    }

    private void LoadFields( StatRowConfigItem item )
    {
      if( m_displayColumns != null )
        m_displayColumns.SelectedValue = item.DisplayFieldName;

      if( m_sourceColumns != null )
        m_sourceColumns.SelectedValue = item.SourceFieldName;

      if( m_statFunctions != null )
        m_statFunctions.SelectedValue = item.StatFunctionType;

      if( m_labelPlacement != null )
        m_labelPlacement.SelectedItem = item.LabelPlacement;

      // A null label is shown as an empty box.
      if( m_statLabel != null )
        m_statLabel.Text = item.Label ?? string.Empty;

      // Callers hold the busy count. While the parts are being filled, m_currentStat still refers
      // to the stat selected before, and an unguarded handler would write into that one.
      m_currentStat = item;
      // HasError, which gates ApplyChanges, is refreshed each time a stat is loaded.
      m_currentStat.Validate();
    }

    private void DisplayColumn_SelectionChangedEvent( object sender, SelectionChangedEventArgs e )
    {
      // This is null when the selection is cleared, for example while fields are reset or the list
      // is replaced.
      var column = m_displayColumns.SelectedItem as ColumnBase;
      if( m_busyCount > 0 || m_currentStat == null || column == null )
        return;

      m_currentStat.DisplayFieldName = column.FieldName;
      m_currentStat.DisplayColumnTitle = Convert.ToString( column.Title );
      // IsNew marks the stat as changed here. When it is selected again it stays editable even if
      // CanEdit is false.
      m_currentStat.IsNew = true;

      // Without a source column yet, the display column is the source too.
      if( string.IsNullOrEmpty( m_currentStat.SourceFieldName ) )
      {
        // The busy count keeps LoadFields from re-entering the source and display handlers while
        // it shows the copied source.
        m_busyCount++;
        m_currentStat.SourceFieldName = column.FieldName;
        m_currentStat.SourceColumnTitle = Convert.ToString( column.Title );
        this.LoadFields( m_currentStat );
        m_busyCount--;
      }

      m_currentStat.Validate();
    }

    private void SourceColumn_SelectionChangedEvent( object sender, SelectionChangedEventArgs e )
    {
      var column = m_sourceColumns.SelectedItem as ColumnBase;
      if( m_busyCount > 0 || m_currentStat == null || column == null )
        return;

      m_currentStat.SourceFieldName = column.FieldName;
      m_currentStat.SourceColumnTitle = Convert.ToString( column.Title );
      m_currentStat.IsNew = true;
      m_currentStat.Validate();
    }

    private void StatFunction_SelectionChangedEvent( object sender, SelectionChangedEventArgs e )
    {
      // SelectedValue is null, not a StatFunctionType, when the selection is cleared.
      if( m_busyCount > 0 || m_currentStat == null || !( m_statFunctions.SelectedValue is StatFunctionType ) )
        return;

      m_currentStat.StatFunctionType = ( StatFunctionType )m_statFunctions.SelectedValue;
      m_currentStat.IsNew = true;
      m_currentStat.Validate();
    }

    private void LabelPlacement_SelectionChangedEvent( object sender, SelectionChangedEventArgs e )
    {
      if( m_busyCount > 0 || m_currentStat == null || !( m_labelPlacement.SelectedItem is CellLabelPlacement ) )
        return;

      // A placement change neither sets IsNew nor revalidates the stat.
      m_currentStat.LabelPlacement = ( CellLabelPlacement )m_labelPlacement.SelectedItem;
    }

    private void StatLabel_TextChanged( object sender, TextChangedEventArgs e )
    {
      if( m_busyCount > 0 || m_currentStat == null )
        return;

      // The label alone does not set IsNew.
      m_currentStat.Label = m_statLabel.Text;

      // The placement only matters with a label.
      if( m_labelPlacement != null )
        m_labelPlacement.IsEnabled = !string.IsNullOrEmpty( m_statLabel.Text );
    }

    private void CanEditFields( bool canEdit )
    {
      // The placement is left out here because it also depends on the label.
      foreach( var part in new Control[] { m_displayColumns, m_sourceColumns, m_statFunctions, m_statLabel } )
      {
        if( part != null )
          part.IsEnabled = canEdit;
      }

      // The placement is enabled only when the fields are editable and the label box holds text.
      if( m_labelPlacement != null )
        m_labelPlacement.IsEnabled = canEdit && ( m_statLabel != null ) && !string.IsNullOrEmpty( m_statLabel.Text );
    }

    private void OnCanAddStat( object sender, CanExecuteRoutedEventArgs e )
    {
      // Stats can be added once a template has supplied the stat list.
      e.CanExecute = ( m_currentStats != null ) && ( m_colCurrentStats != null );
      e.Handled = true;
    }

    // A blank stat is added and selected; its fields are editable although it is neither editable nor new yet.
    private void OnAddStat( object sender, ExecutedRoutedEventArgs e )
    {
      m_busyCount++;

      var item = new StatRowConfigItem();
      m_colCurrentStats.Add( item );
      // Add appends, so the new stat is the last one. Selecting it runs
      // CurrentStats_SelectionChanged right away, and that loads the blank fields.
      m_currentStats.SelectedIndex = m_colCurrentStats.Count - 1;
      m_currentStats.Focus();

      m_busyCount--;
      // This has to follow the selection, because the selection handler has just disabled the
      // fields for a stat that is neither editable nor new.
      this.CanEditFields( true );
      e.Handled = true;
    }

    private void OnCanDeleteStat( object sender, CanExecuteRoutedEventArgs e )
    {
      // Deleting is refused while a selection or an add is still loading fields.
      e.CanExecute = ( m_busyCount == 0 ) && ( m_currentStats != null ) && ( m_currentStats.SelectedItem is StatRowConfigItem );
      e.Handled = true;
    }

    private void OnDeleteStat( object sender, ExecutedRoutedEventArgs e )
    {
      // Removing the selected item clears the selection, and the selection handler then clears and
      // disables the fields.
      m_colCurrentStats.Remove( ( StatRowConfigItem )m_currentStats.SelectedItem );
      e.Handled = true;
    }

    private void OnCanApplyChanges( object sender, CanExecuteRoutedEventArgs e )
    {
      // An empty list has no errors. Applying it leaves the builder with no stats.
      e.CanExecute = ( m_colCurrentStats != null ) && !m_colCurrentStats.Any( item => item.HasError );
      e.Handled = true;
    }

    // The edited stats replace the builder's.
    private void OnApplyChanges( object sender, ExecutedRoutedEventArgs e )
    {
      var statCells = this.StatRowTemplateBuilder.StatCells;
      // Cleared and refilled in the editor's order. The builder receives these copies themselves,
      // not new copies.
      statCells.Clear();

      foreach( var item in m_colCurrentStats )
      {
        // The IsNew flag, which only matters while editing, is cleared before the copies go in the
        // builder.
        item.IsNew = false;
        statCells.Add( item );
      }

      e.Handled = true;
      // The builder is filled before closing, so closing with true sees the new stats in place.
      this.Close( true );
    }

    // The functions a stat may be given here (the two-column ones are written by the settings, not edited).
    private static readonly IList<KeyValuePair<StatFunctionType, string>> StatFunctionNames = new[]
    {
      StatFunctionType.AverageFunction, StatFunctionType.CountFunction, StatFunctionType.MinimumFunction, StatFunctionType.MaximumFunction,
      StatFunctionType.SumFunction, StatFunctionType.MedianFunction, StatFunctionType.ModeFunction, StatFunctionType.CumulativeStatFunction,
      StatFunctionType.GeometricMeanFunction, StatFunctionType.HarmonicMeanFunction, StatFunctionType.PreCovarianceFunction,
      StatFunctionType.RootMeanSquareFunction
    }.Select( type => new KeyValuePair<StatFunctionType, string>( type, StatisticsSettingsHelper.GetFunctionName( type ) ) ).ToList();

    private DataGridContext m_dataGridContext;
    private StatRowConfigItem m_currentStat;
    private int m_busyCount;

    private TextBox m_statLabel;
    private Selector m_currentStats;
    private Selector m_displayColumns;
    private Selector m_sourceColumns;
    private Selector m_statFunctions;
    private Selector m_labelPlacement;

    private ObservableCollection<StatRowConfigItem> m_colCurrentStats;
    private ObservableCollection<ColumnBase> m_colColumns;
  }
}
