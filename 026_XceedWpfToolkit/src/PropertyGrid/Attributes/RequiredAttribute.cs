/*
 * Tags a property with a single boolean, set by the constructor and kept in Value.
 */
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>
    /// Only one may sit on a property, and overrides in derived classes inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class RequiredAttribute : Attribute
    {
        public bool Value
        {
            get;
            set;
        }

        public RequiredAttribute(bool _value)
        {
            Value = _value;
        }

    }
}
