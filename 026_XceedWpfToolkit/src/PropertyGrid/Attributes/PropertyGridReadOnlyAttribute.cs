/*
 * A marker with no data, allowed once per property and inherited by overriding properties.
 */
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
  public class PropertyGridReadOnlyAttribute : Attribute
  {
    public PropertyGridReadOnlyAttribute() : base() { }
  }
}
