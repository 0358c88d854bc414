/*
 * Tracks the filtering state of one grid column and exposes it as dependency properties that
 * filter UI can bind to. Setting DataGridContext and Column drives everything else: the context
 * yields the collection view, the view plus the column's field name yields the item property, and
 * the item property yields its filter criterion and the view's list of distinct auto-filter
 * values. Each derived value is recomputed in the change callbacks of the values it depends on,
 * and the enabled and has-value flags all feed into HasFilter. Weak event subscriptions on the
 * column, context, columns collection, view, item property and value list keep these values
 * current, and every dependency property change is also raised as PropertyChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// Listens through weak event managers, so the observed column, context, view and item property
  /// never hold a strong reference to this object; every subscription added in a change callback is
  /// removed for the old value in the same callback.
  /// </summary>
  public class ColumnFilterContext : DependencyObject, INotifyPropertyChanged, IWeakEventListener
  {
    #region HasFilter Read-Only Dependency Property

    /// <summary>
    /// Read-only flag that is true when either kind of filtering is both enabled and actually in
    /// use; only UpdateHasFilter writes it, through the private key.
    /// </summary>
    private static readonly DependencyPropertyKey HasFilterPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "HasFilter",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata( false, new PropertyChangedCallback( OnHasFilterChanged ) ) );

    public static readonly DependencyProperty HasFilterProperty = HasFilterPropertyKey.DependencyProperty;

    public bool HasFilter
    {
      get
      {
        return ( bool )GetValue( HasFilterProperty );
      }
    }

    /// <summary>
    /// Empty hook that derived classes can override to react when the combined filter state flips.
    /// </summary>
    protected virtual void OnHasFilterChanged( bool oldValue, bool newValue )
    {
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this reads as (auto enabled and has values) or
    /// (advanced enabled and has criterion). For example, auto filtering disabled but an advanced
    /// criterion set with advanced filtering enabled gives true.
    /// </summary>
    protected virtual bool CalculateHasFilter()
    {
      return ( this.IsAutoFilteringEnabled && this.HasAutoFilterValues || ( this.IsAdvancedFilteringEnabled && this.HasFilterCriterion ) );
    }

    private static void OnHasFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnHasFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    /// <summary>
    /// Called from the change callbacks of the four inputs of CalculateHasFilter, so HasFilter is
    /// refreshed whenever any of them changes.
    /// </summary>
    private void UpdateHasFilter()
    {
      this.SetValue( HasFilterPropertyKey, this.CalculateHasFilter() );
    }

    #endregion HasFilter Read-Only Dependency Property

    #region HasAutoFilterValues Read-Only Dependency Property

    /// <summary>
    /// True only when AutoFilterValues is a non-null list with at least one entry; recomputed when
    /// the list is replaced and when it raises a collection change.
    /// </summary>
    private static readonly DependencyPropertyKey HasAutoFilterValuesPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "HasAutoFilterValues",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata( false, new PropertyChangedCallback( OnHasAutoFilterValuesChanged ) ) );

    public static readonly DependencyProperty HasAutoFilterValuesProperty = HasAutoFilterValuesPropertyKey.DependencyProperty;

    public bool HasAutoFilterValues
    {
      get
      {
        return ( bool )GetValue( HasAutoFilterValuesProperty );
      }
    }

    /// <summary>
    /// A change here can flip HasFilter, so the combined flag is recomputed.
    /// </summary>
    protected virtual void OnHasAutoFilterValuesChanged( bool oldValue, bool newValue )
    {
      this.UpdateHasFilter();
    }

    private static void OnHasAutoFilterValuesChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnHasAutoFilterValuesChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateHasAutoFilterValues()
    {
      this.SetValue( HasAutoFilterValuesPropertyKey, this.CalculateHasAutoFilterValues() );
    }

    /// <summary>
    /// A null list and an empty list both give false; a list holding one selected value gives true.
    /// </summary>
    private bool CalculateHasAutoFilterValues()
    {
      var autoFilterValues = this.AutoFilterValues;
      return ( autoFilterValues != null && autoFilterValues.Count > 0 );
    }

    #endregion HasAutoFilterValues Read-Only Dependency Property

    #region HasFilterCriterion Read-Only Dependency Property

    /// <summary>
    /// True when there is both a resolved item property and a non-null criterion; recomputed only
    /// when FilterCriterion changes, which also happens when ItemProperty changes because
    /// UpdateFilterCriterion runs then.
    /// </summary>
    private static readonly DependencyPropertyKey HasFilterCriterionPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "HasFilterCriterion",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata( false, new PropertyChangedCallback( OnHasFilterCriterionChanged ) ) );

    public static readonly DependencyProperty HasFilterCriterionProperty = HasFilterCriterionPropertyKey.DependencyProperty;

    public bool HasFilterCriterion
    {
      get
      {
        return ( bool )GetValue( HasFilterCriterionProperty );
      }
    }

    protected virtual void OnHasFilterCriterionChanged( bool oldValue, bool newValue )
    {
      this.UpdateHasFilter();
    }

    private static void OnHasFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnHasFilterCriterionChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateHasFilterCriterion()
    {
      this.SetValue( HasFilterCriterionPropertyKey, this.CalculateHasFilterCriterion() );
    }

    private bool CalculateHasFilterCriterion()
    {
      return ( this.ItemProperty != null && this.FilterCriterion != null );
    }

    #endregion HasFilterCriterion Read-Only Dependency Property

    #region AllowAutoFilter Dependency Property

    /// <summary>
    /// Local switch for auto filtering, defaulting to true; it is only one of the four conditions
    /// checked in CalculateCanAutoFilter.
    /// </summary>
    public static readonly DependencyProperty AllowAutoFilterProperty =
      DependencyProperty.Register(
        "AllowAutoFilter",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new UIPropertyMetadata( true, new PropertyChangedCallback( OnAllowAutoFilterChanged ) ) );

    public bool AllowAutoFilter
    {
      get
      {
        return ( bool )GetValue( ColumnFilterContext.AllowAutoFilterProperty );
      }
      set
      {
        SetValue( ColumnFilterContext.AllowAutoFilterProperty, value );
      }
    }

    /// <summary>
    /// Only the enabled flag depends on this switch, so that is all that needs to be recomputed.
    /// </summary>
    protected virtual void OnAllowAutoFilterChanged( bool oldValue, bool newValue )
    {
      this.UpdateIsAutoFilteringEnabled();
    }

    private static void OnAllowAutoFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnAllowAutoFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    #endregion AllowAutoFilter Dependency Property

    #region AllowAdvancedFilter Dependency Property

    /// <summary>
    /// Local switch for advanced filtering, defaulting to true; it is one of the four conditions
    /// checked in CalculateCanAdvancedFilter.
    /// </summary>
    public static readonly DependencyProperty AllowAdvancedFilterProperty =
      DependencyProperty.Register(
        "AllowAdvancedFilter",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new UIPropertyMetadata( true, new PropertyChangedCallback( OnAllowAdvancedFilterChanged ) ) );

    public bool AllowAdvancedFilter
    {
      get
      {
        return ( bool )GetValue( ColumnFilterContext.AllowAdvancedFilterProperty );
      }
      set
      {
        SetValue( ColumnFilterContext.AllowAdvancedFilterProperty, value );
      }
    }

    protected virtual void OnAllowAdvancedFilterChanged( bool oldValue, bool newValue )
    {
      this.UpdateIsAdvancedFilteringEnabled();
    }

    private static void OnAllowAdvancedFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnAllowAdvancedFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    #endregion AllowAdvancedFilter Dependency Property

    #region IsAutoFilteringEnabled Read-Only Dependency Property

    /// <summary>
    /// Read-only result of CalculateCanAutoFilter, refreshed when AllowAutoFilter, Column,
    /// CollectionView or AutoFilterValues changes, and when the column or view reports a relevant
    /// property change.
    /// </summary>
    private static readonly DependencyPropertyKey IsAutoFilteringEnabledPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "IsAutoFilteringEnabled",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata( false, new PropertyChangedCallback( OnIsAutoFilteringEnabledChanged ) ) );

    public static readonly DependencyProperty IsAutoFilteringEnabledProperty = IsAutoFilteringEnabledPropertyKey.DependencyProperty;

    public bool IsAutoFilteringEnabled
    {
      get
      {
        return ( bool )GetValue( IsAutoFilteringEnabledProperty );
      }
    }

    protected virtual void OnIsAutoFilteringEnabledChanged( bool oldValue, bool newValue )
    {
      this.UpdateHasFilter();
    }

    /// <summary>
    /// Every condition must hold: the local switch, a view whose AutoFilterMode is not None, a
    /// column that allows auto filtering, and a non-null AutoFilterValues list. An empty list still
    /// passes here; emptiness is handled by HasAutoFilterValues instead.
    /// </summary>
    protected virtual bool CalculateCanAutoFilter()
    {
      if( !this.AllowAutoFilter )
        return false;

      var collectionView = this.CollectionView;

      if( ( collectionView == null ) || ( collectionView.AutoFilterMode == AutoFilterMode.None ) )
        return false;

      var column = this.Column;

      if( ( column == null ) || ( !column.AllowAutoFilter ) )
        return false;

      if( this.AutoFilterValues == null )
        return false;

      return true;
    }

    private static void OnIsAutoFilteringEnabledChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnIsAutoFilteringEnabledChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateIsAutoFilteringEnabled()
    {
      this.SetValue( IsAutoFilteringEnabledPropertyKey, this.CalculateCanAutoFilter() );
    }

    #endregion IsAutoFilteringEnabled Read-Only Dependency Property

    #region IsAdvancedFilteringEnabled Read-Only Dependency Property

    /// <summary>
    /// Read-only result of CalculateCanAdvancedFilter, refreshed when AllowAdvancedFilter, Column,
    /// CollectionView or ItemProperty changes, and when the column or view reports a relevant
    /// property change.
    /// </summary>
    private static readonly DependencyPropertyKey IsAdvancedFilteringEnabledPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "IsAdvancedFilteringEnabled",
        typeof( bool ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata( false, new PropertyChangedCallback( OnIsAdvancedFilteringEnabledChanged ) ) );

    public static readonly DependencyProperty IsAdvancedFilteringEnabledProperty = IsAdvancedFilteringEnabledPropertyKey.DependencyProperty;

    public bool IsAdvancedFilteringEnabled
    {
      get
      {
        return ( bool )GetValue( IsAdvancedFilteringEnabledProperty );
      }
    }

    protected virtual void OnIsAdvancedFilteringEnabledChanged( bool oldValue, bool newValue )
    {
      this.UpdateHasFilter();
    }

    /// <summary>
    /// Mirrors CalculateCanAutoFilter, but checks the view's FilterCriteriaMode and requires a
    /// resolved ItemProperty rather than a value list, since the criterion is stored on the item
    /// property.
    /// </summary>
    protected virtual bool CalculateCanAdvancedFilter()
    {
      if( !this.AllowAdvancedFilter )
        return false;

      var collectionView = this.CollectionView;

      if( ( collectionView == null ) || ( collectionView.FilterCriteriaMode == FilterCriteriaMode.None ) )
        return false;

      var column = this.Column;

      if( ( column == null ) || ( !column.AllowAdvancedFilter ) )
        return false;

      if( this.ItemProperty == null )
        return false;

      return true;
    }

    private static void OnIsAdvancedFilteringEnabledChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnIsAdvancedFilteringEnabledChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateIsAdvancedFilteringEnabled()
    {
      this.SetValue( IsAdvancedFilteringEnabledPropertyKey, this.CalculateCanAdvancedFilter() );
    }

    #endregion IsAdvancedFilteringEnabled Read-Only Dependency Property

    #region Column Dependency Property

    /// <summary>
    /// The column being filtered. Coercion keeps the base value, so a column dropped to null
    /// because it is not in the grid's columns comes back when CoerceValue is rerun after it is
    /// added.
    /// </summary>
    public static readonly DependencyProperty ColumnProperty =
        DependencyProperty.Register(
            "Column",
            typeof( ColumnBase ),
            typeof( ColumnFilterContext ),
            new PropertyMetadata( null,
                new PropertyChangedCallback( OnColumnChanged ),
                new CoerceValueCallback( CoerceColumn ) ) );

    public ColumnBase Column
    {
      get
      {
        return ( ColumnBase )GetValue( ColumnFilterContext.ColumnProperty );
      }
      set
      {
        SetValue( ColumnFilterContext.ColumnProperty, value );
      }
    }

    /// <summary>
    /// Moves the property-change subscription from the old column to the new one, then recomputes
    /// everything that depends on the column. The item property is resolved before the values are
    /// looked up because UpdateAutoFilterValues reads this.ItemProperty; the explicit value update
    /// is still needed when the resolved item property is unchanged and so raises no callback of
    /// its own.
    /// </summary>
    protected virtual void OnColumnChanged( ColumnBase oldValue, ColumnBase newValue )
    {
      if( oldValue != null )
      {
        PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      this.UpdateIsAutoFilteringEnabled();
      this.UpdateIsAdvancedFilteringEnabled();
      this.UpdateItemProperty( this.CollectionView, newValue );
      this.UpdateAutoFilterValues( this.CollectionView, this.ItemProperty, newValue );
    }

    private static void OnColumnChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnColumnChanged( ( ColumnBase )e.OldValue, ( ColumnBase )e.NewValue );
    }

    /// <summary>
    /// A null column or a non-column value passes through unchanged. Any other column is kept only
    /// if a DataGridContext is set and its Columns collection contains it; otherwise the effective
    /// value becomes null. For example, removing the column from the grid makes the Columns
    /// collection-change handler rerun this, Column becomes null, and the dependent values are
    /// cleared.
    /// </summary>
    private static object CoerceColumn( DependencyObject sender, object baseValue )
    {
      var columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return baseValue;

      var column = baseValue as ColumnBase;
      if( column == null )
        return baseValue;

      var dataGridContext = columnFilterContext.DataGridContext;
      if( dataGridContext == null )
        return null;

      var columns = dataGridContext.Columns;
      if( ( columns == null ) || ( !columns.Contains( column ) ) )
        return null;

      return baseValue;
    }

    #endregion Column Dependency Property

    #region DataGridContext Dependency Property

    /// <summary>
    /// The grid context this filter belongs to; it supplies the columns used to validate Column,
    /// the collection view, and the advanced filter mode.
    /// </summary>
    public static readonly DependencyProperty DataGridContextProperty =
        DependencyProperty.Register(
            "DataGridContext",
            typeof( DataGridContext ),
            typeof( ColumnFilterContext ),
            new PropertyMetadata( null, new PropertyChangedCallback( OnDataGridContextChanged ) ) );

    public DataGridContext DataGridContext
    {
      get
      {
        return ( DataGridContext )GetValue( ColumnFilterContext.DataGridContextProperty );
      }
      set
      {
        SetValue( ColumnFilterContext.DataGridContextProperty, value );
      }
    }

    /// <summary>
    /// Three weak subscriptions follow the context: its Columns collection, so Column can be
    /// revalidated; its DataGridControl's items-source change, so the view can be refetched; and
    /// its own property changes, for the advanced filter mode. Column is coerced first so it is
    /// validated against the new context's columns before the view, and from it the item property,
    /// is resolved.
    /// </summary>
    protected virtual void OnDataGridContextChanged( DataGridContext oldValue, DataGridContext newValue )
    {
      if( oldValue != null )
      {
        CollectionChangedEventManager.RemoveListener( oldValue.Columns, this );
        ItemsSourceChangeCompletedEventManager.RemoveListener( oldValue.DataGridControl, this );
        PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        CollectionChangedEventManager.AddListener( newValue.Columns, this );
        ItemsSourceChangeCompletedEventManager.AddListener( newValue.DataGridControl, this );
        PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      this.CoerceValue( ColumnProperty );
      this.UpdateCollectionView( newValue );
      this.UpdateAdvancedFilterMode();
    }

    private static void OnDataGridContextChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnDataGridContextChanged( ( DataGridContext )e.OldValue, ( DataGridContext )e.NewValue );
    }

    #endregion DataGridContext Dependency Property

    #region ItemProperty Read-Only Dependency Property

    /// <summary>
    /// The view's item property matching the column's field name, or null when the view, column or
    /// field name is missing or no match is found.
    /// </summary>
    private static readonly DependencyPropertyKey ItemPropertyPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "ItemProperty",
        typeof( DataGridItemPropertyBase ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata( null, new PropertyChangedCallback( OnItemPropertyChanged ) ) );

    public static readonly DependencyProperty ItemPropertyProperty = ItemPropertyPropertyKey.DependencyProperty;

    public DataGridItemPropertyBase ItemProperty
    {
      get
      {
        return ( DataGridItemPropertyBase)GetValue( ItemPropertyProperty );
      }
      private set
      {
        SetValue( ItemPropertyPropertyKey, value );
      }
    }

    /// <summary>
    /// The new item property is watched for FilterCriterion and CalculateDistinctValues changes.
    /// The criterion is pulled from it, so a null item property clears FilterCriterion, and the
    /// auto-filter value list is looked up again because it depends on CalculateDistinctValues.
    /// </summary>
    protected virtual void OnItemPropertyChanged( DataGridItemPropertyBase oldValue, DataGridItemPropertyBase newValue )
    {
      if( oldValue != null )
      {
        PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      this.UpdateIsAdvancedFilteringEnabled();
      this.UpdateFilterCriterion( newValue );
      this.UpdateAutoFilterValues( this.CollectionView, newValue, this.Column );
    }

    private static void OnItemPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnItemPropertyChanged( ( DataGridItemPropertyBase )e.OldValue, ( DataGridItemPropertyBase )e.NewValue );
    }

    #endregion ItemProperty Read-Only Dependency Property

    #region FilterCriterion Dependency Property

    /// <summary>
    /// Binds two-way by default, so a bound editor that sets a criterion pushes it through this
    /// property into the item property.
    /// </summary>
    public static readonly DependencyProperty FilterCriterionProperty =
      DependencyProperty.Register(
        "FilterCriterion",
        typeof( FilterCriterion ),
        typeof( ColumnFilterContext ),
        new FrameworkPropertyMetadata( null,
          FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
          new PropertyChangedCallback( ColumnFilterContext.OnFilterCriterionChanged ) ) );

    public FilterCriterion FilterCriterion
    {
      get
      {
        return ( FilterCriterion )GetValue( ColumnFilterContext.FilterCriterionProperty );
      }
      set
      {
        SetValue( ColumnFilterContext.FilterCriterionProperty, value );
      }
    }

    /// <summary>
    /// Writes the new criterion onto the item property. When that item property then reports a
    /// FilterCriterion change, UpdateFilterCriterion sets the same object back, which the
    /// dependency property system treats as no change, so the round trip stops there.
    /// </summary>
    protected virtual void OnFilterCriterionChanged( FilterCriterion oldValue, FilterCriterion newValue )
    {
      var itemProperty = this.ItemProperty;

      if( itemProperty != null )
      {
        itemProperty.FilterCriterion = newValue;
      }

      this.UpdateHasFilterCriterion();
    }

    private static void OnFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnFilterCriterionChanged( ( FilterCriterion )e.OldValue, ( FilterCriterion )e.NewValue );
    }

    #endregion FilterCriterion Dependency Property

    #region CollectionView Read-Only Dependency Property

    /// <summary>
    /// The grid's data view, taken from the context's Items either directly or through its
    /// SourceCollection; it is refetched when the context changes or when the items source change
    /// completes.
    /// </summary>
    private static readonly DependencyPropertyKey CollectionViewPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "CollectionView",
        typeof( DataGridCollectionViewBase ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata( null, new PropertyChangedCallback( OnCollectionViewChanged ) ) );

    public static readonly DependencyProperty CollectionViewProperty = CollectionViewPropertyKey.DependencyProperty;

    public DataGridCollectionViewBase CollectionView
    {
      get
      {
        return ( DataGridCollectionViewBase )GetValue( CollectionViewProperty );
      }
      private set
      {
        SetValue( CollectionViewPropertyKey, value );
      }
    }

    /// <summary>
    /// The view supplies the filter modes, the item properties and the auto-filter dictionary, so
    /// every value derived from it is recomputed. As with OnColumnChanged, the value lookup runs
    /// explicitly in case the item property resolves to the same object.
    /// </summary>
    protected virtual void OnCollectionViewChanged( DataGridCollectionViewBase oldValue, DataGridCollectionViewBase newValue )
    {
      if( oldValue != null )
      {
        PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      this.UpdateIsAutoFilteringEnabled();
      this.UpdateIsAdvancedFilteringEnabled();
      this.UpdateItemProperty( newValue, this.Column );
      this.UpdateAutoFilterValues( newValue, this.ItemProperty, this.Column );
    }

    private static void OnCollectionViewChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnCollectionViewChanged( ( DataGridCollectionViewBase )e.OldValue, ( DataGridCollectionViewBase )e.NewValue );
    }

    #endregion CollectionView Read-Only Dependency Property

    #region AutoFilterValues Read-Only Dependency Property

    /// <summary>
    /// The view's list of distinct values for this column's field, or null. When the list supports
    /// collection-change notification, it is watched so HasAutoFilterValues follows its count.
    /// </summary>
    private static readonly DependencyPropertyKey AutoFilterValuesPropertyKey =
      DependencyProperty.RegisterReadOnly(
        "AutoFilterValues",
        typeof( IList ),
        typeof( ColumnFilterContext ),
        new PropertyMetadata( null, new PropertyChangedCallback( OnAutoFilterValuesChanged ) ) );

    public static readonly DependencyProperty AutoFilterValuesProperty = AutoFilterValuesPropertyKey.DependencyProperty;

    public IList AutoFilterValues
    {
      get
      {
        return ( IList )GetValue( AutoFilterValuesProperty );
      }
      private set
      {
        SetValue( AutoFilterValuesPropertyKey, value );
      }
    }

    /// <summary>
    /// The list's presence drives IsAutoFilteringEnabled and its count drives HasAutoFilterValues,
    /// so both are refreshed after the subscription moves to the new list.
    /// </summary>
    protected virtual void OnAutoFilterValuesChanged( IList oldValue, IList newValue )
    {
      var oldCollectionChanged = oldValue as INotifyCollectionChanged;
      if( oldCollectionChanged != null )
      {
        CollectionChangedEventManager.RemoveListener( oldCollectionChanged, this );
      }

      var newCollectionChanged = newValue as INotifyCollectionChanged;
      if( newCollectionChanged != null )
      {
        CollectionChangedEventManager.AddListener( newCollectionChanged, this );
      }

      this.UpdateIsAutoFilteringEnabled();
      this.UpdateHasAutoFilterValues();
    }

    private static void OnAutoFilterValuesChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ColumnFilterContext columnFilterContext = sender as ColumnFilterContext;

      if( columnFilterContext == null )
        return;

      columnFilterContext.OnAutoFilterValuesChanged( ( IList)e.OldValue, ( IList )e.NewValue );
    }

    #endregion AutoFilterValues Read-Only Dependency Property

    #region AdvancedFilterMode Dependency Property
    /// <summary>
    /// Internal read-only copy of the advanced filter mode that the view reports for the current
    /// context; it falls back to None when there is no context.
    /// </summary>
    private static readonly DependencyPropertyKey AdvancedFilterModePropertyKey =
        DependencyProperty.RegisterReadOnly(
            "AdvancedFilterMode",
            typeof(AdvancedFilterMode),
            typeof(ColumnFilterControlToggleButton),
            new PropertyMetadata(AdvancedFilterMode.None));

    static internal readonly DependencyProperty AdvancedFilterModeProperty = AdvancedFilterModePropertyKey.DependencyProperty;

    internal AdvancedFilterMode AdvancedFilterMode
    {
      get
      {
        return ( AdvancedFilterMode )GetValue(AdvancedFilterModeProperty );
      }
      private set
      {
        SetValue(AdvancedFilterModePropertyKey, value );
      }
    }
    #endregion AdvancedFilterMode Dependency Property

    #region Protected Methods

    /// <summary>
    /// Every dependency property change, including changes to the read-only ones, is re-raised as
    /// an INotifyPropertyChanged notification under the property's registered name, after the base
    /// handling has run.
    /// </summary>
    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );
      this.OnPropertyChanged( e.Property.Name );
    }

    #endregion Protected Methods

    #region Private Methods

    /// <summary>
    /// Returns the view when Items is one, otherwise the Items' SourceCollection if that is one,
    /// and null when there is no context, no Items, or neither is a DataGridCollectionViewBase.
    /// </summary>
    private static DataGridCollectionViewBase GetCollectionView( DataGridContext dataGridContext )
    {
      var items = dataGridContext?.Items;

      if( items == null )
        return null;

      var dataGridCollectionView = items as DataGridCollectionViewBase;

      if( dataGridCollectionView == null )
      {
        dataGridCollectionView = items.SourceCollection as DataGridCollectionViewBase;
      }

      return dataGridCollectionView;
    }

    private void UpdateCollectionView( DataGridContext dataGridContext )
    {
      this.CollectionView = GetCollectionView( dataGridContext );
    }

    /// <summary>
    /// Without a view or a non-empty field name the lookup is skipped and ItemProperty becomes
    /// null. Setting it raises OnItemPropertyChanged only when the result differs from the current
    /// value.
    /// </summary>
    private void UpdateItemProperty( DataGridCollectionViewBase collectionView, ColumnBase column )
    {
      var fieldName = column?.FieldName;

      var itemProperties = ( collectionView != null ) && ( !string.IsNullOrEmpty( fieldName ) ) ? collectionView.ItemProperties : null;

      var itemProperty = itemProperties != null ? ItemsSourceHelper.GetItemPropertyFromProperty( itemProperties, fieldName ) : null;
      this.ItemProperty = itemProperty;
    }

    private void UpdateFilterCriterion( DataGridItemPropertyBase itemProperty )
    {
      this.FilterCriterion = itemProperty?.FilterCriterion;
    }

    /// <summary>
    /// Only item properties with CalculateDistinctValues on get a list: the field name is looked up
    /// in the view's dictionary. A missing view, column, field name or dictionary entry, or
    /// distinct values being turned off, sets AutoFilterValues to null, which also disables auto
    /// filtering.
    /// </summary>
    private void UpdateAutoFilterValues( DataGridCollectionViewBase collectionView, DataGridItemPropertyBase itemProperty, ColumnBase column )
    {
      string fieldName = column?.FieldName;

      IDictionary<string, IList> autoFilterValues = collectionView?.AutoFilterValues;

      if( ( autoFilterValues != null ) && ( fieldName != null ) && this.CanCalculateDistinctValues( itemProperty ) &&
        ( autoFilterValues.TryGetValue( fieldName, out var values ) ) )
      {
        this.AutoFilterValues = values;
      }
      else
      {
        this.AutoFilterValues = null;
      }
    }

    /// <summary>
    /// Reads the mode through UIViewBase for the current context and is rerun when the context
    /// changes or reports that property changed.
    /// </summary>
    private void UpdateAdvancedFilterMode()
    {
      var dataGridContext = this.DataGridContext;
      if(dataGridContext != null)
      {
        this.AdvancedFilterMode = UIViewBase.GetAdvancedFilterMode( dataGridContext);
      }
      else
      {
        this.AdvancedFilterMode = AdvancedFilterMode.None;
      }
    }

    private bool CanCalculateDistinctValues( DataGridItemPropertyBase itemProperty )
    {
      return ( ( itemProperty != null ) && ( itemProperty.CalculateDistinctValues ) );
    }

    /// <summary>
    /// A null or empty property name signals that all properties changed, so every branch runs. A
    /// FieldName change re-resolves the item property first, because the value lookup that follows
    /// reads this.ItemProperty.
    /// </summary>
    private void OnColumnPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;

      if( ( string.IsNullOrEmpty( propertyName ) ) || ( propertyName == "AllowAutoFilter" ) )
      {
        this.UpdateIsAutoFilteringEnabled();
      }

      if( ( string.IsNullOrEmpty( propertyName ) ) || ( propertyName == "AllowAdvancedFilter" ) )
      {
        this.UpdateIsAdvancedFilteringEnabled();
      }

      if( ( string.IsNullOrEmpty( propertyName ) ) || ( propertyName == "FieldName" ) )
      {
        this.UpdateItemProperty( this.CollectionView, this.Column );
        this.UpdateAutoFilterValues( this.CollectionView, this.ItemProperty, this.Column );
      }
    }

    /// <summary>
    /// Dispatch only gets here when sender is the current ItemProperty, so the cast is to that
    /// object. A null or empty name refreshes both the criterion and the value list.
    /// </summary>
    private void OnItemPropertyPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var itemProperty = ( DataGridItemPropertyBase )sender;

      var propertyName = e.PropertyName;

      if( ( string.IsNullOrEmpty( propertyName ) ) || ( propertyName == "FilterCriterion" ) )
      {
        this.UpdateFilterCriterion( itemProperty );
      }

      if( ( string.IsNullOrEmpty( propertyName ) ) || ( propertyName == "CalculateDistinctValues" ) )
      {
        this.UpdateAutoFilterValues( this.CollectionView, itemProperty, this.Column );
      }
    }

    /// <summary>
    /// Only the two filter modes matter from the view; each one feeds its own enabled flag.
    /// </summary>
    private void OnCollectionViewPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;

      if( ( string.IsNullOrEmpty( propertyName ) ) || ( propertyName == "AutoFilterMode" ) )
      {
        this.UpdateIsAutoFilteringEnabled();
      }

      if( ( string.IsNullOrEmpty( propertyName ) ) || ( propertyName == "FilterCriteriaMode" ) )
      {
        this.UpdateIsAdvancedFilteringEnabled();
      }
    }

    /// <summary>
    /// The name comparison uses the registered name of UIViewBase.AdvancedFilterModeProperty, so it
    /// follows that property's registration.
    /// </summary>
    private void OnDataGridContextPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;

      if( string.IsNullOrEmpty( propertyName ) || ( propertyName == UIViewBase.AdvancedFilterModeProperty.Name ) )
      {
        this.UpdateAdvancedFilterMode();
      }
    }

    #endregion Private Methods

    #region PropertyChanged Event

    /// <summary>
    /// Raised for every dependency property change through the OnPropertyChanged override above.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged( string propertyName )
    {
      PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion PropertyChanged Event

    #region IWeakEventListener Members

    /// <summary>
    /// Explicit implementation that forwards to a protected virtual method so derived classes can
    /// handle more event types.
    /// </summary>
    bool IWeakEventListener.ReceiveWeakEvent( System.Type managerType, object sender, EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    /// <summary>
    /// Property-change events are routed by comparing the sender to the current Column,
    /// ItemProperty, CollectionView and DataGridContext in that order. Collection changes either
    /// revalidate Column, when they come from the context's columns, or recount the value list. A
    /// recognised manager type returns true even when the sender matches nothing here; only an
    /// unknown manager type returns false.
    /// </summary>
    protected virtual bool OnReceiveWeakEvent( System.Type managerType, object sender, EventArgs e )
    {
      if( managerType == typeof( PropertyChangedEventManager ) )
      {
        var args = ( PropertyChangedEventArgs )e;

        if( this.Column == sender )
        {
          this.OnColumnPropertyChanged( sender, args );
        }
        else if( this.ItemProperty == sender )
        {
          this.OnItemPropertyPropertyChanged( sender, args );
        }
        else if( this.CollectionView == sender )
        {
          this.OnCollectionViewPropertyChanged( sender, args );
        }
        else if( this.DataGridContext == sender )
        {
          this.OnDataGridContextPropertyChanged( sender, args );
        }
      }
      else if( managerType == typeof( CollectionChangedEventManager ) )
      {
        var dataGridContext = this.DataGridContext;
        // The columns check comes first; a change from any collection other than the context's
        // columns or the current value list is ignored.
        if( ( dataGridContext != null ) && ( dataGridContext.Columns == sender ) )
        {
          this.CoerceValue( ColumnProperty );
        }
        else if( sender == this.AutoFilterValues )
        {
          this.UpdateHasAutoFilterValues();
        }
      }
      else if( managerType == typeof(ItemsSourceChangeCompletedEventManager) )
      {
        // After a new items source is in place, the context's Items may hold a different view, so
        // it is refetched. Everything derived from the view then cascades through
        // OnCollectionViewChanged.
        this.UpdateCollectionView( this.DataGridContext );
        return true;
      }
      else
      {
        return false;
      }

      return true;
    }

    #endregion IWeakEventListener Members
  }
}
