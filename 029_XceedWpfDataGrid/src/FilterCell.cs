using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Utils.Collections;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid.Converters;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.MarkupExtensions;
using Xceed.Wpf.DataGrid.ValidationRules;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class FilterCell : Cell
  {
    static FilterCell()
    {
      ClearFilterButtonVisibilityProperty = FilterRow.ClearFilterButtonVisibilityProperty.AddOwner( typeof( FilterCell ) );

      FilterEditorTemplateProperty = DependencyProperty.Register( "FilterEditorTemplate", typeof( DataTemplate ), typeof( FilterCell ), new FrameworkPropertyMetadata( null, new PropertyChangedCallback( FilterCell.OnFilterEditorTemplateChanged ) ) );

      FilterExpressionProperty = DependencyProperty.Register( "FilterExpression", typeof( string ), typeof( FilterCell ), new FrameworkPropertyMetadata( string.Empty, new PropertyChangedCallback( OnFilterExpressionChanged ) ) );

      HasFilterPropertyKey = DependencyProperty.RegisterReadOnly( "HasFilter", typeof( bool ), typeof( FilterCell ), new FrameworkPropertyMetadata() );
      HasFilterProperty = HasFilterPropertyKey.DependencyProperty;
    }

    public FilterCell()
    {
      // Typing filters; it never edits data. That is why the cell stays read-only.
      this.ReadOnly = true;

      // The inherited command bindings are removed, so only the filter commands below apply to
      // this cell.
      this.CommandBindings.Clear();

      this.CommandBindings.Add( new CommandBinding( DataGridCommands.ApplyFilter, this.OnApplyFilterExecuted, this.OnApplyFilterCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( DataGridCommands.ClearFilter, this.OnClearFilterExecuted, this.OnClearFilterCanExecute ) );
    }

    #region ClearFilterButtonVisibility DependencyProperty

    public static readonly DependencyProperty ClearFilterButtonVisibilityProperty;

    public ClearFilterButtonVisibility ClearFilterButtonVisibility
    {
      get
      {
        return ( ClearFilterButtonVisibility )this.GetValue( ClearFilterButtonVisibilityProperty );
      }
      set
      {
        this.SetValue( ClearFilterButtonVisibilityProperty, value );
      }
    }

    #endregion ClearFilterButtonVisibility DependencyProperty

    #region FilterEditorTemplate DependencyProperty

    public static readonly DependencyProperty FilterEditorTemplateProperty;

    public DataTemplate FilterEditorTemplate
    {
      get
      {
        return ( DataTemplate )this.GetValue( FilterEditorTemplateProperty );
      }
      set
      {
        this.SetValue( FilterEditorTemplateProperty, value );
      }
    }

    private static void OnFilterEditorTemplateChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterCell filterCell = sender as FilterCell;
      if( filterCell == null )
        return;

      filterCell.SetupContentBinding();
    }

    #endregion FilterEditorTemplate DependencyProperty

    #region Content DependencyProperty

    internal static readonly DependencyProperty FilterExpressionProperty;

    internal string FilterExpression
    {
      get
      {
        return ( string )this.GetValue( FilterExpressionProperty );
      }
      set
      {
        this.SetValue( FilterExpressionProperty, value );
      }
    }

    private static void OnFilterExpressionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterCell filterCell = sender as FilterCell;
      if( filterCell == null )
        return;

      // Guards against re-entry. While the criterion is being turned back into text, the new text
      // must not be parsed again, or the two properties would keep rewriting each other.
      if( filterCell.IsUpdatingFromCriterion )
        return;

      string newExpression = e.NewValue as string;

      FilterCriterion newCriterion = null;
      // Null, empty and whitespace-only text all leave newCriterion null, which clears the filter.
      if( !string.IsNullOrEmpty( newExpression ) )
      {
        newExpression = newExpression.Trim();
        if( newExpression.Length > 0 )
        {
          if( filterCell.IsUsingFilterExpression )
          {
            // If parsing fails, newCriterion stays null, so text that cannot be parsed clears the
            // filter rather than keeping the previous one.
            if( !FilterCriterion.TryParse( newExpression, filterCell.m_itemPropertyDataType, CultureInfo.CurrentCulture, out newCriterion ) )
            {
              //Do nothing. Criterion is still null.
            }
          }
          else
          {
            // Columns with a DisplayedValueConverter go through the displayed values. The typed
            // text describes what is shown, not the underlying values.
            newCriterion = filterCell.BuildCriterionWithConverter( newExpression );
          }
        }
      }

      //Can't rely on data binding because the  DisplayedValueConverter could be bidirectional and then the FilterCriterion would be 
      //updated (even the display value is still the same), which would in return update the FilterExpression again and lose some information.
      DataGridItemPropertyBase itemProperty = filterCell.ItemProperty;
      // The criterion is assigned only when it differs. IsUpdatingFromExpression stays set during
      // the assignment so the FilterCriterionChanged handler keeps the text the user typed instead
      // of regenerating it from the criterion.
      if( !object.Equals( itemProperty.FilterCriterion, newCriterion ) )
      {
        filterCell.IsUpdatingFromExpression = true;

        // Setting a criterion can refilter the whole source, so a wait cursor is shown. The
        // finally block always hides it and resets the flag, even if the setter throws.
        DataGridControl dataGridControl = DataGridControl.GetDataGridContext( filterCell )?.DataGridControl;
        dataGridControl?.ShowWaitCursor();
        try
        {
          itemProperty.FilterCriterion = newCriterion;
        }
        finally
        {
          dataGridControl?.HideWaitCursor();
          filterCell.IsUpdatingFromExpression = false;
        }
      }
    }

    private void DataGridItemProperty_FilterCriterionChanged( object sender, EventArgs e )
    {
      // Updating the FilterCriterion of the DataGridItemPropert sub-property of the
      // DataGridItemProperties collection could make us think we need to update the
      // DataContext of the current FilterEditor. In our case, we don't, since we take
      // care of it by ourself.
      if( this.GetBindingExpression( ContentProperty ) != null )
      {
        // In the expression modes the text is rebuilt from the criterion, and that also updates
        // HasFilter. The other modes only need HasFilter refreshed.
        if( this.IsUsingFilterExpression )
        {
          this.UpdateFilterExpressionFromCriterion();
          return;
        }

        if( this.IsUsingFilterExpressionWithConverter )
        {
          this.UpdateFilterExpressionFromConverter();
          return;
        }

        DataGridItemPropertyBase itemProperty = sender as DataGridItemPropertyBase;
        if( ( itemProperty == null ) || ( itemProperty.FilterCriterion == null ) )
        {
          this.ClearHasFilter();
        }
        else
        {
          this.SetHasFilter( true );
        }
      }
      else
      {
        DataGridItemPropertyBase itemProperty = sender as DataGridItemPropertyBase;
        if( ( itemProperty == null ) || ( itemProperty.FilterCriterion == null ) )
        {
          this.ClearHasFilter();
        }
        else
        {
          this.SetHasFilter( true );
        }
      }
    }

    private void UpdateFilterExpressionFromCriterion()
    {
      // The flag is set first because assigning FilterExpression below raises
      // OnFilterExpressionChanged, which must not parse the text back into a criterion. Every
      // return path resets the flag.
      this.IsUpdatingFromCriterion = true;

      FilterCriterion newCriterion = this.ItemProperty.FilterCriterion;

      if( newCriterion == null )
      {
        // When the null criterion came from this cell's own expression, the text is left as typed
        // so it is not overwritten.
        if( !this.IsUpdatingFromExpression )
        {
          this.FilterExpression = string.Empty;
        }
        this.ClearHasFilter();
        this.IsUpdatingFromCriterion = false;
        return;
      }

      if( this.IsUpdatingFromExpression )
      {
        //On ne fait pas de SetCurrentValue() pour ne pas briser les liens dans le cas d'un binding bidirectionnel.
        //When the criterion is set back from this FilterCell, we don't want to change the content. 
        //Changing the content could attempt to set back criteria multiple times, for IsUsingFilterExpression, could record multiple related actions
        this.SetHasFilter( true );
        this.IsUpdatingFromCriterion = false;
        return;
      }

      //note that criterion.ToExpression sets the returned value to null when the type is not supported.
      //A FilterMenu must only show supported FilteringUITypes, so this would be a coding error
      this.FilterExpression = newCriterion.ToExpression( CultureInfo.CurrentCulture );

      this.SetHasFilter( true );
      this.IsUpdatingFromCriterion = false;
    }

    private void UpdateFilterExpressionFromConverter()
    {
      // Same protocol as UpdateFilterExpressionFromCriterion. The flag is set before any
      // FilterExpression assignment and reset on every exit.
      this.IsUpdatingFromCriterion = true;

      FilterCriterion newCriterion = this.ItemProperty.FilterCriterion;
      if( newCriterion == null )
      {
        if( !this.IsUpdatingFromExpression )
        {
          this.FilterExpression = string.Empty;
        }
        this.ClearHasFilter();
        this.IsUpdatingFromCriterion = false;
        return;
      }

      if( this.IsUpdatingFromExpression )
      {
        //On ne fait pas de SetCurrentValue() pour ne pas briser les liens dans le cas d'un binding bidirectionnel.
        //When the criterion is set back from this FilterCell, we don't want to change the content. 
        //Changing the content could attempt to set back criteria multiple times, for IsUsingFilterExpression, could record multiple related actions
        this.SetHasFilter( true );
        this.IsUpdatingFromCriterion = false;
        return;
      }

      ObservableHashList distinctValues = null;

      DataGridCollectionViewBase sourceCollectionView = this.SourceCollectionView;

      if( m_displayedValueConverterDistinctValues != null )
      {
        // The column's filtering distinct values are copied into a new list before sorting, so the
        // column's own collection is never reordered.
        distinctValues = new ObservableHashList();
        foreach( object v in m_displayedValueConverterDistinctValues )
        {
          distinctValues.Add( v );
        }
        distinctValues.Sort();
      }
      else if( sourceCollectionView != null )
      {
        // This list belongs to the view, so it is read but never sorted here.
        distinctValues = sourceCollectionView.DistinctValues[ this.FieldName ].InnerObservableHashList;

        //Following scenario: user enables auto filter, but then column's FilteringUITypes is changed without AutoFilter enabled, then, testing the criteria
        //could fail because the distinctValues is not updated. Ensure that when Autofilter is needed distinctValue values is there.
        if( ( distinctValues == null ) || ( distinctValues.Count == 0 ) || ( sourceCollectionView.AutoFilterMode == AutoFilterMode.None ) )
        {
          sourceCollectionView.RefreshDistinctValuesForField( this.ItemProperty );
          distinctValues = sourceCollectionView.DistinctValues[ this.FieldName ].InnerObservableHashList;
        }
      }

      // Falls back to an empty list, so later code never sees null. The result is then an empty
      // expression, which leads to the ToExpression fallback.
      if( distinctValues == null )
      {
        distinctValues = new ObservableHashList();
      }

      //Build an expression that contains the same displayed values as in the criterion. This also inverts the converter 
      //to get back the value type expression. For example a DateTime converted with DayOfWeek would be converted back to DateTime.
      string expression = this.GetExpression( newCriterion, distinctValues );
      // An empty result means no distinct value matched the criterion, so the criterion's own text
      // form is used instead.
      if( !string.IsNullOrWhiteSpace( expression ) )
      {
        this.FilterExpression = expression;
      }
      else
      {
        //If the user is using a displayed value converter and the converter is not bidirectional, then the criterion is converted with the 
        //DisplayedValueConverter and the ConvertBack to generate an expression. This will generate faulty expressions with things like CArrayList
        //when the criterion contains a EmptyCriterionObject or when it's based on a distinct display value but the values are not unique.

        //note that criterion.ToExpression sets the returned value to null when the type is not supported.
        //A FilterMenu must only show supported FilteringUITypes, so this would be a coding error
        string localizedExpression = newCriterion.ToExpression( CultureInfo.CurrentCulture );
        this.FilterExpression = localizedExpression;
      }

      this.SetHasFilter( true );
      this.IsUpdatingFromCriterion = false;
    }

    //Should be invert because the conversion is from criterion to the filter expression, so is inverted for what it should have been.
    private string GetExpression( FilterCriterion filterCriterion, System.Collections.IEnumerable distinctValues )
    {
      //Create a DataGridCollectionView that contains all the values that we want to test against (the distinct column values).
      DataGridCollectionView uiDistinctValuesCollectionView = new DataGridCollectionView( distinctValues );
      // The "." property filters each distinct value itself. The criterion therefore selects the
      // matching raw values, which are then converted for display.
      uiDistinctValuesCollectionView.ItemProperties[ "." ].FilterCriterion = filterCriterion;
      return this.BuildDisplayedValueFilterExpression( uiDistinctValuesCollectionView );
    }

    //Should be invert because the conversion is from criterion to the filter expression, so is inverted for what it should have been.
    private string BuildDisplayedValueFilterExpression( DataGridCollectionView distinctValuesCollectionView )
    {
      ColumnBase column = this.ParentColumn;
      IValueConverter displayedValueConverter = column.DisplayedValueConverter;
      object displayedValueConverterParameter = column.DisplayedValueConverterParameter;
      CultureInfo displayedValueConverterCulture = column.GetCulture( column.DisplayedValueConverterCulture );

      string resultExpression = string.Empty;

      //Loop over all itemProperty distinct values that match the filter criterion defined in the distinct values col. view.
      foreach( object distinctValue in distinctValuesCollectionView.GetSortedFilteredDataItems() )
      {
        //Convert the actual value to the displayed value.
        string actualExpression = displayedValueConverter.Convert( distinctValue, typeof( string ), displayedValueConverterParameter, displayedValueConverterCulture ).ToString();

        //As a string, add to the serialized expression (using 'OR' as a separator).
        resultExpression += actualExpression + " OR ";
      }

      //remove the last separator added.
      if( !string.IsNullOrWhiteSpace( resultExpression ) )
      {
        // Strips the trailing separator. For example, "Mon OR Tue OR " becomes "Mon OR Tue".
        resultExpression = resultExpression.Remove( resultExpression.LastIndexOf( " OR" ) );
      }

      return resultExpression;
    }


    #endregion Content DependencyProperty

    #region HasFilter ReadOnly DependencyProperty

    private static readonly DependencyPropertyKey HasFilterPropertyKey;
    public static readonly DependencyProperty HasFilterProperty;

    public bool HasFilter
    {
      get
      {
        return ( bool )this.GetValue( FilterCell.HasFilterProperty );
      }
    }

    private void SetHasFilter( bool value )
    {
      this.SetValue( FilterCell.HasFilterPropertyKey, value );
    }

    private void ClearHasFilter()
    {
      this.ClearValue( FilterCell.HasFilterPropertyKey );
    }

    #endregion HasFilter ReadOnly DependencyProperty

    protected internal override bool CanBeRecycled
    {
      get
      {
        // A cell with pending typed text, or with the template or clear-button visibility set by a
        // source that blocks recycling, must not be reused for another column.
        return !this.IsContentDirty // Dirty cell can't be recycled
            && !Cell.IsValueSourceHazardingCellRecycling( DependencyPropertyHelper.GetValueSource( this, FilterCell.FilterEditorTemplateProperty ) )
            && !Cell.IsValueSourceHazardingCellRecycling( DependencyPropertyHelper.GetValueSource( this, FilterCell.ClearFilterButtonVisibilityProperty ) )
            && ( base.CanBeRecycled == true );
      }
    }

    #region IsContentDirty Property

    private bool IsContentDirty
    {
      get
      {
        return m_flags[ ( int )FilterCell.FilterCellFlags.IsContentDirty ];
      }
      set
      {
        m_flags[ ( int )FilterCell.FilterCellFlags.IsContentDirty ] = value;
      }
    }

    #endregion

    #region IsSettingUpContentBindingOrCellEditorContext Property

    private bool IsSettingUpContentBindingOrCellEditorContext
    {
      get
      {
        return m_flags[ ( int )FilterCell.FilterCellFlags.IsSettingUpContentBindingOrCellEditorContext ];
      }
      set
      {
        m_flags[ ( int )FilterCell.FilterCellFlags.IsSettingUpContentBindingOrCellEditorContext ] = value;
      }
    }

    #endregion

    #region IsClearingCellEditorContext Property

    private bool IsClearingCellEditorContext
    {
      get
      {
        return m_flags[ ( int )FilterCellFlags.IsClearingCellEditorContext ];
      }
      set
      {
        m_flags[ ( int )FilterCellFlags.IsClearingCellEditorContext ] = value;
      }
    }

    #endregion

    #region IsUsingFilterExpression Property

    internal bool IsUsingFilterExpression
    {
      get
      {
        return m_flags[ ( int )FilterCellFlags.IsUsingFilterExpression ];
      }
      set
      {
        m_flags[ ( int )FilterCellFlags.IsUsingFilterExpression ] = value;
      }
    }

    #endregion IsUsingFilterExpression Property

    #region IsUsingFilterExpressionWithConverter Property

    private bool IsUsingFilterExpressionWithConverter
    {
      get
      {
        return m_flags[ ( int )FilterCellFlags.IsUsingFilterExpressionWithConverter ];
      }
      set
      {
        m_flags[ ( int )FilterCellFlags.IsUsingFilterExpressionWithConverter ] = value;
      }
    }

    #endregion IsUsingFilterExpressionWithConverter Property

    #region IsUpdatingFromExpression Property

    private bool IsUpdatingFromExpression
    {
      get
      {
        return m_flags[ ( int )FilterCell.FilterCellFlags.IsUpdatingFromExpression ];
      }
      set
      {
        m_flags[ ( int )FilterCell.FilterCellFlags.IsUpdatingFromExpression ] = value;
      }
    }

    #endregion IsUpdatingFromExpression Property

    #region IsUpdatingFromCriterion Property

    private bool IsUpdatingFromCriterion
    {
      get
      {
        return m_flags[ ( int )FilterCell.FilterCellFlags.IsUpdatingFromCriterion ];
      }
      set
      {
        m_flags[ ( int )FilterCell.FilterCellFlags.IsUpdatingFromCriterion ] = value;
      }
    }

    #endregion IsUpdatingFromCriterion Property

    #region SourceCollectionView Property

    private DataGridCollectionViewBase SourceCollectionView
    {
      get
      {
        return m_sourceCollectionView;
      }
      set
      {
        // The weak listener on ItemProperties moves with the view, so a detached view no longer
        // drives this cell.
        if (ReferenceEquals( value, m_sourceCollectionView ))
          return;

        if( m_sourceCollectionView != null )
        {
          CollectionChangedEventManager.RemoveListener( m_sourceCollectionView.ItemProperties, this );
        }

        m_sourceCollectionView = value;

        if( m_sourceCollectionView != null )
        {
          CollectionChangedEventManager.AddListener( m_sourceCollectionView.ItemProperties, this );
        }
      }
    }

    #endregion SourceCollectionView Property

    #region ItemProperty Property

    private DataGridItemPropertyBase ItemProperty
    {
      get
      {
        return m_itemProperty;
      }
      set
      {
        // The FilterCriterionChanged handler is moved from the old property to the new one, so
        // only one property ever notifies this cell.
        if( ReferenceEquals( value, m_itemProperty ) )
          return;

        if( m_itemProperty != null )
        {
          m_itemProperty.FilterCriterionChanged -= this.DataGridItemProperty_FilterCriterionChanged;
        }

        m_itemProperty = value;

        if( m_itemProperty != null )
        {
          m_itemProperty.FilterCriterionChanged += this.DataGridItemProperty_FilterCriterionChanged;

          // A property with no DataType is treated as object. Nullable types are unwrapped, so
          // int? parses as int.
          m_itemPropertyDataType = m_itemProperty.DataType ?? typeof( object );

          if( m_itemPropertyDataType.IsGenericType && m_itemPropertyDataType.GetGenericTypeDefinition() == typeof( Nullable<> ) )
          {
            m_itemPropertyDataType = Nullable.GetUnderlyingType( m_itemPropertyDataType );
          }
        }
        else
        {
          m_itemPropertyDataType = typeof( object );
        }
      }
    }

    #endregion

    protected internal override void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( FilterCell ), FrameworkElement.DefaultStyleKeyProperty );
    }

    protected override CellEditor GetCellEditor()
    {
      //note that all editing for the FilterCell takes places directly in the cell
      //and that the standard CellEditor cannot be used with it because it doesn't support the FilterExpression DependencyProperty.
      //As long as FilterCell controls the ContentTemplate's properties, the FilterCell could have it's own CellEditor and still work
      //with the standard DefaultCellEditorSelector. But until we can define a DefaultCellEditorSelector specific for FilterCell,
      //we define no CellEditor
      return null;
    }

    protected internal override void PrepareContainer( DataGridContext dataGridContext, object item )
    {
      // A cell that is already prepared and not virtualized or partially cleared keeps its current
      // bindings.
      if( this.IsContainerPrepared && !this.IsContainerVirtualized && !this.IsContainerPartiallyCleared )
        return;

      base.PrepareContainer( dataGridContext, item );

      this.EnsureCellEditorContext();

      // The source view must be set before SetupContentBinding, which returns early when it is
      // null.
      this.SourceCollectionView = dataGridContext.ItemsSourceCollection as DataGridCollectionViewBase;

      this.SetupContentBinding();
    }

    protected internal override void ClearContainer()
    {
      base.ClearContainer();

      // Setting ItemProperty to null unhooks the criterion event. Setting SourceCollectionView to
      // null removes the weak collection listener.
      this.ItemProperty = null;
      this.SourceCollectionView = null;

      this.ClearValue( FilterCell.ClearFilterButtonVisibilityProperty );

      // The flag makes OnContentChanged ignore the content reset done while the editor context is
      // cleared, so clearing does not mark the cell dirty or start the timer.
      this.IsClearingCellEditorContext = true;
      try
      {
        Cell.ClearCellEditorContext( this );
      }
      finally
      {
        this.IsClearingCellEditorContext = false;
      }

      // A negative delay stops and drops the timer, so a recycled cell carries no pending apply.
      this.UpdateApplyFilterDelay( -1 );
    }

    protected internal override void CleanUpOnRemove()
    {
      this.ItemProperty = null;
      base.CleanUpOnRemove();
    }

    protected override void OnContentChanged( object oldContent, object newContent )
    {
      if( this.IsClearingCellEditorContext )
        return;

      // Only user edits mark the cell dirty. Changes made during binding setup, and changes
      // between null and empty text, do not.
      if( !this.IsSettingUpContentBindingOrCellEditorContext && !AreContentsEquivalent( oldContent, newContent ) )
      {
        this.IsContentDirty = true;
        this.RestartUpdateSourceTimer();
        // Asks WPF to re-query the apply command, whose CanExecute depends on IsContentDirty.
        CommandManager.InvalidateRequerySuggested();
      }

      base.OnContentChanged( oldContent, newContent );
    }

    protected override void OnPreviewKeyDown( KeyEventArgs e )
    {
      this.RestartUpdateSourceTimer();

      base.OnPreviewKeyDown( e );
    }

    protected override void OnGotKeyboardFocus( KeyboardFocusChangedEventArgs e )
    {
      base.OnGotKeyboardFocus( e );

      // Focus landing on the cell itself is forwarded to its editor through the row. Focus landing
      // on inner content makes this the current cell instead.
      if( e.OriginalSource == this )
      {
        // Prevents the Shift+Tab from focusing the FilterCell's content.
        if( TreeHelper.IsDescendantOf( e.OldFocus as DependencyObject, this ) && ( ( e.KeyboardDevice.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift ) )
        {
          this.MoveFocus( new TraversalRequest( FocusNavigationDirection.Previous ) );
          return;
        }

        FilterRow filterRow = this.ParentRow as FilterRow;
        if( filterRow != null )
        {
          filterRow.DispatchFocusToCellEditor( this );
        }
      }
      else
      {
        DataGridContext dataGridContext = DataGridControl.GetDataGridContext( this );
        if( ( dataGridContext != null ) && ( dataGridContext.CurrentCell != this ) )
        {
          this.RefreshCurrent( dataGridContext );
        }
      }
    }

    protected override void OnLostKeyboardFocus( KeyboardFocusChangedEventArgs e )
    {
      //Verify if the value of the FilterEditor is an "=Expression". If it's the case, we remove the "=" that triggers
      //the formula recognition for non-string values to use the "="+value as a string expression and not a formula.

      if( this.Content != null )
      {
        if( m_itemPropertyDataType != typeof( string ) )
        {
          string contentString = Content.ToString();
          // For non-string columns, a leading "=" is dropped when focus leaves. For example,
          // "=abc" becomes "abc". m_preventSourceUpdate makes the next UpdateSource call skip this
          // programmatic change.
          if( !string.IsNullOrWhiteSpace( contentString ) && ( contentString[0] == '=' ) )
          {
            //Make sure there isn't an unwanted intermediate source update
            //after the content is changed programmatically.
            m_preventSourceUpdate = true;

            this.Content = contentString.Remove( 0, 1 );
          }
        }
      }

      //a bug in WPF prevent 'TextBox.Text = Binding' to update the source before OnLostFocus has started executing
      //but after the first Dispatcher's invocation of a method queued at startup
      //so, postpone UpdateSource to the next Dispatcher's invocation of a method queued at startup
      if( m_updateSourceTimer == null )
      {
        this.Dispatcher.BeginInvoke( new Action( this.UpdateSource ) );
      }

      base.OnLostKeyboardFocus( e );

      if( !this.IsContentDirty )
        return;

      // If focus left the whole row while the content was dirty, the cell is made current again on
      // a later dispatcher turn.
      if( !this.ParentRow.IsKeyboardFocusWithin )
      {
        //Clear the Current cell's content if the focus is lost and the content is dirty,
        //This is done by calling PreventLostFocus, which takes back the focus and make the Current cell's content to be cleared.
        //Operation is done by a BeginInvoke call to avoid a focus conflict that could occures between Current and Focused element 
        //if the content of the cell is cleared while the cell still has focus.
        this.Dispatcher.BeginInvoke( new Action( this.PreventLostFocus ) );
      }

      this.IsContentDirty = false;
    }

    internal override bool GetCalculatedCanBeCurrent()
    {
      //must always returns True for FilterCell
      return true;
    }


    internal override void OnParentColumnChanged( ColumnBase oldColumn, ColumnBase newColumn )
    {
      base.OnParentColumnChanged( oldColumn, newColumn );

      Column oldDataGridColumn = oldColumn as Column;

      if( oldDataGridColumn != null )
      {
        FilteringDistinctValuesNotifyCollectionChangedEventManager.RemoveListener( oldDataGridColumn, this );

        if( oldDataGridColumn.ForeignKeyConfiguration != null )
        {
          ForeignKeyConfigNotifyCollectionChangedEventManager.RemoveListener( oldDataGridColumn.ForeignKeyConfiguration, this );
        }
      }

      Column newDataGridColumn = newColumn as Column;

      if( newDataGridColumn != null )
      {
        FilteringDistinctValuesNotifyCollectionChangedEventManager.AddListener( newDataGridColumn, this );

        if( newDataGridColumn.ForeignKeyConfiguration != null )
        {
          ForeignKeyConfigNotifyCollectionChangedEventManager.AddListener( newDataGridColumn.ForeignKeyConfiguration, this );
        }
      }
    }

    internal void UpdateApplyFilterDelay( int newDelay )
    {
      if( newDelay >= 0 )
      {
        if( m_updateSourceTimer == null )
        {
          m_updateSourceTimer = new WeakTimer();
          m_updateSourceTimer.Tick += this.OnUpdateSourceTimerElapsed;
        }

        // A delay of 0 becomes 1 ms, so the timer still fires asynchronously. A negative value
        // removes the timer, and updates then happen on focus loss or on the apply command.
        m_updateSourceTimer.Interval = TimeSpan.FromMilliseconds( newDelay == 0 ? 1 : newDelay );
      }
      else
      {
        if( m_updateSourceTimer != null )
        {
          m_updateSourceTimer.Stop();
          m_updateSourceTimer.Tick -= this.OnUpdateSourceTimerElapsed;
          m_updateSourceTimer = null;
        }
      }
    }

    internal FilterCriterion BuildCriterionWithConverter( string expression, bool isFromValidationRule = false )
    {
      //when building criteria from FilterExpressionValidationRule, just save the newly bult criterion and create it start off DisplayedValues

      //when building criteria when expression is updated, verify if the Validationrule build one before start building a new criterion.
      if( ( isFromValidationRule == false ) && ( m_validationRuleFilterCriterion != null ) )
      {
        FilterCriterion filterCriterion = m_validationRuleFilterCriterion;
        m_validationRuleFilterCriterion = null;
        return filterCriterion;
      }

      //Get the list of current distinct display values, in the order they should be, always in the same culture by example en-US )

      ObservableHashList distinctValues = null;
      DataGridCollectionViewBase sourceCollectionView = this.SourceCollectionView;

      if( m_displayedValueConverterDistinctValues != null )
      {
        distinctValues = new ObservableHashList();
        foreach( object distinctValue in m_displayedValueConverterDistinctValues )
        {
          distinctValues.Add( distinctValue );
        }
        distinctValues.Sort();
      }
      else if( sourceCollectionView != null )
      {
        // This list belongs to the view, so it is read but never sorted here.
        distinctValues = sourceCollectionView.DistinctValues[ this.FieldName ].InnerObservableHashList;

        //Following scenario: user enables auto filter, but then column's FilteringUITypes is changed without AutoFilter enabled, then, testing the criteria
        //could fail because the distinctValues is not updated. Ensure that when Autofilter is needed distinctValue values is there.
        if( ( distinctValues == null ) || ( distinctValues.Count == 0 ) || ( sourceCollectionView.AutoFilterMode == AutoFilterMode.None ) )
        {
          sourceCollectionView.RefreshDistinctValuesForField( this.ItemProperty );
          distinctValues = sourceCollectionView.DistinctValues[ this.FieldName ].InnerObservableHashList;
        }
      }

      if( distinctValues == null )
      {
        distinctValues = new ObservableHashList();
      }

      // When parsing yields nothing, a placeholder criterion is used rather than null, so text
      // that matches no value still sets a criterion.
      FilterCriterion newCriterion = this.ParseExpression( expression, distinctValues ) ?? new ContainsFilterCriterion( new EmptyCriterionObject() );

      // Save the new criterion if it was built  from FilterExpressionValidationRule.
      if( isFromValidationRule )
      {
        m_validationRuleFilterCriterion = newCriterion;
      }
      else
      {
        m_validationRuleFilterCriterion = null;
      }

      return newCriterion;
    }

    //Should be invert because the conversion is from criterion to the filter expression, so is inverted for what it should have been.
    private FilterCriterion ParseExpression( string expression, System.Collections.IEnumerable distinctValues )
    {
      // The text is first parsed as a string criterion and matched against the displayed values.
      // Only the values that match are converted back and reparsed in the column's real type.
      FilterCriterion criterion = FilterParser.TryParse( expression, typeof( string ), CultureInfo.CurrentCulture );

      if( criterion != null )
      {
        // The displayedValueconverter path is not bindable, and it could differ from the actual value itemProperty path.
        DataGridCollectionView uiDistinctValuesCollectionView = new DataGridCollectionView( this.BuildDistinctDisplayedValues( distinctValues ) );
        uiDistinctValuesCollectionView.ItemProperties[ "." ].FilterCriterion = criterion;

        string resultExpression = this.BuildActualValueFilterExpression( uiDistinctValuesCollectionView );

        // No displayed value matched, so null is returned and the caller uses its placeholder
        // criterion.
        if( string.IsNullOrWhiteSpace( resultExpression ) )
          return null;

        return FilterParser.TryParse( resultExpression, m_itemPropertyDataType, CultureInfo.CurrentCulture );
      }

      return null;
    }

    //Should be invert because the conversion is from criterion to the filter expression, so is inverted for what it should have been.
    private System.Collections.IEnumerable BuildDistinctDisplayedValues( System.Collections.IEnumerable distinctValues )
    {
      ColumnBase column = this.ParentColumn;
      IValueConverter displayedValueConverter = column.DisplayedValueConverter;
      object displayedValueConverterParameter = column.DisplayedValueConverterParameter;
      CultureInfo displayedValueConverterCulture = column.GetCulture( column.DisplayedValueConverterCulture );

      List<string> resultDisplayedValues = new List<string>();

      //Loop over all itemProperty distinct values that match the filter criterion defined in the distinct values col. view.
      foreach( object distinctValue in distinctValues )
      {
        //Conver the actual value to the displayed value (always work in string). 
        object displayedValue = displayedValueConverter.Convert( distinctValue, typeof( string ), displayedValueConverterParameter, displayedValueConverterCulture );

        //useless, because displayedValue is already a string, but convendo.
        resultDisplayedValues.Add( displayedValue.ToString() );
      }

      return resultDisplayedValues;
    }

    //Should be invert because the conversion is from criterion to the filter expression, so is inverted for what it should have been.
    private string BuildActualValueFilterExpression( DataGridCollectionView distinctValuesCollectionView )
    {
      ColumnBase column = this.ParentColumn;
      IValueConverter displayedValueConverter = column.DisplayedValueConverter;
      object displayedValueConverterParameter = column.DisplayedValueConverterParameter;
      CultureInfo displayedValueConverterCulture = column.GetCulture( column.DisplayedValueConverterCulture );

      string resultExpression = string.Empty;

      // FilterExpressionHelper keeps its state in static members, so that state is reset before
      // each build. Two builds must not overlap.
      FilterExpressionHelper.LastValue = long.MaxValue;
      FilterExpressionHelper.IsConsecutive = false;
      FilterExpressionHelper.GreaterThanAdded = false;

      //Allow the use of < and <= when using consecutive integer values.      
      if( FilterExpressionHelper.GetIsIntValuePathType( m_itemPropertyDataType ) )
      {
        //Loop over all itemProperty distinct values that match the filter criterion defined in the distinct values col. view.
        foreach( object distinctValue in distinctValuesCollectionView.GetSortedFilteredDataItems() )
        {
          //Conver the displayed value back to the actual value.
          long actualValue = System.Convert.ToInt64( displayedValueConverter.ConvertBack(
              distinctValue,
              m_itemPropertyDataType,
              displayedValueConverterParameter,
              displayedValueConverterCulture ) );

          //As a string, add to the serialized expression.
          resultExpression = FilterExpressionHelper.BuildExpressionFromIntValue( resultExpression, actualValue );
        }

        //Add the missing ending to the expression using the < operator, if there's consecutive values found at the end of expression.
        if( FilterExpressionHelper.IsConsecutive )
        {
          // Closes an open run. For example, if the last consecutive value is 5, " AND <6" is
          // appended.
          resultExpression += " AND <" + ( FilterExpressionHelper.LastValue + 1 ).ToString();
        }
      }
      else
      {
        //Loop over all itemProperty distinct values that match the filter criterion defined in the distinct values col. view.
        foreach( object distinctValue in distinctValuesCollectionView.GetSortedFilteredDataItems() )
        {
          //Conver the displayed value back to the actual value.
          object actualValue = displayedValueConverter.ConvertBack( distinctValue, m_itemPropertyDataType, displayedValueConverterParameter, displayedValueConverterCulture );

          //As a string, add to the serialized expression (using 'OR' as a separator).
          resultExpression += ( actualValue != null ) ? actualValue.ToString() + " OR " : string.Empty;
        }

        //remove the last separator added.
        if( !string.IsNullOrWhiteSpace( resultExpression ) )
        {
          resultExpression = resultExpression.Remove( resultExpression.LastIndexOf( " OR" ) );
        }
      }

      return resultExpression;
    }

    private void RefreshCurrent( DataGridContext dataGridContext )
    {
      if( dataGridContext == null )
      {
        dataGridContext = DataGridControl.GetDataGridContext( this );
      }
      if( dataGridContext == null )
        return;

      Row row = this.ParentRow;
      object item = dataGridContext.GetItemFromContainer( row );

      if( ( item == null ) && ( row.TemplatedParent is HeaderFooterItem ) )
      {
        item = ( ( HeaderFooterItem )ParentRow.TemplatedParent ).ContentTemplate;
      }

      if( item != null )
      {
        // -1 is passed for the column index because the column is passed explicitly.
        dataGridContext.SetCurrent( item, row, -1, this.ParentColumn, true, false, false, AutoScrollCurrentItemSourceTriggers.FocusChanged );
      } 
    }

    private void PreventLostFocus()
    {
      this.RefreshCurrent( null );
    }

    private void OnApplyFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      this.UpdateSource();
    }

    private void OnApplyFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      // Applying is only possible while there is unapplied typed text.
      e.CanExecute = this.IsContentDirty;
    }

    private void OnClearFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      // The content is cleared and pushed at once, bypassing the delay timer.
      this.Content = null;
      this.UpdateSource();
    }

    private void OnClearFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      //not waiting for IsContentDirty to false, because one could enter text, wait for the auto that to occur and then click the clear button, but then it's 
      //wouldn't be possible to click the clear button..
      e.CanExecute = this.HasFilter;
      // Marked handled so no outer binding of ClearFilter decides availability for this cell.
      e.Handled = true;
    }

    private static bool AreContentsEquivalent( object content1, object content2 )
    {
      // WPF bug : changing a property to an empty string doesn't update the source,
      // even if UpdateSourceTrigger = PropertyChanged
      string string1 = content1 as string;
      string string2 = content2 as string;

      // A null and an empty string count as equivalent in either order, so switching between them
      // does not mark the cell dirty.
      if( string1 == null )
      {
        if( string2 != null && string.IsNullOrEmpty( string2 ) )
          return true;
      }
      else if( string2 == null && string1 != null )
      {
        return string.IsNullOrEmpty( string1 );
      }
      // END of WPF Bug

      return object.Equals( content1, content2 );
    }

    private void UpdateSource()
    {
      // Skips exactly one update after the "=" removal, then re-arms.
      if( m_preventSourceUpdate == true )
      {
        //Just make sure source update won't occurs after the first time we detect a get a source update 
        //after the call to UpdateSource. I haven't spot any issue until now, but this is a small precaution.
        m_preventSourceUpdate = false;
        return;
      }

      BindingExpression bindingExpression = this.GetBindingExpression( ContentControl.ContentProperty );

      // The dirty state is cleared even when there is no binding, so the apply command turns off.
      this.IsContentDirty = false;

      if( bindingExpression == null )
        return;

      bindingExpression.UpdateSource();

      // Re-evaluate CanExecute for apply filter commmand
      FilterRow filterRow = this.ParentRow as FilterRow;
      if( filterRow != null )
      {
        // Pushing the source changes HasFilter, and the row's commands need re-evaluating.
        filterRow.InvalidateRequerySuggested();
      }

      // Binding validation errors, including those from FilterExpressionValidationRule, become the
      // cell's validation error. A successful update clears it.
      if( bindingExpression.HasError )
      {
        ValidationError validationError = bindingExpression.ValidationError;
        this.SetValidationError( new CellValidationError( null, this, validationError.ErrorContent, validationError.Exception ) );
      }
      else
      {
        this.SetValidationError( null );
      }
    }

    private void RestartUpdateSourceTimer()
    {
      // Without a timer nothing is delayed. Each keystroke or content change restarts the
      // countdown while the cell is dirty.
      if( m_updateSourceTimer == null )
        return;

      m_updateSourceTimer.Stop();

      if( this.IsContentDirty )
      {
        m_updateSourceTimer.Start();
      }
    }

    private void OnUpdateSourceTimerElapsed( object sender, EventArgs e )
    {
      WeakTimer sourceTimerSender = ( WeakTimer )sender;
      // Stopped on each tick, so one edit causes one update.
      sourceTimerSender.Stop();

      this.UpdateSource();
    }

    private void SetupContentBinding()
    {
      // Bindings are only set up on a fully prepared, realized container with a known source view.
      // Otherwise the call does nothing.
      if( ( this.IsContainerPrepared == false )
        || ( this.IsContainerVirtualized == true )
        || ( this.IsContainerPartiallyCleared == true ) )
        return;

      DataGridCollectionViewBase sourceCollectionView = this.SourceCollectionView;

      if( sourceCollectionView == null )
        return;

      // Content changes made while rebinding must not count as user edits.
      this.IsSettingUpContentBindingOrCellEditorContext = true;
      try
      {
        ColumnBase parentColumn = this.ParentColumn;
        //note that if the ParentColumn is null, then ItemProperty is set to null. That ensures that
        //the ContentBinding is updated accordingly (cleared) and the ClearValue of ContentTemplate is also called.

        this.ItemProperty = ( parentColumn != null )
          ? ItemsSourceHelper.GetItemPropertyFromProperty( sourceCollectionView.ItemProperties, parentColumn.FieldName )
          : null;

        this.UpdateContentBinding();

        //Update the ApplyFilterDelay (it's really hard to track Row's property change)
        FilterRow filterRow = this.ParentRow as FilterRow;
        if( filterRow != null )
        {
          // The delay is re-read from the row on every setup, because changes to the row's
          // property are not tracked.
          this.UpdateApplyFilterDelay( filterRow.ApplyFilterDelay );
        }
      }
      finally
      {
        this.IsSettingUpContentBindingOrCellEditorContext = false;
      }
    }

    private void UpdateContentBinding()
    {
      // The mode flags and distinct values are reset on every rebind, so a mode from the previous
      // column or template never lingers.
      m_displayedValueConverterDistinctValues = null;
      this.IsUsingFilterExpression = false;
      this.IsUsingFilterExpressionWithConverter = false;

      if( this.ItemProperty != null )
      {
        DataTemplate targetEditorTemplate = this.FilterEditorTemplate;
        if( targetEditorTemplate != null )
        {
          this.UpdateContentBindingWithTargetEditorTemplate( targetEditorTemplate );
        }
        else
        {
          this.UpdateContentBindingWithDefaultEditorTemplate();
        }
      }
      else
      {
        this.ClearHasFilter();

        // With no item property, the content binding and the template are removed, leaving the
        // cell empty.
        if( BindingOperations.IsDataBound( this, FilterCell.ContentProperty ) )
        {
          BindingOperations.ClearBinding( this, FilterCell.ContentProperty );
        }

        this.ClearValue( FilterCell.ContentTemplateProperty );
      }
    }

    private void UpdateContentBindingWithTargetEditorTemplate( DataTemplate editorTemplate )
    {
      DataGridItemPropertyBase itemProperty = this.ItemProperty;

      // The custom template replaces any default editor template.
      this.ContentTemplate = editorTemplate;

      if( itemProperty.FilterCriterion == null )
      {
        this.ClearHasFilter();
      }
      else
      {
        this.SetHasFilter( true );
      }

      // By default a custom template binds straight to the criterion and pushes it when focus is
      // lost.
      Binding newBinding = new Binding()
      {
        Source = itemProperty,
        Path = new PropertyPath( "FilterCriterion" ),
        Mode = BindingMode.TwoWay,
        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
      };

      Column column = this.ParentColumn as Column;
      ForeignKeyConfiguration fkConfig = column?.ForeignKeyConfiguration;

      // A foreign-key column converts between the editor's value and a criterion. It uses the
      // combo converter, the configuration's own converter, or a text converter that needs the
      // value type.
      if( fkConfig != null )
      {
        if( fkConfig.UseDefaultFilterCriterion == true )
        {
          //converter for default templates only
          newBinding.Converter = new FilterCriterionComboBoxToForeignKeyConverter();
        }
        else
        {
          if( fkConfig.ForeignKeyValueConverter != null )
          {
            newBinding.Converter = fkConfig.ForeignKeyValueConverter;
            newBinding.ConverterParameter = fkConfig.ForeignKeyValueConverterParameter;
            newBinding.ConverterCulture = fkConfig.ForeignKeyValueConverterCulture;
          }
          else
          {
            //converter for default templates only
            fkConfig.ValuePathDataType = m_itemPropertyDataType;

            newBinding.Converter = new FilterCriterionTextBoxToForeignKeyConverter();
            newBinding.ConverterParameter = fkConfig;
          }
        }
      }
      else if( column != null && ( column.DisplayedValueConverter != null ) )
      {
        //Use a bindable expression instead of the actual criterion because the DVC's
        //path could differ from the itemProperty path. This will create a meeting point between the two 
        //so that the conversion back into criterion always returns the desired object, or null.

        newBinding.Source = this;
        newBinding.Path = new PropertyPath( FilterCell.FilterExpressionProperty );

        newBinding.ValidationRules.Add( new FilterExpressionValidationRule( m_itemPropertyDataType, this ) );

        m_displayedValueConverterDistinctValues = column.FilteringDistinctValues;

        this.IsUsingFilterExpressionWithConverter = true;

        // Fills the initial text from any existing criterion before the binding is attached.
        this.UpdateFilterExpressionFromConverter();
      }      

      BindingOperations.SetBinding( this, ContentProperty, newBinding );
    }

    private void UpdateContentBindingWithDefaultEditorTemplate()
    {
      DataGridItemPropertyBase itemProperty = this.ItemProperty;

      //fix for support FK in filtering when using DataGridCollectionView
      Column column = this.ParentColumn as Column;
      ForeignKeyConfiguration fkConfig = column?.ForeignKeyConfiguration;

      if( itemProperty.FilterCriterion == null )
      {
        this.ClearHasFilter();
      }
      else
      {
        this.SetHasFilter( true );
      }

      BindingBase contentBinding;

      if( fkConfig != null )
      {
        // Explicit trigger: foreign-key editors update the criterion only through UpdateSource,
        // that is through the apply command, the timer or focus loss.
        contentBinding = new Binding( "FilterCriterion" )
        {
          Source = itemProperty,
          Mode = BindingMode.TwoWay,
          UpdateSourceTrigger = UpdateSourceTrigger.Explicit
        };

        if( fkConfig.UseDefaultFilterCriterion == true )
        {
          this.ContentTemplate = DefaultCellEditorSelector.FilterCriterionForeignKeyComboBoxTemplate;

          ( contentBinding as Binding ).Converter = new FilterCriterionComboBoxToForeignKeyConverter();
        }
        else
        {
          this.ContentTemplate = DefaultCellEditorSelector.FilterCriterionForeignKeyTextBoxTemplate;

          if( fkConfig.ForeignKeyValueConverter != null )
          {
            ( contentBinding as Binding ).Converter = fkConfig.ForeignKeyValueConverter;
            ( contentBinding as Binding ).ConverterParameter = fkConfig.ForeignKeyValueConverterParameter;
            ( contentBinding as Binding ).ConverterCulture = fkConfig.ForeignKeyValueConverterCulture;
          }
          else
          {
            fkConfig.ValuePathDataType = m_itemPropertyDataType;

            ( contentBinding as Binding ).Converter = new FilterCriterionTextBoxToForeignKeyConverter();
            ( contentBinding as Binding ).ConverterParameter = fkConfig;
          }
        }
      }
      else
      {
        // Booleans use a check box bound through a nullable-bool converter, so the unset state
        // means no filter.
        if( m_itemPropertyDataType == typeof( bool ) )
        {
          this.ContentTemplate = DefaultCellEditorSelector.FilterCriterionCheckBoxTemplate;

          contentBinding = new Binding( "FilterCriterion" )
          {
            Source = itemProperty,
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
            Converter = new FilterCriterionToNullableBoolConverter()
          };
        }
        else if( FilterCell.CanBeParsed( m_itemPropertyDataType ) )
        {
          this.ContentTemplate = DefaultCellEditorSelector.FilterCriterionTextBoxTemplate;

          contentBinding = new Binding()
          {
            Path = new PropertyPath( FilterCell.FilterExpressionProperty ),
            Source = this,
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
          };

          ( contentBinding as Binding ).ValidationRules.Add( new FilterExpressionValidationRule( m_itemPropertyDataType, this ) );

          //Verify if the column has a DVC, since it will be used to generate the text in the FilterCell and it may not
          //follow the grammar of the actual expression. 
          if( column != null && ( column.DisplayedValueConverter != null ) )
          {
            m_displayedValueConverterDistinctValues = column.FilteringDistinctValues;

            this.IsUsingFilterExpressionWithConverter = true;
            this.UpdateFilterExpressionFromConverter();
          }
          else
          {
            this.IsUsingFilterExpression = true;
            this.UpdateFilterExpressionFromCriterion();
          }
        }
        else
        {
          //FilterEditorTemplateHelper grossly throws Exceptions here, so let's just not support these types
          this.ClearValue( FilterCell.ContentTemplateProperty );

          contentBinding = new Binding( "FilterCriterion" )
          {
            Source = itemProperty,
            Mode = BindingMode.OneWay
          };
        }
      }

      BindingOperations.SetBinding( this, ContentProperty, contentBinding );
    }

    /// <summary>
    /// Determine if a filterCell's content can be converter to or from a string to a target data type.
    /// </summary>
    /// <param name="dataType"></param>
    /// <returns></returns>
    private static bool CanBeParsed( Type dataType )
    {
      // Besides the listed primitive types, any type whose TypeConverter reads strings counts as
      // parseable.
      return ( typeof( string ).IsAssignableFrom( dataType )
      || ( dataType == typeof( char ) )
      || ( dataType == typeof( DateTime ) )
      || ( dataType == typeof( byte ) )
      || ( dataType == typeof( short ) )
      || ( dataType == typeof( int ) )
      || ( dataType == typeof( long ) )
      || ( dataType == typeof( float ) )
      || ( dataType == typeof( double ) )
      || ( dataType == typeof( decimal ) )
      || ( dataType == typeof( sbyte ) )
      || ( dataType == typeof( ushort ) )
      || ( dataType == typeof( uint ) )
      || ( dataType == typeof( ulong ) )
      || ( TypeDescriptor.GetConverter( dataType ).CanConvertFrom( typeof( string ) ) ) );
    }

    protected override bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      bool isEventHandled = true;

      if( managerType == typeof( ForeignKeyConfigNotifyCollectionChangedEventManager ) )
      {
        //force an update of the FilterExpression
        this.UpdateSource();
      }
      else if( managerType == typeof( FilteringDistinctValuesNotifyCollectionChangedEventManager ) )
      {
        //Force an update of the FilterEditors, since it's based on Filtering distinct values
        string expression = this.FilterExpression;
        // This sequence relies on OnFilterExpressionChanged running twice. The first pass clears
        // the criterion and the second re-parses the text.
        this.FilterExpression = string.Empty;
        this.FilterExpression = expression;
      }
      else if( managerType == typeof( CollectionChangedEventManager ) )
      {
        if( sender is DataGridItemPropertyCollection itemProperties )
        {
          ColumnBase parentColumn = this.ParentColumn;
          DataGridItemPropertyBase currentItemProperty = this.ItemProperty;

          DataGridItemPropertyBase newItemProperty = ( parentColumn != null )
            ? ItemsSourceHelper.GetItemPropertyFromProperty( itemProperties, parentColumn.FieldName )
            : null;

          // Rebinds only when the column's item property instance was replaced or removed.
          if( !ReferenceEquals( currentItemProperty, newItemProperty ) )
          {
            this.SetupContentBinding();
          }
        }
      }
      else
      {
        isEventHandled = false;
      }

      // The event counts as handled if either the base class or this class handled it.
      return ( base.OnReceiveWeakEvent( managerType, sender, e ) || isEventHandled );
    }

    #region Private Fields

    private DataGridCollectionViewBase m_sourceCollectionView;
    private DataGridItemPropertyBase m_itemProperty;
    private Type m_itemPropertyDataType;
    private BitVector32 m_flags;
    private WeakTimer m_updateSourceTimer;
    private bool m_preventSourceUpdate;
    private FilterCriterion m_validationRuleFilterCriterion;
    private IEnumerable m_displayedValueConverterDistinctValues;

    #endregion

    #region Private Flags Enum

    /// <summary>
    /// The values are single-bit masks used as BitVector32 indexers, so each one must be a distinct
    /// power of two.
    /// </summary>
    [Flags]
    private enum FilterCellFlags
    {
      IsContentDirty = 0x00000001,
      IsSettingUpContentBindingOrCellEditorContext = 0x00000002,
      IsClearingCellEditorContext = 0x00000004,
      IsUsingFilterExpression = 0x00000008,
      IsUsingFilterExpressionWithConverter = 0x00000010,
      IsUpdatingFromExpression = 0x00000020,
      IsUpdatingFromCriterion = 0x00000040
    }

    #endregion
  }
}
