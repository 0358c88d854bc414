/*
 * Edits a filter criterion in two stages. FilterCriterion holds the committed value, and the
 * private EditingFilterCriterion holds a working copy that the template's tree editor changes
 * through a two-way binding. Assigning FilterCriterion overwrites the working copy, and every
 * change to either value recomputes IsDirty. ApplyChanges is enabled only while dirty; it copies
 * the working copy back and raises a closed event. CancelChanges restores the working copy from
 * the committed value and raises the same event, and every dependency property change is also
 * reported through INotifyPropertyChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// When the template has no element of this name, or it is not a FilterExpressionTreeEditor,
  /// FilterExpressionTreeHost becomes null and no tree editor is bound to the working copy.
  /// </summary>
  [TemplatePart(
    Name = "PART_FilterExpressionTreeHost",
    Type = typeof( FilterExpressionTreeEditor ) )]
  public class FilterExpressionEditor : Control, INotifyPropertyChanged
  {
    static FilterExpressionEditor()
    {
      ApplyChanges = new RoutedCommand( "ApplyChanges", typeof( FilterExpressionEditor ) );
      CancelChanges = new RoutedCommand( "CancelChanges", typeof( FilterExpressionEditor ) );

      DataTypeProperty =
        DependencyProperty.Register( "DataType", typeof( Type ), typeof( FilterExpressionEditor ), new PropertyMetadata( null ) );

      ColumnProperty =
        DependencyProperty.Register( "Column", typeof( ColumnBase ), typeof( FilterExpressionEditor ), new PropertyMetadata( null ) );

      // Two-way by default, so a binding on FilterCriterion receives the value that ApplyChanges
      // writes; the callback then refreshes the working copy from it.
      FilterCriterionProperty =
        DependencyProperty.Register( "FilterCriterion", typeof( FilterCriterion ), typeof( FilterExpressionEditor ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFilterCriterionChanged ) );

      AndTextProperty =
        DependencyProperty.Register( "AndText", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "And" ) );

      OrTextProperty =
        DependencyProperty.Register( "OrText", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "Or" ) );

      FilterCriterionNotDisplayableTextProperty =
        DependencyProperty.Register( "FilterCriterionNotDisplayableText", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "The filter criterion cannot be displayed." ) );

      FilterOperatorsTextProperty =
        DependencyProperty.Register( "FilterOperatorsText", typeof( IDictionary ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( null ) );

      OkButtonContentProperty =
        DependencyProperty.Register( "OkButtonContent", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "OK" ) );

      CancelButtonContentProperty =
        DependencyProperty.Register( "CancelButtonContent", typeof( object ), typeof( FilterExpressionEditor ), new UIPropertyMetadata( "Cancel" ) );

      // Private working copy, also two-way by default; its callback only recomputes IsDirty.
      EditingFilterCriterionProperty =
        DependencyProperty.Register( "EditingFilterCriterion", typeof( FilterCriterion ), typeof( FilterExpressionEditor ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditingFilterCriterionChanged ) );

      DefaultStyleKeyProperty.OverrideMetadata( typeof( FilterExpressionEditor ),
        new FrameworkPropertyMetadata( typeof( FilterExpressionEditor ) ) );
      // Overriding the metadata of the grid's read-only parent property for this type attaches a
      // callback that re-selects the default style key whenever the editor gets a new parent grid.
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( FilterExpressionEditor ), new FrameworkPropertyMetadata( ( PropertyChangedCallback )OnParentDataGridControlChanged ) );
    }

    public FilterExpressionEditor()
    {
      // Puts a sealed Style with no setters into this instance's own resources, keyed by the
      // runtime type, so a derived type gets its own key rather than FilterExpressionEditor's;
      // sealing makes the style read-only.
      Type key = this.GetType();

      var styleForDerivedType = new Style( key );
      styleForDerivedType.Seal();
      this.Resources.Add( key, styleForDerivedType );

      // The bindings sit on the instance, so ApplyChanges and CancelChanges are handled here when
      // they route to this editor, for example from buttons inside its template.
      this.CommandBindings.Add( new CommandBinding( ApplyChanges, OnApplyChangesExecuted, OnApplyChangesCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( CancelChanges, OnCancelChangesExecuted, OnCancelChangesCanExecute ) );
    }

    public Type DataType
    {
      get
      {
        return ( Type )this.GetValue( DataTypeProperty );
      }
      set
      {
        this.SetValue( DataTypeProperty, value );
      }
    }

    public ColumnBase Column
    {
      get
      {
        return ( ColumnBase )this.GetValue( ColumnProperty );
      }
      set
      {
        this.SetValue( ColumnProperty, value );
      }
    }

    public FilterCriterion FilterCriterion
    {
      get
      {
        return ( FilterCriterion )this.GetValue( FilterCriterionProperty );
      }
      set
      {
        this.SetValue( FilterCriterionProperty, value );
      }
    }

    /// <summary>
    /// Loading a new committed criterion discards any unapplied edits. The explicit UpdateIsDirty
    /// call covers the case where the working copy already equals newValue, because then no change
    /// callback fires.
    /// </summary>
    private void OnFilterCriterionChanged( FilterCriterion newValue )
    {
      //(Contract requirement) Set the filter criterion which will be displayed
      this.EditingFilterCriterion = newValue;
      this.UpdateIsDirty();
    }

    private static void OnFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var thisControl = sender as FilterExpressionEditor;

      if( thisControl == null )
        return;

      thisControl.OnFilterCriterionChanged( ( FilterCriterion )e.NewValue );
    }

    public static readonly DependencyProperty DataTypeProperty;
    public static readonly DependencyProperty ColumnProperty;
    public static readonly DependencyProperty FilterCriterionProperty;

    public object AndText
    {
      get
      {
        return this.GetValue( AndTextProperty );
      }
      set
      {
        this.SetValue( AndTextProperty, value );
      }
    }

    public object OrText
    {
      get
      {
        return this.GetValue( OrTextProperty );
      }
      set
      {
        this.SetValue( OrTextProperty, value );
      }
    }

    public object FilterCriterionNotDisplayableText
    {
      get
      {
        return this.GetValue( FilterCriterionNotDisplayableTextProperty );
      }
      set
      {
        this.SetValue( FilterCriterionNotDisplayableTextProperty, value );
      }
    }

    public IDictionary FilterOperatorsText
    {
      get
      {
        return ( IDictionary )this.GetValue( FilterOperatorsTextProperty );
      }
      set
      {
        this.SetValue( FilterOperatorsTextProperty, value );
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

    public static readonly DependencyProperty AndTextProperty;
    public static readonly DependencyProperty OrTextProperty;
    public static readonly DependencyProperty FilterCriterionNotDisplayableTextProperty;
    public static readonly DependencyProperty FilterOperatorsTextProperty;
    public static readonly DependencyProperty OkButtonContentProperty;
    public static readonly DependencyProperty CancelButtonContentProperty;

    private FilterCriterion EditingFilterCriterion
    {
      get
      {
        return ( FilterCriterion )this.GetValue( EditingFilterCriterionProperty );
      }
      set
      {
        this.SetValue( EditingFilterCriterionProperty, value );
      }
    }

    private static void OnEditingFilterCriterionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var thisControl = sender as FilterExpressionEditor;

      if( thisControl == null )
        return;

      thisControl.UpdateIsDirty();
    }

    private static readonly DependencyProperty EditingFilterCriterionProperty;

    private bool IsDirty
    {
      get;
      set;
    }

    /// <summary>
    /// Dirty means the committed and working criteria differ by object.Equals, so two nulls count
    /// as clean; example: committed A and edited B give true. InvalidateRequerySuggested runs only
    /// when the flag flips, so WPF re-queries CanExecute and the enabled state of ApplyChanges
    /// follows the flag.
    /// </summary>
    private void UpdateIsDirty()
    {
      bool newValue = !object.Equals( this.FilterCriterion, this.EditingFilterCriterion );

      if( newValue == this.IsDirty )
        return;

      this.IsDirty = newValue;
      CommandManager.InvalidateRequerySuggested();
    }

    private FilterExpressionTreeEditor FilterExpressionTreeHost
    {
      get
      {
        return m_filterExpressionTreeHost;
      }
      set
      {
        if( value == m_filterExpressionTreeHost )
          return;

        // Clearing the old binding first stops a tree editor from a previous template from still
        // writing into the working copy.
        if( m_filterExpressionTreeHost != null )
        {
          BindingOperations.ClearBinding( m_filterExpressionTreeHost, FilterExpressionTreeEditor.FilterCriterionProperty );
        }

        m_filterExpressionTreeHost = value;

        if( m_filterExpressionTreeHost != null )
        {
          // The path uses the DependencyProperty object instead of a name, so the binding resolves
          // the private EditingFilterCriterion without going through its CLR wrapper.
          Binding filterCriterionBinding = new Binding()
          {
            Path = new PropertyPath( EditingFilterCriterionProperty ),
            Mode = BindingMode.TwoWay,
            Source = this
          };

          BindingOperations.SetBinding( m_filterExpressionTreeHost, FilterExpressionTreeEditor.FilterCriterionProperty, filterCriterionBinding );
        }
      }
    }

    private FilterExpressionTreeEditor m_filterExpressionTreeHost;

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Runs on every template application; through the setter the old part is unbound and the new
      // one bound, or nothing is bound when the part is absent.
      this.FilterExpressionTreeHost = this.GetTemplateChild( "PART_FilterExpressionTreeHost" ) as FilterExpressionTreeEditor;
    }

    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );

      // Forwards every dependency property change, including inherited ones and the private
      // working copy, to PropertyChanged under the registered property name.
      this.OnPropertyChanged( e.Property.Name );
    }

    /// <summary>
    /// Picks the default style key for the given view through ViewBase.SetDefaultStyleKey; view is
    /// null when the parent grid is removed or has no view.
    /// </summary>
    protected virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( FilterExpressionEditor ), DefaultStyleKeyProperty );
    }

    private static void OnParentDataGridControlChanged(
      DependencyObject sender,
      DependencyPropertyChangedEventArgs e )
    {
      var headersFootersEditorControlBase = sender as FilterExpressionEditor;

      if( headersFootersEditorControlBase == null )
        return;

      // A null new parent yields a null view that is still passed on, whereas
      // HeadersFootersEditorControlBase returns early in that case.
      var view = ( e.NewValue as DataGridControl )?.GetView();

      headersFootersEditorControlBase.PrepareDefaultStyleKey( view );
    }

    private void Close()
    {
      // Raises ColumnFilterControlWindow.ClosedEvent from this control; an ancestor that handles
      // that event does the actual closing.
      this.RaiseEvent( new RoutedEventArgs( ColumnFilterControlWindow.ClosedEvent ) );
    }

    private void OnApplyChangesExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;
      // Assigning the committed value fires OnFilterCriterionChanged, which writes the same value
      // back into the working copy and clears IsDirty. Example: committed A and edited B become B
      // and B, and ApplyChanges disables.
      this.FilterCriterion = this.EditingFilterCriterion;
      this.Close();
    }

    private void OnApplyChangesCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      // Apply is offered only while the working copy differs from the committed criterion.
      e.CanExecute = this.IsDirty;
    }

    private void OnCancelChangesExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;
      // Cancel resets the working copy to the committed criterion, then closes.
      this.EditingFilterCriterion = this.FilterCriterion;
      this.Close();
    }

    private void OnCancelChangesCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.Handled = true;
      // Cancel is always available, even when there is nothing to discard.
      e.CanExecute = true;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
      {
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
      }
    }

    public static readonly RoutedCommand ApplyChanges;
    public static readonly RoutedCommand CancelChanges;
  }
}
