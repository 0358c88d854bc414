/*
 * Reads the value a PropertyPath yields for any object by binding a private dependency property,
 * one way, to the element's own DataContext. GetValueFromItem points DataContext at the item,
 * reads Value and clears DataContext again.
 */
using System.Windows;
using System.Windows.Data;

namespace Xceed.Wpf.ListBox
{
  internal class BindingPathValueExtractor : FrameworkElement
  {
    public BindingPathValueExtractor( PropertyPath propertyPath )
    {
      m_binding = new Binding();
      m_binding.Path = propertyPath;
      m_binding.Mode = BindingMode.OneWay;

      this.SetBinding( BindingPathValueExtractor.ValueProperty, m_binding );
    }

    private Binding m_binding;

    /// <summary>
    /// Both the registered default sentinel and UnsetValue are returned as null, so callers get
    /// null whenever the binding has produced no value.
    /// </summary>
    private object Value
    {
      get
      {
        var result = this.GetValue( BindingPathValueExtractor.ValueProperty );
  // we need to make a trick to be able to retrieve the value.
        if( result == BindingPathValueExtractor.UninitializedValueKey )
          result = null;

        if( result == DependencyProperty.UnsetValue )
          result = null;

        return result;
      }
    }

    public object GetValueFromItem( object item )
    {
      try
      {
        this.DataContext = item;
        return this.Value;
      }
      finally
      {
        // Runs in finally, so the element stops referencing the item even when the read throws.
        this.DataContext = null;
      }
    }

    private static object UninitializedValueKey = new object();

    private static readonly DependencyProperty ValueProperty
      = DependencyProperty.Register( "Value", typeof( object ), typeof( BindingPathValueExtractor ),
                                     new PropertyMetadata( BindingPathValueExtractor.UninitializedValueKey ) );
  }
}
