/*
 * Hosts a column's filter UI and turns the ColumnFilterContext it inherits into read-only state
 * and four routed commands. When the context is replaced or raises PropertyChanged, the Update
 * methods recompute AllowAutoFilter, AllowAdvancedFilter, HasAutoFilter and HasAdvancedFilter, and
 * most change callbacks ask the CommandManager to requery so bound buttons re-enable or disable.
 * The auto-filter commands are forwarded to the AutoFilterControl template part. The advanced
 * commands either open a modal window holding a FilterExpressionEditor bound back to the context,
 * or set the context's FilterCriterion to null. The owning DataGridControl is tracked through weak
 * listeners so that a view change re-selects the default style key.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// The template may leave this part out; m_autoFilterControl then stays null, which makes both
  /// auto-filter commands report CanExecute false and CanSelectAllAutoFilter false.
  /// </summary>
  [TemplatePart( Name = "PART_AutoFilterControl", Type = typeof( AutoFilterControl ) )]
  public class ColumnFilterControl : Control, INotifyPropertyChanged, IWeakEventListener
  {
    /// <summary>
    /// Commands the template can bind to; each is handled by the CommandBindings added in the
    /// constructor, and those handlers mark the event handled so routing stops at this control.
    /// </summary>
    public static readonly RoutedCommand SelectAllAutoFilter = new RoutedCommand( "SelectAllAutoFilter", typeof( ColumnFilterControl ) );
    public static readonly RoutedCommand ClearAllAutoFilter = new RoutedCommand( "ClearAllAutoFilter", typeof( ColumnFilterControl ) );
    public static readonly RoutedCommand SetAdvancedFilter = new RoutedCommand( "SetAdvancedFilter", typeof( ColumnFilterControl ) );
    public static readonly RoutedCommand ClearAdvancedFilter = new RoutedCommand( "ClearAdvancedFilter", typeof( ColumnFilterControl ) );
    /// <summary>
    /// Appearance-only properties with no change callbacks; nothing in this class reads them.
    /// </summary>
    public static readonly DependencyProperty ContentBackgroundProperty = DependencyProperty.Register( "ContentBackground", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty ContentBorderThicknessProperty = DependencyProperty.Register( "ContentBorderThickness", typeof( Thickness ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( default( Thickness ) ) );
    public static readonly DependencyProperty ContentBorderBrushProperty = DependencyProperty.Register( "ContentBorderBrush", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty ToolBarBackgroundProperty = DependencyProperty.Register( "ToolBarBackground", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty ToolBarBorderThicknessProperty = DependencyProperty.Register( "ToolBarBorderThickness", typeof( Thickness ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( default( Thickness ) ) );
    public static readonly DependencyProperty ToolBarBorderBrushProperty = DependencyProperty.Register( "ToolBarBorderBrush", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty ToolBarSeparatorBrushProperty = DependencyProperty.Register( "ToolBarSeparatorBrush", typeof( Brush ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null ) );
    /// <summary>
    /// Read-only keys: the Has/Allow/CanSelectAll values can only be written from inside this
    /// class, always through the matching Update method that recomputes them from the current
    /// ColumnFilterContext.
    /// </summary>
    private static readonly DependencyPropertyKey HasAutoFilterPropertyKey = DependencyProperty.RegisterReadOnly( "HasAutoFilter", typeof( bool ), typeof( ColumnFilterControl ), new PropertyMetadata( false, OnHasAutoFilterChanged ) );
    public static readonly DependencyProperty HasAutoFilterProperty = HasAutoFilterPropertyKey.DependencyProperty;
    private static readonly DependencyPropertyKey HasAdvancedFilterPropertyKey = DependencyProperty.RegisterReadOnly( "HasAdvancedFilter", typeof( bool ), typeof( ColumnFilterControl ), new PropertyMetadata( false, OnHasAdvancedFilterChanged ) );
    public static readonly DependencyProperty HasAdvancedFilterProperty = HasAdvancedFilterPropertyKey.DependencyProperty;
    private static readonly DependencyPropertyKey AllowAutoFilterPropertyKey = DependencyProperty.RegisterReadOnly( "AllowAutoFilter", typeof( bool ), typeof( ColumnFilterControl ), new PropertyMetadata( false, OnAllowAutoFilterChanged ) );
    public static readonly DependencyProperty AllowAutoFilterProperty = AllowAutoFilterPropertyKey.DependencyProperty;
    private static readonly DependencyPropertyKey AllowAdvancedFilterPropertyKey = DependencyProperty.RegisterReadOnly( "AllowAdvancedFilter", typeof( bool ), typeof( ColumnFilterControl ), new PropertyMetadata( false, OnAllowAdvancedFilterChanged ) );
    public static readonly DependencyProperty AllowAdvancedFilterProperty = AllowAdvancedFilterPropertyKey.DependencyProperty;
    private static readonly DependencyPropertyKey CanSelectAllAutoFilterPropertyKey = DependencyProperty.RegisterReadOnly( "CanSelectAllAutoFilter", typeof( bool ), typeof( ColumnFilterControl ), new PropertyMetadata( false, OnCanSelectAllAutoFilter ) );
    public static readonly DependencyProperty CanSelectAllAutoFilterProperty = CanSelectAllAutoFilterPropertyKey.DependencyProperty;
    /// <summary>
    /// Inherits, so a context set on an ancestor flows down to this control and to any descendant.
    /// That is why the change callback receives objects that are not ColumnFilterControls and must
    /// filter them out.
    /// </summary>
    public static readonly DependencyProperty ColumnFilterContextProperty = DependencyProperty.RegisterAttached( "ColumnFilterContext", typeof( ColumnFilterContext ), typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.Inherits, OnColumnFilterContextChanged ) );

    static ColumnFilterControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( typeof( ColumnFilterControl ) ) );
      // Adds a change callback for ParentDataGridControl on this type only, so attaching to or
      // leaving a grid re-resolves the private DataGridControl property.
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( ColumnFilterControl ), new FrameworkPropertyMetadata( OnParentDataGridControlChanged ) );
    }

    public ColumnFilterControl()
    {
      this.CommandBindings.Add( new CommandBinding( SelectAllAutoFilter, OnSelectAllAutoFilterExecuted, OnSelectAllAutoFilterCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( ClearAllAutoFilter, OnClearAllAutoFilterExecuted, OnClearAllAutoFilterCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( SetAdvancedFilter, OnSetAdvancedFilterExecuted, OnSetAdvancedFilterCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( ClearAdvancedFilter, OnClearAdvancedFilterExecuted, OnClearAdvancedFilterCanExecute ) );

      // The event belongs to a static command shared by every AutoFilterControl, so any raise of
      // it makes each ColumnFilterControl recompute CanSelectAllAutoFilter.
      AutoFilterControl.SelectAllAutoFilterValues.CanExecuteChanged += this.OnAutoFilterControlSelectAllCanExecuteChanged;
    }

    #region ContentBackground Property

    public Brush ContentBackground
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ContentBackgroundProperty );
      }
      set
      {
        this.SetValue( ColumnFilterControl.ContentBackgroundProperty, value );
      }
    }

    #endregion

    #region ContentBorderThickness Property

    public Thickness ContentBorderThickness
    {
      get
      {
        return ( Thickness )this.GetValue( ColumnFilterControl.ContentBorderThicknessProperty );
      }
      set
      {
        this.SetValue( ColumnFilterControl.ContentBorderThicknessProperty, value );
      }
    }

    #endregion

    #region ContentBorderBrush Property

    public Brush ContentBorderBrush
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ContentBorderBrushProperty );
      }
      set
      {
        this.SetValue( ColumnFilterControl.ContentBorderBrushProperty, value );
      }
    }

    #endregion

    #region ToolBarBackground Property

    public Brush ToolBarBackground
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ToolBarBackgroundProperty );
      }
      set
      {
        this.SetValue( ColumnFilterControl.ToolBarBackgroundProperty, value );
      }
    }

    #endregion

    #region ToolBarBorderThickness Property

    public Thickness ToolBarBorderThickness
    {
      get
      {
        return ( Thickness )this.GetValue( ColumnFilterControl.ToolBarBorderThicknessProperty );
      }
      set
      {
        this.SetValue( ColumnFilterControl.ToolBarBorderThicknessProperty, value );
      }
    }

    #endregion

    #region ToolBarBorderBrush Property

    public Brush ToolBarBorderBrush
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ToolBarBorderBrushProperty );
      }
      set
      {
        this.SetValue( ColumnFilterControl.ToolBarBorderBrushProperty, value );
      }
    }

    #endregion

    #region ToolBarSeparatorBrush Property

    public Brush ToolBarSeparatorBrush
    {
      get
      {
        return ( Brush )this.GetValue( ColumnFilterControl.ToolBarSeparatorBrushProperty );
      }
      set
      {
        this.SetValue( ColumnFilterControl.ToolBarSeparatorBrushProperty, value );
      }
    }

    #endregion

    #region HasAutoFilter Property

    public bool HasAutoFilter
    {
      get
      {
        return ( bool )this.GetValue( HasAutoFilterProperty );
      }
    }

    protected virtual void OnHasAutoFilterChanged( bool oldValue, bool newValue )
    {
      // Requeries every command's CanExecute so buttons bound to this control's commands pick up
      // the new state without waiting for user input.
      CommandManager.InvalidateRequerySuggested();
    }

    private static void OnHasAutoFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      // The property is registered only for this type; the cast check only guards the virtual
      // call.
      var control = sender as ColumnFilterControl;
      if( control == null )
      {
        return;
      }

      control.OnHasAutoFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateHasAutoFilter()
    {
      // Called when the context is replaced or reports HasAutoFilterValues (or an empty property
      // name); false whenever no context is set.
      this.SetValue( HasAutoFilterPropertyKey, this.CalculateHasAutoFilter() );
    }

    private bool CalculateHasAutoFilter()
    {
      var filterContext = ColumnFilterControl.GetColumnFilterContext( this );
      return filterContext != null && filterContext.HasAutoFilterValues;
    }

    #endregion

    #region HasAdvancedFilter Property

    public bool HasAdvancedFilter
    {
      get
      {
        return ( bool )this.GetValue( HasAdvancedFilterProperty );
      }
    }

    /// <summary>
    /// ClearAdvancedFilter's CanExecute reads HasAdvancedFilter, so the requery here is what
    /// enables or disables that command.
    /// </summary>
    protected virtual void OnHasAdvancedFilterChanged( bool oldValue, bool newValue )
    {
      CommandManager.InvalidateRequerySuggested();
    }

    private static void OnHasAdvancedFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var control = sender as ColumnFilterControl;
      if( control == null )
      {
        return;
      }

      control.OnHasAdvancedFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateHasAdvancedFilter()
    {
      this.SetValue( HasAdvancedFilterPropertyKey, this.CalculateHasAdvancedFilter() );
    }

    private bool CalculateHasAdvancedFilter()
    {
      var filterContext = ColumnFilterControl.GetColumnFilterContext( this );
      // HasAdvancedFilter mirrors the context's HasFilterCriterion; a null context gives false.
      return filterContext != null && filterContext.HasFilterCriterion;
    }

    #endregion

    #region AllowAutoFilter Property

    public bool AllowAutoFilter
    {
      get
      {
        return ( bool )this.GetValue( AllowAutoFilterProperty );
      }
    }

    protected virtual void OnAllowAutoFilterChanged( bool oldValue, bool newValue )
    {
      // CanSelectAllAutoFilter is computed from AllowAutoFilter, so it must be refreshed after
      // every change of it; the property system has already stored the new value, so the recompute
      // sees it.
      this.UpdateCanSelectAllAutoFilter();
      CommandManager.InvalidateRequerySuggested();
    }

    private static void OnAllowAutoFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var control = sender as ColumnFilterControl;
      if( control == null )
      {
        return;
      }

      control.OnAllowAutoFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private bool CalculateAllowAutoFilter()
    {
      var filterContext = ColumnFilterControl.GetColumnFilterContext( this );
      // The value comes from the context's IsAutoFilteringEnabled, not from a property named
      // AllowAutoFilter.
      return filterContext != null && filterContext.IsAutoFilteringEnabled;
    }

    private void UpdateAllowAutoFilter()
    {
      this.SetValue( AllowAutoFilterPropertyKey, this.CalculateAllowAutoFilter() );
    }

    #endregion

    #region AllowAdvancedFilter Property

    public bool AllowAdvancedFilter
    {
      get
      {
        return ( bool )this.GetValue( AllowAdvancedFilterProperty );
      }
    }

    protected virtual void OnAllowAdvancedFilterChanged( bool oldValue, bool newValue )
    {
      // SetAdvancedFilter's CanExecute is just AllowAdvancedFilter, so this requery updates that
      // command's enabled state.
      CommandManager.InvalidateRequerySuggested();
    }

    private static void OnAllowAdvancedFilterChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var control = sender as ColumnFilterControl;
      if( control == null )
      {
        return;
      }

      control.OnAllowAdvancedFilterChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private bool CalculateAllowAdvancedFilter()
    {
      // Uses the same rule the static editor helpers use, so the command state and the
      // editor-opening check agree; a null context gives false.
      return ColumnFilterControl.CanOpenFilterExpressionEditor( ColumnFilterControl.GetColumnFilterContext( this ) );
    }

    private void UpdateAllowAdvancedFilter()
    {
      this.SetValue( AllowAdvancedFilterPropertyKey, this.CalculateAllowAdvancedFilter() );
    }

    #endregion

    #region CanSelectAllAutoFilter Property

    public bool CanSelectAllAutoFilter
    {
      get
      {
        return ( bool )this.GetValue( CanSelectAllAutoFilterProperty );
      }
    }

    /// <summary>
    /// Empty hook for subclasses; unlike the other Has/Allow hooks it does not requery commands.
    /// </summary>
    protected virtual void OnCanSelectAllAutoFilter( bool oldValue, bool newValue )
    { 
    }

    private static void OnCanSelectAllAutoFilter( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var control = sender as ColumnFilterControl;
      if( control == null )
      {
        return;
      }

      control.OnCanSelectAllAutoFilter( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    private void UpdateCanSelectAllAutoFilter()
    {
      this.SetValue(CanSelectAllAutoFilterPropertyKey, CalculateCanSelectAllAutoFilter());
    }

    private bool CalculateCanSelectAllAutoFilter()
    {
      // False both when auto filtering is off and before a template supplying
      // PART_AutoFilterControl has been applied.
      if( !this.AllowAutoFilter || m_autoFilterControl == null )
      {
        return false;
      }

      // The AutoFilterControl is passed as the command target, so the answer is the auto-filter
      // part's own CanExecute for select-all.
      return AutoFilterControl.SelectAllAutoFilterValues.CanExecute( null, m_autoFilterControl );
    }

    #endregion

    #region ColumnFilterContext Attached Property

    public static ColumnFilterContext GetColumnFilterContext( DependencyObject obj )
    {
      return ( ColumnFilterContext )obj.GetValue( ColumnFilterControl.ColumnFilterContextProperty );
    }

    public static void SetColumnFilterContext( DependencyObject obj, ColumnFilterContext value )
    {
      obj.SetValue( ColumnFilterControl.ColumnFilterContextProperty, value );
    }

    /// <summary>
    /// Moves the weak PropertyChanged subscription from the old context to the new one;
    /// string.Empty subscribes to changes of every property. Unsubscribing first means a replaced
    /// context no longer drives this control.
    /// </summary>
    protected virtual void OnColumnFilterContextChanged( ColumnFilterContext oldValue, ColumnFilterContext newValue )
    {
      if( oldValue != null )
      {
        PropertyChangedEventManager.RemoveListener( oldValue, this, string.Empty );
      }

      if( newValue != null )
      {
        PropertyChangedEventManager.AddListener( newValue, this, string.Empty );
      }

      // The grid is resolved first because it may come from the new context's DataGridContext;
      // then all four derived flags are recomputed from scratch, and a null context makes each of
      // them false.
      this.UpdateDataGridControl();
      this.UpdateAllowAutoFilter();
      this.UpdateAllowAdvancedFilter();
      this.UpdateHasAutoFilter();
      this.UpdateHasAdvancedFilter();
    }

    static void OnColumnFilterContextChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      // The inherited attached property also changes on ordinary elements below the context owner;
      // those are ignored here.
      var columnFilterControl = sender as ColumnFilterControl;
      if( columnFilterControl == null )
      {
        return;
      }

      columnFilterControl.OnColumnFilterContextChanged( ( ColumnFilterContext )e.OldValue, ( ColumnFilterContext )e.NewValue );
    }

    #endregion

    /// <summary>
    /// Private read-only cache of the owning grid; its change callback keeps the ViewChanged
    /// subscription and the default style key in step with the grid.
    /// </summary>
    private static readonly DependencyPropertyKey DataGridControlPropertyKey = DependencyProperty.RegisterReadOnly("DataGridControl", typeof(DataGridControl), typeof(ColumnFilterControl), new FrameworkPropertyMetadata(null, OnDataGridControlChanged));
    private static readonly DependencyProperty DataGridControlProperty = ColumnFilterControl.DataGridControlPropertyKey.DependencyProperty;
    private DataGridControl DataGridControl
    {
      get
      {
        return ( DataGridControl )this.GetValue( ColumnFilterControl.DataGridControlProperty );
      }
    }

    private void OnDataGridControlChanged(DataGridControl oldValue, DataGridControl newValue)
    {
      if (oldValue != null)
      {
        // Weak ViewChanged listening means the grid keeps no strong reference back to this
        // control; the old grid is dropped before the new one is watched.
        ViewChangedEventManager.RemoveListener(oldValue, this);
      }

      if (newValue != null)
      {
        ViewChangedEventManager.AddListener(newValue, this);
      }

      // Runs also when the grid becomes null, passing a null view to PrepareDefaultStyleKey.
      this.UpdateDefaultStyleKey(newValue);
    }

    static void OnDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var control = sender as ColumnFilterControl;
      if (control == null)
      {
        return;
      }

      control.OnDataGridControlChanged((DataGridControl)e.OldValue, (DataGridControl)e.NewValue);
    }

    /// <summary>
    /// Prefers the grid this control sits inside; only when there is none does it fall back to the
    /// grid of the context's DataGridContext, for a control hosted outside the grid's tree such as
    /// in a separate window.
    /// </summary>
    private DataGridControl CalculateDataGridControl()
    {
      var dataGridControl = Xceed.Wpf.DataGrid.DataGridControl.GetParentDataGridControl(this);
      if (dataGridControl != null)
        return dataGridControl;

      var dataGridContext = ColumnFilterControl.GetColumnFilterContext(this)?.DataGridContext;
      if (dataGridContext != null)
        return dataGridContext.DataGridControl;

      return null;
    }

    private void UpdateDataGridControl()
    {
      var dataGridControl = this.CalculateDataGridControl();
      if (dataGridControl != null)
      {
        // ClearValue rather than SetValue(null) returns the property to its default null; the
        // change callback still fires if a grid was set before.
        this.SetValue(ColumnFilterControl.DataGridControlPropertyKey, dataGridControl);
      }
      else
      {
        this.ClearValue(ColumnFilterControl.DataGridControlPropertyKey);
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Each template application re-reads the part. State is refreshed and commands requeried
      // only when the part instance actually changed, including changes to or from null.
      var oldAutoFilterControl = m_autoFilterControl;
      m_autoFilterControl = this.GetTemplateChild( "PART_AutoFilterControl" ) as AutoFilterControl;
      if( oldAutoFilterControl != m_autoFilterControl )
      {
        this.UpdateCanSelectAllAutoFilter();
        CommandManager.InvalidateRequerySuggested();
      }
    }

    /// <summary>
    /// Virtual so subclasses can choose another style key per view; view may be null when no grid
    /// is resolved.
    /// </summary>
    protected virtual void PrepareDefaultStyleKey(ViewBase view)
    {
      ViewBase.SetDefaultStyleKey(this, view, typeof(ColumnFilterControl), DefaultStyleKeyProperty);
    }

    static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var control = sender as ColumnFilterControl;
      if( control == null )
        return;

      control.UpdateDataGridControl();
    }

    private void UpdateDefaultStyleKey(DataGridControl dataGridControl)
    {
      var view = dataGridControl?.GetView();

      this.PrepareDefaultStyleKey(view);
    }

    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );

      // Mirrors every dependency property change as INotifyPropertyChanged under the registered
      // property name, e.g. "HasAutoFilter", so plain property-change listeners see the same
      // updates.
      this.OnPropertyChanged( e.Property.Name );
    }

    internal static void ShowFilterExpressionEditor( ColumnFilterContext filterContext, DependencyObject owner )
    {
      // With no context there is nothing to edit, so no window is shown.
      if( filterContext == null )
        return;

      FilterExpressionEditor editor = ColumnFilterControl.CreateFilterExpressionEditor();
      if( editor == null )
        return;

      // The owner's screen rectangle is passed to the window configuration. PointToScreen requires
      // the element to be connected to a presentation source, so an owner element must be on
      // screen; a non-element owner gives Rect.Empty instead.
      Rect ownerRect;
      if( owner is FrameworkElement element )
      {
        var elementOrigin = element.PointToScreen( new Point( 0, 0 ) );
        var elementBottomRight = element.PointToScreen( new Point( element.ActualWidth, element.ActualHeight ) );
        ownerRect = new Rect( elementOrigin, elementBottomRight );
      }
      else
      {
        ownerRect = Rect.Empty;
      }

      // Width and height in device-independent units handed to the window configuration, e.g. 200
      // by 200 and at most 800 by 800.
      var defaultSize = new Size( 200, 200 );
      var maxSize = new Size( 800, 800 );

      ColumnFilterControlWindow columnFilterControlWindow = new ColumnFilterControlWindow(
        new ColumnFilterControlWindowConfiguration(
          filterContext.DataGridContext,
          filterContext,
          defaultSize,
          maxSize,
          ownerRect ) );

      // BeginInit/EndInit batch the title, content, startup location and owner; the finally block
      // guarantees EndInit even if a setter throws.
      columnFilterControlWindow.BeginInit();
      try
      {
        var cfContext = filterContext;
        // The column's title is used only when it is a non-empty string; any other value keeps the
        // window's own title.
        string advancedFilterControlTitle = (cfContext != null ? cfContext.Column : null)?.AdvancedFilterControlTitle as string;
        if( !string.IsNullOrEmpty( advancedFilterControlTitle ) )
        {
          columnFilterControlWindow.Title = advancedFilterControlTitle;
        }
        columnFilterControlWindow.Content = editor;
        columnFilterControlWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        if( owner != null )
        {
          // Uses the nearest Window ancestor of the owner; if there is none, Owner receives
          // whatever FindParent returns.
          columnFilterControlWindow.Owner = TreeHelper.FindParent<Window>( owner );
        }
      }
      finally
      {
        columnFilterControlWindow.EndInit();
      }
      // Blocks until the editor window is closed; edits reach the context through the TwoWay
      // FilterCriterion binding rather than through a return value.
      columnFilterControlWindow.ShowDialog();
    }

    internal static bool CanOpenFilterExpressionEditor( ColumnFilterContext filterContext )
    {
      // Advanced filtering must be enabled on the context before the mode is even considered.
      if( filterContext == null || !filterContext.IsAdvancedFilteringEnabled )
        return false;

      var mode = filterContext.AdvancedFilterMode;
      // Always is matched by equality and ignores the auto-filter state; any other mode needs auto
      // filtering on and the WithAutoFilter bit set. For example, mode WithAutoFilter with
      // IsAutoFilteringEnabled false gives false, and with it true gives true.
      if( mode == AdvancedFilterMode.Always )
      {
        return true;
      }

      return filterContext.IsAutoFilteringEnabled && ( mode & AdvancedFilterMode.WithAutoFilter ) == AdvancedFilterMode.WithAutoFilter;
    }

    private static FilterExpressionEditor CreateFilterExpressionEditor()
    {
      var filterExpressionEditor = new FilterExpressionEditor();

      // All four bindings use RelativeSource Self and start at the ColumnFilterContext attached
      // property resolved on the editor itself, which through inheritance can come from the
      // hosting window. Index (0) is that context, (1) the next property passed and so on. This
      // one reads ItemProperty.DataType.
      var dataTypeBinding = new Binding()
      {
        Path = new PropertyPath( "(0).(1).DataType", ColumnFilterControl.ColumnFilterContextProperty, ColumnFilterContext.ItemPropertyProperty ),
        RelativeSource = RelativeSource.Self
      };

      // TwoWay so a criterion built in the editor is written back to the context's
      // FilterCriterion.
      var filterCriterionBinding = new Binding()
      {
        Path = new PropertyPath( "(0).(1)", ColumnFilterControl.ColumnFilterContextProperty, ColumnFilterContext.FilterCriterionProperty ),
        Mode = BindingMode.TwoWay,
        RelativeSource = RelativeSource.Self
      };

      var columnBinding = new Binding()
      {
        Path = new PropertyPath( "(0).(1)", ColumnFilterControl.ColumnFilterContextProperty, ColumnFilterContext.ColumnProperty ),
        RelativeSource = RelativeSource.Self
      };

      // Takes the editor's Style from the column's FilterExpressionEditorStyle, reached through
      // the context's Column.
      var styleBinding = new Binding()
      {
        Path = new PropertyPath( "(0).(1).(2)", ColumnFilterControl.ColumnFilterContextProperty, ColumnFilterContext.ColumnProperty, ColumnBase.FilterExpressionEditorStyleProperty ),
        RelativeSource = RelativeSource.Self
      };

      BindingOperations.SetBinding( filterExpressionEditor, FilterExpressionEditor.DataTypeProperty, dataTypeBinding );
      BindingOperations.SetBinding( filterExpressionEditor, FilterExpressionEditor.FilterCriterionProperty, filterCriterionBinding );
      BindingOperations.SetBinding( filterExpressionEditor, FilterExpressionEditor.ColumnProperty, columnBinding );
      BindingOperations.SetBinding( filterExpressionEditor, FilterExpressionEditor.StyleProperty, styleBinding );

      return filterExpressionEditor;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged( string propertyName )
    {
      this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }
    #region IWeakEventListener Members

    /// <summary>
    /// Explicit interface entry point that delegates to the overridable handler.
    /// </summary>
    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    protected virtual bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      if( typeof( PropertyChangedEventManager ) == managerType )
      {
        var ea = ( PropertyChangedEventArgs )e;

        // Events from a context other than the current one are ignored, e.g. a late notification
        // from a context that was just replaced.
        if( sender == ColumnFilterControl.GetColumnFilterContext( this ) )
        {
          this.OnColumnFilterContextPropertyChanged( sender, ea );
        }
      }
      else if (typeof(ViewChangedEventManager) == managerType)
      {
        // The grid's view changed, so the default style key is chosen again for the new view.
        UpdateDefaultStyleKey(this.DataGridControl);
      }
      else
      {
        // False tells the weak event manager that this listener did not handle an event type it
        // does not know.
        return false;
      }

      return true;
    }

    private void OnColumnFilterContextPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;

      // A null or empty property name means the context's properties may all have changed, so
      // every branch then runs.
      if( string.IsNullOrEmpty( propertyName ) || propertyName == ColumnFilterContext.AllowAutoFilterProperty.Name )
      {
        this.UpdateAllowAutoFilter();
      }

      // Advanced availability also depends on auto filtering, because
      // CanOpenFilterExpressionEditor checks IsAutoFilteringEnabled for the WithAutoFilter mode.
      if( string.IsNullOrEmpty( propertyName ) || propertyName == ColumnFilterContext.AllowAdvancedFilterProperty.Name || propertyName == ColumnFilterContext.IsAutoFilteringEnabledProperty.Name )
      {
        this.UpdateAllowAdvancedFilter();
      }

      if( string.IsNullOrEmpty( propertyName ) || propertyName == ColumnFilterContext.HasAutoFilterValuesProperty.Name )
      {
        this.UpdateHasAutoFilter();
      }

      if( string.IsNullOrEmpty( propertyName ) || propertyName == ColumnFilterContext.HasFilterCriterionProperty.Name )
      {
        this.UpdateHasAdvancedFilter();
      }
    }

    private void OnSelectAllAutoFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      // Marked handled before any early return so the command never routes further up even when
      // nothing is done.
      e.Handled = true;

      var autoFilterControl = m_autoFilterControl;
      if (autoFilterControl == null)
      {
        return;
      }

      var command = AutoFilterControl.SelectAllAutoFilterValues;

      // Rechecked because the command can run without a fresh CanExecute query; the
      // AutoFilterControl is both the target for the check and for the execution.
      if (!command.CanExecute(null, autoFilterControl))
      {
        return;
      }

      command.Execute(null, autoFilterControl);
    }

    private void OnSelectAllAutoFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      // All three conditions must hold; without a template part this is false.
      e.CanExecute = this.AllowAutoFilter && m_autoFilterControl != null && AutoFilterControl.SelectAllAutoFilterValues.CanExecute(null, m_autoFilterControl);
    }

    private void OnClearAllAutoFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;

      var autoFilterControl = m_autoFilterControl;
      if( autoFilterControl == null )
      {
        return;
      }

      var command = AutoFilterControl.ClearAutoFilterValues;

      // Same pattern as select-all, forwarding ClearAutoFilterValues to the auto-filter part.
      if (!command.CanExecute(null, autoFilterControl))
      {
        return;
      }

      command.Execute(null, autoFilterControl);
    }

    private void OnClearAllAutoFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      e.CanExecute = this.AllowAutoFilter && m_autoFilterControl != null && AutoFilterControl.ClearAutoFilterValues.CanExecute(null, m_autoFilterControl);
    }

    private void OnSetAdvancedFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;
      // Only the context's presence is checked here; this control becomes the owner used for
      // window placement and parent lookup.
      var columnFilterContext = ColumnFilterControl.GetColumnFilterContext( this );
      if( columnFilterContext == null )
      {
        return;
      }

      ColumnFilterControl.ShowFilterExpressionEditor( columnFilterContext, this );
    }

    private void OnSetAdvancedFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      // Enabled state comes from the cached AllowAdvancedFilter, which is refreshed from the
      // context and followed by a requery.
      e.CanExecute = this.AllowAdvancedFilter;
    }

    private void OnClearAdvancedFilterExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;
      var columnFilterContext = ColumnFilterControl.GetColumnFilterContext( this );
      if( columnFilterContext == null )
      {
        return;
      }

      // Clearing is done by nulling the criterion on the context; the editor is not involved.
      columnFilterContext.FilterCriterion = null;
    }

    private void OnClearAdvancedFilterCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      // Enabled only while the context reports a filter criterion, through the cached
      // HasAdvancedFilter.
      e.CanExecute = this.HasAdvancedFilter;
    }

    /// <summary>
    /// Set only in OnApplyTemplate; null until a template with PART_AutoFilterControl is applied.
    /// </summary>
    private AutoFilterControl m_autoFilterControl;

    private void OnAutoFilterControlSelectAllCanExecuteChanged( object sender, EventArgs e )
    {
      // The shared command's availability may have changed, so the cached CanSelectAllAutoFilter
      // is recomputed against this control's own part.
      this.UpdateCanSelectAllAutoFilter();
    }

    #endregion
  }
}
