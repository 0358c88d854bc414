 /*
  * Steps the selection up or down through its items using two repeat buttons taken from the
  * control template. Once the template is applied, each button click moves SelectedIndex by one
  * and stops at the first and last items.
  */
 using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
   [TemplatePart(Name = SpinUpButtonPartName, Type = typeof(RepeatButton))]
   [TemplatePart(Name = SpinDownButtonPartName, Type = typeof(RepeatButton))]
   public class MyButtonSpinner : Selector
   {
       public const string SpinUpButtonPartName = "PART_SpinUpButton";
       public const string SpinDownButtonPartName = "PART_SpinDownButton";
      static MyButtonSpinner()
      {
          // Points the default style lookup at this type, so the theme template supplies the two
          // named repeat buttons.
          FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MyButtonSpinner), new FrameworkPropertyMetadata(typeof(MyButtonSpinner)));
      }

      private RepeatButton _spinUpButton = null;
      private RepeatButton _spinDownButton = null;
       public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();
         _spinUpButton = (RepeatButton)this.GetTemplateChild( SpinUpButtonPartName );
         _spinDownButton = (RepeatButton)this.GetTemplateChild( SpinDownButtonPartName );

         _spinUpButton.Click += new RoutedEventHandler(OnSpinUpButtonClick);
		 _spinDownButton.Click += new RoutedEventHandler(OnSpinDownButtonClick);
      }

       private void OnSpinUpButtonClick(object sender, RoutedEventArgs e)
      {
          // Stops at the last index, so with three items index 2 stays 2. With no selection, index
          // -1 moves to 0 when any item exists.
          if (this.SelectedIndex < (this.Items.Count-1))
              this.SelectedIndex += 1;
                 }

       private void OnSpinDownButtonClick(object sender, RoutedEventArgs e)
      {
          // Stops at index 0, and with no selection (-1) nothing changes.
          if (this.SelectedIndex > 0)
              this.SelectedIndex -= 1; 
                
     }
   }
}
