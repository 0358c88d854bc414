using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
  /// <summary>
  /// Shows all items in a collection as categories of type T
  /// </summary>
  [AttributeUsage(System.AttributeTargets.Property)]
  public class ShowItemsAsCategoriesAttribute : System.Attribute
  {
  }
}
