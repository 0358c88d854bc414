using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
  /// <summary>
  /// Show items in the array as subproperties
  /// </summary>
  [AttributeUsage(System.AttributeTargets.Property)]
  public class ShowItemsAsSubPropertiesAttribute : Attribute
  { }
}
