/*
 * Marks a property with one boolean flag, given at construction and readable or changeable through
 * Value.
 */
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>
    /// Allowed once per property, and inherited by overriding properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PSVerifiedAttribute : Attribute
    {
        public bool Value
        {
            get;
            set;
        }

        public PSVerifiedAttribute(bool _value)
        {
            Value = _value;
        }

    }
}
