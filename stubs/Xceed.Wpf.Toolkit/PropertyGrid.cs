// Stand-in: the Toolkit core's PropertyGrid surface the editors build on (PropertyItem, ITypeEditor,
// attributes, the colour editor base). Plain: a PropertyItem holds a property of an object and its
// Value reads and writes it through the PropertyDescriptor; no grid control.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
  public abstract class PropertyItemBase : Control
  {
    public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register( "DisplayName", typeof( string ), typeof( PropertyItemBase ) );

    public string DisplayName
    {
      get { return ( string )this.GetValue( DisplayNameProperty ); }
      set { this.SetValue( DisplayNameProperty, value ); }
    }
  }

  public class PropertyItem : PropertyItemBase
  {
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof( object ), typeof( PropertyItem ),
      new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ( d, e ) => ( ( PropertyItem )d ).OnValueChanged( e.NewValue ) ) );

    public object Value
    {
      get { return this.GetValue( ValueProperty ); }
      set { this.SetValue( ValueProperty, value ); }
    }

    public object Instance { get; set; }

    public PropertyDescriptor PropertyDescriptor { get; set; }

    public string Category { get; set; }

    public Type PropertyType
    {
      get { return ( this.PropertyDescriptor != null ) ? this.PropertyDescriptor.PropertyType : null; }
    }

    private void OnValueChanged( object newValue )
    {
      if( this.PropertyDescriptor != null && this.Instance != null && !this.PropertyDescriptor.IsReadOnly
          && !object.Equals( this.PropertyDescriptor.GetValue( this.Instance ), newValue ) )
        this.PropertyDescriptor.SetValue( this.Instance, newValue );
    }
  }

  /// <summary>Shows a list property as expandable items, one per element.</summary>
  public class PropertyGridExpandableListWrapper<T> : ObservableCollection<T>
  {
    public PropertyGridExpandableListWrapper( IEnumerable<T> collection )
      : base( collection )
    {
    }
  }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
  using Xceed.Wpf.Toolkit;

  public interface ITypeEditor
  {
    FrameworkElement ResolveEditor( Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem propertyItem );
  }

  /// <summary>
  /// Edits a colour property: a drop-down of the standard and available colours (ColorPickerColors)
  /// whose selected colour is bound two-way to the item's Value, through CreateValueConverter().
  /// </summary>
  public class ColorEditor : ITypeEditor
  {
    public FrameworkElement ResolveEditor( Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem propertyItem )
    {
      ComboBox editor = new ComboBox();
      List<ColorItem> colors = new List<ColorItem>( ColorPickerColors.StandardColours );
      colors.AddRange( ColorPickerColors.AvailableColours );
      editor.ItemsSource = colors;
      editor.DisplayMemberPath = "Name";
      editor.SelectedValuePath = "Color";

      Binding binding = new Binding( "Value" );
      binding.Source = propertyItem;
      binding.Mode = BindingMode.TwoWay;
      binding.Converter = this.CreateValueConverter();
      editor.SetBinding( Selector.SelectedValueProperty, binding );
      return editor;
    }

    protected virtual IValueConverter CreateValueConverter()
    {
      return null;
    }
  }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
  /// <summary>Marks a property whose value the grid shows expandable (its own properties beneath).</summary>
  [AttributeUsage( AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false )]
  public class ExpandableObjectAttribute : Attribute
  {
    public ExpandableObjectAttribute()
    {
    }

    public ExpandableObjectAttribute( bool isExpandable, bool isExpanded )
    {
      this.IsExpandable = isExpandable;
      this.IsExpanded = isExpanded;
    }

    public bool IsExpandable { get; private set; }

    public bool IsExpanded { get; private set; }
  }
}
