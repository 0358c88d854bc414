/*
 * Represents one member of a flags enumeration as a bindable object. It holds the member's name,
 * its boxed value, and whether all of that value's bits are present in a given integer.
 */
namespace Xceed.Utils.Wpf.Design
{
  using System.Windows;

  public class EnumItem : DependencyObject
  {
    public static readonly DependencyProperty NameProperty = DependencyProperty.Register( "Name", typeof( string ), typeof( EnumItem ),
      new UIPropertyMetadata( null ) );

    public static readonly DependencyProperty IsSetProperty = DependencyProperty.Register( "IsSet", typeof( bool ), typeof( EnumItem ), new UIPropertyMetadata( false ) );

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof( object ), typeof( EnumItem ),
      new UIPropertyMetadata( null ) );

    public EnumItem( string name, int currentEnumValueForIsSet, object value )
    {
      this.SetValue( NameProperty, name );
      this.SetValue( ValueProperty, value );
      // Value must be stored before this call, because SetFromInt reads it.
      this.SetFromInt( currentEnumValueForIsSet );
    }
    public string Name
    {
      get { return ( string )this.GetValue( NameProperty ); }
      set { this.SetValue( NameProperty, value ); }
    }

    public bool IsSet
    {
      get { return ( bool )this.GetValue( IsSetProperty ); }
      set { this.SetValue( IsSetProperty, value ); }
    }

    /// <summary>
    /// IsSet becomes true only when every bit of Value is in newValue: with Value 4, newValue 6
    /// gives 6 &amp; 4 = 4, so true, while newValue 3 gives 0, so false. A Value of 0 always counts
    /// as set.
    /// </summary>
    public void SetFromInt( int newValue )
    {
      // Unboxing to int requires Value to hold an int or an enum whose underlying type is int.
      var val = (int)Value;
      this.SetValue( IsSetProperty, (newValue & val) == val );
    }

    public object Value
    {
      get { return this.GetValue( ValueProperty ); }
      set { this.SetValue( ValueProperty, value ); }
    }

  }
}
