/*
 * Lets the designer serialize a ComboBoxItem as a call to its constructor that takes an object
 * array, passing the item's Values. Other conversions fall through to the expandable-object
 * behaviour of the base class.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;


namespace Xceed.Editors.Design
{
  public class ComboBoxItemConverter : ExpandableObjectConverter
  {
    public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
    {
      if( destinationType == typeof( InstanceDescriptor ) )
        return true;

      return base.CanConvertTo( context, destinationType );
    }

    public override object ConvertTo( ITypeDescriptorContext context, 
      System.Globalization.CultureInfo culture, object value, Type destinationType )
    {
      if( destinationType == typeof( InstanceDescriptor ) )
      {
        ComboBoxItem objectInstance = value as ComboBoxItem;

        // Looks up the constructor by its single object[] parameter, so the generated code calls
        // that exact overload.
        ConstructorInfo constructor = typeof( ComboBoxItem ).GetConstructor( new Type[] {typeof( object[] )} );

        return new InstanceDescriptor( constructor, new object[] { ( object[] )objectInstance.Values } );
      }

      return base.ConvertTo( context, culture, value, destinationType );
    }
  }
}
