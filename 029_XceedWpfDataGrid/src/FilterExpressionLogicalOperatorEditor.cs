/*
 * Edits the logical operator of a filter expression, letting the user pick And or Or, with the
 * label content for each choice carried by AndText and OrText, which reuse
 * FilterExpressionTreeEditor's properties through AddOwner. FilterCriteriaMode binds two-way by
 * default and is coerced so only And or Or can stay in it. The default style key follows the
 * parent DataGridControl: whenever that grid changes, the static handler reads its view and hands
 * it to the overridable PrepareDefaultStyleKey.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public class FilterExpressionLogicalOperatorEditor : Control
  {
    static FilterExpressionLogicalOperatorEditor()
    {
      // Defaults to And; the coerce callback runs on every set, so a bound source holding any
      // other mode shows up here as And.
      FilterCriteriaModeProperty = DependencyProperty.Register( "FilterCriteriaMode", typeof( FilterCriteriaMode ), typeof( FilterExpressionLogicalOperatorEditor ), new FrameworkPropertyMetadata( FilterCriteriaMode.And, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, new CoerceValueCallback( FilterExpressionLogicalOperatorEditor.CoerceFilterCriteriaMode ) ) );
      // AddOwner shares the existing property instead of registering a new one, so both editors
      // use the same property identifier.
      AndTextProperty = FilterExpressionTreeEditor.AndTextProperty.AddOwner( typeof( FilterExpressionLogicalOperatorEditor ) );
      OrTextProperty = FilterExpressionTreeEditor.OrTextProperty.AddOwner( typeof( FilterExpressionLogicalOperatorEditor ) );

      // Serves as the style key until a grid view is known, for example while the control has no
      // parent DataGridControl.
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( FilterExpressionLogicalOperatorEditor ), new FrameworkPropertyMetadata( typeof( FilterExpressionLogicalOperatorEditor ) ) );
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( FilterExpressionLogicalOperatorEditor ), new FrameworkPropertyMetadata( OnParentDataGridControlChanged ) );
    }

    public static readonly DependencyProperty FilterCriteriaModeProperty;
    public static readonly DependencyProperty AndTextProperty;
    public static readonly DependencyProperty OrTextProperty;

    public FilterCriteriaMode FilterCriteriaMode
    {
      get
      {
        return ( FilterCriteriaMode )this.GetValue( FilterCriteriaModeProperty );
      }
      set
      {
        this.SetValue( FilterCriteriaModeProperty, value );
      }
    }

    /// <summary>
    /// Only this editor's values are coerced; any other sender gets its value back unchanged. For
    /// example, And or Or pass through, while any other FilterCriteriaMode member becomes And.
    /// </summary>
    private static object CoerceFilterCriteriaMode( DependencyObject sender, object baseValue )
    {
      if( !( sender is FilterExpressionLogicalOperatorEditor ) )
        return baseValue;

      FilterCriteriaMode mode = ( FilterCriteriaMode )baseValue;

      if( ( mode == FilterCriteriaMode.And ) || ( mode == FilterCriteriaMode.Or ) )
        return baseValue;

      return FilterCriteriaMode.And;
    }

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

    protected virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( FilterExpressionLogicalOperatorEditor ), FrameworkElement.DefaultStyleKeyProperty );
    }

    /// <summary>
    /// A new parent that is null or not a DataGridControl gives a null view, which is still passed
    /// on.
    /// </summary>
    private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      FilterExpressionLogicalOperatorEditor foe = sender as FilterExpressionLogicalOperatorEditor;

      if( foe == null )
        return;

      DataGridControl dataGridControl = e.NewValue as DataGridControl;
      ViewBase view = ( dataGridControl == null ) ? null : dataGridControl.GetView();

      foe.PrepareDefaultStyleKey( view );
    }
  }
}
