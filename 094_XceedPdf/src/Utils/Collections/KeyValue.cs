/*
 * Holds one key and one value as untyped objects that can be replaced after construction; the
 * class does no comparison, hashing or lookup of its own.
 */
namespace Xceed.Pdf.Utils.Collections
{
    ///<summary>
    /// KeyValue is basically a two DataItem structure.
    ///</summary>
    internal class KeyValue
    {
        private object _key;
        private object _value;


        /// <summary>
        /// The parameterless constructor leaves both the key and the value null.
        /// </summary>
        internal KeyValue()
            :
            this(null, null)
        {
        }
        internal KeyValue(object key, object value)
        {
            _key = key;
            _value = value;
        }
    
        internal object Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        internal object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
    }
}
