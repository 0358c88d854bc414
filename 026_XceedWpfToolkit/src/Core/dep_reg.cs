/*
 * Caches WPF dependency property registrations by property name and owner type, so registering the
 * same pair again returns the stored property instead of calling DependencyProperty.Register
 * again. Each public Register overload wraps its registration call in a delegate, and a shared
 * lookup runs it only on a cache miss.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Xceed.Wpf.Toolkit.Core
{
    public static class dep_reg
    {
        /// <summary>
        /// Serves as both the cache key and its own comparer; the hash uses only the name, so
        /// same-named properties on different owners share a bucket and are separated by the owner
        /// check in Equals.
        /// </summary>
        private struct str_type : IEqualityComparer<dep_reg.str_type>, IEquatable<str_type>
        {
            public string name;

            public Type ownerType;

            public bool Equals(str_type x, str_type y)
            {
                return x.name == y.name && x.ownerType.Equals(y.ownerType);
            }

            public int GetHashCode(str_type obj)
            {
                return obj.name.GetHashCode();
            }

            public bool Equals(str_type other)
            {
                return Equals(this, other);
            }
        }

        /// <summary>
        /// A default instance works as the comparer because its comparer methods read only their
        /// arguments.
        /// </summary>
        private static Dictionary<str_type, DependencyProperty> l_reg = new Dictionary<str_type, DependencyProperty>(default(str_type));

        private static DependencyProperty aux_Register(string name, Type ownerType, Func<DependencyProperty> f)
        {
            str_type c = new str_type
            {
                name = name,
                ownerType = ownerType
            };
            DependencyProperty res;
            if (l_reg.TryGetValue(c, out res))
            {
                res = res;
            }
            else
            {
                // If registration throws, null is returned and nothing is stored, so a later call
                // with the same pair tries again.
                try
                {
                    res = f();
                    l_reg[c] = res;
                }
                catch
                {
                    res = null;
                }
            }

            return res;
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return aux_Register(name, ownerType, () => DependencyProperty.Register(name, propertyType, ownerType));
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return aux_Register(name, ownerType, () => DependencyProperty.Register(name, propertyType, ownerType, typeMetadata));
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata, ValidateValueCallback validateValueCallback)
        {
            return aux_Register(name, ownerType, () => DependencyProperty.Register(name, propertyType, ownerType, typeMetadata, validateValueCallback));
        }
    }
}
