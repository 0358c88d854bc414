/*
 * Declares a marker attribute with no data; without AttributeUsage, it can be applied to any
 * element.
 */
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
  public class HideTypePropertyValueAttribute : Attribute
  {
    public HideTypePropertyValueAttribute()
    {
    }
  }
}
