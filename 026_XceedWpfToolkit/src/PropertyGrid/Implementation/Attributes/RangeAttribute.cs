/*
 * Marks a property with an integer range whose two bounds are fixed by the constructor and can
 * only be read afterwards, because both setters are private.
 */
using System;
namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Attributes
{
    /// <summary>
    /// Only properties can carry this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RangeAttribute : Attribute
    {
        int _min;
        int _max;
        /// <summary>
        /// Bounds are kept as passed; for example, Range(0, 100) yields Min 0 and Max 100.
        /// </summary>
        public RangeAttribute(int min, int max)
        {
            this.Min = min;
            this.Max = max;
        }
        public int Min
        {
            get
            {
                return this._min;
            }
            private set
            {
                this._min = value;
            }
        }

        public int Max
        {
            get
            {
                return this._max;
            }
            private set
            {
                this._max = value;
            }
        }
    }
}
