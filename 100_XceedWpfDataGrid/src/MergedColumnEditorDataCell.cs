/*
 * A data cell for the merged column editor that is shown only when the row's data item and the
 * cell agree on a field name. PrepareContainer binds Visibility to a multi-binding and then calls
 * the SetVisibility hook; ClearContainer removes that binding before the base cleanup.
 * Double-click and focus are forwarded to virtual hooks that do nothing here, so subclasses decide
 * the behavior.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  [System.ComponentModel.Browsable( false )]
  [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
  public class MergedColumnEditorDataCell : DataCell
  {
    protected internal override void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( MergedColumnEditorDataCell ), FrameworkElement.DefaultStyleKeyProperty );
    }

    protected internal override void PrepareContainer( DataGridContext dataGridContext, object item )
    {
      base.PrepareContainer( dataGridContext, item );

      // The binding is set on every prepare because ClearContainer removes it, and a recycled cell
      // must track its new item.
      BindingOperations.SetBinding( this, VisibilityProperty, this.CreateVisibilityBinding() );
      this.SetVisibility();
    }

    protected internal override void ClearContainer()
    {
      // Removing the binding first means the old item's FieldName stops driving this cell's
      // visibility while it sits unused.
      BindingOperations.ClearBinding( this, VisibilityProperty );

      base.ClearContainer();
    }

    protected override void OnMouseDoubleClick( MouseButtonEventArgs e )
    {
      base.OnMouseDoubleClick( e );

      this.MouseDoubleClickAction();
    }

    protected override void OnGotFocus( RoutedEventArgs e )
    {
      base.OnGotFocus( e );

      this.GotFocusAction();
    }

    protected internal virtual void SetVisibility()
    {
    }

    protected internal virtual void MouseDoubleClickAction()
    {
    }

    protected internal virtual void GotFocusAction()
    {
    }

    private BindingBase CreateVisibilityBinding()
    {
      MultiBinding resultBinding = new MultiBinding();
      // If the multi-binding produces null, the cell is collapsed rather than left in its default
      // visibility.
      resultBinding.TargetNullValue = Visibility.Collapsed;

      // Has no Source, so it reads the FieldName of the DataContext, which is the row's
      // MergedColumnEditorDataItem.
      Binding fieldValueBinding = new Binding();
      fieldValueBinding.Path = new PropertyPath( MergedColumnEditorDataItem.FieldNamePropertyName );
      fieldValueBinding.Mode = BindingMode.OneWay;
      Binding fieldNameBinding = new Binding();
      // RelativeSource.Self reads this cell's own FieldName, giving the converter the cell-side
      // value to compare.
      fieldNameBinding.Path = new PropertyPath( Cell.FieldNamePropertyName );
      fieldNameBinding.Mode = BindingMode.OneWay;
      fieldNameBinding.RelativeSource = RelativeSource.Self;

      resultBinding.Bindings.Add( fieldValueBinding );
      resultBinding.Bindings.Add( fieldNameBinding );
      resultBinding.Converter = new VisiblityConverter();

      return resultBinding;
    }

    private sealed class VisiblityConverter : IMultiValueConverter
    {
      /// <summary>
      /// Returns Visible only when every value equals the first under object.Equals. For example,
      /// item "Name" and cell "Name" gives Visible, item "Name" and cell "Age" gives Collapsed, and
      /// two nulls give Visible. Fewer than two values gives Collapsed.
      /// </summary>
      public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
      {
        if( ( values == null ) || ( values.Length < 2 ) )
          return Visibility.Collapsed;

        object fieldValue1 = values[ 0 ];
        for( int i = 1; i < values.Length; i++ )
        {
          object fieldValue2 = values[ i ];

          if( !object.Equals( fieldValue1, fieldValue2 ) )
            return Visibility.Collapsed;
        }

        return Visibility.Visible;
      }

      public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
      {
        // Both bindings are OneWay, so a conversion back to the source is never requested.
        throw new NotSupportedException();
      }
    }
  }
}
