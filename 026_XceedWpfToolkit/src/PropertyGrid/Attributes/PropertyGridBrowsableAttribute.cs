/*
 * Carries two independent flags, IsBrowsableSingle and IsBrowsableMulti, each true unless false is
 * passed; ExpandableListPropertyDescriptor attaches it, with both flags true, to list items.
 */
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
  public class PropertyGridBrowsableAttribute : Attribute
  {
    public bool IsBrowsableSingle { get; private set; }
    public bool IsBrowsableMulti { get; private set; }

    public PropertyGridBrowsableAttribute(bool isBrowsableSingle = true, bool isBrowsableMulti = true)
    {
      this.IsBrowsableSingle = isBrowsableSingle;
      this.IsBrowsableMulti = isBrowsableMulti;
    }

  }
}
