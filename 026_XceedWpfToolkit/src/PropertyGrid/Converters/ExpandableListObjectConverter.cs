/*
 * A type converter that shows a collection as a count summary and expands it into one read-only
 * descriptor per element. ConvertTo handles string targets only when the value is enumerable.
 * GetProperties builds an ExpandableListPropertyDescriptor<object> for each index. Anything that
 * is not an ICollection falls back to ExpandableObjectConverter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Converters
{
  public class ExpandableListObjectConverter : ExpandableObjectConverter
  {
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
    {
      if (destType == typeof(System.String) && value is IEnumerable)
      {
        // OfType drops null entries, so [a, null, b] shows "2 Item(s)".
        return new List<object>(((IEnumerable)value).OfType<object>()).Count + " Item(s)";
      }
      return base.ConvertTo(context, culture, value, destType);
    }

    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
      if (value is ICollection col)
      {
        var properties = new PropertyDescriptorCollection(null);
        for (int i = 0; i < col.Count; i++)
        {
          // Each descriptor copies the whole sequence and keeps only its index i; three elements
          // give descriptors named #0, #1 and #2.
          var wrapper = new ExpandableListPropertyDescriptor<object>(col.Cast<object>(), i);
          properties.Add(wrapper);
        }
        return properties;
      }
      return base.GetProperties(context, value, attributes);
    }
  }
}
