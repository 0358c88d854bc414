/*
 * A one-way value converter that wraps an ICollection in a PropertyGridExpandableListWrapper<T>. T
 * is the element type of the collection's ICollection<T> interface. Any input that is not an
 * ICollection raises ArgumentException, and ConvertBack always throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Converters
{
  internal class CollectionWrappingConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is ICollection inputCollection)
      {
        try
        {
          // Single requires exactly one ICollection<> interface: a List<string> yields string,
          // while an ArrayList, which has none, throws InvalidOperationException.
          var itemType = inputCollection.GetType().GetInterfaces().Where(i =>
            i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>)).Select(i => i.GetGenericArguments()[0]).Single();
          return Activator.CreateInstance(typeof(PropertyGridExpandableListWrapper<>).MakeGenericType(itemType), inputCollection);
        }
        catch (Exception ex)
        {
          throw ex;
        }
      }
      else
      {
        throw new ArgumentException();
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }

}
