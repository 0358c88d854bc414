using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Stats;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  // The statistics editor StatsEditorWindow shows, over the stat cells of its StatRowTemplateBuilder: the current
  // stats listed in PART_CurrentStats; AddStat makes one from the source column (PART_SourceColumns), the function
  // (PART_StatFunctions), the label and its placement (PART_StatLabel, PART_LabelPlacement) and the column it shows
  // under (PART_DisplayColumns); RemoveStat drops the selected one. Save closes applying the changes, CancelEdit
  // closes without.
  [TemplatePart( Name = "PART_CurrentStats", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_SourceColumns", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_StatFunctions", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_StatLabel", Type = typeof( TextBox ) )]
  [TemplatePart( Name = "PART_LabelPlacement", Type = typeof( Selector ) )]
  [TemplatePart( Name = "PART_DisplayColumns", Type = typeof( Selector ) )]
  public class StatsEditorControl : StatsEditorControlBase
  {
    public static readonly RoutedCommand AddStat = new RoutedCommand( "AddStat", typeof( StatsEditorControl ) );
    public static readonly RoutedCommand RemoveStat = new RoutedCommand( "RemoveStat", typeof( StatsEditorControl ) );

    static StatsEditorControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( StatsEditorControl ), new FrameworkPropertyMetadata( typeof( StatsEditorControl ) ) );
    }

    public StatsEditorControl()
    {
      this.CommandBindings.Add( new CommandBinding( ApplicationCommands.Save, ( s, e ) => this.Close( true ) ) );
      this.CommandBindings.Add( new CommandBinding( DataGridCommands.CancelEdit, ( s, e ) => this.Close( false ) ) );
      this.CommandBindings.Add( new CommandBinding( AddStat, this.OnAddStat, this.OnCanAddStat ) );
      this.CommandBindings.Add( new CommandBinding( RemoveStat, this.OnRemoveStat, ( s, e ) => e.CanExecute = ( m_currentStats?.SelectedItem != null ) ) );
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      m_currentStats = this.GetTemplateChild( "PART_CurrentStats" ) as Selector;
      m_sourceColumns = this.GetTemplateChild( "PART_SourceColumns" ) as Selector;
      m_statFunctions = this.GetTemplateChild( "PART_StatFunctions" ) as Selector;
      m_statLabel = this.GetTemplateChild( "PART_StatLabel" ) as TextBox;
      m_labelPlacement = this.GetTemplateChild( "PART_LabelPlacement" ) as Selector;
      m_displayColumns = this.GetTemplateChild( "PART_DisplayColumns" ) as Selector;

      var dataGridContext = DataGridControl.GetDataGridContext( this );
      var columns = ( dataGridContext != null ) ? dataGridContext.Columns.Where( c => c.Visible ).OrderBy( c => c.VisiblePosition ).ToList() : null;

      if( m_currentStats != null && this.StatRowTemplateBuilder != null )
        m_currentStats.ItemsSource = this.StatRowTemplateBuilder.StatCells;

      if( m_sourceColumns != null )
        m_sourceColumns.ItemsSource = columns;

      if( m_displayColumns != null )
        m_displayColumns.ItemsSource = columns;

      if( m_statFunctions != null )
      {
        m_statFunctions.ItemsSource = Enum.GetValues( typeof( StatFunctionType ) ).Cast<StatFunctionType>()
          .Where( type => type != StatFunctionType.None && type != StatFunctionType.Other && type != StatFunctionType.CumulativeStatFunction ).ToList();
      }

      if( m_labelPlacement != null )
      {
        m_labelPlacement.ItemsSource = Enum.GetValues( typeof( CellLabelPlacement ) );
        m_labelPlacement.SelectedItem = CellLabelPlacement.Left;
      }
    }

    protected override void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( StatsEditorControl ), DefaultStyleKeyProperty );
    }

    private void OnCanAddStat( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = ( this.StatRowTemplateBuilder != null ) && ( m_sourceColumns?.SelectedItem is ColumnBase ) && ( m_statFunctions?.SelectedItem is StatFunctionType );
    }

    private void OnAddStat( object sender, ExecutedRoutedEventArgs e )
    {
      var source = ( ColumnBase )m_sourceColumns.SelectedItem;
      var display = ( m_displayColumns?.SelectedItem as ColumnBase ) ?? source;
      var type = ( StatFunctionType )m_statFunctions.SelectedItem;

      var item = new StatRowConfigItem
      {
        SourceFieldName = source.FieldName,
        SourceColumnTitle = Convert.ToString( source.Title ),
        DisplayFieldName = display.FieldName,
        DisplayColumnTitle = Convert.ToString( display.Title ),
        StatFunctionType = type,
        Label = ( m_statLabel != null && !string.IsNullOrEmpty( m_statLabel.Text ) ) ? m_statLabel.Text : Settings.StatisticsSettingsHelper.GetFunctionName( type ),
        LabelPlacement = ( m_labelPlacement?.SelectedItem is CellLabelPlacement ) ? ( CellLabelPlacement )m_labelPlacement.SelectedItem : CellLabelPlacement.Left
      };

      this.StatRowTemplateBuilder.StatCells.Add( item );
      m_currentStats.SelectedItem = item;
    }

    private void OnRemoveStat( object sender, ExecutedRoutedEventArgs e )
    {
      var item = m_currentStats.SelectedItem as StatRowConfigItem;
      if( item != null )
        this.StatRowTemplateBuilder.StatCells.Remove( item );
    }

    private Selector m_currentStats;
    private Selector m_sourceColumns;
    private Selector m_statFunctions;
    private TextBox m_statLabel;
    private Selector m_labelPlacement;
    private Selector m_displayColumns;
  }
}
