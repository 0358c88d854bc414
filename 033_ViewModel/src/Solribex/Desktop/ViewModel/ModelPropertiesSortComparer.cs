/*
 * Sorts column-attributed properties into four bands: primary keys without an association, other
 * primary keys, associated non-key properties, then the rest, each band ordered by property name.
 */
using System.Collections.Generic;
using Solribex.Data;
using Solribex.Reflection;

namespace Solribex.Desktop.ViewModel
{
    class ModelPropertiesSortComparer : IComparer<PropertyInfoAndAttribute<ColumnAttribute>>
    {
        public int Compare(PropertyInfoAndAttribute<ColumnAttribute> x, PropertyInfoAndAttribute<ColumnAttribute> y)
        {
            var tTempX = AttributeExplorer.QueryFirstOrNull<AssociationAttribute>(x.Property);
            var tTempY = AttributeExplorer.QueryFirstOrNull<AssociationAttribute>(y.Property);

            // A primary key without an AssociationAttribute precedes everything except another
            // such key; for example, plain key Id against associated key CustomerId returns -1.
            if (x.Attribute.PrimaryKey && tTempX == null && !(y.Attribute.PrimaryKey && tTempY == null))
                return -1;

            if (y.Attribute.PrimaryKey && tTempY == null && !(x.Attribute.PrimaryKey && tTempX == null))
                return 1;

            if (x.Attribute.PrimaryKey && !y.Attribute.PrimaryKey)
                return -1;

            if (y.Attribute.PrimaryKey && !x.Attribute.PrimaryKey)
                return 1;

            if (tTempX != null && tTempY == null)
                return -1;

            if (tTempY != null && tTempX == null)
                return 1;

            // String.CompareTo is culture-sensitive, so the final tie-break follows the current
            // culture.
            return x.Property.Name.CompareTo(y.Property.Name);
        }
    }
}
