/*
 * Edits the operand side of a filter expression: it shows content while holding the chosen filter
 * operator, an untyped value that binds two-way by default, and the list of operators to choose
 * from. Like the logical operator editor, it re-applies its default style key from the parent
 * DataGridControl's view whenever that parent changes, going through the overridable
 * PrepareDefaultStyleKey.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class FilterExpressionOperandEditor : ContentControl
  {
    static FilterExpressionOperandEditor()
    {
      FilterOperatorProperty = DependencyProperty.Register( "FilterOperator", typeof( object ), typeof( FilterExpressionOperandEditor ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );
      // One-way by default and null until set; FilterOperator is not checked against this list.
      FilterOperatorsProperty = DependencyProperty.Register( "FilterOperators", typeof( IList ), typeof( FilterExpressionOperandEditor ), new FrameworkPropertyMetadata( null ) );

      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( FilterExpressionOperandEditor ), new FrameworkPropertyMetadata( typeof( FilterExpressionOperandEditor ) ) );
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( FilterExpressionOperandEditor ), new FrameworkPropertyMetadata( OnParentDataGridControlChanged ) );
    }

    public static readonly DependencyProperty FilterOperatorProperty;
    public static readonly DependencyProperty FilterOperatorsProperty;

    public object FilterOperator
    {
      get
      {
        return this.GetValue( FilterOperatorProperty );
      }
      set
      {
        this.SetValue( FilterOperatorProperty, value );
      }
    }

    public IList FilterOperators
    {
      get
      {
        return ( IList )this.GetValue( FilterOperatorsProperty );
      }
      set
      {
        this.SetValue( FilterOperatorsProperty, value );
      }
    }

    /// <summary>
    /// Derived editors can override this to pick their own key; view is null when no grid was
    /// found.
    /// </summary>
    protected virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( FilterExpressionOperandEditor ), FrameworkElement.DefaultStyleKeyProperty );
    }

    private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterExpressionOperandEditor foe = sender as FilterExpressionOperandEditor;

      if( foe == null )
        return;

      // A parent that is null or not a DataGridControl yields a null view.
      DataGridControl dataGridControl = e.NewValue as DataGridControl;
      ViewBase view = ( dataGridControl == null ) ? null : dataGridControl.GetView();

      foe.PrepareDefaultStyleKey( view );
    }
  }
}
