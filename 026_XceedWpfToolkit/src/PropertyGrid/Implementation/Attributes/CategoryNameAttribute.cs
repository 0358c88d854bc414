/*
 * Declares a marker attribute with no data that can only go on classes.
 */
using System;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Attributes
{
    [AttributeUsage( AttributeTargets.Class )]
    public class CategoryNameAttribute : Attribute
    {
        /// <summary>
        /// Takes no arguments, so applying it records only that it is present.
        /// </summary>
        public CategoryNameAttribute()
        {
        }
    }
}
