/*
 * Shows the members of a flags enumeration as checkboxes and keeps them in step with
 * SelectedValues in both directions. The first non-null value assigned fixes the enum type and
 * builds one EnumItem per distinct nonzero member. Later changes only refresh each item's IsSet. A
 * checkbox click sets or clears that member's bits and writes the result back as a value of the
 * enum type, which in turn refreshes the items through SelectedValuesChanged.
 */
using System;

namespace Xceed.Utils.Wpf.Design
{
  using System;
  using System.Windows;
  using System.Windows.Automation;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Ink;
  using System.Windows.Markup;
  using System.Windows.Media.Animation;
  using System.Windows.Media.Effects;
  using Microsoft.Windows.Design.Features;
  using Microsoft.Windows.Design.PropertyEditing;
  using System.Collections.ObjectModel;
  /// <summary>
  /// Interaction logic for FlagsEnumCheckedListView.xaml
  /// </summary>
  public partial class FlagsEnumCheckedList : UserControl
  {
    public static readonly DependencyProperty SelectedValuesProperty = DependencyProperty.Register(
      "SelectedValues", typeof( object ), typeof( FlagsEnumCheckedList ),
       new UIPropertyMetadata( null, SelectedValuesChanged ));

    /// <summary>
    /// Captured from the first non-null new or old SelectedValues; once set, SelectedValuesChanged
    /// no longer rebuilds the item list.
    /// </summary>
    private Type m_enumType = null;

    public FlagsEnumCheckedList()
    {
      InitializeComponent();
    }

    public object SelectedValues
    {
      get { return this.GetValue( SelectedValuesProperty ); }
      set { this.SetValue( SelectedValuesProperty, value ); }
    }

    private void CheckBox_Click( object sender, RoutedEventArgs e )
    {
      var checkbox = e.OriginalSource as CheckBox;

      // The checkbox content's text is parsed as a member name of m_enumType, so the bits of that
      // member are added or removed.
      if( checkbox != null && SelectedValues != null && checkbox.Content != null )
      {
        var curVal = ( int )SelectedValues;
        if( checkbox.IsChecked == true )
          curVal |= ( int )Enum.Parse( m_enumType, checkbox.Content.ToString() );
        else
          curVal &= ~( int )Enum.Parse( m_enumType, checkbox.Content.ToString() );
        // Equal values are skipped so no property change is raised when the bits are unchanged.
        if( curVal != ( int )SelectedValues )
        {
          // Round-trips through the "g" format so the property receives a boxed enum rather than
          // an int: with members A = 1 and B = 2, checking B while A is set gives curVal 3,
          // formatted as "A, B" and parsed to A | B.
          SelectedValues = Enum.Parse( m_enumType, Enum.Format( m_enumType, curVal, "g" ) );
        }
      }
    }

    private static void SelectedValuesChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var target = (FlagsEnumCheckedList)sender;

      if( target.m_enumType == null )
      {
        target.m_enumType = e.NewValue == null ? null : e.NewValue.GetType();
        if( ( target.m_enumType == null ) && ( e.OldValue != null ) )
          target.m_enumType = e.OldValue.GetType();

        if( target.m_enumType != null )
        {
          var namesList = new ObservableCollection<EnumItem>();

          bool found;
          // Aliases that share a numeric value compare equal and are listed only once. Zero is
          // skipped because an item with value 0 would always count as set.
          foreach( var name in Enum.GetValues( target.m_enumType ) )
          {
            found = false;
            foreach( var alreadyIn in namesList )
            {
              if( alreadyIn.Value.Equals( name ) == true )
                found = true;
            }
            if( ( found == false ) && ( ( int )name != 0 ) )
            {
              // Each item starts from the new value, or from 0 (nothing set) when the new value is
              // null.
              namesList.Add( new EnumItem( name.ToString(), ( e.NewValue == null ) ? 0 : ( int )e.NewValue, name ) );
            }
          }
          target.itemsControl1.ItemsSource = namesList;
        }
      }
      else
      {
        // Item values are kept; only IsSet is refreshed, and a null value clears every item.
        foreach( EnumItem item in target.itemsControl1.Items )
        {
          if( e.NewValue == null )
            item.IsSet = false;
          else
            item.SetFromInt( (int)e.NewValue );
        }
      }
    }
  }
}
