/*
 * Extends PropertyChangedEventArgs so a property change carries its old and new values as untyped
 * objects alongside the property name.
 */
using System.ComponentModel;

namespace Xceed.Workbooks.NET
{
  internal class OldNewValuesPropertyChangedEventArgs : PropertyChangedEventArgs
  {
    internal object OldValue { get; set; }
    internal object NewValue { get; set; }

    internal OldNewValuesPropertyChangedEventArgs( string propertyName, object oldValue, object newValue )
      : base( propertyName )
    {
      OldValue = oldValue;
      NewValue = newValue;
    }
  }
}
