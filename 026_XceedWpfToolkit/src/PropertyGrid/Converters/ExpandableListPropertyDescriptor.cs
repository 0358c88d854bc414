/*
 * Exposes one element of a list, chosen by index, as a read-only PropertyDescriptor. It is named
 * "#i" and displayed as "[i]". The constructor copies the source sequence into a private list, so
 * later changes to the source are not seen. Value, description and type are read from that copy on
 * every call. The value passes through an optional selector that defaults to identity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Converters
{
  public class ExpandableListPropertyDescriptor<T> : PropertyDescriptor
  {
    private List<T> _list;
    private int _index = -1;
    private Func<T, object> _displayItemSelector = x => x;

    public ExpandableListPropertyDescriptor(
      IEnumerable<T> coll,
      int idx,
      Func<T, object> displayItemSelector = null)
      : base("#" + idx.ToString(), null)
    {
      if (displayItemSelector != null)
        _displayItemSelector = displayItemSelector;
      _list = new List<T>(coll);
      _index = idx;
    }

    public override AttributeCollection Attributes
    {
      get
      {
        var defaultAttributes = new PropertyGridBrowsableAttribute[] { new PropertyGridBrowsableAttribute(true) };
        // Looks up child properties of PropertyType, filtered by the browsable attribute. When
        // none are found, only the browsable marker is returned; otherwise an
        // ExpandableObjectAttribute(false, false) is added as well.
        if (GetChildProperties(defaultAttributes).Count < 1)
        {
          return new AttributeCollection(new PropertyGridBrowsableAttribute(true));
        }
        return new AttributeCollection(
          new PropertyGridBrowsableAttribute(true),
          new ExpandableObjectAttribute(false, false));
      }
    }


    public override bool CanResetValue(object component)
    {
      return true;
    }

    public override Type ComponentType
    {
      // Reports List<T>, the type of the private copy, rather than the source collection's type.
      get { return _list.GetType(); }
    }

    public override string DisplayName
    {
      // Index 3 displays as "[3]", while Name gives "#3".
      get { return string.Format("[{0}]", _index); }
    }

    public override string Description
    {
      // A null item has no description.
      get { return _list[_index]?.ToString(); }
    }

    public override object GetValue(object component)
    {
      return _displayItemSelector(_list[_index]);
    }

    public override bool IsReadOnly
    {
      get { return true; }
    }

    public override string Name
    {
      get { return "#" + _index.ToString(); }
    }

    public override Type PropertyType
    {
      // The type comes from the selected value; a null value is typed as object.
      get { var value = _displayItemSelector(_list[_index]); return (value != null) ? value.GetType() : typeof(object); }
    }

    public override void ResetValue(object component)
    {
    }

    public override bool ShouldSerializeValue(object component)
    {
      return true;
    }

    public override void SetValue(object component, object value)
    {
      // Writes into the private copy only; the cast throws InvalidCastException when value is not
      // a T.
      this._list[_index] = (T)value;
    }
  }

}
