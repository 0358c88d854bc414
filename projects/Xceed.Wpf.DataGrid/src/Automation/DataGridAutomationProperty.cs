using System;
using System.Collections;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  // A value a peer keeps through its DataGridAutomationPropertyManager (registered by the manager's Register<T>):
  // its type and default, how two values compare, and the metadata saying what a change raises.
  internal sealed class DataGridAutomationProperty
  {
    internal DataGridAutomationProperty( object defaultValue, Type propertyType, IEqualityComparer comparer, DataGridAutomationPropertyMetadata metadata )
    {
      this.DefaultValue = defaultValue;
      this.PropertyType = propertyType;
      this.Comparer = comparer;
      this.Metadata = metadata;
    }

    internal object DefaultValue { get; }
    internal Type PropertyType { get; }
    internal IEqualityComparer Comparer { get; }
    internal DataGridAutomationPropertyMetadata Metadata { get; }

    // Null fits a reference or nullable type only.
    internal bool IsAssignableValue( object value )
    {
      if( value == null )
        return !this.PropertyType.IsValueType || ( Nullable.GetUnderlyingType( this.PropertyType ) != null );

      return this.PropertyType.IsInstanceOfType( value );
    }
  }

  internal sealed class DataGridAutomationPropertyChangedEventArgs : EventArgs
  {
    internal DataGridAutomationPropertyChangedEventArgs( DataGridAutomationProperty property, object oldValue, object newValue )
    {
      this.Property = property;
      this.OldValue = oldValue;
      this.NewValue = newValue;
    }

    internal DataGridAutomationProperty Property { get; }
    internal object OldValue { get; }
    internal object NewValue { get; }
  }

  internal delegate void DataGridAutomationPropertyChangedCallback( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e );
}
